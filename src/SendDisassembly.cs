/*
 * Handles the maintenance request of the disassembly step. DoMaintenanceRequest calls the service,
 * and DoEvent records the result in isValid and updates disassemblyPanel. IsValid reports that
 * result, and DoSend simply moves to the next panel. A network error offers switching the voucher
 * to offline mode.
 */
using UnityEngine;
using UnityEngine.UI;

public class SendDisassembly : MonoBehaviour, IServiceSend, IEventListener, IYesNoDialogCallback {

	public YesNoDialog 	yesNoDialog;
	
	public DisassemblyPanel 	disassemblyPanel;
	
	/// <summary>
	/// False until a maintenance request succeeds, and set back to false when one fails.
	/// </summary>
	private bool 		isValid;
	
	// Use this for initialization
	void Start () 
	{
		isValid = false;
	}
	
	// Update is called once per frame
	void Update () 
	{

	}
	
	void OnDestroy()
	{
		ServicesManager.instance.RemoveEventListener(this);
	}
	
	#region IEventListener implementation
	public void DoEvent (ServicesManager.ServiceEventType serviceEventType, object obj)
	{
		if (serviceEventType == ServicesManager.ServiceEventType.DisassemblyMaintenance)
		{
			disassemblyPanel.topBar.LoadingScript.ShowIndicator(false);
			
			OCTOEMobile retObj = (OCTOEMobile)obj;
			if (retObj.TransactionStatus == ServicesManager.TransactionStatusTypes.RESULT_OK
			    || retObj.TransactionStatus == ServicesManager.TransactionStatusTypes.RESULT_OK_WITH_WARNING)
			{
				// Success enables Proceed and swaps the state image to stateOverrideSprite.
				disassemblyPanel.topBar.ProceedButton.interactable = true;
				disassemblyPanel.stateImage.overrideSprite = disassemblyPanel.stateOverrideSprite;
				isValid = true;
			}
			else
			{
				// The request button is re-enabled only on failure or a network error, which
				// allows a retry.
				disassemblyPanel.btMaintenanceRequest.interactable = true;
				disassemblyPanel.alertDialog.message.text = retObj.StatusDescription;
				disassemblyPanel.alertDialog.ShowAlert();
				isValid = false;
			}
		}
		else if (serviceEventType == ServicesManager.ServiceEventType.WWWError)
		{
			disassemblyPanel.topBar.LoadingScript.ShowIndicator(false);
			
			yesNoDialog.message.text = LanguageLoader.instance.GetWordByPageField(
				"common", 
				"goto_offline");
			yesNoDialog.AddListener(this.gameObject);
			yesNoDialog.ShowAlert(this.gameObject);
			
			disassemblyPanel.btMaintenanceRequest.interactable = true;
		}
	}
	#endregion
	
	#region IServiceSend implementation
	/// <summary>
	/// The request has already been made by this point, so sending only moves on.
	/// </summary>
	public void DoSend ()
	{
		UIUtil.GetMainPanelSwitch().GotoNextPanel();
	}
	#endregion
	
	public void DoMaintenanceRequest()
	{
		disassemblyPanel.topBar.LoadingScript.ShowIndicator(true);
		
		// Re-registering keeps a single subscription, to the maintenance reply.
		ServicesManager.instance.RemoveEventListener(this);
		ServicesManager.instance.AddEventListener(ServicesManager.ServiceEventType.DisassemblyMaintenance, this);
		ServicesManager.instance.SetMaintenanceRequest(ServicesManager.instance.evviviaMobileVoucher.IdVoucher.Value, this);
		
		// Stays disabled until a reply arrives, so the request cannot be sent twice in the
		// meantime.
		disassemblyPanel.btMaintenanceRequest.interactable = false;
	}
	
	#region IServiceSend implementation
	public bool IsValid ()
	{
		return isValid;
	}
	#endregion

	#region IYesNoDialogCallback implementation
	public void YesNoDialogPress (YesNoDialog.YesNoDialogButtonEnum yesNoButton)
	{
		yesNoDialog.RemoveListener(this.gameObject);
		switch (yesNoButton) {
			case YesNoDialog.YesNoDialogButtonEnum.YES:
				// Yes marks the voucher offline, saves the voucher and login, and lets the panel
				// switch to its offline layout.
				ServicesManager.instance.evviviaMobileVoucher.isOffline = true;
				ServicesManager.SQLStatementTypeEnum sql;
				ServicesManager.instance.SaveVoucher(EVVIVIAVoucher.ToEvviviaVoucherDTO(ServicesManager.instance.evviviaMobileVoucher), out sql);
				ServicesManager.instance.SaveLogin();
				disassemblyPanel.CheckOfflineMode();
				break;
			case YesNoDialog.YesNoDialogButtonEnum.NO:
				break;
		}
	}
	#endregion
}
