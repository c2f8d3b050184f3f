// Stand-in for the Unity player loop and its static services: frames, life cycle, coroutines, Invoke,
// scene loads, 2D triggers, drag events, Time, Application, Input, Debug, PlayerPrefs, Resources,
// Screen, SystemInfo, Random. Engine is the stand-in's own driver, used by the Player and the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Threading;
using UnityEngine.EventSystems;

namespace UnityEngine {
	public static class Engine {
		internal class Invocation { internal MonoBehaviour owner; internal string name; internal double due; internal float repeat; }

		internal static readonly List<Object> objects = new List<Object>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static readonly List<Object> pendingDestroy = new List<Object>();
		static readonly List<KeyValuePair<string, AsyncOperation>> pendingLoads = new List<KeyValuePair<string, AsyncOperation>>();
		static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
		static readonly Dictionary<(Type, string, Type), MethodInfo> methods = new Dictionary<(Type, string, Type), MethodInfo>();
		static readonly Stopwatch clock = Stopwatch.StartNew();
		static int nextIndex, frameCount;
		static double lastFrame;
		internal static Vector3 pointer;
		internal static bool pointerDown, downFlag, upFlag;
		static Vector2 pressPos;
		static Vector3 lastDragPos;
		static List<Component> dragged;
		internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

		public static Action<string> SceneBuilder;
		public static string LoadedScene { get; set; }
		public static bool QuitRequested;

		internal static double Clock { get { return clock.Elapsed.TotalSeconds; } }

		public static void SetPointer(Vector2 screenPos, bool down) {
			pointer = screenPos;
			if (down == pointerDown) return;
			pointerDown = down;
			if (down) { downFlag = true; pressPos = screenPos; } else upFlag = true;
		}
		public static void PressKey(KeyCode key) { keys.Add(key); }

		public static IEnumerable<T> Live<T>() where T : Object { return objects.Where(o => !o.destroyed).OfType<T>().ToList(); }

		public static void Frame() {
			frameCount++;
			double now = Clock;
			Time.deltaTime = frameCount == 1 ? 1f / Rate : (float)Math.Min(now - lastFrame, 0.333);
			Time.time = (float)now;
			lastFrame = now;
			foreach (var load in pendingLoads.ToList()) { pendingLoads.Remove(load); Load(load.Key); load.Value.isDone = true; }
			for (bool any = true; any; ) {
				any = false;
				foreach (MonoBehaviour mb in Live<MonoBehaviour>())
					if (mb.running && !mb.started && !mb.destroyed) { any = mb.started = true; Call(mb, "Start"); }
			}
			Drag();
			foreach (MonoBehaviour mb in Live<MonoBehaviour>())
				if (mb.started && mb.running && !mb.destroyed) Call(mb, "Update");
			foreach (Invocation inv in invokes.Where(i => i.due <= Clock).ToList()) {
				if (inv.repeat > 0) inv.due += inv.repeat; else invokes.Remove(inv);
				if (inv.owner.destroyed) continue;
				MethodInfo m = FindMethod(inv.owner.GetType(), inv.name, null, false);
				if (m == null) Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.name + " couldn't be called.");
				else Invoke(inv.owner, m, null);
			}
			ResumeCoroutines(false);
			Triggers();
			ResumeCoroutines(true);
			while (pendingDestroy.Count > 0) {
				var list = pendingDestroy.ToList();
				pendingDestroy.Clear();
				list.ForEach(DestroyNow);
			}
			objects.RemoveAll(o => o.destroyed);
			downFlag = upFlag = false;
			keys.Clear();
		}

		static float Rate { get { return Application.targetFrameRate > 0 ? Application.targetFrameRate : 60; } }

		static void Pace(double started) {
			double rest = 1.0 / Rate - (Clock - started);
			if (rest > 0) Thread.Sleep(TimeSpan.FromSeconds(rest));
		}

		public static void RunFrames(float seconds) {
			double end = Clock + seconds;
			do { double t = Clock; Frame(); Pace(t); } while (Clock < end);
		}

		public static bool RunUntil(Func<bool> condition, float timeoutSeconds) {
			double end = Clock + timeoutSeconds;
			while (!condition() && Clock < end) { double t = Clock; Frame(); Pace(t); }
			return condition();
		}

