/*
 * Checks the start flow: online and remembered login, refused logins, offline login from kept
 * data, help pages, settings and quitting. Each test boots a new app with TestApp.Boot, and
 * Boot(keepData: true) restarts it on the same data folder to check what persists. Printed
 * redirects the console for a single action and restores it in a finally block, so a failed wait
 * cannot leave the redirect in place.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestApp;

/// <summary>The start: login online and offline, wrong logins, help, settings and quit.</summary>
public class StartJobsTests {

	// What the app prints while the action runs (the web view stand-in prints the URL it shows).
	static string Printed(string action, Func<bool> until) {
		TextWriter console = Console.Out;
		StringWriter printed = new StringWriter();
		Console.SetOut(printed);
		// The redirect covers the action, the wait for until and a short pause, so URLs printed a
		// little later are still caught.
		try {
			Player.Run(action);
			Assert.True(Player.WaitUntil(until));
			Player.Run("wait 0.2");
		} finally {
			Console.SetOut(console);
		}
		return printed.ToString();
	}

	[Fact]
	public void LoginOnlineOpensTheSearchWithTheInstallerAndKeepsTheLogin() {
		TestApp.Boot();
		// With rememberMe set, the login is kept: the installer row is saved in the database and
		// the login response in PlayerPrefs.
		Player.Run("set LoginScene.rememberMe true");
		TestApp.Login();
		Assert.Equal("Officina Rossi", Show("PanelSwitch.lblInstallerName"));
		Assert.Equal("True", Show("SearchVoucher.gameObject"));
		Assert.Contains(DBManager.instance.InstallerDAO.selectAll(), i => i.Username == TestApp.USER && i.Password == TestApp.PASSWORD);
		Assert.Contains("<transactionStatus>0</transactionStatus>", PlayerPrefs.GetString(ServicesManager.RESPONSE_XML_LOGIN_KEY));
	}

	[Fact]
	public void WrongLoginShowsWhyAndLeavesTheScreenUsable() {
		TestApp.Boot();
		LoginScene login = Engine.Live<LoginScene>().First();
		// The login form becomes interactable again once the backend has answered.
		Func<bool> answered = () => login.canvasGroup.interactable;
		Player.Run("set LoginScene.txtUsername " + TestApp.USER);
		Player.Run("set LoginScene.txtPassword wrong");
		Player.Run("call LoginScene.doLogin");
		Assert.True(Player.WaitUntil(answered));
		Assert.Equal("Wrong username or password", Show("AlertDialog.message"));

		// An empty password is refused locally, so the alert is checked without waiting.
		Player.Run("set LoginScene.txtPassword ");
		Player.Run("call LoginScene.doLogin");
		Assert.Equal(Word("pageLogin", "fld_password") + " " + Word("common", "mandatory"), Show("AlertDialog.message"));

		// With the backend stopped, the form locks during the attempt, unlocks when it fails,
		// shows an alert and stays on LoginScene.
		TestApp.StopServer();
		Player.Run("set LoginScene.txtPassword " + TestApp.PASSWORD);
		Player.Run("call LoginScene.doLogin");
		Assert.False(login.canvasGroup.interactable);
		Assert.True(Player.WaitUntil(answered));
		Assert.Equal("1", Show("AlertDialog.canvasGroup"));
		Assert.Equal("LoginScene", Engine.LoadedScene);
	}

	[Fact]
	public void LoginOfflineOpensMainFromTheKeptLoginWithTheStoredVouchers() {
		TestApp.Boot();
		Player.Run("set LoginScene.rememberMe true");
		TestApp.Login();
		Player.Run("set SearchVoucher.txtVoucherID 4927809");
		Player.Run("call SearchVoucher.DoSearchVoucher");
		Assert.True(Player.WaitUntil(() => Engine.Live<ResultRowSearchVoucher>().Any(r => r.gameObject.activeInHierarchy)));
		// Saves the voucher locally so that the offline login can list it later.
		Player.Run("call ResultRowSearchVoucher#0.DoClickSaveVoucher");

		// Restarts on the same data folder; Boot starts a new backend, which is then stopped so
		// that only stored data can be used.
		TestApp.Boot(keepData: true);
		TestApp.StopServer();
		Player.Run("set LoginScene.workOffline true");
		Player.Run("call LoginScene.doLogin");
		Assert.True(Player.WaitUntil(() => Engine.LoadedScene == "Main" && Engine.Live<ResultRowSearchVoucher>().Any(r => r.gameObject.activeInHierarchy)));
		Assert.Equal("Officina Rossi", Show("PanelSwitch.lblInstallerName"));
		Assert.Equal("True", Show("SearchVoucher.toggleSearchVoucherSaved"));
		Assert.Equal("4927809", Show("ResultRowSearchVoucher#0.labelVoucherId"));
	}

	[Fact]
	public void HelpShowsTheFaqInTheCurrentLanguageAndGoesBack() {
		TestApp.Boot();
		// Lowercased to match the language folder in the help URL.
		string lang = LanguageLoader.instance.GetPrefLanguage().ToLower();
		string printed = Printed("call LoginScene.doHelp", () => Engine.LoadedScene == "HelpScene");
		Assert.Contains("web view: http://faq.example/faq/" + lang + "/faq_vehicle_check.html", printed);
		Player.Run("call SceneLoadPrevious.LoadPreviousScene");
		// A second LoadPreviousScene call returns an empty string.
		Assert.Equal("", Player.Run("call SceneLoadPrevious.LoadPreviousScene"));
		Assert.True(Player.WaitUntil(() => Engine.LoadedScene == "LoginScene" && Engine.Live<LoginScene>().Any()));
		Player.Run("wait 0.2");

		TestApp.Login();
		Player.Run("call SceneSettings.OpenSettingsScene");
		Assert.True(Player.WaitUntil(() => Engine.LoadedScene == "SettingsScene"));
		// After switching to IT, the help page from Main is opened in the it folder.
		Player.Run("call SystemLanguageSetter.SetSystemLanguage IT");
		Player.Run("call SceneSettings.LoadMainScene");
		Assert.True(Player.WaitUntil(() => Engine.LoadedScene == "Main" && GameObject.Find("MainPanel") != null));
		printed = Printed("call SceneHelp.OpenHelpScene", () => Engine.LoadedScene == "HelpScene");
		Assert.Contains("web view: http://pre.vehicle-portal.example/faq/it/faq_vehicle_check.html", printed);
		Player.Run("call SceneHelp.LoadMainScene");
		Assert.True(Player.WaitUntil(() => Engine.LoadedScene == "Main" && GameObject.Find("MainPanel") != null));
		Player.Run("wait 0.5");
		Assert.Equal("True", Show("SearchVoucher.gameObject"));
	}

	[Fact]
	public void SettingsShowTheDeviceAndTheChosenLanguageLasts() {
		TestApp.Boot();
		TestApp.Login();
		Player.Run("call SceneSettings.OpenSettingsScene");
		Assert.True(Player.WaitUntil(() => Engine.LoadedScene == "SettingsScene" && Engine.Live<SystemInfoSetter>().Any()));
		Player.Run("wait 0.2");
		Assert.Equal(SystemInfo.deviceModel, Show("SystemInfoSetter.model"));
		Assert.Equal("2.1.5", Show("SystemInfoSetter.applicationVersion"));
		// The first WordSelector's label is watched while the language changes.
		Text label = Engine.Live<WordSelector>().First().GetComponent<Text>();
		Player.Run("call SystemLanguageSetter.SetSystemLanguage ES");
		Assert.Equal("Usuario", label.text);
		Assert.Equal("Bold", Show("SystemLanguageSetter.esp.fontStyle"));
		Player.Run("call SystemLanguageSetter.SetSystemLanguage IT");
		Assert.Equal("Nome utente", label.text);
		Player.Run("call SystemLanguageSetter.SetSystemLanguage EN");
		Assert.Equal("Username", label.text);
		// IT is set last, and it must still be in effect after the restart below.
		Player.Run("call SystemLanguageSetter.SetSystemLanguage IT");

		TestApp.Boot(keepData: true);
		Assert.Equal("Nome utente", GameObject.Find("lblUsername").GetComponent<Text>().text);
	}

	[Fact]
	public void EscapeAsksAndYesQuits() {
		TestApp.Boot();
		Player.Run("key Escape");
		Assert.Equal("1", Show("YesNoDialog.canvasGroup"));
		Assert.Equal(Word("common", "quit_confirmation"), Show("YesNoDialog.message"));
		Player.Run("call YesNoDialog.NoClick");
		// No closes the question without asking the engine to quit.
		Assert.False(Engine.QuitRequested);
		Player.Run("key Escape");
		Player.Run("call YesNoDialog.YesClick");
		Assert.True(Engine.QuitRequested);
	}
}
