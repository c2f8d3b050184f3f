/*
 * Button target that pushes the scene named in sceneName onto SceneManager's stack with an empty
 * parameter dictionary, using the manager cached in Start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SceneLoadNext : MonoBehaviour {

	public string sceneName;

	private SceneManager sharedSceneManager;
	// Use this for initialization
	void Start () {
		sharedSceneManager = SceneManager.instance;

	}
	
	public void LoadNextScene()
    {
		IDictionary dict = new Dictionary<object, object>();
		SceneParam scnParam = new SceneParam(sceneName, dict);

        sharedSceneManager.LoadScene(scnParam);
    }
}
