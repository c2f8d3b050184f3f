/*
 * Row component for one document. When a name containing "counterpart" is selected, it asks
 * through the shared yes/no dialog and stores the answer on its TargetNotePhoto.
 */
using UnityEngine;
using UnityEngine.UI;

public class LabelRefDocumentCheck : MonoBehaviour, IYesNoDialogCallback {
	private const string COUNTERPART_LABEL = "counterpart";

	public Text labelNameDocument;
	public TargetNotePhoto targetGameObject;
	[HideInInspector] public DocumentCheck DocumentCheckScript;
	
	public void hasCounterpart()
	{
		DocumentCheckScript.yesnoDialog.AddListener(this.gameObject);
		// The match is case-insensitive on the trimmed label. popupOpen limits the question to
		// once per list rebuild across all rows.
		if (labelNameDocument.text.Trim().ToLower().Contains(COUNTERPART_LABEL) && !DocumentCheckScript.popupOpen) {
			DocumentCheckScript.yesnoDialog.message.text = LanguageLoader.instance.GetWordByPageField(
				"pageDocuments",
				"warning_doc_Counterpart");
			DocumentCheckScript.yesnoDialog.ShowAlert(this.gameObject);
			DocumentCheckScript.popupOpen = true;
		}
	}
	
	#region IYesNoDialogCallback implementation
	public void YesNoDialogPress (YesNoDialog.YesNoDialogButtonEnum yesNoButton)
	{
		// Unregisters first, so later dialog answers are not routed to this row.
		DocumentCheckScript.yesnoDialog.RemoveListener(this.gameObject);
		switch (yesNoButton) {
		case YesNoDialog.YesNoDialogButtonEnum.YES:
				targetGameObject.hasCounterpart = true;
			
			break;
		case YesNoDialog.YesNoDialogButtonEnum.NO:
				targetGameObject.hasCounterpart = false;
			break;
		}
	}
	#endregion
}
