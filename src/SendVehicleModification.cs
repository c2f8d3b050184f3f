/*
 * Submits the vehicle modification documents, each an image and a note, for the current voucher,
 * or aborts the installation. IsValid copies the rows of the VehicleModificationCheck on the same
 * GameObject into two parallel arrays, and DoSend saves or sends those arrays. DoEvent handles
 * both the send reply and the abort reply, moving the listener back to VehicleModifications after
 * an abort.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SendVehicleModification : MonoBehaviour, IServiceSend, IEventListener , IYesNoDialogCallback
{
	public AlertDialog alertDialog;
    public YesNoDialog yesNoDialog;
    public TopBar topBar;

	/// <summary>
	/// Parallel arrays in which index i holds the image and the note of row i; they are rebuilt on
	/// every IsValid call.
	/// </summary>
	[HideInInspector]
	public string[] docsImagesBase64;
	[HideInInspector]
	public string[] notesList;

	/// <summary>
	/// The row list is taken from VehicleModificationCheck rather than owned here; it is replaced
	/// on each IsValid call.
	/// </summary>
	private List<TargetNotePhoto> rows = new List<TargetNotePhoto>();

	void Start()
	{
		ServicesManager.instance.AddEventListener (ServicesManager.ServiceEventType.VehicleModifications, this);
	}

	void OnDestroy()
	{
		ServicesManager.instance.RemoveEventListener (this);
	}

	public void DoEvent(ServicesManager.ServiceEventType serviceEventType, System.Object obj) {

		this.topBar.LoadingScript.ShowIndicator (false);
		topBar.ProceedButton.interactable = true;

		if (serviceEventType == ServicesManager.ServiceEventType.VehicleModifications) {
			OCTOEMobile evviviaEMobile = (OCTOEMobile)obj;

			// Success, with or without a warning, advances to the next panel.
			if (evviviaEMobile.TransactionStatus == ServicesManager.TransactionStatusTypes.RESULT_OK || evviviaEMobile.TransactionStatus == ServicesManager.TransactionStatusTypes.RESULT_OK_WITH_WARNING) {
				UIUtil.GetMainPanelSwitch ().GotoNextPanel ();
			} else {
				alertDialog.message.text = evviviaEMobile.StatusDescription;
				alertDialog.ShowAlert ();
			}
		} else if (ServicesManager.ServiceEventType.InstallationAbort ==  serviceEventType) {
			// Restores the VehicleModifications subscription that DoAbort removed, then goes to
			// voucher search on success or shows the status text otherwise.
			OCTOEMobile evviviaEMobile = (OCTOEMobile)obj;
			ServicesManager.instance.RemoveEventListener (this);
			ServicesManager.instance.AddEventListener (ServicesManager.ServiceEventType.VehicleModifications, this);

			if (evviviaEMobile.TransactionStatus == ServicesManager.TransactionStatusTypes.RESULT_OK) {
				UIUtil.GetMainPanelSwitch().GotoSearchVoucherPanel();
			} else {
				alertDialog.message.text = evviviaEMobile.StatusDescription;
				alertDialog.ShowAlert ();
			}
		} else if (ServicesManager.ServiceEventType.WWWError ==  serviceEventType) {
            this.yesNoDialog.message.text = LanguageLoader.instance.GetWordByPageField("common", "goto_offline");
            this.yesNoDialog.AddListener(this.gameObject);
            this.yesNoDialog.ShowAlert(this.gameObject);
        }

	}

	/// <summary>
	/// Never rejects; it requires a VehicleModificationCheck component on this GameObject. With
	/// zero rows, both arrays are empty.
	/// </summary>
	public bool IsValid() {
		this.rows = this.gameObject.GetComponent<VehicleModificationCheck> ().rows;
		this.docsImagesBase64 = new string[this.rows.Count];
		this.notesList = new string[this.rows.Count];
		for (int i = 0; i < this.rows.Count; i++) {
			this.docsImagesBase64[i] = this.rows[i].imageBase64;
			this.notesList[i] = this.rows[i].note;
		}
		return true;
	}

	public void DoSend() {
		string idVoucher = ServicesManager.instance.evviviaMobileVoucher.IdVoucher.Value;
        // Offline: the documents are saved locally and the flow advances without a reply.
        if (ServicesManager.instance.evviviaMobileVoucher.isOffline) {
			ServicesManager.instance.SaveVehicleModification (idVoucher, docsImagesBase64, notesList);
			UIUtil.GetMainPanelSwitch ().GotoNextPanel();
		} else {
            this.topBar.LoadingScript.ShowIndicator(true);
            ServicesManager.instance.SendVehicleModification(idVoucher, this.docsImagesBase64, this.notesList, this);
        }
	}


    /// <summary>
    /// YES marks the voucher offline and saves the voucher and login; NO leaves the voucher online.
    /// </summary>
    public void YesNoDialogPress(YesNoDialog.YesNoDialogButtonEnum yesNoButton)
    {
        this.yesNoDialog.RemoveListener(this.gameObject);
        switch (yesNoButton)
        {
            case YesNoDialog.YesNoDialogButtonEnum.YES:
                ServicesManager.instance.evviviaMobileVoucher.isOffline = true;
                ServicesManager.SQLStatementTypeEnum DBOperation;
                ServicesManager.instance.SaveVoucher(EVVIVIAVoucher.ToEvviviaVoucherDTO(ServicesManager.instance.evviviaMobileVoucher), out DBOperation);
                ServicesManager.instance.SaveLogin();
                break;

            case YesNoDialog.YesNoDialogButtonEnum.NO:
                break;
        }
    }

	/// <summary>
	/// The listener is swapped to InstallationAbort only; the abort reply swaps it back to
	/// VehicleModifications.
	/// </summary>
	public void DoAbort()
	{
		ServicesManager.instance.RemoveEventListener (this);
		ServicesManager.instance.AddEventListener (ServicesManager.ServiceEventType.InstallationAbort, this);

		PanelSwitch panelSwitch  = UIUtil.GetMainPanelSwitch ();

		// The bitmask at the current index identifies the operation being aborted.
		string bitmaskOperation = panelSwitch.BitmaskList [panelSwitch.BitmaskIndex];

		ServicesManager.instance.SendInstallationAbort (
			ServicesManager.instance.evviviaMobileVoucher.IdVoucher.Value, bitmaskOperation, this);
	}
	
}
