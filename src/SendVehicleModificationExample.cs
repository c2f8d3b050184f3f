/*
 * Sends or saves ten sample vehicle modification entries of images and notes through
 * ServicesManager. Only SendModif registers this object, whose DoEvent just logs.
 */
using UnityEngine;

public class SendVehicleModificationExample : MonoBehaviour, IEventListener {

	private string[] images = new string[10];
	private string[] notes = new string[10];

	// Use this for initialization
	void Start () {
		for (int i = 0; i < images.Length; i++) {
			images [i] = "FotoBASE64" + i; //fake image 
			notes [i] = "Questaeunanota" + i;
			// Even indexes are nulled, so only slots 1, 3, 5, 7 and 9 carry a placeholder image
			// and note.
			if(i%2 == 0){
				images [i] = null; //fake image 
				notes [i] = null;
			}
		}

	}
	
	public void SendModif() {
		ServicesManager.instance.SendVehicleModification ("4927809", images, notes, this); 
	}

	public void SaveModif() {
		ServicesManager.instance.SaveVehicleModification ("12345", images, notes); 
	}

	public void DoEvent (ServicesManager.ServiceEventType serviceEventType, object obj)
	{
		Debug.Log("debug SendVehicleModificationExample");
	}
}
