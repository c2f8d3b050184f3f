/*
 * Builds the survey list each time its animator index is reached. It asks ServicesUtils for the
 * questions and creates one row per question, with the answer toggle checked. It keeps
 * LabelRefSurvery references that SendSurvery reads in order.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
public class SurveryPanel : MonoBehaviour, IAnimatorEventListener
{
	public const int SURVERY_PANEL_ANIMATOR_INDEX = 10;

	public UnityEngine.UI.ScrollRect scrollRect;
	public UnityEngine.CanvasGroup canvasGroup;
	public GameObject prefabResultRowSurvery;
	public GameObject ContentPanelSurvery;
	[HideInInspector]
	public List<LabelRefSurvery> rowsSurvery = new List<LabelRefSurvery> ();
	[HideInInspector]
	public List<GameObject> rows = new List<GameObject>();
	public AlertDialog alertDialog;

	private  EVVIVIAQuestion[] question;

	void Start()
	{
        ServicesManager.instance.ServicesUtils.gameObjectsEnabler.addGameObjectIfNotExits(SURVERY_PANEL_ANIMATOR_INDEX, this.gameObject);
	}

	/// <summary>
	/// Destroys the previous rows and clears the list before rebuilding, so re-entering the panel
	/// does not duplicate questions.
	/// </summary>
	private void FillSurveryList()
	{
		UIUtil.DestroyRows (rows);
		rowsSurvery.Clear();

		ServicesManager.instance.ServicesUtils.GetEVVIVIASurvery (out question);
		
		for (int i = 0; i <  question.Length; i++) { 
			GameObject row = Instantiate (prefabResultRowSurvery) as GameObject;
			row.transform.SetParent (ContentPanelSurvery.transform);
			// SetParent keeps world scale by default, so the local scale is reset to one to keep
			// rows at the prefab's size.
			row.transform.localScale = new Vector3(1, 1, 1);
			
			LabelRefSurvery rowSurvery = row.GetComponent<LabelRefSurvery>();
			rowSurvery.labelSurveryQuestion.text=question[i].Question.ToString();
			rowSurvery.idQuestion=question[i].Id.ToString();
			// Every answer starts checked, so a survey left untouched sends "1" for each question.
			rowSurvery.toggleAnswer.isOn = true;

			rowsSurvery.Add(rowSurvery);
			rows.Add(row);
			
		}		
	}

	public void AnimatorChangeCallback (int index)
	{
		if (index == SURVERY_PANEL_ANIMATOR_INDEX) {
			FillSurveryList();
		}
		
	}
}
