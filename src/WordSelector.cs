/*
 * Fills a Text component on the same object, or otherwise the assigned InputField, with the word
 * for page and field in the current language, optionally uppercased. It fills once at Start and
 * again whenever LanguageLoader announces a language change, and it unregisters on destroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class WordSelector : MonoBehaviour, ILanguageEventListener
{
    public string page;
    public string field;
    public bool isUpperCase;
    public InputField inputField;

    void Start()
    {
        SetTextToGameObject();
        LanguageLoader.instance.AddLanguageEventListener(this);
    }

    void OnDestroy()
    {
        LanguageLoader.instance.RemoveLanguageEventListener(this);
    }

    private void SetTextToGameObject()
    {
        string textWord = LanguageLoader.instance.GetWordByPageField(page, field);

        if (isUpperCase)
        {
            textWord = textWord.ToUpper();
        }

        Text t = GetComponent<Text>();

        if (t != null)
        {
            t.text = textWord;
        }
        else if (inputField != null)
        {
            inputField.text = textWord;
        }

        // Only a warning is logged; the word is simply not shown when neither target exists.
        if (t == null && inputField == null)
        {
            Debug.LogWarning("WordSelector - Unable to find Text Component or InputField Component!");
        }
    }

    public void DoEvent()
    {
        SetTextToGameObject();
    }
}
