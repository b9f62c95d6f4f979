// Stand-in for the Unity engine (UnityEngine): Player, the frame loop that Unity's player runs.
// The host program, the start and the tests drive it:
//
//   public static class Player {
//     public static string ResourcesRoot {get;set;}   // folder Resources.Load reads; default: found by walking up
//                                                     // from the AppDomain base dir to 001_IxtaVel/Resources
//     public static void RegisterScene(string name, System.Action build); // build creates the scene's root objects
//     public static void LoadScene(string name);      // what Application.LoadLevel does: destroys the roots but those
//                                                     // kept by Object.DontDestroyOnLoad, runs build, Awake/OnEnable
//                                                     // now, OnLevelWasLoaded (kept ones too), Start before next Update
//     public static void Frame();                     // one frame: Start pending, FixedUpdate, Update, Invoke timers,
//                                                     // coroutines, LateUpdate, OnGUI (once; GUI draws nothing),
//                                                     // end-of-frame coroutines, destroys, a requested LoadLevel,
//                                                     // then Time += 1/30 s
//     public static void Frames(int n);
//     public static void Reset();                     // destroys all objects (OnDisable/OnDestroy, as at exit), forgets scenes, time,
//                                                     // loaded assets, queued input; Random is seeded with 0
//     public static IEnumerable<GameObject> Roots {get;}
//     public static System.Action<string> Log;        // where Debug.Log goes (default Console.WriteLine)
//     public static System.Exception LastException {get;}  // the last exception a message or coroutine threw
//                                                     // (logged through Log and swallowed, as Unity does), or a
//                                                     // GameObject made, component added or coroutine started off
//                                                     // the frame thread (which Unity refuses)
//     public static bool QuitRequested {get;}         // Application.Quit was called
//     public static void Pause(bool paused);          // sends OnApplicationPause(paused) to every active script
//     public static GameObject Placeholder(string name); // a blank scene object that makes missing parts on ask
//     public static System.Action<Component> Placed; // called when a component is added to a placeholder, after its
//                                                     // fields are filled and before it wakes (the host adds the
//                                                     // prefab's controls for it)
//     public static Dictionary<Type, Type> PlaceholderScripts; // the script a placeholder makes when asked for an
//                                                     // abstract type or interface (MonoBehaviour...), as the prefabs held
//     public static Dictionary<string, int> PlaceholderArrays; // "Script.field": the length a placeholder's
//                                                     // serialized array of that field gets, as the prefabs held
//   }
//
// Input is simulated through Input.SimulateTouch / SimulateTap / SimulateKey (Input.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Player
	{
		internal const float TimeStep = 1f / 30f;

		static readonly List<GameObject> s_all = new List<GameObject>();
		static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();

		/// The scripts as they are now; a script may be made on a network callback's thread.
		static MonoBehaviour[] Behaviours()
		{
			lock (s_behaviours) return s_behaviours.ToArray();
		}
		static readonly List<MonoBehaviour> s_pendingStart = new List<MonoBehaviour>();
		static List<Component> s_deferred = new List<Component>();
		static bool s_building;
		static int s_filling;
		static List<Component> s_fillWake = new List<Component>();
		static readonly List<KeyValuePair<Object, float>> s_destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
		static readonly List<string> s_sceneOrder = new List<string>();
		static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
		static string s_pendingLoad;
		static AsyncOperation s_pendingOp;
		static string s_resourcesRoot;

		internal static string s_loadedLevelName = "";

		public static Action<string> Log = Console.WriteLine;
		public static Action<Component> Placed;
		public static Exception LastException { get; private set; }
		public static bool QuitRequested { get; internal set; }
		public static readonly Dictionary<Type, Type> PlaceholderScripts = new Dictionary<Type, Type>();
		public static readonly Dictionary<string, int> PlaceholderArrays = new Dictionary<string, int>();

		sealed class InvokeEntry
		{
			internal MonoBehaviour owner;
			internal string method;
			internal float at;
		}

		public static string ResourcesRoot
		{
			get
			{
				if (s_resourcesRoot == null)
				{
					for (DirectoryInfo d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); d != null; d = d.Parent)
					{
						string p = Path.Combine(Path.Combine(d.FullName, "001_IxtaVel"), "Resources");
						if (Directory.Exists(p)) { s_resourcesRoot = p; break; }
					}
				}
				return s_resourcesRoot;
			}
			set { s_resourcesRoot = value; }
		}

		public static IEnumerable<GameObject> Roots
		{
			get { return s_all.Where(g => !g.m_destroyed && (object)g.m_transform.m_parent == null && !g.m_asset).ToList(); }
		}

		public static void RegisterScene(string name, Action build)
		{
			if (!s_scenes.ContainsKey(name)) s_sceneOrder.Add(name);
			s_scenes[name] = build;
		}

		public static void LoadScene(string name)
		{
			Action build;
			if (name == null || !s_scenes.TryGetValue(name, out build))
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			foreach (GameObject root in Roots)
				if (!root.m_keep) DestroyNow(root);
			s_loadedLevelName = name;
			s_building = true;
			try
			{
				build();
			}
			finally
			{
				s_building = false;
			}
			List<Component> built = s_deferred;
			s_deferred = new List<Component>();
			foreach (Component c in built)
				if (!c.m_destroyed && c.m_gameObject.activeInHierarchy) Wake(c);
			int index = s_sceneOrder.IndexOf(name);
			foreach (MonoBehaviour mb in Behaviours())
				if (Active(mb) && mb.m_awoken) CallWithArg(mb, "OnLevelWasLoaded", index);
		}

		public static void Frames(int n)
		{
			for (int i = 0; i < n; i++) Frame();
		}

		/// The thread that runs the frames (Unity's main thread).
		internal static System.Threading.Thread FrameThread;

		public static void Frame()
		{
			FrameThread = System.Threading.Thread.CurrentThread;
			Input.BeginFrame();
			RunStarts();
			CallAll("FixedUpdate");
			CallAll("Update");
			RunInvokes();
			Routine.Step(false);
			CallAll("LateUpdate");
			CallAll("OnGUI");
			Routine.Step(true);
			RunDestroys();
			if (s_pendingLoad != null)
			{
				string name = s_pendingLoad;
				AsyncOperation op = s_pendingOp;
				s_pendingLoad = null;
				s_pendingOp = null;
				LoadScene(name);
				if (op != null) op.m_done = true;
			}
			Time.s_frameCount++;
		}

		public static void Reset()
		{
			// The player quits first: every object is destroyed with OnDisable/OnDestroy, as at exit.
			foreach (GameObject go in s_all.ToArray())
			{
				if (!go.m_destroyed && (object)go.m_transform.m_parent == null) DestroyTree(go);
			}
			foreach (GameObject go in s_all)
			{
				go.m_destroyed = true;
				foreach (Component c in go.m_components) c.m_destroyed = true;
			}
			s_all.Clear();
			lock (s_behaviours) s_behaviours.Clear();
			s_pendingStart.Clear();
			s_deferred.Clear();
			s_building = false;
			s_filling = 0;
			s_fillWake.Clear();
			s_destroyQueue.Clear();
			s_invokes.Clear();
			lock (Routine.s_all) Routine.s_all.Clear();
			FrameThread = System.Threading.Thread.CurrentThread;
			s_scenes.Clear();
			s_sceneOrder.Clear();
			s_pendingLoad = null;
			s_pendingOp = null;
			s_loadedLevelName = "";
			Time.s_frameCount = 0;
			Resources.ClearCache();
			PlayerPrefs.Forget();
			Input.ResetState();
			Random.Seed(0);
			LastException = null;
			QuitRequested = false;
		}

		public static void Pause(bool paused)
		{
			foreach (MonoBehaviour mb in Behaviours())
				if (Active(mb) && mb.m_awoken) CallWithArg(mb, "OnApplicationPause", paused);
		}

		public static GameObject Placeholder(string name)
		{
			GameObject go = new GameObject(name);
			go.m_placeholder = true;
			return go;
		}

		// ---- engine side ----

		internal static int ResumeFrame { get { return Time.s_frameCount + 1; } }

		internal static bool IsLoadingLevel { get { return s_pendingLoad != null; } }

		internal static void RequestLoad(string name, AsyncOperation op)
		{
			if (!s_scenes.ContainsKey(name))
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			s_pendingLoad = name;
			s_pendingOp = op;
		}

		internal static void Report(Exception ex)
		{
			LastException = ex;
			string trace = ex.StackTrace ?? "";
			int cut = trace.IndexOf("\n  at (wrapper managed-to-native) System.Reflection", StringComparison.Ordinal);
			if (cut < 0) cut = trace.IndexOf("\n   at System.RuntimeMethodHandle", StringComparison.Ordinal);
			if (cut >= 0) trace = trace.Substring(0, cut);
			Log?.Invoke(ex.GetType().FullName + ": " + ex.Message + "\n" + trace);
		}

		internal static void Quit()
		{
			foreach (MonoBehaviour mb in Behaviours())
				if (Active(mb) && mb.m_awoken) Messages.Invoke(mb, "OnApplicationQuit");
			PlayerPrefs.Save();
			QuitRequested = true;
		}

		static bool Active(Behaviour b)
		{
			return !b.m_destroyed && b.enabled && b.m_gameObject.activeInHierarchy;
		}

		static void CallAll(string message)
		{
			foreach (MonoBehaviour mb in Behaviours())
				if (mb.m_started && Active(mb)) Messages.Invoke(mb, message);
		}

		static void CallWithArg(MonoBehaviour mb, string message, object arg)
		{
			System.Reflection.MethodInfo m = Messages.Find(mb.GetType(), message, 1);
			if (m != null) Messages.Run(mb, m, new object[] { arg });
			else Messages.Invoke(mb, message);
		}

		static void RunStarts()
		{
			for (int pass = 0; pass < 16 && s_pendingStart.Count > 0; pass++)
			{
				bool any = false;
				foreach (MonoBehaviour mb in s_pendingStart.ToArray())
				{
					if (mb.m_destroyed || mb.m_started) { s_pendingStart.Remove(mb); continue; }
					if (!Active(mb)) continue;
					mb.m_started = true;
					s_pendingStart.Remove(mb);
					any = true;
					Messages.Invoke(mb, "Start");
				}
				if (!any) break;
			}
		}

		internal static void Register(GameObject go) { OffFrame("new GameObject"); s_all.Add(go); }

		/// Unity refuses these off its main thread: the stand-in reports it (as LastException) and goes on.
		internal static void OffFrame(string what)
		{
			if (FrameThread != null && System.Threading.Thread.CurrentThread != FrameThread)
				Report(new InvalidOperationException(what + " can only be called from the main thread.\n" + Environment.StackTrace));
		}

		/// A component joined a GameObject (AddComponent or Instantiate).
		internal static void Attached(Component c)
		{
			OffFrame("AddComponent");
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb != null) lock (s_behaviours) s_behaviours.Add(mb);
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type == typeof(Transform))
			{
				Debug.LogError("AddComponent asking for invalid type " + (type == null ? "null" : type.Name));
				return null;
			}
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
				{
					if (req == null || Has(go, req)) continue;
					Type concrete = UnityEngine.Placeholder.Concrete(req);
					if (concrete != null) AddComponent(go, concrete);
				}
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_gameObject = go;
			go.m_components.Add(c);
			Attached(c);
			if (go.m_placeholder)
			{
				// field objects are woken after the whole fill, as a prefab's are after loading
				s_filling++;
				try
				{
					UnityEngine.Placeholder.Fill(c);
					if (Placed != null) Placed(c);
				}
				finally { s_filling--; }
			}
			if (s_building) s_deferred.Add(c);
			else if (s_filling > 0) s_fillWake.Add(c);
			else
			{
				if (go.activeInHierarchy) Wake(c);
				List<Component> filled = s_fillWake;
				s_fillWake = new List<Component>();
				foreach (Component f in filled)
					if (!f.m_destroyed && f.m_gameObject.activeInHierarchy) Wake(f);
			}
			return c;
		}

		static bool Has(GameObject go, Type type)
		{
			foreach (Component c in go.m_components)
				if (type.IsInstanceOfType(c) && !c.m_destroyed) return true;
			return false;
		}

		/// Awake (once), OnEnable when enabled, and Start queued for the next frame.
		static void Wake(Component c)
		{
			if (!c.m_awoken)
			{
				c.m_awoken = true;
				if (c is MonoBehaviour) Messages.Invoke(c, "Awake");
				ParticleSystem ps = c as ParticleSystem;
				if ((object)ps != null && ps.playOnAwake) ps.Play();
			}
			Behaviour b = c as Behaviour;
			if ((object)b != null && b is MonoBehaviour && Active(b))
			{
				Messages.Invoke(b, "OnEnable");
				if (!b.m_started && !s_pendingStart.Contains((MonoBehaviour)b)) s_pendingStart.Add((MonoBehaviour)b);
			}
		}

		/// Wakes the components of a new tree (Instantiate) that is active in the scene.
		internal static void WakeTree(GameObject root)
		{
			if (s_building)
			{
				foreach (Component c in TreeComponents(root, false)) s_deferred.Add(c);
				return;
			}
			if (!root.activeInHierarchy) return;
			foreach (Component c in TreeComponents(root, false))
				if (!c.m_destroyed && c.m_gameObject.activeInHierarchy) Wake(c);
		}

		/// The components of the tree: the root's, and its children's without inactive subtrees unless includeInactive.
		static List<Component> TreeComponents(GameObject root, bool includeInactive)
		{
			List<Component> list = new List<Component>();
			list.AddRange(root.m_components);
			foreach (Transform t in root.m_transform.m_children.ToArray()) Collect(t.m_gameObject, includeInactive, list);
			return list;
		}

		static void Collect(GameObject go, bool includeInactive, List<Component> list)
		{
			if (!includeInactive && !go.m_activeSelf) return;
			list.AddRange(go.m_components);
			foreach (Transform t in go.m_transform.m_children.ToArray()) Collect(t.m_gameObject, includeInactive, list);
		}

		/// The object's activeInHierarchy may have changed (SetActive, parent set): OnEnable/OnDisable.
		internal static void ActiveChanged(GameObject go, bool was)
		{
			bool now = go.activeInHierarchy;
			if (was == now || s_building) return;
			foreach (Component c in TreeComponents(go, false))
			{
				if (c.m_destroyed) continue;
				if (now) { if (c.m_gameObject.activeInHierarchy) Wake(c); }
				else if (c.m_awoken)
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if ((object)mb == null) continue;
					if (mb.enabled) Messages.Invoke(mb, "OnDisable");
					Routine.Stop(mb, null);
				}
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (!b.m_awoken || !(b is MonoBehaviour) || !b.m_gameObject.activeInHierarchy) return;
			if (b.enabled)
			{
				Messages.Invoke(b, "OnEnable");
				if (!b.m_started && !s_pendingStart.Contains((MonoBehaviour)b)) s_pendingStart.Add((MonoBehaviour)b);
			}
			else Messages.Invoke(b, "OnDisable");
		}

		internal static void QueueDestroy(Object obj, float t)
		{
			s_destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.s_time + t));
		}

		static void RunDestroys()
		{
			foreach (KeyValuePair<Object, float> p in s_destroyQueue.ToArray())
			{
				if (p.Value > Time.s_time + TimeStep * 0.5f) continue;
				s_destroyQueue.Remove(p);
				if (!Object.IsNull(p.Key)) DestroyNow(p.Key);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			GameObject go = obj as GameObject;
			Component c = obj as Component;
			if ((object)go != null) DestroyTree(go);
			else if (c is Transform) DestroyTree(c.m_gameObject);
			else if ((object)c != null) DestroyComponent(c);
			else obj.m_destroyed = true;
		}

		static void DestroyTree(GameObject go)
		{
			if (go.m_destroyed) return;
			bool active = go.activeInHierarchy;
			foreach (Component c in go.m_components.ToArray())
				if (!(c is Transform)) DestroyComponent(c, active);
			foreach (Transform t in go.m_transform.m_children.ToArray()) DestroyTree(t.m_gameObject);
			Transform parent = go.m_transform.m_parent;
			if ((object)parent != null) parent.m_children.Remove(go.m_transform);
			s_all.Remove(go);
			go.m_transform.m_destroyed = true;
			go.m_destroyed = true;
		}

		static void DestroyComponent(Component c) { DestroyComponent(c, c.m_gameObject.activeInHierarchy); }

		static void DestroyComponent(Component c, bool active)
		{
			if (c.m_destroyed) return;
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb != null && mb.m_awoken)
			{
				if (active && mb.enabled) Messages.Invoke(mb, "OnDisable");
				Messages.Invoke(mb, "OnDestroy");
			}
			c.m_gameObject.m_components.Remove(c);
			if ((object)mb != null)
			{
				lock (s_behaviours) s_behaviours.Remove(mb);
				s_pendingStart.Remove(mb);
				s_invokes.RemoveAll(e => (object)e.owner == mb);
			}
			c.m_destroyed = true;
		}

		internal static void AddInvoke(MonoBehaviour mb, string method, float time)
		{
			s_invokes.Add(new InvokeEntry { owner = mb, method = method, at = Time.s_time + time });
		}

		static void RunInvokes()
		{
			foreach (InvokeEntry e in s_invokes.ToArray())
			{
				if (!s_invokes.Contains(e)) continue;
				if (Object.IsNull(e.owner)) { s_invokes.Remove(e); continue; }
				if (e.at > Time.s_time + TimeStep * 0.5f) continue;
				s_invokes.Remove(e);
				Messages.Call(e.owner, e.method, null, true);
			}
		}

		/// GameObject.Find: the first active object by name, or by path when the name has '/'.
		internal static GameObject FindObject(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			bool rootOnly = name[0] == '/';
			string path = name.TrimStart('/');
			int slash = path.IndexOf('/');
			string first = slash < 0 ? path : path.Substring(0, slash);
			string rest = slash < 0 ? null : path.Substring(slash + 1);
			foreach (GameObject root in Roots)
			{
				GameObject found = FindIn(root, first, rest, rootOnly);
				if ((object)found != null) return found;
			}
			return null;
		}

		static GameObject FindIn(GameObject go, string first, string rest, bool rootOnly)
		{
			if (!go.m_activeSelf) return null;
			if (go.name == first)
			{
				if (rest == null) return go;
				Transform t = go.m_transform.Find(rest);
				if ((object)t != null && t.m_gameObject.activeInHierarchy) return t.m_gameObject;
			}
			if (rootOnly) return null;
			foreach (Transform c in go.m_transform.m_children.ToArray())
			{
				GameObject found = FindIn(c.m_gameObject, first, rest, false);
				if ((object)found != null) return found;
			}
			return null;
		}

		/// Every live scene object, depth first from the roots (Camera.main and the like).
		internal static IEnumerable<GameObject> AllActive()
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject root in Roots) AddActive(root, list);
			return list;
		}

		static void AddActive(GameObject go, List<GameObject> list)
		{
			if (!go.m_activeSelf) return;
			list.Add(go);
			foreach (Transform t in go.m_transform.m_children.ToArray()) AddActive(t.m_gameObject, list);
		}
	}
}
