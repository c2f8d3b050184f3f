/*
 * Scans a code and checks whether its text holds a space-separated pair. If so, the first part
 * goes to an IMEI field and the second to a serial-number field. Otherwise the whole text goes to
 * a single result field. Handlers are attached to the static scanner events in Scan and detached
 * when a scanner message arrives.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ScanBarcodeSplitter : MonoBehaviour 
{
    static String dataStr;

    public InputField result;
    public InputField serialNumberField;
    public InputField imeiField;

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
	    
        data = dataCleanChars(data);
	    // For example, "123 ABC" splits into "123" and "ABC". Any parts after the second are
	    // ignored, and text without a space lands in result.
	    string[] dataArray = data.Split(' ');
	    if (dataArray.Length > 1) {
            SplitQRCode(dataArray[0], dataArray[1]);
        } else {
    	    dataStr = data;
    	    result.text = dataStr;
        }
    }

    /// <summary>
    /// Line breaks and tabs become spaces, so a code whose two values sit on separate lines still
    /// splits into a pair.
    /// </summary>
    private string dataCleanChars(string data) {
        return data.Replace("\n", " ").Replace("\r", " ").Replace("\t", " ");
    }

    void onScannerEvent (string eventStr)
	{
	}

	/// <summary>
	/// This path splits the raw text without first replacing line breaks or tabs.
	/// </summary>
	void onDecoderMessage (string data) 
	{
	    string[] dataArray = data.Split(' ');
	    if (dataArray.Length > 1) {
            SplitQRCode(dataArray[0], dataArray[1]);
        } else {
    	    dataStr = data;
        	result.text = dataStr;
    	}
    }
    public void SplitQRCode(string imei, string serialNumber)
	{
		imeiField.text = imei;
		serialNumberField.text = serialNumber;
    }
}
