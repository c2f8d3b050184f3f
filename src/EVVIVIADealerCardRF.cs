/*
 * XML-bound RF card data for a dealer: repeated cards elements plus single family, terminal id,
 * card count, mode and timestamp elements, all held as text Fields.
 */
using UnityEngine;
	
	[System.Serializable]
	public class EVVIVIADealerCardRF {

		/// <summary>
		/// Repeated cards elements fill this array in document order, with no wrapper element.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute("cards", typeof(Field))]
		public Field[] Cards {
			get;
			set;
		}
		
		[System.Xml.Serialization.XmlElementAttribute("family", typeof(Field))]
		public Field Family {
			get;
			set;
		}
		
		[System.Xml.Serialization.XmlElementAttribute("idTerminal", typeof(Field))]
		public Field IdTerminal {
			get;
			set;
		}
		
		[System.Xml.Serialization.XmlElementAttribute("numCards", typeof(Field))]
		public Field NumCards {
			get;
			set;
		}
		
		[System.Xml.Serialization.XmlElementAttribute("receivedTimestamp", typeof(Field))]
		public Field ReceivedTimestamp {
			get;
			set;
		}
		
		[System.Xml.Serialization.XmlElementAttribute("rfMode", typeof(Field))]
		public Field RfMode {
			get;
			set;
		}
		
		[System.Xml.Serialization.XmlElementAttribute("sendTimestamp", typeof(Field))]
		public Field SendTimestamp {
			get;
			set;
		}
}
