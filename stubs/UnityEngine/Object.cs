// Stand-in for the Unity engine (UnityEngine): Object, the base of engine objects. A destroyed
// object compares equal to null, as in Unity. Instantiate makes a deep copy (Clone.cs).
namespace UnityEngine
{
	public class Object
	{
		static int s_nextId;

		string m_name = "";
		int m_id = ++s_nextId;
		internal bool m_destroyed;

		public string name
		{
			get
			{
				Component c = this as Component;
				if (c != null) return (object)c.m_gameObject != null ? c.m_gameObject.name : "";
				return m_name;
			}
			set
			{
				Component c = this as Component;
				if (c != null) { if ((object)c.m_gameObject != null) c.m_gameObject.name = value; return; }
				m_name = value ?? "";
			}
		}

		internal static bool IsNull(Object o) { return (object)o == null || o.m_destroyed; }

		public static bool operator ==(Object x, Object y)
		{
			bool xn = IsNull(x), yn = IsNull(y);
			if (xn || yn) return xn && yn;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) { return !(x == y); }

		public static implicit operator bool(Object o) { return !IsNull(o); }

		public override bool Equals(object other)
		{
			if (other == null) return m_destroyed;
			Object o = other as Object;
			return (object)o != null && this == o;
		}

		public override int GetHashCode() { return m_id; }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static Object Instantiate(Object original)
		{
			return Clone.Instantiate(original, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Clone.Instantiate(original, position, rotation);
		}

		/// Destroyed at the end of the current frame (after t seconds when t > 0).
		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			Player.QueueDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }

		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (IsNull(obj)) return;
			Player.DestroyNow(obj);
		}

		/// Keeps the object's whole hierarchy (from its root) alive through level loads.
		public static void DontDestroyOnLoad(Object target)
		{
			Component c = target as Component;
			GameObject go = (object)c != null ? c.m_gameObject : target as GameObject;
			if (IsNull(go)) return;
			while ((object)go.m_transform.m_parent != null) go = go.m_transform.m_parent.m_gameObject;
			go.m_keep = true;
		}

		/// Copy of an asset object other than a GameObject or Component (Material, Mesh, Texture...).
		internal virtual Object CloneAsset()
		{
			Object o = (Object)MemberwiseClone();
			o.m_id = ++s_nextId;
			o.name = name + "(Clone)";
			return o;
		}
	}
}
