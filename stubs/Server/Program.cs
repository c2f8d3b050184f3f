// Stand-in for the backend server: answers every endpoint that the app calls, from seed.json,
// with <eMobile> replies made by serializing the app's own model classes. Reached through http_proxy.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Logging;

public class BackendServer {
	delegate OCTOEMobile Route(Match m, Request r, Voucher v);

	static readonly XmlSerializer serializer = MakeSerializer();
	static readonly string[] severityTags = { "Low", "Medium", "High" };
	readonly Data data;
	readonly List<(Regex, Route)> routes;
	int requestId;

	public static void Main(string[] args) {
		Create(args).Run();
	}

	public static WebApplication Create(string[] args) {
		var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
		if (builder.Configuration["urls"] == null) {
			builder.WebHost.UseUrls("http://127.0.0.1:8780");
		}
		builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
		WebApplication app = builder.Build();
		var server = new BackendServer(Data.Load(Path.Combine(AppContext.BaseDirectory, "seed.json")));
		app.Run(server.Handle);
		return app;
	}

	BackendServer(Data data) {
		this.data = data;
		// Matched on the end of the path only, so a prefix such as /eMobileV1 and any Host work.
		routes = new List<(Regex, Route)> {
			(R("/Authentication/.+/006/Login"), Login),
			(R("/Dealer/Install/Voucher/(?<p>[^/]*)/(?<kind>Search|SearchForCov|SearchForDisassembly)"), Search),
			(R("/Dealer/Install/File/(?<v>[^/]+)_JPEG/UploadDocument"), UploadDocument),
			(R("/Dealer/Install/File/(?<v>[^/]+)_JPEG/UploadDamage"), UploadDamage),
			(R("/Dealer/Install/File/(?<v>[^/]+)_JPEG/UploadModification"), UploadModification),
			(R("/Dealer/Install/File/(?<v>[^/]+)_JPEG/UploadSign"), UploadSign),
			(R("/Dealer/Install/Association/(?<v>[^/_]+)_(?<imei>[^/_]*)_(?<serial>[^/]*)/Associate"), Associate),
			(R("/Dealer/Install/BoxPosition/(?<v>[^/]+)/Position"), Position),
			(R("/Dealer/Install/Diagnostics/(?<v>[^/]+)/(?<op>StartDiagnostics|StopDiagnostics|PollDiagnostics|ActivateTerminal)"), Diagnostics),
			(R("/Dealer/Install/VehicleDataEdit/11_(?<v>[^/]+)/SetData"), SetData),
			(R("/Dealer/Install/CardRF/(?<v>[^/]+)/(?<op>StartLearning|StopLearning|PollLearning|RemoveTrasponder|RemoveAllTrasponder|GetStatus)"), CardRF),
			(R("/Dealer/Install/FinalDisassembly/(?<v>[^/]+)/ForceDisassembly"), ForceDisassembly),
			(R("/Dealer/Install/FinalDisassembly/(?<v>[^/]+)/SetMaintenance"), SetMaintenance),
			(R("/Dealer/Install/FinalDisassembly/(?<v>[^/]+)/DisassemblyReport"), DisassemblyReport),
			(R("/Dealer/Install/Service/(?<user>[^/]+)/GetVDSUrl"), VdsUrl),
			(R("/Dealer/Install/Service/(?<v>[^/]+)/Survery"), Survey),
			(R("/Dealer/Install/File/(?<v>[^/]+)/InstallationAbort"), InstallationAbort),
			(R("/REST/Api/resources/vehicleInstallations"), CifCauses),
			(R("/Dealer/Install/Abort/(?<v>[^/]+)_JPEG/Abort"), CifFailure)
		};
	}

	static Regex R(string pattern) {
		return new Regex(pattern + "$");
	}

