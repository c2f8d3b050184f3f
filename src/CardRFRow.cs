/*
 * A list row that asks before removing its card. DoRemoveTrasponder opens the shared YesNoDialog
 * with this row as listener. On Yes, YesNoDialogPress disables the remove button and sends
 * DoRemoveCard, carrying the row and its GameObject, to cardRFPanel; on No it re-enables the
 * button.
 */
using UnityEngine;
using UnityEngine.UI;

public class CardRFRow : MonoBehaviour, IYesNoDialogCallback {
	public Text lblCardRF;
	public Button btRemove;

	public GameObject cardRFPanel;
	public YesNoDialog yesNoDialog;

	public void DoRemoveTrasponder () {
		yesNoDialog.message.text = LanguageLoader.instance.GetWordByPageField ("pageCardRF", "fld_removeCard_confirm");
		yesNoDialog.AddListener (gameObject);
		yesNoDialog.ShowAlert (gameObject);
	}

	private void DoRemove () {
		CardRFMessageParameters cardParams = new CardRFMessageParameters ();
		cardParams.cardRF = this;
		cardParams.cardRFGameObject = gameObject;
		// RequireReceiver makes Unity log an error if no component on cardRFPanel handles
		// DoRemoveCard.
		cardRFPanel.SendMessage ("DoRemoveCard", cardParams, SendMessageOptions.RequireReceiver);
	}

	public void YesNoDialogPress (YesNoDialog.YesNoDialogButtonEnum yesNoButton) {
		yesNoDialog.RemoveListener (gameObject);
		switch (yesNoButton) {
		case YesNoDialog.YesNoDialogButtonEnum.YES:
			btRemove.interactable = false;
			DoRemove ();
			break;
		case YesNoDialog.YesNoDialogButtonEnum.NO:
			btRemove.interactable = true;
			break;
		}
	}
}
