/*
 * Wraps the ServicesManager card RF learning and transponder removal calls for UI buttons. Each
 * call uses the fixed identifier "1234" and passes null where other callers pass a listener.
 */
using UnityEngine;

public class CardRFLearningExample : MonoBehaviour {

	public void DoStartLearning() {
		ServicesManager.instance.StartLearning ("1234", null);
	}

	public void DoStopLearning() {
		ServicesManager.instance.StopLearning ("1234", null);
	}

	public void DoPollLearning() {
		ServicesManager.instance.PollLearning ("1234", null);
	}

	public void DoRemoveCardRF() {
		ServicesManager.instance.RemoveTrasponder ("1234", "card1", null);
	}

	public void DoRemoveAllCardRF() {
		ServicesManager.instance.RemoveAllTrasponder ("1234", null);
	}
}
