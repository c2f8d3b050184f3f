/*
 * Runs an OBU diagnostic session against the service layer. DoStartDiagnostic requests a start, a
 * successful reply triggers a poll, and polling repeats until the terminal reports it is enabled;
 * at that point the session is stopped automatically. Results are shown through
 * OBUDiagnosticInformations, and a car-control-panel label is updated while polling. Before every
 * request the component re-registers for only the one event type it expects. When another panel
 * index is reported, disableAllServiceCall makes DoEvent ignore replies, which ends the poll loop.
 */
using UnityEngine;
using UnityEngine.UI;

public class OBUDiagnosticPanel : MonoBehaviour, IAnimatorEventListener, IEventListener, IYesNoDialogCallback {

	private const int OBU_DIAGNOSTIC_PANEL_ANIMATOR_INDEX = 4;
	
	public GameObject DiagnosticOnlinePanel;
	public GameObject DiagnosticOfflinePanel;
	
	public YesNoDialog yesNoDialog;
	public AlertDialog alertDialog;
	public TopBar topBar;
	
	public Button btStart;
	public Button btStop;
	
	public OBUDiagnosticInformations diagnosticInfo;
	
	public Text lblCarControlPanel;
	
	public const string OBU_DIAGNOSTIC_TERMINAL_ENABLED = "1";
	public const string OBU_DIAGNOSTIC_TRUE = "y";
	public const string QUADRO_NEXT_STATE_ON = "ON";
	public const string CONTROL_PANEL_PAGE = "pageDiagnostic";
	public const string CONTROL_PANEL_ON_FIELD = "control_panel_on";
	public const string CONTROL_PANEL_OFF_FIELD = "control_panel_off";
	
	/// <summary>
	/// Set whenever an animator index other than 4 is reported, and checked first in DoEvent.
	/// </summary>
	bool disableAllServiceCall;
	
	// Use this for initialization
	void Start () 
	{
		ServicesManager.instance.ServicesUtils.gameObjectsEnabler.addGameObjectIfNotExits(OBU_DIAGNOSTIC_PANEL_ANIMATOR_INDEX, this.gameObject);
		// The control-panel label stays hidden until a poll returns a QuadroNextState value.
		lblCarControlPanel.gameObject.SetActive(false);
	}
	
	void OnDestroy()
	{
		ServicesManager.instance.RemoveEventListener(this);
	}

	#region IEventListener implementation
	public void DoEvent (ServicesManager.ServiceEventType serviceEventType, object obj)
	{
		if (disableAllServiceCall)
			return;
		
		if (serviceEventType == ServicesManager.ServiceEventType.OBUStartDiagnostic)
		{
			OCTOEMobile retObj = (OCTOEMobile)obj;
			
			// Both OK statuses count as success, and only then does polling start. Otherwise the
			// spinner is hidden and the service message is shown.
			if (retObj.TransactionStatus == ServicesManager.TransactionStatusTypes.RESULT_OK
				|| retObj.TransactionStatus == ServicesManager.TransactionStatusTypes.RESULT_OK_WITH_WARNING)
			{
				this.DoPollDiagnostic();
			}
			else
			{
				topBar.LoadingScript.ShowIndicator(false);
				alertDialog.message.text = retObj.StatusDescription;
				alertDialog.ShowAlert();
			}
		}
		else if (serviceEventType == ServicesManager.ServiceEventType.OBUStopDiagnostic)
		{
			OCTOEMobile retObj = (OCTOEMobile)obj;
			if (retObj.TransactionStatus == ServicesManager.TransactionStatusTypes.RESULT_OK
				|| retObj.TransactionStatus == ServicesManager.TransactionStatusTypes.RESULT_OK_WITH_WARNING)
			{
				topBar.LoadingScript.ShowIndicator(false);
			}
			else
			{
				topBar.LoadingScript.ShowIndicator(false);
				alertDialog.message.text = retObj.StatusDescription;
				alertDialog.ShowAlert();
			}
		}
		else if (serviceEventType == ServicesManager.ServiceEventType.OBUPollDiagnostic)
		{
			OCTOEMobile retObj = (OCTOEMobile)obj;
			if (retObj.TransactionStatus == ServicesManager.TransactionStatusTypes.RESULT_OK
				|| retObj.TransactionStatus == ServicesManager.TransactionStatusTypes.RESULT_OK_WITH_WARNING)
			{
				// Fields are refreshed before deciding whether to keep polling.
				diagnosticInfo.FillDiagnosticFields(retObj);
				
				// TerminalResponse "1" ends the loop. StopDiagnostic enables Proceed, shows the
				// banner message and sends the stop request.
				if (retObj.EVVIVIABody.EVVIVIAResult.TerminalResponse.Value != null &&
					retObj.EVVIVIABody.EVVIVIAResult.TerminalResponse.Value.Equals(OBU_DIAGNOSTIC_TERMINAL_ENABLED))
				{
					lblCarControlPanel.gameObject.SetActive(false);
					
					StopDiagnostic();
				}
				else
				{
					// Gestione Pannello Controllo Autovettura
					string sottoQuadro = ServicesManager.instance.evviviaMobileVoucher.Sottoquadro.Value;
					// The label is managed only when the voucher's Sottoquadro is "y" in any case;
					// otherwise it is left as it is.
					if (sottoQuadro.ToLower().Equals(OBU_DIAGNOSTIC_TRUE))
					{
						Field field = retObj.EVVIVIABody.EVVIVIAResult.QuadroNextState;
						if ( field != null && field.Value != null)  
						{
							lblCarControlPanel.gameObject.SetActive(true);
							
							// "ON" in any case selects the on text; every other non-null value
							// selects the off text.
							if (field.Value.ToUpper().Equals(QUADRO_NEXT_STATE_ON))
							{
								lblCarControlPanel.text = LanguageLoader.instance.GetWordByPageField(
									CONTROL_PANEL_PAGE,
									CONTROL_PANEL_ON_FIELD);
							}
							else
							{
								lblCarControlPanel.text = LanguageLoader.instance.GetWordByPageField(
									CONTROL_PANEL_PAGE,
									CONTROL_PANEL_OFF_FIELD);
							}
						}
						else
						{
							lblCarControlPanel.text = string.Empty;
							lblCarControlPanel.gameObject.SetActive(false);
						}
					}
					                             
					// Each non-final reply immediately issues the next poll, with no delay between
					// requests.
					DoPollDiagnostic();
				}
			}
			else
			{
				// A failed poll hides the spinner and ends the loop, while the buttons keep their
				// started state.
				topBar.LoadingScript.ShowIndicator(false);
				alertDialog.message.text = retObj.StatusDescription;
				alertDialog.ShowAlert();
			}
		}
		else if (serviceEventType == ServicesManager.ServiceEventType.WWWError)
		{
			// On a network error the user is offered a switch to offline mode; the answer arrives
			// in YesNoDialogPress.
			yesNoDialog.message.text = LanguageLoader.instance.GetWordByPageField(
				"common", 
				"goto_offline");
			yesNoDialog.AddListener(this.gameObject);
			yesNoDialog.ShowAlert(this.gameObject);
		}
	}
	#endregion
	
