// Part of the engine stand-in (namespace UnityEngine): objects, game objects, components, the
// hierarchy, Instantiate/Destroy and the messages sent to scripts by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Imitates the engine's object model: Object gives ids and equality that treats destroyed
	/// objects as null, GameObject keeps components under a Transform tree, and Instantiate clones
	/// a hierarchy by copying fields through reflection, pointing references at the clones. Awake,
	/// OnEnable and OnDisable are sent by name through cached method lookups, and coroutines
	/// advance according to what they yield.
	/// </summary>
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }
	public enum Space { World, Self }

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Method)] public sealed class RPC : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menu) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type type) { m_Type0 = type; }
	}

	public class Object
	{
		[NonSerialized] internal bool m_destroyed;
		[NonSerialized] internal bool m_asset;
		[NonSerialized] string m_name = string.Empty;
		[NonSerialized] readonly int m_id = ++s_ids;
		static int s_ids;

		public virtual string name { get { return m_name; } set { m_name = value; } }
		public int GetInstanceID() { return m_id; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object o) { return o is Object ? this == (Object)o : (o == null && m_destroyed); }
		public override int GetHashCode() { return m_id; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static Object Instantiate(Object original) { return Clone(original, null, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, position, rotation, null); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, null, null); }

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation, Action<GameObject> beforeAwake)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			if (go == null)
			{
				Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
				Serializer.CopyFields(original, copy, null);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<object, object>();
			GameObject clone = GameObject.CloneHierarchy(go, null, map);
			foreach (var pair in new List<KeyValuePair<object, object>>(map))
				if (pair.Key is Component && !(pair.Key is Transform)) Serializer.CopyFields(pair.Key, pair.Value, map);
			clone.name = go.name + "(Clone)";
			if (position.HasValue) clone.transform.position = position.Value;
			if (rotation.HasValue) clone.transform.rotation = rotation.Value;
			if (beforeAwake != null) beforeAwake(clone);
			clone.Awaken();
			return original is Component ? (Object)map[original] : clone;
		}

		public static void Destroy(Object obj) { Engine.DestroyLater(obj, 0f); }
		public static void Destroy(Object obj, float t) { Engine.DestroyLater(obj, t); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
			if (go != null) go.transform.root.gameObject.m_keep = true;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.m_components) if (type.IsInstanceOfType(c) && !c.m_destroyed) found.Add(c);
			}
			Array result = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
			return (Object[])result;
		}
	}

	// Copies the fields the engine would serialize: public or [SerializeField] fields of scripts, every
	// field of engine types, deep for arrays, lists and serializable classes; references to objects
	// inside the cloned hierarchy point at their clones.
	static class Serializer
	{
		static readonly Dictionary<Type, List<FieldInfo>> s_fields = new Dictionary<Type, List<FieldInfo>>();

		static List<FieldInfo> Fields(Type t)
		{
			List<FieldInfo> list;
			if (s_fields.TryGetValue(t, out list)) return list;
			list = new List<FieldInfo>();
			for (Type k = t; k != null && k != typeof(object); k = k.BaseType)
				foreach (FieldInfo f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || f.IsLiteral || f.IsInitOnly) continue;
					bool engine = k.Assembly == typeof(Object).Assembly;
					bool plain = !typeof(Object).IsAssignableFrom(k);
					if (f.IsPublic || engine || plain || f.IsDefined(typeof(SerializeField), false)) list.Add(f);
				}
			s_fields[t] = list;
			return list;
		}

		public static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			foreach (FieldInfo f in Fields(src.GetType())) f.SetValue(dst, Copy(f.GetValue(src), map));
		}

		static object Copy(object v, Dictionary<object, object> map)
		{
			if (v == null) return null;
			Type t = v.GetType();
			if (v is Object)
			{
				object mapped;
				return map != null && map.TryGetValue(v, out mapped) ? mapped : v;
			}
			if (t.IsPrimitive || t.IsEnum || v is string || v is Delegate) return v;
			if (t.IsArray)
			{
				Array a = (Array)v;
				Array b = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) b.SetValue(Copy(a.GetValue(i), map), i);
				return b;
			}
			if (v is IList && t.IsGenericType)
			{
				IList b = (IList)Activator.CreateInstance(t);
				foreach (object o in (IList)v) b.Add(Copy(o, map));
				return b;
			}
			if (t.IsValueType) return v;
			if (!t.IsSerializable && t.Assembly != typeof(Object).Assembly) return v;
			object c = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
			CopyFields(v, c, map);
			return c;
		}
	}

	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> m_components = new List<Component>();
		[NonSerialized] internal bool m_keep;
		[NonSerialized] bool m_active = true;
		[NonSerialized] Transform m_transform;
		public string tag = "Untagged";
		public int layer;
		public bool isStatic;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			m_asset = Engine.BuildingAssets;
			m_transform = new Transform();
			Attach(m_transform);
			Engine.Register(this);
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_active; } }
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_transform; t != null; t = t.parent) if (!t.gameObject.m_active) return false;
				return !m_destroyed;
			}
		}
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		public void SetActive(bool value)
		{
			if (m_active == value) return;
			if (!value)
			{
				foreach (Component c in AllInHierarchy()) if (c is Behaviour && ((Behaviour)c).enabled) c.Message("OnDisable");
				m_active = false;
			}
			else
			{
				m_active = true;
				Awaken();
			}
		}

		internal void Attach(Component c)
		{
			c.m_gameObject = this;
			c.m_asset = m_asset;
			m_components.Add(c);
		}

		// Awake and OnEnable for every component of this hierarchy that is active and not yet awake,
		// unless the scene is being built (then the level load sends them once it is complete).
		internal void Awaken()
		{
			if (m_asset || Engine.Loading || !activeInHierarchy) return;
			foreach (Component c in AllInHierarchy()) c.Wake();
		}

		internal List<Component> AllInHierarchy()
		{
			var list = new List<Component>();
			Collect(m_transform, list);
			return list;
		}
		static void Collect(Transform t, List<Component> list)
		{
			list.AddRange(t.gameObject.m_components);
			foreach (Transform child in t.m_children.ToArray()) Collect(child, list);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			if (!m_asset && !Engine.Loading && activeInHierarchy) c.Wake();
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components) if (type.IsInstanceOfType(c) && !c.m_destroyed) return c;
			return null;
		}
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public Component GetComponent(string type)
		{
			foreach (Component c in m_components) if (c.GetType().Name == type && !c.m_destroyed) return c;
			return null;
		}
		public Component[] GetComponents(Type type)
		{
			var list = new List<Component>();
			foreach (Component c in m_components) if (type.IsInstanceOfType(c) && !c.m_destroyed) list.Add(c);
			return list.ToArray();
		}
		public T[] GetComponents<T>() where T : Component { return Array.ConvertAll(GetComponents(typeof(T)), c => (T)c); }
		public T GetComponentInChildren<T>() where T : Component
		{
			foreach (Component c in AllInHierarchy())
				if (c is T && !c.m_destroyed && c.gameObject.activeInHierarchy) return (T)c;
			return null;
		}
		public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			var list = new List<T>();
			foreach (Component c in AllInHierarchy())
				if (c is T && !c.m_destroyed && (includeInactive || c.gameObject.activeInHierarchy)) list.Add((T)c);
			return list.ToArray();
		}

		/// <summary>
		/// Any string is compared as it stands here; Unity logs an error when the tag is not
		/// defined.
		/// </summary>
		public bool CompareTag(string tag) { return this.tag == tag; }
		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in m_components.ToArray())
				if (c is MonoBehaviour && !c.m_destroyed) received |= c.Message(methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public NetworkView networkView { get { return GetComponent<NetworkView>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Light light { get { return GetComponent<Light>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }

		/// <summary>
		/// Only an exact name matches in this stub; Unity also reads a name containing a slash as a
		/// path down the hierarchy.
		/// </summary>
		public static GameObject Find(string name)
		{
			foreach (GameObject go in Engine.SceneObjects())
				if (go.name == name && go.activeInHierarchy) return go;
			return null;
		}
		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		/// <summary>
		/// A tag that is not defined just gives null in this stub, unlike Unity, which throws.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in Engine.SceneObjects())
				if (go.tag == tag && go.activeInHierarchy) return go;
			return null;
		}
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			var list = new List<GameObject>();
			foreach (GameObject go in Engine.SceneObjects())
				if (go.tag == tag && go.activeInHierarchy) list.Add(go);
			return list.ToArray();
		}

		/// <summary>
		/// Only the cube gets a collider here, a BoxCollider, and the MeshFilter is left without a
		/// mesh; Unity gives every primitive its mesh and a matching collider, such as a
		/// SphereCollider for a sphere or a MeshCollider for a plane.
		/// </summary>
		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			var go = new GameObject(type.ToString());
			go.AddComponent<MeshFilter>();
			go.AddComponent<MeshRenderer>();
			if (type == PrimitiveType.Cube) go.AddComponent<BoxCollider>();
			return go;
		}

		internal static GameObject CloneHierarchy(GameObject src, Transform parent, Dictionary<object, object> map)
		{
			var go = new GameObject(src.name) { tag = src.tag, layer = src.layer, isStatic = src.isStatic };
			go.m_active = src.m_active;
			map[src] = go;
			map[src.m_transform] = go.m_transform;
			go.m_transform.SetParentLocal(parent);
			go.m_transform.localPosition = src.m_transform.localPosition;
			go.m_transform.localRotation = src.m_transform.localRotation;
			go.m_transform.localScale = src.m_transform.localScale;
			foreach (Component c in src.m_components)
			{
				if (c is Transform || c.m_destroyed) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				go.Attach(copy);
				if (c is Behaviour) ((Behaviour)copy).m_enabled = ((Behaviour)c).m_enabled;
				map[c] = copy;
			}
			foreach (Transform child in src.m_transform.m_children) CloneHierarchy(child.gameObject, go.m_transform, map);
			return go;
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject m_gameObject;
		[NonSerialized] internal bool m_awake;

		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject.transform; } }
		public override string name { get { return m_gameObject.name; } set { m_gameObject.name = value; } }
		public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }
		public bool CompareTag(string tag) { return m_gameObject.tag == tag; }

		public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
		public T GetComponent<T>() where T : Component { return m_gameObject.GetComponent<T>(); }
		public Component GetComponent(string type) { return m_gameObject.GetComponent(type); }
		public T GetComponentInChildren<T>() where T : Component { return m_gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return m_gameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }
		public T[] GetComponents<T>() where T : Component { return m_gameObject.GetComponents<T>(); }
		public void SendMessage(string methodName) { m_gameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { m_gameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { m_gameObject.SendMessage(methodName, value, options); }

		public NetworkView networkView { get { return m_gameObject.networkView; } }
		public AudioSource audio { get { return m_gameObject.audio; } }
		public Light light { get { return m_gameObject.light; } }
		public Renderer renderer { get { return m_gameObject.renderer; } }
		public Collider collider { get { return m_gameObject.collider; } }
		public Rigidbody rigidbody { get { return m_gameObject.rigidbody; } }
		public Camera camera { get { return m_gameObject.camera; } }

		internal void Wake()
		{
			if (m_awake || m_destroyed) return;
			m_awake = true;
			Message("Awake");
			if (this is Behaviour && ((Behaviour)this).m_enabled) Message("OnEnable");
		}

		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		// Messages go to instance methods only; an RPC may also name a static one.
		internal static MethodInfo FindMethod(Type type, string name, BindingFlags scope = BindingFlags.Instance)
		{
			Dictionary<string, MethodInfo> table;
			if (!s_methods.TryGetValue(type, out table)) s_methods[type] = table = new Dictionary<string, MethodInfo>();
			string key = scope == BindingFlags.Instance ? name : "static " + name;
			MethodInfo m;
			if (table.TryGetValue(key, out m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
				foreach (MethodInfo candidate in t.GetMethods(scope | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (candidate.Name == name) { m = candidate; break; }
			table[key] = m;
			return m;
		}

		// Calls the method of that name, if the script has one, with the value when it takes one;
		// an exception is printed and the frame goes on, as in the engine.
		internal bool Message(string name, object value = null)
		{
			MethodInfo m = FindMethod(GetType(), name);
			if (m == null) return false;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = ps.Length == 0 ? null : new object[] { value };
			try
			{
				object result = m.Invoke(this, args);
				if (result is IEnumerator && this is MonoBehaviour) ((MonoBehaviour)this).StartCoroutine((IEnumerator)result);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			catch (ArgumentException e) { Debug.LogException(e); }
			return true;
		}
	}

	public class Behaviour : Component
	{
		[NonSerialized] internal bool m_enabled = true;
		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value) return;
				m_enabled = value;
				if (m_gameObject == null || m_asset || !m_awake || !m_gameObject.activeInHierarchy) return;
				Message(value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class Coroutine : YieldInstruction
	{
		internal IEnumerator m_routine;
		internal bool m_done;
		internal float m_resumeAt;
		internal Coroutine m_waitFor;
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool m_started;
		[NonSerialized] internal readonly List<Coroutine> m_coroutines = new List<Coroutine>();
		[NonSerialized] internal int m_guiDepth;

		/// <summary>
		/// The coroutine starts even when the object is inactive; Unity refuses in that case and
		/// logs an error.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var co = new Coroutine { m_routine = routine };
			m_coroutines.Add(co);
			Advance(co);
			return co;
		}

		// Runs the coroutine to its next yield and notes what it waits for.
		internal void Advance(Coroutine co)
		{
			bool more;
			try { more = co.m_routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (!more) { co.m_done = true; m_coroutines.Remove(co); return; }
			object y = co.m_routine.Current;
			// WaitForFixedUpdate and WaitForEndOfFrame get no wait of their own here: like null,
			// they resume on the next StepCoroutines pass. Unity holds them until the next fixed
			// step or the end of the frame.
			co.m_resumeAt = y is WaitForSeconds ? Time.time + ((WaitForSeconds)y).m_Seconds : 0f;
			co.m_waitFor = y as Coroutine;
			if (y is IEnumerator) co.m_waitFor = StartCoroutine((IEnumerator)y);
		}

		internal void StepCoroutines()
		{
			foreach (Coroutine co in m_coroutines.ToArray())
			{
				if (co.m_done || m_destroyed) continue;
				if (co.m_waitFor != null && !co.m_waitFor.m_done) continue;
				if (Time.time < co.m_resumeAt) continue;
				Advance(co);
			}
		}

	}
}
