/*
 * Writes to the attached Text which of TakeNote's three broadcasts arrived, adding the note text
 * for NoteCallback.
 */
using UnityEngine;
using UnityEngine.UI;

public class TakeNoteTestCallback : MonoBehaviour, INoteCallback {

	void Start () {
	}

	void Update () {
	}

	public void NoteCallbackShow(TakeNote takeNote) {
		GetComponent<Text>().text = "Note-SHOW";
	}

	public void NoteCallback(TakeNote takeNote) {
		GetComponent<Text>().text = "Note Arrived: " + takeNote.Note;
	}

	public void NoteCallbackRemoved(TakeNote takeNote) {
		GetComponent<Text>().text = "Note-REMOVED";
	}
}
