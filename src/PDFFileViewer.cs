/*
 * Opens a PDF file on Android through the Java bridge. OpenPDF builds an ACTION_VIEW intent for a
 * file URI with the PDF MIME type, wraps it in an app chooser and starts it from Unity's current
 * activity. Start and Update do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System;

public class PDFFileViewer : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}


	public void OpenPDF(string absoluteFilename){

		AndroidJavaObject objectPath = new AndroidJavaObject("java.io.File", new object[] { absoluteFilename});
		AndroidJavaClass intentObject = new AndroidJavaClass("android.content.Intent");
		AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent",new object[] { intentObject.GetStatic<string>("ACTION_VIEW") });

		AndroidJavaClass uri = new AndroidJavaClass("android.net.Uri");
		// Uri.fromFile turns the java.io.File into a file URI for the intent's data.
		AndroidJavaObject uriObject = uri.CallStatic<AndroidJavaObject>("fromFile", new object[] { objectPath });
		intent.Call<AndroidJavaObject>("setDataAndType",new object[] { uriObject, "application/pdf" });
		// FLAG_ACTIVITY_NO_HISTORY keeps the viewer activity off the back stack once the user
		// leaves it.
		intent.Call<AndroidJavaObject>("setFlags", new object[] { intentObject.GetStatic<int>("FLAG_ACTIVITY_NO_HISTORY") });
		// The chooser lets the user pick which installed app opens the file, under the title "Open
		// file".
		AndroidJavaObject chooser = intentObject.CallStatic<AndroidJavaObject>("createChooser", new object[] { intent, "Open file" });

		AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject current = unity.GetStatic<AndroidJavaObject>("currentActivity");
		current.Call("startActivity", new object[] { chooser });
	}
}
