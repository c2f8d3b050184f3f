/*
 * Fills damage-type and severity lists once a login succeeds. Start subscribes to ServicesManager
 * Login events and OnDestroy unsubscribes. After a successful login it adds one row per damage
 * type and three colored severity rows. A failed login, or a WWWError event, shows a message in
 * the alert dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class VehicleDamages : MonoBehaviour, IEventListener
{
    public GameObject prefabResultRowVehicleDamage;

    public GameObject prefabResultRowVehicleSeverities;

    public GameObject ContentPanelVehicleDamage;

    public GameObject ContentPanelDamageSeverities;

    private GameObject ResultRow;

    public AlertDialog alertDialog;

	// Use this for initialization
	void Start()
    {
        ServicesManager.instance.AddEventListener(ServicesManager.ServiceEventType.Login, this);
	}

    /// <summary>
    /// Unsubscribing keeps the manager from calling back into a destroyed component.
    /// </summary>
    void OnDestroy() {
        ServicesManager.instance.RemoveEventListener(this);
    }

    public void DoEvent(ServicesManager.ServiceEventType serviceEventType, object obj)
    {

        if (serviceEventType == ServicesManager.ServiceEventType.Login)
        {
			// The Login payload is cast to OCTOEMobile; any other type throws
			// InvalidCastException.
			OCTOEMobile evviviaMobile = (OCTOEMobile)obj;
			if(evviviaMobile.TransactionStatus == ServicesManager.TransactionStatusTypes.RESULT_OK){
				EVVIVIADamage[] evviviaVehicleDamageValues;

			ServicesManager.instance.ServicesUtils.GetEVVIVIAAutoDamages(out evviviaVehicleDamageValues);
			
			// Existing rows are not removed first, so another successful Login event appends a
			// second set of damage and severity rows.
			for (int i = 0; i < evviviaVehicleDamageValues.Length; i++)
			{
				ResultRow = Instantiate(prefabResultRowVehicleDamage) as GameObject;
                ResultRow.transform.SetParent(ContentPanelVehicleDamage.transform);
                ResultRow.transform.localScale = new Vector3(1f, 1f, 1f);
                LabelRefVehicleDamage labelRef = ResultRow.GetComponent<LabelRefVehicleDamage>();
                labelRef.labelNameDamage.text = evviviaVehicleDamageValues[i].Value;

			}


            EVVIVIADamageSeverities evviviaSeverityValues;

            ServicesManager.instance.ServicesUtils.GetEVVIVIADamageSevereties(out evviviaSeverityValues);

            //Low Severity
            SetSeverityValue(Color.green, evviviaSeverityValues.SeverityLow);
			// Severities are colored green, yellow and red for low, medium and high, in that
			// order.
			SetSeverityValue(Color.yellow, evviviaSeverityValues.SeverityMedium);
			SetSeverityValue(Color.red, evviviaSeverityValues.SeverityHigh);
			}else{
                // On a failed login the service's status description becomes the alert text.
                alertDialog.message.text = evviviaMobile.StatusDescription;
                alertDialog.ShowAlert();
			}
        }else if (serviceEventType == ServicesManager.ServiceEventType.WWWError)
        {
            // For a WWWError the payload's ToString text is shown.
            alertDialog.message.text = obj.ToString();
            alertDialog.ShowAlert();
        }

    }

    /// <summary>
    /// Adds one severity row colored by level; ResultRow ends up holding only the last row created.
    /// </summary>
    private void SetSeverityValue(Color color, Severity severity) {

        ResultRow = Instantiate(prefabResultRowVehicleSeverities) as GameObject;
        ResultRow.transform.SetParent(ContentPanelDamageSeverities.transform);
        ResultRow.transform.localScale = new Vector3(1f, 1f, 1f);
        LabelRefVehicleDamage labelRef = ResultRow.GetComponent<LabelRefVehicleDamage>();
        labelRef.labelNameDamage.text = severity.Value;
        ResultRow.GetComponent<Image>().color = color;
    }


}
