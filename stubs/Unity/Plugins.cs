// Stand-in for the app's plugins: Prime31 Etcetera (camera, web view, toast), EasyCodeScanner (barcode
// scanner fed by the Player), the TextureScale script and MiniJSON (handed on to System.Text.Json).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;
using UnityEngine;

namespace Prime31 {
	public class MonoBehaviourGUI : MonoBehaviour { }
}

namespace MiniJSON {
	public static class Json {
		static readonly JsonSerializerOptions options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
		public static string Serialize(object obj) { return JsonSerializer.Serialize(obj, options); }
	}
}

public class EtceteraAndroid {
	public static void setAlertDialogTheme(int theme) { }

	// The phone's camera: a blank placeholder photo, handed back as the camera would.
	public static void promptToTakePhoto(string name) {
		string path = Path.Combine(Application.persistentDataPath, name);
		File.WriteAllBytes(path, Imaging.Encode(null, 640, 480, 75));
		EtceteraAndroidManager.RaisePhotoChooserSucceeded(path);
	}

	public static string getScaledImageBase64AtPath(string path, int width, int height, int quality) {
		return Convert.ToBase64String(Imaging.Encode(File.ReadAllBytes(path), width, height, quality));
	}

	public static void inlineWebViewShow(string url, int x, int y, int width, int height) { Console.WriteLine("web view: " + url); }
	public static void inlineWebViewClose() { Console.WriteLine("web view closed"); }
	public static void showToast(string text, bool useShortDuration) { Console.WriteLine("toast: " + text); }
}

public class EtceteraAndroidManager : MonoBehaviour {
	public static event Action<string> photoChooserSucceededEvent;
#pragma warning disable 67
	public static event Action photoChooserCancelledEvent;
#pragma warning restore 67
	internal static void RaisePhotoChooserSucceeded(string path) { photoChooserSucceededEvent?.Invoke(path); }
}

public class EasyCodeScanner : MonoBehaviour {
	// Texts the Player queues ("scan <text>"); each launchScanner reads the next one.
	public static Queue<string> ScannedTexts = new Queue<string>();
	public static event Action<string> OnScannerMessage;
#pragma warning disable 67
	public static event Action<string> OnScannerEvent;
	public static event Action<string> OnDecoderMessage;
#pragma warning restore 67

	public static void Initialize() { }

	public static void launchScanner(bool showUI, string defaultTxt, int symbol, bool forceLandscape) {
		if (ScannedTexts.Count > 0) OnScannerMessage?.Invoke(ScannedTexts.Dequeue());
	}
}

public class TextureScale {
	public static void Bilinear(Texture2D tex, int newWidth, int newHeight) { Imaging.Resize(tex, newWidth, newHeight); }
}
