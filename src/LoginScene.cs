/*
 * Drives the login screen. On start it prefills saved credentials, offers the offline option only
 * when a saved login response exists, labels non-production servers and registers for login
 * service events. doLogin validates the fields, stores the username and, when remembered, the
 * password, locks the form and asks ServicesManager to log in. The outcome arrives later through
 * DoEvent, which unlocks the form and either opens the main scene or shows the error. The listener
 * is removed when the object is destroyed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LoginScene : MonoBehaviour, IEventListener
{
    /// <summary>
    /// PlayerPrefs keys for the remembered credentials; the password key is present only if
    /// remember me was on at the last valid login.
    /// </summary>
    public const string USERNAME_KEY = "playerpref.username";
    public const string PASSWORD_KEY = "playerpref.password";

    public Text txtVersion;
    public CanvasGroup canvasGroup;
    public InputField txtUsername;
    public InputField txtPassword;
    public Toggle rememberMe;
    public Toggle workOffline;
    public LoadingScript loading;
    public AlertDialog alertDialog;

    public Text versionText;

    /// <summary>
    /// When set, doLogin replaces whatever was typed with debugUsername and debugPassword before
    /// validating.
    /// </summary>
    public bool DEBUG = true;
    public string debugUsername = "inst-1000001";
    public string debugPassword = "DEBUG_PASSWORD_PLACEHOLDER";

    public string mainScene = "Main";
    public string helpScene = "Help";

    void Start()
    {
        Application.targetFrameRate = 60;

        txtVersion.text = "version 2.1.5";
        ServicesManager.instance.AddEventListener(ServicesManager.ServiceEventType.Login, this);
        ServicesManager.instance.ServicesUtils.gameObjectsEnabler.RemoveAll();

        string username = PlayerPrefs.GetString(USERNAME_KEY, "NoUser");
        string password = PlayerPrefs.GetString(PASSWORD_KEY, "NoPassword");

        // Both keys must be present to prefill. A stored username without a password, which is the
        // case after logging in with remember me off, leaves the fields and the toggle untouched.
        if (!username.Equals("NoUser") && !password.Equals("NoPassword"))
        {
            txtUsername.text = username;
            txtPassword.text = password;
            rememberMe.isOn = true;
        }

        workOffline.isOn = false;
        // Offline login is offered only when ServicesManager reports a saved login response.
        workOffline.interactable = ServicesManager.instance.ExistsLoginXMLInPlayerPref();

        bool devVersion = ServicesManager.instance.serverURL == ServicesManager.BaseURL.DevURL
            || ServicesManager.instance.serverURL == ServicesManager.BaseURL.TestURL;
        bool internalVersion = ServicesManager.instance.serverURL == ServicesManager.BaseURL.InternalURL;
        bool inspectionVersion = ServicesManager.instance.serverURL == ServicesManager.BaseURL.InspectionURL;
        bool serverFake = ServicesManager.instance.DEBUG_SERVER_FAKE;
        
        versionText.text = string.Empty;

        // Dev and test URLs share one label. The fake-server warning is appended on a new line to
        // whichever label was set, and stands alone when none was.
        if (devVersion)
        {
            versionText.text = "You are using App's development version";
        }
        else if (internalVersion)
        {
            versionText.text = "You are using App's internal version";
        }
        else if (inspectionVersion)
        {
            versionText.text = "You are using App's internal version (inspection)";
        }

        if (serverFake)
        {
            versionText.text += "\n(*** Warning FAKE MODE ***)";
        }
    }

    void OnDestroy()
    {
        ServicesManager.instance.RemoveEventListener(this);
    }

    public void doLogin()
    {
        if (DEBUG)
        {
            txtUsername.text = debugUsername;
            txtPassword.text = debugPassword;
        }

        // Working offline forces remember me on, so the password is kept, and saves the login
        // before validation runs.
        if(workOffline.isOn)
        {
            rememberMe.isOn = true;
            ServicesManager.instance.SaveLogin();
        }

        // The form stays locked from here until validation fails or DoEvent reports a result.
        canvasGroup.interactable = false;
        string errorMessage = null;

        if (validate(out errorMessage))
        {
            string username = txtUsername.text;
            string password = txtPassword.text;
            // The username is saved on every valid attempt and the password only with remember me;
            // otherwise the password key is deleted.
            PlayerPrefs.SetString(USERNAME_KEY, username);

            if (rememberMe.isOn)
            {
                PlayerPrefs.SetString(PASSWORD_KEY, password);
            }
            else
            {
                PlayerPrefs.DeleteKey(PASSWORD_KEY);
            }

            PlayerPrefs.Save();

            loading.ShowIndicator(true);
            // The result comes back asynchronously through DoEvent, since this scene passes itself
            // as the listener.
            ServicesManager.instance.Login(username, password, workOffline.isOn, this);
        }
        else
        {
            loading.ShowIndicator(false);
            canvasGroup.interactable = true;
            alertDialog.message.text = errorMessage;
            alertDialog.ShowAlert();
        }
    }

    private bool validate(out string errorMessage)
    {
        string username = txtUsername.text;
        string password = txtPassword.text;
        errorMessage = string.Empty;

        // Each empty field adds its localized label followed by the localized mandatory word, so
        // with both fields empty the message has two lines, username first. An empty message means
        // the input is valid.
        string mandatoryWord = LanguageLoader.instance.GetWordByPageField("common", "mandatory");

        if (username == null || username.Equals(string.Empty))
        {
            errorMessage += string.Format("{0} {1}\n", LanguageLoader.instance.GetWordByPageField("pageLogin", "fld_username"), mandatoryWord);
        }
        if (password == null || password.Equals(string.Empty))
        {
            errorMessage += string.Format("{0} {1}", LanguageLoader.instance.GetWordByPageField("pageLogin", "fld_password"), mandatoryWord);
        }

        return errorMessage.Length == 0 ? true : false;
    }

    public void doHelp()
    {
        SceneParam helpScene = new SceneParam("HelpScene");

        string language = LanguageLoader.instance.GetPrefLanguage().ToLower();
        string helpURL = string.Format("http://faq.example/faq/{0}/faq_vehicle_check.html", language);
        helpScene.ParamDictionary.Add("url", helpURL);

        SceneManager.instance.LoadScene(helpScene);
    }

    public void DoEvent(ServicesManager.ServiceEventType serviceEventType, object obj)
    {
        switch (serviceEventType)
        {
            case ServicesManager.ServiceEventType.Login:
                canvasGroup.interactable = true;
                loading.ShowIndicator(false);
                OCTOEMobile evviviaMobile = (OCTOEMobile)obj;

                if (evviviaMobile.TransactionStatus == ServicesManager.TransactionStatusTypes.RESULT_OK)
                {
                    // Without remember me, the saved login response key is removed after a
                    // successful login.
                    if (!rememberMe.isOn)
                    {
                        PlayerPrefs.DeleteKey(ServicesManager.RESPONSE_XML_LOGIN_KEY);
                    }

                    SceneParam mainScene = new SceneParam(this.mainScene);
                    SceneManager.instance.LoadScene(mainScene);
                }
                else
                {
                    loading.ShowIndicator(false);
                    canvasGroup.interactable = true;
                    alertDialog.message.text = evviviaMobile.StatusDescription;
                    alertDialog.ShowAlert();
                }
                break;
            // Transport failures carry their text in obj, which is shown through ToString.
            case ServicesManager.ServiceEventType.WWWError:
                loading.ShowIndicator(false);
                canvasGroup.interactable = true;
                alertDialog.message.text = obj.ToString();
                alertDialog.ShowAlert();
                break;

            default:
                break;
        }
    }

    public void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            Debug.Log("Application pause");
        }
        else
        {
            Debug.Log("Application resume");
        }
    }
}
