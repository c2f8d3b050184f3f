/*
 * On start, fills four labels from SystemInfo and APP_VERSION, cutting device strings to MAX_CHAR
 * characters, and turns the version red with a development suffix when ServicesManager targets the
 * dev or test server.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class SystemInfoSetter : MonoBehaviour {
	
	public Text firmwareVersion;
	public Text applicationVersion;
	public Text model;
	public Text deviceName;

	public const string APP_VERSION = "2.1.5";

	const short MAX_CHAR = 20;
	
	// Use this for initialization
	void Start () {
		//Firmware
		string firmware = SystemInfo.operatingSystem;
		// Longer strings keep their first 20 characters plus "...", so a 25-character name shows
		// as 23 characters.
		firmwareVersion.text = firmware.Length > MAX_CHAR ? firmware.Substring(0, MAX_CHAR) + "..." : firmware;

		//Applicaion version
		bool isDevServer = ServicesManager.instance.serverURL == ServicesManager.BaseURL.DevURL || ServicesManager.instance.serverURL == ServicesManager.BaseURL.TestURL;
		string devStr = isDevServer ? " ("+ "Development version" +")" : string.Empty;
		if (!devStr.Equals(string.Empty)) {
			applicationVersion.color = Color.red;
		}
		applicationVersion.text = APP_VERSION + devStr;

		//Model
		string _model = SystemInfo.deviceModel;
		string _deviceName = SystemInfo.deviceName;
		model.text = _model.Length > MAX_CHAR ? _model.Substring(0, MAX_CHAR) + "..." : _model;
		deviceName.text = _deviceName.Length > MAX_CHAR ? _deviceName.Substring(0, MAX_CHAR) + "..." : _deviceName;

	}
}
