/*
 * Shows a panel whose input field is preloaded with a note, using empty text for null. OK passes
 * the edited text to TakeNote and Cancel notifies it; both then hide the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class NoteDialogBox : MonoBehaviour
{

	public TakeNote takeNote;
	public GameObject prefabPannello;
	public InputField testoNote;

	public void ShowDialog(string note){
		testoNote.text = note != null ? note : string.Empty;
		prefabPannello.SetActive (true);
	}

	public void CloseDialog(){
		prefabPannello.SetActive (false);
	}

	public void DoOk() {
		// The callback receives the text before the panel is hidden.
		takeNote.DoOk (testoNote.text);
		CloseDialog ();
	}

	public void DoCancel() {
		takeNote.DoCancel();
		CloseDialog ();
	}
}
