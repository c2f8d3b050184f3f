/*
 * Goes back one scene through SceneManager from a button, or from the Escape key when useEscapeKey
 * is set. A sceneName equal to SCENE_MAIN resets to the login scene.
 */
using UnityEngine;

public class SceneLoadPrevious : MonoBehaviour {


	public string sceneName;
	public bool useEscapeKey;


	private SceneManager sharedSceneManager;
	// Use this for initialization
	void Start () {
		sharedSceneManager = SceneManager.instance;

	}
	void Update () {

		//load previous scene on escape key
		if (useEscapeKey && Input.GetKeyDown(KeyCode.Escape))
        {

			LoadPreviousScene ();
		}
	}


	public void LoadPreviousScene()
	{
		// With no SceneManager found at Start, the login scene is loaded directly.
		if (sharedSceneManager == null) {
			Application.LoadLevel("LoginScene");
			return;
		}
		
		sharedSceneManager.LoadPreviousScene(sceneName);
	}
}
