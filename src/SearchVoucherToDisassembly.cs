/*
 * A form shown over a SearchVoucher result that lets the user force a disassembly. ShowForm fills
 * in the voucher ID and stores the search's status code and object. DoClickForceDisassembly checks
 * the inputs and sends the request, and DoEvent handles the reply. On success it reruns the
 * voucher search and then clears and hides the form; on a failure status or a WWWError it shows
 * the message and keeps the form open. Visibility depends only on the CanvasGroup's alpha,
 * interactable and blocksRaycasts.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SearchVoucherToDisassembly : MonoBehaviour, IEventListener {
	public InputField txtVoucherID;
	public InputField txtCF;
	public InputField txtPlate;
	private SearchVoucher searchVoucher;
	private int transactionStatusCode;
	public CanvasGroup canvasGroup;
	public LoadingScript loading;
	public AlertDialog alertDialog;

	void Awake () {
		// Starts hidden, empty and not clickable until ShowForm is called.
		CloseForm ();
	}

	void Update () {
	}

	public void DoEvent (ServicesManager.ServiceEventType serviceEventType, System.Object obj) {
		// Runs before the branches, so any reply unlocks the form again.
		loading.ShowIndicator (false);
		canvasGroup.interactable = true;
		if (serviceEventType == ServicesManager.ServiceEventType.ForceDisassembly) {
			OCTOEMobile data = (OCTOEMobile)obj;
			if (data.TransactionStatus == ServicesManager.TransactionStatusTypes.RESULT_OK) {
				// Must run before CloseForm, because it reads txtVoucherID.text, which CloseForm
				// empties.
				DoSearchToDisassembly ();
				CloseForm ();
			} else {
				alertDialog.message.text = data.StatusDescription;
				alertDialog.ShowAlert ();
			}
		} else if (serviceEventType == ServicesManager.ServiceEventType.WWWError) {
			alertDialog.message.text = obj.ToString ();
			alertDialog.ShowAlert ();
		}
	}

	public void DoClickForceDisassembly () {
		// CF and plate are both required; the voucher ID is not checked.
		if (!txtCF.text.Equals (string.Empty) && !txtPlate.text.Equals (string.Empty)) {
			ServicesManager.instance.RemoveEventListener (this);
			ServicesManager.instance.AddEventListener (ServicesManager.ServiceEventType.ForceDisassembly, this);
			// DISASSEMBLY_NOT_AUTHORIZED sends 1, DISASSEMBLY_OTHER_INSTALLER sends 0, and any
			// other code sends -1.
			int status = -1;
			if (transactionStatusCode == SearchVoucher.DISASSEMBLY_NOT_AUTHORIZED) {
				status = 1;
			} else if (transactionStatusCode == SearchVoucher.DISASSEMBLY_OTHER_INSTALLER) {
				status = 0;
			}
			// The form stays locked until DoEvent runs.
			canvasGroup.interactable = false;
			loading.ShowIndicator (true);
			ServicesManager.instance.ForceDisassembly (txtVoucherID.text.Trim (), status, txtCF.text.Trim (), txtPlate.text.Trim (), this);
		} else {
			alertDialog.message.text = LanguageLoader.instance.GetWordByPageField ("pageSearchVoucher", "mess_insert_search_param");
			alertDialog.ShowAlert ();
		}
	}

	public void ShowForm (SearchVoucher searchVoucher) {
		txtVoucherID.text = searchVoucher.voucherID;
		transactionStatusCode = searchVoucher.transactionStatusCode;
		this.searchVoucher = searchVoucher;
		canvasGroup.alpha = 1;
		canvasGroup.interactable = true;
		canvasGroup.blocksRaycasts = true;
	}

	public void CloseForm () {
		txtVoucherID.text = string.Empty;
		txtCF.text = string.Empty;
		txtPlate.text = string.Empty;
		canvasGroup.alpha = 0;
		canvasGroup.interactable = false;
		canvasGroup.blocksRaycasts = false;
	}

	public void DoSearchToDisassembly () {
		searchVoucher.ClearForm ();
		searchVoucher.SearchVoucherToDisassembly (txtVoucherID.text);
	}
}