	async Task Handle(HttpContext ctx) {
		string body = await new StreamReader(ctx.Request.Body, Encoding.UTF8).ReadToEndAsync();
		// The path as sent, so that an escaped "/" in a parameter stays inside it.
		string path = new Uri(new Uri("http://localhost"), ctx.Features.Get<IHttpRequestFeature>().RawTarget).AbsolutePath;
		if (path.EndsWith("/PollDiagnostics")) {
			await Task.Delay(500);
		}
		var request = new Request(ctx, body);
		OCTOEMobile reply;
		lock (data) {
			reply = Answer(ctx.Request.Method, path, request);
		}
		ctx.Response.ContentType = "application/xml; charset=utf-8";
		ctx.Response.Headers["X-EVVIVIA-REQUEST-ID"] = Interlocked.Increment(ref requestId).ToString();
		if (request.token != null) {
			ctx.Response.Headers["X-EVVIVIA-TOKEN"] = request.token;
		}
		await ctx.Response.Body.WriteAsync(ToXml(reply));
	}

	OCTOEMobile Answer(string method, string path, Request r) {
		if (r.pad == null) {
			return Fail("Authorization header missing");
		}
		foreach (var (regex, route) in routes) {
			Match m = regex.Match(path);
			if (!m.Success) {
				continue;
			}
			Voucher v = null;
			if (m.Groups["v"].Success && (v = data.FindVoucher(m.Groups["v"].Value)) == null) {
				return Fail("Unknown voucher " + m.Groups["v"].Value);
			}
			try {
				return route(m, r, v);
			} catch (Exception e) {
				return Fail("Bad request: " + e.Message);
			}
		}
		return Fail("Unknown request " + method + " " + path);
	}

	#region Login and search
	OCTOEMobile Login(Match m, Request r, Voucher v) {
		Installer installer = data.FindInstaller(r.Field("emobile_user"));
		if (installer == null || installer.password != r.Field("emobile_pwd")) {
			return Fail("Wrong username or password");
		}
		data.sessions[r.pad] = installer.username;
		r.token = Guid.NewGuid().ToString("N");
		Console.WriteLine("login " + installer.username + " on " + r.pad);
		var user = new EVVIVIAUser {
			EVVIVIAInstallerName = installer.name,
			EVVIVIAConfiguration = new EVVIVIAConfiguration { diagnosticsPollingInterval = "5", faq = "1", functionDisable = "0000", language = "EN", photoMaxSize = "1024" },
			EVVIVIADocuments = data.lists.Select(l => new EVVIVIADocuments { Locale = l.Key, EVVIVIADocument = l.Value.documents.Select(d => new EVVIVIADocument { Check = d.mandatory, Value = d.name }).ToArray() }).ToArray(),
			EVVIVIADamages = data.lists.Select(l => new EVVIVIADamages { Locale = l.Key, EVVIVIADamage = l.Value.damages.Select(d => new EVVIVIADamage { Value = d }).ToArray() }).ToArray(),
			EVVIVIADamageSeverities = data.lists.Select(l => new EVVIVIADamageSeverities { Locale = l.Key, SeverityHigh = new Severity { Value = l.Value.severities.high }, SeverityMedium = new Severity { Value = l.Value.severities.medium }, SeverityLow = new Severity { Value = l.Value.severities.low } }).ToArray(),
			EVVIVIATypeAutoChanges = data.lists.Select(l => new EVVIVIATypeAutoChanges { Locale = l.Key, EVVIVIATypeAutoChange = l.Value.modifications.Select(c => new EVVIVIATypeAutoChange { Value = c }).ToArray() }).ToArray(),
			EVVIVIASurvery = data.lists.Select(l => new EVVIVIASurvery { Locale = l.Key, EVVIVIAQuestion = l.Value.survey.Select(q => new EVVIVIAQuestion { Id = q.id, Question = q.question }).ToArray() }).ToArray()
		};
		OCTOEMobile reply = Ok(new EVVIVIABody { EVVIVIAUser = user });
		reply.LastAckTimestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
		return reply;
	}

