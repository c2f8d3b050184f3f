extern alias server;
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the app as the program does: the server replacement in-process on a loopback port that the app's
/// HTTP proxy points at, a fresh data folder, and the Player's first scene.
/// </summary>
public static class TestApp {
	public const string USER = "INST-1234567";
	public const string PASSWORD = "rossi2024";

	static readonly int port = FreePort();
	static WebApplication backend;

	static TestApp() {
		HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + port);
	}

	static int FreePort() {
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int free = ((IPEndPoint) listener.LocalEndpoint).Port;
		listener.Stop();
		return free;
	}

	/// <summary>Starts the app with a new server and, unless keepData, a new data folder.</summary>
	public static void Boot(bool keepData = false) {
		StopServer();
		StartServer();
		Player.Reset();
		if (!keepData) {
			string dir = Path.Combine(Path.GetTempPath(), "installer-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			Application.persistentDataPath = dir;
		}
		Player.Start();
		Assert.True(Player.WaitUntil(() => Engine.LoadedScene == "LoginScene" && ServicesManager.instance != null));
		Player.Run("wait 0.2");
	}

	public static void StartServer() {
		if (backend == null) {
			backend = server::BackendServer.Create(new[] { "--urls", "http://127.0.0.1:" + port });
			backend.StartAsync().Wait();
		}
	}

	public static void StopServer() {
		if (backend != null) {
			backend.StopAsync().Wait();
			backend = null;
		}
	}

	public static string Word(string page, string field) {
		return LanguageLoader.instance.GetWordByPageField(page, field);
	}

	public static string Show(string path) {
		return Player.Run("show " + path);
	}

	/// <summary>Logs in online through the login screen and waits for Main.</summary>
	public static void Login(string user = USER, string password = PASSWORD) {
		Player.Run("set LoginScene.txtUsername " + user);
		Player.Run("set LoginScene.txtPassword " + password);
		Player.Run("call LoginScene.doLogin");
		Assert.True(Player.WaitUntil(() => Engine.LoadedScene == "Main" && GameObject.Find("MainPanel") != null), "Main did not open");
		Player.Run("wait 0.5");
	}
}
