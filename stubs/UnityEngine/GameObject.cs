// Stand-in for the Unity engine (UnityEngine): GameObject, a named node with a Transform and
// components. Objects marked as placeholders (missing prefabs, see Placeholder.cs) make a missing
// component or child on first ask; the others behave as in Unity (missing = null).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Keeps its Transform as the first entry of the component list and registers itself with
	/// Player when built; every lookup scans that list and passes over destroyed components, while
	/// messages, adding components and Find are handed on to Messages and Player.
	/// </summary>
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal Transform m_transform;
		internal bool m_activeSelf = true;
		/// A blank stand-in for a missing prefab or scene object.
		internal bool m_placeholder;
		/// How many field fills deep this placeholder was made (bounds the filling).
		internal int m_fillDepth;
		/// Loaded by Resources (a prefab): not in the scene, gets no messages (read on the root only).
		internal bool m_asset;
		/// A root kept through level loads (Object.DontDestroyOnLoad).
		internal bool m_keep;

		/// <summary>
		/// Any number is kept here, whereas Unity accepts only layers 0 to 31.
		/// </summary>
		public int layer;
		/// <summary>
		/// Any string is accepted here, whereas Unity throws when a tag that is not defined in the
		/// project is set.
		/// </summary>
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			m_transform = new Transform();
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
			Player.Register(this);
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type t in components) AddComponent(t);
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return m_activeSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				if (!m_activeSelf || m_destroyed) return false;
				Transform p = m_transform.m_parent;
				return (object)p == null ? !m_asset : p.m_gameObject.activeInHierarchy;
			}
		}

		/// Unity 4's old flag: reads activeInHierarchy, sets like SetActive.
		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public void SetActive(bool value)
		{
			if (m_activeSelf == value) return;
			bool was = activeInHierarchy;
			m_activeSelf = value;
			Player.ActiveChanged(this, was);
		}

		public Renderer renderer { get { return (Renderer)GetComponent(typeof(Renderer)); } }
		public Animation animation { get { return (Animation)GetComponent(typeof(Animation)); } }
		public Camera camera { get { return (Camera)GetComponent(typeof(Camera)); } }
		public Collider collider { get { return (Collider)GetComponent(typeof(Collider)); } }
		public ParticleSystem particleSystem { get { return (ParticleSystem)GetComponent(typeof(ParticleSystem)); } }

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components)
				if (type.IsInstanceOfType(c) && !c.m_destroyed) return c;
			if (m_placeholder) return Placeholder.AddFor(this, type);
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in m_components)
				if (!c.m_destroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
			if (m_placeholder)
			{
				Type t = Placeholder.FindType(type);
				if (t != null) return Placeholder.AddFor(this, t);
			}
			return null;
		}

		public T[] GetComponents<T>() where T : Component
		{
			List<T> list = new List<T>();
			foreach (Component c in m_components)
				if (c is T && !c.m_destroyed) list.Add((T)c);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>() where T : Component { return (T)GetComponentInChildren(typeof(T)); }

		/// Depth first through this object and its active children.
		public Component GetComponentInChildren(Type type)
		{
			Component c = FindInChildren(this, type);
			if ((object)c == null && m_placeholder) return Placeholder.AddFor(this, type);
			return c;
		}

		static Component FindInChildren(GameObject go, Type type)
		{
			if (!go.m_activeSelf) return null;
			foreach (Component c in go.m_components)
				if (type.IsInstanceOfType(c) && !c.m_destroyed) return c;
			foreach (Transform child in go.m_transform.m_children)
			{
				Component c = FindInChildren(child.m_gameObject, type);
				if ((object)c != null) return c;
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			List<T> list = new List<T>();
			foreach (Component c in GetComponentsInChildren(typeof(T), includeInactive)) list.Add((T)c);
			return list.ToArray();
		}

		public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> list = new List<Component>();
			CollectInChildren(this, type, includeInactive, list);
			return list.ToArray();
		}

		static void CollectInChildren(GameObject go, Type type, bool includeInactive, List<Component> list)
		{
			if (!includeInactive && !go.m_activeSelf) return;
			foreach (Component c in go.m_components)
				if (type.IsInstanceOfType(c) && !c.m_destroyed) list.Add(c);
			foreach (Transform child in go.m_transform.m_children)
				CollectInChildren(child.m_gameObject, type, includeInactive, list);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType) { return Player.AddComponent(this, componentType); }

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			Messages.Send(this, methodName, value, options);
		}

		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			Messages.Broadcast(this, methodName, parameter, options);
		}

		/// The first active object with this name; a name with '/' is a path ("Root/Child").
		public static GameObject Find(string name)
		{
			return Player.FindObject(name);
		}
	}
}
