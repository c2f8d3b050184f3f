using UnityEngine;

public class SceneAnimationTestScript : MonoBehaviour {

	public Animator animator;

	public string paramName;

	public PanelTypeEnum panelType = PanelTypeEnum.PanelA;

	public enum PanelTypeEnum {

		PanelA = 1,
		PanelB = 2,
		PanelC = 3		
		
	};

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void OnClick() {
		// Writes the enum value (1 to 3) into the animator integer named paramName.
		animator.SetInteger (paramName, (int)panelType);
	}
}
