/*
 * Holds the two signature pads and the two toggles that excuse the client from signing.
 * SendSignature calls ClientHasToSign to decide whether to capture the client pad. Setting
 * SignatureType refreshes the localized labels. Reaching the panel's animator index clears both
 * pads and both toggles.
 */
using UnityEngine;
using UnityEngine.UI;

public class SignaturePanel : MonoBehaviour, IAnimatorEventListener 
{
	public enum SignatureTypeEnum {
		SignatureVehicleModification,
		SignatureReport,
	}
	
	private SignatureTypeEnum _signatureType;
	/// <summary>
	/// Used both for registration with gameObjectsEnabler and for matching in
	/// AnimatorChangeCallback.
	/// </summary>
	private const int SIGNATURE_PANEL_ANIMATOR_INDEX = 5;

	public UILineRenderer signatureDealer;
	public UILineRenderer signatureClient;
	
	public Text textDealer;
	public Text textClient;

	public Toggle toggleUnwilling;
	public Toggle toggleUnavailable;

	void Start()
	{
        ServicesManager.instance.ServicesUtils.gameObjectsEnabler.addGameObjectIfNotExits(SIGNATURE_PANEL_ANIMATOR_INDEX, this.gameObject);
	}

	/// <summary>
	/// The client must sign only when neither the unavailable toggle nor the unwilling toggle is
	/// on.
	/// </summary>
	public bool ClientHasToSign() {
		return !toggleUnavailable.isOn && !toggleUnwilling.isOn;
	}
	
	[HideInInspector]
	public SignatureTypeEnum SignatureType {
		get {return _signatureType;}
		set {_signatureType = value; ChangeTextInformation(_signatureType);}
	}

	
	public void AnimatorChangeCallback (int index)
	{
		// On each entry to the panel, the pads and toggles start empty, so signatures from an
		// earlier voucher are not reused.
		if (index == SIGNATURE_PANEL_ANIMATOR_INDEX) {
			signatureDealer.ClearLine();
			signatureClient.ClearLine();
			toggleUnavailable.isOn = false;
			toggleUnwilling.isOn = false;
		}
	}
					
	private void ChangeTextInformation(SignatureTypeEnum signatureType) {
		switch (signatureType) {
		case SignatureTypeEnum.SignatureVehicleModification:
			textDealer.text = LanguageLoader.instance.GetWordByPageField("pageSignature","fld_note_dealer_checkvehicle");
			textClient.text = LanguageLoader.instance.GetWordByPageField("pageSignature","fld_note_client_checkvehicle");
			break;
		case SignatureTypeEnum.SignatureReport:
			textDealer.text = LanguageLoader.instance.GetWordByPageField ("pageSignature", "fld_note_dealer");	
			textClient.text = LanguageLoader.instance.GetWordByPageField ("pageSignature", "fld_note_client");
			break;
		}
	}
}
