// Stands in for the Unity engine (5.x era), which is not here and is not rebuilt: the player loop,
// time, input, screen, resources, levels and the messages that the engine sends to scripts.
// Player.Frame and Player.Reset are host hooks, not Unity's API: a test, the example or a run plays
// the engine's part with them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	//===========================================================
	// Player : the engine's loop.
	//===========================================================
	public static class Player
	{
		internal static List<GameObject> s_objects = new List<GameObject>();
		private static List<Routine> s_routines = new List<Routine>();
		private static Dictionary<string, MethodInfo[]> s_methods = new Dictionary<string, MethodInfo[]>();
		private static double s_fixed_rest = 0;
		internal static int s_frame = 0;

		private class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator it;
			public double until;
			public int frame;
		}

		//----------------------------------------------------
		// One frame: input edges, time, Start, FixedUpdate per fixedDeltaTime of scaled time,
		// Update, coroutines, LateUpdate, OnGUI, then playing audio advances.
		public static void Frame() { Frame(1f / 60f); }
		public static void Frame(float deltaTime)
		{
			s_frame++;
			Input.NextFrame();
			Time.Advance(deltaTime);
			foreach (MonoBehaviour b in Live()) {
				if (!b.m_started) { b.m_started = true; Call(b, "Start", null); }
			}
			s_fixed_rest += (double)deltaTime * Time.timeScale;
			while (s_fixed_rest >= Time.fixedDeltaTime - 1E-7) {
				s_fixed_rest -= Time.fixedDeltaTime;
				Send("FixedUpdate");
			}
			Send("Update");
			foreach (Routine r in s_routines.ToArray()) {
				if (!r.owner || !r.owner.gameObject.activeInHierarchy) { s_routines.Remove(r); }
				else if (s_frame > r.frame && Time.s_time >= r.until - 1E-7 && !Step(r)) { s_routines.Remove(r); }
			}
			Send("LateUpdate");
			GUI.Pass();
			foreach (AudioSource a in (AudioSource[])Object.FindObjectsOfType(typeof(AudioSource))) { a.Advance(deltaTime); }
		}
		internal static void OnGUI() { Send("OnGUI"); }

		// Clears the scene, time, input, screen, network, master server list, GUI and level name.
		public static void Reset()
		{
			foreach (GameObject go in s_objects.ToArray()) { go.OnDestroyObject(); }
			s_objects.Clear();
			s_routines.Clear();
			s_fixed_rest = 0;
			s_frame = 0;
			Time.Reset();
			Input.Reset();
			Screen.width = 640;
			Screen.height = 1136;
			Network.Reset();
			GUI.Reset();
			Resources.s_prefabs.Clear();
			Application.loadedLevelName = "";
		}

		private static List<MonoBehaviour> Live()
		{
			var list = new List<MonoBehaviour>();
			foreach (MonoBehaviour b in (MonoBehaviour[])Object.FindObjectsOfType(typeof(MonoBehaviour))) {
				if (b.m_awoken && b.enabled) { list.Add(b); }
			}
			return list;
		}

		private static void Send(string message)
		{
			foreach (MonoBehaviour b in Live()) {
				if (b && b.m_started && b.enabled && b.gameObject.activeInHierarchy) { Call(b, message, null); }
			}
		}

		//----------------------------------------------------
		// A message is found by name, public or not, on the class or a base class, the most
		// derived first; with or without the one argument.
		internal static bool Call(Component c, string message, object arg)
		{
			foreach (MethodInfo m in Methods(c.GetType(), message)) {
				int n = m.GetParameters().Length;
				if (n == 0 || (n == 1 && arg != null)) {
					Invoke(c, m, n == 0 ? null : new object[] { arg });
					return true;
				}
			}
			return false;
		}

		internal static MethodInfo[] Methods(Type type, string name)
		{
			string key = type.FullName + "." + name;
			MethodInfo[] found;
			if (!s_methods.TryGetValue(key, out found)) {
				var list = new List<MethodInfo>();
				for (Type t = type; t != null && t.Assembly != typeof(Player).Assembly; t = t.BaseType) {
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						if (m.Name == name) { list.Add(m); }
					}
				}
				s_methods[key] = found = list.ToArray();
			}
			return found;
		}

		// One that returns IEnumerator runs as a coroutine.
		internal static void Invoke(Component c, MethodInfo m, object[] args)
		{
			object ret;
			try {
				ret = m.Invoke(c, args);
			} catch (TargetInvocationException e) {
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
			if (ret is IEnumerator) { StartCoroutine((MonoBehaviour)c, (IEnumerator)ret); }
		}

		//----------------------------------------------------
		// The first step runs at once; null waits a frame, WaitForSeconds counts scaled time.
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator it)
		{
			var r = new Routine { owner = owner, it = it };
			if (Step(r)) { s_routines.Add(r); }
			return new Coroutine();
		}

		private static bool Step(Routine r)
		{
			if (!r.it.MoveNext()) { return false; }
			r.frame = s_frame;
			var wait = r.it.Current as WaitForSeconds;
			r.until = wait != null ? Time.s_time + wait.m_seconds : 0;
			return true;
		}
	}

	public class YieldInstruction { }
	public sealed class Coroutine : YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_seconds;
		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal Type m_type;
		public RequireComponent(Type requiredComponent) { m_type = requiredComponent; }
	}

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class RPC : Attribute { }

	// What the host hands to OnCollisionEnter and OnCollisionExit.
	public class Collision
	{
		public GameObject gameObject { get; private set; }
		public Collision(GameObject other) { gameObject = other; }
	}

	//===========================================================
	// Time : realtimeSinceStartup is the sum of the frames' deltaTime.
	//===========================================================
	public static class Time
	{
		internal static double s_real = 0;
		internal static double s_time = 0;

		public static float realtimeSinceStartup { get { return (float)s_real; } }
		public static float time { get { return (float)s_time; } }
		public static float deltaTime { get; private set; }
		public static float fixedDeltaTime { get; set; }
		public static float timeScale { get; set; }

		static Time() { Reset(); }
		internal static void Reset()
		{
			s_real = 0;
			s_time = 0;
			deltaTime = 0;
			fixedDeltaTime = 0.02f;
			timeScale = 1;
		}
		internal static void Advance(float dt)
		{
			s_real += dt;
			deltaTime = dt * timeScale;
			s_time += deltaTime;
		}
	}

	//===========================================================
	// Input : the host sets keys, buttons, the mouse, touches and the gyro.
	//===========================================================
	public enum KeyCode
	{
		None, Backspace, Escape, Keypad0, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7,
		Keypad8, Keypad9, KeypadEnter, UpArrow, DownArrow, RightArrow, LeftArrow, Home, End, PageUp,
		PageDown, RightControl, Menu,
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public int fingerId { get; set; }
		public TouchPhase phase { get; set; }
	}

	public class Gyroscope
	{
		public bool enabled { get; set; }
		public Vector3 rotationRate { get; set; }
		public Vector3 gravity { get; set; }
		public Vector3 userAcceleration { get; set; }
	}

	public static class Input
	{
		private static HashSet<KeyCode> s_keys = new HashSet<KeyCode>();
		private static HashSet<KeyCode> s_last = new HashSet<KeyCode>();
		private static HashSet<KeyCode> s_down = new HashSet<KeyCode>();
		private static HashSet<KeyCode> s_up = new HashSet<KeyCode>();
		private static bool[] s_mouse = new bool[3];
		private static bool[] s_mouse_last = new bool[3];
		private static bool[] s_mouse_down = new bool[3];
		private static bool[] s_mouse_up = new bool[3];

		public static Vector3 mousePosition { get; set; }
		public static Touch[] touches { get; set; }
		public static int touchCount { get { return touches.Length; } }
		public static Gyroscope gyro { get; private set; }

		static Input() { Reset(); }

		public static Touch GetTouch(int index) { return touches[index]; }
		public static bool GetKey(KeyCode key) { return s_keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return s_up.Contains(key); }
		public static bool GetMouseButton(int button) { return s_mouse[button]; }
		public static bool GetMouseButtonDown(int button) { return s_mouse_down[button]; }
		public static bool GetMouseButtonUp(int button) { return s_mouse_up[button]; }

		// Host hooks: held or not from the next frame on.
		public static void SetKey(KeyCode key, bool held)
		{
			if (held) { s_keys.Add(key); } else { s_keys.Remove(key); }
		}
		public static void SetMouseButton(int button, bool held) { s_mouse[button] = held; }

		// Down and Up come from the last frame's state.
		internal static void NextFrame()
		{
			s_down = new HashSet<KeyCode>(s_keys);
			s_down.ExceptWith(s_last);
			s_up = new HashSet<KeyCode>(s_last);
			s_up.ExceptWith(s_keys);
			s_last = new HashSet<KeyCode>(s_keys);
			for (int i = 0; i < 3; i++) {
				s_mouse_down[i] = s_mouse[i] && !s_mouse_last[i];
				s_mouse_up[i] = !s_mouse[i] && s_mouse_last[i];
				s_mouse_last[i] = s_mouse[i];
			}
		}

		internal static void Reset()
		{
			s_keys.Clear();
			s_last.Clear();
			s_down.Clear();
			s_up.Clear();
			s_mouse = new bool[3];
			s_mouse_last = new bool[3];
			s_mouse_down = new bool[3];
			s_mouse_up = new bool[3];
			mousePosition = Vector3.zero;
			touches = new Touch[0];
			gyro = new Gyroscope();
		}
	}

	public static class Screen
	{
		public static int width { get; set; } = 640;
		public static int height { get; set; } = 1136;
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
	}

	//===========================================================
	// Resources : text assets from Resources/<path>.txt or .csv below the current directory,
	// or a prefab the host registered.
	//===========================================================
	public class TextAsset : Object
	{
		public string text { get; private set; }
		internal TextAsset(string text) { this.text = text; }
	}

	public static class Resources
	{
		internal static Dictionary<string, GameObject> s_prefabs = new Dictionary<string, GameObject>();

		public static void Add(string path, GameObject prefab) { s_prefabs[path] = prefab; }

		public static Object Load(string path)
		{
			GameObject prefab;
			if (s_prefabs.TryGetValue(path, out prefab)) { return prefab; }
			foreach (string ext in new[] { ".txt", ".csv" }) {
				string file = Path.Combine("Resources", path + ext);
				if (File.Exists(file)) { return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) }; }
			}
			return null;
		}
	}

	//===========================================================
	// Application : no scene files exist; a level load destroys every object that
	// DontDestroyOnLoad does not keep and renames the level.
	//===========================================================
	public static class Application
	{
		public static string loadedLevelName { get; internal set; } = "";

		public static void LoadLevel(string name)
		{
			foreach (GameObject go in Player.s_objects.ToArray()) {
				if (!go.transform.parent && !go.m_keep) { Object.Destroy(go); }
			}
			loadedLevelName = name;
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; set; }
	}
}
