/*
 * Navigation for the app. A single persistent SceneManager keeps a stack of SceneParam entries,
 * with a SCENE_MAIN entry at the bottom and the scene being shown on top. LoadScene pushes and
 * loads; LoadPreviousScene pops back or resets to SCENE_MAIN. Both load asynchronously behind the
 * loading indicator. Scenes pass data by writing into the top entry's ParamDictionary before
 * pushing the next scene, so the data is still there when they are popped back to.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SceneManager : MonoBehaviour
{
	public GameObject loadingPrefab;

    public string SCENE_MAIN = "LoginScene";

	private Stack<SceneParam> sceneStack;

	public bool DEBUG = true;
	
	public static SceneManager instance = null;
	public SceneManager() { }

	void Awake()
	{

		// Only the first instance builds the stack, seeded with SCENE_MAIN, and survives scene
		// loads.
		if (SceneManager.instance == null) {
			
			SceneParam login = new SceneParam (SCENE_MAIN);

			sceneStack = new Stack<SceneParam>();
			sceneStack.Push(login);
			
			DontDestroyOnLoad(this.gameObject);

			SceneManager.instance = this;
		}
	}

	private void AddSceneToStack(SceneParam sceneParam)
	{
		sceneStack.Push (sceneParam);

		if(DEBUG){
			Debug.Log("SceneManager - STACK PUSH:" + sceneParam.SceneName);
		}
	}

	public void LoadScene (SceneParam sceneParam)
    {
		LoadScene (sceneParam, true);
	}

	/// <summary>
	/// next is false when the target is already on top of the stack, which LoadPreviousScene
	/// arranges.
	/// </summary>
	public void LoadScene (SceneParam sceneParam, bool next)
	{
		LoadingIndicator (true);

		if(next){
			this.AddSceneToStack (sceneParam);
		}

		StartCoroutine (this.LoadSceneCoroutine(sceneParam));
	}

	/// <summary>
	/// Example: with the stack Login, A, B and any other name, B is popped and A is reloaded with
	/// its saved params. SCENE_MAIN instead discards the whole stack and its saved params, and
	/// starts over from a fresh login entry.
	/// </summary>
	public void LoadPreviousScene (string forceSceneName)
	{
		LoadingIndicator (true);

		SceneParam sceneParam = null;

		// Any name other than SCENE_MAIN pops the current scene and loads the one now on top; the
		// login entry at the bottom is never popped.
		if (!forceSceneName.Equals(SCENE_MAIN)) {
			if (sceneStack.Count > 0) {
				if (sceneStack.Count > 1) {
					this.sceneStack.Pop ();
				}


				sceneParam = sceneStack.Peek ();

				if(DEBUG){
					Debug.Log("SceneManager - STACK POP:" + sceneParam.SceneName);
				}

			}
		} else {
			this.sceneStack.Clear();
			sceneParam = new SceneParam (SCENE_MAIN);
			sceneStack.Push (sceneParam);

			if(DEBUG){
				Debug.Log("SceneManager - STACK CLEAR");
			}
		}

		LoadScene (sceneParam, false);
	}

	public void LoadPreviousScene ()
	{
		LoadPreviousScene(string.Empty);
	}


	/// <summary>
	/// The top entry, which is the scene shown or being loaded.
	/// </summary>
	public SceneParam getCurrentSceneParam()
	{
		return sceneStack.Peek ();
	}
	
	private IEnumerator LoadSceneCoroutine(SceneParam sceneParam)
	{


		// The load starts 0.35 s after the indicator is shown and is polled once per frame until
		// done.
		yield return new WaitForSeconds(0.35f);
		AsyncOperation async = Application.LoadLevelAsync(sceneParam.SceneName);
		while (!async.isDone) {
		
			yield return 0;
		}

		LoadingIndicator (false);

	}


	private void LoadingIndicator(bool show)
	{
		// With no loadingPrefab assigned, the indicator calls do nothing.
		if (loadingPrefab != null) {
			LoadingScript loader = loadingPrefab.GetComponent<LoadingScript>();
			loader.ShowIndicator(show);
		}
	}
}

public class SceneParam
{
	public SceneParam(string sceneName, IDictionary paramDictionary)
	{
		this.SceneName = sceneName;
		this.ParamDictionary = paramDictionary;
	}

	/// <summary>
	/// Only this constructor sets ParamObjects.
	/// </summary>
	public SceneParam(string sceneName, params object[] values)
	{
		this.SceneName = sceneName;
        this.ParamObjects = values;
		this.ParamDictionary = new Dictionary<object, object> ();
	}


	
	public SceneParam(string sceneName)
	{
		this.SceneName = sceneName;
		this.ParamDictionary = new Dictionary<object, object> ();
	}
	
	public IDictionary ParamDictionary { get; set; }
	public object[] ParamObjects { get; set; }
    public string SceneName { get; set; }
}
