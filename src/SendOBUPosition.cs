/*
 * Runs the OBU position step of the voucher flow. The panel reports whether each item is placed
 * correctly through ValidateOBUInstallation, which stores four validity flags. IsValid reads those
 * flags and blocks progress with one combined alert while any visible item is unplaced. DoSend
 * reads the rounded coordinates of the four items and either saves them locally for an offline
 * voucher or submits them through ServicesManager, whose reply comes back in DoEvent. A WWWError
 * reply offers switching to offline mode. AnimatorChangeCallback clears the flags each time the
 * panel's animator index is reached.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SendOBUPosition : MonoBehaviour, IAnimatorEventListener, IServiceSend,IEventListener,IYesNoDialogCallback
{

	/// <summary>
	/// The four placeable items; ValidateOBUInstallation switches on this value to choose which
	/// flag and sprite to update.
	/// </summary>
	public enum OBUItem
	{
		Terminal,
		Accelerometer,
		GSM,
		GPS
	}

	public OBUPositionPanel obuPositionPanel;

	public TopBar topBar;
	public AlertDialog alertDialog;
    public YesNoDialog yesNoDialog;
	/// <summary>
	/// Set only by ValidateOBUInstallation and read by IsValid. They start false and are reset to
	/// false on each panel entry, so every visible item must be validated again after the panel
	/// reopens.
	/// </summary>
	private bool isTerminalValid = false;
	private bool isAccelerometerValid= false;
	private bool isGSMValid= false;
	private bool isGPSValid= false;

	/// <summary>
	/// Coordinate strings rebuilt at the start of each DoSend; an empty string marks an item whose
	/// GameObject is inactive.
	/// </summary>
	private string BBx = string.Empty;
	private string BBy = string.Empty;
	private string ACCx= string.Empty;
	private string ACCy= string.Empty;
	private string GSMx= string.Empty; 
	private string GSMy= string.Empty;
	private string GPSx= string.Empty;
	private string GPSy= string.Empty;




	void Start()
	{
		// Subscribes so DoEvent receives OBUPosition replies; OnDestroy removes the subscription.
		ServicesManager.instance.AddEventListener (ServicesManager.ServiceEventType.OBUPosition, this);
	}



	void OnDestroy()
	{
		ServicesManager.instance.RemoveEventListener (this);
	}

	public void DoEvent(ServicesManager.ServiceEventType serviceEventType, System.Object obj) {

		// Any reply ends the wait: it hides the spinner, re-enables Proceed, and restores the
		// panel buttons that the offline path of DoEvent's caller DoSend disables.
		this.topBar.LoadingScript.ShowIndicator (false);
		topBar.ProceedButton.interactable = true;
        this.EnableButton(true,true,true);
        if (ServicesManager.ServiceEventType.OBUPosition == serviceEventType)		{
			OCTOEMobile evviviaEMobile = (OCTOEMobile)obj;
			// A result with a warning counts as success and advances without showing the warning
			// text.
			if (evviviaEMobile.TransactionStatus == ServicesManager.TransactionStatusTypes.RESULT_OK || evviviaEMobile.TransactionStatus == ServicesManager.TransactionStatusTypes.RESULT_OK_WITH_WARNING) {
				UIUtil.GetMainPanelSwitch ().GotoNextPanel ();
			} else {
				alertDialog.message.text = evviviaEMobile.StatusDescription;
				alertDialog.ShowAlert ();
			}
		} else if(ServicesManager.ServiceEventType.WWWError ==  serviceEventType) {
            this.yesNoDialog.message.text = LanguageLoader.instance.GetWordByPageField("common", "goto_offline");
            // Registers this object so YesNoDialogPress receives the answer; YesNoDialogPress
            // removes the registration.
            this.yesNoDialog.AddListener(this.gameObject);
            this.yesNoDialog.ShowAlert(this.gameObject);
        }

	}
    /// <summary>
    /// Returns an empty string for an inactive item, so hidden items are sent blank. Otherwise it
    /// rounds with Math.Round's default to-even rule, so 12.5 becomes "12" and 13.5 becomes "14".
    /// </summary>
    private string GetItemCoordinate(OBU_Items item, bool isX)
    {        
        string value = string.Empty;
        if (!item.gameObject.activeSelf)
        {
            return string.Empty;
        }
        if (isX)
        {
            value = Math.Round(item.x).ToString();
        }
        else
        {
            value = Math.Round(item.y).ToString();
        }
        return value;
    }
    
    /// <summary>
    /// Visibility of each item comes from the voucher's values through CheckOBUItemValid. One
    /// localized line is appended for each item that is visible but not validated, so a visible
    /// terminal and a visible GPS that are both unvalidated produce two lines in a single alert.
    /// </summary>
    public bool IsValid() {
		EVVIVIAVoucher evviviaMobileVoucher =	ServicesManager.instance.evviviaMobileVoucher;
		
		bool accVisble = obuPositionPanel.CheckOBUItemValid(evviviaMobileVoucher.Acc.Value);
		bool BBVisble =	obuPositionPanel.CheckOBUItemValid(evviviaMobileVoucher.Bb.Value);
		bool GpsVisble = obuPositionPanel.CheckOBUItemValid(evviviaMobileVoucher.Gps.Value);
		bool GsmVisble = obuPositionPanel.CheckOBUItemValid(evviviaMobileVoucher.Gsm.Value);
		string invalidMessages = string.Empty;

		if(BBVisble && !isTerminalValid) {
			invalidMessages += LanguageLoader.instance.GetWordByPageField ("pageOBUPosition", "mess_pos_box_invalid") + "\n";
		}


        
        if (accVisble && !isAccelerometerValid) {
			invalidMessages += LanguageLoader.instance.GetWordByPageField ("pageOBUPosition", "mess_pos_acc_invalid") + "\n";
		}

		if (GsmVisble && !isGSMValid) {
			invalidMessages += LanguageLoader.instance.GetWordByPageField ("pageOBUPosition", "mess_pos_antenna_invalid") + "\n";
		}

		if (GpsVisble && !isGPSValid) {
			invalidMessages += LanguageLoader.instance.GetWordByPageField ("pageOBUPosition", "mess_pos_gps_invalid") + "\n";
		}

		if (!string.IsNullOrEmpty (invalidMessages)) {
			alertDialog.message.text = invalidMessages;
			alertDialog.ShowAlert ();
			// Leaves Proceed usable so the user can fix the placement and try again after closing
			// the alert.
			topBar.ProceedButton.interactable = true;
			return false;
		}
		return true;
	}

	/// <summary>
	/// Coordinates are read at send time, so they reflect wherever the items sit when Proceed is
	/// pressed.
	/// </summary>
	public void DoSend() {
        this.BBx = this.GetItemCoordinate(this.obuPositionPanel.obu_terminal,true); ;
        this.BBy = this.GetItemCoordinate(this.obuPositionPanel.obu_terminal, false); ;

        this.ACCx = this.GetItemCoordinate(this.obuPositionPanel.obu_accelerometer, true); ;
        this.ACCy = this.GetItemCoordinate(this.obuPositionPanel.obu_accelerometer, false); ;

        this.GPSx = this.GetItemCoordinate(this.obuPositionPanel.obu_gps, true); ;
        this.GPSy = this.GetItemCoordinate(this.obuPositionPanel.obu_gps, false); ;

        this.GSMx = this.GetItemCoordinate(this.obuPositionPanel.obu_gsm, true); ;
        this.GSMy = this.GetItemCoordinate(this.obuPositionPanel.obu_gsm, false); ;


        // Offline: the panel buttons are locked, the data is stored locally, and the flow advances
        // at once, with no reply arriving in DoEvent.
        if (ServicesManager.instance.evviviaMobileVoucher.isOffline)
        {
            this.EnableButton(false, false, false);
            ServicesManager.instance.SaveOBUPosition(
            ServicesManager.instance.evviviaMobileVoucher.IdVoucher.Value,
            obuPositionPanel.rightDrive,
            obuPositionPanel.insideView,
            BBx,
            BBy,
            ACCx,
            ACCy,
            GPSx,
            GPSy,
            GSMx,
            GSMy,
            obuPositionPanel.note
            );
            UIUtil.GetMainPanelSwitch().GotoNextPanel();
        }
        else
        {
            // Online: the spinner stays visible until DoEvent hides it on the reply.
            this.topBar.LoadingScript.ShowIndicator(true);
            ServicesManager.instance.SendOBUPosition(
            ServicesManager.instance.evviviaMobileVoucher.IdVoucher.Value,
            obuPositionPanel.rightDrive,
            obuPositionPanel.insideView,
            BBx,
            BBy,
            ACCx,
            ACCy,
            GPSx,
            GPSy,
            GSMx,
            GSMy,
            obuPositionPanel.note,
            this
        );
        }       
	}

	/// <summary>
	/// Stores the reported validity and updates the matching sprite to show it. An item value
	/// outside the four cases changes nothing.
	/// </summary>
	public void ValidateOBUInstallation(OBUValidationParameters itemParameters) {
		switch (itemParameters.item) {
		case OBUItem.Terminal:
			this.isTerminalValid = itemParameters.isValid;					
			obuPositionPanel.SwitchItemSprite (itemParameters.item, this.isTerminalValid);
			break;
		case OBUItem.Accelerometer:
			this.isAccelerometerValid = itemParameters.isValid;
			obuPositionPanel.SwitchItemSprite(itemParameters.item, this.isAccelerometerValid);
			break;
		case OBUItem.GSM:
			this.isGSMValid = itemParameters.isValid;
			obuPositionPanel.SwitchItemSprite(itemParameters.item, this.isGSMValid);
			break;
		case OBUItem.GPS:
			this.isGPSValid = itemParameters.isValid;
			obuPositionPanel.SwitchItemSprite(itemParameters.item, this.isGPSValid);
			break;
		}
	}

	/// <summary>
	/// Clears all four flags and returns every item sprite to its unvalidated look.
	/// </summary>
	private void ResetOBUInstallation() {
		isTerminalValid = false;
		isAccelerometerValid = false;
		isGSMValid = false;
		isGPSValid = false;
		this.obuPositionPanel.obu_accelerometer.SwitchSprite (false);
		this.obuPositionPanel.obu_gps.SwitchSprite (false);
		this.obuPositionPanel.obu_gsm.SwitchSprite (false);
		this.obuPositionPanel.obu_terminal.SwitchSprite (false);
	}

    /// <summary>
    /// The takeNote argument controls both note buttons together.
    /// </summary>
    private void EnableButton(bool changeView, bool changeDrive, bool takeNote)
    {
        this.obuPositionPanel.btChangeView.interactable = changeView;
        this.obuPositionPanel.btChangeDrive.interactable = changeDrive;
        this.obuPositionPanel.btNoteIcon.interactable = takeNote;
        this.obuPositionPanel.btNotePreview.interactable = takeNote;
    }

    /// <summary>
    /// Removes the listener first so the dialog stops calling back here. YES marks the voucher
    /// offline and saves the voucher and login, so the next DoSend takes the local-save path. NO
    /// leaves the voucher online for another attempt.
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
    /// Resets validation only for this panel's own animator index; other indexes are ignored.
    /// </summary>
    public void AnimatorChangeCallback (int index)
	{
		if (OBUPositionPanel.OBU_POSITION_PANEL_ANIMATOR_INDEX == index) {
			this.ResetOBUInstallation ();
		}
	}
}
