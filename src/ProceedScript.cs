/*
 * Handles the proceed button for the current voucher step. The step comes from
 * PanelSwitch.GetOperation, and the animator number is only logged. DoClick disables the button
 * and asks the matching sender whether its data is valid. It shows a confirmation only if that
 * check passes. YES dispatches to the same sender's DoSend, and NO re-enables the button. Start
 * needs no sender, and both signature operations share one sender.
 */
using UnityEngine;
using UnityEngine.UI;

public interface IServiceSend {
	void DoSend();
}

public class ProceedScript : MonoBehaviour, IYesNoDialogCallback {
	public YesNoDialog yesNoDialog;
	public PanelSwitch panelSwitch;
	public SendDocumentCheck sendDocumentCheck;
	public SendVehicleCheckDamages sendVehicleDamages;
	public SendVehicleModification sendVehicleModification;
	public SendSignature sendSignature;
	public SendOBUAssociation sendOBUAssociation;
	public SendOBUPosition sendOBUPosition;
	public SendOBUDiagnostic sendOBUDiagnostic;
	public SendChangeVehicle sendChangeVehicle;
	public SendSurvery sendSurvery;
	public SendCardRF sendCardRF;
	public SendDisassembly sendDisassembly;
	public SendDisassemblySignature sendDisassemblySignature;
	public CifSceneScript cif;
	public Button button;


	/// <summary>
	/// IsValid disables the button before checking. If the check fails, no dialog opens and the
	/// button stays disabled.
	/// </summary>
	public void DoClick() {
		if (this.IsValid()) {
			this.yesNoDialog.message.text = LanguageLoader.instance.GetWordByPageField("common","proceed_confirm");
			this.yesNoDialog.AddListener(this.gameObject);
			this.yesNoDialog.ShowAlert(this.gameObject);
		}
	}

	public void YesNoDialogPress (YesNoDialog.YesNoDialogButtonEnum yesNoButton) {
		this.yesNoDialog.RemoveListener (this.gameObject);
		switch (yesNoButton) {
		case YesNoDialog.YesNoDialogButtonEnum.YES :
			// The button is left disabled, and PanelSwitch.GotoCurrentPanel enables it again.
			this.DoSend ();
			break;
		case YesNoDialog.YesNoDialogButtonEnum.NO :
			this.button.interactable = true;
			break;

		}
	}


	private void DoSend() {
		this.button.interactable = false ;
		// Used only for the log line below. The step is chosen by GetOperation.
		int animatorNumber= panelSwitch.mainPanelAnimator.GetInteger(PanelSwitch.ANIMATOR_PANEL_NUMBER);
		Debug.Log ("ProceedScript - animator number: " + animatorNumber);
		BitMask.OperationEnum operation = panelSwitch.GetOperation();
		switch (operation) {
		case BitMask.OperationEnum.Start :
			break;
		case BitMask.OperationEnum.Cif :
			cif.DoSend ();
			break;
		case BitMask.OperationEnum.DocumentCheck :
			sendDocumentCheck.DoSend();
			break;
		case BitMask.OperationEnum.VehicleCheckDamages :
			this.sendVehicleDamages.DoSend();
			break;
		case BitMask.OperationEnum.VehicleCheckModifications :
			this.sendVehicleModification.DoSend();
			break;
		case BitMask.OperationEnum.SignatureVehicleCheck :
			this.sendSignature.DoSend ();
			break;
		case BitMask.OperationEnum.SignatureReport :
			// The same sender serves both signature steps. PanelSwitch has already set
			// SignaturePanel.SignatureType to tell them apart.
			this.sendSignature.DoSend ();
			break;
		case BitMask.OperationEnum.OBUAssociation :
			this.sendOBUAssociation.DoSend ();
			break;
		case BitMask.OperationEnum.OBUPosition :
			this.sendOBUPosition.DoSend ();
			break;
		case BitMask.OperationEnum.OBUDiagnostic :
			this.sendOBUDiagnostic.DoSend();
			break;
		case BitMask.OperationEnum.VehicleChangeData :
			this.sendChangeVehicle.DoSend();
			break;
		case BitMask.OperationEnum.CardRF :
			this.sendCardRF.DoSend();
			break;
		case BitMask.OperationEnum.Disassembly :
			this.sendDisassembly.DoSend();
			break;
		case BitMask.OperationEnum.DisassemblyReport :
			this.sendDisassemblySignature.DoSend();
			break;
		case BitMask.OperationEnum.Survey :
			this.sendSurvery.DoSend();
			break;
			
		}
	}
	/// <summary>
	/// Start and Cif always pass. An operation with no case here returns false, so it cannot be
	/// confirmed.
	/// </summary>
	private bool  IsValid() {
		this.button.interactable = false;
		int animatorNumber= panelSwitch.mainPanelAnimator.GetInteger(PanelSwitch.ANIMATOR_PANEL_NUMBER);
		BitMask.OperationEnum operation = panelSwitch.GetOperation();
		switch (operation) {
			case BitMask.OperationEnum.Start :
				return true;
			case BitMask.OperationEnum.Cif :
				return true;
			case BitMask.OperationEnum.DocumentCheck :
				return this.sendDocumentCheck.IsValid();
			case BitMask.OperationEnum.VehicleCheckDamages :
				return this.sendVehicleDamages.IsValid();
			case BitMask.OperationEnum.VehicleCheckModifications :
				return this.sendVehicleModification.IsValid();
			case BitMask.OperationEnum.SignatureVehicleCheck :
			case BitMask.OperationEnum.SignatureReport :
				return this.sendSignature.IsValid();
			case BitMask.OperationEnum.OBUAssociation :
				return this.sendOBUAssociation.IsValid();
			case BitMask.OperationEnum.OBUPosition :
				return this.sendOBUPosition.IsValid();
			case BitMask.OperationEnum.OBUDiagnostic :
				return this.sendOBUDiagnostic.IsValid();
			case BitMask.OperationEnum.VehicleChangeData :
				return this.sendChangeVehicle.IsValid();
			case BitMask.OperationEnum.CardRF :
				return this.sendCardRF.IsValid();
			case BitMask.OperationEnum.Disassembly :
				return this.sendDisassembly.IsValid();
			case BitMask.OperationEnum.DisassemblyReport :
				return this.sendDisassemblySignature.IsValid();
			case BitMask.OperationEnum.Survey :
				return this.sendSurvery.IsValid();
		}
		return false;
	}
}
