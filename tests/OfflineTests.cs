/*
 * Tests offline work end to end through Player script lines against the test app and server. They
 * cover saving searched vouchers to the local database, the stored search, stepping through a
 * stored voucher without the network, going offline after a failed send, and the Daemon sending
 * the stored items of completed vouchers. Server records are read from the console, which the
 * class tees into a shared buffer once; each test instance clears that buffer first. DBManager's
 * DAOs are queried directly to count what is still stored, since sent items and vouchers are gone
 * from them.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;
using static TestApp;

/// <summary>Offline work: saved vouchers, the stored search, offline steps, going offline and the Daemon's sync.</summary>
public class OfflineTests {
	// The server prints each record as "<voucher> <record>"; the console is copied here to read them.
	class Tee : TextWriter {
		public readonly StringBuilder text = new StringBuilder();
		readonly TextWriter to;
		public Tee(TextWriter to) { this.to = to; }
		public override Encoding Encoding { get { return to.Encoding; } }
		/// <summary>
		/// Overriding Write(char) alone is enough, since TextWriter's other Write methods fall back
		/// to it. The lock keeps writes from other threads apart from Recorded and the test
		/// constructor.
		/// </summary>
		public override void Write(char c) { lock (text) { text.Append(c); } to.Write(c); }
	}

	/// <summary>
	/// Set as Console.Out once, by the static constructor, so later console writes are copied here.
	/// </summary>
	static readonly Tee console = new Tee(Console.Out);

	static OfflineTests() {
		Console.SetOut(console);
	}

	static string[] Recorded(string voucher) {
		lock (console.text) {
			// Keeps the lines that begin with the voucher and a space, without that prefix and any
			// trailing carriage return.
			return console.text.ToString().Split('\n').Where(l => l.StartsWith(voucher + " ")).Select(l => l.Substring(voucher.Length + 1).TrimEnd('\r')).ToArray();
		}
	}

	public OfflineTests() {
		lock (console.text) {
			// Each test starts with an empty buffer, so records of earlier tests do not count.
			console.text.Clear();
		}
	}

	static void OfflineLogin(string user, string password) {
		// keepData keeps the local database of the boot before, where an offline login finds the
		// installer and the stored vouchers.
		TestApp.Boot(keepData: true);
		Player.Run("set LoginScene.workOffline true");
		TestApp.Login(user, password);
	}

	static string[] Rows() {
		// Template rows are left out; the labels are voucher ids.
		return Engine.Live<ResultRowSearchVoucher>().Where(r => !Scenes.IsTemplate(r.gameObject)).Select(r => r.labelVoucherId.text).ToArray();
	}

	static void Search(string plate) {
		Player.Run("set SearchVoucher.txtPlate " + plate);
		Player.Run("call SearchVoucher.DoSearchVoucher");
		Player.Run("wait 0.1");
		// Waits for at least one row, so it fails on a search that finds nothing.
		Assert.True(Player.WaitUntil(() => Rows().Length > 0));
	}

	// With "remember me", so that the installer is stored for the Daemon; then lets the search panel settle.
	static void Login() {
		Player.Run("set LoginScene.rememberMe true");
		TestApp.Login();
		Player.Run("wait 0.6");
	}

	static void SaveVoucher(string plate) {
		Search(plate);
		// The save button on the first row stores the voucher for offline use.
		Player.Run("call ResultRowSearchVoucher#0.DoClickSaveVoucher");
	}

	// Saves the voucher, then opens it from the stored search: its steps are worked offline.
	static void OpenStored(string plate) {
		SaveVoucher(plate);
		Player.Run("set SearchVoucher.toggleSearchVoucherSaved true");
		Search(plate);
		Player.Run("call ResultRowSearchVoucher#0.DoClick");
		Player.Run("wait 1");
	}

	/// <summary>
	/// Clicks Proceed, confirms and waits. The title returned is the page reached, or the same page
	/// if the step did not move on.
	/// </summary>
	static string Proceed() {
		Player.Run("call ProceedScript.DoClick");
		Player.Run("call YesNoDialog.YesClick");
		Player.Run("wait 0.5");
		return Player.Run("show TopBar.title");
	}

	/// <summary>
	/// The index picks one TakePhoto button among those of the panel.
	/// </summary>
	static void Photo(int index) {
		Player.Run("call TakePhoto#" + index + ".PromptTakePhoto");
		Player.Run("wait 0.3");
	}

	// Documents (the counterpart one too, answering yes to its question) and both signatures of 4927810.
	static void DocumentsAndSignatures() {
		// Three document photos and Yes to the counterpart question move on to the first
		// Signatures page. Two signed pages, CHECK_SIGN and FINAL_REPORT in the server's records,
		// end the voucher offline.
		Photo(1);
		Photo(2);
		Photo(3);
		Player.Run("call LabelRefDocumentCheck#1.hasCounterpart");
		Player.Run("call YesNoDialog.YesClick");
		Assert.Equal("Signatures", Proceed());
		Player.Run("drag 100 300 400 450");
		Proceed();
		Player.Run("drag 100 300 400 450");
		Proceed();
		Assert.Equal(Word("common", "voucher_offline_end"), Player.Run("show AlertDialog.message"));
	}

	static long Stored(long voucher) {
		DBManager db = DBManager.instance;
		// The sum over all eight item DAOs; 0 means nothing of the voucher is left to send.
		return db.DocumentDAO.count(voucher) + db.DamageDAO.count(voucher) + db.ModificationDAO.count(voucher) + db.SignatureDAO.count(voucher)
			+ db.PositionDAO.count(voucher) + db.DataChangesDAO.count(voucher) + db.SurveryDAO.count(voucher) + db.CifDAO.count(voucher);
	}

	static EVVIVIAVoucherDTO StoredVoucher(long id) {
		// Null once the voucher is gone from the installer's stored list.
		return DBManager.instance.VoucherDAO.select(TestApp.USER).SingleOrDefault(v => v.IdVoucher == id);
	}

	[Fact]
	public void SavingASearchRowStoresTheVoucherAndSavingItAgainUpdatesIt() {
		TestApp.Boot();
		Login();
		SaveVoucher("AB123CD");
		// Stored the first time, so the row's save button is hidden; a new search shows it again,
		// and saving again reports an update.
		Assert.Equal(Word("pageSearchVoucher", "voucher_stored"), Player.Run("show AlertDialog.message"));
		Assert.Equal("False", Player.Run("show ResultRowSearchVoucher#0.btSaveVoucher.gameObject"));
		Search("AB123CD");
		Player.Run("call ResultRowSearchVoucher#0.DoClickSaveVoucher");
		Assert.Equal(Word("pageSearchVoucher", "voucher_stored_updated"), Player.Run("show AlertDialog.message"));
	}

	[Fact]
	public void StoredSearchListsTheInstallersSavedVouchersByCriteriaAndRunsAfterAnOfflineLogin() {
		TestApp.Boot();
		Login();
		SaveVoucher("AB123CD");
		Search("CD456EF");
		Player.Run("call ResultRowSearchVoucher#0.DoClickSaveVoucher");
		Player.Run("set SearchVoucher.toggleSearchVoucherSaved true");
		// The stored search's partial plate match ignores case and picks only 4927810.
		Search("cd4");
		Assert.Equal(new[] { "4927810" }, Rows());

		// After an offline login the stored search runs by itself and lists both of the
		// installer's vouchers; another installer sees none.
		OfflineLogin(TestApp.USER, TestApp.PASSWORD);
		Assert.True(Player.WaitUntil(() => Rows().Length == 2));
		Assert.Equal(new[] { "4927809", "4927810" }, Rows());
		OfflineLogin("INST-7654321", "neri2024");
		Assert.Empty(Rows());
	}

	[Fact]
	public void AStoredVoucherWorkedOfflineStoresEveryStepSkipsTheDiagnosticAndEndsCompleted() {
		TestApp.Boot();
		Login();
		OpenStored("AB123CD");
		Photo(1);
		Photo(3);
		// Photos 1 and 3 are enough for the documents step here; a press and the damage popup's OK
		// record one damage.
		Assert.Equal("Vehicle check", Proceed());
		Player.Run("press 500 400");
		Player.Run("call VehicleCheckDamagesPanel.createNewPopup");
		Player.Run("wait 0.2");
		Player.Run("call CheckDamagesPrefab#0.DoOk");
		Assert.Equal("Vehicle change", Proceed());
		Photo(6);
		Assert.Equal("Signatures", Proceed());
		Player.Run("drag 100 300 400 450");
		// The association proceeds with nothing entered, and the diagnostic is skipped, so the
		// position step goes straight on to the mileage.
		Assert.Equal("Terminal association", Proceed());
		Assert.Equal("Terminal position", Proceed());
		Player.Run("drag 200 60 450 450");
		Player.Run("drag 400 60 500 450");
		Player.Run("drag 600 60 550 450");
		Player.Run("drag 800 60 600 450");
		Assert.Equal("Update mileage", Proceed());
		Player.Run("set SendChangeVehicle.kmCar 12345");
		Assert.Equal("RF cards", Proceed());
		Assert.Equal("Signatures", Proceed());
		Player.Run("drag 100 300 400 450");
		Assert.Equal("Survey", Proceed());
		Proceed();
		Assert.Equal(Word("common", "voucher_offline_end"), Player.Run("show AlertDialog.message"));

		DBManager db = DBManager.instance;
		// Counts per DAO: documents 2, damages 1, modifications 1, signatures 2, positions 1, data
		// changes 1, survey 1.
		Assert.Equal(new long[] { 2, 1, 1, 2, 1, 1, 1 }, new[] { db.DocumentDAO.count(4927809), db.DamageDAO.count(4927809), db.ModificationDAO.count(4927809),
			db.SignatureDAO.count(4927809), db.PositionDAO.count(4927809), db.DataChangesDAO.count(4927809), db.SurveryDAO.count(4927809) });
		Assert.True(StoredVoucher(4927809).Completed);
	}

	[Fact]
	public void ANetworkFailureOffersToGoOfflineAndTheStepIsStoredInstead() {
		TestApp.Boot();
		Login();
		Search("CD456EF");
		Player.Run("call ResultRowSearchVoucher#0.DoClick");
		Player.Run("wait 1");
		Player.Run("set PanelToggleGroupScript.toggleNoFailure true");
		Assert.Equal("Documents", Proceed());
		Photo(1);
		Photo(3);
		TestApp.StopServer();
		Proceed();
		// The send fails and the app offers to go offline; the voucher is saved, with the
		// logged-in installer, only when Yes is chosen.
		Assert.True(Player.WaitUntil(() => Engine.Live<YesNoDialog>().Single().message.text == Word("common", "goto_offline")));
		Assert.Null(StoredVoucher(4927810));
		Player.Run("call YesNoDialog.YesClick");
		Assert.NotNull(StoredVoucher(4927810));
		Assert.Equal(TestApp.USER, DBManager.instance.InstallerDAO.selectAll().Single().Username);
		// The step is then stored instead of sent, and the flow goes on.
		Assert.Equal("Signatures", Proceed());
		Assert.Equal(2, DBManager.instance.DocumentDAO.count(4927810));
	}

	[Fact]
	public void TheDaemonSendsEachCompletedVouchersItemsInOrderAndSkipsAVoucherWhoseItemIsRejected() {
		TestApp.Boot();
		Login();
		SaveVoucher("EF789GH");
		// A stored damage that the server refuses (unknown severity), in a completed voucher.
		DBManager.instance.DamageDAO.insert(new EVVIVIADamageDTO { IdDamage = 1, VoucherID = "4927811", DamageType = "0", DamageSeverity = "Severe", PosX = "1", PosY = "1" });
		// Marking it completed makes it one that the Daemon sends.
		EVVIVIAVoucherDTO rejected = StoredVoucher(4927811);
		rejected.Completed = true;
		DBManager.instance.VoucherDAO.update(rejected);
		OpenStored("CD456EF");
		Player.Run("set PanelToggleGroupScript.toggleNoFailure true");
		Assert.Equal("Documents", Proceed());
		DocumentsAndSignatures();

		SyncButtonScript sync = Engine.Live<SyncButtonScript>().Single();
		// Sent vouchers are deleted, so this waits up to 60 s for 4927810 to go.
		Assert.True(Player.WaitUntil(() => StoredVoucher(4927810) == null, 60));
		// 4927810's sent items reset the retries; 4927811 is skipped at the last of them (the full backoff takes two minutes).
		Player.Run("set Daemon.retry 4");
		Assert.True(Player.WaitUntil(() => sync.warningAnimator.GetBool("show"), 60));
		// Items are sent in the order they were stored, each document with its offline index and
		// last flag.
		Assert.Equal(new[] {
			"CHECK_DOC documents (offline item 0, last False): Driving licence: photo of 5410 bytes",
			"CHECK_DOC documents (offline item 1, last False): Driving licence counterpart: photo of 5410 bytes, counterpart TRUE",
			"CHECK_DOC documents (offline item 2, last True): Vehicle registration document: photo of 5410 bytes",
			"CHECK_SIGN signatures: installer photo of 1211 bytes, customer photo of 1211 bytes, locale EN",
			"FINAL_REPORT signatures: installer photo of 1211 bytes, customer photo of 1211 bytes, locale EN" }, Recorded("4927810"));
		Assert.Equal(0, Stored(4927810));
		// Nothing of 4927811 reached the server's records, its damage is still stored, and the
		// sync popup lists it both as remaining and with a warning.
		Assert.Empty(Recorded("4927811"));
		Assert.Equal(1, Stored(4927811));
		Player.Run("call SyncButtonScript.ShowPopup");
		Assert.Equal(string.Format(Word("offlineDaemon", "remaining_items"), 1) + "\n\n" + Word("offlineDaemon", "remaining_vouchers") + "\n<b>4927811\n</b>\n"
			+ Word("offlineDaemon", "warning_vouchers") + "\n<b>4927811\n</b>", sync.popOverText.text);
	}

	[Fact]
	public void TheDaemonPassesOverARefusedInstallerAndAVoucherWhoseItemCannotBeSent() {
		TestApp.Boot();
		DBManager db = DBManager.instance;
		// An installer whose stored password the server refuses is added before the login, and
		// then two completed vouchers of the test user are inserted directly.
		db.InstallerDAO.insert(new EVVIVIAInstallerDTO { Username = "INST-7654321", Password = "outdated" });
		Login();
		db.InstallerDAO.insert(new EVVIVIAInstallerDTO { Username = TestApp.USER, Password = TestApp.PASSWORD });
		foreach (long id in new long[] { 4927809, 4927810 }) {
			db.VoucherDAO.insert(new EVVIVIAVoucherDTO { IdVoucher = id, Completed = true }, 1, TestApp.USER);
		}
		// A document of a type that the login's list does not have: sending it throws every time.
		db.DocumentDAO.insert(new EVVIVIADocumentDTO { IdDocument = 1, VoucherID = "4927809", recordIndex = 9, lastIndex = true });
		// The second voucher's one item can be sent.
		db.DataChangesDAO.insert(new EVVIVIAVehicleDataChangesDTO { IdChange = 1, VoucherID = "4927810", km = "1000", plate = "CD456EF" });
		Assert.True(Player.WaitUntil(() => StoredVoucher(4927810) == null, 60));
		// Only 4927810's record arrives, so neither the refused installer nor the failing document
		// of 4927809 stops the Daemon; that document stays stored.
		Assert.Equal(new[] { "VEHICLE_DATA_EDIT km 1000, plate CD456EF" }, Recorded("4927810"));
		Assert.Equal(1, Stored(4927809));
	}

	[Fact]
	public void ItemsStoredInOneRunAreSentByTheDaemonInALaterRun() {
		TestApp.Boot();
		Login();
		SaveVoucher("CD456EF");
		// After the offline login the saved voucher is opened from the stored list.
		OfflineLogin(TestApp.USER, TestApp.PASSWORD);
		Player.Run("wait 0.6");
		Player.Run("call ResultRowSearchVoucher#0.DoClick");
		Player.Run("wait 1");
		// With the server stopped, the damage CIF with its photo and two signatures is stored as
		// one item, and the app goes back to the search.
		TestApp.StopServer();
		Player.Run("set PanelToggleGroupScript.toggleDamage true");
		Photo(0);
		Proceed();
		Player.Run("drag 100 100 400 150");
		Player.Run("drag 700 100 900 150");
		Assert.Equal(Word("pageSearchVoucher", "title_pageSearchVoucher"), Proceed());
		Assert.Equal(1, Stored(4927810));

		// A new boot that keeps the data: the Daemon of this run finds the stored item, sends it
		// and deletes the voucher.
		TestApp.Boot(keepData: true);
		Assert.True(Player.WaitUntil(() => StoredVoucher(4927810) == null, 40));
		Assert.StartsWith("CIF failure: Vehicle too damaged, image type 1 photo of", Recorded("4927810").Single());
		Assert.Equal(0, Stored(4927810));
	}
}
