/*
 * Connects the app to a REST back end and mirrors its data in a local database. Public methods
 * build a request path and body, then start a coroutine that posts them through WWWUtil, turns the
 * XML reply into the response root object and passes it to listeners as a ServiceEvent. Requests
 * are signed by SetWWWForm or SetWWWGET from the HTTP method, a timestamp, the path, the current
 * token and a cached pad identifier, and a successful reply can replace that token from its
 * response headers. SearchVoucher reads configuration from the stored login reply, so Login must
 * complete first. The Save methods write the same data to DBManager tables with sequential ids and
 * record indexes, which the offline Send overloads send back one element at a time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Callback contract for request results; a listener is registered for one ServiceEventType and
/// receives the event type together with either the deserialized reply or an error string.
/// </summary>
public interface IEventListener {
	/// <summary>
	/// For successful replies obj is the deserialized response root object; for WWWError it is the
	/// transport error, usually as a string.
	/// </summary>
	void DoEvent(ServicesManager.ServiceEventType serviceEventType, object obj);
}

/// <summary>
/// Transaction status codes compared with the TransactionStatus of a deserialized reply; only
/// SUCCESS (0) makes LoginCoroutine cache the login XML.
/// </summary>
public enum TransactionStatusEnum {
	SUCCESS = 0,
	/// <summary>
	/// Second accepted status, exposed as TransactionStatusTypes.RESULT_OK_WITH_WARNING for callers
	/// that treat 7 as a non-failing result.
	/// </summary>
	TECHNICAL_SUCCESS = 7
}

/// <summary>
/// Unity component holding session state (token, pad id, login reply, current voucher) and every
/// request and local-save operation, reached through the static instance when isStaticInstance is
/// set.
/// </summary>
public class ServicesManager : MonoBehaviour {
	#region Singleton:

	/// <summary>
	/// Set only by Awake on a component whose isStaticInstance flag is on; it stays null if no such
	/// component exists in the loaded scene.
	/// </summary>
	[HideInInspector]
	public static ServicesManager instance = null;
	/// <summary>
	/// PlayerPrefs key of the installer username, read by SaveLogin, SearchVoucherStored,
	/// SaveVoucher and the voucher update helpers, and written by Start during auto-login.
	/// </summary>
	public const string USERNAME_KEY = "playerpref.username";
	/// <summary>
	/// PlayerPrefs key of the password that SaveLogin copies into the installer table together with
	/// the username.
	/// </summary>
	public const string PASSWORD_KEY = "playerpref.password";
	/// <summary>
	/// PlayerPrefs key that holds the raw XML of the last login reply whose status was RESULT_OK;
	/// offline Login and ExistsLoginXMLInPlayerPref depend on it.
	/// </summary>
	public const string RESPONSE_XML_LOGIN_KEY = "playerpref.response.xml.login";

	private const string BITMASK_SIGNATURE_VEHICLE_CHECK = "11110000";
	#endregion

    #region PUBLIC VAR
    /// <summary>
    /// Enables extra logging and also replaces the device name inside the pad identifier built by
    /// GetPadId.
    /// </summary>
    public bool DEBUG = false;
    /// <summary>
    /// When set, Start logs in online with the debug credentials as soon as the component starts.
    /// </summary>
    public bool DEBUG_AUTOLOGIN = false;
    /// <summary>
    /// When set, requests add a fake flag (form field, body text or JSON property) so the server
    /// handles the call as simulated.
    /// </summary>
    public bool DEBUG_SERVER_FAKE = false;
	/// <summary>
	/// Only a component with this flag can become the static instance in Awake.
	/// </summary>
	public bool isStaticInstance = false;
	/// <summary>
	/// Passed through ServicesUtils.EnumToString, and the result is put in front of every request
	/// path.
	/// </summary>
	public BaseURL serverURL = BaseURL.ReleaseURL;
	
	/// <summary>
	/// Recorded by Login from its workOffline argument so other code can tell which login path was
	/// taken.
	/// </summary>
	public bool IsOfflineMode {
		get; set;
	}
	
	[HideInInspector]
	public EVVIVIAFailureCauses evviviaCifFailureCauses = null;

	[HideInInspector]
	public OCTOEMobile evviviaMobileLogin = null;

	[HideInInspector]
	public EVVIVIAVoucher evviviaMobileVoucher = null;

	/// <summary>
	/// Signing key used by GetAuthorization and GetAuthorizationGET; SetXEvviviaToken replaces it
	/// whenever a reply carries a different token header.
	/// </summary>
	[HideInInspector]
	public string token;

	/// <summary>
	/// Used together with debugPassword only by the auto-login in Start.
	/// </summary>
	public string debugUsername = "INST-1234567";
	public string debugPassword = "DEBUG_PASSWORD_PLACEHOLDER";

	/// <summary>
	/// Cached pad identifier; GetPadId fills it on first use and reuses it for every later
	/// signature.
	/// </summary>
	private string padID;
	/// <summary>
	/// Maps each listener to the single event type it registered for; it is a synchronized wrapper,
	/// and SendNotificationEvent iterates over a clone.
	/// </summary>
	private Hashtable listeners;
	/// <summary>
	/// Copy of the last reply's headers; SetXEvviviaToken always gives it a request-id entry so the
	/// logging indexers after each request do not throw.
	/// </summary>
	private Dictionary<string, string> responseHeaders;

	/// <summary>
	/// Helper built with a reference to this manager; it supplies timestamps, signatures, base URLs
	/// and document metadata.
	/// </summary>
	private ServicesUtils _servicesUtils;
	public ServicesUtils ServicesUtils {
		get {
			return _servicesUtils;
		}
	}

	/// <summary>
	/// Serializes the request objects sent as the json form field by the card RF, disassembly and
	/// VDS calls.
	/// </summary>
	public JSONManager jsonManager;
    #endregion

	#region CONSTS
	/// <summary>
	/// Selects the Accept header that SetWWWForm and SetWWWGET write; every call in this class asks
	/// for xml.
	/// </summary>
	public enum ApplicationAcceptEnum { json, xml};

	/// <summary>
	/// Target environment; whichever value is chosen becomes the prefix of all request URLs.
	/// </summary>
	public enum BaseURL {
		ReleaseURL,
		DevURL,
		TestURL,
		InternalURL,
		InspectionURL
	}
	
	/// <summary>
	/// One value per remote operation, plus WWWError for transport failures; listeners subscribe to
	/// exactly one value.
	/// </summary>
	public enum ServiceEventType {
		WWWError,
		Login,
		SearchVoucher,
		Document,
		VehicleDamage,
		VehicleModifications,
		Signature,
		OBUAssociation,
		OBUPosition,
		OBUStartDiagnostic,
		OBUStopDiagnostic,
		OBUPollDiagnostic,
		OBUEnableTerminal,
		ChangeVehicleData,
		CardRFStartLearning,
		CardRFStopLearning,
		CardRFPollLearning,
		CardRFRemoveTrasponder,
		CardRFRemoveAllTrasponder,
		CardRFStatus,
		Survery,
		ForceDisassembly,
		DisassemblyMaintenance,
		DisassemblyReport,
		VDSURLRequest,
		InstallationAbort,
		CIFCauses,
		CIFFailure
	};
	
	/// <summary>
	/// Tells the caller of SaveVoucher whether the voucher row was newly inserted or an existing
	/// row was updated.
	/// </summary>
	public enum SQLStatementTypeEnum {
		INSERT,
		UPDATE
	};

	/// <summary>
	/// Integer forms of TransactionStatusEnum, for direct comparison with the int TransactionStatus
	/// of deserialized replies.
	/// </summary>
	public static class TransactionStatusTypes {
		public const int RESULT_OK = (int) TransactionStatusEnum.SUCCESS;
		public const int RESULT_OK_WITH_WARNING = (int) TransactionStatusEnum.TECHNICAL_SUCCESS;
	}
	#endregion

	/// <summary>
	/// Builds the shared collections and helpers when the component object is created, so they
	/// exist before Awake and Start run.
	/// </summary>
	private ServicesManager() {
		// Synchronized wrapper, so adds and removes from different callers do not corrupt the
		// table.
		listeners = Hashtable.Synchronized(new Hashtable());
		responseHeaders = new Dictionary<string, string>();
		_servicesUtils = new ServicesUtils(this);
		jsonManager = new JSONManager();
	}

	/// <summary>
	/// Makes the first flagged component the global instance and keeps it alive across scene loads;
	/// a later flagged component does not replace it and is not destroyed here.
	/// </summary>
	void Awake() {
		if (isStaticInstance && instance == null) {
			instance = this;
			DontDestroyOnLoad (gameObject);
		}
	}

	/// <summary>
	/// Auto-login stores the debug username first because SaveLogin, called inside Login, reads the
	/// credentials from PlayerPrefs instead of from its arguments.
	/// </summary>
	void Start() {
		if (DEBUG_AUTOLOGIN) {
			Debug.Log ("DEBUG_AUTOLOGIN: start login (online mode)");
			PlayerPrefs.SetString(USERNAME_KEY, debugUsername);
			Login(debugUsername, debugPassword, false, null);
		}
	}

	#region SERVER EVENTS
	/// <summary>
	/// The listener is the key, so a listener can hold only one event type; registering it again,
	/// even for another type, only logs a warning and keeps the first type.
	/// </summary>
	public void AddEventListener(ServiceEventType eventType, IEventListener listener) {
		if (!listeners.ContainsKey(listener)) {
			listeners.Add(listener, eventType);
		} else {
			Debug.LogWarning("ServiceManager - AddEventListener: " + listener.ToString() + " already added!");
		}
	}
	
	/// <summary>
	/// Removing a listener that was never added does nothing.
	/// </summary>
	public void RemoveEventListener(IEventListener listener) {
		if (listeners.ContainsKey(listener)) {
			listeners.Remove(listener);
		}
	}

	/// <summary>
	/// Routing rules: a WWWError goes only to the sender, so with a null sender nobody hears it;
	/// other events go only to a Daemon sender when it is registered for that type, otherwise to
	/// every listener registered for that type.
	/// </summary>
	private void SendNotificationEvent(ServiceEvent serviceEvent, IEventListener sender) {
		// Iterates over a snapshot so DoEvent handlers can add or remove listeners without
		// breaking the enumeration.
		Hashtable clone = (Hashtable) listeners.Clone();
		// Error events skip the type check, so the sender receives the error whatever type it
		// registered for.
		if (serviceEvent.ServiceEventType == ServicesManager.ServiceEventType.WWWError) {
			foreach (DictionaryEntry pair in clone) {
				// Equals on the key matches the listener instance that started the request.
				if (pair.Key != null && sender != null && pair.Key.Equals(sender)) {
					((IEventListener)pair.Key).DoEvent(serviceEvent.ServiceEventType, serviceEvent.dataObj);
				}
			}
		} else {
			// Success events: each entry is checked against the event type stored as its value.
			foreach (DictionaryEntry pair in clone) {
				if (pair.Key != null) {
					// A Daemon sender narrows delivery to itself; listeners registered for the
					// same type are not notified.
					if (sender != null && sender is Daemon) {
						// pair.Value is a boxed ServiceEventType, and Enum.Equals matches on both
						// type and value, so only an identical event type passes.
						if (serviceEvent.ServiceEventType.Equals(pair.Value) && pair.Key.Equals(sender)){
							if (DEBUG) {
								Debug.Log("ServicesManager - SendNotificationEvent: pair.key: " + pair.Key);
								Debug.Log("ServicesManager - SendNotificationEvent: pair.value: " + pair.Value);
								Debug.Log("ServicesManager - SendNotificationEvent: dataObj: " + serviceEvent.dataObj);
							}

							((IEventListener)pair.Key).DoEvent((ServiceEventType)pair.Value, serviceEvent.dataObj);
						} 
					} else if (serviceEvent.ServiceEventType.Equals(pair.Value)) {
						((IEventListener)pair.Key).DoEvent((ServiceEventType)pair.Value, serviceEvent.dataObj);
					}
				}
			}
		}
	}
	#endregion

	#region LOGIN

	/// <summary>
	/// Logins the.
	/// </summary>
	/// <param name="username">Username.</param>
	/// <param name="password">Password.</param>
	public void Login(string username, string password, bool workOffline, IEventListener listener) {
		// Online mode saves the stored credentials and starts the HTTP login; offline mode
		// rebuilds the login state from the last cached reply and notifies listeners at once.
		try {
			// Recorded before branching, so the mode is set even if what follows throws.
			this.IsOfflineMode = workOffline;
			if (! workOffline) {
				// Runs before the request and uses the PlayerPrefs credentials, not the username
				// and password passed in.
				SaveLogin();
				StartCoroutine(LoginCoroutine(username, password, listener));
			} else {
				// Recupero precedente login andato a buon fine
				string xmlLoginResponse = PlayerPrefs.GetString(RESPONSE_XML_LOGIN_KEY);
				// With no cached reply, GetString returns an empty string, deserialization throws
				// and the catch below only logs it, so no Login event is sent.
				this.evviviaMobileLogin = DeserializeXml(xmlLoginResponse);

				// Invio segnalazione login
				SendLoginNotifications();
			}
		} catch (System.Exception e) {
			// Only exceptions raised synchronously are caught here; errors inside the started
			// coroutine are not.
			Debug.Log ("Exception:" + e.ToString());
		}
	}

	/// <summary>
	/// Sends the login notifications.
	/// </summary>
	public void SendLoginNotifications() {
		// Offline login event; it carries whatever login object is currently held.
		ServiceEvent serviceEvent = new ServiceEvent();
		serviceEvent.ServiceEventType = ServiceEventType.Login;
		serviceEvent.dataObj = this.evviviaMobileLogin;
		// Null sender, so every listener registered for Login receives it.
		SendNotificationEvent(serviceEvent, null);
	}

	/// <summary>
	/// Logins the coroutine.
	/// </summary>
	/// <returns>The coroutine.</returns>
	/// <param name="username">Username.</param>
	/// <param name="password">Password.</param>
	private IEnumerator LoginCoroutine(string username, string password, IEventListener listener) {
		if (DEBUG) {
			Debug.Log("user:" + username);
		}

		// GetPadId caches its value in the field, while device, timestamp and random are computed
		// fresh for the login path, so the two can differ.
		string padID = GetPadId();
		string deviceModel = SystemInfo.deviceModel;
		// Spaces are removed from the device model so it fits in one path segment, for example
		// "iPad Pro" becomes "iPadPro".
		string device = deviceModel.Replace(" ", System.String.Empty);
		string timestamp = ServicesUtils.TimeIntervalSince1970Sec().ToString();
		// The int overload of Random.Range excludes the upper bound, so the suffix is 0 to 14.
		int random = UnityEngine.Random.Range(0, 15);

        // Example: device "iPadPro", timestamp in seconds T and random 3 give
        // "/Authentication/iPadPro/T_3/006/Login".
        string uriText = string.Format ("/Authentication/{0}/{1}_{2}/006/Login", device, timestamp, random);
        string url = ServicesUtils.EnumToString(serverURL) + uriText;

        WWWForm form;
        // SetWWWForm still signs the path, but the next line replaces its Authorization header for
        // the login call.
        Dictionary<string, string> headers = SetWWWForm(out form, uriText, ApplicationAcceptEnum.xml);
        // The login Authorization carries only the scheme prefix, the pad identifier and "/006",
        // with no signature.
        headers["Authorization"] = "Orest " + padID + "/006";

        form.AddField("emobile_user", username);
        form.AddField("emobile_pwd", password);

        WWWUtil wwwUtil = new WWWUtil();
        // Suspends the coroutine until WWWUtil reports the request finished; wwwUtil.Error is then
        // null on success.
        yield return wwwUtil.WaitWWWisDone("LoginCoroutine", url, form.data, headers);
        WWW www = wwwUtil.www;
        
        // Debug
        if (DEBUG) {
        	Debug.Log("ServiceManager - Login: " + wwwUtil.Error);
        }

        ServiceEvent serviceEvent = new ServiceEvent();
        // A reply that arrives is handled here even when its transaction status is a failure;
        // listeners decide from TransactionStatus.
        if (wwwUtil.Error == null) {
        	string xmlResponse = www.text.ToString();
			// Deserializzo la risposta
			this.evviviaMobileLogin = DeserializeXml(xmlResponse);
			// Only a fully successful login (status 0) is cached, so a status 7 reply cannot be
			// used later for offline login.
			if (this.evviviaMobileLogin.TransactionStatus == TransactionStatusTypes.RESULT_OK) {
				// Salvo il login andato a buon fine
				PlayerPrefs.SetString (RESPONSE_XML_LOGIN_KEY, xmlResponse);
				PlayerPrefs.Save();
			}
			if (DEBUG) {
				Debug.Log (www.text.ToString());
			}

			// Auto-login logging only; nothing else depends on these branches.
			if (DEBUG_AUTOLOGIN && this.evviviaMobileLogin.TransactionStatus == TransactionStatusTypes.RESULT_OK) {
				Debug.Log ("DEBUG_AUTOLOGIN: success!");
			} else if (DEBUG_AUTOLOGIN && this.evviviaMobileLogin.TransactionStatus != TransactionStatusTypes.RESULT_OK) {
				Debug.Log ("DEBUG_AUTOLOGIN: failed!");
			}

			serviceEvent.ServiceEventType = ServiceEventType.Login;
			serviceEvent.dataObj = this.evviviaMobileLogin;

			// Replaced again by the copy that SetXEvviviaToken makes on the next line.
			this.responseHeaders = www.responseHeaders;
			// Picks up the session token issued at login, which later signed requests use as their
			// key.
			SetXEvviviaToken (www);

			// With a non-Daemon sender, all listeners registered for Login get the result, not
			// only the caller.
			SendNotificationEvent(serviceEvent, listener);
		} else {
			if (DEBUG_AUTOLOGIN) {
				Debug.Log ("DEBUG_AUTOLOGIN: failed!");
			}

			// On a transport error dataObj stays as returned by WWWUtil, while the other
			// coroutines convert it to a string.
			serviceEvent.dataObj = wwwUtil.Error;
			serviceEvent.ServiceEventType = ServiceEventType.WWWError;
			SendNotificationEvent(serviceEvent, listener);
		}
		
		// Releases the request object; the login and search coroutines do this after notifying
		// listeners.
		wwwUtil.DisposeWWW();
	}


	/// <summary>
	/// Salva le credenziali di login nel DB
	/// </summary>
	public bool SaveLogin() {
		// Both values come from PlayerPrefs and default to an empty string when missing.
		string username = PlayerPrefs.GetString (ServicesManager.USERNAME_KEY, string.Empty);
		string password = PlayerPrefs.GetString (ServicesManager.PASSWORD_KEY, string.Empty);

		// Returns false unless both a username and a password have been stored.
		if (! username.Equals (string.Empty) && ! password.Equals (string.Empty)) {
			EVVIVIAInstallerDTO installer = new EVVIVIAInstallerDTO ();
			// The username is stored upper-case, matching the upper-casing in the voucher update
			// helpers.
			installer.Username = username.ToUpper ();
			installer.Password = password;

			// If the insert fails (for example, the installer already exists) the row is updated
			// instead; a missing DAO makes the method report true without writing.
			if (DBManager.instance.InstallerDAO != null && ! DBManager.instance.InstallerDAO.insert (installer)) {
				return DBManager.instance.InstallerDAO.update (installer);
			} else {
				return true;
			}
		}

		// Reached only when a stored credential is empty.
		return false;
	}
	#endregion

	#region SEARCH VOUCHER
	/// <summary>
	/// Searches the voucher.
	/// </summary>
	/// <param name="name">Name.</param>
	/// <param name="surname">Surname.</param>
	/// <param name="plate">Plate.</param>
	/// <param name="voucherID">Voucher I.</param>
	/// <param name="vin">Vin.</param>
	public void SearchVoucher(string name, string surname, string plate, string voucherID, string vin, bool isCOV, bool isDisassembly, IEventListener sender) {
		// Fire-and-forget; the result arrives as a SearchVoucher event or, for the sender only, a
		// WWWError.
		StartCoroutine(SearchVoucherCoroutine(name,surname,plate,voucherID,vin, isCOV, isDisassembly, sender));
	}

	/// <summary>
	/// Searches the voucher coroutine.
	/// </summary>
	/// <returns>The voucher coroutine.</returns>
	/// <param name="name">Name.</param>
	/// <param name="surname">Surname.</param>
	/// <param name="plate">Plate.</param>
	/// <param name="voucherID">Voucher I.</param>
	/// <param name="vin">Vin.</param>
	private IEnumerator SearchVoucherCoroutine (string name, string surname, string plate, string voucherID,string vin, bool isCOV, bool isDisassembly, IEventListener sender) {
		// Each field is URL-escaped and all five are joined with underscores in fixed order; empty
		// fields leave adjacent underscores, for example "Ann", "Lee", "", "V1", "" gives
		// "Ann_Lee__V1_".
		string parameters = string.Format("{0}_{1}_{2}_{3}_{4}", WWW.EscapeURL(name), WWW.EscapeURL(surname), WWW.EscapeURL(plate), WWW.EscapeURL(voucherID), WWW.EscapeURL(vin));
		
		string uriText = string.Empty;
		// isCOV wins over isDisassembly; with neither set the plain Search endpoint is used.
		if (isCOV) {
			uriText = string.Format("/Dealer/Install/Voucher/{0}/SearchForCov", parameters);
		} else if (isDisassembly) {
			uriText = string.Format("/Dealer/Install/Voucher/{0}/SearchForDisassembly", parameters);
		} else {
			uriText = string.Format("/Dealer/Install/Voucher/{0}/Search", parameters);
		}
		string url = ServicesUtils.EnumToString(serverURL) + uriText;
		
		WWWForm form;
		Dictionary<string, string> headers = SetWWWForm(out form, uriText, ApplicationAcceptEnum.xml);
		
		// Dereferences the stored login reply down to its configuration, so Login must have filled
		// it first or this throws inside the coroutine.
		string functionToDisable = evviviaMobileLogin.EVVIVIABody.EVVIVIAUser.EVVIVIAConfiguration.functionDisable;
		// The vehicleCheck flag is "0" only when functionDisable is exactly "1000", and "1" for
		// any other value.
		form.AddField("vehicleCheck", functionToDisable.Equals("1000") ? "0" : "1");
		form.AddField("service", 3000);
		// Unlike most calls, search always sends the fake field, as 0 or 1.
		if (DEBUG_SERVER_FAKE) {
			form.AddField ("fake", 1);
		} else {
			form.AddField ("fake", 0);
		}
		
		WWWUtil wwwUtil = new WWWUtil();
        yield return wwwUtil.WaitWWWisDone("SearchVoucherCoroutine", url, form.data, headers);
		WWW www = wwwUtil.www;
		
		ServiceEvent serviceEvent = new ServiceEvent();
		// A transport error goes only to the sender; a reply that arrives goes to every
		// SearchVoucher listener.
		if (wwwUtil.Error == null) {
			if (DEBUG) {
				Debug.Log ("SearchVoucher:\n" + www.text.ToString());
			}

	        // Deserializing also refreshes the current voucher's bitmask list when the reply
	        // contains one (see CheckNewBitmaskList).
	        OCTOEMobile evviviaData = DeserializeXml(www.text.ToString());
			// Logs the first voucher's bitmasks only when the body exists and holds at least one
			// voucher.
			if (DEBUG && evviviaData.EVVIVIABody != null && evviviaData.EVVIVIABody.EVVIVIAVoucher.Length > 0) {
				Debug.Log ("BitmaskList: " + evviviaData.EVVIVIABody.EVVIVIAVoucher[0].BitmaskList.StringValue);
				Debug.Log ("bitmask attuale: " + evviviaData.EVVIVIABody.EVVIVIAVoucher[0].InstallationBitmask.Value);
				Debug.Log ("bitmask desiderata: " + evviviaData.EVVIVIABody.EVVIVIAVoucher[0].InstallationBitmaskDesiderata.Value);
			}

	        // The search result is not stored in the current voucher field; listeners receive it
	        // and decide what to keep.
	        serviceEvent.ServiceEventType = ServiceEventType.SearchVoucher;
	        serviceEvent.dataObj = evviviaData;

	        SetXEvviviaToken(www);

	        if (DEBUG) {
				Debug.Log ("X-EVVIVIA-REQUEST-ID: " + responseHeaders["X-EVVIVIA-REQUEST-ID"]);
			}

	        // Null sender: delivered to every listener registered for SearchVoucher, including any
	        // Daemon.
	        SendNotificationEvent(serviceEvent, null);
		} else {
			// Error text is converted to a string before delivery.
			serviceEvent.dataObj = wwwUtil.Error.ToString();
			serviceEvent.ServiceEventType = ServiceEventType.WWWError;
			SendNotificationEvent(serviceEvent, sender);
		}
		
		wwwUtil.DisposeWWW();
	}

	public IList<EVVIVIAVoucherDTO> SearchVoucherStored(string name, string surname, string plate, 
	                                                 string voucherID, string vin) {
		// Local search is scoped to the installer whose username is stored in PlayerPrefs.
		string username = PlayerPrefs.GetString (ServicesManager.USERNAME_KEY, string.Empty);
        return DBManager.instance.VoucherDAO.select(username, name, surname, plate, voucherID, vin, false);
    }

	public bool SaveVoucher(EVVIVIAVoucherDTO voucherDTO, out SQLStatementTypeEnum SQLStatementType) {
		// The insert timestamp is in milliseconds since the Unix epoch.
		long timestamp = ServicesUtils.TimeIntervalSince1970Ms();
		string username = PlayerPrefs.GetString (ServicesManager.USERNAME_KEY, string.Empty);

		// Preset to INSERT so the out value is set on every path.
		SQLStatementType = SQLStatementTypeEnum.INSERT;
		// A failed insert is treated as an existing row, so the voucher is updated and UPDATE is
		// reported.
		if (! DBManager.instance.VoucherDAO.insert(voucherDTO, timestamp, username)) {
			SQLStatementType = SQLStatementTypeEnum.UPDATE;
			return DBManager.instance.VoucherDAO.update(voucherDTO);
		}
		return true;
	}
	#endregion

	#region DOCUMENTS
	/// <summary>
	/// Sends the documents.
	/// </summary>
	/// <param name="voucherID">Voucher I.</param>
	/// <param name="docsImagesBase64">Documents images BASE64.</param>
	/// <param name="notesList">Notes list.</param>
	/// <param name="hasCouterpart">If set to <c>true</c> has couterpart.</param>
	public void SendDocuments(string voucherID, string[] docsImagesBase64, string[] notesList, bool hasCouterpart, IEventListener sender) {
		// Online overload: elemIndex -1 and lastIndex false are ignored because offline is false.
		SendDocuments (voucherID, docsImagesBase64, notesList, hasCouterpart, false, -1, false, sender);
	}

	/// <summary>
	/// Sends the documents.
	/// </summary>
	/// <param name="voucherID">Voucher I.</param>
	/// <param name="docsImagesBase64">Documents images BASE64.</param>
	/// <param name="notesList">Notes list.</param>
	/// <param name="hasCouterpart">If set to <c>true</c> has couterpart.</param>
	/// <param name="offline">If set to <c>true</c> offline.</param>
	/// <param name="elemIndex">Only if it's send in offline mode</param>
	/// <param name="lastIndex">If set to <c>true</c> last index.</param>
	/// <param name="sender">Sender.</param>
	public void SendDocuments(string voucherID, string[] docsImagesBase64, string[] notesList, bool hasCouterpart, 
	                          bool offline, int elemIndex, bool lastIndex, IEventListener sender) {
		// Offline sending is limited to one document per call, since its info index comes from
		// elemIndex rather than the loop position.
		if (offline && docsImagesBase64.Length > 1) {
			Debug.LogError ("Operation not admitted! docsImagesBase64.Length must be equals to 1");
			return;
		}

		string parameters = string.Empty;

		// Normalizes empty strings to null in place, which changes the caller's arrays; notesList
		// must be at least as long as docsImagesBase64.
		for (int index = 0; index < docsImagesBase64.Length; index++) {
			if (docsImagesBase64[index] != null && docsImagesBase64[index].Equals(string.Empty)) {
				docsImagesBase64[index] = null;
			}
			
			if (notesList[index] != null && notesList[index].Equals(string.Empty)) {
				notesList[index] = null;
			}
		}

		// Builds a query-like body; example with images "A" and "" and notes null and "n":
		// "?&image=A&info=0@!@&image=&info=1@!@n", then "&service=3000".
		for (int i = 0; i < docsImagesBase64.Length; i++) {
			// The info index is the stored element index offline and the array position online,
			// and it also selects the document definition below.
			int offlineElem = offline ? elemIndex : i;
			string docImageBase64Str = string.Empty;
			string info = string.Empty;

			// Only the first entry starts with "?&"; later entries are separated by "&".
			if (i == 0) {
				parameters = string.Format ("{0}?&", parameters);
			} else {
				parameters = string.Format ("{0}&", parameters);
			}

			if (docsImagesBase64 [i] != null) {
				docImageBase64Str = docsImagesBase64 [i];
			}

			// A null image is sent as an empty value, so each entry still has an image field.
			parameters = string.Format ("{0}image={1}", parameters, docImageBase64Str);

			if (notesList [i] != null) {
				// The info field is the index and the note joined by the "@!@" separator, with an
				// empty note when none exists.
				info = string.Format ("{0}@!@{1}", offlineElem, notesList [i]);
			} else {
				info = string.Format ("{0}@!@", offlineElem);
			}

			EVVIVIADocument[] evviviaDocumentsCollections;
			// The document definitions are fetched on every iteration and indexed by offlineElem,
			// which must be within that collection.
			ServicesUtils.GetEVVIVIADocuments(out evviviaDocumentsCollections);

			// Documents whose type has a counterpart get a third "@!@" part, "TRUE" or "FALSE",
			// from bool.ToString upper-cased.
			if (_servicesUtils.HasCounterpart (evviviaDocumentsCollections [offlineElem].Value)) {
				info = string.Format ("{0}@!@{1}", info, hasCouterpart.ToString ().ToUpper ());
			}

			if (DEBUG) {
				Debug.Log ("info " + offlineElem + ": " + info);
			}

			// The info field follows its image field, keeping image/info pairs in order.
			parameters = string.Format ("{0}&info={1}", parameters, info);
		}

		// Appended once after all entries.
		parameters = string.Format ("{0}&service=3000", parameters);

		// The "_JPEG" suffix becomes part of the path segment in the upload URL.
		string voucherID_JPEG = voucherID + "_JPEG";

		// The body string is passed as built; the coroutine adds the offline or installation-type
		// fields.
		StartCoroutine(SendDocumentsCoroutine(voucherID_JPEG, parameters, offline, elemIndex, lastIndex, sender));
	}
	
	/// <summary>
	/// Sends the documents coroutine.
	/// </summary>
	/// <returns>The documents coroutine.</returns>
	/// <param name="voucherID">Voucher I.</param>
	/// <param name="parameters">Parameters.</param>
	private IEnumerator SendDocumentsCoroutine(string voucherID, string parameters, bool offline, int elemIndex,bool lastIndex, IEventListener sender) {
        // voucherID already carries the "_JPEG" suffix added by SendDocuments.
        string uriText = string.Format("/Dealer/Install/File/{0}/UploadDocument", voucherID);
        string url = ServicesUtils.EnumToString(serverURL) + uriText;

        WWWForm form;
        Dictionary<string, string> headers = SetWWWForm(out form, uriText, ApplicationAcceptEnum.xml);
		// Offline uploads add their index and last-attachment flag, which bool.ToString writes as
		// "True" or "False"; online uploads for a COV voucher add installationType=2 instead.
		if (offline) {
			parameters = parameters + "&offlineIndex=" + elemIndex.ToString();
			parameters = parameters + "&offlineLastAttach=" + lastIndex.ToString();
		} else if (this.evviviaMobileVoucher != null && this.evviviaMobileVoucher.isCOV) {
			parameters += "&installationType=2";
		}

        // The whole parameter string is sent as one UTF-8 binary part with an empty field name,
        // not as separate form fields.
        byte[] byteString = System.Text.Encoding.UTF8.GetBytes(parameters);
        // Added after SetWWWForm built the headers, so the signature covers only the path, not
        // this body.
        form.AddBinaryData(string.Empty, byteString);

        WWWUtil wwwUtil = new WWWUtil();
        yield return wwwUtil.WaitWWWisDone("SendDocumentsCoroutine", url, form.data, headers);
        WWW www = wwwUtil.www;

        ServiceEvent serviceEvent = new ServiceEvent();
        // Success and error events alike go through the sender-aware routing of
        // SendNotificationEvent.
        if (wwwUtil.Error == null) {
			OCTOEMobile evviviaData = DeserializeXml(www.text.ToString());

			serviceEvent.ServiceEventType = ServiceEventType.Document;
			serviceEvent.dataObj = evviviaData;

			SetXEvviviaToken(www);

			// Safe to index because SetXEvviviaToken always puts the request-id key in the map.
			Debug.Log("X-EVVIVIA-REQUEST-ID: " + responseHeaders["X-EVVIVIA-REQUEST-ID"]);

			// A non-Daemon sender means every Document listener gets this reply.
			SendNotificationEvent(serviceEvent, sender);

			if (DEBUG) {
				Debug.Log ("Document:\n" + www.text.ToString());
			}
		} else {
			// Error text is converted to a string and delivered only to the sender.
			serviceEvent.dataObj = wwwUtil.Error.ToString();
			serviceEvent.ServiceEventType = ServiceEventType.WWWError;
			SendNotificationEvent(serviceEvent, sender);
		}
	}

	/// <summary>
	/// Saves the documents.
	/// </summary>
	/// <returns><c>true</c>, if documents was value, <c>false</c> otherwise.</returns>
	/// <param name="voucherID">Voucher I.</param>
	/// <param name="docsImagesBase64">Documents images BASE64.</param>
	/// <param name="notesList">Notes list.</param>
	/// <param name="hasCouterpart">If set to <c>true</c> has couterpart.</param>.
	public bool SaveDocuments(string voucherID, string[] docsImagesBase64, string[] notesList, bool hasCouterpart) {
		// Starts true and is combined with each insert result, so one failure makes the whole save
		// report false.
		bool isSaved = true;
		// New ids continue from the current maximum in the document table.
		int documentCounter = (int) DBManager.instance.DocumentDAO.max() + 1;
		List<EVVIVIADocumentDTO> toSaveDocsList = new List<EVVIVIADocumentDTO>();
		for (int i = 0; i < docsImagesBase64.Length; i++) {
			// Keeps an entry only if its image or its note is non-empty; empty-or-null pairs are
			// skipped.
			if (docsImagesBase64[i] != null || notesList[i] != null) {
				// Kept entries use their original array position, so a skipped position leaves a
				// gap in ids and record indexes.
				if ((docsImagesBase64[i] != null && !docsImagesBase64[i].Equals(string.Empty)) || (notesList[i] != null && !notesList[i].Equals(string.Empty))) {
					EVVIVIADocumentDTO documentDTO = new EVVIVIADocumentDTO();
					// Example: max 4 gives counter 5, so positions 0 and 2 become ids 5 and 7.
					documentDTO.IdDocument = documentCounter + i;
					documentDTO.VoucherID = voucherID;
					documentDTO.ImageBASE64 = docsImagesBase64[i];
					documentDTO.Note = notesList[i];
					documentDTO.HasCounterpart = hasCouterpart;
					// recordIndex keeps the original position, which the offline overload of
					// SendDocuments receives as elemIndex.
					documentDTO.recordIndex = i;
					toSaveDocsList.Add(documentDTO);
				}
			}
		}

		// j counts only kept entries, so lastIndex falls on the last saved document, not the last
		// array slot.
		int j = 0;
		foreach(EVVIVIADocumentDTO doc in toSaveDocsList) {
			// Exactly one saved entry is marked last, unless nothing was kept.
			doc.lastIndex = (j == toSaveDocsList.Count -1) ? true: false;
			// The && short-circuits, so after the first failed insert the remaining documents are
			// not inserted.
			isSaved = isSaved && DBManager.instance.DocumentDAO.insert(doc);
			if (DEBUG) {
				Debug.Log(string.Format("ServiceManager - SaveDocument - Record {0}: {1}", j, isSaved));
			}
			j++;
		}
		return isSaved;
	}
	#endregion

	#region VEHICLE DAMAGE
	/// <summary>
	/// Sends the vehicle damages.
	/// </summary>
	/// <param name="voucherID">Voucher I.</param>
	/// <param name="attachedPhotoBASE64">Attached photo BASE64.</param>
	/// <param name="damageType">Damage type.</param>
	/// <param name="damageSeverity">Damage severity.</param>
	/// <param name="posX">Position x.</param>
	/// <param name="posY">Position y.</param>
	/// <param name="notes">Notes.</param>
	/// <param name="sender">Sender.</param>
	public void SendVehicleDamages(string voucherID, string[] attachedPhotoBASE64, string[] damageType, 
	                               string[] damageSeverity, string[] posX, string[] posY, string[] notes, IEventListener sender) {
		// Online overload: elemIndex and lastIndex are ignored because offline is false.
		SendVehicleDamages (voucherID, attachedPhotoBASE64, damageType, damageSeverity, 
		                    posX, posY, notes, false, -1, false, sender);
	}

	/// <summary>
	/// Sends the vehicle damages.
	/// </summary>
	/// <param name="voucherID">Voucher I.</param>
	/// <param name="attachedPhotoBASE64">Attached photo BASE64.</param>
	/// <param name="damageType">Damage type.</param>
	/// <param name="damageSeverity">Damage severity.</param>
	/// <param name="posX">Position x.</param>
	/// <param name="posY">Position y.</param>
	/// <param name="notes">Notes.</param>
	/// <param name="offline">If set to <c>true</c> offline.</param>
	/// <param name="elemIndex">Elem index.</param>
	/// <param name="lastIndex">If set to <c>true</c> last index.</param>
	/// <param name="sender">Sender.</param>
	public void SendVehicleDamages(string voucherID, string[] attachedPhotoBASE64, string[] damageType, 
	                               string[] damageSeverity, string[] posX, string[] posY, string[] notes,
	                               bool offline, int elemIndex, bool lastIndex, IEventListener sender) {
		// Offline sending is limited to a single damage record per call, checked on the damageType
		// array.
		if (offline && damageType.Length > 1) {
			Debug.LogError ("Operation not admitted! damage.length must be equals to 1");
			return;
		}

		string parameters = string.Empty;
		
		// All six arrays are indexed by i, so each must be at least as long as
		// attachedPhotoBASE64.
		for (int i = 0; i < attachedPhotoBASE64.Length; i++) {
			string info = string.Empty;
			string attachedPhotoBase64Str = string.Empty;

			// The offline element index replaces the loop position in the info field.
			int offlineElem = offline ? elemIndex : i;
	
			if (i == 0) {
				parameters = string.Format ("{0}?&", parameters);
			} else {
				parameters = string.Format ("{0}&", parameters);
			}
			
			if (attachedPhotoBASE64 [i] != null) {
				attachedPhotoBase64Str = attachedPhotoBASE64 [i];
			} else {
				attachedPhotoBase64Str = string.Empty;
			}

			// Damage info uses a 1-based index, unlike documents and modifications, for example
			// offlineElem 0 becomes "1@!@type@!@sev@!@x@!@y@!@note".
			if (notes [i] != null) {
				// Fields are joined by "@!@" in the order index, type, severity, x, y, note.
				info = string.Format ("{0}@!@{1}@!@{2}@!@{3}@!@{4}@!@{5}", (offlineElem + 1), damageType [i], damageSeverity [i], posX [i], posY [i], notes [i]);
			} else {
				info = string.Format ("{0}@!@{1}@!@{2}@!@{3}@!@{4}@!@", (offlineElem + 1), damageType [i], damageSeverity [i], posX [i], posY [i]);
			}

			// Image and info are written as one pair per damage; a null photo is sent as an empty
			// image value.
			parameters = string.Format ("{0}image={1}&info={2}", parameters, attachedPhotoBase64Str, info);
		}
		
		// Appended once after all damages, as in the other upload bodies.
		parameters = string.Format ("{0}&service=3000", parameters);
		string voucherID_JPEG = voucherID + "_JPEG";

		StartCoroutine(SendVehicleDamagesCoroutine(voucherID_JPEG, parameters, offline, elemIndex, lastIndex, sender));
	}
	
	/// <summary>
	/// Sends the vehicle damages coroutine.
	/// </summary>
	/// <returns>The vehicle damages coroutine.</returns>
	/// <param name="voucherID">Voucher I.</param>
	/// <param name="parameters">Parameters.</param>
	/// <param name="sender">Sender.</param>
	private IEnumerator SendVehicleDamagesCoroutine(string voucherID, string parameters,
	                                                bool offline, int elemIndex, bool lastIndex, IEventListener sender) {
		// Same upload flow as documents but a different endpoint and event type.
		string uriText = string.Format("/Dealer/Install/File/{0}/UploadDamage", voucherID);
		string url = ServicesUtils.EnumToString(serverURL) + uriText;
		
		WWWForm form;
		Dictionary<string, string> headers = SetWWWForm(out form, uriText, ApplicationAcceptEnum.xml);
		// Offline uploads add their index and last flag; online COV vouchers add
		// installationType=2.
		if (offline) {
			parameters = parameters + "&offlineIndex=" + elemIndex.ToString();
			parameters = parameters + "&offlineLastAttach=" + lastIndex.ToString();
		} else if (this.evviviaMobileVoucher != null && this.evviviaMobileVoucher.isCOV) {
			parameters += "&installationType=2";
		}

		byte[] byteString = System.Text.Encoding.UTF8.GetBytes(parameters);
		form.AddBinaryData(string.Empty, byteString);
		
		WWWUtil wwwUtil = new WWWUtil();
        yield return wwwUtil.WaitWWWisDone("SendVehicleDamagesCoroutine", url, form.data, headers);
		WWW www = wwwUtil.www;

		ServiceEvent serviceEvent = new ServiceEvent();
		if (wwwUtil.Error == null) {
			// The reply is parsed even if its status reports a failure; listeners inspect it.
			OCTOEMobile evviviaData = DeserializeXml(www.text.ToString());
			
			serviceEvent.ServiceEventType = ServiceEventType.VehicleDamage;
			serviceEvent.dataObj = evviviaData;
			
			SetXEvviviaToken(www);
			
			Debug.Log("X-EVVIVIA-REQUEST-ID: " + responseHeaders["X-EVVIVIA-REQUEST-ID"]);
			
			// Listeners registered for VehicleDamage receive the parsed reply.
			SendNotificationEvent(serviceEvent, sender);
			
			if (DEBUG) {
				Debug.Log ("Vehicle Damage:\n" + www.text.ToString());
			}
		} else {
			serviceEvent.dataObj = wwwUtil.Error.ToString();
			serviceEvent.ServiceEventType = ServiceEventType.WWWError;
			SendNotificationEvent(serviceEvent, sender);
		}
	}

	/// <summary>
	/// Saves the vehicle damages.
	/// </summary>
	/// <returns><c>true</c>, if vehicle damages was saved, <c>false</c> otherwise.</returns>
	/// <param name="voucherID">Voucher I.</param>
	/// <param name="attachedPhotoBASE64">Attached photo BASE64.</param>
	/// <param name="damageType">Damage type.</param>
	/// <param name="damageSeverity">Damage severity.</param>
	/// <param name="posX">Position x.</param>
	/// <param name="posY">Position y.</param>
	/// <param name="notes">Notes.</param>
	public bool SaveVehicleDamages(string voucherID, string[] attachedPhotoBASE64, string[] damageType, string[] damageSeverity,
	                               string[] posX, string[] posY, string[] notes) {
		// Any insert failure turns the overall result false.
		bool isSaved = true;
		// Ids continue from the current maximum of the damage table.
		int damageCounter = (int) DBManager.instance.DamageDAO.max() + 1;
		for (int i = 0; i < attachedPhotoBASE64.Length; i++) {
			EVVIVIADamageDTO damageDTO = new EVVIVIADamageDTO();
			// Unlike documents, every array position is saved, so ids are contiguous.
			damageDTO.IdDamage = damageCounter + i;
			damageDTO.VoucherID = voucherID;
			damageDTO.ImageBASE64 = attachedPhotoBASE64[i];
			damageDTO.DamageType = damageType[i];
			damageDTO.DamageSeverity = damageSeverity[i];
			damageDTO.PosX = posX[i];
			damageDTO.PosY = posY[i];
			damageDTO.Note = notes[i];
			damageDTO.recordIndex = i;
			// The last array position is flagged, since no entries are skipped.
			damageDTO.lastIndex = (i == attachedPhotoBASE64.Length -1) ? true:false;

			// Once one insert has failed, && skips the later inserts.
			isSaved = isSaved && DBManager.instance.DamageDAO.insert(damageDTO);
			if (DEBUG) {
				Debug.Log (string.Format("ServiceManager - SaveVehicleDamages - record {0}: {1}", i,  isSaved));
			}
		}

		return isSaved;
	}
	#endregion // VEHICLE DAMAGE

	#region VEHICLE MODIFICATION
	/// <summary>
	/// Sends the vehicle modification.
	/// </summary>
	/// <param name="voucherID">Voucher I.</param>
	/// <param name="attachedPhotoBASE64">Attached photo BASE64.</param>
	/// <param name="notes">Notes.</param>
	/// <param name="sender">Sender.</param>
	public void SendVehicleModification(string voucherID, string[] attachedPhotoBASE64, string[] notes, 
	                                     IEventListener sender) {
		// Online overload with offline false.
		SendVehicleModification (voucherID, attachedPhotoBASE64, notes, false, -1, false, sender);
	}

	/// <summary>
	/// Sends the vehicle modification.
	/// </summary>
	/// <param name="voucherID">Voucher I.</param>
	/// <param name="attachedPhotoBASE64">Attached photo BASE64.</param>
	/// <param name="notes">Notes.</param>
	/// <param name="offline">If set to <c>true</c> offline.</param>
	/// <param name="elemIndex">Elem index.</param>
	/// <param name="lastIndex">If set to <c>true</c> last index.</param>
	/// <param name="sender">Sender.</param>
	public void SendVehicleModification(string voucherID, string[] attachedPhotoBASE64, string[] notes, bool offline,
	                                    int elemIndex, bool lastIndex, IEventListener sender) {
		// The offline check rejects a call only when both arrays have more than one entry.
		if (offline && attachedPhotoBASE64.Length > 1 && notes.Length > 1) {
			Debug.LogError ("Operation not admitted! modification.length must be equals to 1");
			return;
		}

		string parameters = string.Empty;
		
		// Converts empty strings to null in place, so the caller's arrays are changed; notes must
		// be at least as long as attachedPhotoBASE64.
		for (int index = 0; index < attachedPhotoBASE64.Length; index++) {
			if (attachedPhotoBASE64[index] != null && attachedPhotoBASE64[index].Equals(string.Empty)) {
				attachedPhotoBASE64[index] = null;
			}
			
			if (notes[index] != null && notes[index].Equals(string.Empty)) {
				notes[index] = null;
			}
		}

		for (int i = 0; i < attachedPhotoBASE64.Length; i++) {
			string info = string.Empty;
			string attachedPhotoBase64Str = string.Empty;
			// The offline element index, or the array position online, goes into the info field
			// 0-based.
			int offlineElem = offline ? elemIndex : i;
			
			if (i == 0) {
				parameters = string.Format ("{0}?&", parameters);
			} else {
				parameters = string.Format ("{0}&", parameters);
			}
			
			if (attachedPhotoBASE64 [i] != null) {
				attachedPhotoBase64Str = attachedPhotoBASE64 [i];
			}

			if (notes [i] != null) {
				// Example: index 2 with note "x" gives "2@!@x", and without a note "2@!@".
				info = string.Format ("{0}@!@{1}", offlineElem, notes [i]);
			} else {
				info = string.Format ("{0}@!@", offlineElem);
			}
			
			// Image and info are appended as a pair for each modification.
			parameters = string.Format ("{0}image={1}&info={2}", parameters, attachedPhotoBase64Str, info);
		}
		
		parameters = string.Format ("{0}&service=3000", parameters);
		string voucherID_JPEG = voucherID + "_JPEG";
		
		StartCoroutine(SendVehicleModificationCoroutine(voucherID_JPEG, parameters, offline, elemIndex, lastIndex, sender));
	}

	/// <summary>
	/// Sends the vehicle modification coroutine.
	/// </summary>
	/// <returns>The vehicle modification coroutine.</returns>
	/// <param name="voucherID">Voucher I.</param>
	/// <param name="parameters">Parameters.</param>
	/// <param name="sender">Sender.</param>
	private IEnumerator SendVehicleModificationCoroutine(string voucherID, string parameters, bool offline, 
	                                                     int elemIndex, bool lastIndex, IEventListener sender) {
		// Upload endpoint for modifications; voucherID already carries the "_JPEG" suffix.
		string uriText = string.Format ("/Dealer/Install/File/{0}/UploadModification", voucherID);
		string url = ServicesUtils.EnumToString(serverURL) + uriText;
		
		WWWForm form;
		Dictionary<string, string> headers = SetWWWForm (out form, uriText, ApplicationAcceptEnum.xml);
		// Adds the same offline or COV fields as the other file uploads.
		if (offline) {
			parameters = parameters + "&offlineIndex=" + elemIndex.ToString();
			parameters = parameters + "&offlineLastAttach=" + lastIndex.ToString();
		} else if (this.evviviaMobileVoucher != null && this.evviviaMobileVoucher.isCOV) {
			parameters += "&installationType=2";
		}

		byte[] byteString = System.Text.Encoding.UTF8.GetBytes (parameters);
		form.AddBinaryData (string.Empty, byteString);
		
		WWWUtil wwwUtil = new WWWUtil();
        yield return wwwUtil.WaitWWWisDone("SendVehicleModificationCoroutine", url, form.data, headers);
		WWW www = wwwUtil.www;
		
		ServiceEvent serviceEvent = new ServiceEvent ();
		if (wwwUtil.Error == null) {
			// The reply goes to VehicleModifications listeners through the usual routing.
			OCTOEMobile evviviaData = DeserializeXml (www.text.ToString());
			
			serviceEvent.ServiceEventType = ServiceEventType.VehicleModifications;
			serviceEvent.dataObj = evviviaData;
			
			SetXEvviviaToken(www);
			
			Debug.Log("X-EVVIVIA-REQUEST-ID: " + responseHeaders["X-EVVIVIA-REQUEST-ID"]);
			
			SendNotificationEvent (serviceEvent, sender);
			
			if (DEBUG) {
				Debug.Log ("Vehicle Modification:\n" + www.text.ToString ());
			}
		} else {
			serviceEvent.dataObj = wwwUtil.Error.ToString();
			serviceEvent.ServiceEventType = ServiceEventType.WWWError;
			SendNotificationEvent (serviceEvent, sender);
		}
	}

	/// <summary>
	/// Saves the vehicle modification.
	/// </summary>
	/// <returns><c>true</c>, if vehicle modification was saved, <c>false</c> otherwise.</returns>
	/// <param name="voucherID">Voucher I.</param>
	/// <param name="attachedPhotoBASE64">Attached photo BASE64.</param>
	/// <param name="notes">Notes.</param>
	public bool SaveVehicleModification(string voucherID, string[] attachedPhotoBASE64, string[] notes) {
		// Combined with each insert; a single failure makes the result false.
		bool isSaved = true;
		// Ids continue from the current maximum of the modification table.
		int modificationCounter = (int) DBManager.instance.ModificationDAO.max() + 1;
		List<EVVIVIAModificationDTO> toSaveModList = new List<EVVIVIAModificationDTO>();
		for (int i = 0; i < attachedPhotoBASE64.Length; i++) {
			// Only entries with a non-empty photo or note are stored.
			if (attachedPhotoBASE64[i] != null || notes[i] != null) {
				if ((attachedPhotoBASE64[i] != null && !attachedPhotoBASE64[i].Equals(string.Empty)) || (notes[i] != null && !notes[i].Equals(string.Empty))) {
					EVVIVIAModificationDTO modificationDTO = new EVVIVIAModificationDTO();
					// Skipped positions leave gaps in ids, as in SaveDocuments.
					modificationDTO.IdModification = modificationCounter + i;
					modificationDTO.VoucherID = voucherID;
					modificationDTO.ImageBASE64 = attachedPhotoBASE64[i];
					modificationDTO.Note = notes[i];
					modificationDTO.recordIndex = i;
					toSaveModList.Add(modificationDTO);
				}
			}
		}

		int j = 0;
		foreach(EVVIVIAModificationDTO mod in toSaveModList) {
			// The last kept modification is flagged, counted over kept entries only.
			mod.lastIndex = (j == toSaveModList.Count - 1) ? true: false;
			isSaved = isSaved && DBManager.instance.ModificationDAO.insert(mod);
			if (DEBUG) {
				Debug.Log (string.Format("record {0}: {1}", j, isSaved));
			}
			j++;
		}

		return isSaved;
	}
	#endregion // VEHICLE MODIFICATIONS

	#region SIGNATURES
	/// <summary>
	/// Sends the signatures.
	/// </summary>
	/// <param name="voucherID">Voucher I.</param>
	/// <param name="dealerSign">Dealer sign.</param>
	/// <param name="clientSign">Client sign.</param>
	/// <param name="desiredBitmask">Desired bitmask.</param>
	/// <param name="sender">Sender.</param>
	public void SendSignatures(string voucherID, string dealerSign, string clientSign, string desiredBitmask, int signatureReason, IEventListener sender) {
		// Locale from LanguageLoader's PrefLang, sent so the server can use the installer's
		// language.
		string locale = LanguageLoader.instance.PrefLang;
		// Example: client "c", dealer "d", bitmask "b", locale "it" give
		// "?&clientSign=c&dealerSign=d&bitmask=b&service=3000&locale=it".
		string parameters = string.Format ("?&clientSign={0}&dealerSign={1}&bitmask={2}&service=3000&locale={3}", 
		                                   clientSign, dealerSign, desiredBitmask, locale);
		// A reason is added only when it is positive; zero or a negative value omits
		// noClientSignReason.
		if (signatureReason > 0) {
			parameters = string.Format ("{0}&noClientSignReason={1}", parameters, signatureReason); 
		}
		// The "_JPEG" suffix goes into the upload path segment.
		string voucherID_JPEG = voucherID + "_JPEG";
		
		// desiredBitmask is passed on, but the coroutine only sends the copy already in the
		// parameter string.
		StartCoroutine(SendSignaturesCoroutine(voucherID_JPEG, parameters, desiredBitmask, sender));
	}
	
	/// <summary>
	/// Sends the signatures coroutine.
	/// </summary>
	/// <returns>The signatures coroutine.</returns>
	/// <param name="voucherID">Voucher I.</param>
	/// <param name="parameters">Parameters.</param>
	/// <param name="desiredBitmask">Desired bitmask.</param>
	/// <param name="sender">Sender.</param>
	private IEnumerator SendSignaturesCoroutine(string voucherID, string parameters, string desiredBitmask, IEventListener sender) {
		// Signature uploads have no offline index fields, only the fake and COV additions.
		string uriText = string.Format ("/Dealer/Install/File/{0}/UploadSign", voucherID);
		string url = ServicesUtils.EnumToString(serverURL) + uriText;
		
		WWWForm form;
		Dictionary<string, string> headers = SetWWWForm (out form, uriText, ApplicationAcceptEnum.xml);
		// Adds the fake flag with a trailing "&"; the next addition still starts with its own "&".
		if (DEBUG_SERVER_FAKE) {
			// Indica al server REST di simulare l'invio della richiesta
			parameters += "&fake=1&";
		}
		// The COV installation type is added whether or not the fake flag was added.
		if (this.evviviaMobileVoucher != null && this.evviviaMobileVoucher.isCOV) {
			parameters += "&installationType=2";
		}

		// Sent as one raw UTF-8 body part, as in the other file uploads.
		byte[] byteString = System.Text.Encoding.UTF8.GetBytes(parameters);
		form.AddBinaryData(string.Empty, byteString);
		
		WWWUtil wwwUtil = new WWWUtil();
        yield return wwwUtil.WaitWWWisDone("SendSignaturesCoroutine", url, form.data, headers);
		WWW www = wwwUtil.www;
		
		ServiceEvent serviceEvent = new ServiceEvent ();
		if (wwwUtil.Error == null) {
			OCTOEMobile evviviaData = DeserializeXml (www.text.ToString());

			serviceEvent.ServiceEventType = ServiceEventType.Signature;
			serviceEvent.dataObj = evviviaData;

			SetXEvviviaToken(www);

			Debug.Log("X-EVVIVIA-REQUEST-ID: " + responseHeaders["X-EVVIVIA-REQUEST-ID"]);

			SendNotificationEvent(serviceEvent, sender);

			if (DEBUG) {
				Debug.Log ("Signature:\n" + www.text.ToString());
			}
		} else {
			serviceEvent.dataObj = wwwUtil.Error.ToString();
			serviceEvent.ServiceEventType = ServiceEventType.WWWError;
			SendNotificationEvent (serviceEvent, sender);
		}
	}

	/// <summary>
	/// Saves the signatures.
	/// </summary>
	/// <returns><c>true</c>, if signatures was saved, <c>false</c> otherwise.</returns>
	/// <param name="voucherID">Voucher I.</param>
	/// <param name="dealerSign">Dealer sign.</param>
	/// <param name="clientSign">Client sign.</param>
	/// <param name="desiredBitmask">Desired bitmask.</param>
	/// <param name="signatureReason">Signature reason.</param>
	public bool SaveSignatures(string voucherID, string dealerSign, string clientSign, string desiredBitmask, int signatureReason) {
		// Builds one local signature record per call, whatever the voucher.
		EVVIVIASignatureDTO signatureDTO = new EVVIVIASignatureDTO();
		// The id is one more than the current maximum of the signature table.
		signatureDTO.IdSignature = DBManager.instance.SignatureDAO.max() + 1;
		signatureDTO.VoucherID = voucherID;
		signatureDTO.DesiredBitmask = desiredBitmask;
		signatureDTO.ClientSign = clientSign;
		signatureDTO.DealerSign = dealerSign;
		signatureDTO.SignatureReason = signatureReason;

		return DBManager.instance.SignatureDAO.insert (signatureDTO);
	}
	#endregion // SIGNATURES

	#region OBU ASSOCIATION
	/// <summary>
	/// Sends the OBU association.
	/// </summary>
	/// <param name="voucherID">Voucher I.</param>
	/// <param name="imei">Imei.</param>
	/// <param name="serial">Serial.</param>
	/// <param name="sender">Sender.</param>
	public void SendOBUAssociation(string voucherID, string imei, string serial, IEventListener sender) {
		// Result arrives as an OBUAssociation event or, for the sender only, a WWWError.
		StartCoroutine(SendOBUAssociationCoroutine(voucherID, imei, serial, sender));
	}
	
	/// <summary>
	/// Sends the OBU association coroutine.
	/// </summary>
	/// <returns>The OBU association coroutine.</returns>
	/// <param name="voucherID">Voucher I.</param>
	/// <param name="imei">Imei.</param>
	/// <param name="serial">Serial.</param>
	/// <param name="sender">Sender.</param>
	private IEnumerator SendOBUAssociationCoroutine(string voucherID, string imei, string serial, IEventListener sender) {
		// Only the serial is URL-escaped; voucherID and imei go into the path as given.
		serial = WWW.EscapeURL(serial);
		// Example: voucher "V1", imei "123", serial "S 1" give a path segment "V1_123_" followed
		// by the escaped serial.
		string uriText = string.Format ("/Dealer/Install/Association/{0}_{1}_{2}/Associate", voucherID, imei, serial);
		string url = ServicesUtils.EnumToString(serverURL) + uriText;
		
		WWWForm form;
		Dictionary<string, string> headers = SetWWWForm (out form, uriText, ApplicationAcceptEnum.xml);

		if (DEBUG_SERVER_FAKE) {
			form.AddField("fake", "1");
		}
		// Sent as ordinary form fields, not the raw body used by the file uploads.
		form.AddField("service", 3000);
		// An empty OBU field is always part of the form.
		form.AddField ("OBU", string.Empty);
		
		WWWUtil wwwUtil = new WWWUtil();
        yield return wwwUtil.WaitWWWisDone("SendOBUAssociationCoroutine", url, form.data, headers);
		WWW www = wwwUtil.www;
		
		ServiceEvent serviceEvent = new ServiceEvent ();
		if (wwwUtil.Error == null) {
			OCTOEMobile evviviaData = DeserializeXml (www.text.ToString());

			serviceEvent.ServiceEventType = ServiceEventType.OBUAssociation;
			serviceEvent.dataObj = evviviaData;

			SetXEvviviaToken(www);

			Debug.Log("X-EVVIVIA-REQUEST-ID: " + responseHeaders["X-EVVIVIA-REQUEST-ID"]);

			SendNotificationEvent(serviceEvent, sender);

			if (DEBUG) {
				Debug.Log ("OBU Association:\n" + www.text.ToString());
			}
		} else {
			serviceEvent.dataObj = wwwUtil.Error.ToString();
			serviceEvent.ServiceEventType = ServiceEventType.WWWError;
			SendNotificationEvent (serviceEvent, sender);
		}
	}
	#endregion

	#region OBU POSITION
	public void SendOBUPosition(string voucherID, bool rightHandDrive, bool isInside,
	                            string BBx, string BBy, string ACCx, string ACCy, string GPSx, string GPSy, 
	                            string GSMx, string GSMy, string note, IEventListener sender) {

		// Right-hand drive is sent as "1" or "0".
		string rightHandDriveStr = rightHandDrive ? "1" : "0";
		string synoCoord0 = string.Empty;
		string synoCoord1 = string.Empty;
		// isInside decides which coordinate field holds the data; the other is sent as an empty
		// string.
		if (isInside) {
			// Eight values joined by semicolons in fixed order, for example "1;2;3;4;5;6;7;8" for
			// BBx through GSMy.
			synoCoord0 = string.Format("{0};{1};{2};{3};{4};{5};{6};{7}", BBx, BBy, ACCx, ACCy, GPSx, GPSy, GSMx, GSMy);
		} else {
			synoCoord1 = string.Format("{0};{1};{2};{3};{4};{5};{6};{7}", BBx, BBy, ACCx, ACCy, GPSx, GPSy, GSMx, GSMy);
		}

		// The raw booleans are not passed on; only their string forms reach the coroutine.
		StartCoroutine(SendOBUPositionCoroutine(voucherID, rightHandDriveStr, synoCoord0, synoCoord1, note, sender));
	}

	private IEnumerator SendOBUPositionCoroutine(string voucherID, string rightHandDrive, string synoCoord0, string synoCoord1, 
	                                      string note, IEventListener sender) {
		// Position endpoint; the voucher id goes into the path without escaping.
		string uriText = string.Format ("/Dealer/Install/BoxPosition/{0}/Position", voucherID);
		string url = ServicesUtils.EnumToString(serverURL) + uriText;
		
		WWWForm form;
		Dictionary<string, string> headers = SetWWWForm (out form, uriText, ApplicationAcceptEnum.xml);
		
		if (DEBUG_SERVER_FAKE) {
			form.AddField("fake", "1");
		}
		// note, rightHandDrive and both coordinate fields are always sent, even when empty.
		form.AddField("note", note);
		form.AddField("rightHandDrive", rightHandDrive);
		form.AddField("synoCoord0", synoCoord0);
		form.AddField("synoCoord1", synoCoord1);
		form.AddField("service", 3000);
		
		WWWUtil wwwUtil = new WWWUtil();
        yield return wwwUtil.WaitWWWisDone("SendOBUPositionCoroutine", url, form.data, headers);
		WWW www = wwwUtil.www;
		
		ServiceEvent serviceEvent = new ServiceEvent ();
		if (wwwUtil.Error == null) {
			OCTOEMobile evviviaData = DeserializeXml (www.text.ToString());
			
			serviceEvent.ServiceEventType = ServiceEventType.OBUPosition;
			serviceEvent.dataObj = evviviaData;
			
			SetXEvviviaToken(www);
			
			Debug.Log("X-EVVIVIA-REQUEST-ID: " + responseHeaders["X-EVVIVIA-REQUEST-ID"]);
			
			SendNotificationEvent(serviceEvent, sender);
			
			if (DEBUG) {
				Debug.Log ("OBU Position:\n" + www.text.ToString());
			}
		} else {
			serviceEvent.dataObj = wwwUtil.Error.ToString();
			serviceEvent.ServiceEventType = ServiceEventType.WWWError;
			SendNotificationEvent (serviceEvent, sender);
		}
	}

	public bool SaveOBUPosition(string voucherID, bool rightHandDrive, bool isInside,
	                            string BBx, string BBy, string ACCx, string ACCy, string GPSx, string GPSy, 
	                            string GSMx, string GSMy, string note) {
		EVVIVIAPositionDTO positionDTO = new EVVIVIAPositionDTO ();
		// The id is one more than the current maximum of the position table; booleans are stored
		// as given rather than as "1" or "0".
		positionDTO.IdPosition = DBManager.instance.PositionDAO.max () + 1;
		positionDTO.VoucherID = voucherID;
		positionDTO.RightHandDrive = rightHandDrive;
		positionDTO.IsInside = isInside;
		positionDTO.BBx = BBx;
		positionDTO.BBy = BBy;
		positionDTO.ACCx = ACCx;
		positionDTO.ACCy = ACCy;
		positionDTO.GPSx = GPSx;
		positionDTO.GPSy = GPSy;
		positionDTO.GSMx = GSMx;
		positionDTO.GSMy = GSMy;
		positionDTO.note = note;

		return DBManager.instance.PositionDAO.insert (positionDTO);
	}
	#endregion

	#region DIAGNOSTIC
	/// <summary>
	/// Starts the diagnostics request; the result arrives as OBUStartDiagnostic.
	/// </summary>
	public void StartDiagnostic(string voucherID, IEventListener sender) {
		StartCoroutine(StartDiagnosticCoroutine(voucherID, sender));
	}
	
	private IEnumerator StartDiagnosticCoroutine(string voucherID, IEventListener sender) {
		// Start, stop, poll and activate differ only in the last path segment and the event type.
		string uriText = string.Format ("/Dealer/Install/Diagnostics/{0}/StartDiagnostics", voucherID);
		string url = ServicesUtils.EnumToString(serverURL) + uriText;
		
		WWWForm form;
		Dictionary<string, string> headers = SetWWWForm (out form, uriText, ApplicationAcceptEnum.xml);
		
		// The fake flag is a plain form field here, unlike the card RF calls that put it in JSON.
		if (DEBUG_SERVER_FAKE) {
			form.AddField ("fake", "1");
		}
		// service is the only other field; the voucher is identified by the path alone.
		form.AddField ("service", 3000);
		
		WWWUtil wwwUtil = new WWWUtil ();
        yield return wwwUtil.WaitWWWisDone("StartDiagnosticCoroutine", url, form.data, headers);
		WWW www = wwwUtil.www;
		
		ServiceEvent serviceEvent = new ServiceEvent ();
		if (wwwUtil.Error == null) {
			OCTOEMobile evviviaData = DeserializeXml (www.text.ToString ());
			
			serviceEvent.ServiceEventType = ServiceEventType.OBUStartDiagnostic;
			serviceEvent.dataObj = evviviaData;
			
			SetXEvviviaToken (www);
			
			Debug.Log ("X-EVVIVIA-REQUEST-ID: " + responseHeaders ["X-EVVIVIA-REQUEST-ID"]);
			
			SendNotificationEvent (serviceEvent, sender);
			
			if (DEBUG) {
				Debug.Log ("OBU Start Diagnostic:\n" + www.text.ToString ());
			}
		} else {
			serviceEvent.dataObj = wwwUtil.Error.ToString ();
			serviceEvent.ServiceEventType = ServiceEventType.WWWError;
			SendNotificationEvent (serviceEvent, sender);
		}
	}
	
	public void StopDiagnostic(string voucherID, IEventListener sender) {
		StartCoroutine(StopDiagnosticCoroutine(voucherID, sender));
	}
	
	private IEnumerator StopDiagnosticCoroutine(string voucherID, IEventListener sender) {
		// Stop request with the same form as start; the result is an OBUStopDiagnostic event.
		string uriText = string.Format ("/Dealer/Install/Diagnostics/{0}/StopDiagnostics", voucherID);
		string url = ServicesUtils.EnumToString(serverURL) + uriText;
		
		WWWForm form;
		Dictionary<string, string> headers = SetWWWForm (out form, uriText, ApplicationAcceptEnum.xml);
		
		if (DEBUG_SERVER_FAKE) {
			form.AddField ("fake", "1");
		}
		form.AddField ("service", 3000);
		
		WWWUtil wwwUtil = new WWWUtil ();
        yield return wwwUtil.WaitWWWisDone("StopDiagnosticCoroutine", url, form.data, headers);
		WWW www = wwwUtil.www;
		
		ServiceEvent serviceEvent = new ServiceEvent ();
		if (wwwUtil.Error == null) {
			OCTOEMobile evviviaData = DeserializeXml (www.text.ToString ());
			
			serviceEvent.ServiceEventType = ServiceEventType.OBUStopDiagnostic;
			serviceEvent.dataObj = evviviaData;
			
			SetXEvviviaToken (www);
			
			Debug.Log ("X-EVVIVIA-REQUEST-ID: " + responseHeaders ["X-EVVIVIA-REQUEST-ID"]);
			
			SendNotificationEvent (serviceEvent, sender);
			
			if (DEBUG) {
				Debug.Log ("OBU Stop Diagnostic:\n" + www.text.ToString ());
			}
		} else {
			serviceEvent.dataObj = wwwUtil.Error.ToString ();
			serviceEvent.ServiceEventType = ServiceEventType.WWWError;
			SendNotificationEvent (serviceEvent, sender);
		}
	}
	
	public void PollDiagnostic(string voucherID, IEventListener sender) {
		StartCoroutine(PollDiagnosticCoroutine(voucherID, sender));
	}
	
	private IEnumerator PollDiagnosticCoroutine(string voucherID, IEventListener sender) {
		// Poll request; callers repeat it to read progress, each reply arriving as
		// OBUPollDiagnostic.
		string uriText = string.Format ("/Dealer/Install/Diagnostics/{0}/PollDiagnostics", voucherID);
		string url = ServicesUtils.EnumToString(serverURL) + uriText;
		
		WWWForm form;
		Dictionary<string, string> headers = SetWWWForm (out form, uriText, ApplicationAcceptEnum.xml);
		
		if (DEBUG_SERVER_FAKE) {
			form.AddField ("fake", "1");
		}
		form.AddField ("service", 3000);
		
		WWWUtil wwwUtil = new WWWUtil ();
        yield return wwwUtil.WaitWWWisDone("PollDiagnosticCoroutine", url, form.data, headers);
		WWW www = wwwUtil.www;
		
		ServiceEvent serviceEvent = new ServiceEvent ();
		if (wwwUtil.Error == null) {
			OCTOEMobile evviviaData = DeserializeXml (www.text.ToString ());
			
			serviceEvent.ServiceEventType = ServiceEventType.OBUPollDiagnostic;
			serviceEvent.dataObj = evviviaData;
			
			SetXEvviviaToken (www);
			
			Debug.Log ("X-EVVIVIA-REQUEST-ID: " + responseHeaders ["X-EVVIVIA-REQUEST-ID"]);
			
			SendNotificationEvent (serviceEvent, sender);
			
			if (DEBUG) {
				Debug.Log ("OBU Poll Diagnostic:\n" + www.text.ToString ());
			}
		} else {
			serviceEvent.dataObj = wwwUtil.Error.ToString();
			serviceEvent.ServiceEventType = ServiceEventType.WWWError;
			SendNotificationEvent (serviceEvent, sender);
		}
	}
	
	public void EnableTerminal(string voucherID, IEventListener sender) {
		StartCoroutine(EnableTerminalCoroutine(voucherID, sender));
	}
	
	private IEnumerator EnableTerminalCoroutine(string voucherID, IEventListener sender) {
		// Activation request; its event type is OBUEnableTerminal.
		string uriText = string.Format ("/Dealer/Install/Diagnostics/{0}/ActivateTerminal", voucherID);
		string url = ServicesUtils.EnumToString(serverURL) + uriText;
		
		WWWForm form;
		Dictionary<string, string> headers = SetWWWForm (out form, uriText, ApplicationAcceptEnum.xml);
		
		if (DEBUG_SERVER_FAKE) {
			form.AddField ("fake", "1");
		}
		form.AddField ("service", 3000);
		
		WWWUtil wwwUtil = new WWWUtil ();
        yield return wwwUtil.WaitWWWisDone("EnableTerminalCoroutine", url, form.data, headers);
		WWW www = wwwUtil.www;
		
		ServiceEvent serviceEvent = new ServiceEvent ();
		if (wwwUtil.Error == null) {
			OCTOEMobile evviviaData = DeserializeXml (www.text.ToString ());
			
			serviceEvent.ServiceEventType = ServiceEventType.OBUEnableTerminal;
			serviceEvent.dataObj = evviviaData;
			
			SetXEvviviaToken (www);
			
			Debug.Log ("X-EVVIVIA-REQUEST-ID: " + responseHeaders ["X-EVVIVIA-REQUEST-ID"]);
			
			SendNotificationEvent (serviceEvent, sender);
			
			if (DEBUG) {
				Debug.Log ("OBU Enable Terminal:\n" + www.text.ToString ());
			}
		} else {
			serviceEvent.dataObj = wwwUtil.Error.ToString();
			serviceEvent.ServiceEventType = ServiceEventType.WWWError;
			SendNotificationEvent (serviceEvent, sender);
		}
	}
	#endregion

	#region CHANGE VEHICLE DATA
	public void SendChangeVehicleData(string voucherID, string km, string plate, IEventListener sender) {
		// km and plate are placed in the body without URL escaping.
		string parameters = string.Format("km={0}&plate={1}&service=3000", km, plate);
		// The fake flag ends with a trailing "&".
		if (DEBUG_SERVER_FAKE) {
			parameters += "&fake=1&";
		}

		StartCoroutine(SendChangeVehicleDataCoroutine(voucherID, parameters, sender));
	}
	
	private IEnumerator SendChangeVehicleDataCoroutine(string voucherID, string parameters, IEventListener sender) {
		// The path segment is the voucher id with the prefix "11_".
		string uriText = string.Format ("/Dealer/Install/VehicleDataEdit/11_{0}/SetData", voucherID);
		string url = ServicesUtils.EnumToString(serverURL) + uriText;
		
		WWWForm form;
		Dictionary<string, string> headers = SetWWWForm (out form, uriText, ApplicationAcceptEnum.xml);
		
		// Sent as one raw UTF-8 body part, like the file uploads.
		byte[] byteString = System.Text.Encoding.UTF8.GetBytes (parameters);
		form.AddBinaryData (string.Empty, byteString);
		
		WWWUtil wwwUtil = new WWWUtil ();
        yield return wwwUtil.WaitWWWisDone("SendChangeVehicleDataCoroutine", url, form.data, headers);
		WWW www = wwwUtil.www;
		
		ServiceEvent serviceEvent = new ServiceEvent ();
		if (wwwUtil.Error == null) {
			OCTOEMobile evviviaData = DeserializeXml (www.text.ToString ());
			
			serviceEvent.ServiceEventType = ServiceEventType.ChangeVehicleData;
			serviceEvent.dataObj = evviviaData;
			
			SetXEvviviaToken (www);
			
			Debug.Log ("X-EVVIVIA-REQUEST-ID: " + responseHeaders ["X-EVVIVIA-REQUEST-ID"]);
			
			SendNotificationEvent (serviceEvent, sender);
			
			if (DEBUG) {
				Debug.Log ("Send Change Vehicle Data Coroutine:\n" + www.text.ToString ());
			}
		} else {
			serviceEvent.dataObj = wwwUtil.Error.ToString();
			serviceEvent.ServiceEventType = ServiceEventType.WWWError;
			SendNotificationEvent (serviceEvent, sender);
		}
	}

	/// <summary>
	/// The local save uses its own table with an id one more than the current maximum.
	/// </summary>
	public bool SaveChangeVehicleData(string voucherID, string km, string plate) {
		EVVIVIAVehicleDataChangesDTO changeDTO = new EVVIVIAVehicleDataChangesDTO ();
		changeDTO.IdChange = DBManager.instance.DataChangesDAO.max () + 1;
		changeDTO.VoucherID = voucherID;
		changeDTO.km = km;
		changeDTO.plate = plate;

		return DBManager.instance.DataChangesDAO.insert(changeDTO);
	}
	#endregion

	#region CARD RF METHODS
	/// <summary>
	/// Starts the learning.
	/// </summary>
	/// <param name="voucherID">Voucher I.</param>
	/// <param name="sender">Sender.</param>
	public void StartLearning(string voucherID, IEventListener sender) {
		// The card RF calls send a request object serialized to JSON in a single json field, but
		// still ask for and parse an XML reply.
		BaseHTTPRequestObject startLearnRequest = new BaseHTTPRequestObject();
		startLearnRequest.service = 3000;
		
		if (DEBUG_SERVER_FAKE) {
			startLearnRequest.fake = 1;
		}
		
		// The generic type argument must match the object, so subclass fields such as trasponder
		// are serialized.
		string json = jsonManager.serializeToJSON<BaseHTTPRequestObject>(startLearnRequest);
		StartCoroutine(StartLearningCoroutine(voucherID, json, sender));
	}
	
	/// <summary>
	/// Starts the learning coroutine.
	/// </summary>
	/// <returns>The learning coroutine.</returns>
	/// <param name="voucherID">Voucher I.</param>
	/// <param name="sender">Sender.</param>
	private IEnumerator StartLearningCoroutine(string voucherID, string json, IEventListener sender) {
		// Start-learning endpoint; the result arrives as CardRFStartLearning.
		string uriText = string.Format ("/Dealer/Install/CardRF/{0}/StartLearning", voucherID);
		string url = ServicesUtils.EnumToString (serverURL) + uriText;
		
		WWWForm form;
		Dictionary<string, string> headers = SetWWWForm (out form, uriText, ApplicationAcceptEnum.xml);

		// The whole request object travels in one json form field.
		form.AddField("json", json);
		
		WWWUtil wwwUtil = new WWWUtil ();
        yield return wwwUtil.WaitWWWisDone("StartLearningCoroutine", url, form.data, headers);
		WWW www = wwwUtil.www;
		
		ServiceEvent serviceEvent = new ServiceEvent ();
		if (wwwUtil.Error == null) {
			// Deserialized as XML because SetWWWForm set Accept to application/xml.
			OCTOEMobile evviviaData = DeserializeXml (www.text.ToString ());
			
			serviceEvent.ServiceEventType = ServiceEventType.CardRFStartLearning;
			serviceEvent.dataObj = evviviaData;
			
			SetXEvviviaToken (www);
			
			Debug.Log ("X-EVVIVIA-REQUEST-ID: " + responseHeaders ["X-EVVIVIA-REQUEST-ID"]);
			
			SendNotificationEvent (serviceEvent, sender);
			
			if (DEBUG) {
				Debug.Log ("Start Learning:\n" + www.text.ToString ());
			}
		} else {
			serviceEvent.dataObj = wwwUtil.Error.ToString ();
			serviceEvent.ServiceEventType = ServiceEventType.WWWError;
			SendNotificationEvent (serviceEvent, sender);
		}
	}

	/// <summary>
	/// Stops the learning.
	/// </summary>
	/// <param name="voucherID">Voucher I.</param>
	/// <param name="sender">Sender.</param>
	public void StopLearning(string voucherID, IEventListener sender) {
		// Same base request as start, with only service and the optional fake flag.
		BaseHTTPRequestObject stopLearnRequest = new BaseHTTPRequestObject();
		stopLearnRequest.service = 3000;
		
		if (DEBUG_SERVER_FAKE) {
			stopLearnRequest.fake = 1;
		}
		
		string json = jsonManager.serializeToJSON<BaseHTTPRequestObject>(stopLearnRequest);
		
		StartCoroutine(StopLearningCoroutine(voucherID, json, sender));
	}
	
	/// <summary>
	/// Stops the learning coroutine.
	/// </summary>
	/// <returns>The learning coroutine.</returns>
	/// <param name="voucherID">Voucher I.</param>
	/// <param name="sender">Sender.</param>
	private IEnumerator StopLearningCoroutine(string voucherID, string json, IEventListener sender) {
		// Stop-learning endpoint; the event type is CardRFStopLearning.
		string uriText = string.Format ("/Dealer/Install/CardRF/{0}/StopLearning", voucherID);
		string url = ServicesUtils.EnumToString(serverURL) + uriText;
		
		WWWForm form;
		Dictionary<string, string> headers = SetWWWForm (out form, uriText, ApplicationAcceptEnum.xml);

		form.AddField("json", json);
		
		WWWUtil wwwUtil = new WWWUtil ();
        yield return wwwUtil.WaitWWWisDone("StopLearningCoroutine", url, form.data, headers);
		WWW www = wwwUtil.www;
		
		ServiceEvent serviceEvent = new ServiceEvent ();
		if (wwwUtil.Error == null) {
			OCTOEMobile evviviaData = DeserializeXml (www.text.ToString ());
			
			serviceEvent.ServiceEventType = ServiceEventType.CardRFStopLearning;
			serviceEvent.dataObj = evviviaData;
			
			SetXEvviviaToken (www);
			
			Debug.Log ("X-EVVIVIA-REQUEST-ID: " + responseHeaders ["X-EVVIVIA-REQUEST-ID"]);
			
			SendNotificationEvent (serviceEvent, sender);
			
			if (DEBUG) {
				Debug.Log ("Stop Learning:\n" + www.text.ToString ());
			}
		} else {
			serviceEvent.dataObj = wwwUtil.Error.ToString ();
			serviceEvent.ServiceEventType = ServiceEventType.WWWError;
			SendNotificationEvent (serviceEvent, sender);
		}
	}

	/// <summary>
	/// Polls the learning.
	/// </summary>
	/// <param name="voucherID">Voucher I.</param>
	/// <param name="sender">Sender.</param>
	public void PollLearning(string voucherID, IEventListener sender) {
		// Poll request carrying the same base JSON as start and stop.
		BaseHTTPRequestObject pollLearnRequest = new BaseHTTPRequestObject();
		pollLearnRequest.service = 3000;
		
		if (DEBUG_SERVER_FAKE) {
			pollLearnRequest.fake = 1;
		}
		
		string json = jsonManager.serializeToJSON<BaseHTTPRequestObject>(pollLearnRequest);
		StartCoroutine(PollLearningCoroutine(voucherID, json, sender));
	}
	
	/// <summary>
	/// Polls the learning coroutine.
	/// </summary>
	/// <returns>The learning coroutine.</returns>
	/// <param name="voucherID">Voucher I.</param>
	/// <param name="sender">Sender.</param>
	private IEnumerator PollLearningCoroutine(string voucherID, string json, IEventListener sender) {
		// Poll-learning endpoint; each reply goes to CardRFPollLearning listeners.
		string uriText = string.Format ("/Dealer/Install/CardRF/{0}/PollLearning", voucherID);
		string url = ServicesUtils.EnumToString(serverURL) + uriText;
		
		WWWForm form;
		Dictionary<string, string> headers = SetWWWForm (out form, uriText, ApplicationAcceptEnum.xml);

		form.AddField("json", json);
		
		WWWUtil wwwUtil = new WWWUtil ();
        yield return wwwUtil.WaitWWWisDone("PollLearningCoroutine", url, form.data, headers);
		WWW www = wwwUtil.www;
		
		ServiceEvent serviceEvent = new ServiceEvent ();
		if (wwwUtil.Error == null) {
			OCTOEMobile evviviaData = DeserializeXml (www.text.ToString ());
			
			serviceEvent.ServiceEventType = ServiceEventType.CardRFPollLearning;
			serviceEvent.dataObj = evviviaData;
			
			SetXEvviviaToken (www);
			
			Debug.Log ("X-EVVIVIA-REQUEST-ID: " + responseHeaders ["X-EVVIVIA-REQUEST-ID"]);
			
			SendNotificationEvent (serviceEvent, sender);
			
			if (DEBUG) {
				Debug.Log ("Poll Learning:\n" + www.text.ToString ());
			}
		} else {
			serviceEvent.dataObj = wwwUtil.Error.ToString ();
			serviceEvent.ServiceEventType = ServiceEventType.WWWError;
			SendNotificationEvent (serviceEvent, sender);
		}
	}
	
	/// <summary>
	/// Removes the trasponder.
	/// </summary>
	/// <param name="voucherID">Voucher I.</param>
	/// <param name="cardRF">Card RF.</param>
	/// <param name="sender">Sender.</param>
	public void RemoveTrasponder(string voucherID, string cardRF, IEventListener sender) {
		// The only card RF call with an extra field, the transponder id to remove.
		RemoveCardRFHTTPRequestObject removeCardRFRequest = new RemoveCardRFHTTPRequestObject();
		removeCardRFRequest.service = 3000;
		// cardRF is copied into the JSON without any checks.
		removeCardRFRequest.trasponder = cardRF;
		
		if (DEBUG_SERVER_FAKE) {
			removeCardRFRequest.fake = 1;
		}
		
		string json = jsonManager.serializeToJSON<RemoveCardRFHTTPRequestObject>(removeCardRFRequest);
		StartCoroutine(RemoveTrasponderCoroutine(voucherID, json, sender));
	}
	
	/// <summary>
	/// Removes the trasponder coroutine.
	/// </summary>
	/// <returns>The trasponder coroutine.</returns>
	/// <param name="voucherID">Voucher I.</param>
	/// <param name="sender">Sender.</param>
	private IEnumerator RemoveTrasponderCoroutine(string voucherID, string json, IEventListener sender) {
		// Remove-one endpoint; the event type is CardRFRemoveTrasponder.
		string uriText = string.Format ("/Dealer/Install/CardRF/{0}/RemoveTrasponder", voucherID);
		string url = ServicesUtils.EnumToString(serverURL) + uriText;
		
		WWWForm form;
		Dictionary<string, string> headers = SetWWWForm (out form, uriText, ApplicationAcceptEnum.xml);

		form.AddField("json", json);
		
		WWWUtil wwwUtil = new WWWUtil ();
        yield return wwwUtil.WaitWWWisDone("RemoveTrasponderCoroutine", url, form.data, headers);
		WWW www = wwwUtil.www;
		
		ServiceEvent serviceEvent = new ServiceEvent ();
		if (wwwUtil.Error == null) {
			OCTOEMobile evviviaData = DeserializeXml (www.text.ToString ());
			
			serviceEvent.ServiceEventType = ServiceEventType.CardRFRemoveTrasponder;
			serviceEvent.dataObj = evviviaData;
			
			SetXEvviviaToken (www);
			
			Debug.Log ("X-EVVIVIA-REQUEST-ID: " + responseHeaders ["X-EVVIVIA-REQUEST-ID"]);
						
			SendNotificationEvent (serviceEvent, sender);
			
			if (DEBUG) {
				Debug.Log ("Remove Trasponder:\n" + www.text.ToString ());
			}
		} else {
			serviceEvent.dataObj = wwwUtil.Error.ToString ();
			serviceEvent.ServiceEventType = ServiceEventType.WWWError;
			SendNotificationEvent (serviceEvent, sender);
		}
	}
	
	/// <summary>
	/// Removes all trasponder.
	/// </summary>
	/// <param name="voucherID">Voucher I.</param>
	/// <param name="sender">Sender.</param>
	public void RemoveAllTrasponder(string voucherID, IEventListener sender) {
		// Removes every transponder of the voucher, so the JSON has no transponder field.
		BaseHTTPRequestObject removeAllTrasponderRequest = new BaseHTTPRequestObject();
		removeAllTrasponderRequest.service = 3000;
		
		if (DEBUG_SERVER_FAKE) {
			removeAllTrasponderRequest.fake = 1;
		}
		
		string json = jsonManager.serializeToJSON<BaseHTTPRequestObject>(removeAllTrasponderRequest);
		StartCoroutine(RemoveAllTrasponderCoroutine(voucherID, json, sender));
	}
	
	/// <summary>
	/// Removes all trasponder coroutine.
	/// </summary>
	/// <returns>The all trasponder coroutine.</returns>
	/// <param name="voucherID">Voucher I.</param>
	/// <param name="sender">Sender.</param>
	private IEnumerator RemoveAllTrasponderCoroutine(string voucherID, string json, IEventListener sender) {
		// Remove-all endpoint; the event type is CardRFRemoveAllTrasponder.
		string uriText = string.Format ("/Dealer/Install/CardRF/{0}/RemoveAllTrasponder", voucherID);
		string url = ServicesUtils.EnumToString(serverURL) + uriText;
		
		WWWForm form;
		Dictionary<string, string> headers = SetWWWForm (out form, uriText, ApplicationAcceptEnum.xml);

		form.AddField("json", json);
		
		WWWUtil wwwUtil = new WWWUtil ();
        yield return wwwUtil.WaitWWWisDone("RemoveAllTrasponderCoroutine", url, form.data, headers);
		WWW www = wwwUtil.www;
		
		ServiceEvent serviceEvent = new ServiceEvent ();
		if (wwwUtil.Error == null) {
			OCTOEMobile evviviaData = DeserializeXml (www.text.ToString ());
			
			serviceEvent.ServiceEventType = ServiceEventType.CardRFRemoveAllTrasponder;
			serviceEvent.dataObj = evviviaData;
			
			SetXEvviviaToken (www);
			
			Debug.Log ("X-EVVIVIA-REQUEST-ID: " + responseHeaders ["X-EVVIVIA-REQUEST-ID"]);
			
			SendNotificationEvent (serviceEvent, sender);
			
			if (DEBUG) {
				Debug.Log ("Remove All Trasponder:\n" + www.text.ToString ());
			}
		} else {
			serviceEvent.dataObj = wwwUtil.Error.ToString ();
			serviceEvent.ServiceEventType = ServiceEventType.WWWError;
			SendNotificationEvent (serviceEvent, sender);
		}
	}
	
	/// <summary>
	/// Gets the card RF status.
	/// </summary>
	/// <param name="voucherID">Voucher I.</param>
	/// <param name="sender">Sender.</param>
	public void GetCardRFStatus(string voucherID, IEventListener sender) {
		// Status query with the base JSON only.
		BaseHTTPRequestObject getStatusRequest = new BaseHTTPRequestObject();
		getStatusRequest.service = 3000;
		
		if (DEBUG_SERVER_FAKE) {
			getStatusRequest.fake = 1;
		}
		
		string json = jsonManager.serializeToJSON<BaseHTTPRequestObject>(getStatusRequest);
		StartCoroutine(GetCardRFStatusCoroutine(voucherID, json, sender));
	}
	
	/// <summary>
	/// Gets the card RF status coroutine.
	/// </summary>
	/// <returns>The card RF status coroutine.</returns>
	/// <param name="voucherID">Voucher I.</param>
	/// <param name="sender">Sender.</param>
	private IEnumerator GetCardRFStatusCoroutine(string voucherID, string json, IEventListener sender) {
		// Status endpoint; the reply goes to CardRFStatus listeners.
		string uriText = string.Format ("/Dealer/Install/CardRF/{0}/GetStatus", voucherID);
		string url = ServicesUtils.EnumToString(serverURL) + uriText;
		
		WWWForm form;
		Dictionary<string, string> headers = SetWWWForm (out form, uriText, ApplicationAcceptEnum.xml);

		form.AddField("json", json);
		
		WWWUtil wwwUtil = new WWWUtil ();
        yield return wwwUtil.WaitWWWisDone("GetCardRFStatusCoroutine", url, form.data, headers);
		WWW www = wwwUtil.www;
		
		ServiceEvent serviceEvent = new ServiceEvent ();
		if (wwwUtil.Error == null) {
			OCTOEMobile evviviaData = DeserializeXml (www.text.ToString ());
			
			serviceEvent.ServiceEventType = ServiceEventType.CardRFStatus;
			serviceEvent.dataObj = evviviaData;
			
			SetXEvviviaToken (www);
			
			Debug.Log ("X-EVVIVIA-REQUEST-ID: " + responseHeaders ["X-EVVIVIA-REQUEST-ID"]);
			
			SendNotificationEvent (serviceEvent, sender);
			
			if (DEBUG) {
				Debug.Log ("CardRF status:\n" + www.text.ToString ());
			}
		} else {
			serviceEvent.dataObj = wwwUtil.Error.ToString ();
			serviceEvent.ServiceEventType = ServiceEventType.WWWError;
			SendNotificationEvent (serviceEvent, sender);
		}
	}
	#endregion // CARD RF METHODS

	#region FINAL DISASSEMBLY

	public void ForceDisassembly(string voucherID, int forceReason, string userCf, string plate,
	                             IEventListener sender) {
		// Carries the reason code, userCf and plate in the JSON body.
		ForceDisassemblyHTTPRequestObject forceDisassemblyRequest = new ForceDisassemblyHTTPRequestObject();
		forceDisassemblyRequest.service = 3000;
		forceDisassemblyRequest.forceReason = forceReason;
		forceDisassemblyRequest.userCf = userCf;
		forceDisassemblyRequest.plate = plate;
		
		if (DEBUG_SERVER_FAKE) {
			forceDisassemblyRequest.fake = 1;
		}
		
		string json = jsonManager.serializeToJSON<ForceDisassemblyHTTPRequestObject>(forceDisassemblyRequest);
		StartCoroutine(ForceDisassemblyCoroutine(voucherID, json, sender));
	}
	
	private IEnumerator ForceDisassemblyCoroutine(string voucherID, string json, IEventListener sender) {
		// Force-disassembly endpoint; the result arrives as ForceDisassembly.
		string uriText = string.Format("/Dealer/Install/FinalDisassembly/{0}/ForceDisassembly", voucherID);
		string url = ServicesUtils.EnumToString(serverURL) + uriText;
		
		WWWForm form;
		Dictionary<string, string> headers = SetWWWForm (out form, uriText, ApplicationAcceptEnum.xml);
		
		form.AddField("json", json);

		WWWUtil wwwUtil = new WWWUtil ();
		        yield return wwwUtil.WaitWWWisDone("ForceDisassemblyCoroutine", url, form.data, headers);
		WWW www = wwwUtil.www;
		
		ServiceEvent serviceEvent = new ServiceEvent ();
		if (wwwUtil.Error == null) {
			OCTOEMobile evviviaData = DeserializeXml (www.text.ToString ());
			
			serviceEvent.ServiceEventType = ServiceEventType.ForceDisassembly;
			serviceEvent.dataObj = evviviaData;
			
			SetXEvviviaToken (www);
			
			Debug.Log ("X-EVVIVIA-REQUEST-ID: " + responseHeaders ["X-EVVIVIA-REQUEST-ID"]);
			
			SendNotificationEvent (serviceEvent, sender);
			
			if (DEBUG) {
				Debug.Log ("Force Disassembly:\n" + www.text.ToString ());
			}
		} else {
			serviceEvent.dataObj = wwwUtil.Error.ToString ();
			serviceEvent.ServiceEventType = ServiceEventType.WWWError;
			SendNotificationEvent (serviceEvent, sender);
		}
	}

	/// <summary>
	/// Maintenance request sends only the base JSON for the voucher.
	/// </summary>
	public void SetMaintenanceRequest(string voucherID, IEventListener sender) {
		BaseHTTPRequestObject setMaintenanceRequest = new BaseHTTPRequestObject();
		setMaintenanceRequest.service = 3000;
		
		if (DEBUG_SERVER_FAKE) {
			setMaintenanceRequest.fake = 1;
		}
		
		string json = jsonManager.serializeToJSON<BaseHTTPRequestObject>(setMaintenanceRequest);
		StartCoroutine(SetMaintenanceRequestCoroutine(voucherID, json, sender));
	}
	
	private IEnumerator SetMaintenanceRequestCoroutine(string voucherID, string json, IEventListener sender) {
		// SetMaintenance endpoint; its event type is DisassemblyMaintenance.
		string uriText = string.Format("/Dealer/Install/FinalDisassembly/{0}/SetMaintenance", voucherID);
		string url = ServicesUtils.EnumToString(serverURL) + uriText;
		
		WWWForm form;
		Dictionary<string, string> headers = SetWWWForm (out form, uriText, ApplicationAcceptEnum.xml);
		
		form.AddField("json", json);

		WWWUtil wwwUtil = new WWWUtil ();
		        yield return wwwUtil.WaitWWWisDone("SetMaintenanceRequestCoroutine", url, form.data, headers);
		WWW www = wwwUtil.www;
		
		ServiceEvent serviceEvent = new ServiceEvent ();
		if (wwwUtil.Error == null) {
			OCTOEMobile evviviaData = DeserializeXml (www.text.ToString ());
			
			serviceEvent.ServiceEventType = ServiceEventType.DisassemblyMaintenance;
			serviceEvent.dataObj = evviviaData;
			
			SetXEvviviaToken (www);
			
			Debug.Log ("X-EVVIVIA-REQUEST-ID: " + responseHeaders ["X-EVVIVIA-REQUEST-ID"]);
			
			SendNotificationEvent (serviceEvent, sender);
			
			if (DEBUG) {
				Debug.Log ("Set Maintenance Request:\n" + www.text.ToString ());
			}
		} else {
			serviceEvent.dataObj = wwwUtil.Error.ToString ();
			serviceEvent.ServiceEventType = ServiceEventType.WWWError;
			SendNotificationEvent (serviceEvent, sender);
		}
	}

	public void SendDisassemblySignature(string voucherID, string dealerSignBASE64, string clientSignBASE64, int signatureReason,
	                                     IEventListener sender) {
		// Both signatures are sent inside the JSON with their type fixed to "JPEG".
		DisassemblySignatureHTTPRequestObject disassemblySignatureRequest = new DisassemblySignatureHTTPRequestObject();
		disassemblySignatureRequest.service = 3000;
		disassemblySignatureRequest.dealerSign = dealerSignBASE64;
		disassemblySignatureRequest.dealerSignType = "JPEG";
		disassemblySignatureRequest.clientSign = clientSignBASE64;
		disassemblySignatureRequest.clientSignType = "JPEG";
		disassemblySignatureRequest.noClientSignReason = signatureReason;
		// Locale comes from GetPrefLanguage here, while SendSignatures reads PrefLang.
		disassemblySignatureRequest.locale = LanguageLoader.instance.GetPrefLanguage();
		
		if (DEBUG_SERVER_FAKE) {
			disassemblySignatureRequest.fake = 1;
		}
		
		string json = jsonManager.serializeToJSON<DisassemblySignatureHTTPRequestObject>(disassemblySignatureRequest);
		StartCoroutine(SendDisassemblySignatureCoroutine(voucherID, json, sender));
	}
	
	private IEnumerator SendDisassemblySignatureCoroutine(string voucherID, string json, IEventListener sender) {
		// DisassemblyReport endpoint; its event type has the same name.
		string uriText = string.Format("/Dealer/Install/FinalDisassembly/{0}/DisassemblyReport", voucherID);
		string url = ServicesUtils.EnumToString(serverURL) + uriText;
		
		WWWForm form;
		Dictionary<string, string> headers = SetWWWForm (out form, uriText, ApplicationAcceptEnum.xml);
		
		form.AddField("json", json);
		
		WWWUtil wwwUtil = new WWWUtil ();
		        yield return wwwUtil.WaitWWWisDone("SendDisassemblySignatureCoroutine", url, form.data, headers);
		WWW www = wwwUtil.www;
		
		ServiceEvent serviceEvent = new ServiceEvent ();
		if (wwwUtil.Error == null) {
			OCTOEMobile evviviaData = DeserializeXml (www.text.ToString ());
			
			serviceEvent.ServiceEventType = ServiceEventType.DisassemblyReport;
			serviceEvent.dataObj = evviviaData;
			
			SetXEvviviaToken (www);
			
			Debug.Log ("X-EVVIVIA-REQUEST-ID: " + responseHeaders ["X-EVVIVIA-REQUEST-ID"]);
			
			SendNotificationEvent (serviceEvent, sender);
			
			if (DEBUG) {
				Debug.Log ("Send Disassembly Report:\n" + www.text.ToString ());
			}
		} else {
			serviceEvent.dataObj = wwwUtil.Error.ToString ();
			serviceEvent.ServiceEventType = ServiceEventType.WWWError;
			SendNotificationEvent (serviceEvent, sender);
		}
	}

	#endregion // FINAL DISASSEMBLY

	#region VDS
	/// <summary>
	/// Sends the VDS URL request.
	/// </summary>
	/// <param name="installerUsername">Username installer.</param>
	/// <param name="sender">Sender.</param>
	public void SendVdsUrlRequest(string installerUsername, IEventListener sender) {
		// Base JSON only; the installer is identified by the path.
		BaseHTTPRequestObject vdsUrlRequest = new BaseHTTPRequestObject();
		vdsUrlRequest.service = 3000;
		
		if (DEBUG_SERVER_FAKE) {
			vdsUrlRequest.fake = 1;
		}
		
		string json = jsonManager.serializeToJSON<BaseHTTPRequestObject>(vdsUrlRequest);
		StartCoroutine(SendVdsUrlRequestCoroutine(installerUsername, json, sender));
	}
	
	/// <summary>
	/// Sends the VDS URL request coroutine.
	/// </summary>
	/// <returns>The VDS URL request coroutine.</returns>
	/// <param name="installerUsername">Username installer.</param>
	/// <param name="sender">Sender.</param>
	private IEnumerator SendVdsUrlRequestCoroutine(string installerUsername, string json, IEventListener sender) {
		// This path takes the installer username instead of a voucher id.
		string uriText = string.Format ("/Dealer/Install/Service/{0}/GetVDSUrl", installerUsername);
		string url = ServicesUtils.EnumToString(serverURL) + uriText;
		
		WWWForm form;
		Dictionary<string, string> headers = SetWWWForm (out form, uriText, ApplicationAcceptEnum.xml);
		
		form.AddField("json", json);
		
		WWWUtil wwwUtil = new WWWUtil ();
        yield return wwwUtil.WaitWWWisDone("SendVdsUrlRequestCoroutine", url, form.data, headers);
		WWW www = wwwUtil.www;
		
		ServiceEvent serviceEvent = new ServiceEvent ();
		if (wwwUtil.Error == null) {
			OCTOEMobile evviviaData = DeserializeXml (www.text.ToString ());
			
			serviceEvent.ServiceEventType = ServiceEventType.VDSURLRequest;
			serviceEvent.dataObj = evviviaData;
			
			SetXEvviviaToken (www);
			
			Debug.Log ("X-EVVIVIA-REQUEST-ID: " + responseHeaders ["X-EVVIVIA-REQUEST-ID"]);
			
			SendNotificationEvent (serviceEvent, sender);
			
			if (DEBUG) {
				Debug.Log ("Send VDS URL Request:\n" + www.text.ToString ());
			}
		} else {
			serviceEvent.dataObj = wwwUtil.Error.ToString ();
			serviceEvent.ServiceEventType = ServiceEventType.WWWError;
			SendNotificationEvent (serviceEvent, sender);
		}
	}
	#endregion // VDS

	#region SURVERY
	/// <summary>
	/// Sends the survery.
	/// </summary>
	/// <param name="voucherID">Voucher I.</param>
	/// <param name="questionsIDs">Questions I ds.</param>
	/// <param name="answerList">Answer list.</param>
	/// <param name="sender">Sender.</param>
	public void SendSurvery(string voucherID, string questionsIDs, string answerList, IEventListener sender) {
		// Result arrives as a Survery event or, for the sender only, a WWWError.
		StartCoroutine(SendSurveryCoroutine(voucherID, questionsIDs, answerList, sender));
	}
	
	/// <summary>
	/// Sends the survery coroutine.
	/// </summary>
	/// <returns>The survery coroutine.</returns>
	/// <param name="voucherID">Voucher I.</param>
	/// <param name="questionIDs">Question I ds.</param>
	/// <param name="answerList">Answer list.</param>
	/// <param name="sender">Sender.</param>
	private IEnumerator SendSurveryCoroutine(string voucherID, string questionIDs, string answerList, IEventListener sender) {
		// Survey endpoint keyed by voucher id.
		string uriText = string.Format ("/Dealer/Install/Service/{0}/Survery", voucherID);
		string url = ServicesUtils.EnumToString(serverURL) + uriText;
		
		WWWForm form;
		Dictionary<string, string> headers = SetWWWForm (out form, uriText, ApplicationAcceptEnum.xml);
		
		if (DEBUG_SERVER_FAKE) {
			form.AddField ("fake", "1");
		}
		// Question ids and answers are sent as two form fields exactly as the caller formatted
		// them.
		form.AddField ("questionIds", questionIDs);
		form.AddField ("answerList", answerList);
		form.AddField ("service", 3000);
		
		WWWUtil wwwUtil = new WWWUtil ();
        yield return wwwUtil.WaitWWWisDone("SendSurveryCoroutine", url, form.data, headers);
		WWW www = wwwUtil.www;
		
		ServiceEvent serviceEvent = new ServiceEvent ();
		if (wwwUtil.Error == null) {
			OCTOEMobile evviviaData = DeserializeXml (www.text.ToString ());
			
			serviceEvent.ServiceEventType = ServiceEventType.Survery;
			serviceEvent.dataObj = evviviaData;
			
			SetXEvviviaToken (www);
			
			Debug.Log ("X-EVVIVIA-REQUEST-ID: " + responseHeaders ["X-EVVIVIA-REQUEST-ID"]);
			
			SendNotificationEvent (serviceEvent, sender);
			
			if (DEBUG) {
				Debug.Log ("Survery:\n" + www.text.ToString ());
			}
		} else {
			serviceEvent.dataObj = wwwUtil.Error.ToString ();
			serviceEvent.ServiceEventType = ServiceEventType.WWWError;
			SendNotificationEvent (serviceEvent, sender);
		}
	}

	public bool SaveSurvery(string voucherID, string questionsIDs, string answerList) {
		EVVIVIASurveryDTO surveryDTO = new EVVIVIASurveryDTO ();
		// The id is one more than the current maximum of the survey table.
		surveryDTO.IdSurvery = DBManager.instance.SurveryDAO.max() + 1;
		surveryDTO.VoucherID = voucherID;
		surveryDTO.QuestionsIDs = questionsIDs;
		surveryDTO.AnswerList = answerList;

		return DBManager.instance.SurveryDAO.insert (surveryDTO);
	}
	#endregion // SURVERY

	#region INSTALLATION ABORT
	/// <summary>
	/// Sends the installation abort.
	/// </summary>
	/// <param name="voucherID">Voucher I.</param>
	/// <param name="installationBitmask">Installation bitmask.</param>
	/// <param name="sender">Sender.</param>
	public void SendInstallationAbort(string voucherID, string installationBitmask, IEventListener sender) {
		// Sends the abort with the installation bitmask the caller provides.
		StartCoroutine(SendInstallationAbortCoroutine(voucherID, installationBitmask, sender));
	}
	
	/// <summary>
	/// Sends the installation abort coroutine.
	/// </summary>
	/// <returns>The installation abort coroutine.</returns>
	/// <param name="voucherID">Voucher I.</param>
	/// <param name="installationBitmask">Installation bitmask.</param>
	/// <param name="sender">Sender.</param>
	private IEnumerator SendInstallationAbortCoroutine(string voucherID, string installationBitmask, IEventListener sender) {
		// Abort endpoint under the File group; the voucher id has no "_JPEG" suffix here.
		string uriText = string.Format ("/Dealer/Install/File/{0}/InstallationAbort", voucherID);
		string url = ServicesUtils.EnumToString(serverURL) + uriText;
		
		WWWForm form;
		Dictionary<string, string> headers = SetWWWForm (out form, uriText, ApplicationAcceptEnum.xml);
		
		// The bitmask string is sent as given.
		form.AddField ("bitmask", installationBitmask);
		form.AddField ("service", 3000);
		
		WWWUtil wwwUtil = new WWWUtil ();
        yield return wwwUtil.WaitWWWisDone("SendInstallationAbortCoroutine", url, form.data, headers);
		WWW www = wwwUtil.www;
		
		ServiceEvent serviceEvent = new ServiceEvent ();
		if (wwwUtil.Error == null) {
			OCTOEMobile evviviaData = DeserializeXml (www.text.ToString ());
			
			serviceEvent.ServiceEventType = ServiceEventType.InstallationAbort;
			serviceEvent.dataObj = evviviaData;

			SetXEvviviaToken (www);
			
			Debug.Log ("X-EVVIVIA-REQUEST-ID: " + responseHeaders ["X-EVVIVIA-REQUEST-ID"]);
			
			SendNotificationEvent (serviceEvent, sender);
			
			if (DEBUG) {
				Debug.Log ("Installation Abort:\n" + www.text.ToString ());
			}
		} else {
			serviceEvent.dataObj = wwwUtil.Error.ToString ();
			serviceEvent.ServiceEventType = ServiceEventType.WWWError;
			SendNotificationEvent (serviceEvent, sender);
		}
	}
	#endregion // INSTALLATION ABORT

	#region CIF

	/// <summary>
	/// Does the failure causes request.
	/// </summary>
	/// <param name="voucherID">Voucher I.</param>
	/// <param name="sender">Sender.</param>
	public void DoFailureCausesRequest(string voucherID, IEventListener sender) {
		// Fetches the failure-cause list; the result is a CIFCauses event.
		StartCoroutine(DoFailureCausesRequestCoroutine(voucherID, sender));
	}
	
	/// <summary>
	/// Does the CIF failure causes request coroutine.
	/// </summary>
	/// <returns>The CIF failure causes request coroutine.</returns>
	/// <param name="voucherID">Voucher I.</param>
	/// <param name="sender">Sender.</param>
	private IEnumerator DoFailureCausesRequestCoroutine(string voucherID, IEventListener sender) {
		// Only this bare path is signed; the query string is added to the URL but not to the
		// signature.
		string uriToSign = "/REST/Api/resources/vehicleInstallations";
		// Example: voucher "V1" makes the URL end in
		// "vehicleInstallations?failureCausesList=1&failureCausesListLabel=1&formatter=1&voucherId=V1".
		string uriText = string.Format ("{0}?failureCausesList=1&failureCausesListLabel=1&formatter=1&voucherId={1}", uriToSign, voucherID);
		string url = ServicesUtils.EnumToString(serverURL) + uriText;
		
		WWWForm form;
		// The GET variant signs with "GET" as the method in the signed string.
		Dictionary<string, string> headers = SetWWWGET (out form, uriToSign, ApplicationAcceptEnum.xml);
		form.AddField ("service", 3000);
		
		WWWUtil wwwUtil = new WWWUtil ();
		        // This overload gets the URL and headers only, no form data.
		        yield return wwwUtil.WaitWWWisDone("DoCIFFailureCausesRequestCoroutine", url, headers);
		WWW www = wwwUtil.www;
		
		ServiceEvent serviceEvent = new ServiceEvent ();
		if (wwwUtil.Error == null) {
			OCTOEMobile octodata = DeserializeXml (www.text.ToString ());
			
			serviceEvent.ServiceEventType = ServiceEventType.CIFCauses;
			serviceEvent.dataObj = octodata;
			
			SetXEvviviaToken (www);
			
			Debug.Log ("X-EVVIVIA-REQUEST-ID: " + responseHeaders ["X-EVVIVIA-REQUEST-ID"]);
			
			SendNotificationEvent (serviceEvent, sender);
			
			if (DEBUG) {
				Debug.Log ("CIF Causes request:\n" + www.text.ToString ());
			}
		} else {
			serviceEvent.dataObj = wwwUtil.Error.ToString ();
			serviceEvent.ServiceEventType = ServiceEventType.WWWError;
			SendNotificationEvent (serviceEvent, sender);
		}
	}
	
	/// <summary>
	/// Sends the CIF failure.
	/// </summary>
	/// <param name="voucherID">Voucher I.</param>
	/// <param name="type">Type.</param>
	/// <param name="imageType">Image type.</param>
	/// <param name="imageBASE64">Image BAS e64.</param>
	/// <param name="coordinate">Coordinate.</param>
	/// <param name="time">Time.</param>
	/// <param name="docCode">Document code.</param>
	/// <param name="dealerSign">Dealer sign.</param>
	/// <param name="clientSign">Client sign.</param>
	/// <param name="note">Note.</param>
	/// <param name="sender">Sender.</param>
	public void SendCIFFailure(string voucherID, string type, string imageType, string imageBASE64, string coordinate, 
	                           string time, string docCode, string dealerSign, string clientSign, string note, IEventListener sender) {
		// Adds the "_JPEG" suffix used by the upload paths before starting the coroutine.
		string voucherID_JPEG = voucherID + "_JPEG";
		
		StartCoroutine(SendCIFFailureCoroutine(voucherID_JPEG, type, imageType, imageBASE64, coordinate, time, docCode, 
		                                       dealerSign, clientSign, note, sender));
	}

	/// <summary>
	/// Sends the CIF failure coroutine.
	/// </summary>
	/// <returns>The CIF failure coroutine.</returns>
	/// <param name="voucherID">Voucher I.</param>
	/// <param name="type">Type.</param>
	/// <param name="imageType">Image type.</param>
	/// <param name="imageBASE64">Image BAS e64.</param>
	/// <param name="coordinate">Coordinate.</param>
	/// <param name="time">Time.</param>
	/// <param name="docCode">Document code.</param>
	/// <param name="dealerSign">Dealer sign.</param>
	/// <param name="clientSign">Client sign.</param>
	/// <param name="note">Note.</param>
	/// <param name="sender">Sender.</param>
	private IEnumerator SendCIFFailureCoroutine(string voucherID, string type, string imageType, string imageBASE64, string coordinate, 
	                                            string time, string docCode, string dealerSign, string clientSign, string note, IEventListener sender) {
		// Failure report endpoint; the event type is CIFFailure.
		string uriText = string.Format ("/Dealer/Install/Abort/{0}/Abort", voucherID);
		string url = ServicesUtils.EnumToString(serverURL) + uriText;
		
		WWWForm form;
		Dictionary<string, string> headers = SetWWWForm (out form, uriText, ApplicationAcceptEnum.xml);
		
		// All failure fields go as separate form fields, including the base64 image and
		// signatures.
		form.AddField ("type", type);
		form.AddField ("imageType", imageType);
		form.AddField ("image", imageBASE64);
		form.AddField ("coordinate", coordinate);
		form.AddField ("time", time);
		form.AddField ("docCode", docCode);
		form.AddField ("dealerSign", dealerSign);
		form.AddField ("clientSign", clientSign);
		form.AddField ("note", note);
		form.AddField ("service", 3000);
		
		WWWUtil wwwUtil = new WWWUtil ();
        yield return wwwUtil.WaitWWWisDone("SendCIFFailureCoroutine", url, form.data, headers);
		WWW www = wwwUtil.www;
		
		ServiceEvent serviceEvent = new ServiceEvent ();
		if (wwwUtil.Error == null) {
			OCTOEMobile evviviaData = DeserializeXml (www.text.ToString ());
			
			serviceEvent.ServiceEventType = ServiceEventType.CIFFailure;
			serviceEvent.dataObj = evviviaData;
			
			SetXEvviviaToken (www);
			
			Debug.Log ("X-EVVIVIA-REQUEST-ID: " + responseHeaders ["X-EVVIVIA-REQUEST-ID"]);
			
			SendNotificationEvent (serviceEvent, sender);
			
			if (DEBUG) {
				Debug.Log ("CIF Failure:\n" + www.text.ToString ());
			}
		} else {
			serviceEvent.dataObj = wwwUtil.Error.ToString ();
			serviceEvent.ServiceEventType = ServiceEventType.WWWError;
			SendNotificationEvent (serviceEvent, sender);
		}
	}

	public bool SaveCifFailure(string voucherID, string type, string imageType, string imageBASE64, string coordinate, 
	                           string time, string docCode, string dealerSign, string clientSign, string note) {
		// Stores the failure locally with an id one more than the current maximum of its table.
		EVVIVIACifDTO cifDTO = new EVVIVIACifDTO ();
		cifDTO.IdCif = DBManager.instance.CifDAO.max() + 1;
		cifDTO.VoucherID = voucherID;
		cifDTO.Type = type;
		cifDTO.ImageType = imageType;
		cifDTO.ImageBase64 = imageBASE64;
		cifDTO.Coordinate = coordinate;
		cifDTO.Time = time;
		cifDTO.DocCod = docCode;
		cifDTO.DealerSign = dealerSign;
		cifDTO.ClientSign = clientSign;
		cifDTO.Note = note;
		
		// VoucherCompleted runs only after a successful insert, and then marks the current voucher
		// completed in the database.
		return (DBManager.instance.CifDAO.insert(cifDTO) && VoucherCompleted());
	}
	#endregion // CIF

	#region PRIVATE UTIL METHODS
	/// <summary>
	/// Deserializes the XML.
	/// </summary>
	/// <returns>The deserialized response.</returns>
	/// <param name="xml">Xml.</param>
	private OCTOEMobile DeserializeXml(string xml) {
		// Every reply in this class goes through this parser, which also updates the current
		// voucher's bitmask list when the reply has one.
		XmlSerializer ser = new XmlSerializer (typeof(OCTOEMobile));
		StringReader reader = new StringReader (xml);
		XmlReaderSettings settings = new XmlReaderSettings ();
		// Without a resolver the reader does not fetch external resources referenced by the XML.
		settings.XmlResolver = null;
		XmlReader xmlReader = XmlReader.Create (reader, settings);
		OCTOEMobile eMobile = (OCTOEMobile)ser.Deserialize (xmlReader);
		// Runs on every parsed reply, including login and search, before the caller sees the
		// object.
		CheckNewBitmaskList (eMobile);
		return eMobile;
	}

	private void CheckNewBitmaskList(OCTOEMobile eMobile) {
		// All links in the chain must be non-null, the list text non-empty and a current voucher
		// set; otherwise nothing changes.
		if (eMobile.EVVIVIABody != null && eMobile.EVVIVIABody.EVVIVIAResult != null && 
		    eMobile.EVVIVIABody.EVVIVIAResult.BitmaskList != null && 
		    eMobile.EVVIVIABody.EVVIVIAResult.BitmaskList.StringValue != null && 
		    !eMobile.EVVIVIABody.EVVIVIAResult.BitmaskList.StringValue.Equals(string.Empty) &&
		    this.evviviaMobileVoucher != null) {
			// Builds the list from the installation bitmask in the same result, so that element
			// must be present when a list is.
			eMobile.EVVIVIABody.EVVIVIAResult.BitmaskList.GenerateBitmaskList(eMobile.EVVIVIABody.EVVIVIAResult.EVVIVIAInstallationBitmask.Value);
			// Resets the main panel's selection to the first bitmask, since the list it pointed
			// into has been replaced.
			UIUtil.GetMainPanelSwitch().BitmaskIndex = 0;
			// The current voucher now shares the list object from the reply.
			this.evviviaMobileVoucher.BitmaskList = eMobile.EVVIVIABody.EVVIVIAResult.BitmaskList;
		}
	}

	/// <summary>
	/// Sets the WWW form.
	/// </summary>
	/// <returns>The WWW form.</returns>
	/// <param name="uriText">Uri text.</param>
	/// <param name="appAccept">App accept.</param>
	private Dictionary<string, string> SetWWWForm(out WWWForm form, string uriText, ApplicationAcceptEnum appAccept) {
		// Creates a fresh form for each request and returns the headers the caller passes to
		// WWWUtil.
		form = new WWWForm ();
		string authorization = GetAuthorization(uriText);
		DateTime date = System.DateTime.UtcNow;
		// The "r" format gives an RFC 1123 date in UTC for the Date header.
		string dateString = string.Format ("{0:r}", date);
		
		Dictionary<string, string> headers = form.headers;
		// Clearing leaves only the Accept, Date and Authorization entries added below.
		headers.Clear ();
		if (appAccept == ApplicationAcceptEnum.xml) {
			headers.Add ("Accept", "application/xml");
		} else if (appAccept == ApplicationAcceptEnum.json) {
			headers.Add ("Accept", "application/json");
		}
		// The Date header and the signed timestamp come from separate clock reads and can differ
		// slightly.
		headers.Add ("Date", dateString);
		headers.Add ("Authorization", authorization);
		
		return headers;
	}
	#endregion
	
	#region GET METHODS
	/// <summary>
	/// Sets the WWW GET.
	/// </summary>
	/// <returns>The WWW GET.</returns>
	/// <param name="form">Form.</param>
	/// <param name="uriText">Uri text.</param>
	/// <param name="appAccept">App accept.</param>
	private Dictionary<string, string> SetWWWGET(out WWWForm form, string uriText, ApplicationAcceptEnum appAccept) {
		// Same as SetWWWForm but signs for a GET request.
		form = new WWWForm ();
		// Only the GET signing differs; the header set is identical.
		string authorization = GetAuthorizationGET(uriText);
		DateTime date = System.DateTime.UtcNow;
		string dateString = string.Format ("{0:r}", date);
		
		Dictionary<string, string> headers = form.headers;
		headers.Clear ();
		if (appAccept == ApplicationAcceptEnum.xml) {
			headers.Add ("Accept", "application/xml");
		} else if (appAccept == ApplicationAcceptEnum.json) {
			headers.Add ("Accept", "application/json");
		}
		headers.Add ("Date", dateString);
		headers.Add ("Authorization", authorization);
		
		return headers;
	}
	#endregion

	#region AUTHORIZATION METHODS
	/// <summary>
	/// Gets the authorization.
	/// </summary>
	/// <returns>The authorization.</returns>
	/// <param name="uriText">Uri text.</param>
	private string GetAuthorization(string uriText) {
		// Seconds since the Unix epoch with "000" appended, so it reads like milliseconds, for
		// example 42 becomes "42000".
		string timestamp = ServicesUtils.TimeIntervalSince1970Sec().ToString();
		timestamp += "000";
		// The signed string is the method, timestamp and path separated by newlines, for example
		// "POST\n42000\n/Dealer/Install/...".
		string toSignString = string.Format ("POST\n{0}\n{1}", timestamp, uriText);
		
		string authorizationString = string.Empty;
		// ServicesUtils.Signature combines the current token and the string; a new token changes
		// every later signature.
		string hashSHA1 = ServicesUtils.Signature(this.token, toSignString);
		
		// Header value is the scheme prefix, the cached pad id, "/006", a colon and the signature.
		authorizationString = string.Format ("ORest {0}/006:{1}", GetPadId(), hashSHA1);
		
		return authorizationString;
	}

	/// <summary>
	/// Gets the authorization GET.
	/// </summary>
	/// <returns>The authorization GET.</returns>
	/// <param name="uriText">Uri text.</param>
	private string GetAuthorizationGET(string uriText) {
		// Same timestamp rule as the POST variant.
		string timestamp = ServicesUtils.TimeIntervalSince1970Sec().ToString();
		timestamp += "000";
		// Only the leading method differs from the POST signing string.
		string toSignString = string.Format ("GET\n{0}\n{1}", timestamp, uriText);
		
		string authorizationString = string.Empty;
		string hashSHA1 = ServicesUtils.Signature(this.token, toSignString);
		
		authorizationString = string.Format ("ORest {0}/006:{1}", GetPadId(), hashSHA1);
		
		return authorizationString;
	}
	#endregion
	
	#region PAD METHODS
	/// <summary>
	/// Gets the pad identifier.
	/// </summary>
	/// <returns>The pad identifier.</returns>
	private string GetPadId() {
		// Built once; later calls return the cached value even if the clock or DEBUG flag changes.
		if (padID == null || padID == string.Empty) {
			string deviceModel = SystemInfo.deviceModel;
			string device = deviceModel.Replace(" ", System.String.Empty);
			string timestamp = ServicesUtils.TimeIntervalSince1970Sec().ToString();
			// The int overload excludes 15, giving 0 to 14.
			int random = UnityEngine.Random.Range(0, 15);

			if (DEBUG) {
				// In debug the real device model is replaced with a fixed simulator name.
				device = "iPadSimulator";
			}

			// Example: device "iPadPro", seconds T, random 7 gives "iPadPro/T_7".
			padID = string.Format("{0}/{1}_{2}", device, timestamp, random);
		}
		
		return padID;
	}
	#endregion

	#region X-EVVIVIA TOKEN
	/// <summary>
	/// Sets the X oct token.
	/// </summary>
	/// <param name="www">Www.</param>
	private void SetXEvviviaToken(WWW www) {
		// Copies the headers so later changes do not touch the request object's map.
		this.responseHeaders = new Dictionary<string, string>(www.responseHeaders);
		// Ensures the request-id key exists (empty when missing) so the logging after each call
		// can index it.
		if (!this.responseHeaders.ContainsKey("X-EVVIVIA-REQUEST-ID")) {
			this.responseHeaders["X-EVVIVIA-REQUEST-ID"] = string.Empty;
		}
		// The token changes only when the header is present; replies without it keep the current
		// token.
		if (www.responseHeaders.ContainsKey("X-EVVIVIA-TOKEN")) {
			string newToken = www.responseHeaders["X-EVVIVIA-TOKEN"];
			// The new token is assigned only when it differs, which limits the debug log to real
			// changes.
			if (! this.token.Equals(newToken)) {
				if (DEBUG) {
					Debug.Log ("X-EVVIVIA-TOKEN updated");
				}
				this.token = newToken;
			}
		}
	}
	#endregion

	#region HELPER METHODS
	public bool ExistsLoginXMLInPlayerPref() {
		// True when a successful login reply was cached, meaning offline Login has data to load.
		return ! PlayerPrefs.GetString(RESPONSE_XML_LOGIN_KEY, string.Empty).Equals(string.Empty);
	}

	/// <summary>
	/// Updates the voucher bitmask on DB.
	/// </summary>
	/// <returns><c>true</c>, if voucher bitmask on DB was updated, <c>false</c> otherwise.</returns>
	/// <param name="installationBitmask">Installation bitmask.</param>
	/// <param name="installationBitmaskDesiderata">Installation bitmask desiderata.</param>
	public bool UpdateVoucherBitmaskOnDB(string installationBitmask, string installationBitmaskDesiderata) {
		// Requires a current voucher; its data is converted to a DTO before the bitmasks are
		// written.
		EVVIVIAVoucherDTO voucherDTO = EVVIVIAVoucher.ToEvviviaVoucherDTO (this.evviviaMobileVoucher);
		string username = PlayerPrefs.GetString (ServicesManager.USERNAME_KEY, string.Empty);
		voucherDTO.InstallerUsername = username.ToUpper ();
		// startDate is reset to the current time in milliseconds on every bitmask update.
		voucherDTO.startDate = this.ServicesUtils.TimeIntervalSince1970Ms();
		voucherDTO.InstallationBitmask = installationBitmask;
		voucherDTO.InstallationBitmaskDesiderata = installationBitmaskDesiderata;

		// Update only; a voucher that was never saved locally is not inserted here.
		return DBManager.instance.VoucherDAO.update(voucherDTO);
	}

	/// <summary>
	/// Updates the voucher bitmask on RAM.
	/// </summary>
	/// <param name="installationBitmask">Installation bitmask.</param>
	/// <param name="installationBitmaskDesiderata">Installation bitmask desiderata.</param>
	public void UpdateVoucherBitmaskOnRAM(string installationBitmask, string installationBitmaskDesiderata) {
		// Does nothing when no voucher is loaded.
		if (this.evviviaMobileVoucher != null) {
			this.evviviaMobileVoucher.InstallationBitmask.Value = installationBitmask;
			this.evviviaMobileVoucher.InstallationBitmaskDesiderata.Value = installationBitmaskDesiderata;
		}
	}

	/// <summary>
	/// Vouchers the completed
	/// </summary>
	/// <returns><c>true</c>, if completed was vouchered, <c>false</c> otherwise.</returns>
	public bool VoucherCompleted() {
		// Converts the current voucher, so one must be loaded; SaveCifFailure calls this after its
		// insert.
		EVVIVIAVoucherDTO voucherDTO = EVVIVIAVoucher.ToEvviviaVoucherDTO (this.evviviaMobileVoucher);
		string username = PlayerPrefs.GetString (ServicesManager.USERNAME_KEY, string.Empty);
		voucherDTO.InstallerUsername = username.ToUpper ();
		voucherDTO.startDate = this.ServicesUtils.TimeIntervalSince1970Ms();
		// Marks the voucher completed and also refreshes its installer and startDate, like the
		// bitmask update.
		voucherDTO.Completed = true;
		
		return DBManager.instance.VoucherDAO.update(voucherDTO);
	}
	#endregion
}
