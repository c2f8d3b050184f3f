/*
 * Opens a note dialog on demand and reports note changes by broadcast. DoTakeNote creates the
 * dialog once under parentTransform, passes it this component through takeNote and reuses it
 * afterwards. DoOk and DoCancel store or clear Note, toggle the preview sprite and broadcast
 * NoteCallback or NoteCallbackRemoved to each target and its children, while RemoveNote clears the
 * same state without broadcasting.
 */
using UnityEngine;
using UnityEngine.UI;

public interface INoteCallback {
	void NoteCallback(TakeNote takeNote);
}
 
public class TakeNote : MonoBehaviour {

	public RectTransform parentTransform;

	public GameObject noteDialogPrefab;

	public Image previewImage;

	public Sprite previewSprite;

	public GameObject[] targetGameObjects;

	public bool hasCounterpart;

	public AlertDialog alertDialog; 

	public string Note { get; set; }

	private NoteDialogBox dialogBox;
	private bool noteTaken;

	private GameObject noteDialog;

	void SwitchSprite() {
		if (noteTaken)
			previewImage.overrideSprite = previewSprite;
		else previewImage.overrideSprite = null;
	}

	void OnDestroy() {
		Destroy(noteDialog);
	}

	public void DoTakeNote() {
		if (dialogBox == null) {
			noteDialog = Instantiate(noteDialogPrefab);
			noteDialog.transform.SetParent(parentTransform);
			RectTransform rt = noteDialog.transform as RectTransform;
			// SetParent keeps the world scale, so the local scale is reset to one under the new
			// parent.
			rt.localScale = new Vector3(1,1,1);

			noteDialog.transform.localPosition = Vector3.zero;
			dialogBox = noteDialog.GetComponent<NoteDialogBox>();
			dialogBox.takeNote = this;
		}
		dialogBox.ShowDialog(Note);
		SendEvents("NoteCallbackShow");
	}

	public void DoOk(string text) {
		Note = text;
		noteTaken = true;
		SwitchSprite();
		SendEvents("NoteCallback");
	}

	public void DoCancel() {
		Note = string.Empty;
		noteTaken = false;
		SwitchSprite();
		SendEvents("NoteCallbackRemoved");
	}

	private void SendEvents(string methodName) {
		foreach (GameObject go in targetGameObjects) {
			// DontRequireReceiver lets targets that lack the method be passed over without an
			// error.
			go.BroadcastMessage(methodName, this, SendMessageOptions.DontRequireReceiver);
		}
	}

	public void RemoveNote() {
		if (noteTaken) {
			Note = string.Empty;
			noteTaken = false;
			SwitchSprite();
		}
	}
}
