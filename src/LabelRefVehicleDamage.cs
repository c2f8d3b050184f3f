using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the label of one vehicle damage row.
/// </summary>
public class LabelRefVehicleDamage : MonoBehaviour {

	public Text labelNameDamage;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
