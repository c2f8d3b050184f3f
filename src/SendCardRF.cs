/*
 * Sends the card commands for the CardRFPanel screen and handles their replies. Each DoX method
 * shows the loading indicator, re-registers this listener for its one event type, and calls
 * ServicesManager with the voucher's IdVoucher; most of them also disable the status and
 * remove-all buttons. DoEvent re-enables those buttons, hides the indicator and shows
 * StatusDescription on failure. cardRFXml is the shared latest card data: IsLearning reads its
 * RfMode, and both this class and CardRFPanel write it. One YesNoDialog serves two questions, and
 * yesNoDialogOperationDesired records which one a Yes answers.
 */
using UnityEngine;
using System;

public class SendCardRF : MonoBehaviour, IServiceSend, IEventListener, IYesNoDialogCallback {
	public YesNoDialog yesNoDialog;
	public CardRFPanel cardRFPanel;
	[HideInInspector]
	public EVVIVIADealerCardRF cardRFXml;

	/// <summary>
	/// Set just before the dialog opens and read on Yes, so the last question asked decides what
	/// Yes does.
	/// </summary>
	private yesNoDialogOperationEnum yesNoDialogOperationDesired;

	private enum yesNoDialogOperationEnum {
		goToOffline,
		removeAllCards
	}

	void OnDestroy () {
		ServicesManager.instance.RemoveEventListener (this);
	}

	public void DoEvent (ServicesManager.ServiceEventType serviceEventType, System.Object obj) {
		// Runs for every event, before the branches below update cardRFXml, so the learning
		// buttons reflect the previous data until FillVoucherInformations runs again.
		EnableButton (true, true);
		if (serviceEventType == ServicesManager.ServiceEventType.CardRFStartLearning) {
			OCTOEMobile data = (OCTOEMobile)obj;
			if (data.TransactionStatus == ServicesManager.TransactionStatusTypes.RESULT_OK || data.TransactionStatus == ServicesManager.TransactionStatusTypes.RESULT_OK_WITH_WARNING) {
				cardRFPanel.topBar.LoadingScript.ShowIndicator (false);
				cardRFXml = data.EVVIVIABody.EVVIVIADealerCardRF;
			} else {
				cardRFPanel.topBar.LoadingScript.ShowIndicator (false);
				cardRFPanel.alertDialog.message.text = data.StatusDescription;
				cardRFPanel.alertDialog.ShowAlert ();
			}
		} else if (serviceEventType == ServicesManager.ServiceEventType.CardRFStopLearning) {
			OCTOEMobile data = (OCTOEMobile)obj;
			if (data.TransactionStatus == ServicesManager.TransactionStatusTypes.RESULT_OK || data.TransactionStatus == ServicesManager.TransactionStatusTypes.RESULT_OK_WITH_WARNING) {
				cardRFPanel.topBar.LoadingScript.ShowIndicator (false);
			} else {
				cardRFPanel.topBar.LoadingScript.ShowIndicator (false);
				cardRFPanel.alertDialog.message.text = data.StatusDescription;
				cardRFPanel.alertDialog.ShowAlert ();
			}

		} else if (serviceEventType == ServicesManager.ServiceEventType.CardRFRemoveTrasponder) {
			OCTOEMobile data = (OCTOEMobile)obj;
			// The button is re-enabled whatever the outcome; on success the row is destroyed right
			// after.
			cardRFPanel.cardRFRowToRemove.btRemove.interactable = true;
			if (data.TransactionStatus == ServicesManager.TransactionStatusTypes.RESULT_OK || data.TransactionStatus == ServicesManager.TransactionStatusTypes.RESULT_OK_WITH_WARNING) {
				cardRFPanel.topBar.LoadingScript.ShowIndicator (false);
				// Removes the row stored by DoRemoveCard on this side only; no new status request
				// is made.
				cardRFPanel.CleanCard (cardRFPanel.cardRFRowToRemove, cardRFPanel.cardRFRowGameObjectToRemove);
			} else {
				cardRFPanel.topBar.LoadingScript.ShowIndicator (false);
				cardRFPanel.alertDialog.message.text = data.StatusDescription;
				cardRFPanel.alertDialog.ShowAlert ();
			}
		} else if (serviceEventType == ServicesManager.ServiceEventType.CardRFRemoveAllTrasponder) {
			OCTOEMobile data = (OCTOEMobile)obj;
			if (data.TransactionStatus == ServicesManager.TransactionStatusTypes.RESULT_OK || data.TransactionStatus == ServicesManager.TransactionStatusTypes.RESULT_OK_WITH_WARNING) {
				cardRFPanel.topBar.LoadingScript.ShowIndicator (false);
			} else {
				cardRFPanel.topBar.LoadingScript.ShowIndicator (false);
				cardRFPanel.alertDialog.message.text = data.StatusDescription;
				cardRFPanel.alertDialog.ShowAlert ();
			}
		} else if (serviceEventType == ServicesManager.ServiceEventType.CardRFStatus) {
			OCTOEMobile data = (OCTOEMobile)obj;
			if (data.TransactionStatus == ServicesManager.TransactionStatusTypes.RESULT_OK || data.TransactionStatus == ServicesManager.TransactionStatusTypes.RESULT_OK_WITH_WARNING) {
				cardRFXml = data.EVVIVIABody.EVVIVIADealerCardRF;
				// Refills the panel, which stores cardRFXml again and refreshes the learning
				// buttons.
				cardRFPanel.FillVoucherInformations (data);
				cardRFPanel.topBar.LoadingScript.ShowIndicator (false);
			} else {
				cardRFPanel.topBar.LoadingScript.ShowIndicator (false);
				cardRFPanel.alertDialog.message.text = data.StatusDescription;
				cardRFPanel.alertDialog.ShowAlert ();
			}
		} else if (serviceEventType == ServicesManager.ServiceEventType.WWWError) {
			// The check is needed because a WWWError can follow requests other than a removal,
			// when no row was stored.
			if (cardRFPanel.cardRFRowToRemove != null) {
				cardRFPanel.cardRFRowToRemove.btRemove.interactable = true;
			}
			cardRFPanel.topBar.LoadingScript.ShowIndicator (false);
			// Offers a switch to offline mode; Yes is handled in the goToOffline branch of
			// YesNoDialogPress.
			yesNoDialogOperationDesired = yesNoDialogOperationEnum.goToOffline;

			yesNoDialog.message.text = LanguageLoader.instance.GetWordByPageField ("common", "goto_offline");
			yesNoDialog.AddListener (gameObject);
			yesNoDialog.ShowAlert (gameObject);
		}
	}

