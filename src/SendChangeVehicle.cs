/*
 * Handles the kilometre step of a vehicle change. IsValid checks and stores the km text. DoSend
 * then either saves it locally for an offline voucher and moves on, or sends it through
 * ServicesManager and waits for DoEvent. The voucher used is the one held on ServicesManager. A
 * network error offers to switch that voucher to offline; Yes marks it offline and saves the
 * voucher and login locally.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SendChangeVehicle : MonoBehaviour, IServiceSend, IEventListener, IYesNoDialogCallback
{
    public AlertDialog alertDialog;
    public YesNoDialog yesNoDialog;
    public TopBar topBar;
    public InputField kmCar;
    /// <summary>
    /// IsValid fills this field and DoSend reads it, so IsValid must run first for the current
    /// input to be sent.
    /// </summary>
    private string textKm = string.Empty;
    // Use this for initialization
    void Start()
    {
        ServicesManager.instance.AddEventListener(ServicesManager.ServiceEventType.ChangeVehicleData, this);
    }

    void OnDestroy()
    {
        ServicesManager.instance.RemoveEventListener(this);
    }

    /// <summary>
    /// Only OK or OK-with-warning moves on to the next panel. Any other status shows the server's
    /// description and leaves the user here.
    /// </summary>
    public void DoEvent(ServicesManager.ServiceEventType serviceEventType, System.Object obj)
    {
        topBar.LoadingScript.ShowIndicator(false);
        topBar.ProceedButton.interactable = true;
        if (serviceEventType == ServicesManager.ServiceEventType.ChangeVehicleData)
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

    public Boolean IsValid()
    {
        topBar.ProceedButton.interactable = true;
        textKm = kmCar.text;
        // Any non-empty text passes, even spaces; no numeric check is made.
        if (textKm == null || textKm.Equals(string.Empty))
        {
            alertDialog.message.text = LanguageLoader.instance.GetWordByPageField("pageUpdateKM", "err_no_km");
            alertDialog.ShowAlert();
            return false;
        }
        else return true;
    }

    public void DoSend()
    {
        String protocolCode = ServicesManager.instance.evviviaMobileVoucher.IdVoucher.Value;
        String plate = ServicesManager.instance.evviviaMobileVoucher.Plate.Value;
        if (ServicesManager.instance.evviviaMobileVoucher.isOffline)
        {
            ServicesManager.instance.SaveChangeVehicleData(protocolCode, textKm, plate);
            UIUtil.GetMainPanelSwitch().GotoNextPanel();
        }
        else
        {
            topBar.LoadingScript.ShowIndicator(true);
            ServicesManager.instance.SendChangeVehicleData(protocolCode, textKm, plate, this);
        }
    }
    /// <summary>
    /// Yes neither resends nor advances. It only marks and saves the voucher offline, so a later
    /// DoSend takes the local-save branch.
    /// </summary>
    public void YesNoDialogPress(YesNoDialog.YesNoDialogButtonEnum yesNoButton)
    {
        this.yesNoDialog.RemoveListener(this.gameObject);
        switch (yesNoButton)
        {
            case YesNoDialog.YesNoDialogButtonEnum.YES:
                ServicesManager.instance.evviviaMobileVoucher.isOffline = true;
                ServicesManager.SQLStatementTypeEnum sqlStatementType;
                ServicesManager.instance.SaveVoucher(EVVIVIAVoucher.ToEvviviaVoucherDTO(ServicesManager.instance.evviviaMobileVoucher), out sqlStatementType);
                ServicesManager.instance.SaveLogin();
                return;

            case YesNoDialog.YesNoDialogButtonEnum.NO:
                return;

            default:
                break;
        }
    }
}