	public void DoStartDiagnostic()
	{
		topBar.LoadingScript.ShowIndicator(true);
		
		// Removing before adding keeps a single subscription, for the start reply only.
		ServicesManager.instance.RemoveEventListener(this);
		ServicesManager.instance.AddEventListener(ServicesManager.ServiceEventType.OBUStartDiagnostic, this);
		ServicesManager.instance.StartDiagnostic(ServicesManager.instance.evviviaMobileVoucher.IdVoucher.Value, this);
		
		// Start is disabled and Stop enabled right away, before any reply arrives.
		btStart.interactable = false;
		btStop.interactable = true;
	}
	
	public void DoStopDiagnostic()
	{
		topBar.LoadingScript.ShowIndicator(true);
		
		lblCarControlPanel.gameObject.SetActive(false);
		
		ServicesManager.instance.RemoveEventListener(this);
		ServicesManager.instance.AddEventListener(ServicesManager.ServiceEventType.OBUStopDiagnostic, this);
		ServicesManager.instance.StopDiagnostic(ServicesManager.instance.evviviaMobileVoucher.IdVoucher.Value, this);
		
		btStart.interactable = true;
		btStop.interactable = false;
	}
	
	public void DoPollDiagnostic()
	{
		topBar.LoadingScript.ShowIndicator(true);
		
		ServicesManager.instance.RemoveEventListener(this);
		ServicesManager.instance.AddEventListener(ServicesManager.ServiceEventType.OBUPollDiagnostic, this);
		ServicesManager.instance.PollDiagnostic(ServicesManager.instance.evviviaMobileVoucher.IdVoucher.Value, this);
	}
	
	public void CheckOfflinePanel()
	{
		bool isOffline = ServicesManager.instance.evviviaMobileVoucher.isOffline;
		DiagnosticOnlinePanel.SetActive(!isOffline);
		DiagnosticOfflinePanel.SetActive(isOffline);
	}
	
	#region IAnimatorEventListener implementation
	public void AnimatorChangeCallback (int index)
	{
		if (index == OBU_DIAGNOSTIC_PANEL_ANIMATOR_INDEX)
		{
			disableAllServiceCall = false;
			// Proceed stays disabled on this panel until the terminal reports it is enabled.
			topBar.ProceedButton.interactable = false;
		}
		else
		{
			disableAllServiceCall = true;
		}
	}
	#endregion

	#region IYesNoDialogCallback implementation
	public void YesNoDialogPress (YesNoDialog.YesNoDialogButtonEnum yesNoButton)
	{
		yesNoDialog.RemoveListener(this.gameObject);
		switch (yesNoButton) {
			case YesNoDialog.YesNoDialogButtonEnum.YES:
				// Yes persists the voucher as offline, saves the login and swaps to the offline
				// subpanel. No only closes the dialog.
				ServicesManager.instance.evviviaMobileVoucher.isOffline = true;
				ServicesManager.SQLStatementTypeEnum sql;
				ServicesManager.instance.SaveVoucher(EVVIVIAVoucher.ToEvviviaVoucherDTO(ServicesManager.instance.evviviaMobileVoucher), out sql);
				ServicesManager.instance.SaveLogin();
				CheckOfflinePanel();
				break;
			case YesNoDialog.YesNoDialogButtonEnum.NO:
				break;
		}
	}
	#endregion
	
	/// <summary>
	/// Called only from the poll handler, once the terminal reports it is enabled.
	/// </summary>
	private void StopDiagnostic()
	{
		topBar.ProceedButton.interactable = true;
		alertDialog.message.text = LanguageLoader.instance.GetWordByPageField(CONTROL_PANEL_PAGE, "mess_banner_can_active");
		alertDialog.ShowAlert();
		this.DoStopDiagnostic();
	}
}
