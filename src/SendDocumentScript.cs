/*
 * Start fills 13 image and note slots with placeholder strings and leaves slot 1 null. SendDocs
 * and SaveDocs pass them to ServicesManager with fixed identifiers, and only SendDocs registers
 * this object, whose DoEvent just logs.
 */
using UnityEngine;

public class SendDocumentScript : MonoBehaviour, IEventListener {

	private string[] images = new string[13];
	private string[] notes = new string[13];

	// Use this for initialization
	void Start () {
		for (int i = 0; i < images.Length; i++) {
			images [i] = "ciao" + i; //fake image 
			notes [i] = "notes" + i;
			if (i == 1) {
				images [i] = null; //fake image 
				notes [i] = null;
			}
		}
	}
	
	public void SendDocs() {
		ServicesManager.instance.SendDocuments ("4927809", images, notes, true, this);
	}

	public void SaveDocs() {
		ServicesManager.instance.SaveDocuments ("54321", images, notes, false);
	}

	public void DoEvent (ServicesManager.ServiceEventType serviceEventType, object obj)
	{
		Debug.Log("debug SendDocumentScriptExample");
	}
}
