/*
 * Opens the help scene with a language-specific page address as its url parameter, after saving
 * the panel's BitmaskIndex into the current scene's parameters; LoadMainScene goes back.
 */
using UnityEngine;

public class SceneHelp : MonoBehaviour 
{
	public PanelSwitch panelSwitch;

	public void OpenHelpScene()
	{
		var dictionary = SceneManager.instance.getCurrentSceneParam().ParamDictionary;
		// Removed first because Add throws on an existing key; Remove on a missing key does
		// nothing.
		dictionary.Remove("bitmaskIndex");
		dictionary.Add("bitmaskIndex", panelSwitch.BitmaskIndex);

		
		SceneParam sceneParam = new SceneParam("HelpScene");

		// Lower-cased code of the current language.
		string language = LanguageLoader.instance.GetPrefLanguage().ToLower();

		string helpURL = string.Format("http://pre.vehicle-portal.example/faq/{0}/faq_vehicle_check.html", language);
		sceneParam.ParamDictionary.Add("url", helpURL);

		SceneManager.instance.LoadScene(sceneParam);
	}
	
	public void LoadMainScene()
	{
		SceneManager.instance.LoadPreviousScene();
	}
}
