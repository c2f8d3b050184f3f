/*
 * Holds the parts of one damage popup: marker data, note, photo, option prefabs and list panels,
 * circle and severity sprites. createNewPopup sets topBar and vehicleCheckDamagesPanel.
 * destroyPopup removes the popup from the panel's lists, renumbers the rest, allows a new popup,
 * re-enables the top bar's proceed button and then destroys the object.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class VehicleDamagePopup : MonoBehaviour
{
    public TargetDamageInformation targetDamageInformation;

    public TakeNote takeNote;

    public TakePhoto takePhoto;

    [HideInInspector]
    public TopBar topBar;

	public GameObject prefabVehicleDamagePopup;

    public GameObject popup;

    public GameObject prefabResultRowVehicleDamage;

    public GameObject prefabResultRowVehicleSeverities;

    public GameObject SeverityListPanel;

    public GameObject DamageListPanel;

    public GameObject circle;

    public Sprite highDamage;

    public Sprite mediumDamage;

    public Sprite lowDamage;

    public int lastIndex;

    public CheckDamagesPrefab checkDamagesPrefab;

    public VehicleCheckDamagesPanel vehicleCheckDamagesPanel;

    public void destroyPopup() {

        vehicleCheckDamagesPanel.VehicleDamagePopupList.Remove(this);
        vehicleCheckDamagesPanel.CheckDamagesPrefabList.Remove(checkDamagesPrefab);

        // Renumbering runs after removal so the remaining circles close the gap.
        vehicleCheckDamagesPanel.PopupListReindex();
        vehicleCheckDamagesPanel.popupIsOpen = false;
        topBar.ProceedButton.interactable = true;

        // Destroy comes last because the steps above still read this component's fields.
        Destroy(this.gameObject);
    }

}