	OCTOEMobile Search(Match m, Request r, Voucher _) {
		string installer = SessionInstaller(r);
		string[] p = m.Groups["p"].Value.Split('_').Select(HttpUtility.UrlDecode).ToArray();
		if (installer == null) {
			return Fail("Not logged in");
		}
		if (p.Length != 5 || p.All(s => s.Trim() == "")) {
			return Fail("Give name and surname, a plate, a voucher id or a VIN");
		}
		List<Voucher> found = data.vouchers.Where(v => Like(p[0], v.name) && Like(p[1], v.surname) && Like(p[2], v.plate) && Like(p[3], v.id) && Like(p[4], v.vin)).ToList();
		Voucher[] mine = found.Where(v => Same(v.installer, installer)).ToArray();
		Console.WriteLine(m.Groups["kind"].Value + " " + m.Groups["p"].Value + " by " + installer + ": " + string.Join(",", found.Select(v => v.id)));
		if (mine.Length > 0) {
			return Ok(new EVVIVIABody { EVVIVIAVoucher = mine.Select(ToXml).ToArray() });
		}
		if (found.Count > 0) {
			OCTOEMobile reply = Fail("Voucher " + found[0].id + " was installed by another installer", 110);
			reply.vocuherID = found[0].id;
			return reply;
		}
		return Fail("No voucher found");
	}

	static EVVIVIAVoucher ToXml(Voucher v) {
		return new EVVIVIAVoucher {
			IdVoucher = F(v.id), Contract = F(v.contract), ContractState = F("ACTIVE"), Name = F(v.name), Surname = F(v.surname),
			Plate = F(v.plate), Vin = F(v.vin), VehicleMake = F(v.make), VehicleModel = F(v.model), VehicleColor = F(v.color), Imei = F(v.imei ?? ""),
			Acc = F("true"), Bb = F("true"), Gps = F("true"), Gsm = F("true"), Cif = F(v.StepList.Contains("CIF") ? "true" : "false"),
			BoxPosition = F("0"), Signature = F("0"), TerminalState = F(v.enabled ? "1" : "0"), Link_anchor_dispositivo = F("0"),
			BitmaskList = new BitmaskList { StringValue = v.steps }, InstallationBitmask = F(v.step), InstallationBitmaskDesiderata = F(v.NextStep)
		};
	}
	#endregion

	#region Uploads (raw parameter strings)
	OCTOEMobile UploadDocument(Match m, Request r, Voucher v) {
		List<Document> documents = data.lists["EN"].documents;
		var rows = new List<string>();
		foreach (var (image, info) in Rows(r)) {
			Document document = documents[int.Parse(info[0])];
			if (image == "" && document.mandatory && r.Param("offlineIndex") == null) {
				return Fail("Photo missing for the mandatory document " + document.name);
			}
			if (image != "" || info[1] != "" || info.Length > 2) {
				rows.Add(document.name + ": " + Photo(image) + Note(info[1]) + (info.Length > 2 ? ", counterpart " + info[2] : ""));
			}
		}
		return Uploaded(v, r, "CHECK_DOC", "documents", rows);
	}

	OCTOEMobile UploadDamage(Match m, Request r, Voucher v) {
		List<string> damages = data.lists["EN"].damages;
		var rows = new List<string>();
		foreach (var (image, info) in Rows(r)) {
			if (!severityTags.Contains(info[2])) {
				return Fail("Unknown damage severity " + info[2]);
			}
			rows.Add(damages[int.Parse(info[1])] + " " + info[2] + " at " + int.Parse(info[3]) + "," + int.Parse(info[4]) + ": " + Photo(image) + Note(info[5]));
		}
		return Uploaded(v, r, "CHECK_DAM", "damages", rows);
	}

	OCTOEMobile UploadModification(Match m, Request r, Voucher v) {
		List<string> modifications = data.lists["EN"].modifications;
		var rows = new List<string>();
		foreach (var (image, info) in Rows(r)) {
			string name = modifications[int.Parse(info[0])];
			if (image != "" || info[1] != "") {
				rows.Add(name + ": " + Photo(image) + Note(info[1]));
			}
		}
		return Uploaded(v, r, "CHECK_MOD", "modifications", rows);
	}

