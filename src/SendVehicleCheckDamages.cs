/*
 * Submits the damage markers placed on the vehicle for the current voucher, or aborts the
 * installation. IsValid reads every marker into six parallel string arrays, and DoSend passes
 * those arrays on to be saved locally or sent. The arrays are only filled by IsValid, so it must
 * run before DoSend. DoAbort temporarily moves this listener from VehicleDamage to
 * InstallationAbort, and DoEvent moves it back when the abort reply arrives.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SendVehicleCheckDamages: MonoBehaviour, IServiceSend, IEventListener, IYesNoDialogCallback
{
	public AlertDialog alertDialog;
    public YesNoDialog yesNoDialog;
	public TopBar topBar;
	public VehicleCheckDamagesPanel vehicleCheckDamagesPanel;

	/// <summary>
	/// Parallel arrays in which the same index describes the same marker. They are hidden from the
	/// Inspector and rebuilt on every IsValid call.
	/// </summary>
	[HideInInspector]
	public string[] imagesBase64;
	[HideInInspector]
	public string[] notesList;
	[HideInInspector]
	public string[] damageTypeList;
	[HideInInspector]
	public string[] damageSeverityList;
	[HideInInspector]
	public string[] posX;
	[HideInInspector]
	public string[] posY;
		
	private GameObject target;
	/// <summary>
	/// Working field holding the current marker's damage information during the IsValid loop.
	/// </summary>
	private TargetDamageInformation targetDamage;
	private List<CheckDamagesPrefab> vehicleDamagePopup;

	void Start()
	{
		ServicesManager.instance.AddEventListener (ServicesManager.ServiceEventType.VehicleDamage, this);
		// Replaces any Inspector-assigned dialog with the panel's own alert dialog.
		alertDialog = vehicleCheckDamagesPanel.alertDialog;
	}
	
	void OnDestroy()
	{
		ServicesManager.instance.RemoveEventListener (this);
	}
	
	public void DoEvent(ServicesManager.ServiceEventType serviceEventType, System.Object obj) {

		this.topBar.LoadingScript.ShowIndicator (false);
		topBar.ProceedButton.interactable = true;

		if (serviceEventType == ServicesManager.ServiceEventType.VehicleDamage) {
			OCTOEMobile evviviaEMobile = (OCTOEMobile)obj;
			
			// Success, with or without a warning, advances to the next panel.
			if (evviviaEMobile.TransactionStatus == ServicesManager.TransactionStatusTypes.RESULT_OK || evviviaEMobile.TransactionStatus == ServicesManager.TransactionStatusTypes.RESULT_OK_WITH_WARNING) {
				UIUtil.GetMainPanelSwitch ().GotoNextPanel ();
			} else {
				alertDialog.message.text = evviviaEMobile.StatusDescription;
				alertDialog.ShowAlert ();
			}
		} else if (ServicesManager.ServiceEventType.InstallationAbort ==  serviceEventType) {
			// Re-subscribes to VehicleDamage before acting on the abort result, so later sends
			// still reach DoEvent. A successful abort leaves the flow for the voucher search
			// panel.
			OCTOEMobile evviviaEMobile = (OCTOEMobile)obj;
			ServicesManager.instance.RemoveEventListener (this);
			ServicesManager.instance.AddEventListener (ServicesManager.ServiceEventType.VehicleDamage, this);
			
			if (evviviaEMobile.TransactionStatus == ServicesManager.TransactionStatusTypes.RESULT_OK) {
				UIUtil.GetMainPanelSwitch ().GotoSearchVoucherPanel();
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
	/// Never rejects; it only snapshots the markers. Each marker must have a
	/// TargetDamageInformation child and a TargetNotePhoto child. With no markers, all six arrays
	/// are empty.
	/// </summary>
	public bool IsValid() {

		vehicleDamagePopup = vehicleCheckDamagesPanel.CheckDamagesPrefabList;
		int size = vehicleDamagePopup.Count;
		imagesBase64 = new string[size];
		notesList = new string[size];
		damageTypeList = new string[size];
		damageSeverityList = new string[size];
		posX = new string[size];
		posY = new string[size];

		ServicesUtils servicesUtils = ServicesManager.instance.ServicesUtils;

		for (int i = 0; i < size; i++) {
			
			targetDamage = vehicleDamagePopup[i].GetComponentInChildren<TargetDamageInformation> ();
			
            // The damage name held on the marker is turned into the value sent, through
            // ServicesUtils.
            damageTypeList[i] = servicesUtils.DamageStringToInteger(targetDamage.damage);
			
            damageSeverityList[i] = targetDamage.severity;
            
            // Positions are rounded to whole numbers, using the to-even rule at halves: a marker
            // at x 40.5 is sent as "40".
            posX [i] = Math.Round(vehicleDamagePopup[i].x).ToString();
			posY [i] = Math.Round(vehicleDamagePopup[i].y).ToString();
			
			imagesBase64[i] = vehicleDamagePopup[i].GetComponentInChildren<TargetNotePhoto>().imageBase64;
			notesList[i] = vehicleDamagePopup[i].GetComponentInChildren<TargetNotePhoto>().note;
            
		}
		
		return true;
	}
	
	public void DoSend() {
		string idVoucher = ServicesManager.instance.evviviaMobileVoucher.IdVoucher.Value;
		// The spinner is shown before branching, so it appears on both the offline and the online
		// path.
		this.topBar.LoadingScript.ShowIndicator (true);

		// Offline: the markers are saved locally and the flow advances immediately.
		if (ServicesManager.instance.evviviaMobileVoucher.isOffline) {
			ServicesManager.instance.SaveVehicleDamages(
				idVoucher,
				imagesBase64,
				damageTypeList,
				damageSeverityList,
				posX,
				posY,
				notesList
			);
			UIUtil.GetMainPanelSwitch ().GotoNextPanel ();
		} else {
			ServicesManager.instance.SendVehicleDamages (
				idVoucher,
				imagesBase64,
				damageTypeList,
				damageSeverityList,
				posX,
				posY,
				notesList,
				this
			);
		}
	}

    /// <summary>
    /// YES marks the voucher offline and saves the voucher and login, so the next DoSend saves
    /// locally; NO changes nothing.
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
	/// The listener is removed and added again for InstallationAbort only; the abort reply
	/// registers it again for this step's send results.
	/// </summary>
	public void DoAbort()
	{
        ServicesManager.instance.RemoveEventListener (this);
		ServicesManager.instance.AddEventListener (ServicesManager.ServiceEventType.InstallationAbort, this);

		PanelSwitch panelSwitch  = UIUtil.GetMainPanelSwitch ();
		// The bitmask at the panel switch's current index identifies the operation being aborted.
		string bitmaskOperation = panelSwitch.BitmaskList [panelSwitch.BitmaskIndex];

		ServicesManager.instance.SendInstallationAbort (
			ServicesManager.instance.evviviaMobileVoucher.IdVoucher.Value, bitmaskOperation, this);
	}

	
}
