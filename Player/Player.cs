// Stands in for the phone's Unity player: loads the first scene, runs the frames and turns typed lines into
// the user's taps and typing.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public static class Player {
	const int DRAG_STEPS = 10;

	public static void Main() {
		Start();
		ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
		bool ended = false;
		Thread reader = new Thread(() => {
			string line;
			while ((line = Console.ReadLine()) != null) {
				lines.Enqueue(line);
			}
			Volatile.Write(ref ended, true);
		});
		reader.IsBackground = true;
		reader.Start();
		while (!Engine.QuitRequested) {
			string line;
			if (lines.TryDequeue(out line)) {
				Run(line);
			} else if (Volatile.Read(ref ended) && lines.IsEmpty) {
				break;
			} else {
				Engine.Frame();
				Thread.Sleep(1000 / 60);
			}
		}
	}

	public static void Start() {
		Engine.SceneBuilder = Scenes.BuildScene;
		Application.LoadLevel(Scenes.FIRST);
	}

	public static void Reset() {
		Engine.Reset();
		Scenes.Clear();
	}

	public static bool WaitUntil(Func<bool> condition, float timeoutSeconds = 10) {
		return Engine.RunUntil(condition, timeoutSeconds);
	}

	/// <summary>Runs one action line; prints it and its result, and returns the result.</summary>
	public static string Run(string line) {
		// Blank lines and lines starting with '#' count as comments: they return "" and are not
		// echoed.
		line = line.Trim();
		if (line.Length == 0 || line.StartsWith("#")) {
			return "";
		}
		Console.WriteLine("> " + line);
		string result;
		try {
			result = Act(line);
		} catch (Exception e) {
			// Reflection (Call's method.Invoke, property reads in Resolve) wraps thrown
			// exceptions, so unwrap to report the real cause.
			while (e is TargetInvocationException && e.InnerException != null) {
				e = e.InnerException;
			}
			// Only the first stack frame is kept, so each error is printed as one line.
			result = "error: " + e.GetType().Name + ": " + e.Message + " " + (e.StackTrace ?? "").Split('\n')[0].Trim();
		}
		if (result.Length > 0) {
			Console.WriteLine(result);
		}
		return result;
	}

	static string Act(string line) {
		// Splits into at most three words (action, path and value), so a value given to set or
		// call may contain spaces; rest is everything after the action word.
		string[] words = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		string rest = line.Substring(words[0].Length).Trim();
		switch (words[0]) {
		case "set":
			// "set" with no value writes an empty string.
			Set(words[1], words.Length > 2 ? words[2] : "");
			return "";
		case "call":
			// A missing argument becomes null, which makes Call look for a method with no
			// parameters.
			return Call(words[1], words.Length > 2 ? words[2] : null);
		case "show":
			return Show(Resolve(words[1]));
		case "press":
			// Down then up at the same point, each followed by one frame.
			Vector2 p = Point(rest, 0);
			Pointer(p, true);
			Pointer(p, false);
			return "";
		case "drag":
			Vector2 from = Point(rest, 0), to = Point(rest, 2);
			Pointer(from, true);
			// Ten steps: for a drag from (0,0) to (100,50) the pointer moves to (10,5), (20,10) …
			// (100,50), each move in its own frame, then releases at (100,50).
			for (int i = 1; i <= DRAG_STEPS; i++) {
				float k = (float)i / DRAG_STEPS;
				Pointer(new Vector2(from.x + (to.x - from.x) * k, from.y + (to.y - from.y) * k), true);
			}
			Pointer(to, false);
			return "";
		case "scan":
			EasyCodeScanner.ScannedTexts.Enqueue(rest);
			return "";
		case "key":
			// Key names are matched ignoring case, and one frame runs so the press is seen.
			Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest, true));
			Engine.Frame();
			return "";
		case "wait":
			// Invariant culture, so the number is always written with a dot as the decimal
			// separator.
			Engine.RunFrames(float.Parse(rest, CultureInfo.InvariantCulture));
			return "";
		case "scene":
			return Engine.LoadedScene;
		}
		throw new ArgumentException("unknown action " + words[0]);
	}

	static Vector2 Point(string text, int index) {
		// Reads every number in the text and takes the pair starting at index; for "10 20 30 40",
		// index 0 gives (10,20) and index 2 gives (30,40).
		float[] n = text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
		return new Vector2(n[index], n[index + 1]);
	}

	static void Pointer(Vector2 position, bool down) {
		// Each pointer change runs one frame, so the UI sees every down, move and up state
		// separately.
		Engine.SetPointer(position, down);
		Engine.Frame();
	}

	// "Type[#n]": the n-th live instance in creation order, else the first active one; prefab templates are not live.
	static object Find(string spec) {
		// For "Toggle#2" the index is zero-based, so it names the third non-template Toggle; an
		// index past the end gives null and the ArgumentException below.
		int hash = spec.IndexOf('#');
		Type type = Scenes.FindType(hash < 0 ? spec : spec.Substring(0, hash));
		// Live is generic, so it is built for the runtime type through reflection.
		MethodInfo live = typeof(Engine).GetMethod("Live").MakeGenericMethod(type);
		UnityEngine.Object[] all = ((IEnumerable)live.Invoke(null, null)).Cast<UnityEngine.Object>()
			.Where(o => !Scenes.IsTemplate(Scenes.GameObjectOf(o))).ToArray();
		object found = hash >= 0 ? all.ElementAtOrDefault(int.Parse(spec.Substring(hash + 1)))
			: all.FirstOrDefault(o => Scenes.GameObjectOf(o).activeInHierarchy) ?? all.FirstOrDefault();
		if (found == null) {
			throw new ArgumentException("no live " + spec);
		}
		return found;
	}

	// "Type[#n].member.member..." to its value.
	static object Resolve(string path) {
		// The first part names a type, not an object; each later part reads a field or property of
		// the value before it.
		string[] parts = path.Split('.');
		object value = Find(parts[0]);
		foreach (string name in parts.Skip(1)) {
			value = Scenes.Get(value, MemberOf(value, name));
		}
		return value;
	}

	static MemberInfo MemberOf(object target, string name) {
		// A null midway through a path is reported together with the member that could not be
		// read.
		if (target == null) {
			throw new NullReferenceException("null before ." + name);
		}
		MemberInfo m = Scenes.Member(target.GetType(), name);
		if (m == null) {
			throw new MissingMemberException(target.GetType().Name, name);
		}
		return m;
	}

	static void Set(string path, string value) {
		// The last dot separates the path to the owner from the member name that is written.
		int dot = path.LastIndexOf('.');
		object target = Resolve(path.Substring(0, dot));
		MemberInfo m = MemberOf(target, path.Substring(dot + 1));
		object current = Scenes.Get(target, m);
		// UI widgets are changed through their text or isOn, as the user's typing would change
		// them, instead of replacing the reference held in the member.
		if (current is InputField) {
			((InputField)current).text = value;
		} else if (current is Text) {
			((Text)current).text = value;
		} else if (current is Toggle) {
			((Toggle)current).isOn = bool.Parse(value);
		} else {
			// Any other member gets the value parsed to its declared type; "null" clears it.
			Scenes.Set(target, m, Scenes.Parse(value, Scenes.MemberType(m)));
		}
	}

	static string Call(string path, string argument) {
		int dot = path.LastIndexOf('.');
		object target = Resolve(path.Substring(0, dot));
		string name = path.Substring(dot + 1);
		// The overload is chosen only by parameter count: the first public instance method with
		// that name and zero or one parameters.
		int count = argument == null ? 0 : 1;
		MethodInfo method = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
			.FirstOrDefault(mi => mi.Name == name && mi.GetParameters().Length == count);
		if (method == null) {
			throw new MissingMethodException(target.GetType().Name, name);
		}
		// The single argument is parsed to the method's parameter type, for example "true" for a
		// bool parameter.
		object[] args = count == 0 ? new object[0] : new[] { Scenes.Parse(argument, method.GetParameters()[0].ParameterType) };
		object result = method.Invoke(target, args);
		return method.ReturnType == typeof(void) ? "" : Show(result);
	}

	static string Show(object value) {
		// A destroyed Unity object compares equal to null through Unity's overloaded ==, so it
		// prints "null".
		if (value is UnityEngine.Object && (UnityEngine.Object)value == null) {
			return "null";
		}
		if (value is Text) {
			return ((Text)value).text ?? "";
		}
		if (value is InputField) {
			return ((InputField)value).text ?? "";
		}
		if (value is Toggle) {
			return ((Toggle)value).isOn.ToString();
		}
		// A GameObject shows its own active flag, not whether it is active in the hierarchy.
		if (value is GameObject) {
			return ((GameObject)value).activeSelf.ToString();
		}
		if (value is CanvasGroup) {
			return ((CanvasGroup)value).alpha.ToString(CultureInfo.InvariantCulture);
		}
		// Invariant culture, so a float prints as 0.5 rather than 0,5.
		return value == null ? "null" : Convert.ToString(value, CultureInfo.InvariantCulture);
	}
}