	static OCTOEMobile Uploaded(Voucher v, Request r, string step, string what, List<string> rows) {
		string offline = r.Param("offlineIndex") == null ? "" : " (offline item " + r.Param("offlineIndex") + ", last " + r.Param("offlineLastAttach") + ")";
		string cov = r.Param("installationType") == "2" ? " (change of vehicle)" : "";
		v.Record(step + " " + what + offline + cov + ": " + (rows.Count == 0 ? "none" : string.Join("; ", rows)));
		v.Reach(step);
		return Ok();
	}

	// Pairs each image with the info that follows it; info is split on @!@.
	static List<(string, string[])> Rows(Request r) {
		var rows = new List<(string, string[])>();
		string image = "";
		foreach (var (key, value) in r.Parameters()) {
			if (key == "image") {
				image = value;
			} else if (key == "info") {
				rows.Add((image, value.Split("@!@")));
				image = "";
			}
		}
		return rows;
	}

	static string Photo(string image) {
		return image == "" ? "no photo" : "photo of " + Convert.FromBase64String(image).Length + " bytes";
	}

	static string Note(string note) {
		return note == "" ? "" : ", note \"" + note + "\"";
	}

	OCTOEMobile UploadSign(Match m, Request r, Voucher v) {
		string step = r.Param("bitmask");
		if (!v.StepList.Contains(step)) {
			return Fail("Step " + step + " is not in the plan of voucher " + v.id);
		}
		string signs = Signatures(r.Param("dealerSign"), r.Param("clientSign"), r.Param("noClientSignReason"));
		if (signs == null) {
			return Fail("Signature missing");
		}
		v.Record(step + " signatures: " + signs + ", locale " + r.Param("locale"));
		v.Reach(step);
		return step == "FINAL_REPORT" ? Ok(new EVVIVIABody { EVVIVIASummary = Summary(v, "Installation report") }) : Ok();
	}

	static string Signatures(string dealerSign, string clientSign, string noClientSignReason) {
		bool noClient = string.IsNullOrEmpty(clientSign);
		if (string.IsNullOrEmpty(dealerSign) || noClient && noClientSignReason != "1" && noClientSignReason != "2") {
			return null;
		}
		return "installer " + Photo(dealerSign) + ", customer " + (noClient ? (noClientSignReason == "1" ? "unavailable to sign" : "unwilling to sign") : Photo(clientSign));
	}

	OCTOEMobile SetData(Match m, Request r, Voucher v) {
		if (int.Parse(r.Param("km")) < 0 || string.IsNullOrEmpty(r.Param("plate"))) {
			return Fail("Give the km and the plate");
		}
		v.plate = r.Param("plate");
		v.Record("VEHICLE_DATA_EDIT km " + r.Param("km") + ", plate " + v.plate);
		v.Reach("VEHICLE_DATA_EDIT");
		return Ok();
	}
	#endregion

	#region The OBU: association, position, diagnostics, card RF
	OCTOEMobile Associate(Match m, Request r, Voucher v) {
		string imei = m.Groups["imei"].Value, serial = HttpUtility.UrlDecode(m.Groups["serial"].Value);
		if (imei.Length != 15 || !imei.All(char.IsDigit)) {
			return Fail("The IMEI must be 15 digits");
		}
		if (serial == "") {
			return Fail("Serial number missing");
		}
		Voucher other = data.vouchers.FirstOrDefault(o => o != v && o.imei == imei);
		if (other != null) {
			return Fail("IMEI " + imei + " is already associated with voucher " + other.id);
		}
		v.imei = imei;
		v.serial = serial;
		v.enabled = v.diagnosing = v.learning = false;
		v.cards.Clear();
		v.Record("ASSOCIATION IMEI " + imei + ", serial " + serial);
		v.Reach("ASSOCIATION");
		var terminal = new EVVIVIATerminalData { Acc = F("true"), Bb = F("true"), Gps = F("true"), Gsm = F("true"), Imei = F(imei), LinkAnchorDispositivo = F("0") };
		return Ok(new EVVIVIABody { EVVIVIATerminalData = terminal });
	}

