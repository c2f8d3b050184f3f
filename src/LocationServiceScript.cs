using UnityEngine;

/// <summary>
/// GPS position for the CIF failure report, over the engine's location service. The last fix is kept so
/// an offline voucher can still use it.
/// </summary>
public class LocationServiceScript : MonoBehaviour {

	private string lastLocation = "0;0";

	void Start () {
		Input.location.Start();
	}

	void OnDestroy() {
		Input.location.Stop();
	}

	public bool GPSActive() {
		return Input.location.status == LocationServiceStatus.Running;
	}

	public string GPSLocation() {
		LocationInfo data = Input.location.lastData;
		lastLocation = data.latitude + ";" + data.longitude;
		return lastLocation;
	}

	public string LastGPSLocation() {
		return lastLocation;
	}
}
