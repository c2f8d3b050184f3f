/*
 * On start, hands its loading indicator to SceneManager and calls RemoveAll on the services'
 * gameObjectsEnabler.
 */
using UnityEngine;
using UnityEngine.UI;

public class HelpPanel : MonoBehaviour
{
	public LoadingScript loading;

	public HelpPanel()
	{
	}

	void Start()
	{
		SceneManager.instance.loadingPrefab = loading.gameObject;
		ServicesManager.instance.ServicesUtils.gameObjectsEnabler.RemoveAll();
    }
}
