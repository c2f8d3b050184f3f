/*
 * Completes the diagnostic step. It enables the terminal for the current voucher through
 * ServicesManager, or skips straight to the next panel when the voucher is offline. DoSend
 * disables the panel's start and stop buttons before the request. DoEvent then advances on OK or
 * OK-with-warning, shows the description otherwise, and on a network error offers to go offline.
 */
using System;
using UnityEngine;

public class SendOBUDiagnostic : MonoBehaviour, IServiceSend, IEventListener, IYesNoDialogCallback
{
    public OBUDiagnosticPanel obuDiagnosticPanel;
    public TopBar topBar;
    public AlertDialog alertDialog;
    public YesNoDialog yesNoDialog;
    // Use this for initialization
    void Start()
    {
        ServicesManager.instance.AddEventListener(ServicesManager.ServiceEventType.OBUEnableTerminal, this);
    }

    void OnDestroy()
    {
        ServicesManager.instance.RemoveEventListener(this);
    }

    /// <summary>
    /// Runs for both reply types; the spinner is hidden and Proceed re-enabled before any branch.
    /// </summary>
    public void DoEvent(ServicesManager.ServiceEventType serviceEventType, System.Object obj)
    {
        topBar.LoadingScript.ShowIndicator(false);
        topBar.ProceedButton.interactable = true;
        if (serviceEventType == ServicesManager.ServiceEventType.OBUEnableTerminal)
        {
            OCTOEMobile EvviviaResult = (OCTOEMobile)obj;
            if (EvviviaResult.TransactionStatus == ServicesManager.TransactionStatusTypes.RESULT_OK || EvviviaResult.TransactionStatus == ServicesManager.TransactionStatusTypes.RESULT_OK_WITH_WARNING)
            {
                UIUtil.GetMainPanelSwitch().GotoNextPanel();
            }
            else
            {
                alertDialog.message.text = EvviviaResult.StatusDescription;
                alertDialog.ShowAlert();
            }
        }
        else if (serviceEventType == ServicesManager.ServiceEventType.WWWError)
        {
            yesNoDialog.message.text = LanguageLoader.instance.GetWordByPageField("common", "goto_offline");
            yesNoDialog.AddListener(this.gameObject);
            yesNoDialog.ShowAlert(this.gameObject);
        }
    }

    /// <summary>
    /// Always valid; this step has no input to check.
    /// </summary>
    public Boolean IsValid()
    {
        return true;
    }

    public void DoSend()
    {
        if (ServicesManager.instance.evviviaMobileVoucher.isOffline)
        {
            UIUtil.GetMainPanelSwitch().GotoNextPanel();
        }
        else
        {
            topBar.LoadingScript.ShowIndicator(true);
            this.obuDiagnosticPanel.btStart.interactable = false;
            this.obuDiagnosticPanel.btStop.interactable = false;
            ServicesManager.instance.EnableTerminal
                (ServicesManager.instance.evviviaMobileVoucher.IdVoucher.Value, this);
        }
    }
    public void YesNoDialogPress(YesNoDialog.YesNoDialogButtonEnum yesNoButton)
    {
        this.yesNoDialog.RemoveListener(this.gameObject);
        switch (yesNoButton)
        {
            // Marks and saves the voucher offline, then lets the panel refresh for offline mode. A
            // later DoSend takes the offline branch and advances without a request.
            case YesNoDialog.YesNoDialogButtonEnum.YES:
                ServicesManager.instance.evviviaMobileVoucher.isOffline = true;
                ServicesManager.SQLStatementTypeEnum sqlStatementType;
                ServicesManager.instance.SaveVoucher(EVVIVIAVoucher.ToEvviviaVoucherDTO(ServicesManager.instance.evviviaMobileVoucher), out sqlStatementType);
                ServicesManager.instance.SaveLogin();
                obuDiagnosticPanel.CheckOfflinePanel();
                return;

            case YesNoDialog.YesNoDialogButtonEnum.NO:
                return;

            default:
                break;
        }
    }
}
