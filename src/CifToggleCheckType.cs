using UnityEngine;

public class CifToggleCheckType : MonoBehaviour {
	
	/// <summary>
	/// Marks which CIF panel a toggle belongs to.
	/// </summary>
	public PanelToggleGroupScript.PanelCifEnum panelCifEnum;
	
	// Use this for initialization
	void Start () {
		
	}
}
