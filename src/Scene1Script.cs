using UnityEngine;
using UnityEngine.UI;


public class Scene1Script : MonoBehaviour {
	private SceneManager sharedSceneManager;

	// Use this for initialization
	void Start () {
		// Parameters are read only when an object named SceneManager exists; otherwise nothing is
		// logged.
		if(GameObject.Find("SceneManager") != null)
		{
			sharedSceneManager = GameObject.Find("SceneManager").GetComponent<SceneManager>();
			
			SceneParam sp = sharedSceneManager.getCurrentSceneParam();
			// The "as" cast gives null when the stored value is not a string.
			var param1 = sp.ParamDictionary["param1"] as string;
			
			Debug.Log("--->"+param1);
		}
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
