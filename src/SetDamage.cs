/*
 * Writes this control's child label text into the damage field of the TargetDamageInformation
 * three parents up.
 */
using UnityEngine;

public class SetDamage : MonoBehaviour
{
		
	void Start ()
	{	

	}
	
	void Update ()
	{

	}
		
	public void changeDamage () {	
		transform.parent.parent.parent.GetComponentInChildren<TargetDamageInformation>().damage=this.GetComponentInChildren<UnityEngine.UI.Text>().text;
	}
}
