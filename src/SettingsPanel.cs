using UnityEngine;

public class SettingsPanel : MonoBehaviour {

	public LoadingScript loading;

	void Start () {
		// Points the shared SceneManager at this scene's loading indicator before calling
		// RemoveAll on the enabler.
		SceneManager.instance.loadingPrefab = loading.gameObject;
		ServicesManager.instance.ServicesUtils.gameObjectsEnabler.RemoveAll();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
