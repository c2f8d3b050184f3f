using UnityEngine;
using UnityEngine.UI;

public class ScreenShotCallbackTest : MonoBehaviour, IUILineRenderer {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// UILineRenderer broadcasts to this method by name; it shows the Base64 length and logs the
	/// full string.
	/// </summary>
	public void ScreenShotCallback(UILineRenderer lineRenderer) {
		GetComponent<Text>().text = "Screenshot Arrived: " + lineRenderer.ImageBase64.Length + " chars";	
		Debug.Log(lineRenderer.ImageBase64);
	}
}
