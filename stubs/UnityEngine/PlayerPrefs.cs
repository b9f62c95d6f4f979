// Stand-in for the Unity engine (UnityEngine): PlayerPrefs, kept in the file playerprefs.txt in
// Application.persistentDataPath (one "kind key value" line each, key and value in base64).
// Values are read from the file on first use and written by Save, as in Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public sealed class PlayerPrefs
	{
		static Dictionary<string, object> s_values;
		static string s_file;

		static Dictionary<string, object> Values
		{
			get
			{
				string file = Path.Combine(Application.persistentDataPath, "playerprefs.txt");
				// Any change of Application.persistentDataPath drops the cache here, unsaved
				// values included, and rereads that folder's file; Unity keeps one store per
				// application.
				if (s_values != null && s_file == file) return s_values;
				s_file = file;
				s_values = new Dictionary<string, object>();
				if (File.Exists(file))
					foreach (string line in File.ReadAllLines(file))
					{
						string[] p = line.Split(' ');
						if (p.Length != 3) continue;
						string key = Decode(p[1]), value = Decode(p[2]);
						if (p[0] == "i") s_values[key] = int.Parse(value);
						else if (p[0] == "s") s_values[key] = value;
					}
				return s_values;
			}
		}

		static string Encode(string s) { return Convert.ToBase64String(Encoding.UTF8.GetBytes(s)); }
		static string Decode(string s) { return Encoding.UTF8.GetString(Convert.FromBase64String(s)); }

		internal static void Forget() { s_values = null; }

		public static bool HasKey(string key) { return Values.ContainsKey(key); }

		public static int GetInt(string key) { return GetInt(key, 0); }

		public static int GetInt(string key, int defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}

		public static void SetInt(string key, int value) { Values[key] = value; }

		public static string GetString(string key) { return GetString(key, ""); }

		public static string GetString(string key, string defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}

		public static void SetString(string key, string value) { Values[key] = value ?? ""; }

		public static void Save()
		{
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> kv in Values)
				sb.Append(kv.Value is int ? "i " : "s ").Append(Encode(kv.Key)).Append(' ').Append(Encode(kv.Value.ToString())).Append('\n');
			File.WriteAllText(s_file, sb.ToString());
		}
	}
}
