/*
 * Loads the interface wording for one language from an XML text resource into a page, field and
 * word dictionary, and tells registered listeners when the language changes. The language is the
 * saved preference, or otherwise one derived from the device language. SetPrefLanguage saves the
 * new choice, reloads the dictionary and only then notifies listeners, so they read the new words.
 * The first instance is the singleton and survives scene loads.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// Implemented by components that must refresh their text after the language is switched.
/// </summary>
public interface ILanguageEventListener
{
    void DoEvent();
}

public class LanguageLoader : MonoBehaviour 
{
    public const string LANGUAGE_KEY = "playerpref.language";

    public Dictionary<string, Dictionary<string, string>> dicts;
    public List<ILanguageEventListener> listeners;

    public static LanguageLoader instance = null;
	private LanguageLoader()
	{
	}

    public string PrefLang { get; set; }

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }

        DontDestroyOnLoad(this.gameObject);
        // The list is created in Awake, before any Start runs, so components can register from
        // their own Start.
        listeners = new List<ILanguageEventListener>();

        LoadPageLanguage();
    }

    public void AddLanguageEventListener(ILanguageEventListener listener)
    {
        listeners.Add(listener);
    }

    public void RemoveLanguageEventListener(ILanguageEventListener listener)
    {
        listeners.Remove(listener);
    }

    public void SendLanguageChangeNotification()
    {
        foreach (ILanguageEventListener listener in listeners)
        {
            listener.DoEvent();
        }
    }

    public void SetPrefLanguage(string lang)
    {
        lang = lang.ToUpper();

        // Only IT, ES and EN are kept, and any other code, such as FR, is saved as EN. The input
        // is uppercased first, so es becomes ES.
        if (lang.Equals("IT") || lang.Equals("ES") || lang.Equals("EN"))
        {
            PlayerPrefs.SetString(LANGUAGE_KEY, lang);
        }
        else
        {
            PlayerPrefs.SetString(LANGUAGE_KEY, "EN");
        }

        PlayerPrefs.Save();
        LoadPageLanguage();
        SendLanguageChangeNotification();
    }

    public string GetPrefLanguage()
    {
        string global = GlobalToLocale().ToUpper();
        // A saved choice wins and the device language only supplies the default; either way the
        // result is uppercase.
        return PlayerPrefs.GetString(LANGUAGE_KEY, global).ToUpper();
    }

    public string GetWordByPageField(string page, string field)
    {
        // Returns null when either the page or the field is unknown, so callers must handle a
        // missing word.
        if (dicts.ContainsKey(page))
        {
            if (dicts[page].ContainsKey(field))
            {
                return dicts[page][field];
            }
            else
            {
                return null;
            }
        }
        else
        {
            return null;
        }
    }

    private void LoadPageLanguage()
    {
        dicts = new Dictionary<string, Dictionary<string, string>>();

        PrefLang = GetPrefLanguage();

        // The resource name is the language code itself, so a TextAsset named IT, ES or EN must
        // exist under a Resources folder.
        TextAsset xmlText = (TextAsset)Resources.Load(PrefLang, typeof(TextAsset));
        XmlDocument xml = new XmlDocument();
        xml.LoadXml(xmlText.text);

        if (xml != null)
        {
            XmlNode languageNode = xml.SelectSingleNode("/language");
            // Expected layout is a language root with one child element per page and one
            // grandchild per field, whose inner text is the word. Comment nodes among fields are
            // skipped, and a repeated page or field name makes Add throw.
            for (int i = 0; i < languageNode.ChildNodes.Count; i++)
            {
                Dictionary<string, string> pageWords = new Dictionary<string, string>();
                string page = languageNode.ChildNodes[i].Name;
                for (int j = 0; j < languageNode.ChildNodes[i].ChildNodes.Count; j++)
                {
                    string field = languageNode.ChildNodes[i].ChildNodes[j].Name;
                    string word = languageNode.ChildNodes[i].ChildNodes[j].InnerText;

                    if (!field.Equals("#comment"))
                    {
                        pageWords.Add(field, word);
                    }
                }
                dicts.Add(page, pageWords);
            }
        }
    }

    private string GlobalToLocale()
    {
        SystemLanguage systemLanguage = Application.systemLanguage;
        string language = string.Empty;

        if (systemLanguage.Equals(SystemLanguage.Italian))
        {
            language = "IT";
        }
        else if (systemLanguage.Equals(SystemLanguage.Spanish))
        {
            language = "ES";
        }
        else
        {
            language = "EN";
        }

        return language;
    }
}
