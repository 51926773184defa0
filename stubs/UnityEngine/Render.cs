// Stands in for the Unity engine (5.x era), which is not here and is not rebuilt: cameras,
// renderers, text, the immediate GUI and audio, with no rendering and no sound. GUI.Click and
// GUI.shown are host hooks, not Unity's API.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	//===========================================================
	// Camera : looks along its +z; the viewport is 0..1 over its rect of the screen, and z is the
	// distance along the view axis.
	//===========================================================
	public class Camera : Behaviour
	{
		public Rect rect = new Rect(0, 0, 1, 1);
		public bool orthographic = false;
		public float orthographicSize = 5;
		public float fieldOfView = 60;
		public float nearClipPlane = 0.3f;

		// The enabled camera tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (Camera c in (Camera[])FindObjectsOfType(typeof(Camera))) {
					if (c.enabled && c.gameObject.tag == "MainCamera") { return c; }
				}
				return null;
			}
		}

		// Half the view's height and width at the distance z.
		private Vector2 Half(float z)
		{
			float h = orthographic ? orthographicSize : z * (float)Math.Tan(fieldOfView * Math.PI / 360);
			return new Vector2(h * (Screen.width * rect.width) / (Screen.height * rect.height), h);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			Vector2 half = Half(local.z);
			return new Vector3(local.x / half.x * 0.5f + 0.5f, local.y / half.y * 0.5f + 0.5f, local.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3((rect.x + v.x * rect.width) * Screen.width, (rect.y + v.y * rect.height) * Screen.height, v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector2 half = Half(position.z);
			float vx = (position.x / Screen.width - rect.x) / rect.width;
			float vy = (position.y / Screen.height - rect.y) / rect.height;
			var local = new Vector3((vx - 0.5f) * 2 * half.x, (vy - 0.5f) * 2 * half.y, position.z);
			return transform.position + transform.rotation * local;
		}
	}

	//===========================================================
	// Renderer and Material : each renderer has its own material.
	//===========================================================
	public class Renderer : Component
	{
		private Material m_material;
		public bool enabled = true;
		public Material material { get { return m_material ?? (m_material = new Material()); } set { m_material = value; } }

		internal override void OnCloned() { m_material = m_material == null ? null : m_material.Copy(); }
	}

	public class Material : Object
	{
		private Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
		public Vector2 mainTextureOffset = Vector2.zero;
		public Vector2 mainTextureScale = new Vector2(1, 1);

		// A colour property exists once it is set.
		public bool HasProperty(string propertyName) { return m_colors.ContainsKey(propertyName); }
		public Color GetColor(string propertyName)
		{
			Color col;
			return m_colors.TryGetValue(propertyName, out col) ? col : new Color(0, 0, 0, 0);
		}
		public void SetColor(string propertyName, Color color) { m_colors[propertyName] = color; }

		internal Material Copy()
		{
			var copy = (Material)CloneRaw();
			copy.m_colors = new Dictionary<string, Color>(m_colors);
			return copy;
		}
	}

	public class TextMesh : Component
	{
		public string text = "";
	}

	public class GUIText : Behaviour
	{
		public string text = "";
	}

	//===========================================================
	// GUI : OnGUI runs once a frame. The host clicks a button by its text, and reads what the
	// last pass drew.
	//===========================================================
	public static class GUI
	{
		public class Item
		{
			public Rect position;
			public string text;
			public Texture image;
			public bool button;
		}

		private static string s_click = null;
		private static int s_click_index = 0;
		private static int s_click_count = 0;
		private static List<Item> s_drawing = new List<Item>();

		public static int depth { get; set; }
		public static List<Item> shown { get; private set; } = new List<Item>();

		// Host hook: the next OnGUI pass returns true from the Button with that text; index picks
		// one among several with the same text, counted in drawing order.
		public static void Click(string text, int index = 0) { s_click = text; s_click_index = index; }

		internal static void Pass()
		{
			s_drawing = new List<Item>();
			s_click_count = 0;
			Player.OnGUI();
			shown = s_drawing;
			s_click = null;
		}

		internal static void Reset()
		{
			s_click = null;
			shown = new List<Item>();
			depth = 0;
		}

		public static void Label(Rect position, string text) { s_drawing.Add(new Item { position = position, text = text }); }
		public static void Label(Rect position, Texture image, GUIStyle style) { s_drawing.Add(new Item { position = position, image = image }); }
		public static bool Button(Rect position, string text)
		{
			s_drawing.Add(new Item { position = position, text = text, button = true });
			return text == s_click && s_click_count++ == s_click_index;
		}
	}

	public class GUIStyleState
	{
		public Texture2D background;
	}

	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
	}

	public class Texture : Object { }

	public class Texture2D : Texture
	{
		private int m_width;
		private Color[] m_pixels;

		public Texture2D(int width, int height)
		{
			m_width = width;
			m_pixels = new Color[width * height];
		}
		public void SetPixel(int x, int y, Color color) { m_pixels[y * m_width + x] = color; }
		public Color GetPixel(int x, int y) { return m_pixels[y * m_width + x]; }
		public void Apply() { }
	}

	//===========================================================
	// Audio : a playing source advances by the frame's time; a clip that does not loop stops
	// at its end.
	//===========================================================
	public class AudioClip : Object
	{
		public float length { get; private set; }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, length = (float)lengthSamples / frequency };
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public float pitch = 1;
		public bool loop = false;
		public float time = 0;
		public bool isPlaying { get; private set; }

		public void Play()
		{
			time = 0;
			isPlaying = clip != null;
		}
		public void Stop()
		{
			time = 0;
			isPlaying = false;
		}

		internal void Advance(float dt)
		{
			if (!isPlaying) { return; }
			time += dt * Math.Abs(pitch);
			if (time < clip.length) { return; }
			if (loop && clip.length > 0) { time %= clip.length; } else { Stop(); }
		}
	}
}