	public void DoSend () {
		// No listener is given, so the reply is not handled here, and the panel switch below does
		// not wait for it.
		ServicesManager.instance.StopLearning (ServicesManager.instance.evviviaMobileVoucher.IdVoucher.Value, null);
		UIUtil.GetMainPanelSwitch ().GotoNextPanel ();
	}

	public void DoStartLearning () {
		cardRFPanel.topBar.LoadingScript.ShowIndicator (true);
		ServicesManager.instance.RemoveEventListener (this);
		ServicesManager.instance.AddEventListener (ServicesManager.ServiceEventType.CardRFStartLearning, this);
		ServicesManager.instance.StartLearning (ServicesManager.instance.evviviaMobileVoucher.IdVoucher.Value, this);
		EnableButton (false, false);
	}

	public void DoStopLearning () {
		cardRFPanel.topBar.LoadingScript.ShowIndicator (true);
		ServicesManager.instance.RemoveEventListener (this);
		ServicesManager.instance.AddEventListener (ServicesManager.ServiceEventType.CardRFStopLearning, this);
		ServicesManager.instance.StopLearning (ServicesManager.instance.evviviaMobileVoucher.IdVoucher.Value, this);
		EnableButton (false, false);
	}

	public void DoStateRequest () {
		cardRFPanel.topBar.LoadingScript.ShowIndicator (true);
		ServicesManager.instance.RemoveEventListener (this);
		ServicesManager.instance.AddEventListener (ServicesManager.ServiceEventType.CardRFStatus, this);
		ServicesManager.instance.GetCardRFStatus (ServicesManager.instance.evviviaMobileVoucher.IdVoucher.Value, this);
		EnableButton (false, false);
	}

