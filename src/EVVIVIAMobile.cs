/*
 * Describes, for XmlSerializer, the eMobile XML document and the objects it is read into:
 * OCTOEMobile is the root, holding status fields and a body, and the body groups user data, an
 * array of vouchers, a result, terminal data, RF card data, a summary, dealer VDS data and failure
 * causes. Most leaves are Field or similar one-property classes that take an element's text as an
 * unparsed string, so numbers and timestamps stay text until other code converts them.
 * EVVIVIAVoucher and EVVIVIATerminalData start their Sottoquadro value at a default, and a voucher
 * can be flattened into an EVVIVIAVoucherDTO through ToEvviviaVoucherDTO.
 */
using System.Xml.Serialization;

	
	/// <summary>
	/// Root element eMobile; the timestamp, status description, transaction status and voucher id
	/// sit beside body rather than inside it.
	/// </summary>
	[System.Xml.Serialization.XmlRootAttribute("eMobile")]
	[System.Serializable]
	public class OCTOEMobile {

        /// <summary>
        /// Kept as the raw element text; nothing here parses it into a date.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("last_ack_timestamp")]
        public string LastAckTimestamp { get; set; }

		[System.Xml.Serialization.XmlElementAttribute("body", typeof(EVVIVIABody))]
		public EVVIVIABody EVVIVIABody {
			get;
			set;
		}
		
		/// <summary>
		/// StatusDescription and TransactionStatus are public fields rather than properties;
		/// XmlSerializer maps both kinds the same way.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute("statusdescription")]
		public string StatusDescription;
		
		/// <summary>
		/// Parsed as an int during deserialization, so non-numeric text makes the whole read fail,
		/// and a missing element leaves 0.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute("transactionStatus")]
		public int TransactionStatus;

        /// <summary>
        /// The voucherId text stays a string here, while ToEvviviaVoucherDTO parses a voucher's own
        /// IdVoucher element to a long.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("voucherId")]
        public string vocuherID { get; set; }

}
	
	/// <summary>
	/// Every child of body is optional; an absent element leaves its property null, so readers must
	/// check before use.
	/// </summary>
	[System.Serializable]
    public class EVVIVIABody
    {
		#region Properties

		[System.Xml.Serialization.XmlElementAttribute("user", typeof(EVVIVIAUser))]
		public EVVIVIAUser EVVIVIAUser {
			get;
			set;
		}
		
		/// <summary>
		/// Repeated voucher elements sit directly under body, without a wrapper, and fill this
		/// array in document order.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute("voucher", typeof(EVVIVIAVoucher))]
        public EVVIVIAVoucher[] EVVIVIAVoucher {
			get;
			set;
		}
		
		[System.Xml.Serialization.XmlElementAttribute("result", typeof(EVVIVIAResult))]
		public EVVIVIAResult EVVIVIAResult {
			get;
			set;
		}
		
		[System.Xml.Serialization.XmlElementAttribute("terminalData", typeof(EVVIVIATerminalData))]
		public EVVIVIATerminalData EVVIVIATerminalData {
			get;
			set;
		}
		
		[System.Xml.Serialization.XmlElementAttribute("dealerCardRf", typeof(EVVIVIADealerCardRF))]
		public EVVIVIADealerCardRF EVVIVIADealerCardRF {
			get;
			set;
		}
		
		[System.Xml.Serialization.XmlElementAttribute("summary", typeof(EVVIVIASummary))]
		public EVVIVIASummary EVVIVIASummary {
			get;
			set;
		}

		[System.Xml.Serialization.XmlElementAttribute("dealerVds", typeof(EVVIVIADealerVds))]
		public EVVIVIADealerVds EVVIVIADealerVds {
			get;
			set;
		}

		[System.Xml.Serialization.XmlElementAttribute("failureCauses", typeof(EVVIVIAFailureCauses))]
		public EVVIVIAFailureCauses EVVIVIAFailureCauses {
			get;
			set;
		}

		#endregion
    }

	
	[System.Serializable]
	public class Field {
		
		[System.Xml.Serialization.XmlTextAttribute()]
		public string Value {
			get;
			set;
		}
}
	
	[System.Serializable]
	public class EVVIVIAUser {
		#region Properties

		/// <summary>
		/// One entry per damages element, each group carrying its own locale attribute; the same
		/// pattern repeats for documents, damage severities, auto changes and surveys.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute("damages", typeof(EVVIVIADamages))]
		public EVVIVIADamages[] EVVIVIADamages {
			get;
			set;
		}
		
		[System.Xml.Serialization.XmlElementAttribute("documents", typeof(EVVIVIADocuments))]
		public EVVIVIADocuments[] EVVIVIADocuments {
			get;
			set;
		}
		
		[System.Xml.Serialization.XmlElementAttribute("damageSeverities", typeof(EVVIVIADamageSeverities))]
		public EVVIVIADamageSeverities[] EVVIVIADamageSeverities {
			get;
			set;
		}
		
		
		/// <summary>
		/// Bound to the type_autochange element, whose name differs from the class and property
		/// names.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute("type_autochange", typeof(EVVIVIATypeAutoChanges))]
		public EVVIVIATypeAutoChanges[] EVVIVIATypeAutoChanges {
			get;
			set;
		}

		[System.Xml.Serialization.XmlElementAttribute("configuration", typeof(EVVIVIAConfiguration))]
		public EVVIVIAConfiguration EVVIVIAConfiguration {
			get;
			set;
		}
		
		/// <summary>
		/// The element name is matched exactly as written, so the XML must use survery for this
		/// list to fill.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute("survery", typeof(EVVIVIASurvery))]
		public EVVIVIASurvery[] EVVIVIASurvery {
			get;
			set;
		}

		/// <summary>
		/// A plain string from the user's name element, unlike the voucher's Name, which is a
		/// Field.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute("name")]
		public string EVVIVIAInstallerName {
			get;
			set;
		}

		#endregion
	}

	[System.Serializable]
	public class EVVIVIASurvery {

		#region Properties

		[System.Xml.Serialization.XmlAttribute("locale")]
		public string Locale {
			get;
			set;
		}
		
		/// <summary>
		/// Repeated question elements, each with its id and question text as child elements.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute("question", typeof(EVVIVIAQuestion))]
		public EVVIVIAQuestion[] EVVIVIAQuestion {
			get;
			set;
		}

		#endregion
	}

	[System.Serializable]
	public class EVVIVIAQuestion {
		
		#region Properties

		[System.Xml.Serialization.XmlElementAttribute("id")]
		public string Id {
			get;
			set;
		}
		
		[System.Xml.Serialization.XmlElementAttribute("question")]
		public string Question {
			get;
			set;
		}

		#endregion
	}

	
	[System.Serializable]
	public class EVVIVIADamages {
		#region Properties

		[System.Xml.Serialization.XmlAttribute("locale")]
		public string Locale {
			get;
			set;
		}
		
		[System.Xml.Serialization.XmlElementAttribute("damage", typeof(EVVIVIADamage))]
		public EVVIVIADamage[] EVVIVIADamage {
			get;
			set;
		}

		#endregion
}
	
	/// <summary>
	/// Each damage is just text; the locale of its enclosing damages group applies to it.
	/// </summary>
	[System.Serializable]
	public class EVVIVIADamage {
		#region Properties

		[System.Xml.Serialization.XmlTextAttribute()]
		public string Value {
			get;
			set;
		}

		#endregion
}
	
	
	[System.Serializable]
	public class EVVIVIADocuments {

        #region Properties

		[System.Xml.Serialization.XmlAttribute("locale")]
		public string Locale {
			get;
			set;
		}
		
		[System.Xml.Serialization.XmlElementAttribute("document", typeof(EVVIVIADocument))]
		public EVVIVIADocument[] EVVIVIADocument {
			get;
			set;
		}

		#endregion

	}
	
	
	[System.Serializable]
	public class EVVIVIADocument {
		
		#region Properties

		/// <summary>
		/// XmlSerializer reads this as xs:boolean, accepting "true", "false", "1" or "0"; any other
		/// text fails the read, and a missing attribute leaves false.
		/// </summary>
		[System.Xml.Serialization.XmlAttribute("check")]
		public bool Check {
			get;
			set;
		}
		
		/// <summary>
		/// Text content of the document element, held beside the Check attribute.
		/// </summary>
		[System.Xml.Serialization.XmlTextAttribute()]
		public string Value {
			get;
			set;
		}

		#endregion

	}
	

	[System.Serializable]
	public class EVVIVIADamageSeverities {

		#region Properties

		[System.Xml.Serialization.XmlAttribute("locale")]
		public string Locale {
			get;
			set;
		}
		
		/// <summary>
		/// The three levels are fixed, one element each, rather than a list.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute("severityHigh", typeof(Severity))]
		public Severity SeverityHigh {
			get;
			set;
		}
		
		[System.Xml.Serialization.XmlElementAttribute("severityMedium", typeof(Severity))]
		public Severity SeverityMedium {
			get;
			set;
		}
		
		[System.Xml.Serialization.XmlElementAttribute("severityLow", typeof(Severity))]
		public Severity SeverityLow {
			get;
			set;
		}

		#endregion

	}

	[System.Serializable]
	public class Severity {
		#region Properties

		[System.Xml.Serialization.XmlTextAttribute()]
		public string Value {
			get;
			set;
		}

		#endregion

	}


    [System.Serializable]
    public class EVVIVIATypeAutoChanges
    {

        #region Properties

        [System.Xml.Serialization.XmlAttribute("locale")]
        public string Locale
        {
            get;
            set;
        }

        [System.Xml.Serialization.XmlElementAttribute("change", typeof(EVVIVIATypeAutoChange))]
        public EVVIVIATypeAutoChange[] EVVIVIATypeAutoChange
        {
            get;
            set;
        }

        #endregion

    }

    [System.Serializable]
    public class EVVIVIATypeAutoChange
    {
        #region Properties

        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value
        {
            get;
            set;
        }

        #endregion

    }

	
	[System.Serializable]
	public class EVVIVIAConfiguration {
		
		#region Properties
		/// <summary>
		/// Every configuration value, including the interval and the size, arrives as a string;
		/// nothing in this class converts them.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute("diagnosticsPollingInterval")]
		public string diagnosticsPollingInterval {
			get;
			set;
		}
		
		[System.Xml.Serialization.XmlElementAttribute("faq")]
		public string faq {
			get;
			set;
		}
		
		[System.Xml.Serialization.XmlElementAttribute("functionDisable")]
		public string functionDisable {
			get;
			set;
		}
		
		[System.Xml.Serialization.XmlElementAttribute("language")]
		public string language {
			get;
			set;
		}
		
		[System.Xml.Serialization.XmlElementAttribute("photoMaxSize")]
		public string photoMaxSize {
			get;
			set;
		}
		
		#endregion

    }

	
	/// <summary>
	/// Voucher as read from XML plus app-side flags; ToEvviviaVoucherDTO copies its XML fields into
	/// a flat DTO.
	/// </summary>
	[System.Serializable]
	public class EVVIVIAVoucher {
		#region Private members

		/// <summary>
		/// Backing fields for isOffline, isCOV and the disassembly properties below.
		/// </summary>
		private bool _isOffline;

        private bool _isCOV;

        private bool _isDisassembly;
        private int _disassemblyStatusCode;
        private string _disassemblyStatusDescription;

        #endregion

        #region Constructors

        public EVVIVIAVoucher()
        {
            // Field initializers run before this body, so _sottoquadro already exists here. When
            // the XML has no sottoquadro element the "n" default remains; when it has one, the
            // setter replaces the whole Field.
            _sottoquadro.Value = "n";
        }

        #endregion

        #region Properties

        [System.Xml.Serialization.XmlElementAttribute("acc", typeof(Field))]
		public Field Acc {
			get;
			set;
		}
		
		[System.Xml.Serialization.XmlElementAttribute("bb", typeof(Field))]
		public Field Bb {
			get;
			set;
		}
		 
		
		/// <summary>
		/// BitmaskList takes the element's text through its XmlText property; its List stays null
		/// until GenerateBitmaskList is called on it.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute("bitmaskList", typeof(BitmaskList))]
		public BitmaskList BitmaskList {
			get;
			set;
		}
		
		[System.Xml.Serialization.XmlElementAttribute("boxPosition", typeof(Field))]
		public Field BoxPosition {
			get;
			set;
		}

		[System.Xml.Serialization.XmlElementAttribute("cif", typeof(Field))]
		public Field Cif {
			get;
			set;
		}

		[System.Xml.Serialization.XmlElementAttribute("contractState", typeof(Field))]
		public Field ContractState {
			get;
			set;
		}
		
		[System.Xml.Serialization.XmlElementAttribute("contract", typeof(Field))]
		public Field Contract {
			get;
			set;
		}
		
		[System.Xml.Serialization.XmlElementAttribute("gps", typeof(Field))]
		public Field Gps {
			get;
			set;
		}
		
		[System.Xml.Serialization.XmlElementAttribute("gsm", typeof(Field))]
		public Field Gsm {
			get;
			set;
		}
		
		[System.Xml.Serialization.XmlElementAttribute("idContract", typeof(Field))]
		public Field IdContract {
			get;
			set;
		}
		
		[System.Xml.Serialization.XmlElementAttribute("idVoucher", typeof(Field))]
		public Field IdVoucher {
			get;
			set;
		}

		[System.Xml.Serialization.XmlElementAttribute("imei", typeof(Field))]
		public Field Imei {
			get;
			set;
		}
		
		[System.Xml.Serialization.XmlElementAttribute("installationBitmask", typeof(Field))]
		public Field InstallationBitmask {
			get;
			set;
		}
		
		[System.Xml.Serialization.XmlElementAttribute("installationBitmaskDesiderata", typeof(Field))]
		public Field InstallationBitmaskDesiderata {
			get;
			set;
		}

        [System.Xml.Serialization.XmlElementAttribute("link_anchor_dispositivo", typeof(Field))]
        public Field Link_anchor_dispositivo {
			get;
			set;
		}
		
		[System.Xml.Serialization.XmlElementAttribute("name", typeof(Field))]
		public Field Name {
			get;
			set;
		}
		
		[System.Xml.Serialization.XmlElementAttribute("plate", typeof(Field))]
		public Field Plate {
			get;
			set;
		}
		
		[System.Xml.Serialization.XmlElementAttribute("signature", typeof(Field))]
		public Field Signature {
			get;
			set;
		}

        [System.Xml.Serialization.XmlElementAttribute("surname", typeof(Field))]
        public Field Surname
        {
            get;
            set;
        }
		
		[System.Xml.Serialization.XmlElementAttribute("terminalState", typeof(Field))]
		public Field TerminalState {
			get;
			set;
		}
		
		[System.Xml.Serialization.XmlElementAttribute("vehicleColor", typeof(Field))]
		public Field VehicleColor {
			get;
			set;
		}
		
		[System.Xml.Serialization.XmlElementAttribute("vehicleMake", typeof(Field))]
		public Field VehicleMake {
			get;
			set;
		}
		
		[System.Xml.Serialization.XmlElementAttribute("vehicleModel", typeof(Field))]
		public Field VehicleModel {
			get;
			set;
		}
		
		[System.Xml.Serialization.XmlElementAttribute("vin", typeof(Field))]
		public Field Vin {
			get;
			set;
		}

        /// <summary>
        /// Initialized here so that the constructor can set its Value.
        /// </summary>
        private Field _sottoquadro = new Field();
        [System.Xml.Serialization.XmlElementAttribute("sottoquadro", typeof(Field))]
        public Field Sottoquadro
        {
            get
            {
                return _sottoquadro;
            }

            set
            {
                _sottoquadro = value;
            }
        }

        /// <summary>
        /// These flags and the disassembly status carry no XmlElement attribute, but as public
        /// read-write properties XmlSerializer still reads and writes them under their property
        /// names.
        /// </summary>
        public bool isOffline {
			get {
				return _isOffline;
			}
			set {
				_isOffline = value;
			}
		}

        public bool isCOV
        {
            get
            {
                return _isCOV;
            }
            set
            {
                _isCOV = value;
            }
        }
        public bool IsDisassembly
        {
            get
            {
                return _isDisassembly;
            }

            set
            {
                _isDisassembly = value;
            }
        }

        public int DisassemblyStatusCode
        {
            get
            {
                return _disassemblyStatusCode;
            }

            set
            {
                _disassemblyStatusCode = value;
            }
        }

        public string DisassemblyStatusDescription
        {
            get
            {
                return _disassemblyStatusDescription;
            }

            set
            {
                _disassemblyStatusDescription = value;
            }
        }

		#endregion

        #region Class methods

        /// <summary>
        /// Flattens the voucher into a DTO of plain strings: each Field becomes its Value, a
        /// missing one becomes an empty string, and BitmaskList becomes its raw comma-separated
        /// text. IdVoucher defaults to "0" and goes through long.Parse, so "123" gives 123, a
        /// missing element gives 0, and non-numeric text throws FormatException. Sottoquadro and
        /// the flags are not copied. The argument must not be null.
        /// </summary>
        public static EVVIVIAVoucherDTO ToEvviviaVoucherDTO(EVVIVIAVoucher evviviaVoucher)
        {
            return new EVVIVIAVoucherDTO
            {
                Acc = EvviviaFieldValue(evviviaVoucher.Acc),
                Bb = EvviviaFieldValue(evviviaVoucher.Bb),
                BitmaskList = evviviaVoucher.BitmaskList != null ? evviviaVoucher.BitmaskList.StringValue : string.Empty,
                BoxPosition = EvviviaFieldValue(evviviaVoucher.BoxPosition),
                Cif = EvviviaFieldValue(evviviaVoucher.Cif),
                Contract = EvviviaFieldValue(evviviaVoucher.Contract),
                ContractState = EvviviaFieldValue(evviviaVoucher.ContractState),
                Gps = EvviviaFieldValue(evviviaVoucher.Gps),
                Gsm = EvviviaFieldValue(evviviaVoucher.Gsm),
                IdContract = EvviviaFieldValue(evviviaVoucher.IdContract),
                IdVoucher = long.Parse(EvviviaFieldValue(evviviaVoucher.IdVoucher, "0")),
                Imei = EvviviaFieldValue(evviviaVoucher.Imei),
                InstallationBitmask = EvviviaFieldValue(evviviaVoucher.InstallationBitmask),
                InstallationBitmaskDesiderata = EvviviaFieldValue(evviviaVoucher.InstallationBitmaskDesiderata),
                Link_anchor_dispositivo = EvviviaFieldValue(evviviaVoucher.Link_anchor_dispositivo),
                Name = EvviviaFieldValue(evviviaVoucher.Name),
                Plate = EvviviaFieldValue(evviviaVoucher.Plate),
                Signature = EvviviaFieldValue(evviviaVoucher.Signature),
                Surname = EvviviaFieldValue(evviviaVoucher.Surname),
                TerminalState = EvviviaFieldValue(evviviaVoucher.TerminalState),
                VehicleColor = EvviviaFieldValue(evviviaVoucher.VehicleColor),
                VehicleMake = EvviviaFieldValue(evviviaVoucher.VehicleMake),
                VehicleModel = EvviviaFieldValue(evviviaVoucher.VehicleModel),
                Vin = EvviviaFieldValue(evviviaVoucher.Vin)
            };
        }

        static string EvviviaFieldValue(Field field)
        {
            return EvviviaFieldValue(field, string.Empty);
        }

        /// <summary>
        /// The default applies only when the Field itself is null; a Field whose Value is null
        /// returns null, which long.Parse then rejects with ArgumentNullException.
        /// </summary>
        static string EvviviaFieldValue(Field field, string defaultValue)
        {
            string result = defaultValue;
            if (field != null)
            {
                result = field.Value;
            }

            return result;
        }

        #endregion
    }

	
	/// <summary>
	/// Result block; it repeats the bitmask fields and BitmaskList under the same element names as
	/// the voucher, alongside more readings kept as text Fields.
	/// </summary>
	[System.Serializable]
	public class EVVIVIAResult {
		#region Properties

		[System.Xml.Serialization.XmlElementAttribute("installationBitmask", typeof(Field))]
		public Field EVVIVIAInstallationBitmask {
			get;
			set;
		}
		
		[System.Xml.Serialization.XmlElementAttribute("installationBitmaskDesiderata", typeof(Field))]
		public Field EVVIVIAInstallationBitmaskDesiderata {
			get;
			set;
		}
		
		[System.Xml.Serialization.XmlElementAttribute("accX", typeof(Field))]
		public Field AccX {
			get;
			set;
		}
		
		[System.Xml.Serialization.XmlElementAttribute("accY", typeof(Field))]
		public Field AccY {
			get;
			set;
		}
		
		[System.Xml.Serialization.XmlElementAttribute("accZ", typeof(Field))]
		public Field AccZ {
			get;
			set;
		}
		
		/// <summary>
		/// A separate BitmaskList instance from the voucher's; GenerateBitmaskList must be called
		/// on this one before its List is used.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute("bitmaskList", typeof(BitmaskList))]
		public BitmaskList BitmaskList {
			get;
			set;
		}
		
		[System.Xml.Serialization.XmlElementAttribute("gsmLevel", typeof(Field))]
		public Field GsmLevel {
			get;
			set;
		}
		
		[System.Xml.Serialization.XmlElementAttribute("latitude", typeof(Field))]
		public Field Latitude {
			get;
			set;
		}
		
		[System.Xml.Serialization.XmlElementAttribute("longitude", typeof(Field))]
		public Field Longitude {
			get;
			set;
		}
		
		[System.Xml.Serialization.XmlElementAttribute("navigationType", typeof(Field))]
		public Field NavigationType {
			get;
			set;
		}
		
		/// <summary>
		/// Bound to satInUse; the property name's casing differs, but only the element name matters
		/// for the XML.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute("satInUse", typeof(Field))]
		public Field SatInUSe {
			get;
			set;
		}
		
		[System.Xml.Serialization.XmlElementAttribute("satInView", typeof(Field))]
		public Field SatInView {
			get;
			set;
		}
		
		[System.Xml.Serialization.XmlElementAttribute("speed", typeof(Field))]
		public Field Speed {
			get;
			set;
		}
		
		[System.Xml.Serialization.XmlElementAttribute("statoOperativo", typeof(Field))]
		public Field StatoOperativo {
			get;
			set;
		}
		
		[System.Xml.Serialization.XmlElementAttribute("statoSistema", typeof(Field))]
		public Field StatoSistema {
			get;
			set;
		}
		
		[System.Xml.Serialization.XmlElementAttribute("storeTime", typeof(Field))]
		public Field StoreTime {
			get;
			set;
		}
		
		[System.Xml.Serialization.XmlElementAttribute("terminalResponse", typeof(Field))]
		public Field TerminalResponse {
			get;
			set;
		}
		
		[System.Xml.Serialization.XmlElementAttribute("time", typeof(Field))]
		public Field Time {
			get;
			set;
		}
		
		[System.Xml.Serialization.XmlElementAttribute("version", typeof(Field))]
		public Field Version {
			get;
			set;
		}
		
		[System.Xml.Serialization.XmlElementAttribute("quadroNextState", typeof(Field))]
		public Field QuadroNextState {
			get;
			set;
		}
		#endregion

}


	
	[System.Serializable]
	public class EVVIVIATerminalData {

        #region Constructors

        /// <summary>
        /// Same default as the voucher: Sottoquadro's Value starts as "n" and keeps it unless the
        /// XML supplies a sottoquadro element.
        /// </summary>
        public EVVIVIATerminalData()
        {
            _sottoquadro.Value = "n";
        }

        #endregion

        #region Properties
        [System.Xml.Serialization.XmlElementAttribute("acc", typeof(Field))]
		public Field Acc {
			get;
			set;
		}
		
		[System.Xml.Serialization.XmlElementAttribute("bb", typeof(Field))]
		public Field Bb {
			get;
			set;
		}
		
		[System.Xml.Serialization.XmlElementAttribute("gps", typeof(Field))]
		public Field Gps {
			get;
			set;
		}
		
		[System.Xml.Serialization.XmlElementAttribute("gsm", typeof(Field))]
		public Field Gsm {
			get;
			set;
		}
		
		[System.Xml.Serialization.XmlElementAttribute("imei", typeof(Field))]
		public Field Imei {
			get;
			set;
		}
		
		/// <summary>
		/// Reads the same link_anchor_dispositivo element as the voucher, under a different
		/// property name.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute("link_anchor_dispositivo", typeof(Field))]
		public Field LinkAnchorDispositivo {
			get;
			set;
		}
		
		private Field _sottoquadro = new Field();
		[System.Xml.Serialization.XmlElementAttribute("sottoquadro", typeof(Field))]
		public Field Sottoquadro {
			get {
				return _sottoquadro;
			}
			set {
				_sottoquadro = value;
			}
		}
		#endregion

}
	
	
	/// <summary>
	/// Summary block of client and dealer contact details plus an image, each a text Field.
	/// </summary>
	[System.Serializable]
	public class EVVIVIASummary {

		#region Properties
		[System.Xml.Serialization.XmlElementAttribute("clientAddress", typeof(Field))]
		public Field ClientAddress {
			get;
			set;
		}
		
		[System.Xml.Serialization.XmlElementAttribute("clientContact", typeof(Field))]
		public Field ClientContact {
			get;
			set;
		}
		
		[System.Xml.Serialization.XmlElementAttribute("clientEmail", typeof(Field))]
		public Field ClientEmail {
			get;
			set;
		}
		
		[System.Xml.Serialization.XmlElementAttribute("clientPhone", typeof(Field))]
		public Field ClientPhone {
			get;
			set;
		}
		
		[System.Xml.Serialization.XmlElementAttribute("clientVat", typeof(Field))]
		public Field ClientVat {
			get;
			set;
		}
		
		[System.Xml.Serialization.XmlElementAttribute("dealerAddress", typeof(Field))]
		public Field DealerAddress {
			get;
			set;
		}
		
		[System.Xml.Serialization.XmlElementAttribute("dealerContact", typeof(Field))]
		public Field DealerContact {
			get;
			set;
		}

		[System.Xml.Serialization.XmlElementAttribute("dealerPhone", typeof(Field))]
		public Field DealerPhone {
			get;
			set;
		}
		/// <summary>
		/// The image element's text is stored as-is; nothing in this class decodes it.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute("image", typeof(Field))]
		public Field ImageBase64 {
			get;
			set;
		}

		#endregion
    }


	// ====================FAILURE CAUSES ELEMENTS==========================
	
	public class EVVIVIAFailureCauses
	{

		#region Properties
		/// <summary>
		/// Nested repeat: the body's failureCauses element holds further failureCauses elements,
		/// each read as one FailureCause.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute("failureCauses", typeof(FailureCause))]
		public FailureCause[] FailureCauses
		{
			get;
			set;
		}
		#endregion
	}

	/// <summary>
	/// FailureCause, FailureCauseLabel and EVVIVIAFailureCauses lack [Serializable], which
	/// XmlSerializer does not need.
	/// </summary>
	public class FailureCause
	{
	
		#region Properties
		/// <summary>
		/// Repeated failureCauseLabelList elements, each holding one label in one locale.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute("failureCauseLabelList", typeof(FailureCauseLabel))]
		public FailureCauseLabel[] FailureCauseLabelList
		{
			get;
			set;
		}


		/// <summary>
		/// Parsed as an int, so a non-numeric id fails the read.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute("id")]
		public int Id
		{
			get;
			set;
		}

		#endregion
	}

	public class FailureCauseLabel
	{

		#region Properties
		[System.Xml.Serialization.XmlElementAttribute("label")]
		public string Label
		{
			get;
			set;
		}


		/// <summary>
		/// Locale here is a child element, not an attribute as in the damages, documents and survey
		/// groups.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute("locale")]
		public string Locale
		{
			get;
			set;
		}

		#endregion
	}
