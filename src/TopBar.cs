/*
 * Only holds inspector-assigned references to the top bar's slider, buttons, title, loading
 * indicator and loading script, with no behavior of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class TopBar : MonoBehaviour {

    public GameObject slider;
    public GameObject btBackToSearchVoucher;
    public GameObject btProceed;
    public Text title;
    public GameObject loadingIndicator;
    public Button ProceedButton;
    public LoadingScript LoadingScript;
}
