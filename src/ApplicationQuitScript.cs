/*
 * Pressing Escape fills the yes/no dialog with the localized quit-confirmation text and shows it.
 * The dialog answers through YesNoDialogPress, which unregisters this object and quits the
 * application only on YES.
 */
using UnityEngine;

public class ApplicationQuitScript : MonoBehaviour,IYesNoDialogCallback
{
    public YesNoDialog yesNoDialog;
    void Update()
    {
        if ( Input.GetKeyDown( KeyCode.Escape))
        {
            // The listener must be registered before ShowAlert so that the button press reaches
            // YesNoDialogPress.
            yesNoDialog.AddListener(gameObject);
            yesNoDialog.message.text=LanguageLoader.instance.GetWordByPageField("common","quit_confirmation");
            yesNoDialog.ShowAlert(gameObject);
        }
    }

    public void YesNoDialogPress(YesNoDialog.YesNoDialogButtonEnum yesNoButton)
    {
        // Unregistering on every answer means that each Escape press registers this object again
        // before the dialog is shown.
        yesNoDialog.RemoveListener(gameObject);
        
        switch (yesNoButton)
        {
            case YesNoDialog.YesNoDialogButtonEnum.YES:
                Application.Quit();
                break;
            case YesNoDialog.YesNoDialogButtonEnum.NO:
                break;
        }
    }
}
