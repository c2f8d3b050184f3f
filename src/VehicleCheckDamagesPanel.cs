/*
 * Runs the damage-marking screen. Each tap creates one numbered popup at the pointer, wires it to
 * this panel, the vehicle box and the note container, and fills its damage and severity lists from
 * ServicesUtils. Parallel lists hold the popup objects and their VehicleDamagePopup and
 * CheckDamagesPrefab components, and VehicleDamagePopup.destroyPopup removes its entries and
 * renumbers. When the animator reaches index 6, every marker and popup is destroyed and the lists
 * are cleared. Start creates the lists, so it must run before the other methods.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class VehicleCheckDamagesPanel : MonoBehaviour
{
    /// <summary>
    /// The key this panel registers under in GameObjectsEnabler, and the only index
    /// AnimatorChangeCallback reacts to.
    /// </summary>
    private const int VEHICLECHECKDAMAGE_PANEL_ANIMATOR_INDEX = 6;

    public GameObject CircleContainer;

    /// <summary>
    /// Popup root objects, handed to UIUtil.DestroyRows when the screen is reset.
    /// </summary>
    public List<GameObject> popupList;

    private List<VehicleDamagePopup> vehicleDamagePopupList;

    public List<VehicleDamagePopup> VehicleDamagePopupList
    {
        get { return vehicleDamagePopupList; }
        set { vehicleDamagePopupList = value; }
    } 

    private List<CheckDamagesPrefab> checkDamagesPrefabList;

    public List<CheckDamagesPrefab> CheckDamagesPrefabList
    {
        get { return checkDamagesPrefabList; }
        set { checkDamagesPrefabList = value; }
    }
  
    public GameObject prefabVehicleDamagePopup;

    /// <summary>
    /// Set while a popup is being edited, so no second one is created; destroyPopup sets it back to
    /// false.
    /// </summary>
    public bool popupIsOpen = false;

    public Transform boxAutoPanel;

    public RectTransform noteContainer;
    
    public AlertDialog alertDialog;

    public TopBar topBar;

    // Use this for initialization
    void Start()
    {
        ServicesManager.instance.ServicesUtils.gameObjectsEnabler.addGameObjectIfNotExits(VEHICLECHECKDAMAGE_PANEL_ANIMATOR_INDEX, this.gameObject);
        VehicleDamagePopupList = new List<VehicleDamagePopup>();
        CheckDamagesPrefabList = new List<CheckDamagesPrefab>();
        // Replaces any list assigned in the Inspector with an empty one.
        popupList = new List<GameObject>();
    }

    public void AnimatorChangeCallback(int index)
    {
        if (index == VEHICLECHECKDAMAGE_PANEL_ANIMATOR_INDEX)
        {
            // Destroy is deferred to the end of the frame, so childCount stays constant during the
            // loop and every circle is visited.
            for (int i = 0; i < CircleContainer.transform.childCount; i++)
            {
                Destroy(CircleContainer.transform.GetChild(i).gameObject);
            }

            UIUtil.DestroyRows(popupList);
            VehicleDamagePopupList.Clear();
            CheckDamagesPrefabList.Clear();
        }
    }

    public void createNewPopup()
    {
        // Only one popup may be open and at most 10 may exist. In either case the numbers are
        // refreshed and nothing is created.
        if (popupIsOpen || VehicleDamagePopupList.Count >= 10)
        {
            PopupListReindex();
            return;
        }
        this.popupIsOpen = true;
        GameObject vdp = Instantiate(prefabVehicleDamagePopup) as GameObject;
        popupList.Add(vdp);

        VehicleDamagePopup vehicleDamagePopup = vdp.GetComponent<VehicleDamagePopup>();
        vehicleDamagePopup.vehicleCheckDamagesPanel = this;
        // The popup's marker needs both containers before its PointCallback reparents the circle
        // and the popup.
        vehicleDamagePopup.targetDamageInformation.CircleContainerTranform = CircleContainer.transform;
        vehicleDamagePopup.targetDamageInformation.BoxAutoTransform = boxAutoPanel;
        vehicleDamagePopup.topBar = topBar;

        VehicleDamagePopupList.Add(vehicleDamagePopup);

        // SetParent keeps the world position here, so the position set below is still interpreted
        // in world space.
        vdp.transform.SetParent(boxAutoPanel);
        // Takes x and y from the pointer's screen position and keeps this panel's z.
        Vector3 popupPosition = this.transform.position;
        popupPosition.x = Input.mousePosition.x;
        popupPosition.y = Input.mousePosition.y;
        vdp.transform.position = popupPosition;

        // Reparenting with world position kept adjusts the local scale, so it is reset to 1.
        vdp.transform.localScale = new Vector3(1f, 1f, 1f);

        // The popup root also carries CheckDamagesPrefab; the back references let it reach the
        // popup, alert dialog, box, panel and top bar.
        CheckDamagesPrefab dragabblePoint = vdp.GetComponent<CheckDamagesPrefab>();
        dragabblePoint.popup = vdp;
        dragabblePoint.alertDialog = alertDialog;
        dragabblePoint.boxAuto = boxAutoPanel as RectTransform;
        dragabblePoint.vehicleCheckDamagesPanel = this;
		dragabblePoint.topBar = topBar;
        this.CheckDamagesPrefabList.Add(dragabblePoint);

        TakeNote takeNote = vdp.gameObject.GetComponentInChildren<TakeNote>();
        takeNote.parentTransform = noteContainer;

        EVVIVIADamage[] evviviaVehicleDamageValues;

        ServicesManager.instance.ServicesUtils.GetEVVIVIAAutoDamages(out evviviaVehicleDamageValues);

        // Damage rows go into the content of the popup's damage ScrollRect.
        Transform damageListContent = vehicleDamagePopup.DamageListPanel.GetComponent<ScrollRect>().content.transform;
        // One toggle row for each damage type, all in one ToggleGroup, with the first row switched
        // on so a damage type starts selected.
        for (int i = 0; i < evviviaVehicleDamageValues.Length; i++)
        {

            GameObject go = Instantiate(vehicleDamagePopup.prefabResultRowVehicleDamage) as GameObject;
            go.transform.SetParent(damageListContent.transform);
            go.transform.localScale = new Vector3(1f, 1f, 1f);
            // GetComponentInParent finds the ToggleGroup only because the row was reparented just
            // before.
            go.GetComponent<Toggle>().group = go.GetComponentInParent<ToggleGroup>();
            LabelRefVehicleDamage labelRef = go.GetComponent<LabelRefVehicleDamage>();
            labelRef.labelNameDamage.text = evviviaVehicleDamageValues[i].Value;
            if (i == 0)
            {
                go.GetComponent<Toggle>().isOn = true;
            }
        }

        EVVIVIADamageSeverities evviviaSeverityValues;

        ServicesManager.instance.ServicesUtils.GetEVVIVIADamageSevereties(out evviviaSeverityValues);

        Transform severityListContent = vehicleDamagePopup.SeverityListPanel.GetComponent<ScrollRect>().content.transform;

        // Three rows in fixed order Low, Medium, High, each tagged with its name for setSeverity.
        // Low starts selected.
        CreateSeverityRow("Low", vehicleDamagePopup.prefabResultRowVehicleSeverities, severityListContent, Color.green, evviviaSeverityValues.SeverityLow.Value, true);
        CreateSeverityRow("Medium", vehicleDamagePopup.prefabResultRowVehicleSeverities, severityListContent, Color.yellow, evviviaSeverityValues.SeverityMedium.Value, false);
        CreateSeverityRow("High", vehicleDamagePopup.prefabResultRowVehicleSeverities, severityListContent, Color.red, evviviaSeverityValues.SeverityHigh.Value, false);


        // A new popup is last in the list, so with three existing popups it is numbered 4.
        PopupListReindex();
    }

    /// <summary>
    /// Builds one toggle row whose background and checkmark share the given color; Unity accepts
    /// the tag only if it is defined in the project's tags.
    /// </summary>
    private void CreateSeverityRow(string tag, GameObject prefabResultRowVehicleSeverities, Transform parent, Color color, string text, bool isOn)
    {
        GameObject row = Instantiate(prefabResultRowVehicleSeverities) as GameObject;
        row.transform.SetParent(parent);
        row.transform.localScale = new Vector3(1f, 1f, 1f);
        row.GetComponent<Toggle>().group = row.GetComponentInParent<ToggleGroup>();
        row.tag = tag;
        LabelRefVehicleDamage labelRef = row.GetComponent<LabelRefVehicleDamage>();
        labelRef.labelNameDamage.text = text;
        row.GetComponent<Image>().color = color;
        row.GetComponent<Toggle>().graphic.color = color;
        row.GetComponent<Toggle>().isOn = isOn;
    }

    /// <summary>
    /// Writes 1-based positions into each popup's circle text; after the second of three popups is
    /// removed, the other two read 1 and 2.
    /// </summary>
    public void PopupListReindex()
    {
        int index = 1;
        foreach (VehicleDamagePopup vehicleDamagePopup in VehicleDamagePopupList)
        {
            Text circleText = vehicleDamagePopup.circle.GetComponentInChildren<Text>();
            circleText.text = index.ToString();
            index++;
        }
    }
}
