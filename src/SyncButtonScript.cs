/*
 * Drives the sync button, its popover and a warning marker from the Daemon's notifications. Start
 * finds the Daemon by GameObject name and sets this GameObject as its listener, so the Daemon's
 * SendMessage calls reach EnableSync and SkipVoucher. ShowPopup asks the Daemon for the remaining
 * counts, shows them for four seconds and clears the warning.
 */
using UnityEngine;
using UnityEngine.UI;

public class SyncButtonScript : MonoBehaviour
{

	public const string ANIMATOR_SYNC_PARAM_NAME = "enable";
	/// <summary>
	/// The popover and warning share this parameter name, each on its own animator.
	/// </summary>
	public const string ANIMATOR_POPOVER_PARAM_NAME = "show";
	public const string ANIMATOR_WARNING_PARAM_NAME = "show";

	public const float POPOVER_DURATION_SEC = 4;

	public Button syncButton;
	public Animator syncAnimator;
	public Animator popoverAnimator;
	public Animator warningAnimator;
	public Text popOverText;
	
	public string daemonName = "DaemonController";

	private Daemon daemon;

	void Start()
	{
		GameObject daemonObj = GameObject.Find(daemonName);
		
		// If no such GameObject exists, daemon stays null and ShowPopup does nothing.
		if (daemonObj != null) {
			
			this.daemon = daemonObj.GetComponent<Daemon>();
			this.daemon.listener = this.gameObject;
		}

	}

	public void ShowPopup()
	{
		if (daemon != null) {
			string remainingVouchers;
			string vouchersSkipped;
			long remainingItems = daemon.GetRemainingItems(out remainingVouchers, out vouchersSkipped);

			// remainingItemsFormat is a format string whose {0} receives remainingItems.
			string remainingItemsFormat = LanguageLoader.instance.GetWordByPageField("offlineDaemon", "remaining_items");
			string remainingVouchersLabel = LanguageLoader.instance.GetWordByPageField("offlineDaemon", "remaining_vouchers");
			string skippedVouchersLabel = LanguageLoader.instance.GetWordByPageField("offlineDaemon", "warning_vouchers");

			// Example: with 3 items and vouchers 12 and 40, the text is the formatted count, a
			// blank line, the vouchers label and the bold ID list. A skipped-vouchers section
			// follows after one newline when any vouchers were skipped.
			popOverText.text = string.Format(remainingItemsFormat, remainingItems);

			if (remainingVouchers != null && !remainingVouchers.Equals(string.Empty)) {
				popOverText.text = string.Format("{0}\n\n{1}\n<b>{2}</b>", popOverText.text, remainingVouchersLabel, remainingVouchers);
			}

			if (vouchersSkipped != null && !vouchersSkipped.Equals(string.Empty)) {
				popOverText.text = string.Format("{0}\n{1}\n<b>{2}</b>", popOverText.text, skippedVouchersLabel, vouchersSkipped);
			}

			// Opening the popover clears the warning set by SkipVoucher.
			warningAnimator.SetBool(ANIMATOR_WARNING_PARAM_NAME, false);
			popoverAnimator.SetBool(ANIMATOR_POPOVER_PARAM_NAME, true);

			// HidePopOver is invoked by name after POPOVER_DURATION_SEC (4 s); an earlier pending
			// hide is cancelled first.
			CancelInvoke("HidePopOver");
			Invoke("HidePopOver", POPOVER_DURATION_SEC);
		}
	}

	public void HidePopOver()
	{
		popoverAnimator.SetBool(ANIMATOR_POPOVER_PARAM_NAME, false);
	}

	public void EnableSync(bool enable)
	{
		// Daemon calls this through SendMessage: true while records remain, false after each
		// voucher finishes.
		syncButton.interactable = enable;
		syncAnimator.SetBool(ANIMATOR_SYNC_PARAM_NAME, enable);
	}

	public void SkipVoucher()
	{
		// The warning stays on until the next ShowPopup.
		warningAnimator.SetBool(ANIMATOR_WARNING_PARAM_NAME, true);
	}


}
