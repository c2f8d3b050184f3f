/*
 * Bolds the preferred language's label on start; SetSystemLanguage stores a new choice through
 * LanguageLoader and moves the bold to it.
 */
using UnityEngine;
using UnityEngine.UI;

public class SystemLanguageSetter : MonoBehaviour {

	public Text ita;
	public Text eng;
	public Text esp;

	// Use this for initialization
	void Start () {			
		string PrefLanguage = LanguageLoader.instance.GetPrefLanguage();
		BoldLanguageRow(PrefLanguage);
	}

	public void SetSystemLanguage(string lang) {
		LanguageLoader.instance.SetPrefLanguage(lang);
		BoldLanguageRow(lang);
	}

	/// <summary>
	/// Only IT, EN and ES are recognised; any other code leaves all three styles unchanged.
	/// </summary>
	public void BoldLanguageRow(string lang) {
		if (lang.Equals("IT")) {
			ita.fontStyle = FontStyle.Bold;
			eng.fontStyle = FontStyle.Normal;
			esp.fontStyle = FontStyle.Normal;
		}
		else if (lang.Equals("EN")) {
			eng.fontStyle = FontStyle.Bold;
			ita.fontStyle = FontStyle.Normal;
			esp.fontStyle = FontStyle.Normal;
		}
		else if (lang.Equals("ES")) {
			esp.fontStyle = FontStyle.Bold;
			ita.fontStyle = FontStyle.Normal;
			eng.fontStyle = FontStyle.Normal;
		}
	}
}
