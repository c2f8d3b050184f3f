/*
 * Drives the running app through the Player's text commands to check voucher search, forced
 * disassembly and each installation step of voucher 4927809 against the in-process backend. The
 * constructor sends the console into one synchronized buffer before booting and logging in, so
 * everything printed during the test collects there; Recorded polls that buffer, and Dispose
 * restores the original writer. Search fills the form and waits for it to unlock, OpenVoucher
 * builds on Search and then jumps the main PanelSwitch to a named step, and Photo, Note and
 * Proceed act on the opened step. Each test starts from the search panel that the constructor
 * waits for.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestApp;

/// <summary>
/// Voucher search and the installation steps of voucher 4927809, online, from the Main scene. What the app
/// prints and the server records (both write to the console) is read back as the visible result.
/// </summary>
public class SearchAndCheckTests : IDisposable {
	/// <summary>
	/// Kept so that Dispose can put back the writer that was current before the constructor
	/// replaced it.
	/// </summary>
	readonly TextWriter console = Console.Out;
	/// <summary>
	/// Collects everything written to the console for the whole test; it is only read under a lock
	/// on log.
	/// </summary>
	readonly StringWriter output = new StringWriter();
	/// <summary>
	/// Synchronized wrapper around output that becomes Console.Out, so writes from other threads
	/// are serialized; Recorded locks on this same wrapper while it reads output.
	/// </summary>
	readonly TextWriter log;

	public SearchAndCheckTests() {
		log = TextWriter.Synchronized(output);
		// Redirected before Boot so that output from startup and login is captured too.
		Console.SetOut(log);
		TestApp.Boot();
		// Login needs the LoginScene that Boot has already waited for.
		TestApp.Login();
		WaitForTheSearchPanel();
	}

	/// <summary>
	/// Only the console is restored here; the backend keeps running until the next Boot, which
	/// stops it before starting a new one.
	/// </summary>
	public void Dispose() {
		Console.SetOut(console);
	}

	// Going to the search shows its panel again one second later (PanelSwitch.GotoSearchVoucherPanel).
	static void WaitForTheSearchPanel() {
		// The extra tenth of a second gives the one-second delay some margin before the next
		// command touches the panel.
		Player.Run("wait 1.1");
	}

	static T Find<T>() where T : UnityEngine.Object {
		// Engine.Live can also return template objects, which are skipped; First throws if no
		// live, non-template instance exists.
		return Engine.Live<T>().First(o => !Scenes.IsTemplate(Scenes.GameObjectOf(o)));
	}

	static string Title {
		get { return Find<TopBar>().title.text; }
	}

	static string Message {
		get { return Find<AlertDialog>().message.text; }
	}

	void Recorded(string text) {
		// The check is a substring match, so callers split a record around parts that vary, such
		// as the byte count between "photo of " and " bytes".
		Assert.True(Player.WaitUntil(() => { lock (log) { return output.ToString().Contains(text); } }), "not recorded: " + text);
	}

	// Each entry "field value", e.g. "txtPlate AB123CD".
	static void Search(params string[] fields) {
		// Clears the form first so that fields set by an earlier search are not combined with the
		// new ones.
		Player.Run("call SearchVoucher.ClearForm");
		foreach (string field in fields) {
			// An entry like "txtPlate CD456EF" becomes the command "set SearchVoucher.txtPlate
			// CD456EF".
			Player.Run("set SearchVoucher." + field);
		}
		Player.Run("call SearchVoucher.DoSearchVoucher");
		// The form's canvas group turns interactable again once the search has been answered,
		// whether with rows or with an alert.
		Assert.True(Player.WaitUntil(() => Find<SearchVoucher>().canvasGroup.interactable));
		Player.Run("wait 0.1");
	}

	// Picks voucher 4927809; the steps before the wanted one belong to other jobs, so the flow goes straight there.
	static void OpenVoucher(string step) {
		Search("txtVoucherID 4927809");
		Player.Run("call ResultRowSearchVoucher#0.DoClick");
		PanelSwitch panels = UIUtil.GetMainPanelSwitch();
		// If clicking the row lands on a different step, the index is set to where step sits in
		// BitmaskList and that panel is opened; step has to be one of the names in that list.
		if (panels.BitmaskList[panels.BitmaskIndex] != step) {
			panels.BitmaskIndex = Array.IndexOf(panels.BitmaskList, step);
			panels.GotoCurrentPanel();
		}
		Player.Run("wait 0.2");
	}

	static void Proceed() {
		// The Proceed button first asks for confirmation, and only Yes moves on.
		Player.Run("call ProceedScript.DoClick");
		Player.Run("call YesNoDialog.YesClick");
	}

	static TargetNotePhoto Photo(TakePhoto takePhoto) {
		// The target is taken from the first target object before prompting, so that its
		// imageBase64 can be polled until the photo arrives.
		TargetNotePhoto target = takePhoto.targetGameObjects[0].GetComponentInChildren<TargetNotePhoto>();
		takePhoto.PromptTakePhoto();
		Assert.True(Player.WaitUntil(() => !string.IsNullOrEmpty(target.imageBase64)));
		return target;
	}

	static void Note(TakeNote takeNote, string text) {
		takeNote.DoTakeNote();
		// Filtering on takeNote and taking the last match picks the dialog that this call just
		// opened, even if dialogs opened for other notes are still live.
		NoteDialogBox dialog = Engine.Live<NoteDialogBox>().Last(d => d.takeNote == takeNote);
		dialog.testoNote.text = text;
		dialog.DoOk();
	}

	static GameObject DocumentRow(int i) {
		return Find<DocumentCheck>().rowsDocument[i];
	}

	[Fact]
	public void SearchShowsTheServersVouchersOrSaysWhyNot() {
		// A search with an empty form is refused with the alert that asks for search parameters.
		Player.Run("call SearchVoucher.DoSearchVoucher");
		Assert.Equal(Word("pageSearchVoucher", "mess_insert_search_param"), Message);
		Search("txtName Mario", "txtSurname Rossi");
		Assert.Equal("AB123CD", Player.Run("show ResultRowSearchVoucher#0.labelPlate"));
		// Each tuple holds the field to fill, its value and the voucher id expected in the first
		// result row.
		foreach (var (field, value, id) in new[] { ("txtPlate", "CD456EF", "4927810"), ("txtVoucherID", "4927809", "4927809"), ("txtVin", "VF1RFB00000000003", "4927811") }) {
			Search(field + " " + value);
			Assert.Equal(id, Player.Run("show ResultRowSearchVoucher#0.labelVoucherId"));
		}
		// With change of vehicle switched on, a different request goes out, and the backend
		// records it as "SearchForCov" followed by the VIN with a leading run of underscores.
		Player.Run("set SearchVoucher.toggleChangeOfVehicle true");
		Search("txtVin VF1RFB00000000003");
		Recorded("SearchForCov ____VF1RFB00000000003");
		Assert.Equal("Luca", Player.Run("show ResultRowSearchVoucher#0.labelName"));
		Search("txtPlate ZZ999ZZ");
		Assert.Equal("No voucher found", Message);
		Search("txtName Mario", "txtSurname Rossi/Bianchi");
		Assert.Equal("No voucher found", Message);
		// After a search that finds nothing, no non-template result rows remain from the earlier
		// searches.
		Assert.DoesNotContain(Engine.Live<ResultRowSearchVoucher>(), r => !Scenes.IsTemplate(r.gameObject));
	}

	[Fact]
	public void ForceDisassemblyOfAnotherInstallersVoucherSearchesItAgain() {
		// This plate belongs to a voucher installed by someone else, so a Yes/No dialog appears
		// instead of a result row.
		Search("txtPlate GH012IJ");
		Assert.StartsWith("Voucher 4927812 was installed by another installer\n", Player.Run("show YesNoDialog.message"));
		Player.Run("call YesNoDialog.YesClick");
		Assert.Equal("4927812", Player.Run("show SearchVoucherToDisassembly.txtVoucherID"));
		// With the tax code and plate still empty, the request is refused locally with the same
		// message as the empty search.
		Player.Run("call SearchVoucherToDisassembly.DoClickForceDisassembly");
		Assert.Equal(Word("pageSearchVoucher", "mess_insert_search_param"), Message);
		Player.Run("set SearchVoucherToDisassembly.txtCF NRANNA80A41F205X");
		Player.Run("set SearchVoucherToDisassembly.txtPlate XX000XX");
		Player.Run("call SearchVoucherToDisassembly.DoClickForceDisassembly");
		Assert.True(Player.WaitUntil(() => Message == "The plate does not match voucher 4927812"));
		// After the refusal, the form accepts input again so that the plate can be corrected.
		Assert.True(Find<SearchVoucherToDisassembly>().canvasGroup.interactable, "the refused form stays locked");
		Player.Run("set SearchVoucherToDisassembly.txtPlate GH012IJ");
		Player.Run("call SearchVoucherToDisassembly.DoClickForceDisassembly");
		// The record carries both installer codes, reason 0 and the tax code that was entered.
		Recorded("4927812 ForceDisassembly by INST-1234567 (installed by INST-7654321), reason 0, customer tax code NRANNA80A41F205X");
		// On success the voucher is searched again, and its row appears among the results.
		Assert.True(Player.WaitUntil(() => Engine.Live<ResultRowSearchVoucher>().Any(r => r.labelName.text == "Anna")));
		Assert.Equal("0", Player.Run("show SearchVoucherToDisassembly.canvasGroup"));
	}

	[Fact]
	public void PickingAVoucherStartsAtItsStepAndBackReturnsToTheSearch() {
		Search("txtVoucherID 4927809");
		Player.Run("call ResultRowSearchVoucher#0.DoClick");
		// Clicking the row opens the voucher's first step, the document check, with the slider
		// visible at 0.
		Assert.Equal(Word("pageDocuments", "title_pageDocuments"), Title);
		Assert.Equal("True", Player.Run("show TopBar.slider"));
		Assert.Equal("0", Player.Run("show Slider.value"));
		Assert.Equal("Driving licence", Player.Run("show LabelRefDocumentCheck#0.labelNameDocument"));
		// A step list written with spaces after the commas counts the same steps.
		BitmaskList steps = ServicesManager.instance.evviviaMobileVoucher.BitmaskList;
		steps.StringValue = steps.StringValue.Replace(",", ", ");
		// The slider reaching 1 shows that the edited list still gives the same step positions.
		Player.Run("call PanelSwitch.GotoNextPanel");
		Assert.Equal("1", Player.Run("show Slider.value"));
		// Titles change at once, but the panels swap only later, so their visibility is polled.
		Player.Run("call PanelSwitch.GotoSearchVoucherPanel");
		Assert.Equal(Word("pageSearchVoucher", "title_pageSearchVoucher"), Title);
		Assert.True(Player.WaitUntil(() => Find<SearchVoucher>().gameObject.activeSelf && !Find<DocumentCheck>().gameObject.activeSelf));
	}

	[Fact]
	public void ProceedAsksFirstAndNoKeepsTheStep() {
		OpenVoucher("CHECK_MOD");
		Player.Run("call ProceedScript.DoClick");
		Assert.Equal(Word("common", "proceed_confirm"), Player.Run("show YesNoDialog.message"));
		// No closes the dialog and keeps the step, leaving the Proceed button enabled.
		Player.Run("call YesNoDialog.NoClick");
		Player.Run("wait 0.5");
		Assert.Equal("True", Player.Run("show TopBar.ProceedButton.interactable"));
		Assert.Equal(Word("pageChangeAuto", "title_pageChangeAuto"), Title);
		Proceed();
		Recorded("4927809 CHECK_MOD modifications: none");
		Assert.True(Player.WaitUntil(() => Title == Word("pageSignature", "title_pageSignature")));
	}

	[Fact]
	public void DocumentCheckSendsPhotosNotesAndTheCounterpartAnswer() {
		OpenVoucher("CHECK_DOC");
		// Row 1 is the counterpart row, and asking about it opens a Yes/No question about the
		// counterpart.
		DocumentRow(1).GetComponent<LabelRefDocumentCheck>().hasCounterpart();
		Assert.Equal(Word("pageDocuments", "warning_doc_Counterpart"), Player.Run("show YesNoDialog.message"));
		Player.Run("call YesNoDialog.YesClick");
		Player.Run("call ProceedScript.DoClick");
		// Proceeding without photos lists the two mandatory documents under the error text.
		Assert.Equal(Word("pageDocuments", "error_no_doc_insert") + "\nDriving licence\nVehicle registration document", Message);
		Player.Run("call AlertDialog.CloseAlert");
		// Aborting returns to the search, whose panel comes back a second later, hence the wait
		// before the voucher is opened again.
		Player.Run("call SendDocumentCheck.DoAbort");
		Assert.True(Player.WaitUntil(() => Title == Word("pageSearchVoucher", "title_pageSearchVoucher")));
		WaitForTheSearchPanel();
		OpenVoucher("CHECK_DOC");
		Photo(DocumentRow(0).GetComponentInChildren<TakePhoto>());
		Note(DocumentRow(0).GetComponentInChildren<TakeNote>(), "Licence expires 2027");
		Photo(DocumentRow(2).GetComponentInChildren<TakePhoto>());
		DocumentRow(1).GetComponent<LabelRefDocumentCheck>().hasCounterpart();
		// Answering No is recorded as "counterpart FALSE" on the counterpart row.
		Player.Run("call YesNoDialog.NoClick");
		Proceed();
		// The record is checked in two parts because the photo sizes in bytes vary.
		Recorded("4927809 CHECK_DOC documents: Driving licence: photo of ");
		Recorded(" bytes, note \"Licence expires 2027\"; Driving licence counterpart: no photo, counterpart FALSE; Vehicle registration document: photo of ");
		Assert.True(Player.WaitUntil(() => Title == Word("pageCheckVehicle", "title_pageCheckVehicle")));
	}

	[Fact]
	public void TakePhotoShowsThePreviewAndASecondTapTakesItBack() {
		OpenVoucher("CHECK_DOC");
		TakePhoto takePhoto = DocumentRow(0).GetComponentInChildren<TakePhoto>();
		TargetNotePhoto row = Photo(takePhoto);
		// FF D8 is the JPEG start-of-image marker, so the stored photo is JPEG data.
		Assert.Equal(new byte[] { 0xFF, 0xD8 }, Convert.FromBase64String(row.imageBase64).Take(2));
		Assert.NotNull(takePhoto.previewImage.overrideSprite);
		// A second prompt on the same TakePhoto removes both the stored image and its preview.
		takePhoto.PromptTakePhoto();
		Assert.Null(row.imageBase64);
		Assert.Null(takePhoto.previewImage.overrideSprite);
	}

	[Fact]
	public void TakeNoteShowsTheNoteAgainAndCancelRemovesIt() {
		OpenVoucher("CHECK_DOC");
		TakeNote takeNote = DocumentRow(3).GetComponentInChildren<TakeNote>();
		TargetNotePhoto row = DocumentRow(3).GetComponentInChildren<TargetNotePhoto>();
		Note(takeNote, "Expired");
		Assert.Equal("Expired", row.note);
		// Reopening the note dialog shows the text already stored, and cancelling then clears the
		// note.
		takeNote.DoTakeNote();
		NoteDialogBox dialog = Engine.Live<NoteDialogBox>().Last(d => d.takeNote == takeNote);
		Assert.Equal("Expired", dialog.testoNote.text);
		dialog.DoCancel();
		Assert.Null(row.note);
	}

	[Fact]
	public void DamageCheckSendsTheMarkedDamageWithPhotoAndNote() {
		OpenVoucher("CHECK_DAM");
		Player.Run("press 500 400");
		Player.Run("call VehicleCheckDamagesPanel.createNewPopup");
		// The first popup is accepted without choosing anything, and it is recorded as Scratch
		// Low.
		Player.Run("call CheckDamagesPrefab#0.DoOk");
		Player.Run("press 300 300");
		Player.Run("call VehicleCheckDamagesPanel.createNewPopup");
		// Gives the second popup time to build its rows before their toggles are looked up.
		Player.Run("wait 0.2");
		// The rows' taps, through the toggles that the popup's prefab wires to SetDamage and setSeverity.
		Engine.Live<SetDamage>().Last(d => d.GetComponent<LabelRefVehicleDamage>().labelNameDamage.text == "Dent").GetComponent<Toggle>().isOn = true;
		// The severity row is picked by its tag rather than its label.
		Engine.Live<setSeverity>().Last(s => s.tag == "High").GetComponent<Toggle>().isOn = true;
		VehicleDamagePopup popup = Engine.Live<VehicleDamagePopup>().Last();
		Photo(popup.GetComponentInChildren<TakePhoto>());
		Note(popup.GetComponentInChildren<TakeNote>(), "Dent on the door");
		Player.Run("call CheckDamagesPrefab#1.DoOk");
		// OK hides the popup (alpha 0) and enables Proceed.
		Assert.Equal("0", Player.Run("show CheckDamagesPrefab#1.canvasGroup"));
		Assert.Equal("True", Player.Run("show TopBar.ProceedButton.interactable"));
		Proceed();
		Recorded("4927809 CHECK_DAM damages: Scratch Low at 366,368: no photo; Dent High at 166,468: photo of ");
		Recorded(" bytes, note \"Dent on the door\"");
		Assert.True(Player.WaitUntil(() => Title == Word("pageChangeAuto", "title_pageChangeAuto")));
	}

	[Fact]
	public void ModificationCheckSendsPhotoAndNoteOfEachRow() {
		OpenVoucher("CHECK_MOD");
		// Row 2 is the one recorded as LPG system.
		GameObject row = Find<VehicleModificationCheck>().gameObjectRows[2];
		Photo(row.GetComponentInChildren<TakePhoto>());
		Note(row.GetComponentInChildren<TakeNote>(), "LPG tank in the boot");
		Proceed();
		Recorded("4927809 CHECK_MOD modifications: LPG system: photo of ");
		Recorded(" bytes, note \"LPG tank in the boot\"");
		Assert.True(Player.WaitUntil(() => Title == Word("pageSignature", "title_pageSignature")));
	}

	[Fact]
	public void SignaturesAreSentAtEachStepAndTheFinalReportOpensItsPdf() {
		OpenVoucher("CHECK_SIGN");
		Player.Run("call ProceedScript.DoClick");
		// Proceeding with empty pads is refused with the dealer-signature message.
		Assert.Equal(Word("pageSignature", "signature_dealer_mandatory"), Message);
		// Three strokes across the pads are enough for the step to proceed.
		Player.Run("drag 100 300 400 500");
		Player.Run("drag 300 400 300 600");
		Player.Run("drag 600 300 900 450");
		Proceed();
		Recorded("4927809 CHECK_SIGN signatures: installer photo of ");
		Assert.True(Player.WaitUntil(() => Title == Word("pageVoucherIMEI", "title_pageVoucherIMEI")));

		PanelSwitch panels = UIUtil.GetMainPanelSwitch();
		// Jumps straight to FINAL_REPORT through the panel index, as OpenVoucher does.
		panels.BitmaskIndex = Array.IndexOf(panels.BitmaskList, "FINAL_REPORT");
		panels.GotoCurrentPanel();
		// The pads start empty, though a stroke on the installer's pad last ended outside it.
		Player.Run("wait 0.2");
		Player.Run("call ProceedScript.DoClick");
		// Proceeding on empty pads leaves the Proceed button enabled.
		Assert.Equal("True", Player.Run("show TopBar.ProceedButton.interactable"));
		Player.Run("drag 100 300 400 500");
		// Marking the customer as unwilling lets the step proceed with only the installer's
		// signature.
		Player.Run("set SignaturePanel.toggleUnwilling true");
		Proceed();
		Recorded("4927809 FINAL_REPORT signatures: installer photo of ");
		Recorded(" bytes, customer unwilling to sign, locale EN");
		string pdf = Path.Combine(Application.persistentDataPath, "summary.pdf");
		Recorded("pdf viewer: " + pdf);
		// A PDF file starts with "%PDF", so this checks that a real PDF was written where the
		// viewer was pointed.
		Assert.StartsWith("%PDF", File.ReadAllText(pdf));
	}

	[Fact]
	public void AbortGoesBackToTheSearchAndTheStepsStillSendAfterwards() {
		foreach (string step in new[] { "CHECK_DOC", "CHECK_DAM", "CHECK_MOD" }) {
			OpenVoucher(step);
			// Each step is aborted through the send component of that step.
			Player.Run("call " + (step == "CHECK_DOC" ? "SendDocumentCheck" : step == "CHECK_DAM" ? "SendVehicleCheckDamages" : "SendVehicleModification") + ".DoAbort");
			Recorded("4927809 Installation aborted at " + step);
			Assert.True(Player.WaitUntil(() => Title == Word("pageSearchVoucher", "title_pageSearchVoucher")));
			WaitForTheSearchPanel();
		}
		// After the three aborts, the same voucher still advances through every page up to the
		// signatures.
		OpenVoucher("CHECK_DOC");
		Photo(DocumentRow(0).GetComponentInChildren<TakePhoto>());
		Photo(DocumentRow(2).GetComponentInChildren<TakePhoto>());
		Proceed();
		Assert.True(Player.WaitUntil(() => Title == Word("pageCheckVehicle", "title_pageCheckVehicle")));
		Proceed();
		Assert.True(Player.WaitUntil(() => Title == Word("pageChangeAuto", "title_pageChangeAuto")));
		Proceed();
		Assert.True(Player.WaitUntil(() => Title == Word("pageSignature", "title_pageSignature")));
	}

	[Fact]
	public void PastTheLastStepTheEndAlertLeadsBackToTheSearch() {
		OpenVoucher("SURVEY");
		// SURVEY is the last step, so proceeding from it ends the voucher with the end-of-voucher
		// alert.
		Proceed();
		Assert.True(Player.WaitUntil(() => Message == Word("common", "voucher_online_end")));
		Player.Run("call AlertDialog.CloseAlert");
		Assert.Equal(Word("pageSearchVoucher", "title_pageSearchVoucher"), Title);
		Assert.True(Player.WaitUntil(() => Find<SearchVoucher>().gameObject.activeSelf));
	}
}
