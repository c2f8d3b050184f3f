/*
 * Helper owned by a ServicesManager that maps BaseURL values to base URLs, joins strings, signs
 * payloads, converts Unix-millisecond timestamps and picks per-locale lists out of the login
 * response. The locale getters all read serviceManager.evviviaMobileLogin and
 * LanguageLoader.instance's preferred language, so both must be ready before they are called, and
 * DamageStringToInteger builds on GetEVVIVIAAutoDamages. It also creates one GameObjectsEnabler
 * and one BitMask that other components reach through this object.
 */
using System;
using System.Security.Cryptography;
using System.Text;

public class ServicesUtils {

	public GameObjectsEnabler gameObjectsEnabler;

	private ServicesManager serviceManager;

	private BitMask _bitMask = new BitMask();
	
	public ServicesUtils(ServicesManager serviceManager) {
		this.serviceManager = serviceManager;
		gameObjectsEnabler = new GameObjectsEnabler();
	}

	public BitMask BitMask {
		get{
			return _bitMask;
		}
	}

	//-------------------- TO STRING METHODS BEGIN -----------------

	public string EnumToString(ServicesManager.BaseURL baseURL) {
		string result = string.Empty;
		switch (baseURL) {
		case ServicesManager.BaseURL.ReleaseURL :
			result = "http://api.example";
			break;
		case ServicesManager.BaseURL.DevURL :
			result = "http://api-dev.example";
			break;
		case ServicesManager.BaseURL.TestURL :
			result = "http://test.example:80/eMobileV1";
			break;
		case ServicesManager.BaseURL.InternalURL :
			result = "http://internal.api.example";
			break;
		case ServicesManager.BaseURL.InspectionURL :
			result = "http://inspection.api.example";
			break;
		// Any BaseURL value without a case here throws NotSupportedException rather than yielding
		// an empty URL.
		default :
			throw new NotSupportedException();
		}
		return result;
	}

	/// <summary>
	/// Joins with commas and no trailing comma: a, b, c gives "a,b,c", a single element comes back
	/// alone, an empty array gives an empty string and a null array throws.
	/// </summary>
	public string SplitArrayIntoString(string[] arrayToSplit) {
		string result = string.Empty;
		for (int i = 0; i < arrayToSplit.Length; i++) {
			if (i == arrayToSplit.Length - 1) {
				result = string.Format("{0}{1}", result, arrayToSplit[i]);
			} else {
				result = string.Format("{0}{1},", result, arrayToSplit[i]);
			}
		}
		return result;
	}

	//-------------------- TO STRING METHODS END -----------------

	//-------------------- SIGNATURE BEGIN -----------------

	public string Signature(string token, string payload) {

		// HMAC-SHA1 of payload keyed by token, both ASCII-encoded, so non-ASCII characters become
		// '?' before hashing; the 20-byte digest always encodes to 28 Base64 characters.
		ASCIIEncoding encoding = new ASCIIEncoding();
		byte[] keyBytes = encoding.GetBytes(token); 
		HMACSHA1 hmacsha1 = new HMACSHA1(keyBytes); 

		byte[] messageBytes = encoding.GetBytes(payload); 
		byte[] hashmessage = hmacsha1.ComputeHash(messageBytes);
		return Convert.ToBase64String(hashmessage);
	}

	//-------------------- SIGNATURE END -----------------

	//-------------------- TIME BEGIN -----------------

	public string DateTimeFromTimestampMs(string timestamp, string format) {
		// Parsed with the current culture as milliseconds after the Unix epoch: "90000" adds 90
		// seconds, so "HH:mm:ss" gives 00:01:30; the base value has unspecified kind, so no
		// time-zone conversion happens.
		double timestampDouble = double.Parse(timestamp);
		DateTime sinceTime = new DateTime(1970, 1, 1, 0, 0, 0, 0).AddMilliseconds(timestampDouble);
		return sinceTime.ToString(format);
	}
	
	public string ShortTimeFromTimestampMs(string timestamp) {
		double timestampDouble = double.Parse(timestamp);
		DateTime sinceTime = new DateTime(1970, 1, 1, 0, 0, 0, 0).AddMilliseconds(timestampDouble);
		return sinceTime.ToShortTimeString();
	}

	/// <summary>
	/// The cast truncates toward zero, so 1.9 ms elapsed counts as 1.
	/// </summary>
	public long TimeIntervalSince1970Ms() {
		DateTime t0 = new DateTime(1970, 1, 1);
		DateTime t1 = DateTime.UtcNow;

		return (long)((t1 - t0)).TotalMilliseconds;
	}

	public long TimeIntervalSince1970Sec() {
		DateTime t0 = new DateTime(1970, 1, 1);
		DateTime t1 = DateTime.UtcNow;

		return (long)((t1 - t0)).TotalSeconds;
	}
	
	//-------------------- TIME END -----------------

	public bool HasCounterpart(string doc) {
		// Case-insensitive substring test, so "Counterpart_Form" matches; a null doc throws on
		// ToLower.
		string counterpart = "counterpart";
		doc = doc.ToLower();
		return doc.Contains(counterpart);
	}


