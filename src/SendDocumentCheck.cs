/*
 * Collects the document photos and notes from the DocumentCheck rows, checks that every mandatory
 * document has an image, and sends them, or saves them locally when the voucher is offline.
 * DoAbort switches this component's ServicesManager subscription from Document to
 * InstallationAbort. The abort reply in DoEvent switches it back, then either returns to voucher
 * search or shows the error. Network errors offer a switch to offline mode, handled in
 * YesNoDialogPress. IsValid fills the arrays that DoSend uploads, so it must run first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SendDocumentCheck : MonoBehaviour, IServiceSend, IEventListener, IYesNoDialogCallback
{
    public AlertDialog alertDialog;
	public YesNoDialog yesNoDialog;
    public TopBar topBar;
    public DocumentCheck documentCheck;
    /// <summary>
    /// Reassigned to documentCheck's own list on each IsValid call.
    /// </summary>
    private List<TargetNotePhoto> rowsTargetNotePhoto = new List<TargetNotePhoto>();
    [HideInInspector]
    public String[] docsImagesBase64;
    [HideInInspector]
    public String[] notesList;
    [HideInInspector]
    public Boolean hasCounterpart;
    [HideInInspector]
    public List<string> errors = new List<string>();
    // Use this for initialization
    void Start()
    {
        ServicesManager.instance.AddEventListener(ServicesManager.ServiceEventType.Document, this);
        hasCounterpart = false;
    }

    void OnDestroy()
    {
        ServicesManager.instance.RemoveEventListener(this);
    }

    public void DoEvent(ServicesManager.ServiceEventType serviceEventType, System.Object obj)
    {
        topBar.LoadingScript.ShowIndicator(false);
        topBar.ProceedButton.interactable = true;
        if (serviceEventType == ServicesManager.ServiceEventType.Document)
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

        } else if (serviceEventType == ServicesManager.ServiceEventType.InstallationAbort) {
            OCTOEMobile EvviviaResult = (OCTOEMobile)obj;
            ServicesManager.instance.RemoveEventListener(this);
            ServicesManager.instance.AddEventListener(ServicesManager.ServiceEventType.Document, this);
            if (EvviviaResult.TransactionStatus == ServicesManager.TransactionStatusTypes.RESULT_OK) {
                UIUtil.GetMainPanelSwitch().GotoSearchVoucherPanel();
            }
            else {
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
        Boolean isValid = true;
        rowsTargetNotePhoto = documentCheck.rowsTargetNotePhoto;
        docsImagesBase64 = new String[rowsTargetNotePhoto.Count];
        notesList = new String[rowsTargetNotePhoto.Count];
        hasCounterpart = false;
        // Example with three rows, where row 1 is mandatory with no image and row 2 is optional
        // with no image. Both arrays get length 3, only row 1's docName is reported, and the
        // result is false.
        for (int i = 0; i < rowsTargetNotePhoto.Count; i++)
        {
            docsImagesBase64[i] = rowsTargetNotePhoto[i].imageBase64;
            notesList[i] = rowsTargetNotePhoto[i].note;
            if (rowsTargetNotePhoto[i].hasCounterpart)
            {
                this.hasCounterpart = true;
            }
            if (docsImagesBase64[i] == null || docsImagesBase64[i].Equals(string.Empty))
            {
                if (rowsTargetNotePhoto[i].mandatory)
                {
                    errors.Add(rowsTargetNotePhoto[i].docName);
                    isValid = false;
                }
            }
        }

        // The alert shows the base message and then each missing document on its own line.
        if (!isValid)
        {
            alertDialog.message.text = LanguageLoader.instance.GetWordByPageField("pageDocuments", "error_no_doc_insert");
            foreach (string error in errors)
            {
                alertDialog.message.text = alertDialog.message.text + "\n" + error;
            }
            alertDialog.ShowAlert();
            errors.Clear();// --> Nobody is going to see errors anymore
            topBar.LoadingScript.ShowIndicator(false);
            topBar.ProceedButton.interactable = true;
        }
        return isValid;
    }

    public void DoSend()
    {
        String protocolCode = ServicesManager.instance.evviviaMobileVoucher.IdVoucher.Value;
        // When offline, the same arrays are saved locally and the flow moves on without waiting
        // for a reply.
        if (ServicesManager.instance.evviviaMobileVoucher.isOffline)
        {
            ServicesManager.instance.SaveDocuments(protocolCode, docsImagesBase64, notesList, this.hasCounterpart);
            UIUtil.GetMainPanelSwitch().GotoNextPanel();
        }
        else
        {
            topBar.LoadingScript.ShowIndicator(true);
            ServicesManager.instance.SendDocuments(protocolCode, docsImagesBase64, notesList, hasCounterpart, (IEventListener)this);
        }
    }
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
    /// <summary>
    /// Sends the voucher ID with the bitmask entry at the panel switch's BitmaskIndex; the reply
    /// comes back to DoEvent as InstallationAbort.
    /// </summary>
    public void DoAbort() {
        // Removing this listener also drops the Document subscription until the abort reply, which
        // registers it again.
        ServicesManager.instance.RemoveEventListener(this);
        ServicesManager.instance.AddEventListener(ServicesManager.ServiceEventType.InstallationAbort, this);
        PanelSwitch panelSwitch = UIUtil.GetMainPanelSwitch();
        String bitmask = panelSwitch.BitmaskList[panelSwitch.BitmaskIndex];
        ServicesManager.instance.SendInstallationAbort(ServicesManager.instance.evviviaMobileVoucher.IdVoucher.Value, bitmask, this);
    }
    
}
