/*
 * A popup shown and hidden through its CanvasGroup. ShowAlert makes it visible and records an
 * optional sender. CloseAlert hides it and calls DoSendNotification, which sends
 * "AlertDialogPress" only to a listener registered with AddListener that equals the recorded
 * sender. Awake closes the dialog, so it starts hidden.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public interface AlertDialogCallback {
	void AlertDialogPress();
}

public class AlertDialog : MonoBehaviour {

	public CanvasGroup canvasGroup;

	[HideInInspector] 
	public Text message;

	private GameObject sender;

	private IList<GameObject> targetGameObjects = new List<GameObject> ();

	private void Awake() {
		CloseAlert ();
	}

	public void AddListener(GameObject listener) {
		targetGameObjects.Add (listener);
	}

	public void RemoveListener(GameObject listener) {
		targetGameObjects.Remove (listener);
	}

	public void CloseAlert() {
		canvasGroup.alpha = 0f;
		canvasGroup.interactable = false;
		canvasGroup.blocksRaycasts = false;
		// The sender is not cleared here, so every later close notifies the same sender until
		// ShowAlert replaces it.
		DoSendNotification (); //this will send a notification to the (previous) sender of the alert dialog
	}

	public void ShowAlert() {
		ShowAlert (null);
	}

	public void ShowAlert(GameObject sender) {
		canvasGroup.alpha = 1f;
		canvasGroup.interactable = true;
		canvasGroup.blocksRaycasts = true;
		this.sender = sender;
	}

	public void DoSendNotification() {
		foreach (GameObject targetGameObject in targetGameObjects) {
			// Only the first matching listener is messaged. RequireReceiver makes Unity log an
			// error if that object has no AlertDialogPress method.
			if(targetGameObject.Equals(sender)) {
				targetGameObject.SendMessage ("AlertDialogPress", SendMessageOptions.RequireReceiver);
				break;
			}
		}
	}
}
