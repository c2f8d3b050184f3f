/*
 * Prepares the OBU association panel when AnimatorChangeCallback reports index 2. It shows the
 * voucher id, clears the IMEI and serial inputs, and switches between the online and offline
 * subpanels by the voucher's isOffline flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class OBUAssociationPanel : MonoBehaviour, IAnimatorEventListener {

	private const int OBU_ASSOCIATION_PANEL_ANIMATOR_INDEX = 2;
	
	public GameObject 	obuAssociationPanel;
	public GameObject 	obuAssociationPanelOffline;
	
	public Text 		lblCallCenter;
	
	public Text 		txtVoucherId;
	public InputField 	txtImei;
	public InputField 	txtSerialNumber;
	
	// Use this for initialization
	void Start () 
	{
		ServicesManager.instance.ServicesUtils.gameObjectsEnabler.addGameObjectIfNotExits(
			OBU_ASSOCIATION_PANEL_ANIMATOR_INDEX, 
			this.gameObject);
	}
	
	/// <summary>
	/// Refreshes the localized call-center message, then activates exactly one of the two
	/// subpanels.
	/// </summary>
	public void CheckOfflineMode()
	{
		lblCallCenter.text = LanguageLoader.instance.GetWordByPageField(
			"pageVoucherIMEI",
			"mess_callcenter_certify");
		bool isOffline = ServicesManager.instance.evviviaMobileVoucher.isOffline;
		obuAssociationPanel.SetActive(!isOffline);
		obuAssociationPanelOffline.SetActive(isOffline);
	}
	
	#region IAnimatorEventListener implementation
	public void AnimatorChangeCallback (int index)
	{
		if (index == OBU_ASSOCIATION_PANEL_ANIMATOR_INDEX)
		{
			txtVoucherId.text = ServicesManager.instance.evviviaMobileVoucher.IdVoucher.Value;
			CheckOfflineMode();
			
			txtImei.text = string.Empty;
			txtSerialNumber.text = string.Empty;
			CheckOfflineMode();
		}
	}
	#endregion
}
