/*
 * Login starts a coroutine that posts the username and password fields as form data. The request
 * carries Accept, Date and Authorization headers built from the device model, the device unique
 * identifier and a random digit. A successful response is deserialized from XML into OCTOEMobile.
 * Only when its transaction status is OK are its damage, document, severity and auto-change groups
 * logged locale by locale. Request errors are only logged.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using System.IO;
using System.Xml.Serialization;

public class XMLConnection : MonoBehaviour
{
	public const bool	DEBUG					= true;
	public InputField 	usernameTXT;
	public InputField 	passwordTXt;

    // Use this for initialization
    void Start()
    {

    }

    public void Login()
    {
        // Starting the coroutine by name means that renaming ConnectToServer breaks it without a
        // compile error.
        StartCoroutine("ConnectToServer");
    }

    private IEnumerator ConnectToServer()
    {

        string deviceModel = SystemInfo.deviceModel;
        string macAddress = SystemInfo.deviceUniqueIdentifier;
        // The integer Range excludes its maximum, so the value is 0 to 9. The same value goes into
        // both the URL and the Authorization header, so they always agree.
        int random = UnityEngine.Random.Range(0, 10);
        string username = usernameTXT.text;
        string password = passwordTXt.text;
        string devURL = "http://auth-dev.example/Authentication/" + deviceModel + "/" + macAddress + "_" + random + "/006/Login";
        WWWForm form = new WWWForm();

        Dictionary<string, string> headers = form.headers;
        const string fieldObjContentType = "Accept";
        headers[fieldObjContentType] = "application/xml";
        DateTime date = DateTime.UtcNow;
        // The "r" format writes RFC 1123 text labelled GMT but does not convert, so the value must
        // already be UTC.
        string sDate = string.Format("{0:r}", date);
        const string fieldObjDate = "Date";
        headers[fieldObjDate] = sDate;
        // The Authorization value repeats the same device/identifier_random/006 path used in the
        // URL.
        string authorization = "Orest " + deviceModel + "/" + macAddress + "_" + random + "/006";
        const string fieldObjOrest = "Authorization";
        headers[fieldObjOrest] = authorization;



        form.AddField("emobile_user", username);
        form.AddField("emobile_pwd", password);

        // Passing form.data as the body makes this a POST request.
        WWW www = new WWW(devURL, form.data, headers);

        Debug.Log("Invoke EVVIVIA LOGIN service");

        // The coroutine suspends here and resumes on a later frame, once the download finishes or
        // fails.
        yield return www;

        // A null error means the request succeeded; on failure only the error is logged and the
        // body is not parsed.
        if (www.error == null)
        {
            deserializeXml(www.text.ToString());
        }
        else
        {
            Debug.Log(www.error);
        }
        www.Dispose(); // free the web object! (This won't unload the assets that was loaded though!)
    }

    private void deserializeXml(string xml)
    {
        OCTOEMobile user = null;
        XmlSerializer serializer = new XmlSerializer(typeof(OCTOEMobile));
        StringReader reader = new StringReader(xml);
        // XML that does not match OCTOEMobile makes Deserialize throw, which ends this call before
        // reader.Close runs.
        user = (OCTOEMobile)serializer.Deserialize(reader);
        // Any other transaction status skips all logging; the reader is still closed afterwards.
        if (user.TransactionStatus == ServicesManager.TransactionStatusTypes.RESULT_OK)
        {
            // login succesfull
            Debug.Log("LastAckTimestamp: " + user.LastAckTimestamp);

            // damages
			
            var evviViaDamagesList = user.EVVIVIABody.EVVIVIAUser.EVVIVIADamages;
            // Each group pairs a Locale with its list of items, so the items are logged under the
            // locale that precedes them.
            foreach (EVVIVIADamages evviViaDamages in evviViaDamagesList)
            {
                var locale = evviViaDamages.Locale;
                Debug.Log("Locale: " + locale);

                var evviViaDamageList = evviViaDamages.EVVIVIADamage;
                foreach (EVVIVIADamage evviViaDamage in evviViaDamageList)
                {
                    Debug.Log("Damage:" + evviViaDamage.Value);
                }
            }

            // documents

            var evviViaDocumentsList = user.EVVIVIABody.EVVIVIAUser.EVVIVIADocuments;
            foreach (EVVIVIADocuments evviViaDocuments in evviViaDocumentsList)
            {
                var locale = evviViaDocuments.Locale;
                Debug.Log("Locale: " + locale);

                var evviViaDocumentList = evviViaDocuments.EVVIVIADocument;
                foreach (EVVIVIADocument evviViaDocument in evviViaDocumentList)
                {
                    Debug.Log("Document:" + evviViaDocument.Value + " Check:" + evviViaDocument.Check);
                }
            }

            // damage severities

            var evviViaDamageSeveritiesList = user.EVVIVIABody.EVVIVIAUser.EVVIVIADamageSeverities;
            foreach (EVVIVIADamageSeverities evviViaDamageSeverities in evviViaDamageSeveritiesList)
            {
                var locale = evviViaDamageSeverities.Locale;
                Debug.Log("Locale: " + locale);

                // Severities are three fixed fields per locale rather than a list.
                Debug.Log("High:" + evviViaDamageSeverities.SeverityHigh.Value);
                Debug.Log("Medium:" + evviViaDamageSeverities.SeverityMedium.Value);
                Debug.Log("Low:" + evviViaDamageSeverities.SeverityLow.Value);

            }

            // auto changes

            var evviViaTypeAutoChangesList = user.EVVIVIABody.EVVIVIAUser.EVVIVIATypeAutoChanges;
            foreach (EVVIVIATypeAutoChanges evviViaTypeAutoChanges in evviViaTypeAutoChangesList)
            {
                var locale = evviViaTypeAutoChanges.Locale;
                Debug.Log("Locale: " + locale);

                var autoChangesList = evviViaTypeAutoChanges.EVVIVIATypeAutoChange;
                foreach (EVVIVIATypeAutoChange evviViaTypeAutoChange in autoChangesList)
                {
                    Debug.Log("AutoChange:" + evviViaTypeAutoChange.Value);
                }
            }
        }
        reader.Close();
    }
}
