/*
 * Represents one row in the voucher search results. It opens a voucher in PanelSwitch or saves it
 * for offline work. Opening passes the voucher through the PanelSwitch setter, which resets the
 * step index to 0. It then rebuilds the step list before showing the current step. Saving reports
 * an insert, an update, or a failure through the search screen's alert dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResultRowSearchVoucher : MonoBehaviour {

	public Text labelName;
	public Text labelSurname;
	public Text labelPlate;
	public Text labelVoucherId;
	public Text labelMake;
	public Text labelModel;
	public Text labelColour;
	public Text labelVin;
	public Text labelContract;
	[HideInInspector]
	public Button btProceed;
	public Button btNextPanel;
	public Button btSaveVoucher;
	public Animator saveArrowAnimator;
	[HideInInspector]
	public YesNoDialog yesNoDialog;
	
	public EVVIVIAVoucher EvviviaVoucher { get; set; }

	[HideInInspector]
	public SearchVoucher searchVoucher;



	/// <summary>
	/// A saved voucher is worked offline and its save button is disabled.
	/// </summary>
	public void SetIsVoucherSaved (bool value) {
		this.btSaveVoucher.interactable = !value;
		EvviviaVoucher.isOffline = value;
	}


	/// <summary>
	/// The steps must be generated before GotoCurrentPanel, because that method reads BitmaskList.
	/// </summary>
	public void DoClick() {
		searchVoucher.panelSwitch.EVVIVIAVoucher = EvviviaVoucher;
		if (EvviviaVoucher.isOffline) {
			// Offline vouchers resume from InstallationBitmask, while online ones use
			// InstallationBitmaskDesiderata.
			EvviviaVoucher.BitmaskList.GenerateBitmaskList (EvviviaVoucher.InstallationBitmask.Value);
		} else {
			EvviviaVoucher.BitmaskList.GenerateBitmaskList(EvviviaVoucher.InstallationBitmaskDesiderata.Value);
		}
		searchVoucher.panelSwitch.GotoCurrentPanel ();
		if (EvviviaVoucher.IsDisassembly) {
			// After the panel opens, the server's status text is shown if the disassembly is not
			// authorized or belongs to another installer.
			if (EvviviaVoucher.DisassemblyStatusCode == SearchVoucher.DISASSEMBLY_NOT_AUTHORIZED || EvviviaVoucher.DisassemblyStatusCode == SearchVoucher.DISASSEMBLY_OTHER_INSTALLER) {
				yesNoDialog.message.text = EvviviaVoucher.DisassemblyStatusDescription;
				yesNoDialog.AddListener (gameObject);
				yesNoDialog.ShowAlert (gameObject);
			}
		}
	}

	public void DoClickSaveVoucher() {
		ServicesManager.SQLStatementTypeEnum sqlStatementType;
		if (ServicesManager.instance.SaveVoucher(global::EVVIVIAVoucher.ToEvviviaVoucherDTO (EvviviaVoucher), out sqlStatementType)) {
			// The save button is hidden only on success. A statement type other than INSERT or
			// UPDATE leaves the alert text unchanged.
			this.btSaveVoucher.gameObject.SetActive(false);
			switch (sqlStatementType) {
				case ServicesManager.SQLStatementTypeEnum.INSERT:
					searchVoucher.alertDialog.message.text = LanguageLoader.instance.GetWordByPageField("pageSearchVoucher","voucher_stored");
				break;
				case ServicesManager.SQLStatementTypeEnum.UPDATE:
					searchVoucher.alertDialog.message.text = LanguageLoader.instance.GetWordByPageField("pageSearchVoucher","voucher_stored_updated");
				break;
			}

		} else {
			searchVoucher.alertDialog.message.text = LanguageLoader.instance.GetWordByPageField("pageSearchVoucher","voucher_stored_error");
		}
		
		searchVoucher.alertDialog.ShowAlert ();
	}

}
