/*
 * Opens and closes a panel by activating or deactivating the assigned GameObject, and logs each
 * call.
 */
using UnityEngine;
using UnityEngine.UI;

public class GestionePopup : MonoBehaviour
{

	public GameObject prefabPannello;

	void Awake()
	{

	}

	// Use this for initialization
	void Start()
	{
	}

	public void apriPopup()
	{
		Debug.Log ("Apri popup");

		prefabPannello.SetActive (true);
	}
	
	public void chiudiPopup()
	{		
		Debug.Log ("Chiudi Popup");		
		prefabPannello.SetActive (false);
	}
}
