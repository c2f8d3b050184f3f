/*
 * Opens the settings scene after saving the panel's BitmaskIndex into the current scene's
 * parameters, so it is available on return; LoadMainScene goes back.
 */
using UnityEngine;
using System.Collections.Generic;

public class SceneSettings : MonoBehaviour {

	public PanelSwitch panelSwitch;

	public void OpenSettingsScene()
	{
		var dictionary = SceneManager.instance.getCurrentSceneParam().ParamDictionary;
		dictionary.Remove("bitmaskIndex");
		dictionary.Add("bitmaskIndex", panelSwitch.BitmaskIndex);

		SceneParam sceneParam = new SceneParam("SettingsScene");


		SceneManager.instance.LoadScene(sceneParam);
	}

	public void LoadMainScene()
	{
		SceneManager.instance.LoadPreviousScene();
	}
}
