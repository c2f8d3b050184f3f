/*
 * Holds the dealer and client signature lines and two toggles. Each time index 13 becomes active,
 * it clears both signatures and unchecks both toggles.
 */
using UnityEngine;
using UnityEngine.UI;

public class DisassembySignaturePanel : MonoBehaviour, IAnimatorEventListener {
	public const int DISASSEMBLY_SIGNATURE_PANEL_ANIMATOR_INDEX = 13;

	public AlertDialog alertDialog;
	public YesNoDialog yesNoDialog;
	public TopBar topBar;
	public UILineRenderer dealerSignature;
	public UILineRenderer clientSignature;
	public Toggle toggleUnavailable;
	public Toggle toggleUnwilling;

	void Start () {
		ServicesManager.instance.ServicesUtils.gameObjectsEnabler.addGameObjectIfNotExits (DISASSEMBLY_SIGNATURE_PANEL_ANIMATOR_INDEX, gameObject);
	}

	void Update () {
	}

	public bool ClientHasToSign () {
		// The client must sign only when neither the unavailable toggle nor the unwilling toggle
		// is on.
		return !toggleUnavailable.isOn && !toggleUnwilling.isOn;
	}

	public void AnimatorChangeCallback (int index) {
		if (index == DISASSEMBLY_SIGNATURE_PANEL_ANIMATOR_INDEX) {
			dealerSignature.ClearLine ();
			clientSignature.ClearLine ();
			toggleUnavailable.isOn = false;
			toggleUnwilling.isOn = false;
		}
	}
}
