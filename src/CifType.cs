using UnityEngine;

public class CifType : MonoBehaviour {
	
	/// <summary>
	/// Read by SetTypeAndImageType on the selected toggle; a selected toggle without it throws.
	/// </summary>
	public CifSceneScript.Type type;
	
	// Use this for initialization
	void Start () {
		
	}
}