	OCTOEMobile Position(Match m, Request r, Voucher v) {
		string inside = r.Field("synoCoord0") ?? "", outside = r.Field("synoCoord1") ?? "", rightHand = r.Field("rightHandDrive");
		string coordinates = inside != "" ? inside : outside;
		if (coordinates.Split(';').Length != 8 || coordinates.Replace(";", "") == "") {
			return Fail("OBU position missing");
		}
		if (rightHand != "0" && rightHand != "1") {
			return Fail("rightHandDrive must be 0 or 1");
		}
		v.Record("INSTALLATION " + (inside != "" ? "inside" : "outside") + " view, BB;ACC;GPS;GSM at " + coordinates + ", right-hand drive " + rightHand + Note(r.Field("note") ?? ""));
		v.Reach("INSTALLATION");
		return Ok();
	}

	OCTOEMobile Diagnostics(Match m, Request r, Voucher v) {
		string op = m.Groups["op"].Value;
		if (string.IsNullOrEmpty(v.imei)) {
			return Fail("No OBU is associated with voucher " + v.id);
		}
		if (op == "StartDiagnostics") {
			v.diagnosing = true;
			v.diagnosticPolls = 0;
		} else if (op == "StopDiagnostics") {
			v.diagnosing = false;
		} else if (op == "ActivateTerminal") {
			if (!v.enabled) {
				return Fail("The terminal is not enabled yet: run the diagnostics first");
			}
			v.Reach("ACTIVATION");
		} else {
			if (!v.diagnosing) {
				return Fail("Diagnostics not started");
			}
			v.enabled |= ++v.diagnosticPolls >= 3;
			long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
			var result = new EVVIVIAResult {
				TerminalResponse = F(v.enabled ? "1" : "0"), Time = F(now.ToString()), StoreTime = F((now - 4000).ToString()),
				Latitude = F("41.902782"), Longitude = F("12.496366"), Speed = F("0"), NavigationType = F("3D"), SatInUSe = F("8"), SatInView = F("12"),
				AccX = F("0"), AccY = F("0"), AccZ = F("1"), GsmLevel = F("24"), Version = F("FW 1.0"),
				StatoOperativo = F(v.enabled ? "OPERATIVE" : "WAITING"), StatoSistema = F("OK"), QuadroNextState = F(v.enabled ? "ON" : "OFF")
			};
			return Ok(new EVVIVIABody { EVVIVIAResult = result });
		}
		v.Record(op + " (IMEI " + v.imei + ")");
		return Ok();
	}

	OCTOEMobile CardRF(Match m, Request r, Voucher v) {
		string op = m.Groups["op"].Value;
		if (string.IsNullOrEmpty(v.imei)) {
			return Fail("No OBU is associated with voucher " + v.id);
		}
		long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		if (op == "StartLearning") {
			v.learning = true;
			v.learningPolls = 0;
			v.terminalTime = now;
			v.Record("CARD_RF learning started");
		} else if (op == "StopLearning") {
			v.learning = false;
			v.Record("CARD_RF learning stopped, cards: " + string.Join(", ", v.cards));
			v.Reach("CARD_RF");
			return Ok();
		} else if (op == "PollLearning" && v.learning && ++v.learningPolls % 3 == 0) {
			string card = (0x80000019 + ++v.cardsLearnt).ToString("x8");
			v.cards.Add(card);
			v.terminalTime = now;
			v.Record("CARD_RF card " + card + " learnt");
		} else if (op == "RemoveTrasponder") {
			string card = r.Json("trasponder");
			if (!v.cards.Remove(card ?? "")) {
				return Fail("Card " + card + " is not on the terminal");
			}
			v.terminalTime = now;
			v.Record("CARD_RF card " + card + " removed");
			return Ok();
		} else if (op == "RemoveAllTrasponder") {
			v.Record("CARD_RF all cards removed: " + string.Join(", ", v.cards));
			v.cards.Clear();
			v.terminalTime = now;
			return Ok();
		}
		var cards = new EVVIVIADealerCardRF {
			Cards = v.cards.Count > 0 ? v.cards.Select(F).ToArray() : null, Family = F("1"), IdTerminal = F(v.imei), NumCards = F(v.cards.Count.ToString()),
			ReceivedTimestamp = F(now.ToString()), RfMode = F(v.learning ? "1" : "0"), SendTimestamp = F(v.terminalTime.ToString())
		};
		return Ok(new EVVIVIABody { EVVIVIADealerCardRF = cards });
	}
	#endregion

