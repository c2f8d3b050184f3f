/*
 * Sends one CIF failure request built from the public sample fields, which the Inspector can
 * override. CIF passes them with itself as the listener to ServicesManager.SendCIFFailure, and
 * DoEvent only logs when the service calls back.
 */
using UnityEngine;

public class CIFFailureExample : MonoBehaviour, IEventListener {

	public string voucherID = "4927805";
	public string type = "1";
	public string imageType = "1";
	public string imageBASE64 = "immagineBASE64";
	public string coordinate = " 41.122321;12.332111";
	public string time = "12345677890";
	public string docCode = "DL_COUNT_1";
	public string dealerSign = "dealerSignBASE64";
	public string clientSign = "clientSignBASE64";
	public string note = "notePerIlMotivoDelCIF";
		
	public void CIF() {
		ServicesManager.instance.SendCIFFailure (voucherID, type, imageType, imageBASE64, coordinate, time, docCode, dealerSign, clientSign, note, this);
	}

	public void DoEvent (ServicesManager.ServiceEventType serviceEventType, object obj)
	{
		Debug.Log("debug CIFFailureExample");
	}
}
