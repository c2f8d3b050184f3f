/*
 * Opens an Android inline web view for the address stored under the key "url" in the current
 * scene's parameters, sized from this object's position, and closes it when the object is
 * destroyed.
 */
using UnityEngine;

public class WebViewLoader : Prime31.MonoBehaviourGUI {

	public const string URL = "url";
	private int x, y;
	private GameObject webView;


	// Use this for initialization
	void Start () {
		x=0;
		// For example, with Screen.height 1920 and position.y 1700, y is 220 and the height passed
		// is 1700, so y plus the height equals the screen height.
		y=Screen.height - (int)gameObject.transform.position.y;

		string url = SceneManager.instance.getCurrentSceneParam().ParamDictionary[URL].ToString();
		ShowWebView (url);
	}

	public void ShowWebView(string url){

		  // The width runs from x to the right edge of the screen.
		  EtceteraAndroid.inlineWebViewShow(url, x, y, Screen.width - x, (int)gameObject.transform.position.y);
	 
	}

	void OnDestroy() {
		// Closing here keeps the web view from remaining on screen after this object is destroyed.
		EtceteraAndroid.inlineWebViewClose();
	}
}
