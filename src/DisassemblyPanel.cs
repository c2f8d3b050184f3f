/*
 * Switches between the online and offline sub-panels using the voucher's isOffline flag. Whenever
 * animator index 12, registered in Start, becomes active, it disables the top bar's Proceed
 * button.
 */
using UnityEngine;
using UnityEngine.UI;

public class DisassemblyPanel : MonoBehaviour, IAnimatorEventListener {
	public const int DISASSEMBLY_PANEL_ANIMATOR_INDEX = 12;

	public AlertDialog alertDialog;
	public YesNoDialog yesnoDialog;
	public TopBar topBar;
	public Button btMaintenanceRequest;
	public Image stateImage;
	public Sprite stateOverrideSprite;
	public GameObject disassemblyOnlinePanel;
	public GameObject disassemblyOfflinePanel;

	void Start () {
		ServicesManager.instance.ServicesUtils.gameObjectsEnabler.addGameObjectIfNotExits (DISASSEMBLY_PANEL_ANIMATOR_INDEX, gameObject);
	}

	void Update () {
	}

	public void CheckOfflineMode () {
		bool isOfflineMode = ServicesManager.instance.evviviaMobileVoucher.isOffline;
		// After this call exactly one of the two sub-panels is active.
		disassemblyOnlinePanel.SetActive (!isOfflineMode);
		disassemblyOfflinePanel.SetActive (isOfflineMode);
	}

	public void AnimatorChangeCallback (int index) {
		if (index == DISASSEMBLY_PANEL_ANIMATOR_INDEX) {
			topBar.ProceedButton.interactable = false;
		}
	}
}
