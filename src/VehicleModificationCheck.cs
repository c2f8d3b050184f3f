/*
 * Builds the vehicle-modification checklist each time the animator reaches index 8. Earlier rows
 * are destroyed, and one row per modification type from ServicesUtils is created. Each row's
 * TargetNotePhoto shares this panel's canvas group and scroll view, so its note editor can lock
 * the list. rows and gameObjectRows are filled together, so index i in both refers to the same
 * row. Start registers the panel with GameObjectsEnabler under the same index.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class VehicleModificationCheck : MonoBehaviour, IAnimatorEventListener
{
    public const int MODIFICATIONSCHECK_PANEL_ANIMATOR_INDEX = 8;

    public AlertDialog alertDialog;

    public ScrollRect scrollRect;

    public CanvasGroup canvasGroup;

    public List<TargetNotePhoto> rows = new List<TargetNotePhoto>();

    public List<GameObject> gameObjectRows = new List<GameObject>();

	public GameObject prefabResultRowVehicleModification;

	public GameObject ContentPanelVehicleModification;

    public RectTransform VehicleModificationPanelRectTransform;



    // Use this for initialization
    void Start()
    {
        ServicesManager.instance.ServicesUtils.gameObjectsEnabler.addGameObjectIfNotExits(MODIFICATIONSCHECK_PANEL_ANIMATOR_INDEX, this.gameObject);
    }
    
    void FillVehicleCheckModificationList()
    { 
        // Both lists are cleared before refilling, so entries do not pile up over repeated visits;
        // rows only drops references into the destroyed objects.
        UIUtil.DestroyRows(gameObjectRows);
        rows.Clear();
        EVVIVIATypeAutoChange[] evviviaVehicleModificationValues;

        ServicesManager.instance.ServicesUtils.GetEVVIVIAAutoChanges(out evviviaVehicleModificationValues);
        
        for (int i = 0; i < evviviaVehicleModificationValues.Length; i++)
        {
            GameObject go = Instantiate(prefabResultRowVehicleModification) as GameObject;
            go.transform.SetParent(ContentPanelVehicleModification.transform);
            go.transform.localScale = new Vector3(1f, 1f, 1f);
            LabelRefVehicleModification labelRef = go.GetComponent<LabelRefVehicleModification>();
            TargetNotePhoto targetNotePhoto = go.gameObject.GetComponentInChildren<TargetNotePhoto>();
            TakeNote takeNote = go.gameObject.GetComponentInChildren<TakeNote>();
            // The row's note editor is positioned within this panel's RectTransform.
            takeNote.parentTransform = this.transform as RectTransform;
            labelRef.labelNameDocument.text = evviviaVehicleModificationValues[i].Value;
            // docName takes the same text as the label.
            targetNotePhoto.docName = evviviaVehicleModificationValues[i].Value.ToString();
            // TargetNotePhoto disables these shared components while a note is being written and
            // turns them back on afterwards.
            targetNotePhoto.canvasGroup = canvasGroup;
            targetNotePhoto.scrollRect = scrollRect;
            // Adds the same TargetNotePhoto found above, keeping rows aligned with gameObjectRows.
            rows.Add(go.gameObject.GetComponentInChildren<TargetNotePhoto>());
            gameObjectRows.Add(go);
        }
    }

    public void AnimatorChangeCallback(int index)
    {

        // The panel is rebuilt each time the animator reaches this index, never otherwise.
        if (index == MODIFICATIONSCHECK_PANEL_ANIMATOR_INDEX)
        {
            FillVehicleCheckModificationList();
        }
    }
}
