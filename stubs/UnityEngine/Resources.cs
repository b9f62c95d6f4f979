// Stand-in for the Unity engine (UnityEngine): Resources and TextAsset. Load reads the file under
// Player.ResourcesRoot whose path without extension is the asked path (a TextAsset holding its
// bytes). A path with no file gives a blank placeholder prefab (GameObject) for GameObject/Object
// loads and null for TextAsset loads. An asset is loaded once and then handed out again.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		internal byte[] m_bytes;

		public byte[] bytes { get { return m_bytes; } }
		public string text { get { return System.Text.Encoding.UTF8.GetString(m_bytes); } }
	}

	public sealed class Resources
	{
		static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

		internal static void ClearCache() { s_cache.Clear(); }

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			string key = systemTypeInstance.FullName + "|" + path;
			Object cached;
			if (s_cache.TryGetValue(key, out cached) && !Object.IsNull(cached)) return cached;
			Object o = LoadNew(path, systemTypeInstance);
			if ((object)o != null) s_cache[key] = o;
			return o;
		}

		static Object LoadNew(string path, Type type)
		{
			string file = FindFile(path);
			if (file != null && type.IsAssignableFrom(typeof(TextAsset)))
				return new TextAsset { name = Path.GetFileNameWithoutExtension(file), m_bytes = File.ReadAllBytes(file) };
			if (type == typeof(Object) || type == typeof(GameObject))
			{
				GameObject go = Player.Placeholder(Path.GetFileName(path));
				go.m_asset = true;
				return go;
			}
			return null;
		}

		static string FindFile(string path)
		{
			string root = Player.ResourcesRoot;
			if (root == null || string.IsNullOrEmpty(path)) return null;
			string full = Path.Combine(root, path.Replace('/', Path.DirectorySeparatorChar));
			string dir = Path.GetDirectoryName(full);
			string name = Path.GetFileName(full);
			if (!Directory.Exists(dir)) return null;
			foreach (string f in Directory.GetFiles(dir))
				if (Path.GetFileNameWithoutExtension(f) == name && !f.EndsWith(".meta")) return f;
			return null;
		}

		/// Every asset of the type directly in the folder (files with their extension stripped).
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			List<Object> list = new List<Object>();
			string root = Player.ResourcesRoot;
			if (root == null) return list.ToArray();
			string dir = Path.Combine(root, path.Replace('/', Path.DirectorySeparatorChar));
			if (!Directory.Exists(dir)) return list.ToArray();
			foreach (string f in Directory.GetFiles(dir))
			{
				if (f.EndsWith(".meta")) continue;
				Object o = Load(path.TrimEnd('/') + "/" + Path.GetFileNameWithoutExtension(f), systemTypeInstance);
				if ((object)o != null && systemTypeInstance.IsInstanceOfType(o)) list.Add(o);
			}
			return list.ToArray();
		}

		public static void UnloadAsset(Object assetToUnload) { }

		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { m_done = true }; }
	}
}
