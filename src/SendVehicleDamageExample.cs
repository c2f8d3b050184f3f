/*
 * Sends or saves four sample vehicle damages through ServicesManager. The six arrays are filled in
 * parallel, so index i of each describes the same damage. Entries 0 and 2 have no image or note,
 * and all four sit at position 100,100.
 */
using UnityEngine;

public class SendVehicleDamageExample : MonoBehaviour, IEventListener {

	private string[] images = new string[4];
	private string[] notes = new string[4];
	private string[] damagesType = new string[4];
	private string[] damagesSeverity = new string[4];
	private string[] posX = new string[4];
	private string[] posY = new string[4];
	

	// Use this for initialization
	void Start () {
		images [0] = null;
		images [1] = "imageNOTnull"; 
		images [2] = null;
		images [3] = "imageNOTnull";
		notes [0] = null;
		notes [1] = "noteNOTnull"; 
		notes [2] = null;
		notes [3] = "noteNOTnull";
		damagesType [0] = "0";
		damagesType [1] = "1";
		damagesType [2] = "1";
		damagesType [3] = "2";
		// Severity is passed as text, while damage type is a numeric string.
		damagesSeverity [0] = "High";
		damagesSeverity [1] = "High";
		damagesSeverity [2] = "Minor";
		damagesSeverity [3] = "Moderate";
		posX [0] = "100";
		posX [1] = "100";
		posX [2] = "100";
		posX [3] = "100";
		posY [0] = "100";
		posY [1] = "100";
		posY [2] = "100";
		posY [3] = "100";
	}
	
	public void SendDam() {
		// Only SendDam passes itself as a listener, and DoEvent just logs.
		ServicesManager.instance.SendVehicleDamages ("4927809", images, damagesType, damagesSeverity, posX, posY, notes, this); 

	}

	public void SaveDam() {
		ServicesManager.instance.SaveVehicleDamages ("12345", images, damagesType, damagesSeverity, posX, posY, notes); 
	}

	public void DoEvent (ServicesManager.ServiceEventType serviceEventType, object obj)
	{
		Debug.Log("debug SendVehicleDamageExample");
	}
}
