using UnityEngine;

public class LoadingScript : MonoBehaviour {

	public Animator animator;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// Does nothing when no animator is assigned; the controller needs a bool parameter named
	/// "enable".
	/// </summary>
	public void ShowIndicator(bool show) {
		if (animator != null) {
			animator.SetBool("enable", show);
		}
	}
}
