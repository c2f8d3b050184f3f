/*
 * End-to-end tests of the voucher steps from the terminal association on, run against the booted
 * app and its local test server through Player script lines ("set", "call", "drag", "scan",
 * "wait", "show"). Each test logs in and opens a voucher at the step it checks by walking
 * PanelSwitch forward. It then fills the panel, proceeds, and checks the alert, the page title
 * that follows and the records the server prints. The console is redirected to printed for each
 * test instance and restored on Dispose, so those records, the web view URL and the PDF viewer
 * path can be searched as text.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestApp;

/// <summary>
/// The steps from the OBU association on, each reached by logging in, searching and picking a voucher; what the
/// app and the server print (web view, PDF viewer, the server's records) is kept in printed.
/// </summary>
public class DeviceStepsTests : IDisposable {
	/// <summary>
	/// Voucher ids searched in the tests: one that goes through every step, one that opens with the
	/// CIF, and a disassembly.
	/// </summary>
	const string ALL_STEPS = "4927809", WITH_CIF = "4927810", DISASSEMBLY = "4927811";
	/// <summary>
	/// Entered or scanned at the association; the diagnostic test checks that the terminal
	/// activated is this same IMEI.
	/// </summary>
	const string IMEI = "356000000000001";

	readonly TextWriter console = Console.Out;
	readonly StringWriter printed = new StringWriter();

	public DeviceStepsTests() {
		// Synchronized, since the app's background requests and the server may write while a test
		// reads printed.
		Console.SetOut(TextWriter.Synchronized(printed));
	}

	public void Dispose() {
		Console.SetOut(console);
	}

	/// <summary>
	/// Runs each script line in order and fails the test on the first result that starts with
	/// "error", naming the line.
	/// </summary>
	static void Do(params string[] lines) {
		foreach (string line in lines) {
			string result = Player.Run(line);
			Assert.False(result.StartsWith("error"), line + ": " + result);
		}
	}

	static string Title() {
		return Engine.Live<TopBar>().First().title.text;
	}

	/// <summary>
	/// The alert counts as shown only while its canvas group is fully opaque.
	/// </summary>
	static bool Alerted() {
		return Engine.Live<AlertDialog>().First().canvasGroup.alpha == 1;
	}

	static void WaitTitle(string page, string field) {
		// Compares with the localised word, so the wait follows the app's current language; on
		// timeout the message names the page still shown.
		Assert.True(Player.WaitUntil(() => Title() == Word(page, field)), "still on " + Title());
	}

	// The alert's message, then its OK.
	static string Alert() {
		Assert.True(Player.WaitUntil(Alerted));
		string message = Show("AlertDialog.message");
		Do("call AlertDialog.CloseAlert");
		return message;
	}

	/// <summary>
	/// Clicks Proceed and confirms the YesNoDialog it opens. The button must already be enabled, or
	/// the click would prove nothing.
	/// </summary>
	static void Proceed() {
		Assert.True(Engine.Live<ProceedScript>().First().button.interactable, "Proceed is disabled");
		Do("call ProceedScript.DoClick", "call YesNoDialog.YesClick");
	}

	// Proceed with something missing: the message it shows.
	static string Refused() {
		// A refused Proceed opens an alert instead of the confirmation, so no YesClick is sent.
		Assert.True(Engine.Live<ProceedScript>().First().button.interactable, "Proceed is disabled");
		Do("call ProceedScript.DoClick");
		return Alert();
	}

	static void Search(string voucher) {
		Do("set SearchVoucher.txtVoucherID " + voucher, "call SearchVoucher.DoSearchVoucher");
		// Rows without a voucher do not count, so this waits for the results to arrive before
		// clicking the first row.
		Assert.True(Player.WaitUntil(() => Engine.Live<ResultRowSearchVoucher>().Any(r => r.EvviviaVoucher != null)));
		Do("call ResultRowSearchVoucher#0.DoClick");
	}

	// Logs in and picks the voucher (after the search panel's own delayed enabling, 1 s); then PanelSwitch.GotoNextPanel,
	// what each step's success calls, moves on to the step.
	static void Open(string voucher, string step) {
		TestApp.Boot();
		TestApp.Login();
		Do("wait 1");
		Search(voucher);
		GoTo(step);
	}

	static void GoTo(string step) {
		PanelSwitch panelSwitch = Engine.Live<PanelSwitch>().First();
		// Steps forward until the current entry of the step list is the wanted code; the wait lets
		// the new panel set itself up.
		while (panelSwitch.BitmaskList[panelSwitch.BitmaskIndex] != step) {
			Do("call PanelSwitch.GotoNextPanel");
		}
		Do("wait 0.3");
	}

	static void Associate() {
		// Fills both terminal fields by hand, proceeds and dismisses the activation alert, so that
		// later steps have a terminal.
		Do("set OBUAssociationPanel.txtImei " + IMEI, "set OBUAssociationPanel.txtSerialNumber SN-0001");
		Proceed();
		Alert();
	}

	// Proceed finds no server and No keeps the step; the server comes back and Proceed sends again.
	static void ProceedWithNoServerThenAgain() {
		TestApp.StopServer();
		Proceed();
		Assert.True(Player.WaitUntil(() => Show("YesNoDialog.message") == Word("common", "goto_offline")));
		Do("call YesNoDialog.NoClick");
		TestApp.StartServer();
		Proceed();
	}

	static int CardRows() {
		// Template rows are kept in the scene for cloning and are left out of the count.
		return Engine.Live<CardRFRow>().Count(r => !Scenes.IsTemplate(r.gameObject));
	}

	[Fact]
	public void AssociationTakesImeiAndSerialFromTheScanner() {
		Open(ALL_STEPS, "ASSOCIATION");
		Assert.Equal(ALL_STEPS, Show("OBUAssociationPanel.txtVoucherId"));
		// Proceed with both fields empty is refused.
		Assert.Equal(Word("pageVoucherIMEI", "mess_imei_sn_required"), Refused());

		// One scan carries both values separated by a space; ScanBarcodeSplitter puts the IMEI and
		// the serial in their own fields.
		Do("scan " + IMEI + " SN-0001", "call ScanBarcodeSplitter.Scan");
		Assert.Equal(IMEI, Show("OBUAssociationPanel.txtImei"));
		Assert.Equal("SN-0001", Show("OBUAssociationPanel.txtSerialNumber"));
		Proceed();
		Assert.Equal(Word("pageVoucherIMEI", "mess_terminal_activated"), Alert());
		Assert.Contains(ALL_STEPS + " ASSOCIATION IMEI " + IMEI + ", serial SN-0001", printed.ToString());
		// A successful association sets the voucher's Gps flag.
		Assert.Equal("true", ServicesManager.instance.evviviaMobileVoucher.Gps.Value);
		WaitTitle("pageOBUPosition", "title_pageOBUPosition");
	}

	[Fact]
	public void PositionSendsTheItemsDroppedInTheOutsideViewWithTheNote() {
		Open(ALL_STEPS, "INSTALLATION");
		Assert.Equal("True", Show("OBUPositionPanel.rightDrive"));
		// Drags from the item bar into the first view. Proceeding from there is refused with a GPS
		// message, which ends with a newline, as each message line does.
		Do("drag 200 60 400 450", "drag 400 60 500 450", "drag 600 60 600 450");
		Assert.Equal(Word("pageOBUPosition", "mess_pos_gps_invalid") + "\n", Refused());

		// The outside view takes the three items moved back over and a fourth from the bar; the
		// server's record lists the four items with the note.
		Do("call OBUPositionPanel.changeView");
		Do("drag 400 450 300 250", "drag 500 450 400 250", "drag 600 450 500 250", "drag 800 60 600 250");
		Do("call TakeNote.DoTakeNote", "set NoteDialogBox.testoNote Under the dashboard", "call NoteDialogBox.DoOk");
		Proceed();
		WaitTitle("pageDiagnostic", "title_pageDiagnostic");
		Assert.Contains(ALL_STEPS + " INSTALLATION outside view, BB;ACC;GPS;GSM at ", printed.ToString());
		Assert.Contains("right-hand drive 1, note \"Under the dashboard\"", printed.ToString());
	}

	[Fact]
	public void DiagnosticPollsUntilTheTerminalAnswersThenProceedActivatesIt() {
		Open(ALL_STEPS, "ASSOCIATION");
		Associate();
		// The terminal must be associated first, so that activation has an IMEI; Proceed stays
		// disabled until the diagnostic gets an answer.
		GoTo("ACTIVATION");
		Assert.Equal("False", Show("ProceedScript.button.interactable"));

		// The diagnostic's banner alert and the OPERATIVE state come before Proceed is enabled.
		Do("call OBUDiagnosticPanel.DoStartDiagnostic");
		Assert.Equal(Word("pageDiagnostic", "mess_banner_can_active"), Alert());
		Assert.Equal("OPERATIVE", Show("OBUDiagnosticInformations.state"));
		Proceed();
		WaitTitle("pageUpdateKM", "title_pageUpdateKM");
		// Proceed stops the diagnostic and then activates the terminal with the associated IMEI.
		Assert.Contains(ALL_STEPS + " StopDiagnostics", printed.ToString());
		Assert.Contains(ALL_STEPS + " ActivateTerminal (IMEI " + IMEI + ")", printed.ToString());
	}

	[Fact]
	public void VehicleDataSendsTheKm() {
		Open(ALL_STEPS, "VEHICLE_DATA_EDIT");
		// Without a km the step is refused with err_no_km.
		Assert.Equal(Word("pageUpdateKM", "err_no_km"), Refused());

		Do("set ChangeVehicleDataPanel.txtKmCar 12345");
		Proceed();
		WaitTitle("pageCardRF", "cardRF_page_title");
		// The record pairs the km with the voucher's plate.
		Assert.Contains(ALL_STEPS + " VEHICLE_DATA_EDIT km 12345, plate AB123CD", printed.ToString());
	}

	[Fact]
	public void CardRFLearnsCardsThenRemovesOneAndAll() {
		Open(ALL_STEPS, "ASSOCIATION");
		Associate();
		GoTo("CARD_RF");
		CardRFPanel panel = Engine.Live<CardRFPanel>().First();

		// Learning runs until two cards are listed, which can take up to 45 s.
		Do("call SendCardRF.DoStartLearning");
		Assert.True(Player.WaitUntil(() => CardRows() == 2, 45));
		Assert.Equal("ON", panel.lblLearningState.text);
		string removed = Show("CardRFRow#0.lblCardRF");
		// Keeps the removed card's label, to check that the remaining row is the other card and
		// that the server recorded this one.
		Do("call CardRFRow#0.DoRemoveTrasponder", "call YesNoDialog.YesClick");
		Assert.True(Player.WaitUntil(() => CardRows() == 1));
		Assert.NotEqual(removed, Show("CardRFRow#0.lblCardRF"));

		Do("call SendCardRF.DoStopLearning");
		Assert.True(Player.WaitUntil(() => panel.btStatus.interactable));
		Do("call SendCardRF.DoStateRequest");
		Assert.True(Player.WaitUntil(() => panel.lblLearningState.text == "OFF"));
		// No on the remove-all confirmation must give the buttons back and stop the loading
		// animation. Yes sends the removal, and only the next state request empties the list.
		Do("call SendCardRF.DoRemoveAllCards", "call YesNoDialog.NoClick");
		Assert.True(panel.btRemoveAll.interactable && panel.btStatus.interactable, "No left the buttons disabled");
		Assert.False(panel.topBar.LoadingScript.animator.GetBool("enable"));
		Do("call SendCardRF.DoRemoveAllCards", "call YesNoDialog.YesClick");
		Assert.True(Player.WaitUntil(() => panel.btRemoveAll.interactable));
		Do("call SendCardRF.DoStateRequest");
		Assert.True(Player.WaitUntil(() => CardRows() == 0));
		Assert.Equal(Word("pageCardRF", "lbl_no_cards"), panel.lblNoCardRfRow.text);
		// With no cards left, Proceed is refused.
		Assert.Equal(Word("pageCardRF", "mess_invalid"), Refused());
		Assert.Contains(ALL_STEPS + " CARD_RF card " + removed + " removed", printed.ToString());
		Assert.Contains(ALL_STEPS + " CARD_RF all cards removed: ", printed.ToString());
	}

	[Fact]
	public void SurveySendsTheAnswersAndEndsTheVoucher() {
		Open(ALL_STEPS, "SURVEY");
		Assert.Equal("Was the customer present?", Show("LabelRefSurvery#1.labelSurveryQuestion"));
		// Only the second answer is changed; the record shows the first one left at yes.
		Do("set LabelRefSurvery#1.toggleAnswer false");
		Proceed();
		// The survey is the last step, so proceeding sends it, ends the voucher and goes back to
		// the search.
		Assert.Equal(Word("common", "voucher_online_end"), Alert());
		Assert.Contains(ALL_STEPS + " SURVEY Was the vehicle ready on time? yes; Was the customer present? no", printed.ToString());
		WaitTitle("pageSearchVoucher", "title_pageSearchVoucher");

		// With no survey configured the step is skipped, which ends the voucher.
		Open(ALL_STEPS, "FINAL_REPORT");
		// Open boots and logs in again, so the survey is cleared on the new login's user before
		// stepping on from the final report.
		ServicesManager.instance.evviviaMobileLogin.EVVIVIABody.EVVIVIAUser.EVVIVIASurvery = null;
		Do("call PanelSwitch.GotoNextPanel");
		Assert.Equal(Word("common", "voucher_online_end"), Alert());
		WaitTitle("pageSearchVoucher", "title_pageSearchVoucher");
	}

	[Fact]
	public void DisassemblyMaintenanceThenSignedReportOpensItsPdf() {
		Open(DISASSEMBLY, "SMONTAGGIO_DEF");
		// Proceed stays disabled until the maintenance request has been sent.
		Assert.Equal("False", Show("ProceedScript.button.interactable"));
		Do("call SendDisassembly.DoMaintenanceRequest");
		Assert.True(Player.WaitUntil(() => Engine.Live<ProceedScript>().First().button.interactable));
		Proceed();
		Assert.Equal(Word("pageSignature", "title_pageSignature"), Title());

		// The dealer's signature is required; the drag draws it, and the customer is marked
		// unwilling to sign.
		Assert.Equal(Word("pageSignature", "signature_dealer_mandatory"), Refused());
		Do("drag 100 350 400 450", "set DisassembySignaturePanel.toggleUnwilling true");
		// A send that finds no server, then one that the restarted server refuses: Proceed is free again after each.
		ProceedWithNoServerThenAgain();
		// The server's own refusal text is shown as the alert.
		Assert.Equal("Set the maintenance of voucher " + DISASSEMBLY + " first", Alert());
		Assert.Equal("True", Show("ProceedScript.button.interactable"));
		// With maintenance set again, the send succeeds, and the report is saved as summary.pdf
		// and handed to the viewer.
		Do("call SendDisassembly.DoMaintenanceRequest", "wait 0.5");
		Proceed();
		Assert.Equal(Word("common", "voucher_online_end"), Alert());
		string pdf = Path.Combine(Application.persistentDataPath, "summary.pdf");
		Assert.Contains("pdf viewer: " + pdf, printed.ToString());
		// Text in the PDF is checked through its parenthesised string literals.
		string report = File.ReadAllText(pdf);
		Assert.Contains("(Disassembly report)", report);
		Assert.Contains("(- SMONTAGGIO_DEF terminal 356000000000003 set to maintenance)", report);
		Assert.Contains("SMONTAGGIO_FINAL_REPORT signatures: installer photo of", report);
	}

	[Fact]
	public void CifNoFailureGoesOnAndAFailureIsSentWithPhotoGpsDocumentsAndSignatures() {
		TestApp.Boot();
		TestApp.Login();
		// Switches the language to Italian in the settings scene. The return to Main must land on
		// the search page before the voucher is searched.
		Do("call SceneSettings.OpenSettingsScene");
		Assert.True(Player.WaitUntil(() => Engine.LoadedScene == "SettingsScene"));
		Do("call SystemLanguageSetter.SetSystemLanguage IT", "call SceneSettings.LoadMainScene");
		Assert.True(Player.WaitUntil(() => Engine.LoadedScene == "Main" && Title() == Word("pageSearchVoucher", "title_pageSearchVoucher")));
		Do("wait 1");
		Search(WITH_CIF);
		// A voucher with a CIF opens the CIF scene's first panel instead of the steps. Its failure
		// causes are shown in Italian, and Proceed stays disabled until one is chosen.
		Assert.True(Player.WaitUntil(() => Engine.Live<CifSceneScript>().First().panels[0].activeInHierarchy));
		PanelToggleGroupScript causes = Engine.Live<PanelToggleGroupScript>().First();
		Assert.Equal("Veicolo troppo danneggiato", causes.toggleDamage.GetComponentInChildren<Text>().text);
		Assert.Equal("False", Show("TopBar.ProceedButton.interactable"));
		// No failure goes on to the documents step.
		Do("set PanelToggleGroupScript.toggleNoFailure true");
		Proceed();
		WaitTitle("pageDocuments", "title_pageDocuments");

		// The 1.2 s wait covers the search panel's 1 s delayed enabling.
		Do("call PanelSwitch.GotoSearchVoucherPanel", "wait 1.2");
		Search(WITH_CIF);
		Assert.True(Player.WaitUntil(() => Engine.Live<CifSceneScript>().First().panels[0].activeInHierarchy));
		// The location is stopped and the no-show timer is set to 1 s. The first Proceed comes
		// before the time is up; the second, after it, lists the missing photo and GPS fix on
		// their own lines.
		Input.location.Stop();
		Do("set CifNoShowTimer.timesecond 1", "set PanelToggleGroupScript.toggleNoShow true", "wait 0.1");
		Assert.Contains(Word("cif", "no_show_left"), Show("CifNoShowTimer.timer"));
		Proceed();
		Assert.Equal(Word("cif", "time_invalid") + "\n", Alert());
		Do("wait 1.5");
		Proceed();
		Assert.Equal(Word("cif", "image_missing") + "\n" + Word("cif", "gps_location_invalid") + "\n", Alert());

		Input.location.Start();
		// Restarting the location and taking a photo clears those. A missing-documents failure
		// then needs the V5C box and a note before Proceed goes on to the signatures.
		Do("call TakePhoto.PromptTakePhoto", "wait 0.2");
		Do("set PanelToggleGroupScript.toggleDocument true");
		Proceed();
		Assert.Equal(Word("cif", "document_missing") + "\n", Alert());
		Do("set CifSceneScript.checkV5c true", "call TakeNote.DoTakeNote", "set NoteDialogBox.testoNote Libretto smarrito", "call NoteDialogBox.DoOk");
		Proceed();
		// Two drags give the installer's and the customer's signatures.
		Do("drag 100 120 400 150", "drag 600 120 900 150");
		Proceed();
		Assert.Equal(Word("cif", "send_success"), Alert());
		WaitTitle("pageSearchVoucher", "title_pageSearchVoucher");
		// The record carries the cause, the photo, the position with its time, the documents and
		// the note.
		Assert.Contains(WITH_CIF + " CIF failure: Documents missing, image type 5 photo of ", printed.ToString());
		Assert.Contains(", at 45.4642;9.19 on ", printed.ToString());
		Assert.Contains(", documents V5C_LOG, installer photo of ", printed.ToString());
		Assert.Contains("note \"Libretto smarrito\"", printed.ToString());

		// A second report starts from a reset form: no photo, and no note of the first.
		Do("wait 1.2");
		Search(WITH_CIF);
		Assert.True(Player.WaitUntil(() => Engine.Live<CifSceneScript>().First().panels[0].activeInHierarchy));
		Do("set PanelToggleGroupScript.toggleTuning true");
		Proceed();
		Assert.Equal(Word("cif", "image_missing") + "\n", Alert());
		Do("call TakePhoto.PromptTakePhoto", "wait 0.2");
		Proceed();
		Do("drag 100 120 400 150", "drag 600 120 900 150");
		Proceed();
		Assert.Equal(Word("cif", "send_success"), Alert());
		// Only this second failure's record line is checked: the first report's note must not
		// carry over.
		string second = printed.ToString().Split('\n').Single(l => l.Contains(" CIF failure: Vehicle modified"));
		Assert.DoesNotContain("note", second);

		// A no-show whose first send finds no server goes again, signed by the installer alone.
		Do("wait 1.2");
		Search(WITH_CIF);
		Assert.True(Player.WaitUntil(() => Engine.Live<CifSceneScript>().First().panels[0].activeInHierarchy));
		// The no-show time runs out during the 1.5 s wait, and the single drag signs for the
		// installer only.
		Do("set CifNoShowTimer.timesecond 1", "set PanelToggleGroupScript.toggleNoShow true", "wait 1.5", "call TakePhoto.PromptTakePhoto", "wait 0.2");
		Proceed();
		Do("drag 100 120 400 150");
		ProceedWithNoServerThenAgain();
		Assert.Equal(Word("cif", "send_success"), Alert());
		string third = printed.ToString().Split('\n').Single(l => l.Contains(" CIF failure: Customer no-show"));
		// The record ends by saying that the customer did not sign.
		Assert.EndsWith(" bytes, customer did not sign", third.TrimEnd());
	}

	[Fact]
	public void VdsOpensTheInstallersUrlAndBackResumesTheStep() {
		Open(ALL_STEPS, "CHECK_DOC");
		// Asks for the VDS URL and opens it in the VDS scene's web view, with the installer as
		// dealer.
		Do("call SceneVDS.SendVDSURLRequest");
		Assert.True(Player.WaitUntil(() => Engine.LoadedScene == "VDSScene"));
		Do("wait 0.2");
		Assert.Contains("web view: http://vds.example/datasheet?dealer=" + TestApp.USER, printed.ToString());
		Do("call SceneVDS.LoadMainScene");
		// MainPanel must exist again before the title is read.
		Assert.True(Player.WaitUntil(() => Engine.LoadedScene == "Main" && GameObject.Find("MainPanel") != null));
		WaitTitle("pageDocuments", "title_pageDocuments");
	}
}
