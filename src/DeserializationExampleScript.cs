/*
 * Shows how a service reply is parsed. Start feeds a hard-coded eMobile XML document to
 * XmlSerializer for OCTOEMobile, then logs the value of each card under body/dealerCardRf.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.IO;

public class DeserializationExampleScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
		string xml = "<eMobile><body><dealerCardRf><cards>8000001a</cards><cards>8000002a</cards><family></family><idTerminal>1</idTerminal><numCards>1</numCards><receivedTimestamp>1439210948561</receivedTimestamp><rfMode>1</rfMode><sendTimestamp>1439210948561</sendTimestamp></dealerCardRf></body><last_ack_timestamp long_value=\"1439210949251\">2015-08-1012:49:09</last_ack_timestamp><statusdescription></statusdescription><transactionStatus>0</transactionStatus></eMobile>";

		OCTOEMobile eMobile = DeserializeXml (xml);

		foreach (Field card in eMobile.EVVIVIABody.EVVIVIADealerCardRF.Cards) {
			Debug.Log("card: " + card.Value);
		}

	}

	/// <summary>
	/// XmlSerializer throws InvalidOperationException when the XML does not fit the OCTOEMobile
	/// mapping, and nothing here catches it.
	/// </summary>
	private OCTOEMobile DeserializeXml(string xml) {
		XmlSerializer serializer = new XmlSerializer(typeof(OCTOEMobile));
		StringReader stringReader = new StringReader(xml);
		
		return (OCTOEMobile) serializer.Deserialize(stringReader);
	}
}
