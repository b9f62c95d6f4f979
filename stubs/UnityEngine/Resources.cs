// Stand-in for the Unity engine (UnityEngine): Resources and TextAsset. Load reads the file under
// Player.ResourcesRoot whose path without extension is the asked path: an image (.png, .jpg) is a
// Texture2D of the image's size (no pixels are read), a .prefab a blank placeholder (an empty file
// standing in a folder of prefabs), any other file a TextAsset holding its
// bytes. A path with no file gives a blank placeholder: a Texture2D (64x64) when the path lies in a
// textures folder ("Textures/...", ".../texture/...") or a texture type is asked for, else a
// placeholder prefab (GameObject, see Placeholder.cs) for GameObject/Object loads (one in a models
// folder, "Models/...", is a blank model: it holds its one mesh, renderer and animation, as a model does); TextAsset loads
// of a missing file, Object loads of a missing name with an extension of its own (x.bin, x.json:
// data), and any load of a missing file in a folder here that holds data files (such as Data/ or
// Scenario/Bin/), give null. An asset is loaded once and then handed out again.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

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
			string file = FindFile(path);
			string key = file != null ? "file|" + file : BlankKind(path, systemTypeInstance) + "|" + path;
			Object o;
			if (!s_cache.TryGetValue(key, out o) || Object.IsNull(o))
			{
				o = file != null ? LoadFile(file) : Blank(path, systemTypeInstance);
				if ((object)o != null) s_cache[key] = o;
			}
			return (object)o != null && systemTypeInstance.IsInstanceOfType(o) ? o : null;
		}

		static Object LoadFile(string file)
		{
			string name = Path.GetFileNameWithoutExtension(file);
			string ext = Path.GetExtension(file).ToLowerInvariant();
			if (ext == ".png" || ext == ".jpg" || ext == ".jpeg")
			{
				int w = 64, h = 64;
				byte[] head = new byte[24];
				using (FileStream fs = File.OpenRead(file))
					if (ext == ".png" && fs.Read(head, 0, 24) == 24)
					{
						w = head[16] << 24 | head[17] << 16 | head[18] << 8 | head[19];
						h = head[20] << 24 | head[21] << 16 | head[22] << 8 | head[23];
					}
				return new Texture2D(w, h) { name = name };
			}
			if (ext == ".prefab")
			{
				// A blank prefab that stands in a folder of prefabs the code loads all of.
				GameObject go = Player.Placeholder(name);
				go.m_asset = true;
				return go;
			}
			return new TextAsset { name = name, m_bytes = File.ReadAllBytes(file) };
		}

		/// What a missing path stands for: "texture", "prefab" or "none". A path in a folder that
		/// is here (below the root), a TextAsset load, or a name with an extension (x.bin) asks for
		/// data that is missing: none, as in Unity.
		static string BlankKind(string path, Type type)
		{
			string root = Player.ResourcesRoot;
			int slash = path.LastIndexOf('/');
			string folder = root == null || slash <= 0 ? null : Path.Combine(root, path.Substring(0, slash).Replace('/', Path.DirectorySeparatorChar));
			if (folder != null && Directory.Exists(folder) && Directory.GetFiles(folder).Any(f => !f.EndsWith(".prefab")))
				return "none";
			if (typeof(Texture).IsAssignableFrom(type)) return "texture";
			if (type == typeof(GameObject)) return "prefab";
			if (type != typeof(Object)) return "none";
			foreach (string dir in path.Split('/'))
			{
				string d = dir.ToLowerInvariant();
				if (d == "textures" || d == "texture") return "texture";
			}
			// a name with an extension of its own (x.bin, x.json: the file x.json.bytes) is data
			return path.Substring(slash + 1).IndexOf('.') >= 0 ? "none" : "prefab";
		}

		static Object Blank(string path, Type type)
		{
			string name = Path.GetFileName(path);
			switch (BlankKind(path, type))
			{
				case "texture":
					return new Texture2D(64, 64) { name = name };
				case "prefab":
					GameObject go = Player.Placeholder(name);
					go.m_asset = true;
					if (Array.Exists(path.Split('/'), d => d.ToLowerInvariant() == "models"))
					{
						go.AddComponent<MeshFilter>();
						go.AddComponent<MeshRenderer>();
						go.AddComponent<Animation>();
					}
					return go;
				default:
					return null;
			}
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
