// Stands in for the Unity engine (5.x era), which is not here and is not rebuilt: objects,
// game objects, components and transforms, as far as the scripts in src/ use them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	//===========================================================
	// Object : a destroyed object compares equal to null.
	//===========================================================
	public class Object
	{
		internal bool m_destroyed = false;
		private string m_name = "";

		public virtual string name { get { return m_name; } set { m_name = value; } }

		public static implicit operator bool(Object obj) { return !ReferenceEquals(obj, null) && !obj.m_destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			if (!a || !b) { return !a && !b; }
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object other) { return other is Object ? this == (Object)other : other == null && !this; }
		public override int GetHashCode() { return base.GetHashCode(); }
		/// <summary>
		/// This gives the name alone, whereas Unity's ToString adds the type in parentheses.
		/// </summary>
		public override string ToString() { return name; }

		internal Object CloneRaw() { return (Object)MemberwiseClone(); }

		//----------------------------------------------------
		// The copy holds the original's children and its components' field values; references
		// inside the copied tree point at the copies. It is active and awakes.
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject src = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>();
			GameObject copy = GameObject.CloneTree(src, null, map);
			foreach (Object o in map.Values) {
				if (!(o is Component)) { continue; }
				for (Type t = o.GetType(); t != typeof(Component); t = t.BaseType) {
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						Object v = f.GetValue(o) as Object;
						if (!ReferenceEquals(v, null) && map.ContainsKey(v)) { f.SetValue(o, map[v]); }
					}
				}
			}
			copy.name = src.name + "(Clone)";
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			// The clone is always active here, whereas Unity's clone keeps the original's active
			// state.
			copy.SetActive(true);
			return original is GameObject ? copy : map[original];
		}

		/// <summary>
		/// The object is marked destroyed at once and no OnDisable or OnDestroy is called; Unity
		/// delays destruction until after the current Update loop and calls OnDestroy.
		/// </summary>
		public static void Destroy(Object obj)
		{
			if (obj) { obj.OnDestroyObject(); }
		}
		internal virtual void OnDestroyObject() { m_destroyed = true; }

		public static void DontDestroyOnLoad(Object obj)
		{
			Transform t = (obj as GameObject ?? ((Component)obj).gameObject).transform;
			while (t.parent) { t = t.parent; }
			t.gameObject.m_keep = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}

		// The array is made of the asked type, so it casts to that type's array.
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject go in Player.s_objects.ToArray()) {
				if (!go.activeInHierarchy) { continue; }
				if (type.IsInstanceOfType(go)) { found.Add(go); }
				foreach (Component c in go.m_components) {
					if (type.IsInstanceOfType(c)) { found.Add(c); }
				}
			}
			Array arr = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) { arr.SetValue(found[i], i); }
			return (Object[])arr;
		}
	}

	//===========================================================
	// GameObject : new ones are in the scene and active.
	//===========================================================
	public sealed class GameObject : Object
	{
		internal List<Component> m_components = new List<Component>();
		internal bool m_active = true;
		internal bool m_keep = false;
		private Transform m_transform;

		public string tag = "Untagged";
		public Transform transform { get { return m_transform; } }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			m_transform = new Transform();
			Attach(m_transform);
			Player.s_objects.Add(this);
		}

		private void Attach(Component c)
		{
			c.m_gameObject = this;
			m_components.Add(c);
		}

		/// <summary>
		/// Only the whole name is matched; Unity's Find also takes a path with '/' through the
		/// hierarchy.
		/// </summary>
		public static GameObject Find(string name)
		{
			foreach (GameObject go in Player.s_objects) {
				if (go.name == name && go.activeInHierarchy) { return go; }
			}
			return null;
		}

		public bool activeSelf { get { return m_active; } }
		public bool activeInHierarchy { get { return m_active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		// A component added to an inactive object awakes when the object becomes active.
		public void SetActive(bool value)
		{
			// Deactivating only clears the flag and calls no OnDisable, unlike Unity.
			bool was = activeInHierarchy;
			m_active = value;
			if (!was && activeInHierarchy) { WakeTree(); }
		}

		private void WakeTree()
		{
			foreach (Component c in m_components.ToArray()) { c.Wake(); }
			foreach (Transform child in transform.m_children.ToArray()) {
				if (child.gameObject.m_active) { child.gameObject.WakeTree(); }
			}
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true)) {
				if (GetComponent(req.m_type) == null) { AddComponent(req.m_type); }
			}
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			if (activeInHierarchy) { c.Wake(); }
			return c;
		}

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components) {
				if (type.IsInstanceOfType(c)) { return c; }
			}
			return null;
		}

		internal void Collect<T>(List<T> list, bool deep, bool includeInactive) where T : Component
		{
			if (!includeInactive && !activeInHierarchy) { return; }
			foreach (Component c in m_components) {
				if (c is T) { list.Add((T)c); }
			}
			if (!deep) { return; }
			foreach (Transform child in transform.m_children) { child.gameObject.Collect(list, true, includeInactive); }
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in m_components.ToArray()) {
				if (c is MonoBehaviour && Player.Call(c, methodName, value)) { received = true; }
			}
			if (!received && options == SendMessageOptions.RequireReceiver) {
				Debug.Log("SendMessage " + methodName + " has no receiver!");
			}
		}

		internal override void OnDestroyObject()
		{
			foreach (Transform child in transform.m_children.ToArray()) { child.gameObject.OnDestroyObject(); }
			foreach (Component c in m_components) { c.m_destroyed = true; }
			m_destroyed = true;
			Player.s_objects.Remove(this);
			if (transform.parent) { transform.parent.m_children.Remove(transform); }
		}

		internal static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			var copy = new GameObject(src.name);
			copy.m_active = false;
			copy.tag = src.tag;
			map[src] = copy;
			map[src.transform] = copy.transform;
			copy.transform.m_localPosition = src.transform.m_localPosition;
			copy.transform.m_localRotation = src.transform.m_localRotation;
			if (parent != null) {
				copy.transform.m_parent = parent;
				parent.m_children.Add(copy.transform);
				copy.m_active = src.m_active;
			}
			foreach (Component c in src.m_components) {
				if (c is Transform) { continue; }
				// The copy is shallow, so reference fields that aren't Objects, such as arrays and
				// lists, are shared with the original; Unity's Instantiate gives the clone its own
				// copies of serialized arrays and lists.
				var cc = (Component)c.CloneRaw();
				cc.m_awoken = false;
				cc.m_started = false;
				cc.OnCloned();
				copy.Attach(cc);
				map[c] = cc;
			}
			foreach (Transform child in src.transform.m_children) { CloneTree(child.gameObject, copy.transform, map); }
			return copy;
		}
	}

	//===========================================================
	// Component
	//===========================================================
	public class Component : Object
	{
		internal GameObject m_gameObject;
		internal bool m_awoken = false;
		internal bool m_started = false;

		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject.transform; } }
		public override string name { get { return m_gameObject.name; } set { m_gameObject.name = value; } }

		internal virtual void OnCloned() { }

		// Awake, then OnEnable.
		internal void Wake()
		{
			if (m_awoken) {
				if (this is Behaviour && ((Behaviour)this).enabled) { Player.Call(this, "OnEnable", null); }
				return;
			}
			m_awoken = true;
			if (!(this is MonoBehaviour)) { return; }
			Player.Call(this, "Awake", null);
			if (((Behaviour)this).enabled) { Player.Call(this, "OnEnable", null); }
		}

		public T GetComponent<T>() where T : Component { return m_gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() where T : Component
		{
			var list = new List<T>();
			m_gameObject.Collect(list, false, true);
			return list.ToArray();
		}
		public T GetComponentInChildren<T>() where T : Component
		{
			T[] all = GetComponentsInChildren<T>(false);
			return all.Length > 0 ? all[0] : null;
		}
		public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }
		// Self included, depth first.
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			var list = new List<T>();
			m_gameObject.Collect(list, true, includeInactive);
			return list.ToArray();
		}

		public void SendMessage(string methodName) { m_gameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { m_gameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { m_gameObject.SendMessage(methodName, options); }

		internal override void OnDestroyObject()
		{
			m_destroyed = true;
			m_gameObject.m_components.Remove(this);
		}
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// Because this is a plain field, setting it calls no OnEnable or OnDisable, unlike Unity's
		/// enabled property.
		/// </summary>
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Player.StartCoroutine(this, routine); }
	}

	//===========================================================
	// Transform : world values follow the parent chain (no scale).
	//===========================================================
	public class Transform : Component
	{
		internal Vector3 m_localPosition = Vector3.zero;
		internal Quaternion m_localRotation = Quaternion.identity;
		internal Transform m_parent = null;
		internal List<Transform> m_children = new List<Transform>();

		public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
		public Quaternion localRotation { get { return m_localRotation; } set { m_localRotation = value; } }
		public Vector3 localEulerAngles { get { return m_localRotation.eulerAngles; } set { m_localRotation = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return m_parent ? m_parent.position + m_parent.rotation * m_localPosition : m_localPosition; }
			set { m_localPosition = m_parent ? Quaternion.Inverse(m_parent.rotation) * (value - m_parent.position) : value; }
		}
		public Quaternion rotation
		{
			get { return m_parent ? m_parent.rotation * m_localRotation : m_localRotation; }
			set { m_localRotation = m_parent ? Quaternion.Inverse(m_parent.rotation) * value : value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

		public Transform parent { get { return m_parent; } set { SetParent(value); } }
		// Keeps the world position and rotation.
		public void SetParent(Transform value)
		{
			Vector3 pos = position;
			Quaternion rot = rotation;
			if (m_parent) { m_parent.m_children.Remove(this); }
			m_parent = value;
			if (value) { value.m_children.Add(this); }
			position = pos;
			rotation = rot;
		}

		public void Translate(Vector3 translation) { position += rotation * translation; }
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }
		public void Rotate(Vector3 eulerAngles) { m_localRotation = m_localRotation * Quaternion.Euler(eulerAngles); }
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
		public void LookAt(Vector3 worldPosition) { rotation = Quaternion.LookRotation(worldPosition - position); }

		// A direct child of that name.
		public Transform FindChild(string name)
		{
			foreach (Transform child in m_children) {
				if (child.name == name) { return child; }
			}
			return null;
		}
	}
}
