/*
 * Start deserializes a sample eMobile result reply into the public eMobile field. ShowBitmask logs
 * its acknowledgement timestamp, transaction status, status description and both installation
 * bitmask values.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.IO;

public class EVVIVIABitmaskExample : MonoBehaviour {

	public OCTOEMobile eMobile;

	/// <summary>
	/// Because the field is public, an Inspector value replaces this default before Start parses
	/// it.
	/// </summary>
	public string xml = "<eMobile><body><result><installationBitmask>10001110</installationBitmask><installationBitmaskDesiderata>11001110</installationBitmaskDesiderata></result></body><last_ack_timestamp long_value=\"1360681279651\">2013-02-12 16:01:19</last_ack_timestamp><statusdescription></statusdescription><transactionStatus>0</transactionStatus></eMobile>";

	// Use this for initialization
	void Start () {
		XmlSerializer serializer = new XmlSerializer(typeof(OCTOEMobile));
		StringReader stringReader = new StringReader(xml);
		
		eMobile = (OCTOEMobile) serializer.Deserialize(stringReader);
	}

	/// <summary>
	/// eMobile is assigned only in Start, which must have run first.
	/// </summary>
	public void ShowBitmask() {
		Debug.Log (eMobile.LastAckTimestamp);
		Debug.Log (eMobile.TransactionStatus);
		Debug.Log (eMobile.StatusDescription);
		Debug.Log (eMobile.EVVIVIABody.EVVIVIAResult.EVVIVIAInstallationBitmask.Value);
		Debug.Log (eMobile.EVVIVIABody.EVVIVIAResult.EVVIVIAInstallationBitmaskDesiderata.Value);
	}

}