	#region Disassembly, VDS, survey, abort, CIF
	OCTOEMobile ForceDisassembly(Match m, Request r, Voucher v) {
		string installer = SessionInstaller(r), userCf = r.Json("userCf"), plate = r.Json("plate");
		if (installer == null) {
			return Fail("Not logged in");
		}
		if (string.IsNullOrWhiteSpace(userCf)) {
			return Fail("Customer tax code missing");
		}
		if (plate == null || Norm(plate) != Norm(v.plate)) {
			return Fail("The plate does not match voucher " + v.id);
		}
		v.Record("ForceDisassembly by " + installer + " (installed by " + v.installer + "), reason " + r.Json("forceReason") + ", customer tax code " + userCf + ", plate " + plate);
		v.installer = installer;
		return Ok();
	}

	OCTOEMobile SetMaintenance(Match m, Request r, Voucher v) {
		if (!v.StepList.Contains("SMONTAGGIO_DEF")) {
			return Fail("Voucher " + v.id + " has no disassembly");
		}
		v.Record("SMONTAGGIO_DEF terminal " + v.imei + " set to maintenance");
		v.Reach("SMONTAGGIO_DEF");
		return Ok();
	}

	OCTOEMobile DisassemblyReport(Match m, Request r, Voucher v) {
		if (v.step != "SMONTAGGIO_DEF" && v.step != "SMONTAGGIO_FINAL_REPORT") {
			return Fail("Set the maintenance of voucher " + v.id + " first");
		}
		string signs = Signatures(r.Json("dealerSign"), r.Json("clientSign"), r.Json("noClientSignReason"));
		if (signs == null) {
			return Fail("Signature missing");
		}
		v.Record("SMONTAGGIO_FINAL_REPORT signatures: " + signs + ", locale " + r.Json("locale"));
		v.Reach("SMONTAGGIO_FINAL_REPORT");
		return Ok(new EVVIVIABody { EVVIVIASummary = Summary(v, "Disassembly report") });
	}

	OCTOEMobile VdsUrl(Match m, Request r, Voucher v) {
		Installer installer = data.FindInstaller(m.Groups["user"].Value);
		if (installer == null) {
			return Fail("Unknown installer " + m.Groups["user"].Value);
		}
		Console.WriteLine("VDS for " + installer.username);
		var vds = new EVVIVIADealerVds { VdsUrl = F("http://vds.example/datasheet?dealer=" + Uri.EscapeDataString(installer.username)) };
		return Ok(new EVVIVIABody { EVVIVIADealerVds = vds });
	}

	OCTOEMobile Survey(Match m, Request r, Voucher v) {
		string[] ids = (r.Field("questionIds") ?? "").Split(','), answers = (r.Field("answerList") ?? "").Split(',');
		List<Question> questions = data.lists["EN"].survey;
		if (ids.Length != answers.Length || ids.Any(id => !questions.Any(q => q.id == id)) || answers.Any(a => a != "0" && a != "1")) {
			return Fail("The survey answers do not match its questions");
		}
		v.Record("SURVEY " + string.Join("; ", ids.Select((id, i) => questions.First(q => q.id == id).question + " " + (answers[i] == "1" ? "yes" : "no"))));
		v.Reach("SURVEY");
		return Ok();
	}

