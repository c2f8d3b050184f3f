using UnityEngine;

public class CifImageType : MonoBehaviour {
	/// <summary>
	/// Read when building the request image type; toggles without it leave the type at 0.
	/// </summary>
	public CifSceneScript.ImageType imageType;

	// Use this for initialization
	void Start () {
		
	}
}
