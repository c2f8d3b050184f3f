/*
 * Holds a survey row's answer toggle, question label and question id.
 */
using UnityEngine;

public class LabelRefSurvery : MonoBehaviour {

	public UnityEngine.UI.Toggle toggleAnswer;
	public UnityEngine.UI.Text labelSurveryQuestion;
	[HideInInspector] public string idQuestion;
	
}
