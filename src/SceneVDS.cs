/*
 * Fetches the VDS page address for the stored username from ServicesManager and opens VDSScene
 * with it as the url parameter. SendVDSURLRequest shows the loading indicator and sends the
 * request. DoEvent receives the reply and hides the indicator, then either opens the scene or
 * shows an alert. Before the new scene is pushed, the panel's BitmaskIndex is saved into the
 * current scene's parameters.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

using System.Runtime.Serialization.Formatters.Binary;


public class SceneVDS : MonoBehaviour, IAnimatorEventListener, IEventListener {
	
	
	public PanelSwitch panelSwitch;
	public TopBar topBar;
	public AlertDialog alertDialog;

	public Button btVDS;

	private string vdsURL;

	void Start () {
		ServicesManager.instance.AddEventListener (ServicesManager.ServiceEventType.VDSURLRequest, this);
	}
	
	void OnDestroy () {
		ServicesManager.instance.RemoveEventListener (this);
	}
	
	public void DoEvent(ServicesManager.ServiceEventType serviceEventType, object obj)  {
	
		// Hidden for every reply, success or failure.
		topBar.LoadingScript.ShowIndicator(false);
		
		if (serviceEventType == ServicesManager.ServiceEventType.VDSURLRequest) {
			OCTOEMobile body = (OCTOEMobile)obj;
			// TECHNICAL_SUCCESS is accepted the same as SUCCESS.
			if (body.TransactionStatus == (int) TransactionStatusEnum.SUCCESS || 
                body.TransactionStatus == (int) TransactionStatusEnum.TECHNICAL_SUCCESS)
            {
				vdsURL = body.EVVIVIABody.EVVIVIADealerVds.VdsUrl.Value;
				OpenVDSScene();
			} else {
				alertDialog.message.text = body.StatusDescription;
				alertDialog.ShowAlert();
			}
			
		} else if(serviceEventType == ServicesManager.ServiceEventType.WWWError) 
        {
			alertDialog.message.text = LanguageLoader.instance.GetWordByPageField("common", "no_network_connection");
			alertDialog.ShowAlert();
		}
	}
	
	private void OpenVDSScene()
	{

		var dictionary = SceneManager.instance.getCurrentSceneParam().ParamDictionary;
		dictionary.Remove("bitmaskIndex");
		dictionary.Add("bitmaskIndex", panelSwitch.BitmaskIndex);

		
		SceneParam sceneParam = new SceneParam("VDSScene");
		
		sceneParam.ParamDictionary.Add("url", this.vdsURL);

		SceneManager.instance.LoadScene(sceneParam);
	}
	
	public void LoadMainScene()
	{
		SceneManager.instance.LoadPreviousScene();
	}
	
	public void SendVDSURLRequest()
	{
		topBar.LoadingScript.ShowIndicator(true);
		
		// The username is the empty string when nothing has been stored under this key.
		string username = PlayerPrefs.GetString("playerpref.username", string.Empty);
		ServicesManager.instance.SendVdsUrlRequest(username, this);
	}
	
	public void AnimatorChangeCallback(int index)
	{
		// Called from the animator; the button state depends only on offline mode, not on index.
		bool offlineMode = ServicesManager.instance.IsOfflineMode;
		btVDS.interactable = !offlineMode;
	}
}