		public static void Reset() {
			foreach (GameObject g in Live<GameObject>().Where(g => g.tr.parentT == null)) DestroyNow(g);
			objects.Clear(); coroutines.Clear(); invokes.Clear(); pendingDestroy.Clear(); pendingLoads.Clear(); touching.Clear();
			dragged = null; pointer = Vector3.zero; pointerDown = downFlag = upFlag = false; keys.Clear();
			PlayerPrefs.Forget();
			LoadedScene = null; QuitRequested = false;
			Input.location.Stop();
			EasyCodeScanner.ScannedTexts.Clear();
		}

		internal static void Register(Object o) { o.index = nextIndex++; objects.Add(o); }

		internal static List<GameObject> Subtree(GameObject root) {
			var list = new List<GameObject> { root };
			for (int i = 0; i < list.Count; i++) list.AddRange(list[i].tr.children.Select(t => t.go));
			return list;
		}

		// Runs a change of active state or parent, then wakes or sleeps the scripts whose objects changed.
		internal static void ChangeHierarchy(GameObject root, Action change) {
			var sub = Subtree(root);
			var before = sub.Select(g => g.activeInHierarchy).ToArray();
			change();
			for (int i = 0; i < sub.Count; i++) {
				bool after = sub[i].activeInHierarchy;
				if (after == before[i]) continue;
				foreach (MonoBehaviour mb in sub[i].comps.OfType<MonoBehaviour>().ToList()) {
					if (mb.destroyed) continue;
					if (after) Wake(mb);
					else { if (mb.running) { mb.running = false; Call(mb, "OnDisable"); } coroutines.RemoveAll(c => c.owner == mb); }
				}
			}
		}

		internal static void Wake(MonoBehaviour mb) {
			if (mb.destroyed || !mb.gameObject.activeInHierarchy) return;
			if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
			if (!mb.destroyed && mb.enabled && !mb.running && mb.gameObject.activeInHierarchy) { mb.running = true; Call(mb, "OnEnable"); }
		}

		internal static void DestroyNow(Object o) {
			if ((object)o == null || o.destroyed) return;
			if (o is GameObject g) {
				var sub = Subtree(g);
				var scripts = sub.SelectMany(x => x.comps.OfType<MonoBehaviour>()).ToList();
				foreach (MonoBehaviour mb in scripts) if (mb.running) { mb.running = false; Call(mb, "OnDisable"); }
				foreach (MonoBehaviour mb in scripts) if (mb.awoken) Call(mb, "OnDestroy");
				foreach (GameObject x in sub) { x.destroyed = true; x.comps.ForEach(c => c.destroyed = true); }
				g.tr.parentT?.children.Remove(g.tr);
			} else if (o is Transform) {
				Debug.LogError("Can't destroy Transform component of '" + o.name + "'.");
				return;
			} else if (o is Component c) {
				if (c is MonoBehaviour mb) {
					if (mb.running) { mb.running = false; Call(mb, "OnDisable"); }
					if (mb.awoken) Call(mb, "OnDestroy");
				}
				c.destroyed = true;
				c.go.comps.Remove(c);
			} else o.destroyed = true;
			coroutines.RemoveAll(co => co.owner.destroyed);
			invokes.RemoveAll(i => i.owner.destroyed);
		}

		internal static void Load(string name) {
			foreach (GameObject g in Live<GameObject>().Where(g => g.tr.parentT == null && !g.kept)) DestroyNow(g);
			objects.RemoveAll(o => o.destroyed);
			LoadedScene = name;
			SceneBuilder?.Invoke(name);
		}

		internal static AsyncOperation LoadAsync(string name) {
			// The scene loads whole, in one step at the start of the next Frame, which then marks
			// the operation done; Unity spreads the load over frames.
			var op = new AsyncOperation();
			pendingLoads.Add(new KeyValuePair<string, AsyncOperation>(name, op));
			return op;
		}

