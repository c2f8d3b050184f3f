/*
 * XML-bound holder for the dealer's vdsUrl element, kept as raw text.
 */
using System;
using System.Xml.Serialization;

	[System.Serializable]
	public class EVVIVIADealerVds {

		#region Properties

		[System.Xml.Serialization.XmlElementAttribute("vdsUrl", typeof(Field))]
		public Field VdsUrl {
			get;
			set;
		}

		#endregion

	}
