// Stand-in for the Unity engine (UnityEngine): blank placeholders for the prefabs and scene objects
// that are not here. A GameObject marked m_placeholder (Resources.Load of a path with no file,
// Player.Placeholder, and every child, copy or field object made from one) makes a missing
// component on GetComponent/GetComponentInChildren, a missing child on Find/FindChild, and fills
// the null serialized fields (public or [SerializeField]) of a component added to it, as Unity
// fills a prefab's fields: a GameObject/Component field gets a child placeholder named after the
// field (a slot of an array the script sized itself: one named "field[i]"); a field typed
// Object (a prefab) a placeholder prefab outside the scene; a Material,
// Texture2D, Mesh or AnimationClip field a blank one (a mesh is a white unit quad); an array or
// List an empty one (an array listed in Player.PlaceholderArrays: one of that length, its slots
// filled as above); a script asked for (GetComponent) by an abstract type or interface is the
// one listed in Player.PlaceholderScripts, a field of such a type stays null; a string ""; a [Serializable] class a new instance. A renderer gets a blank
// material, a mesh filter the quad mesh, a particle system waits to be played (playOnAwake kept),
// and an animation has a blank clip and makes a missing state (a clip of length 0) on ask.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	static class Placeholder
	{
		/// Field objects are made this many levels deep at most (fields of field objects...).
		const int MaxFillDepth = 3;

		internal static Transform MakeChild(Transform parent, string name)
		{
			GameObject go = new GameObject(name);
			go.m_placeholder = true;
			go.m_fillDepth = parent.m_gameObject.m_fillDepth;
			go.m_transform.m_parent = parent;
			parent.m_children.Add(go.m_transform);
			return go.m_transform;
		}

		/// The concrete component type to add for a requested one (null when there is none).
		internal static Type Concrete(Type t)
		{
			if (t == null || !typeof(Component).IsAssignableFrom(t)) return null;
			if (t == typeof(Renderer)) return typeof(MeshRenderer);
			if (t == typeof(Collider)) return typeof(BoxCollider);
			if (t.IsAbstract || t.IsInterface || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform)) return null;
			return t;
		}

		internal static Component AddFor(GameObject go, Type type)
		{
			Type t = Concrete(type);
			if (t == null && type != null) Player.PlaceholderScripts.TryGetValue(type, out t);
			return t == null ? null : go.AddComponent(t);
		}

		internal static Type FindType(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = a.GetTypes(); }
				catch (ReflectionTypeLoadException ex) { types = ex.Types; }
				foreach (Type t in types)
					if (t != null && t.Name == name && typeof(Component).IsAssignableFrom(t)) return t;
			}
			return null;
		}

		internal static void Fill(Component c)
		{
			GameObject go = c.m_gameObject;
			c.FillPlaceholder();
			for (Type t = c.GetType(); t != null && t.Namespace != "UnityEngine"; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!Clone.IsSerialized(f)) continue;
					object v = f.GetValue(c);
					Type ft = f.FieldType;
					int length;
					if (v == null && ft.IsArray && Player.PlaceholderArrays.TryGetValue(t.Name + "." + f.Name, out length))
						f.SetValue(c, v = Array.CreateInstance(ft.GetElementType(), length));
					if (typeof(Object).IsAssignableFrom(ft))
					{
						if (!Object.IsNull((Object)v) || go.m_fillDepth >= MaxFillDepth) continue;
						Object o = FieldObject(go, ft, f.Name);
						if ((object)o != null) f.SetValue(c, o);
					}
					else if (v is Array && typeof(Object).IsAssignableFrom(ft.GetElementType()) && go.m_fillDepth < MaxFillDepth)
					{
						// an array the script sized itself (new T[8]): each empty slot gets an object
						Array a = (Array)v;
						for (int i = 0; i < a.Length; i++)
							if (Object.IsNull((Object)a.GetValue(i)))
								a.SetValue(FieldObject(go, ft.GetElementType(), f.Name + "[" + i + "]"), i);
					}
					else if (v != null) continue;
					else if (ft == typeof(string)) f.SetValue(c, "");
					else if (ft.IsArray && ft.GetArrayRank() == 1) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
					else if (typeof(IList).IsAssignableFrom(ft) && ft.IsGenericType && !ft.IsAbstract) f.SetValue(c, Activator.CreateInstance(ft));
					else if (ft.IsClass && !ft.IsAbstract && ft.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(ft))
					{
						try { f.SetValue(c, Activator.CreateInstance(ft, true)); }
						catch (Exception) { }
					}
				}
		}

		/// The object for a field (or array slot) of an engine-object type: a blank asset, or the
		/// child placeholder of that name (made when missing) or its component of the type.
		static Object FieldObject(GameObject go, Type ft, string name)
		{
			Object asset = BlankAsset(ft, name, go.m_fillDepth + 1);
			if ((object)asset != null) return asset;
			if (ft != typeof(GameObject) && Concrete(ft) == null && ft != typeof(Transform)) return null;
			bool existed = (object)FindDirect(go.m_transform, name) != null;
			Transform child = go.m_transform.Find(name);
			if (!existed) child.m_gameObject.m_fillDepth = go.m_fillDepth + 1;
			if (ft == typeof(GameObject)) return child.m_gameObject;
			return child.m_gameObject.GetComponent(ft);
		}

		/// A blank asset for a field of an asset type: a field typed Object holds a prefab (a
		/// placeholder outside the scene); Material, Texture2D, Mesh and AnimationClip fields get
		/// blank ones. Null for other types.
		static Object BlankAsset(Type ft, string name, int depth)
		{
			if (ft == typeof(Object))
			{
				GameObject prefab = Player.Placeholder(name);
				prefab.m_asset = true;
				prefab.m_fillDepth = depth;
				return prefab;
			}
			if (ft == typeof(Material)) return new Material((Shader)null) { name = name };
			if (ft == typeof(Texture2D)) return new Texture2D(1, 1) { name = name };
			if (ft == typeof(Mesh)) return Mesh.Quad(name);
			if (ft == typeof(AnimationClip)) return new AnimationClip { name = name };
			return null;
		}

		static Transform FindDirect(Transform t, string name)
		{
			foreach (Transform c in t.m_children)
				if (c.m_gameObject.name == name && !c.m_destroyed) return c;
			return null;
		}
	}
}
