// Stand-in for the Unity engine (UnityEngine): Object.Instantiate. A GameObject is copied with its
// children and components; a script's serialized fields (public or [SerializeField], not
// [NonSerialized]) are copied as Unity's serializer does: references to objects inside the copied
// hierarchy point at their copies, arrays, lists and [Serializable] classes are copied, other
// fields keep what the script's constructor gave them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	sealed class Clone
	{
		readonly Dictionary<Object, Object> m_map = new Dictionary<Object, Object>();
		readonly List<KeyValuePair<Component, Component>> m_pairs = new List<KeyValuePair<Component, Component>>();

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject;
			Component comp = original as Component;
			if ((object)go == null && (object)comp == null)
			{
				return original.CloneAsset();
			}
			GameObject src = (object)go != null ? go : comp.m_gameObject;
			Clone c = new Clone();
			Vector3 pos = position ?? src.m_transform.position;
			Quaternion rot = rotation ?? src.m_transform.rotation;
			GameObject dst = c.CopyTree(src, null);
			dst.name = src.name + "(Clone)";
			c.CopyFields();
			dst.m_transform.localPosition = pos;
			dst.m_transform.localRotation = rot;
			Player.WakeTree(dst);
			return (object)go != null ? (Object)dst : c.m_map[comp];
		}

		GameObject CopyTree(GameObject src, Transform parent)
		{
			GameObject dst = new GameObject(src.name);
			dst.m_activeSelf = src.m_activeSelf;
			dst.m_placeholder = src.m_placeholder;
			dst.m_fillDepth = src.m_fillDepth;
			dst.layer = src.layer;
			dst.tag = src.tag;
			m_map[src] = dst;
			m_map[src.m_transform] = dst.m_transform;
			m_pairs.Add(new KeyValuePair<Component, Component>(src.m_transform, dst.m_transform));
			if ((object)parent != null)
			{
				dst.m_transform.m_parent = parent;
				parent.m_children.Add(dst.m_transform);
			}
			foreach (Component sc in src.m_components)
			{
				if (sc is Transform || sc.m_destroyed) continue;
				Component dc = (Component)Activator.CreateInstance(sc.GetType(), true);
				dc.m_gameObject = dst;
				dst.m_components.Add(dc);
				Player.Attached(dc);
				m_map[sc] = dc;
				m_pairs.Add(new KeyValuePair<Component, Component>(sc, dc));
			}
			foreach (Transform child in src.m_transform.m_children)
				if (!child.m_destroyed) CopyTree(child.m_gameObject, dst.m_transform);
			return dst;
		}

		void CopyFields()
		{
			foreach (KeyValuePair<Component, Component> p in m_pairs)
			{
				p.Value.CopyFrom(p.Key, this);
				if (p.Key is Behaviour) ((Behaviour)p.Value).SetEnabledQuiet(((Behaviour)p.Key).enabled);
				for (Type t = p.Key.GetType(); t != null && t.Namespace != "UnityEngine"; t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (!IsSerialized(f)) continue;
						object v;
						if (TryCopy(f.GetValue(p.Key), f.FieldType, 0, out v)) f.SetValue(p.Value, v);
					}
			}
		}

		/// Unity's rule: public or [SerializeField], and neither static, const, readonly nor [NonSerialized].
		internal static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
		}

		/// Maps an engine object to its copy when it lies inside the copied hierarchy.
		internal Object Map(Object o)
		{
			Object r;
			if ((object)o != null && m_map.TryGetValue(o, out r)) return r;
			return o;
		}

		bool TryCopy(object v, Type type, int depth, out object copy)
		{
			copy = null;
			// A null stays null, even in a [Serializable] class field, which Unity's serializer
			// fills with a new instance.
			if (v == null) return true;
			Object o = v as Object;
			if ((object)o != null) { copy = Map(o); return true; }
			if (v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) { copy = v; return true; }
			// Any struct is copied whole, while Unity copies only its own structs and
			// [Serializable] ones.
			if (v.GetType().IsValueType) { copy = v; return true; }
			if (depth > 8) return false;
			Array a = v as Array;
			if (a != null)
			{
				if (a.Rank != 1) return false;
				Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
				{
					object e;
					if (TryCopy(a.GetValue(i), a.GetType().GetElementType(), depth + 1, out e)) na.SetValue(e, i);
				}
				copy = na;
				return true;
			}
			Type vt = v.GetType();
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList nl = (IList)Activator.CreateInstance(vt);
				foreach (object item in (IList)v)
				{
					object e;
					nl.Add(TryCopy(item, vt.GetGenericArguments()[0], depth + 1, out e) ? e : null);
				}
				copy = nl;
				return true;
			}
			// This check and the copy use the value's runtime type, while Unity goes by the
			// field's declared type.
			if (vt.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(vt))
			{
				// The copy is made without running the class's constructor, and its private fields
				// are copied even when they are neither public nor [SerializeField]. Unity runs
				// the constructor and applies its field rule here too.
				object n = System.Runtime.Serialization.FormatterServices.GetUninitializedObject(vt);
				for (Type t = vt; t != null && t != typeof(object); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (f.IsStatic || f.IsNotSerialized) continue;
						object e;
						if (TryCopy(f.GetValue(v), f.FieldType, depth + 1, out e)) f.SetValue(n, e);
					}
				copy = n;
				return true;
			}
			return false;
		}
	}
}
