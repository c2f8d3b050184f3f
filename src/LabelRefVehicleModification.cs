/*
 * Holds a row's document-name label and its TargetNotePhoto target.
 */
using UnityEngine;
using UnityEngine.UI;

public class LabelRefVehicleModification : MonoBehaviour {

	public Text labelNameDocument;
	public TargetNotePhoto targetGameObject;
}
