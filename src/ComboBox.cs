/*
 * Shows or hides the content panel through its CanvasGroup to match the toggle's state. Opening
 * and closing set the toggle and then reapply its state, and the label overload also updates the
 * shown text.
 */
using UnityEngine;
using UnityEngine.UI;

public class ComboBox : MonoBehaviour {

	public GameObject contentPanel;
	public Toggle comboToggle;
	public Text lblCombo;

	public void ComboSelected() {
		CanvasGroup canvGroup = contentPanel.GetComponent<CanvasGroup>();
		// Alpha, interactable and blocksRaycasts change together, so a hidden panel also stops
		// catching clicks.
		canvGroup.alpha = comboToggle.isOn ? 1 : 0; //da 0 a 1 : valore true?valore : valore false
		canvGroup.interactable = comboToggle.isOn;
		canvGroup.blocksRaycasts = comboToggle.isOn;
	}

	public void OpenCombo(bool open) {
		comboToggle.isOn = open;
		ComboSelected();
	}

	public void CloseCombo() {
		OpenCombo(false);
	}


	public void CloseCombo(string label){
		lblCombo.text = label;
		CloseCombo();
	}

}