		// Instantiate: clones a GameObject with its children and components; references into the original point to the clones.
		internal static Object Clone(Object original) {
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null) return original.Copy();
			var map = new Dictionary<Object, Object>();
			GameObject copy = CloneTree(source, map, true);
			foreach (var pair in map.Where(p => p.Key is Component).ToList()) CopyFields(pair.Key, pair.Value, map);
			copy.tr.localPosition = source.tr.position;
			ChangeHierarchy(copy, () => copy.activeField = source.activeField);
			return map[original];
		}

		static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, bool root) {
			var g = new GameObject(source.objectName + (root ? "(Clone)" : "")) { tag = source.tag };
			g.activeField = !root && source.activeField;
			map[source] = g;
			map[source.tr] = g.tr;
			foreach (Component c in source.comps.Skip(1).Where(c => !c.destroyed)) map[c] = g.AddComponent(c.GetType());
			foreach (Transform child in source.tr.children) {
				GameObject cg = CloneTree(child.go, map, false);
				cg.tr.parentT = g.tr;
				g.tr.children.Add(cg.tr);
			}
			return g;
		}

		static void CopyFields(Object from, Object to, Dictionary<Object, Object> map) {
			for (Type t = from.GetType(); t != typeof(Object); t = t.BaseType) {
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
					if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || (!engine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)) continue;
					f.SetValue(to, Remap(f.GetValue(from), map));
				}
			}
		}

		static object Remap(object v, Dictionary<Object, Object> map) {
			if (v is Object o) return map.TryGetValue(o, out Object c) ? c : o;
			if (v is Events.UnityEventBase e) return e.Remapped(map);
			if (v is Array a) {
				var r = (Array)a.Clone();
				for (int i = 0; i < r.Length; i++) r.SetValue(Remap(a.GetValue(i), map), i);
				return r;
			}
			if (v is IList l && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>)) {
				var r = (IList)Activator.CreateInstance(v.GetType());
				foreach (object x in l) r.Add(Remap(x, map));
				return r;
			}
			return v;
		}

		// Finds a method by name, private ones too: the overload whose one parameter fits the argument, else one without parameters.
		internal static MethodInfo FindMethod(Type type, string name, object arg, bool hasArg) {
			var key = (type, name, hasArg ? arg?.GetType() ?? typeof(object) : null);
			if (methods.TryGetValue(key, out MethodInfo found)) return found;
			MethodInfo none = null;
			for (Type t = type; t != null && found == null; t = t.BaseType) {
				foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(m => m.Name == name)) {
					var ps = m.GetParameters();
					if (ps.Length == 0) none = none ?? m;
					else if (hasArg && ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg))) { found = m; break; }
				}
			}
			return methods[key] = found ?? none;
		}

		internal static void Call(MonoBehaviour mb, string name) {
			MethodInfo m = FindMethod(mb.GetType(), name, null, false);
			if (m != null) Invoke(mb, m, null);
		}

		static void Invoke(MonoBehaviour mb, MethodInfo m, object arg) {
			try {
				object r = m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { arg } : null);
				if (r is IEnumerator e && !mb.destroyed) mb.StartCoroutine(e);
			} catch (TargetInvocationException e) {
				Debug.LogError(e.InnerException);
			}
		}

		internal static void Send(GameObject go, string name, object arg, SendMessageOptions options, bool broadcast) {
			bool any = false;
			foreach (GameObject g in broadcast ? Subtree(go) : new List<GameObject> { go }) {
				if (!g.activeInHierarchy) continue;
				foreach (MonoBehaviour mb in g.comps.OfType<MonoBehaviour>().ToList()) {
					MethodInfo m = mb.destroyed ? null : FindMethod(mb.GetType(), name, arg, true);
					if (m == null) continue;
					any = true;
					Invoke(mb, m, arg);
				}
			}
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		internal static void Step(Coroutine co) {
			bool more;
			try { more = co.routine.MoveNext(); } catch (Exception e) { Debug.LogError(e); more = false; }
			if (!more) { co.done = true; coroutines.Remove(co); return; }
			co.wait = co.routine.Current;
			co.readyFrame = frameCount + 1;
			if (co.wait is WaitForSeconds w) co.readyTime = Clock + w.seconds;
		}

		static void ResumeCoroutines(bool endOfFrame) {
			foreach (Coroutine co in coroutines.ToList()) {
				if (co.done || co.owner.destroyed || !coroutines.Contains(co) || (co.wait is WaitForEndOfFrame) != endOfFrame) continue;
				bool ready = co.wait is WaitForEndOfFrame || (co.wait is WaitForSeconds ? Clock >= co.readyTime
					: co.wait is WWW www ? www.isDone : co.wait is AsyncOperation op ? op.isDone
					: co.wait is Coroutine inner ? inner.done : frameCount >= co.readyFrame);
				if (ready) Step(co);
			}
		}

		static bool Overlap(Transform a, Transform b) {
			Vector2 sa = ((RectTransform)a).sizeDelta, sb = ((RectTransform)b).sizeDelta;
			Vector3 pa = a.position, pb = b.position;
			return Math.Abs(pa.x - pb.x) * 2 < sa.x + sb.x && Math.Abs(pa.y - pb.y) * 2 < sa.y + sb.y;
		}

		static bool Contains(Transform t, Vector2 p) {
			Vector2 s = ((RectTransform)t).sizeDelta;
			Vector3 c = t.position;
			return Math.Abs(p.x - c.x) * 2 <= s.x && Math.Abs(p.y - c.y) * 2 <= s.y;
		}

		/// <summary>
		/// Two colliders count as touching when rectangles built from each RectTransform's
		/// sizeDelta around its position overlap. Collider shapes are not used, and unlike Unity's
		/// physics, no Rigidbody2D is needed.
		/// </summary>
		static void Triggers() {
			var cols = Live<Collider2D>().Where(c => c.isActiveAndEnabled).ToList();
			var now = new HashSet<(Collider2D, Collider2D)>();
			for (int i = 0; i < cols.Count; i++)
				for (int j = i + 1; j < cols.Count; j++) {
					Collider2D a = cols[i], b = cols[j];
					if (a.gameObject == b.gameObject || !Overlap(a.transform, b.transform)) continue;
					now.Add((a, b));
					if (touching.Contains((a, b))) continue;
					Send(a.gameObject, "OnTriggerEnter2D", b, SendMessageOptions.DontRequireReceiver, false);
					Send(b.gameObject, "OnTriggerEnter2D", a, SendMessageOptions.DontRequireReceiver, false);
				}
			foreach (var (a, b) in touching.Where(p => !now.Contains(p))) {
				if (!a.destroyed && !b.destroyed) {
					Send(a.gameObject, "OnTriggerExit2D", b, SendMessageOptions.DontRequireReceiver, false);
					Send(b.gameObject, "OnTriggerExit2D", a, SendMessageOptions.DontRequireReceiver, false);
				}
			}
			touching = now;
		}

		static void Drag() {
			var data = new PointerEventData { position = pointer, pressPosition = pressPos, delta = pointer - lastDragPos };
			// The drag target is the last created active object whose rectangle holds the press
			// point, and OnBeginDrag comes on the press itself. Unity's EventSystem raycasts
			// instead and waits for the pointer to pass its drag threshold.
			if (downFlag) {
				GameObject top = Live<GameObject>().Where(g => g.activeInHierarchy && Contains(g.tr, pressPos)
					&& g.comps.Any(c => c is IEventSystemHandler && c is Behaviour b && b.enabled)).LastOrDefault();
				dragged = top?.comps.Where(c => c is IEventSystemHandler).ToList();
				lastDragPos = pressPos;
				dragged?.OfType<IBeginDragHandler>().ToList().ForEach(h => h.OnBeginDrag(data));
			}
			if (dragged == null) return;
			if (pointer != lastDragPos) {
				lastDragPos = pointer;
				dragged.Where(c => !c.destroyed).OfType<IDragHandler>().ToList().ForEach(h => h.OnDrag(data));
			}
			if (upFlag) {
				dragged.Where(c => !c.destroyed).OfType<IEndDragHandler>().ToList().ForEach(h => h.OnEndDrag(data));
				dragged = null;
			}
		}
	}

	public static class Time {
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
	}

	public enum SystemLanguage { English, French, German, Italian, Spanish, Unknown }

	public static class Application {
		static string dataPath = Path.Combine(Environment.GetEnvironmentVariable("HOME") ?? ".", ".local", "share", "InstallerApp");
		public static string persistentDataPath {
			get { Directory.CreateDirectory(dataPath); return dataPath; }
			// Unity's persistentDataPath is read-only; this setter lets a caller move the folder,
			// and the getter creates the folder each time it is read.
			set { dataPath = value; }
		}
		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
		public static SystemLanguage systemLanguage {
			get {
				// Only Italian and Spanish UI cultures are recognised. Every other culture, French
				// and German included, reports English, where Unity would name those languages or
				// give Unknown.
				switch (System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName) {
				case "it": return SystemLanguage.Italian;
				case "es": return SystemLanguage.Spanish;
				default: return SystemLanguage.English;
				}
			}
		}
		public static int targetFrameRate { get; set; } = 60;
		public static bool isPlaying { get { return true; } }
		public static void LoadLevel(string name) { Engine.Load(name); }
		public static AsyncOperation LoadLevelAsync(string levelName) { return Engine.LoadAsync(levelName); }
		/// <summary>
		/// Only raises QuitRequested and prints, so the process keeps running, unlike Unity's
		/// player, which exits.
		/// </summary>
		public static void Quit() { Engine.QuitRequested = true; Console.WriteLine("Application.Quit"); }
	}

	public enum LocationServiceStatus { Stopped, Initializing, Running, Failed }

	public struct LocationInfo {
		public float latitude { get; internal set; }
		public float longitude { get; internal set; }
	}

	public class LocationService {
		public LocationServiceStatus status { get; private set; }
		/// <summary>
		/// Always the same fixed coordinates, with no real location read.
		/// </summary>
		public LocationInfo lastData { get { return new LocationInfo { latitude = 45.4642f, longitude = 9.19f }; } }
		/// <summary>
		/// Status goes straight to Running, while Unity passes through Initializing first.
		/// </summary>
		public void Start() { status = LocationServiceStatus.Running; }
		public void Stop() { status = LocationServiceStatus.Stopped; }
	}

	public static class Input {
		public static Vector3 mousePosition { get { return Engine.pointer; } }
		/// <summary>
		/// Only button 0 is modelled, and other buttons always report false.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return button == 0 && Engine.downFlag; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && Engine.upFlag; }
		public static bool GetKeyDown(KeyCode key) { return Engine.keys.Contains(key); }
		public static LocationService location { get; } = new LocationService();
	}

	public static class Debug {
		public static void Log(object message) { Console.WriteLine(message ?? "Null"); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
	}

	public static class PlayerPrefs {
		static Dictionary<string, string> cache;
		static string cachePath;
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }
		static Dictionary<string, string> Prefs {
			get {
				if (cache == null || cachePath != FilePath) {
					cachePath = FilePath;
					cache = File.Exists(cachePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(cachePath)) : new Dictionary<string, string>();
				}
				return cache;
			}
		}
		internal static void Forget() { cache = null; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Prefs.TryGetValue(key, out string v) ? v : defaultValue; }
		/// <summary>
		/// Each change is written to disk at once as JSON, while Unity keeps changes in memory
		/// until Save or quit.
		/// </summary>
		public static void SetString(string key, string value) { Prefs[key] = value; Save(); }
		public static void DeleteKey(string key) { Prefs.Remove(key); Save(); }
		public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Prefs)); }
	}

	public static class Resources {
		public static Object Load(string path, Type systemTypeInstance) {
			// Only TextAsset loads are served, from .xml or .txt files in a Resources folder
			// beside the program; other types give null.
			if (systemTypeInstance != typeof(TextAsset)) return null;
			string file = new[] { ".xml", ".txt" }.Select(e => Path.Combine(AppContext.BaseDirectory, "Resources", path + e)).FirstOrDefault(File.Exists);
			return file == null ? null : new TextAsset(File.ReadAllText(file)) { name = path };
		}
	}

	public static class Screen {
		/// <summary>
		/// A fixed size, not the real display's.
		/// </summary>
		public static int width { get { return 1024; } }
		public static int height { get { return 768; } }
	}

	public static class SystemInfo {
		/// <summary>
		/// Fixed strings, not read from the device.
		/// </summary>
		public static string deviceModel { get { return "StandInPhone"; } }
		public static string deviceName { get { return "StandInPhone"; } }
		public static string operatingSystem { get { return "Android OS (stand-in)"; } }
		public static string deviceUniqueIdentifier { get { return "standin0001"; } }
	}

	public static class Random {
		static readonly System.Random random = new System.Random();
		public static int Range(int min, int max) { return max <= min ? min : random.Next(min, max); }
	}
}
