/*
 * Copies voucher details and the latest diagnostic poll result into the panel's text fields.
 * OBUDiagnosticPanel calls FillDiagnosticFields after every successful poll.
 */
using UnityEngine;
using UnityEngine.UI;

public class OBUDiagnosticInformations : MonoBehaviour {

	public const string ENGLISH_DATE_FORMAT = "yyyy/MM/dd";
	public const string EUROPEAN_DATE_FORMAT = "dd/MM/yyyy";

	public Text _name;
	public Text surname;
	public Text voucherID;
	public Text plate;
	public Text make;
	public Text imei;
	public Text lastPageUpdate;
	public Text lastTerminalUpdate;
	public Text latitude;
	public Text longitude;
	public Text speed;
	public Text navigation;
	public Text satellite;
	public Text accX;
	public Text accY;
	public Text accZ;
	public Text gsmLevel;
	public Text firmware;
	public Text state;
	public Text systemState;
	
	/// <summary>
	/// Voucher fields are always refreshed. Result fields are refreshed only when the result
	/// carries a Time value; otherwise they keep their previous text.
	/// </summary>
	public void FillDiagnosticFields(OCTOEMobile data)
	{
		EVVIVIAVoucher voucher = ServicesManager.instance.evviviaMobileVoucher;
		EVVIVIAResult result = data.EVVIVIABody.EVVIVIAResult;
		
		_name.text = voucher.Name.Value;
		surname.text = voucher.Surname.Value;
		voucherID.text = voucher.IdVoucher.Value;
		plate.text = voucher.Plate.Value;
		make.text = voucher.VehicleMake.Value;
		imei.text = voucher.Imei.Value;
		
		// The saved language preference picks the format. "EN", which is also the default when the
		// preference is unset, gives yyyy/MM/dd; any other value gives dd/MM/yyyy.
		string dateFormat = PlayerPrefs.GetString("playerpref.language",
		                                          "EN").
			Equals("EN") ? ENGLISH_DATE_FORMAT : EUROPEAN_DATE_FORMAT;
		
		if (result.Time.Value != null)
		{
			// Time and StoreTime are millisecond timestamps. Each becomes a formatted date plus a
			// short time, joined by a space.
			string pageLastDate = ServicesManager.instance.ServicesUtils.DateTimeFromTimestampMs(result.Time.Value, dateFormat);
			string terminalLastDate = ServicesManager.instance.ServicesUtils.DateTimeFromTimestampMs(result.StoreTime.Value, dateFormat);
			
			string pageLastTime = ServicesManager.instance.ServicesUtils.ShortTimeFromTimestampMs(result.Time.Value);
			string terminalLastTime = ServicesManager.instance.ServicesUtils.ShortTimeFromTimestampMs(result.StoreTime.Value);
			
			lastPageUpdate.text = pageLastDate + " " + pageLastTime;
			lastTerminalUpdate.text = terminalLastDate + " " + terminalLastTime;
			// The remaining values are copied as text without conversion.
			latitude.text = result.Latitude.Value;
			longitude.text = result.Longitude.Value;
			speed.text = result.Speed.Value;
			navigation.text = result.NavigationType.Value;
			satellite.text = result.SatInUSe.Value;
			accX.text = result.AccX.Value;
			accY.text = result.AccY.Value;
			accZ.text = result.AccZ.Value;
			gsmLevel.text = result.GsmLevel.Value;
			firmware.text = result.Version.Value;
			state.text = result.StatoOperativo.Value;
			systemState.text = result.StatoSistema.Value;
		}
	}
}
