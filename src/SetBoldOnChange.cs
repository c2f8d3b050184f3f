using UnityEngine;
using UnityEngine.UI;


public class SetBoldOnChange : MonoBehaviour
{
    public Text damageText;

    public Toggle toggleDamage;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Meant to be wired to the toggle's change event; the text is bold exactly while the toggle is
    /// on.
    /// </summary>
    public void setBold() {
        if (toggleDamage.isOn)
        {
            damageText.fontStyle = FontStyle.Bold;
        }
        else
        {
            damageText.fontStyle = FontStyle.Normal;
        }
    }

}
