/*
 * Captures and submits the dealer signature, plus the client signature when required, for the
 * current voucher. DoSend starts a screenshot of the dealer pad. ScreenShotCallback collects the
 * base64 images in the order dealer then client and calls Send once every required image is
 * present. Send either saves locally or submits through ServicesManager, then clears both images.
 * DoEvent handles the reply and opens the returned PDF summary for SignatureReport operations.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class SendSignature : MonoBehaviour, IServiceSend, IEventListener, IUILineRenderer, IYesNoDialogCallback
{


	public PanelSwitch panelSwitch;
	public SignaturePanel signaturePanel;
	public TopBar topBar;
	public AlertDialog alertDialog;
    public YesNoDialog yesNoDialog;
	public PDFFileViewer pdfViewer;


	public UILineRenderer signatureDealer;
	public UILineRenderer signatureClient;

    public Toggle toggleUnavailable;
    public Toggle toggleUnwilling;

    /// <summary>
    /// An empty string means the image has not been captured yet; ScreenShotCallback uses this to
    /// tell which pad's screenshot just arrived.
    /// </summary>
    private string dealerSign = string.Empty;
	private string clientSign = string.Empty;


	void Start()
	{
		ServicesManager.instance.AddEventListener (ServicesManager.ServiceEventType.Signature, this);
	}
	void OnDestroy()
	{
		ServicesManager.instance.RemoveEventListener (this);
	}

	public void DoEvent(ServicesManager.ServiceEventType serviceEventType, System.Object obj) {

		this.topBar.LoadingScript.ShowIndicator (false);
		topBar.ProceedButton.interactable = true;

		if (serviceEventType == ServicesManager.ServiceEventType.Signature) {
			OCTOEMobile evviviaEMobile = (OCTOEMobile)obj;
			// Only a plain RESULT_OK opens the PDF; a result with a warning advances without it.
			if (evviviaEMobile.TransactionStatus == ServicesManager.TransactionStatusTypes.RESULT_OK) {
				if (UIUtil.GetMainPanelSwitch ().GetOperation () == BitMask.OperationEnum.SignatureReport) {
					this.ShowPdfReport(evviviaEMobile);
				}
				UIUtil.GetMainPanelSwitch ().GotoNextPanel ();
			} else if (evviviaEMobile.TransactionStatus == ServicesManager.TransactionStatusTypes.RESULT_OK_WITH_WARNING) {
				UIUtil.GetMainPanelSwitch ().GotoNextPanel ();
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
	/// Only the dealer signature is mandatory here; whether the client signs is governed by the
	/// panel's toggles.
	/// </summary>
	public bool IsValid() {
		string errorMessage = string.Empty;

		if (!signatureDealer.existsLine ()) {
			errorMessage = LanguageLoader.instance.GetWordByPageField ("pageSignature", "signature_dealer_mandatory");
		}
		
		if (!errorMessage.Equals (string.Empty)) {
			topBar.ProceedButton.interactable = true;
			alertDialog.message.text = errorMessage;
			alertDialog.ShowAlert ();
		} else {
			return true;
		}
		return false;
	}

	public void DoSend () {
		signatureDealer.TakeScreenShot ();
	}

	/// <summary>
	/// Example when the client must sign: the first callback fills dealerSign and starts the client
	/// screenshot, and the second fills clientSign, after which the final check calls Send. When
	/// the client need not sign, Send runs from the first branch. In that case clientSign stays
	/// empty, so the final check does not send a second time.
	/// </summary>
	public void ScreenShotCallback (UILineRenderer lineRenderer) {
		if (dealerSign.Equals (string.Empty)) 	{
			dealerSign = lineRenderer.ImageBase64;
			if (signaturePanel.ClientHasToSign()) {
				signatureClient.TakeScreenShot ();
			}
			else{
				this.Send();
			}
		} else if (clientSign.Equals (string.Empty) && signaturePanel.ClientHasToSign()) {
			clientSign = lineRenderer.ImageBase64;
		} 
		
		if (!dealerSign.Equals (string.Empty) && !clientSign.Equals (string.Empty) && signaturePanel.ClientHasToSign ()) {
			this.Send ();
		} 
	}

	/// <summary>
	/// The unavailability code is 0 for none, 1 for unavailable and 2 for unwilling; if both
	/// toggles are on, unavailable wins. The operation string is the bitmask at the panel switch's
	/// current index.
	/// </summary>
	private void Send() {
		string idVoucher = ServicesManager.instance.evviviaMobileVoucher.IdVoucher.Value;
		string bitmaskOperation = panelSwitch.BitmaskList[panelSwitch.BitmaskIndex];
        int unaviability = 0;

        if (toggleUnavailable.isOn)
        {
            unaviability = 1;
        }
        else if (toggleUnwilling.isOn)
        {
            unaviability = 2;
        }

        if (ServicesManager.instance.evviviaMobileVoucher.isOffline)
        {
            ServicesManager.instance.SaveSignatures(idVoucher, dealerSign, clientSign, bitmaskOperation, unaviability);
            UIUtil.GetMainPanelSwitch().GotoNextPanel();
        }
        else
        {
            this.topBar.LoadingScript.ShowIndicator(true);
            ServicesManager.instance.SendSignatures(idVoucher, dealerSign, clientSign, bitmaskOperation, unaviability, this);
        }
        // Both images are cleared on both paths so the next DoSend starts again from the dealer
        // pad; the online reply arrives later and does not need them.
        dealerSign = string.Empty;
        clientSign = string.Empty;
	}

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
    /// Runs only when the reply carries a non-empty base64 summary. It decodes the summary, writes
    /// it to summary.pdf under persistentDataPath (overwriting any earlier file), and opens it.
    /// Convert.FromBase64String throws a FormatException on malformed input.
    /// </summary>
    private void ShowPdfReport(OCTOEMobile data)
	{
		
		if (data.EVVIVIABody.EVVIVIASummary != null 
			&& data.EVVIVIABody.EVVIVIASummary.ImageBase64 != null
			&& data.EVVIVIABody.EVVIVIASummary.ImageBase64.Value != null
			&& data.EVVIVIABody.EVVIVIASummary.ImageBase64.Value.Length > 0) {
			
			byte[] bytes = Convert.FromBase64String (data.EVVIVIABody.EVVIVIASummary.ImageBase64.Value);
			string filename = Application.persistentDataPath + "/summary.pdf";
			System.IO.File.WriteAllBytes (filename, bytes);
			
			Debug.Log("SendSignature - Summary saved at:" + filename);
		    pdfViewer.OpenPDF(filename);
		}		
	}
}
