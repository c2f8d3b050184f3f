/*
 * Launches the device scanner on request and copies the text it returns into a UI input field.
 * Scan subscribes three handlers to the static EasyCodeScanner events before launching. The
 * scanner-message handler removes all three subscriptions again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ScanBarcode : MonoBehaviour 
{
    static String dataStr;

    public InputField result;


    // Use this for initialization
    void Start () {
        dataStr = string.Empty;
        EasyCodeScanner.Initialize();
    }
    
    public void Scan () {
		EasyCodeScanner.OnScannerMessage += onScannerMessage;
		EasyCodeScanner.OnScannerEvent += onScannerEvent;
		EasyCodeScanner.OnDecoderMessage += onDecoderMessage;
		EasyCodeScanner.launchScanner (true,"Scanning...",-1,true);
	}

	void onScannerMessage (string data)
	{
		EasyCodeScanner.OnScannerMessage -= onScannerMessage;
		EasyCodeScanner.OnScannerEvent -= onScannerEvent;
		EasyCodeScanner.OnDecoderMessage -= onDecoderMessage;
		Debug.Log ("EasyCodeScannerExample - onScannerMessage data=:" + data);
	    
	    dataStr = data;
	    result.text = dataStr;

    }

    void onScannerEvent (string eventStr)
	{
		Debug.Log ("EasyCodeScannerExample - onScannerEvent:" + eventStr);
	}

	/// <summary>
	/// Unlike onScannerMessage, this handler leaves the event subscriptions in place.
	/// </summary>
	void onDecoderMessage (string data) {
		Debug.Log ("EasyCodeScannerExample - onDecoderMessage data:" + data);

        dataStr = data;
        result.text = dataStr;

    }
}
