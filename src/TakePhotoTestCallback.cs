using UnityEngine;
using UnityEngine.UI;

public class TakePhotoTestCallback : MonoBehaviour, IPhotoCallback { 

	// Use this for initialization 
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// TakePhoto broadcasts to this method by name and shows the Base64 length.
	/// </summary>
	public void PhotoCallback(TakePhoto takePhoto) {
		GetComponent<Text>().text = "Image Arrived: " + takePhoto.ImageBase64.Length + " chars";
	}

	public void PhotoCallbackRemoved(TakePhoto takePhoto) {
		GetComponent<Text>().text = "IMG-REMOVED";
	}
}
