/*
 * Counts down once a second from timesecond, writing the remaining time and a localised label.
 * IsTimeEnded turns true once elapsed drops below zero. CallInvokeRepeating starts Countdown only
 * when no countdown is running, but always resets elapsed to timesecond.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class CifNoShowTimer : MonoBehaviour {

	public Text timer;

	public int elapsed;

	public LoadingScript loading;

	private const int DELAY_SEC = 0;

	private const int INTERVAL_SEC = 1;

	private bool enableTimer = true;
	
	public int timesecond = 300;

	// Use this for initialization
	void Start () {
		elapsed = timesecond;
	}

	public void CallInvokeRepeating(){
		if(enableTimer){
			enableTimer = false;
			InvokeRepeating("Countdown", DELAY_SEC, INTERVAL_SEC);
		}
		elapsed = timesecond;
	}

	private void Countdown() {
		// Example: elapsed 125 gives "02:05". The prefixed "0" pads single-digit minutes.
		timer.text =  "0" + string.Format ("{0}:{1:00}", elapsed / 60, Math.Abs(elapsed % 60)) + " " + LanguageLoader.instance.GetWordByPageField("cif", "no_show_left");

		elapsed--;
		
		if (elapsed < 0){
			CancelInvoke ("Countdown");
			loading.ShowIndicator (false);
			enableTimer = true;
		}
	}

	public bool IsTimeEnded() {
		return elapsed < 0;
	}
}
