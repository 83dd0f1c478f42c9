// Stand-in for UnityEngine (Unity 4/5 engine API): Object (destroy, instantiate as a deep copy, find), ScriptableObject, Component, Behaviour, GameObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string _name = "";
		[NonSerialized] internal bool destroyed, destroyPending;

		public virtual string name { get { return _name; } set { _name = value; } }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b) { bool an = IsNull(a), bn = IsNull(b); return an || bn ? an && bn : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && destroyed; }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		// Destroyed at the end of the current frame, as in Unity.
		public static void Destroy(Object obj)
		{
			if (IsNull(obj) || obj.destroyPending) return;
			obj.destroyPending = true;
			Engine.pendingDestroy.Add(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			var go = target is Component ? ((Component)target).gameObject : target as GameObject;
			if (go != null) go.transform.root.gameObject.dontDestroyOnLoad = true;
		}

		public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			// Only components are searched, so FindObjectsOfType<GameObject>() gives an empty
			// array here, unlike Unity, which returns the active game objects.
			return Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
		}

		public static Object Instantiate(Object original) { return Clone(original, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Clone(original, c => { c.transform.position = position; c.transform.rotation = rotation; });
		}

		// The copy's serialized fields are copied (references into the copied hierarchy point at the copy),
		// then its behaviours wake (Awake, OnEnable) in creation order.
		static Object Clone(Object original, Action<GameObject> place)
		{
			var src = original is Component ? ((Component)original).gameObject : original as GameObject;
			// An object outside a hierarchy is copied shallowly by MemberwiseClone, so reference
			// fields stay shared with the original and the name gets no "(Clone)" suffix, unlike
			// Unity, which copies serialized data and renames the copy.
			if (src == null) { var o = (Object)original.MemberwiseClone(); o.destroyPending = false; return o; }
			var map = new Dictionary<object, object>();
			var copy = CloneTree(src, map);
			copy.name = src.name + "(Clone)";
			foreach (var pair in map.ToList())
				if (pair.Key is Component)
					Serialization.CopyFields(pair.Key, pair.Value, map);
			if (place != null) place(copy);
			if (Engine.deferDepth == 0)
				foreach (var b in copy.GetComponentsInChildren<MonoBehaviour>(true)) b.Sync();
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
		{
			var go = new GameObject(src.name, src.transform.GetType());
			go.activeSelf = src.activeSelf; go.tag = src.tag; go.layer = src.layer;
			map[src] = go; map[src.transform] = go.transform;
			foreach (var c in src.components)
				if (!(c is Transform)) map[c] = go.AttachRaw(c.GetType());
			foreach (Transform child in src.transform)
				CloneTree(child.gameObject, map).transform.SetParentRaw(go.transform);
			return go;
		}
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		/// <summary>
		/// No Awake or OnEnable is called on the new instance here, unlike Unity, which calls both
		/// when a ScriptableObject is created.
		/// </summary>
		public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public Collider2D collider2D { get { return go.collider2D; } }
		public Rigidbody2D rigidbody2D { get { return go.rigidbody2D; } }
		public Renderer renderer { get { return go.renderer; } }
		public Camera camera { get { return go.camera; } }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
		public void SendMessage(string methodName, object value = null) { go.SendMessage(methodName, value); }
	}

	public class Behaviour : Component
	{
		[SerializeField] bool m_Enabled = true;
		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; if (this is MonoBehaviour) ((MonoBehaviour)this).Sync(); }
		}
		public bool isActiveAndEnabled { get { return m_Enabled && go.activeInHierarchy; } }
	}

	public sealed class GameObject : Object
	{
		[NonSerialized] internal List<Component> components = new List<Component>();
		[NonSerialized] internal bool isAsset, dontDestroyOnLoad;
		[NonSerialized] internal Transform m_Transform;
		public bool activeSelf { get; internal set; }
		/// <summary>
		/// Any string is accepted as a tag here, unlike Unity, which throws when the tag is not
		/// defined.
		/// </summary>
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, typeof(Transform)) { }
		internal GameObject(string name, Type transformType)
		{
			this.name = name;
			activeSelf = true;
			isAsset = Engine.assetDepth > 0;
			m_Transform = (Transform)AttachRaw(transformType);
			if (!isAsset) Engine.objects.Add(this);
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeInHierarchy { get { return activeSelf && !destroyed && (m_Transform.parent == null || m_Transform.parent.gameObject.activeInHierarchy); } }
		public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }
		public Rigidbody2D rigidbody2D { get { return GetComponent<Rigidbody2D>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }

		public void SetActive(bool value)
		{
			if (activeSelf == value) return;
			activeSelf = value;
			foreach (var b in GetComponentsInChildren<MonoBehaviour>(true)) b.Sync();
		}

		internal Component AttachRaw(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			if (c is MonoBehaviour && !isAsset) Engine.behaviours.Add((MonoBehaviour)c);
			return c;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			// Only the first type of each RequireComponent is added here, while Unity also adds
			// the second and third types the attribute names.
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
			if (typeof(Transform).IsAssignableFrom(type)) return ReplaceTransform(type);
			var c = AttachRaw(type);
			if (c is MonoBehaviour) ((MonoBehaviour)c).Sync();
			return c;
		}

		// AddComponent<RectTransform>() turns the Transform into a RectTransform, as in Unity.
		Component ReplaceTransform(Type type)
		{
			if (type.IsInstanceOfType(m_Transform)) return m_Transform;
			var old = m_Transform;
			var t = (Transform)Activator.CreateInstance(type, true);
			t.go = this;
			components[components.IndexOf(old)] = t;
			m_Transform = t;
			t.CopyFrom(old);
			return t;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c)); }

		// Depth first; only active objects unless includeInactive, as in Unity.
		public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>(false).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			Collect(this, includeInactive, list);
			return list.ToArray();
		}
		static void Collect<T>(GameObject g, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !g.activeInHierarchy) return;
			list.AddRange(g.components.OfType<T>());
			foreach (Transform child in g.m_Transform) Collect(child.gameObject, includeInactive, list);
		}

		// Active objects only; "a/b" is matched as a path of parent names.
		public static GameObject Find(string name)
		{
			var parts = name.Trim('/').Split('/');
			foreach (var g in Engine.objects)
			{
				if (!g.activeInHierarchy) continue;
				var t = g.transform;
				int i = parts.Length - 1;
				while (i >= 0 && t != null && t.name == parts[i]) { t = t.parent; i--; }
				if (i < 0 && (!name.StartsWith("/") || t == null)) return g;
			}
			return null;
		}

		// Sent to every MonoBehaviour of an active object; a missing receiver is reported as in Unity.
		public void SendMessage(string methodName, object value = null)
		{
			if (!activeInHierarchy) return;
			bool received = false;
			foreach (var b in components.OfType<MonoBehaviour>().ToList())
				received |= b.Message(methodName, value);
			if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
	}

	// Unity's serialization rules: public or [SerializeField] instance fields, not [NonSerialized], of a type Unity serializes.
	internal static class Serialization
	{
		static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();

		internal static FieldInfo[] Fields(Type type)
		{
			FieldInfo[] fields;
			if (cache.TryGetValue(type, out fields)) return fields;
			var list = new List<FieldInfo>();
			for (var t = type; t != null && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && Serializable(f.FieldType))
						list.Add(f);
			return cache[type] = list.ToArray();
		}

		internal static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			if (t.IsGenericType || typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || (t.Namespace ?? "").StartsWith("System")) return false;
			return t.IsDefined(typeof(SerializableAttribute), false) || t.Namespace == "UnityEngine";
		}

		internal static object New(Type t)
		{
			return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
		}

		internal static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			foreach (var f in Fields(from.GetType())) f.SetValue(to, Copy(f.GetValue(from), f.FieldType, map));
		}

		static object Copy(object v, Type type, Dictionary<object, object> map)
		{
			object mapped;
			// A null string or null serializable class field stays null in the copy, unlike Unity,
			// which writes an empty string or a new default instance.
			if (v == null || v is string || type.IsPrimitive || type.IsEnum) return v;
			if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
			if (v is Events.UnityEventBase) return ((Events.UnityEventBase)v).Clone();
			if (v is Array)
			{
				var a = (Array)v;
				var n = Array.CreateInstance(type.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(Copy(a.GetValue(i), type.GetElementType(), map), i);
				return n;
			}
			if (v is IList && type.IsGenericType)
			{
				var n = (IList)Activator.CreateInstance(type);
				foreach (var e in (IList)v) n.Add(Copy(e, type.GetGenericArguments()[0], map));
				return n;
			}
			if (type.IsValueType) return v;
			var o = New(v.GetType());
			CopyFields(v, o, map);
			return o;
		}
	}
}