	OCTOEMobile InstallationAbort(Match m, Request r, Voucher v) {
		string step = r.Field("bitmask");
		if (!v.StepList.Contains(step)) {
			return Fail("Step " + step + " is not in the plan of voucher " + v.id);
		}
		v.Record("Installation aborted at " + step);
		return Ok();
	}

	OCTOEMobile CifCauses(Match m, Request r, Voucher _) {
		string id = r.query["voucherId"];
		if (data.FindVoucher(id) == null) {
			return Fail("Unknown voucher " + id);
		}
		FailureCause[] causes = data.cifCauses.Select(c => new FailureCause { Id = c.id, FailureCauseLabelList = c.labels.Select(l => new FailureCauseLabel { Label = l.Value, Locale = l.Key }).ToArray() }).ToArray();
		return Ok(new EVVIVIABody { EVVIVIAFailureCauses = new EVVIVIAFailureCauses { FailureCauses = causes } });
	}

	OCTOEMobile CifFailure(Match m, Request r, Voucher v) {
		CifCause cause = data.cifCauses.FirstOrDefault(c => c.id.ToString() == r.Field("type"));
		string[] coordinate = (r.Field("coordinate") ?? "").Split(';');
		if (cause == null) {
			return Fail("Unknown failure cause " + r.Field("type"));
		}
		if (string.IsNullOrEmpty(r.Field("image"))) {
			return Fail("Photo missing");
		}
		if (coordinate.Length != 2 || coordinate.All(c => double.Parse(c) == 0)) {
			return Fail("Position missing");
		}
		if (string.IsNullOrEmpty(r.Field("dealerSign"))) {
			return Fail("Installer signature missing");
		}
		string signs = "installer " + Photo(r.Field("dealerSign")) + ", customer " + (string.IsNullOrEmpty(r.Field("clientSign")) ? "did not sign" : Photo(r.Field("clientSign")));
		DateTime time = DateTime.UnixEpoch.AddMilliseconds(long.Parse(r.Field("time")));
		v.Record("CIF failure: " + cause.labels["EN"] + ", image type " + r.Field("imageType") + " " + Photo(r.Field("image")) + ", at " + r.Field("coordinate") + " on " + time.ToString("yyyy-MM-dd HH:mm") + ", documents " + r.Field("docCode") + ", " + signs + Note(r.Field("note") ?? ""));
		return Ok();
	}
	#endregion

	#region Helpers
	EVVIVIASummary Summary(Voucher v, string title) {
		Installer installer = data.FindInstaller(v.installer);
		var lines = new List<string> {
			title, "", "Voucher " + v.id + ", contract " + v.contract, "Customer: " + v.name + " " + v.surname,
			"Vehicle: " + v.make + " " + v.model + " (" + v.color + "), plate " + v.plate + ", VIN " + v.vin,
			"Installer: " + installer.name + " (" + installer.username + ")", "Steps: " + v.steps, "Reached: " + v.step,
			"OBU: IMEI " + v.imei + ", serial " + v.serial + ", cards " + string.Join(" ", v.cards), "", "Recorded:"
		};
		lines.AddRange(v.records.Select(record => "- " + record));
		lines.Add("");
		lines.Add("Made on " + DateTime.Now.ToString("yyyy-MM-dd HH:mm"));
		string pdf = Convert.ToBase64String(Pdf.TextPage(lines));
		return new EVVIVIASummary { ClientContact = F(v.name + " " + v.surname), DealerContact = F(installer.name), ImageBase64 = F(pdf) };
	}

	string SessionInstaller(Request r) {
		string username;
		return data.sessions.TryGetValue(r.pad, out username) ? username : null;
	}

