// Stands in for the scene files (.unity) and prefabs that Unity would load: per scene name, the objects of
// the scene and the values that the code shows a scene must give; the rest is filled as Unity's serializer
// would leave a loaded scene (see BuildScene).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes {
	/// <summary>
	/// Player.Start loads this scene first.
	/// </summary>
	public const string FIRST = "LoginScene";
	/// <summary>
	/// Name of the holder object; the Main table lists it as a plain line, so it becomes a
	/// parentless object that is never activated.
	/// </summary>
	const string PREFABS = "Prefabs";

	// One entry a string. Object: "name [< parent] [#tag] [@x,y,w,h] [^px,py] [: Component ...]" (@ = world
	// position and size of its RectTransform, ^ = pivot (0,0: position is the lower left corner, as the
	// vehicle images have it, so that their children's local positions are image coordinates); children of
	// "Prefabs" are prefab templates, never awake). Value:
	// "name[,name...].member = value" (value: a literal, null, or object names, comma separated for arrays).
	// Event wiring: "name[,name...].event += object.member", a persistent call of the event to the public method
	// or property setter of the object's component that has it.
	// An unset field named like an object below the component's GameObject points at it.
	static readonly Dictionary<string, string[]> tables = new Dictionary<string, string[]> {
		{ "LoginScene", new[] {
			"ServicesManager : ServicesManager", "ServicesManager.isStaticInstance = true",
			"DBManager : DBManager EasySQLiteManager", "DBManager.dataBaseFileName = EvviviaMobileInstallerDB.db",
			"DBManager.refreshSetting = OnlyNotExist",
			"SceneManager : SceneManager", "SceneManager.DEBUG = false", "SceneManager.loadingPrefab = Loading",
			"LanguageLoader : LanguageLoader",
			"DaemonController : Daemon ServicesManager", "DaemonController.isStaticInstance = false", "DaemonController.listener = null",
			"Canvas @512,384,1024,768 : Canvas",
			"Login < Canvas : LoginScene CanvasGroup", "Login.DEBUG = false",
			"lblUsername < Login : Text WordSelector", "lblUsername.page = pageLogin", "lblUsername.field = fld_username",
			"lblPassword < Login : Text WordSelector", "lblPassword.page = pageLogin", "lblPassword.field = fld_password",
			"lblUsername,lblPassword.inputField = null",
			"Loading < Canvas : LoadingScript Animator",
			"Alert < Canvas : AlertDialog CanvasGroup",
			"YesNo < Canvas : YesNoDialog CanvasGroup",
			"Quit < Canvas : ApplicationQuitScript",
		} },
		{ "Main", new[] {
			"Canvas @512,384,1024,768 : Canvas",
			"Loading < Canvas : LoadingScript Animator",
			"Alert < Canvas : AlertDialog CanvasGroup",
			"YesNo < Canvas : YesNoDialog CanvasGroup",
			"TopBar < Canvas : TopBar",
			"ProceedButton < TopBar : ProceedScript Button", "TopBar.btProceed = ProceedButton",
			"LoadingScript < TopBar : LoadingScript Animator", "TopBar.loadingIndicator = LoadingScript",
			"slider < TopBar : Slider", "btBackToSearchVoucher < TopBar : Button", "title < TopBar : Text",
			"Sync < TopBar : SyncButtonScript Button",
			"Menu < Canvas : SceneHelp SceneSettings SceneVDS GoOffline",
			"VoucherInfo < Canvas : VoucherInformation",
			"Pdf < Canvas : PDFFileViewer",
			"Quit < Canvas : ApplicationQuitScript",
			"Search < Canvas : SearchVoucher", "Search.prefabResultRow = ResultRow",
			"ForceDisassembly < Canvas : SearchVoucherToDisassembly CanvasGroup",
			"Documents < Canvas : DocumentCheck SendDocumentCheck", "Documents.prefabResultRowDocumentCheck = DocRow",
			"DocAbort < Documents : BtAbortScript Button",
			"Damages < Canvas : VehicleCheckDamagesPanel SendVehicleCheckDamages", "Damages.prefabVehicleDamagePopup = DamagePopup",
			"boxAutoPanel < Damages @134,0,756,768 ^0,0 : Image", "CircleContainer < boxAutoPanel",
			"DamageAbort < Damages : BtAbortScript Button",
			"Modifications < Canvas : VehicleModificationCheck SendVehicleModification",
			"Modifications.prefabResultRowVehicleModification = ModRow",
			"ModAbort < Modifications : BtAbortScript Button",
			"Signature < Canvas : SignaturePanel SendSignature",
			"signatureDealer < Signature @256,400,480,300 : UILineRenderer",
			"signatureClient < Signature @768,400,480,300 : UILineRenderer",
			"signatureDealer,signatureClient.targetGameObjects = Signature",
			"Association < Canvas : OBUAssociationPanel SendOBUAssociation ScanBarcodeSplitter",
			"txtImei < Association : InputField", "imeiText < txtImei : Text",
			"txtSerialNumber < Association : InputField", "serialText < txtSerialNumber : Text",
			"Association.imeiField = txtImei", "Association.serialNumberField = txtSerialNumber",
			"txtImei.textComponent = imeiText", "txtSerialNumber.textComponent = serialText",
			"Position < Canvas : OBUPositionPanel SendOBUPosition",
			"background_img < Position @128,135,768,530 ^0,0 : Image", "Position.background_rt = background_img",
			"ColliderInside < background_img @512,450,300,200 : BoxCollider2D",
			"ColliderOutside < background_img @512,250,600,100 : BoxCollider2D",
			"Position.insideCollider2D = ColliderInside", "Position.outsideCollider2D = ColliderOutside",
			"Obu_Terminal < background_img @200,60,60,60 : OBU_Items DragAndDrop BoxCollider2D",
			"Obu_Accelerometer < background_img @400,60,60,60 : OBU_Items DragAndDrop BoxCollider2D",
			"Obu_GSM < background_img @600,60,60,60 : OBU_Items DragAndDrop BoxCollider2D",
			"Obu_GPS < background_img @800,60,60,60 : OBU_Items DragAndDrop BoxCollider2D",
			"Obu_Terminal,Obu_Accelerometer,Obu_GSM,Obu_GPS.boxAuto = background_img",
			"Obu_Terminal,Obu_Accelerometer,Obu_GSM,Obu_GPS.OBUPositionPanel = Position",
			"Position.obu_terminal = Obu_Terminal", "Position.obu_accelerometer = Obu_Accelerometer",
			"Position.obu_gsm = Obu_GSM", "Position.obu_gps = Obu_GPS",
			"takeNote < Position : TakeNote", "takeNote.targetGameObjects = Position",
			"Diagnostic < Canvas : OBUDiagnosticPanel OBUDiagnosticInformations", "DiagSend < Diagnostic : SendOBUDiagnostic",
			"ChangeVehicle < Canvas : ChangeVehicleDataPanel SendChangeVehicle",
			"txtKmCar < ChangeVehicle : InputField", "ChangeVehicle.kmCar = txtKmCar",
			"Survey < Canvas : SurveryPanel SendSurvery", "Survey.prefabResultRowSurvery = SurveyRow",
			"CardRF < Canvas : CardRFPanel SendCardRF", "CardRF.cardRFPrefab = CardRow",
			"Disassembly < Canvas : DisassemblyPanel SendDisassembly",
			"DisSignature < Canvas : DisassembySignaturePanel SendDisassemblySignature",
			"dealerSignature < DisSignature @256,400,480,300 : UILineRenderer",
			"clientSignature < DisSignature @768,400,480,300 : UILineRenderer",
			"dealerSignature,clientSignature.targetGameObjects = DisSignature",
			"CIF < Canvas : CifSceneScript CanvasGroup Animator LocationServiceScript",
			"cifTimer < CIF : CifNoShowTimer",
			"panelToggleGroupScript < CIF : PanelToggleGroupScript ToggleGroup",
			"CIF.checkSelectPanel = panelToggleGroupScript", "CIF.toogleNoShow = toggleNoShow",
			"toggleNoFailure < panelToggleGroupScript : Toggle",
			"toggleNoShow < panelToggleGroupScript : Toggle CifType CifImageType",
			"toggleDocument < panelToggleGroupScript : Toggle CifType",
			"toggleDamage < panelToggleGroupScript : Toggle CifType CifImageType",
			"toggleTuning < panelToggleGroupScript : Toggle CifType CifImageType",
			"toggleInstallationFail < panelToggleGroupScript : Toggle CifType CifImageType",
			"toggleEngineerRisk < panelToggleGroupScript : Toggle CifType CifImageType",
			"toggleClientUnwilled < panelToggleGroupScript : Toggle CifType CifImageType",
			"toggleNoFailure,toggleNoShow,toggleDocument,toggleDamage,toggleTuning,toggleInstallationFail,toggleEngineerRisk,toggleClientUnwilled.group = panelToggleGroupScript",
			"toggleNoShow.type = NoShow", "toggleNoShow.imageType = NoShow", "toggleDocument.type = NoDocument",
			"toggleDamage.type = VehicleTooDamaged", "toggleDamage.imageType = VehicleTooDamage",
			"toggleTuning.type = VehicleModified", "toggleTuning.imageType = ModifiedVehicle",
			"toggleInstallationFail.type = InstallationFail", "toggleInstallationFail.imageType = InstallationFail",
			"toggleEngineerRisk.type = EngineerRisk", "toggleEngineerRisk.imageType = EngineerRisk",
			"toggleClientUnwilled.type = ClientUnwilled", "toggleClientUnwilled.imageType = ClientUnwilled",
			"toggleNoFailure,toggleNoShow,toggleDocument,toggleDamage,toggleTuning,toggleInstallationFail,toggleEngineerRisk,toggleClientUnwilled.onValueChanged += ProceedButton.interactable",
			"toggleNoShow.onValueChanged += cifTimer.CallInvokeRepeating",
			"Form < CIF", "CIF.panels = Form",
			"documentProviderToggleGroup < Form : ToggleGroup",
			"vehicleOSF < documentProviderToggleGroup : Toggle CifImageType", "vehicleOSR < documentProviderToggleGroup : Toggle CifImageType",
			"rndNSF < documentProviderToggleGroup : Toggle CifImageType", "vehicleNSR < documentProviderToggleGroup : Toggle CifImageType",
			"vehicleOSF,vehicleOSR,rndNSF,vehicleNSR.group = documentProviderToggleGroup",
			"vehicleOSF.imageType = VehicleOSF", "vehicleOSR.imageType = VehicleOSR",
			"rndNSF.imageType = VehicleNSF", "vehicleNSR.imageType = VehicleNSR",
			"checkCounterpart < Form : Toggle CifDocCode", "checkCounterpart.docCode = DL_COUNT",
			"checkPhotocard < Form : Toggle CifDocCode", "checkPhotocard.docCode = DL_PHOTOCARD",
			"checkV5c < Form : Toggle CifDocCode", "checkV5c.docCode = V5C_LOG",
			"checkCounterpart_1 < Form : Toggle CifDocCode", "checkCounterpart_1.docCode = DL_COUNT_1",
			"checkCounterpart_2 < Form : Toggle CifDocCode", "checkCounterpart_2.docCode = DL_COUNT_2",
			"checkCounterpart_3 < Form : Toggle CifDocCode", "checkCounterpart_3.docCode = DL_COUNT_3",
			"checkCounterpart_4 < Form : Toggle CifDocCode", "checkCounterpart_4.docCode = DL_COUNT_4",
			"checkProofNoClaim < Form : Toggle CifDocCode", "checkProofNoClaim.docCode = NO_CLAIMS",
			"checkVehicleMot < Form : Toggle CifDocCode", "checkVehicleMot.docCode = V_MOT",
			"cifPhoto < Form : TakePhoto", "cifNote < Form : TakeNote",
			"CIF.photos = cifPhoto", "CIF.notes = cifNote", "cifPhoto,cifNote.targetGameObjects = CIF",
			"panelSignatureDealer < CIF", "dealerLineRenderer < panelSignatureDealer @256,120,480,200 : UILineRenderer",
			"panelSignatureClient < CIF", "clientLineRenderer < panelSignatureClient @768,120,480,200 : UILineRenderer",
			"dealerLineRenderer,clientLineRenderer.targetGameObjects = CIF",
			// After the panels: their Start (registration, lists) runs before PanelSwitch.Start shows the search.
			"MainPanel < Canvas #MainPanelTag : PanelSwitch Animator", "MainPanel.canvas = Canvas", "MainPanel.CIFPanel = CIF",
			"takeNote,cifNote,docNote,modNote,damageNote.noteDialogPrefab = NoteDialog",
			PREFABS,
			"ResultRow < Prefabs : ResultRowSearchVoucher",
			"DocRow < Prefabs : LabelRefDocumentCheck", "docTarget < DocRow : TargetNotePhoto",
			"docNote < DocRow : TakeNote", "docPhoto < DocRow : TakePhoto", "docNote,docPhoto.targetGameObjects = docTarget",
			"ModRow < Prefabs : LabelRefVehicleModification", "modTarget < ModRow : TargetNotePhoto",
			"modNote < ModRow : TakeNote", "modPhoto < ModRow : TakePhoto", "modNote,modPhoto.targetGameObjects = modTarget",
			"DamagePopup < Prefabs : VehicleDamagePopup CheckDamagesPrefab CanvasGroup", "DamagePopup.popup = DamagePopup",
			"targetDamageInformation < DamagePopup : TargetDamageInformation", "damageTarget < DamagePopup : TargetNotePhoto",
			"damagePhoto < DamagePopup : TakePhoto", "damageNote < DamagePopup : TakeNote",
			"damagePhoto.targetGameObjects = DamagePopup", "damageNote.targetGameObjects = damageTarget",
			"DamagePopup.targetGameObjects = targetDamageInformation",
			"circle < DamagePopup : Image", "circleText < circle : Text", "targetDamageInformation.point = circle",
			"DamageListPanel < DamagePopup : ScrollRect", "damageContent < DamageListPanel : ToggleGroup",
			"SeverityListPanel < DamagePopup : ScrollRect", "severityContent < SeverityListPanel : ToggleGroup",
			"DamageListPanel.content = damageContent", "SeverityListPanel.content = severityContent",
			"DamagePopup.prefabResultRowVehicleDamage = DamageRow", "DamagePopup.prefabResultRowVehicleSeverities = SeverityRow",
			"DamageRow < Prefabs : Toggle LabelRefVehicleDamage SetDamage", "labelNameDamage < DamageRow : Text",
			"DamageRow.onValueChanged += DamageRow.changeDamage", "SeverityRow.onValueChanged += SeverityRow.changeSeverity",
			"SeverityRow < Prefabs : Toggle Image LabelRefVehicleDamage setSeverity",
			"severityCheck < SeverityRow : Image", "severityLabel < SeverityRow : Text",
			"SeverityRow.graphic = severityCheck", "SeverityRow.labelNameDamage = severityLabel",
			"SurveyRow < Prefabs : LabelRefSurvery",
			"CardRow < Prefabs : CardRFRow",
			"NoteDialog < Prefabs : NoteDialogBox",
		} },
		{ "HelpScene", new[] {
			"Canvas @512,384,1024,768 : Canvas",
			"Help < Canvas : HelpPanel SceneHelp", "loading < Help : LoadingScript Animator",
			"WebView < Canvas @512,334,1024,668 : WebViewLoader",
			"Back < Canvas : SceneLoadPrevious", "Back.useEscapeKey = true",
		} },
		{ "SettingsScene", new[] {
			"Canvas @512,384,1024,768 : Canvas",
			"Settings < Canvas : SettingsPanel SceneSettings SystemLanguageSetter SystemInfoSetter",
			"loading < Settings : LoadingScript Animator",
			"lblLanguage < Settings : Text WordSelector", "lblLanguage.page = pageLogin", "lblLanguage.field = fld_username",
			"lblLanguage.inputField = null",
			"Back < Canvas : SceneLoadPrevious", "Back.useEscapeKey = true",
		} },
		{ "VDSScene", new[] {
			"Canvas @512,384,1024,768 : Canvas",
			"VDS < Canvas : VDSPanel SceneVDS VehicleDataSheetWebView", "loading < VDS : LoadingScript Animator",
			"WebView < Canvas @512,334,1024,668 : WebViewLoader",
			"Back < Canvas : SceneLoadPrevious", "Back.useEscapeKey = true",
		} },
	};

	/// <summary>
	/// Assembly of the game's scripts; only its components are filled, and only its component types
	/// are resolved through Instance.
	/// </summary>
	static readonly Assembly app = typeof(LoginScene).Assembly;
	/// <summary>
	/// Short type name to type, filled on the first FindType call.
	/// </summary>
	static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
	// GameObjects holding prefab templates; what lies below them is not part of a scene.
	static readonly HashSet<GameObject> holders = new HashSet<GameObject>();

	/// <summary>
	/// Engine types are indexed before app types, so when a script shares a short name with a Unity
	/// type, the script wins; lookups are case-sensitive.
	/// </summary>
	public static Type FindType(string name) {
		if (types.Count == 0) {
			foreach (Type t in typeof(GameObject).Assembly.GetTypes().Concat(app.GetTypes())) {
				if (t.IsPublic) {
					types[t.Name] = t;
				}
			}
		}
		Type type;
		if (!types.TryGetValue(name, out type)) {
			throw new ArgumentException("unknown type " + name);
		}
		return type;
	}

	public static GameObject GameObjectOf(object o) {
		return o is Component ? ((Component)o).gameObject : o as GameObject;
	}

	/// <summary>
	/// Starts at the object itself, so a holder counts as a template too.
	/// </summary>
	public static bool IsTemplate(GameObject go) {
		for (Transform t = go.transform; t != null; t = t.parent) {
			if (holders.Contains(t.gameObject)) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Builds add holders without ever removing them, so they pile up across scene loads until this
	/// is called.
	/// </summary>
	public static void Clear() {
		holders.Clear();
	}

	/// <summary>
	/// The literal "null" means null for every type, so a string field can never be set to the text
	/// "null"; enums match ignoring case, and other types go through Convert with invariant
	/// culture, for example "0.5" to float.
	/// </summary>
	public static object Parse(string value, Type type) {
		if (value == "null") {
			return null;
		}
		if (type == typeof(string)) {
			return value;
		}
		if (type.IsEnum) {
			return Enum.Parse(type, value, true);
		}
		return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// DeclaredOnly on each type in the base chain is used because a private field of a base class
	/// is not returned when searching from the derived type. At each level a field wins over a
	/// property.
	/// </summary>
	public static MemberInfo Member(Type type, string name) {
		for (; type != null; type = type.BaseType) {
			const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;
			MemberInfo m = (MemberInfo)type.GetField(name, flags) ?? type.GetProperty(name, flags);
			if (m != null) {
				return m;
			}
		}
		return null;
	}

	/// <summary>
	/// Accepts only fields and properties; any other member kind fails the cast.
	/// </summary>
	public static Type MemberType(MemberInfo m) {
		return m is FieldInfo ? ((FieldInfo)m).FieldType : ((PropertyInfo)m).PropertyType;
	}

	public static object Get(object target, MemberInfo m) {
		return m is FieldInfo ? ((FieldInfo)m).GetValue(target) : ((PropertyInfo)m).GetValue(target);
	}

	public static void Set(object target, MemberInfo m, object value) {
		if (m is FieldInfo) {
			((FieldInfo)m).SetValue(target, value);
		} else {
			((PropertyInfo)m).SetValue(target, value);
		}
	}

	/// <summary>
	/// Also treats destroyed Unity objects, which are not reference-null, as unset.
	/// </summary>
	static bool IsUnset(object value) {
		return value == null || (value is UnityEngine.Object && (UnityEngine.Object)value == null);
	}

	/// <summary>
	/// One Build per scene load; its lookup tables exist only for that load.
	/// </summary>
	class Build {
		/// <summary>
		/// Object name to GameObject; a later line with the same name replaces the earlier entry.
		/// Placeholders are never added here.
		/// </summary>
		readonly Dictionary<string, GameObject> named = new Dictionary<string, GameObject>();
		/// <summary>
		/// Every GameObject made by this build, in creation order, placeholders included.
		/// </summary>
		readonly List<GameObject> created = new List<GameObject>();
		/// <summary>
		/// Only the components added through Add; components that AddComponent adds on its own are
		/// not listed, so every lookup through Components misses them.
		/// </summary>
		readonly Dictionary<GameObject, List<Component>> components = new Dictionary<GameObject, List<Component>>();
		/// <summary>
		/// For objects below a holder, the prefab root they belong to; scene objects map to null.
		/// </summary>
		readonly Dictionary<GameObject, GameObject> templateOf = new Dictionary<GameObject, GameObject>();
		/// <summary>
		/// (component, member) pairs written by the table, which Fill must leave alone.
		/// </summary>
		readonly HashSet<(Component, string)> set = new HashSet<(Component, string)>();
		/// <summary>
		/// One placeholder child per (owner, field name).
		/// </summary>
		readonly Dictionary<(GameObject, string), GameObject> placeholders = new Dictionary<(GameObject, string), GameObject>();
		/// <summary>
		/// Parentless objects; they stay inactive until the end of Run.
		/// </summary>
		readonly List<GameObject> roots = new List<GameObject>();

		/// <summary>
		/// Objects are created first, so value lines may name objects declared further down
		/// (noteDialogPrefab = NoteDialog appears before NoteDialog exists). Then come table
		/// values, then serializer defaults, then the Button and Toggle extras, and only then are
		/// roots activated, once every reference is wired.
		/// </summary>
		public void Run(string scene) {
			string[] table;
			if (!tables.TryGetValue(scene, out table)) {
				throw new ArgumentException("no scene " + scene);
			}
			List<string> values = new List<string>();
			foreach (string line in table) {
				// Object lines never contain " = " or " += ", so that is enough to sort the lines.
				if (line.Contains(" = ") || line.Contains(" += ")) {
					values.Add(line);
				} else {
					CreateObject(line);
				}
			}
			foreach (string line in values) {
				Assign(line);
			}
			// Snapshots are taken because Fill can create placeholders; those made here are not
			// filled themselves, but the next pass takes a new snapshot and gives them Defaults.
			foreach (GameObject go in created.ToList()) {
				// Unity's own components keep their constructed values; only script components are
				// filled.
				foreach (Component c in Components(go).Where(c => c.GetType().Assembly == app).ToList()) {
					Fill(c);
				}
			}
			foreach (GameObject go in created.ToList()) {
				Defaults(go);
			}
			foreach (GameObject root in roots) {
				// The holder root stays inactive, so templates never run.
				if (!holders.Contains(root)) {
					root.SetActive(true);
				}
			}
		}

		/// <summary>
		/// A direct child of a holder becomes its own template root, and deeper children take their
		/// parent's template: "DocRow &lt; Prefabs" maps DocRow to DocRow, and "docTarget &lt;
		/// DocRow" maps docTarget to DocRow.
		/// </summary>
		GameObject NewObject(string name, GameObject parent) {
			GameObject go = new GameObject(name);
			if (parent == null) {
				go.SetActive(false);
				roots.Add(go);
			} else {
				go.transform.SetParent(parent.transform);
				GameObject template;
				templateOf.TryGetValue(parent, out template);
				templateOf[go] = holders.Contains(parent) ? go : template;
			}
			created.Add(go);
			components[go] = new List<Component>();
			return go;
		}

		Component Add(GameObject go, Type type) {
			Component c = go.AddComponent(type);
			components[go].Add(c);
			return c;
		}

		/// <summary>
		/// The name is the first word before ':'; "&lt; parent" must name an object already
		/// created, or the dictionary lookup throws.
		/// </summary>
		void CreateObject(string line) {
			string[] parts = line.Split(':');
			string[] head = parts[0].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			GameObject parent = null;
			int at = Array.IndexOf(head, "<");
			if (at > 0) {
				parent = named[head[at + 1]];
			}
			GameObject go = NewObject(head[0], parent);
			named[head[0]] = go;
			if (head[0] == PREFABS) {
				holders.Add(go);
			}
			foreach (string h in head.Skip(1)) {
				if (h.StartsWith("#")) {
					go.tag = h.Substring(1);
				} else if (h.StartsWith("@")) {
					// "@134,0,756,768" gives a size of 756×768 and a world position of (134,0).
					float[] box = Numbers(h);
					((RectTransform)go.transform).sizeDelta = new Vector2(box[2], box[3]);
					go.transform.position = new Vector3(box[0], box[1], 0);
				} else if (h.StartsWith("^")) {
					float[] pivot = Numbers(h);
					((RectTransform)go.transform).pivot = new Vector2(pivot[0], pivot[1]);
				}
			}
			if (parts.Length > 1) {
				// Components are added in the order listed, each type resolved by its short name.
				foreach (string type in parts[1].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)) {
					Add(go, FindType(type));
				}
			}
		}

		static float[] Numbers(string text) {
			// Drops the leading marker character before splitting on commas.
			return text.Substring(1).Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
		}

		/// <summary>
		/// The member is set on every component of each named object that has it, each time with
		/// the value converted to that component's member type. A name with no such member only
		/// logs a warning.
		/// </summary>
		void Assign(string line) {
			if (line.Contains(" += ")) {
				Wire(line);
				return;
			}
			// The split is at the first " = ", so everything after it, commas included, is the
			// value.
			int eq = line.IndexOf(" = ");
			string left = line.Substring(0, eq), value = line.Substring(eq + 3);
			int dot = left.LastIndexOf('.');
			string member = left.Substring(dot + 1);
			foreach (string name in left.Substring(0, dot).Split(',')) {
				bool found = false;
				foreach (Component c in Components(named[name])) {
					MemberInfo m = Member(c.GetType(), member);
					if (m != null) {
						Set(c, m, Value(value, MemberType(m)));
						set.Add((c, member));
						found = true;
					}
				}
				if (!found) {
					Debug.LogWarning("Player: no member " + name + "." + member);
				}
			}
		}

		void Wire(string line) {
			int plus = line.IndexOf(" += ");
			string left = line.Substring(0, plus), right = line.Substring(plus + 4);
			int dot = left.LastIndexOf('.'), to = right.LastIndexOf('.');
			string evt = left.Substring(dot + 1), member = right.Substring(to + 1);
			// The target is the first component of the right-hand object with a public member of
			// that name.
			Component target = Components(named[right.Substring(0, to)]).First(c => c.GetType().GetMember(member).Length > 0);
			foreach (string name in left.Substring(0, dot).Split(',')) {
				// The event is read from the first component whose member with that name is
				// non-null; since this runs before Fill, it must already exist (as a Toggle's
				// onValueChanged does), or First throws.
				object e = Components(named[name]).Select(c => Member(c.GetType(), evt) is MemberInfo m ? Get(c, m) : null).First(v => v != null);
				((UnityEngine.Events.UnityEventBase)e).AddPersistentListener(target, member);
			}
		}

		/// <summary>
		/// Arrays and List&lt;T&gt; of Unity objects take comma-separated object names; for
		/// example, if panels is a GameObject array, "CIF.panels = Form" gives an array of one
		/// element. Non-Unity types and "null" are parsed as literals.
		/// </summary>
		object Value(string value, Type type) {
			Type element = type.IsArray ? type.GetElementType() : null;
			if (element == null && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
				element = type.GetGenericArguments()[0];
			}
			if (value == "null" || !(typeof(UnityEngine.Object).IsAssignableFrom(element ?? type))) {
				return Parse(value, type);
			}
			if (element == null) {
				return Required(named[value], type);
			}
			string[] names = value.Split(',');
			// A list is filled with Add, since a new List has no slots; an array is pre-sized and
			// filled by index.
			IList list = type.IsArray ? Array.CreateInstance(element, names.Length) : (IList)Activator.CreateInstance(type);
			for (int i = 0; i < names.Length; i++) {
				object item = Required(named[names[i].Trim()], element);
				if (type.IsArray) {
					list[i] = item;
				} else {
					list.Add(item);
				}
			}
			return list;
		}

		// A GameObject, its transform, or its (or its first child's) component of the type.
		object Reference(GameObject go, Type type) {
			if (type == typeof(GameObject)) {
				return go;
			}
			// Any request for Transform or a subtype gets the object's transform.
			if (typeof(Transform).IsAssignableFrom(type)) {
				return go.transform;
			}
			return InChildren(go, type);
		}

		/// <summary>
		/// Turns a missing reference in a table line into an error that names the object and the
		/// type.
		/// </summary>
		object Required(GameObject go, Type type) {
			object o = Reference(go, type);
			if (o == null) {
				throw new ArgumentException(go.name + " has no " + type.Name);
			}
			return o;
		}

		/// <summary>
		/// Depth-first search: the object's own tracked components first, then each child in order,
		/// recursively.
		/// </summary>
		Component InChildren(GameObject go, Type type) {
			Component c = Components(go).FirstOrDefault(type.IsInstanceOfType);
			for (int i = 0; c == null && i < go.transform.childCount; i++) {
				c = InChildren(go.transform.GetChild(i).gameObject, type);
			}
			return c;
		}

		List<Component> Components(GameObject go) {
			return components[go];
		}

		// Unity's serializer: what the scene leaves unset gets a blank object, the scene's instance, "" or [].
		void Fill(Component c) {
			GameObject go = c.gameObject;
			// Walks up the class chain only while the types belong to app, so fields of Unity base
			// classes are skipped.
			for (Type t = c.GetType(); t != null && t.Assembly == app; t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly)) {
					// Only public fields or fields marked [SerializeField] are filled; fields set
					// by the table or already non-null, such as those with initializers, are left
					// alone.
					if ((!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) || set.Contains((c, f.Name)) || !IsUnset(f.GetValue(c))) {
						continue;
					}
					object value = Default(go, f.Name, f.FieldType);
					if (value != null) {
						f.SetValue(c, value);
					}
				}
			}
		}

		/// <summary>
		/// Non-Unity types other than string, arrays and List return null and keep their value, so
		/// an int stays 0.
		/// </summary>
		object Default(GameObject go, string name, Type type) {
			if (type == typeof(string)) {
				return "";
			}
			if (type.IsArray) {
				return Array.CreateInstance(type.GetElementType(), 0);
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
				return Activator.CreateInstance(type);
			}
			if (!typeof(UnityEngine.Object).IsAssignableFrom(type)) {
				return null;
			}
			// This applies the table's naming rule: a named object strictly below the owner, whose
			// name equals the field's name, is used first. Placeholders are excluded because they
			// are not in named.
			GameObject byName = created.FirstOrDefault(o => o.name == name && named.ContainsValue(o) && IsBelow(o, go));
			object found = byName != null ? Reference(byName, type) : null;
			if (found != null) {
				return found;
			}
			if (type == typeof(GameObject)) {
				// A GameObject field with no match gets a blank child named after the field.
				return Placeholder(go, name, null);
			}
			// Unity objects that are not components, such as assets, stay null.
			if (!typeof(Component).IsAssignableFrom(type)) {
				return null;
			}
			if (type.Assembly == app) {
				return Instance(go, type);
			}
			if (typeof(Transform).IsAssignableFrom(type)) {
				return Placeholder(go, name, null).transform;
			}
			// Other engine components reuse one already on the owner; otherwise a placeholder
			// carries a new one, unless the type is abstract, in which case the field stays null.
			return Components(go).FirstOrDefault(type.IsInstanceOfType) ?? (type.IsAbstract ? null : Placeholder(go, name, type).GetComponent(type));
		}

		/// <summary>
		/// Starts at the parent, so an object never counts as below itself.
		/// </summary>
		static bool IsBelow(GameObject o, GameObject go) {
			for (Transform t = o.transform.parent; t != null; t = t.parent) {
				if (t.gameObject == go) {
					return true;
				}
			}
			return false;
		}

		// The same GameObject's, then its prefab's, then the scene's, then a kept object's instance of the type.
		Component Instance(GameObject go, Type type) {
			GameObject template;
			templateOf.TryGetValue(go, out template);
			// Scope order: the owner, then every object of the same prefab template, then all
			// non-template scene objects in creation order.
			IEnumerable<GameObject> scope = new[] { go }
				.Concat(template != null ? created.Where(o => templateOf.ContainsKey(o) && templateOf[o] == template) : Enumerable.Empty<GameObject>())
				.Concat(created.Where(o => !IsTemplate(o)));
			Component c = scope.SelectMany(o => components[o]).FirstOrDefault(type.IsInstanceOfType);
			// Falls back to live components that this build did not create and that are not
			// templates.
			return c ?? Engine.Live<Component>().FirstOrDefault(k => type.IsInstanceOfType(k) && !components.ContainsKey(k.gameObject) && !IsTemplate(k.gameObject));
		}

		// A blank child named after the field, one per GameObject and name, carrying the component.
		GameObject Placeholder(GameObject go, string name, Type type) {
			GameObject child;
			// The cache lets GameObject, Transform and component requests for the same field name
			// share one child; a component is added only if the child lacks one of that type.
			if (!placeholders.TryGetValue((go, name), out child)) {
				child = NewObject(name, go);
				placeholders[(go, name)] = child;
			}
			if (type != null && Components(child).FirstOrDefault(type.IsInstanceOfType) == null) {
				Add(child, type);
			}
			return child;
		}

		// A Button shows through its own Image; a Toggle has a label.
		void Defaults(GameObject go) {
			foreach (Component c in Components(go).ToList()) {
				// A Button without an image takes the object's tracked Image, or gets a new one
				// added.
				if (c is Button && ((Button)c).image == null) {
					((Button)c).image = (Image)(Components(go).FirstOrDefault(i => i is Image) ?? Add(go, typeof(Image)));
				}
				// "toggleNoShow" has no Text below it, so it gets a "Label" child; DamageRow
				// already has labelNameDamage, so it gets none.
				if (c is Toggle && InChildren(go, typeof(Text)) == null) {
					Add(NewObject("Label", go), typeof(Text));
				}
			}
		}
	}

	/// <summary>
	/// A new Build per load, so names and created objects never carry over; only holders is shared
	/// across loads.
	/// </summary>
	public static void BuildScene(string scene) {
		new Build().Run(scene);
	}
}
