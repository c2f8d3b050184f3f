/*
 * On start, hands the loading object to SceneManager and empties the shared GameObjectsEnabler.
 */
using UnityEngine;
using UnityEngine.UI;

public class VDSPanel : MonoBehaviour {

    public LoadingScript loading;

	// Use this for initialization
	void Start () {
        SceneManager.instance.loadingPrefab = loading.gameObject;
        ServicesManager.instance.ServicesUtils.gameObjectsEnabler.RemoveAll();
    }
	

}
