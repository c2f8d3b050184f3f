/*
 * Collects the dealer signature, and the client signature when one is required, as base64 images
 * and sends them with the disassembly report. IsValid requires a dealer signature, and DoSend
 * starts the dealer screenshot. ScreenShotCallback then chains the client screenshot before
 * calling Send. A successful reply saves the returned summary as a PDF, opens it and moves to the
 * next panel.
 */
using UnityEngine;
using System;

public class SendDisassemblySignature : MonoBehaviour, IServiceSend, IEventListener, IUILineRenderer, IYesNoDialogCallback {

	public DisassembySignaturePanel 	disassemblySignaturePanel;
	
	/// <summary>
	/// Empty means not captured yet; ScreenShotCallback uses these to tell which screenshot just
	/// finished.
	/// </summary>
	private string 	dealerSignBASE64;
	private string 	clientSignBASE64;
	
	public PDFFileViewer pdfViewer;
	
	// Use this for initialization
	void Start () 
	{
		dealerSignBASE64 = string.Empty;
		clientSignBASE64 = string.Empty;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnDestroy()
	{
		ServicesManager.instance.RemoveEventListener(this);
	}

	#region IEventListener implementation
	public void DoEvent (ServicesManager.ServiceEventType serviceEventType, object obj)
	{
		if (serviceEventType == ServicesManager.ServiceEventType.DisassemblyReport)
		{
			disassemblySignaturePanel.topBar.LoadingScript.ShowIndicator(false);
			OCTOEMobile retObj = (OCTOEMobile)obj;
			if (retObj.TransactionStatus == ServicesManager.TransactionStatusTypes.RESULT_OK
			    || retObj.TransactionStatus == ServicesManager.TransactionStatusTypes.RESULT_OK_WITH_WARNING)
			{
				ShowPdfReport (retObj);
				UIUtil.GetMainPanelSwitch().GotoNextPanel();
			}
			else
			{
				// Failure re-enables Proceed for a retry; both signatures must be captured again
				// because Send cleared them.
				disassemblySignaturePanel.topBar.ProceedButton.interactable = true;
				disassemblySignaturePanel.alertDialog.message.text = retObj.StatusDescription;
				disassemblySignaturePanel.alertDialog.ShowAlert();
			}
		}
		else if (serviceEventType == ServicesManager.ServiceEventType.WWWError)
		{
			disassemblySignaturePanel.topBar.LoadingScript.ShowIndicator(false);
			// Proceed is re-enabled so the send can be tried again.
			disassemblySignaturePanel.topBar.ProceedButton.interactable = true;
			
			disassemblySignaturePanel.yesNoDialog.message.text = LanguageLoader.instance.GetWordByPageField(
				"common", 
				"goto_offline");
			disassemblySignaturePanel.yesNoDialog.AddListener(this.gameObject);
			disassemblySignaturePanel.yesNoDialog.ShowAlert(this.gameObject);
		}

	}
	#endregion
	#region IServiceSend implementation
	public void DoSend ()
	{
		disassemblySignaturePanel.dealerSignature.TakeScreenShot();
	}
	#endregion
	#region IServiceSend implementation
	public bool IsValid ()
	{
		string errorMessage = string.Empty;
		
		// Only the dealer signature is mandatory. When it is missing, Proceed is re-enabled and
		// the message is shown.
		if (!disassemblySignaturePanel.dealerSignature.existsLine())
		{
			errorMessage = LanguageLoader.instance.GetWordByPageField(
				"pageSignature",
				"signature_dealer_mandatory");
		}
			
		if (!errorMessage.Equals(string.Empty))
		{
			disassemblySignaturePanel.topBar.ProceedButton.interactable = true;
			disassemblySignaturePanel.alertDialog.message.text = errorMessage;
			disassemblySignaturePanel.alertDialog.ShowAlert();
		}
		else
		{
			return true;
		}
		return false;
	}
	#endregion
	#region IUILineRenderer implementation
	public void ScreenShotCallback (UILineRenderer lineRenderer)
	{
		// While dealerSignBASE64 is empty, the callback is taken as the dealer's. Without a client
		// signature Send runs here; otherwise the client screenshot is requested, and its callback
		// lands in the next branch.
		if (dealerSignBASE64.Equals(string.Empty))
		{
			dealerSignBASE64 = lineRenderer.ImageBase64;
			if (disassemblySignaturePanel.ClientHasToSign())
			{
				disassemblySignaturePanel.clientSignature.TakeScreenShot();
			}
			else
			{
				Send();
			}
		}
		else if(clientSignBASE64.Equals(string.Empty) && disassemblySignaturePanel.ClientHasToSign())
		{
			clientSignBASE64 = lineRenderer.ImageBase64;
		}
		
		// Holds only with both images and a required client signature, so the path without a
		// client signature never sends twice.
		if (!dealerSignBASE64.Equals(string.Empty) && !clientSignBASE64.Equals(string.Empty) 
			&&	disassemblySignaturePanel.ClientHasToSign())
		{
			Send();
		}
	}
	#endregion
	
	private void Send()
	{	
		string 	voucherId 			= ServicesManager.instance.evviviaMobileVoucher.IdVoucher.Value;
		// Stays 0 unless a toggle is on; unavailable takes precedence over unwilling when both are
		// set.
		int 	whyMissed 			= 0;
		if (disassemblySignaturePanel.toggleUnavailable.isOn)
		{
			whyMissed 		= DisassemblySignatureHTTPRequestObject.UNAVAILABLE_TO_SIGN;
		}
		else if (disassemblySignaturePanel.toggleUnwilling.isOn)
		{
			whyMissed 		= DisassemblySignatureHTTPRequestObject.UNWILLING_TO_SIGN;
		}
		
		ServicesManager.instance.RemoveEventListener(this);
		ServicesManager.instance.AddEventListener(ServicesManager.ServiceEventType.DisassemblyReport, this);
		ServicesManager.instance.SendDisassemblySignature(voucherId, dealerSignBASE64, clientSignBASE64, whyMissed, this);
		// Cleared right after the request, so the next DoSend captures both screenshots afresh.
		dealerSignBASE64 = string.Empty;
		clientSignBASE64 = string.Empty;
		
		disassemblySignaturePanel.topBar.LoadingScript.ShowIndicator(true);
	}

	private void ShowPdfReport(OCTOEMobile data)
	{
		// Every link in the chain is checked; with no summary data, nothing is saved or opened.
		if (data.EVVIVIABody != null && data.EVVIVIABody.EVVIVIASummary != null && data.EVVIVIABody.EVVIVIASummary.ImageBase64 != null &&
			data.EVVIVIABody.EVVIVIASummary.ImageBase64.Value != null && data.EVVIVIABody.EVVIVIASummary.ImageBase64.Value.Length > 0)
		{
			byte[] bytes = Convert.FromBase64String(data.EVVIVIABody.EVVIVIASummary.ImageBase64.Value);
			// The name is fixed, so each report overwrites the previous summary.pdf in
			// persistentDataPath.
			string filePath = Application.persistentDataPath + "/" + "summary" + ".pdf";
			System.IO.File.WriteAllBytes(filePath, bytes);
			
			Debug.Log("SendDisassemblySignature - Summary saved at:" + filePath);
			
			pdfViewer.OpenPDF(filePath);
		}
	}

	#region IYesNoDialogCallback implementation
	public void YesNoDialogPress (YesNoDialog.YesNoDialogButtonEnum yesNoButton)
	{
		disassemblySignaturePanel.yesNoDialog.RemoveListener(this.gameObject);
		switch (yesNoButton) {
			case YesNoDialog.YesNoDialogButtonEnum.YES:
				// Yes saves the voucher as offline and saves the login; No just closes the dialog.
				ServicesManager.instance.evviviaMobileVoucher.isOffline = true;
				ServicesManager.SQLStatementTypeEnum sql;
				ServicesManager.instance.SaveVoucher(EVVIVIAVoucher.ToEvviviaVoucherDTO(ServicesManager.instance.evviviaMobileVoucher), out sql);
				ServicesManager.instance.SaveLogin();
				break;
			case YesNoDialog.YesNoDialogButtonEnum.NO:
				break;
		}
	}
	#endregion
}
