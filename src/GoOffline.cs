using UnityEngine;

/// <summary>
/// Shows the offline dialog when go is called.
/// </summary>
public class GoOffline : MonoBehaviour {

	public GameObject dialog;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void go()
	{
		dialog.SetActive (true);
	}
}
