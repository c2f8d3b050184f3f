/*
 * Links an on-board unit, identified by IMEI and serial number from two text labels, to the
 * current voucher. Online, IsValid requires both values and DoSend posts them; an OK reply copies
 * the returned terminal values into the shared voucher and shows an alert whose dismissal advances
 * the panel. Offline, IsValid asks for confirmation and returns false, and a Yes advances
 * directly. One yes/no dialog serves both that confirmation and the go-offline question after a
 * network error.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SendOBUAssociation : MonoBehaviour, AlertDialogCallback, IServiceSend, IEventListener, IYesNoDialogCallback
{
    public OBUAssociationPanel obuAssociationPanel;
    public TopBar topBar;
    public AlertDialog alertDialog;
    public YesNoDialog yesNoDialog;
    public Text txtImei;
    public Text txtSerialNumber;
    /// <summary>
    /// True while the go-offline question is showing, false for the offline confirmation;
    /// YesNoDialogPress branches on it.
    /// </summary>
    Boolean offlineQuestion;
    // Use this for initialization
    void Start()
    {
        ServicesManager.instance.AddEventListener(ServicesManager.ServiceEventType.OBUAssociation, this);
    }

    void OnDestroy()
    {
        ServicesManager.instance.RemoveEventListener(this);
    }

    public void DoEvent(ServicesManager.ServiceEventType serviceEventType, System.Object obj)
    {
        topBar.LoadingScript.ShowIndicator(false);
        topBar.ProceedButton.interactable = true;
        if (serviceEventType == ServicesManager.ServiceEventType.OBUAssociation)
        {
            OCTOEMobile EvviviaResult = (OCTOEMobile)obj;
            // Only a plain OK counts here. OK-with-warning falls to the error branch, unlike the
            // other send steps.
            if (EvviviaResult.TransactionStatus == ServicesManager.TransactionStatusTypes.RESULT_OK)
            {
                ServicesManager.instance.evviviaMobileVoucher.Acc.Value = EvviviaResult.EVVIVIABody.EVVIVIATerminalData.Acc.Value;
                ServicesManager.instance.evviviaMobileVoucher.Bb.Value = EvviviaResult.EVVIVIABody.EVVIVIATerminalData.Bb.Value;
                ServicesManager.instance.evviviaMobileVoucher.Gps.Value = EvviviaResult.EVVIVIABody.EVVIVIATerminalData.Gps.Value;
                ServicesManager.instance.evviviaMobileVoucher.Gsm.Value = EvviviaResult.EVVIVIABody.EVVIVIATerminalData.Gsm.Value;
                ServicesManager.instance.evviviaMobileVoucher.Sottoquadro.Value = EvviviaResult.EVVIVIABody.EVVIVIATerminalData.Sottoquadro.Value;
                // Listening on the alert lets AlertDialogPress advance only after the user
                // dismisses the activation message.
                alertDialog.AddListener(this.gameObject);
                alertDialog.message.text = LanguageLoader.instance.GetWordByPageField("pageVoucherIMEI", "mess_terminal_activated");
                alertDialog.ShowAlert(this.gameObject);
            }
            else {
                alertDialog.message.text = EvviviaResult.StatusDescription;
                alertDialog.ShowAlert();
            }
        }
        else if (serviceEventType == ServicesManager.ServiceEventType.WWWError)
        {
            offlineQuestion = true;
            yesNoDialog.message.text = LanguageLoader.instance.GetWordByPageField("common", "goto_offline");
            yesNoDialog.AddListener(this.gameObject);
            yesNoDialog.ShowAlert(this.gameObject);
        }
    }

    /// <summary>
    /// In the offline case this always returns false after opening the confirmation, so progress
    /// then comes only from YesNoDialogPress.
    /// </summary>
    public Boolean IsValid()
    {
        String textError = string.Empty;
        if (ServicesManager.instance.evviviaMobileVoucher.isOffline)
        {
            offlineQuestion = false;
            yesNoDialog.message.text = LanguageLoader.instance.GetWordByPageField("pageVoucherIMEI", "mess_confirm_certify");
            yesNoDialog.AddListener(this.gameObject);
            yesNoDialog.ShowAlert(this.gameObject);
        }
        else
        {
            String textIMEI = txtImei.text;
            String textSerialNumber = txtSerialNumber.text;
            // Both checks set the same message, so one alert covers one or both fields missing.
            if (textIMEI == null || textIMEI.Equals(string.Empty))
            {
                textError = LanguageLoader.instance.GetWordByPageField("pageVoucherIMEI", "mess_imei_sn_required");
            }
            if (textSerialNumber == null || textSerialNumber.Equals(string.Empty))
            {
                textError = LanguageLoader.instance.GetWordByPageField("pageVoucherIMEI", "mess_imei_sn_required");
            }
            if (textError.Length == 0)
            {
                return true;
            }
            else
            {
                // Proceed is re-enabled here only on the online failure path.
                topBar.ProceedButton.interactable = true;
                alertDialog.message.text = textError;
                alertDialog.ShowAlert();
            }
        }
        return false;
    }

    public void DoSend()
    {
        String protocolCode = ServicesManager.instance.evviviaMobileVoucher.IdVoucher.Value;
        String IMEI = txtImei.text;
        String serialNumber = txtSerialNumber.text;
        topBar.LoadingScript.ShowIndicator(true);
        ServicesManager.instance.SendOBUAssociation(protocolCode, IMEI, serialNumber, this);
    }

    /// <summary>
    /// Detaches first, so only this activation alert leads to navigation from here.
    /// </summary>
    public void AlertDialogPress()
    {
        alertDialog.RemoveListener(this.gameObject);
        UIUtil.GetMainPanelSwitch().GotoNextPanel();
    }

    public void YesNoDialogPress(YesNoDialog.YesNoDialogButtonEnum yesNoButton)
    {
        yesNoDialog.RemoveListener(this.gameObject);
        switch (yesNoButton)
        {
            case YesNoDialog.YesNoDialogButtonEnum.YES:
                // Go-offline Yes marks the voucher offline, stores it and the login, and lets the
                // panel re-check offline mode; no navigation happens. Confirmation Yes advances
                // without sending anything.
                if (offlineQuestion)
                {
                    ServicesManager.instance.evviviaMobileVoucher.isOffline = true;
                    ServicesManager.SQLStatementTypeEnum sqlStatementType;
                    ServicesManager.instance.SaveVoucher(EVVIVIAVoucher.ToEvviviaVoucherDTO(ServicesManager.instance.evviviaMobileVoucher), out sqlStatementType);
                    ServicesManager.instance.SaveLogin();
                    obuAssociationPanel.CheckOfflineMode();
                }
                else
                    UIUtil.GetMainPanelSwitch().GotoNextPanel();
                break;
            // No to either question just re-enables Proceed.
            case YesNoDialog.YesNoDialogButtonEnum.NO:
                topBar.ProceedButton.interactable = true;
                break;

            default:
                break;
        }
    }

}
