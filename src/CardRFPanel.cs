/*
 * Shows a voucher's cards as prefab rows. While the voucher is online, it asks the server for
 * fresh data every five seconds. CheckOfflineMode chooses between the online and offline panels.
 * Online starts a repeating DoPollStatus call, whose reply comes back through DoEvent into
 * FillVoucherInformations, which fills the labels and the row list. The card data is shared
 * through sendCardRF.cardRFXml, which SendCardRF reads to work out learning state and which
 * buttons are usable. Leaving the screen, either by OnDisable or when another animator index
 * becomes active, stops polling, unregisters the listener, destroys every row and clears
 * cardRFXml.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public class CardRFPanel : MonoBehaviour, IAnimatorEventListener, IEventListener {
	/// <summary>
	/// A card whose value equals this string is treated as an empty slot and gets no row in
	/// FillCardsRFList.
	/// </summary>
	public const string NULL_CARD_RF = "00000000";
	/// <summary>
	/// Registered with gameObjectsEnabler in Start and compared in AnimatorChangeCallback to detect
	/// that this panel has become the active one.
	/// </summary>
	public const int CARDRF_PANEL_ANIMATOR_INDEX = 11;
	/// <summary>
	/// FillVoucherInformations uses this format when the stored language preference is "EN", and
	/// EUROPEAN_DATE_FORMAT for any other value.
	/// </summary>
	public const string ENGLISH_DATE_FORMAT = "yyyy/MM/dd";
	public const string EUROPEAN_DATE_FORMAT = "dd/MM/yyyy";

	[Header ("Utils")]
	public TopBar topBar;
	public AlertDialog alertDialog;
	public YesNoDialog yesNoDialog;

	[Header ("UI")]
	public Button btStart;
	public Button btStop;
	public Button btStatus;
	public Button btRemoveAll;

	public Text lblName;
	public Text lblSurname;
	public Text lblVoucherID;
	public Text lblPlate;
	public Text lblMake;
	public Text lblModel;

	public Text lblLastPageUpdate;
	public Text lblLastTerminalUpdate;
	public Text lblLearningState;
	public Text lblNoCardRfRow;

	[Header ("References")]
	public GameObject cardRFPrefab;
	public GameObject noCardRow;
	public SendCardRF sendCardRF;

	public GameObject cardRFPanel;
	public GameObject cardRFPanelOffline;
	public Transform cardRFContentPanel;
	/// <summary>
	/// Kept in step with cardRFRowGameObjects: both lists are appended together in
	/// InstantiateCardRF and cleared together in CleanAllCards. Both are created in Start.
	/// </summary>
	private List<CardRFRow> cardRFRows;
	private List<GameObject> cardRFRowGameObjects;

	[HideInInspector]
	public CardRFRow cardRFRowToRemove;
	[HideInInspector]
	public GameObject cardRFRowGameObjectToRemove;

	void Start () {
		ServicesManager.instance.ServicesUtils.gameObjectsEnabler.addGameObjectIfNotExits (CARDRF_PANEL_ANIMATOR_INDEX, gameObject);
		cardRFRows = new List<CardRFRow> ();
		cardRFRowGameObjects = new List<GameObject> ();
	}

	void OnDestroy() {
		ServicesManager.instance.RemoveEventListener (this);
	}

	/// <summary>
	/// Same teardown as AnimatorChangeCallback for a foreign index, so deactivation and a panel
	/// switch both stop polling and drop all rows.
	/// </summary>
	void OnDisable () {
		CancelInvoke ("DoPollStatus");
		ServicesManager.instance.RemoveEventListener (this);
		CleanAllCards ();
		sendCardRF.cardRFXml = null;
	}

	/// <summary>
	/// Called by name from InvokeRepeating. It re-registers this object for CardRFPollLearning
	/// only, so the poll reply reaches DoEvent, and shows the indicator that DoEvent hides.
	/// </summary>
	public void DoPollStatus () {
		topBar.LoadingScript.ShowIndicator (true);
		ServicesManager.instance.RemoveEventListener (this);
		ServicesManager.instance.AddEventListener (ServicesManager.ServiceEventType.CardRFPollLearning, this);
		ServicesManager.instance.PollLearning (ServicesManager.instance.evviviaMobileVoucher.IdVoucher.Value, this);
	}

	/// <summary>
	/// Called from poll replies here and from SendCardRF's status reply. cardRFXml is stored first
	/// because IsLearning, used for the label, the rows and the buttons below, reads it.
	/// </summary>
	public void FillVoucherInformations (OCTOEMobile data) {
		EVVIVIADealerCardRF dealerCardRF = data.EVVIVIABody.EVVIVIADealerCardRF;
		sendCardRF.cardRFXml = dealerCardRF;
		SetVoucherInfo ();
		// An unset preference defaults to "EN", so the year-first format applies.
		String dateFormat = PlayerPrefs.GetString ("playerpref.language", "EN").Equals ("EN") ? ENGLISH_DATE_FORMAT : EUROPEAN_DATE_FORMAT;
		// The received timestamp feeds the page-update label and the send timestamp feeds the
		// terminal-update label; both are read as milliseconds.
		string lastUpdateDate = ServicesManager.instance.ServicesUtils.DateTimeFromTimestampMs (dealerCardRF.ReceivedTimestamp.Value, dateFormat);
		string lastTerminalUpdateDate = ServicesManager.instance.ServicesUtils.DateTimeFromTimestampMs (dealerCardRF.SendTimestamp.Value, dateFormat);
		string lastUpdateTime = ServicesManager.instance.ServicesUtils.ShortTimeFromTimestampMs (dealerCardRF.ReceivedTimestamp.Value);
		string lastTerminalUpdateTime = ServicesManager.instance.ServicesUtils.ShortTimeFromTimestampMs (dealerCardRF.SendTimestamp.Value);
		lblLastPageUpdate.text = lastUpdateDate + " " + lastUpdateTime;
		lblLastTerminalUpdate.text = lastTerminalUpdateDate + " " + lastTerminalUpdateTime;
		lblLearningState.text = sendCardRF.IsLearning () ? "ON" : "OFF";
		FillCardsRFList (dealerCardRF);
		sendCardRF.EnableLearningButtons ();
	}

	/// <summary>
	/// The indicator is hidden for every event. Only a CardRFPollLearning reply with OK or
	/// OK-with-warning refreshes the screen; other statuses change nothing until the next poll.
	/// </summary>
	public void DoEvent (ServicesManager.ServiceEventType serviceEventType, System.Object obj) {
		topBar.LoadingScript.ShowIndicator (false);
		if (serviceEventType == ServicesManager.ServiceEventType.CardRFPollLearning) {
			OCTOEMobile data = (OCTOEMobile)obj;
			if (data.TransactionStatus == ServicesManager.TransactionStatusTypes.RESULT_OK || data.TransactionStatus == ServicesManager.TransactionStatusTypes.RESULT_OK_WITH_WARNING) {
				FillVoucherInformations (data);
			}
		}
	}

	/// <summary>
	/// Across polls, rows are only added or updated. The whole list is destroyed only when NumCards
	/// is exactly "0", which also shows the localized no-cards row.
	/// </summary>
	private void FillCardsRFList (EVVIVIADealerCardRF dealerCardRF) {
		bool isLearning = sendCardRF.IsLearning ();
		if (!dealerCardRF.NumCards.Value.Equals ("0")) {
			noCardRow.SetActive (false);
			foreach (Field card in dealerCardRF.Cards) {
				// Null, empty and NULL_CARD_RF values are skipped, so they never produce a row.
				if (card.Value != null && !card.Value.Equals (String.Empty) && !card.Value.Equals (NULL_CARD_RF)) {
					InstantiateCardRF (card.Value, isLearning);
				}
			}
		} else {
			CleanAllCards ();
			lblNoCardRfRow.text = LanguageLoader.instance.GetWordByPageField ("pageCardRF", "lbl_no_cards");
			noCardRow.SetActive (true);
		}
	}

	/// <summary>
	/// Rows are matched by label text. A match only has its remove button refreshed, so repeated
	/// polls add no duplicates. For example, polls returning A,B and then A,B,C create one new row,
	/// for C.
	/// </summary>
	private void InstantiateCardRF (string cardRF, bool isLearning) {
		bool isPresent = false;
		foreach (CardRFRow cardRFRow in cardRFRows) {
			if (cardRFRow.lblCardRF.text.Equals (cardRF)) {
				isPresent = true;
				cardRFRow.btRemove.interactable = isLearning;
			}
		}
		if (!isPresent) {
			GameObject cardRFRowGameObject = (GameObject)Instantiate (this.cardRFPrefab);
			// SetParent keeps the world transform, so the local scale is reset to 1 below to undo
			// any scaling from the content panel.
			cardRFRowGameObject.transform.SetParent (cardRFContentPanel);
			cardRFRowGameObject.transform.localScale = new Vector3 (1f, 1f, 1f);
			CardRFRow cardRFRow = cardRFRowGameObject.GetComponent<CardRFRow> ();
			cardRFRow.lblCardRF.text = cardRF;
			// The row sends its DoRemoveCard message to this GameObject once the user confirms
			// removal.
			cardRFRow.cardRFPanel = gameObject;
			cardRFRow.yesNoDialog = yesNoDialog;
			// A card can be removed only while learning is on.
			cardRFRow.btRemove.interactable = isLearning;
			cardRFRowGameObjects.Add (cardRFRowGameObject);
			cardRFRows.Add (cardRFRow);
		}
	}

	/// <summary>
	/// Destroy takes effect at the end of the frame, but both lists are emptied at once, so later
	/// lookups ignore the dying rows.
	/// </summary>
	public void CleanAllCards () {
		foreach (GameObject cardRFRowGameObject in cardRFRowGameObjects) {
			Destroy (cardRFRowGameObject);
		}
		cardRFRows.Clear ();
		cardRFRowGameObjects.Clear ();
	}

	/// <summary>
	/// Each list is checked on its own, and the GameObject is destroyed even when neither list held
	/// it.
	/// </summary>
	public void CleanCard (CardRFRow cardRFRow, GameObject cardRFRowGameObject) {
		if (cardRFRows.Contains (cardRFRow)) {
			cardRFRows.Remove (cardRFRow);
		}
		if (cardRFRowGameObjects.Contains (cardRFRowGameObject)) {
			cardRFRowGameObjects.Remove (cardRFRowGameObject);
		}
		Destroy (cardRFRowGameObject);
	}

	/// <summary>
	/// Offline, it only fills the voucher labels and does not poll. Online, it polls at once (delay
	/// 0) and then every 5 seconds until CancelInvoke.
	/// </summary>
	public void CheckOfflineMode () {
		bool isOfflineMode = ServicesManager.instance.evviviaMobileVoucher.isOffline;
		cardRFPanel.SetActive (!isOfflineMode);
		cardRFPanelOffline.SetActive (isOfflineMode);
		if (isOfflineMode) {
			SetVoucherInfo ();
		} else {
			InvokeRepeating ("DoPollStatus", 0f, 5f);
		}
	}

	/// <summary>
	/// Online, it passes only with at least one row; with none, it shows the localized alert,
	/// re-enables Proceed and fails. The offline panel always passes, and with neither panel active
	/// it fails.
	/// </summary>
	public bool isValid () {
		if (cardRFPanel.activeSelf) {
			if (cardRFRows.Count > 0) {
				return true;
			} else {
				alertDialog.message.text = LanguageLoader.instance.GetWordByPageField ("pageCardRF", "mess_invalid");
				alertDialog.ShowAlert ();
				topBar.ProceedButton.interactable = true;
				return false;
			}
		} else if (cardRFPanelOffline.activeSelf) {
			return true;
		};
		return false;
	}

	/// <summary>
	/// The own index starts the screen through CheckOfflineMode; any other index runs the teardown.
	/// </summary>
	public void AnimatorChangeCallback (int index) {
		if (index == CARDRF_PANEL_ANIMATOR_INDEX) {
			CheckOfflineMode ();
		} else {
			CancelInvoke ("DoPollStatus");
			ServicesManager.instance.RemoveEventListener (this);
			CleanAllCards ();
			sendCardRF.cardRFXml = null;
		}
	}

	private void SetVoucherInfo () {
		EVVIVIAVoucher evviviaVoucher = ServicesManager.instance.evviviaMobileVoucher;
		lblName.text = evviviaVoucher.Name.Value;
		lblSurname.text = evviviaVoucher.Surname.Value;
		lblVoucherID.text = evviviaVoucher.IdVoucher.Value;
		lblPlate.text = evviviaVoucher.Plate.Value;
		lblMake.text = evviviaVoucher.VehicleMake.Value;
		// Models longer than 12 characters are cut: a 15-character model shows its first 12
		// characters plus "...".
		lblModel.text = evviviaVoucher.VehicleModel.Value.Length > 12 ? evviviaVoucher.VehicleModel.Value.Substring (0, 12) + "..." : evviviaVoucher.VehicleModel.Value;
	}
}
