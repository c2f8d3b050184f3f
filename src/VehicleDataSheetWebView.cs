using UnityEngine;
using Prime31;


/// <summary>
/// Empty component; it imports Prime31 but does nothing on Start or Update.
/// </summary>
public class VehicleDataSheetWebView : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