	static bool Like(string given, string value) {
		return given.Trim() == "" || Norm(given) == Norm(value);
	}

	static bool Same(string a, string b) {
		return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
	}

	static string Norm(string text) {
		return text.Replace(" ", "").ToUpperInvariant();
	}

	static Field F(string value) {
		return new Field { Value = value };
	}

	static OCTOEMobile Ok(EVVIVIABody body = null) {
		return new OCTOEMobile { EVVIVIABody = body, StatusDescription = "", TransactionStatus = 0 };
	}

	static OCTOEMobile Fail(string description, int status = 1) {
		return new OCTOEMobile { StatusDescription = description, TransactionStatus = status };
	}

	// The app reads none of the voucher's local flags from the server, so they are left out.
	static XmlSerializer MakeSerializer() {
		var overrides = new XmlAttributeOverrides();
		foreach (string name in new[] { "isOffline", "isCOV", "IsDisassembly", "DisassemblyStatusCode", "DisassemblyStatusDescription" }) {
			overrides.Add(typeof(EVVIVIAVoucher), name, new XmlAttributes { XmlIgnore = true });
		}
		return new XmlSerializer(typeof(OCTOEMobile), overrides);
	}

	static byte[] ToXml(OCTOEMobile reply) {
		var stream = new MemoryStream();
		using (XmlWriter writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false), OmitXmlDeclaration = true })) {
			serializer.Serialize(writer, reply, new XmlSerializerNamespaces(new[] { XmlQualifiedName.Empty }));
		}
		return stream.ToArray();
	}
	#endregion

	// One request: the pad id of its Authorization header and its body in the three shapes the app sends.
	class Request {
		public readonly string pad, body;
		public readonly IQueryCollection query;
		public string token;
		Dictionary<string, Microsoft.Extensions.Primitives.StringValues> form;
		List<(string, string)> parameters;
		JsonElement? json;

		public Request(HttpContext ctx, string body) {
			this.body = body;
			query = ctx.Request.Query;
			string authorization = ctx.Request.Headers.Authorization.ToString();
			if (authorization.Contains(' ')) {
				string credential = authorization.Substring(authorization.IndexOf(' ') + 1);
				if (authorization.StartsWith("ORest ") && credential.Contains(':')) {
					credential = credential.Substring(0, credential.LastIndexOf(':'));
				}
				pad = credential.EndsWith("/006") ? credential.Substring(0, credential.Length - 4) : credential;
			}
		}

		// A url-encoded form
		public string Field(string name) {
			form ??= QueryHelpers.ParseQuery(body);
			return form.TryGetValue(name, out var value) ? value.ToString() : null;
		}

		// The raw parameter string in a multipart envelope, split on & and the first =, not decoded
		public List<(string, string)> Parameters() {
			if (parameters == null) {
				string text = body.TrimStart('\r', '\n');
				if (text.StartsWith("--")) {
					string boundary = text.Substring(0, text.IndexOf("\r\n"));
					int start = text.IndexOf("\r\n\r\n") + 4;
					text = text.Substring(start, text.IndexOf("\r\n" + boundary, start) - start);
				}
				parameters = text.Split('&').Where(t => t.Contains('=')).Select(t => (t.Substring(0, t.IndexOf('=')), t.Substring(t.IndexOf('=') + 1))).ToList();
			}
			return parameters;
		}

		public string Param(string name) {
			return Parameters().Where(p => p.Item1 == name).Select(p => p.Item2).FirstOrDefault();
		}

		// {"params":{...}} in the form field json
		public string Json(string name) {
			json ??= JsonDocument.Parse(Field("json") ?? throw new FormatException("the json field is missing")).RootElement.GetProperty("params");
			if (!json.Value.TryGetProperty(name, out JsonElement value)) {
				return null;
			}
			return value.ValueKind == JsonValueKind.String ? value.GetString() : value.GetRawText();
		}
	}
}
