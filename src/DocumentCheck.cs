/*
 * Rebuilds the document checklist whenever AnimatorChangeCallback reports index 7. Start registers
 * the panel with the services enabler. FillDocumentCheckList then creates one row per document
 * returned by ServicesUtils. Each row's label script gets a back-reference to this component,
 * whose yesnoDialog and popupOpen flag all the rows share.
 */
using UnityEngine;
using System.Collections.Generic;

public class DocumentCheck : MonoBehaviour, IAnimatorEventListener {

	/// <summary>
	/// Index registered in Start and matched in AnimatorChangeCallback.
	/// </summary>
	public const int 	DOCUMENTCHECK_PANEL_ANIMATOR_INDEX = 7;
	
	public UnityEngine.UI.ScrollRect scrollRect;
	public CanvasGroup 	canvasGroup;
	public GameObject prefabResultRowDocumentCheck;
	public GameObject ContentPanelDocumentCheck;
	public RectTransform DocumentCheckPanelRectTransform;
	
	public YesNoDialog 				yesnoDialog;
	
	public AlertDialog alertDialog;

	[HideInInspector] public List<TargetNotePhoto> rowsTargetNotePhoto = new List<TargetNotePhoto>();
	public List<GameObject> rowsDocument = new List<GameObject> ();
	/// <summary>
	/// A row sets this once it has shown the counterpart warning, so later rows skip the warning.
	/// It is reset on each rebuild.
	/// </summary>
	[HideInInspector] public bool popupOpen;
	
	EVVIVIADocument[] doc;
	
	// Use this for initialization
	void Start () {

		ServicesManager.instance.ServicesUtils.gameObjectsEnabler.addGameObjectIfNotExits(DOCUMENTCHECK_PANEL_ANIMATOR_INDEX, this.gameObject);
	}
	
	//Metdodo cha popola la GameObject gli elementi per la lista dei Documenti
	private void FillDocumentCheckList(){
		// Old rows and photo targets are dropped first, so showing the panel again does not
		// duplicate rows.
		UIUtil.DestroyRows (rowsDocument);
		rowsTargetNotePhoto.Clear ();
		popupOpen = false;
		ServicesManager.instance.ServicesUtils.GetEVVIVIADocuments(out doc);
		
		for (int i = 0; i < doc.Length; i++)
		{
			GameObject newItem = Instantiate (prefabResultRowDocumentCheck) as GameObject;
			newItem.transform.SetParent(ContentPanelDocumentCheck.transform);
			// SetParent keeps the world transform by default, so the local scale is reset to 1 to
			// undo the canvas scaling it applies.
			newItem.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
			
			rowsDocument.Add (newItem);
			LabelRefDocumentCheck labelRefDocCheck = newItem.GetComponent <LabelRefDocumentCheck>(); 
			TargetNotePhoto targetNotePhoto = newItem.gameObject.GetComponentInChildren<TargetNotePhoto>();
			TakeNote takeNote = newItem.gameObject.GetComponentInChildren<TakeNote>();
			
			takeNote.parentTransform = this.transform as RectTransform;
			
			labelRefDocCheck.labelNameDocument.text = doc[i].Value;
			
			targetNotePhoto.docName = doc[i].Value.ToString();
			targetNotePhoto.canvasGroup = canvasGroup;
			targetNotePhoto.scrollRect		= scrollRect;
			labelRefDocCheck.DocumentCheckScript = this;
			
			// Documents with Check set are shown in bold and flagged as mandatory on their photo
			// and note target.
			if (doc[i].Check == true)
			{
				labelRefDocCheck.labelNameDocument.fontStyle = FontStyle.Bold;
				targetNotePhoto.mandatory = true;
			}
			
			rowsTargetNotePhoto.Add (targetNotePhoto);
		}
		
	}
	
	#region IAnimatorEventListener implementation
	public void AnimatorChangeCallback (int index)
	{
		if (index == DOCUMENTCHECK_PANEL_ANIMATOR_INDEX)
		{
			FillDocumentCheckList();
		}
	}
	#endregion
}
