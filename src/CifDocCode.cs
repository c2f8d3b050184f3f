using UnityEngine;

public class CifDocCode : MonoBehaviour {

	/// <summary>
	/// Read by SetDocumentCodeValues, which writes its enum name into the comma list.
	/// </summary>
	public CifSceneScript.DocCode docCode;
	
	// Use this for initialization
	void Start () {
		
	}
}