	//Methods that read from EVVIVIAResult and return a specific set of strings, which are different based on the selected language

	public void GetEVVIVIADocuments(out EVVIVIADocument[] EVVIVIADocumentArr) {
		// Starts from entry [0], then every entry whose upper-cased locale, with GB read as EN,
		// equals the preferred language replaces it, so the last match wins and an unmatched
		// language keeps entry [0]; an empty collection throws at [0].
		string PrefLanguage = LanguageLoader.instance.GetPrefLanguage();
		OCTOEMobile mLogin = serviceManager.evviviaMobileLogin;
		EVVIVIADocumentArr = mLogin.EVVIVIABody.EVVIVIAUser.EVVIVIADocuments[0].EVVIVIADocument;
		foreach (EVVIVIADocuments documents in mLogin.EVVIVIABody.EVVIVIAUser.EVVIVIADocuments) {
			string lang = documents.Locale.ToUpper();
			if (lang.Equals("GB"))
				lang = "EN";
			if (lang.Equals(PrefLanguage))
				EVVIVIADocumentArr = documents.EVVIVIADocument;
		}
	}
	public void GetEVVIVIAAutoChanges(out EVVIVIATypeAutoChange[] TypeAutoChangeArr) {
		// Same locale selection as GetEVVIVIADocuments, applied to the auto-change lists.
		string PrefLanguage = LanguageLoader.instance.GetPrefLanguage();		
		OCTOEMobile mLogin = serviceManager.evviviaMobileLogin;		
		TypeAutoChangeArr = mLogin.EVVIVIABody.EVVIVIAUser.EVVIVIATypeAutoChanges[0].EVVIVIATypeAutoChange;
		foreach (EVVIVIATypeAutoChanges autoChanges in mLogin.EVVIVIABody.EVVIVIAUser.EVVIVIATypeAutoChanges) {
			string lang = autoChanges.Locale.ToUpper();			
			if (lang.Equals("GB"))
				lang = "EN";
			if (lang.Equals(PrefLanguage))	
				TypeAutoChangeArr = autoChanges.EVVIVIATypeAutoChange;		
		}		
	}
	public void GetEVVIVIAAutoDamages(out EVVIVIADamage[] VehicleDamage) {
		// Same locale selection, applied to the damage lists.
		string PrefLanguage = LanguageLoader.instance.GetPrefLanguage();		
		OCTOEMobile mLogin = serviceManager.evviviaMobileLogin;		
		VehicleDamage = mLogin.EVVIVIABody.EVVIVIAUser.EVVIVIADamages[0].EVVIVIADamage;
		foreach (EVVIVIADamages damages in mLogin.EVVIVIABody.EVVIVIAUser.EVVIVIADamages) {
			string lang = damages.Locale.ToUpper();			
			if (lang.Equals("GB"))
				lang = "EN";			
			if (lang.Equals(PrefLanguage))	
				VehicleDamage = damages.EVVIVIADamage;	
		}
	}
	public void GetEVVIVIADamageSevereties(out EVVIVIADamageSeverities EVVIVIADamageSeverities) {	
		// Same selection, but returns the whole severities entry rather than an inner array.
		string PrefLanguage = LanguageLoader.instance.GetPrefLanguage();		
		OCTOEMobile mLogin = serviceManager.evviviaMobileLogin;
		EVVIVIADamageSeverities = mLogin.EVVIVIABody.EVVIVIAUser.EVVIVIADamageSeverities[0];
		foreach (EVVIVIADamageSeverities severities in mLogin.EVVIVIABody.EVVIVIAUser.EVVIVIADamageSeverities) {
			string lang = severities.Locale.ToUpper();			
			if (lang.Equals("GB"))
				lang = "EN";			
			if (lang.Equals(PrefLanguage))	
				EVVIVIADamageSeverities = severities;	
		}
	}
	/// <summary>
	/// Returns, as a string, the index of the last localized damage whose Value equals
	/// damageString: values A, B, B with input B give "2"; no match gives an empty string.
	/// </summary>
	public string DamageStringToInteger(string damageString) {
		EVVIVIADamage[] damageArray;
		string damage = string.Empty;			
		GetEVVIVIAAutoDamages(out damageArray);		
		for(int j=0; j<damageArray.Length; j++) {					
			if (damageArray[j].Value.Equals(damageString))
				damage = j.ToString();				
		}
		return damage;
	}
	public void GetEVVIVIASurvery(out EVVIVIAQuestion[] surveries) {
		// Same locale selection, applied to the survey questions.
		string PrefLanguage = LanguageLoader.instance.GetPrefLanguage();		
		OCTOEMobile mLogin = serviceManager.evviviaMobileLogin;		
		surveries = mLogin.EVVIVIABody.EVVIVIAUser.EVVIVIASurvery[0].EVVIVIAQuestion;
		foreach (EVVIVIASurvery survery in mLogin.EVVIVIABody.EVVIVIAUser.EVVIVIASurvery) {
			string lang = survery.Locale.ToUpper();			
			if (lang.Equals("GB"))
				lang = "EN";			
			if (lang.Equals(PrefLanguage))	
				surveries = survery.EVVIVIAQuestion;	
		}		
	}
}