	public void DoRemoveAllCards () {
		// The indicator is shown before the confirmation dialog. A later reply, or No, turns it off.
		cardRFPanel.topBar.LoadingScript.ShowIndicator (true);
		yesNoDialogOperationDesired = yesNoDialogOperationEnum.removeAllCards;
		yesNoDialog.message.text = LanguageLoader.instance.GetWordByPageField ("pageCardRF", "fld_removeAllCards_confirm");
		yesNoDialog.AddListener (gameObject);
		yesNoDialog.ShowAlert (gameObject);
		EnableButton (false, false);
	}

	/// <summary>
	/// Reached by SendMessage from CardRFRow.DoRemove. The row is stored for the reply handler, and
	/// the row's label text is sent as the card value.
	/// </summary>
	public void DoRemoveCard (CardRFMessageParameters cardParams) {
		cardRFPanel.topBar.LoadingScript.ShowIndicator (true);
		cardRFPanel.cardRFRowToRemove = cardParams.cardRF;
		cardRFPanel.cardRFRowGameObjectToRemove = cardParams.cardRFGameObject;
		ServicesManager.instance.RemoveEventListener (this);
		ServicesManager.instance.AddEventListener (ServicesManager.ServiceEventType.CardRFRemoveTrasponder, this);
		ServicesManager.instance.RemoveTrasponder (ServicesManager.instance.evviviaMobileVoucher.IdVoucher.Value, cardParams.cardRF.lblCardRF.text, this);
		EnableButton (false, false);
	}

	public bool IsValid () {
		return cardRFPanel.isValid ();
	}

	public void YesNoDialogPress (YesNoDialog.YesNoDialogButtonEnum yesNoButton) {
		// The listener is removed before branching, so each dialog opening is answered once.
		yesNoDialog.RemoveListener (gameObject);
		switch (yesNoButton) {
		case YesNoDialog.YesNoDialogButtonEnum.YES:
			switch (yesNoDialogOperationDesired) {
			case yesNoDialogOperationEnum.removeAllCards:
				cardRFPanel.topBar.LoadingScript.ShowIndicator (true);
				ServicesManager.instance.RemoveEventListener (this);
				ServicesManager.instance.AddEventListener (ServicesManager.ServiceEventType.CardRFRemoveAllTrasponder, this);
				ServicesManager.instance.RemoveAllTrasponder (ServicesManager.instance.evviviaMobileVoucher.IdVoucher.Value, this);
				// Stays disabled until the reply's EnableButton call re-enables it.
				cardRFPanel.btRemoveAll.interactable = false;
				break;
			case yesNoDialogOperationEnum.goToOffline:
				// Marks the voucher offline and saves it and the login, then CheckOfflineMode
				// shows the offline panel and starts no polling.
				ServicesManager.instance.evviviaMobileVoucher.isOffline = true;
				ServicesManager.SQLStatementTypeEnum statementType;
				ServicesManager.instance.SaveVoucher (EVVIVIAVoucher.ToEvviviaVoucherDTO (ServicesManager.instance.evviviaMobileVoucher), out statementType);
				ServicesManager.instance.SaveLogin ();
				cardRFPanel.CheckOfflineMode ();
				break;
			}
			break;
		case YesNoDialog.YesNoDialogButtonEnum.NO:
			// No, for either question, hides the indicator and re-enables the status and
			// remove-all buttons.
			cardRFPanel.topBar.LoadingScript.ShowIndicator (false);
			EnableButton (true, true);
			break;
		}
	}

	/// <summary>
	/// The parameters shadow the panel's button names: the first sets btStatus and the second sets
	/// btRemoveAll.
	/// </summary>
	private void EnableButton (bool btStatus, bool btRemoveAll) {
		EnableLearningButtons ();
		cardRFPanel.btRemoveAll.interactable = btRemoveAll;
		cardRFPanel.btStatus.interactable = btStatus;
	}

	public void EnableLearningButtons () {
		bool isLearning = IsLearning ();
		// Start and Stop are never usable together: exactly one is interactable.
		cardRFPanel.btStart.interactable = !isLearning;
		cardRFPanel.btStop.interactable = isLearning;
	}

	public bool IsLearning () {
		if (cardRFXml != null && cardRFXml.RfMode != null) {
			// Only "1" means learning; "0" or any other string, or a missing RfMode, gives false.
			return cardRFXml.RfMode.Value.Equals ("1");
		}
		return false;
	}
}
