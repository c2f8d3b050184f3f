/*
 * Maps failure-cause ids 1 to 7 onto the panel's cause toggles by array position. Each call first
 * hides them all, then shows back only the listed ones and relabels them from the label whose
 * locale fits the preferred language.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Cause toggles of the CIF panel. SelectRightCauses shows only the causes the server lists, labelled in
/// the current language; toggleNoFailure always stays.
/// </summary>
public class PanelToggleGroupScript : MonoBehaviour {

	public enum PanelCifEnum {
	};

	public Toggle toggleNoFailure;
	public Toggle toggleNoShow;
	public Toggle toggleDocument;
	public Toggle toggleDamage;
	public Toggle toggleTuning;
	public Toggle toggleInstallationFail;
	public Toggle toggleEngineerRisk;
	public Toggle toggleClientUnwilled;

	public void SelectRightCauses(EVVIVIAFailureCauses failureCauses) {
		// The order here is the id mapping: index i holds the toggle for cause id i + 1, so id 5
		// shows toggleClientUnwilled and id 7 shows toggleInstallationFail.
		Toggle[] toggles = { toggleNoShow, toggleDocument, toggleDamage, toggleTuning, toggleClientUnwilled, toggleEngineerRisk, toggleInstallationFail };
		foreach (Toggle toggle in toggles) {
			toggle.gameObject.SetActive(false);
		}
		// With no list, every cause toggle stays hidden.
		if (failureCauses == null || failureCauses.FailureCauses == null) {
			return;
		}
		string language = LanguageLoader.instance.GetPrefLanguage();
		foreach (FailureCause cause in failureCauses.FailureCauses) {
			// ids as CifSceneScript.Type: NoShow 1 ... InstallationFail 7
			if (cause.Id < 1 || cause.Id > toggles.Length) {
				continue;
			}
			Toggle toggle = toggles[cause.Id - 1];
			toggle.gameObject.SetActive(true);
			// includeInactive is true, so the label is found even when its own object is inactive.
			Text label = toggle.gameObject.GetComponentInChildren<Text>(true);
			if (label != null && cause.FailureCauseLabelList != null) {
				foreach (FailureCauseLabel causeLabel in cause.FailureCauseLabelList) {
					// Locales match by prefix without case, so a preferred "EN" also takes
					// "en_GB". When several match, the last one wins, and when none match, the
					// label keeps its earlier text.
					if (causeLabel.Locale != null && causeLabel.Locale.StartsWith(language, StringComparison.OrdinalIgnoreCase)) {
						label.text = causeLabel.Label;
					}
				}
			}
		}
	}
}
