// Stand-in for Unity's Android bridge (AndroidJavaObject, AndroidJavaClass). It answers only the calls the app
// makes: the activity's storage folders (folders under persistentDataPath) and the PDF viewer intent (printed).
using System;
using System.IO;

namespace UnityEngine {
	public class AndroidJavaObject : IDisposable {
		string path;

		public AndroidJavaObject(string className, params object[] args) {
			if (className == "java.io.File" && args.Length > 0) path = (string)args[0];
		}

		AndroidJavaObject With(string className, string path) { return new AndroidJavaObject(className) { path = path }; }

		AndroidJavaObject Folder(string name) {
			string dir = Path.Combine(Application.persistentDataPath, name);
			Directory.CreateDirectory(dir);
			return With("java.io.File", dir);
		}

		/// <summary>
		/// Calls are answered from this fixed table and never reach Java; any other name gives
		/// null, so Call&lt;T&gt; returns default(T).
		/// </summary>
		object Answer(string methodName, object[] args) {
			switch (methodName) {
			case "currentActivity": return With("android.app.Activity", null);
			case "getExternalFilesDir": return Folder("external-files");
			case "getFilesDir": return Folder("files");
			case "getCacheDir": return Folder("cache");
			case "getExternalCacheDir": return Folder("external-cache");
			case "getAbsolutePath": case "getPath": case "getCanonicalPath": return path;
			case "ACTION_VIEW": return "android.intent.action.VIEW";
			case "FLAG_ACTIVITY_NO_HISTORY": return 0x40000000;
			case "fromFile": return With("android.net.Uri", ((AndroidJavaObject)args[0]).path);
			case "setDataAndType": path = ((AndroidJavaObject)args[0]).path; return this;
			case "setFlags": return this;
			case "createChooser": return With("android.content.Intent", ((AndroidJavaObject)args[0]).path);
			// This only prints the target path, where Unity would start the Android activity.
			case "startActivity": Console.WriteLine("pdf viewer: " + ((AndroidJavaObject)args[0]).path); return null;
			default: return null;
			}
		}

		public void Call(string methodName, params object[] args) { Answer(methodName, args); }
		public ReturnType Call<ReturnType>(string methodName, params object[] args) { return (ReturnType)(Answer(methodName, args) ?? default(ReturnType)); }
		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { return Call<ReturnType>(methodName, args); }
		public FieldType GetStatic<FieldType>(string fieldName) { return Call<FieldType>(fieldName); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass(string className) : base(className) { }
	}
}
