/*
 * Registers its GameObject under animator index 9 and empties the txtKmCar input each time that
 * index becomes active.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeVehicleDataPanel : MonoBehaviour, IAnimatorEventListener {
	private const int CHANGE_VEHICLE_DATA_PANEL_ANIMATOR_INDEX = 9;

	public InputField txtKmCar;

	void Start () {
		ServicesManager.instance.ServicesUtils.gameObjectsEnabler.addGameObjectIfNotExits (CHANGE_VEHICLE_DATA_PANEL_ANIMATOR_INDEX, gameObject);
	}

	public void AnimatorChangeCallback (int index) {
		if (index == CHANGE_VEHICLE_DATA_PANEL_ANIMATOR_INDEX) {
			txtKmCar.text = string.Empty;
		}
	}
}
