// Stands in for the Unity player, which is not part of this project: it does Unity's part and no
// more. It puts the game's scenes (Scenes.cs) into the Unity stand-in's scene table, loads Boot,
// runs the frame loop (UnityEngine.Player) and prints the log, and takes typed commands on stdin
// in place of the touch screen:
//   frames N          run N frames (1/30 s of game time each)
//   tap PATH          press the EZ GUI control at the object path (a finger down and up on it)
//   tap PATH#N        the same on the Nth object (from 1, in dump's order) that PATH names, when
//                     several have that path (dump marks the 2nd and later ones so: list rows...)
//   touch X Y         a screen tap at X Y (pixels, origin bottom left), seen by the next frames' Input
//   hold X Y N        a finger resting at X Y for N frames, then lifted (a long press)
//   drag X1 Y1 X2 Y2 N  a finger put down at X1 Y1, moved to X2 Y2 over N frames, then lifted
//   type PATH TEXT    put TEXT into the text field at PATH
//   back              the device's back key (Escape), seen by the next frame's Input.GetKeyDown
//   dump [PATH]       the active objects (under PATH) with their controls and shown texts; an
//                     object whose renderer is off or scale zero, or a hidden sprite or control, is "(hidden)"
//   page MESSAGE      the message the web page shown (or the next one) sends the game, e.g. ENTER_INVITECODE
//   quit
// PATH is an object path from its root (as dump prints it) or its unique end. An exception that the
// game throws during a command is printed with its stack.
// The game's server is given by IXTAVEL_ENTRY_URL, the saved data folder by IXTAVEL_DATA_DIR.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;

namespace IxtaVelHost
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			try { System.Reflection.Assembly.Load("IxtaVel"); }
			catch (System.IO.IOException) { }	// the game may be compiled into this assembly
			Scenes.Register();
			Player.LoadScene("Boot");
			Console.WriteLine("host: scene Boot loaded; commands: frames N, tap PATH, touch X Y, hold X Y N, drag X1 Y1 X2 Y2 N, type PATH TEXT, back, dump [PATH], quit");
			string line;
			while (!Player.QuitRequested && (line = Console.ReadLine()) != null)
			{
				try
				{
					if (!Command(line)) break;
				}
				catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException && e.TargetSite != null && e.TargetSite.DeclaringType == typeof(Program))
				{
					Console.WriteLine("host: ? " + line);
				}
				catch (Exception e)
				{
					Console.WriteLine("host: " + line + ": " + e);
				}
			}
			return 0;
		}

		/// One typed command; false on quit.
		public static bool Command(string line)
		{
			string[] w = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0) return true;
			Controls.Settle();
			switch (w[0])
			{
				case "frames":
					Frames(int.Parse(w[1]));
					Console.WriteLine("host: time " + Time.time.ToString("0.0") + " s, scene " + Application.loadedLevelName);
					break;
				case "tap":
					Report(Tap(w[1]), "tapped " + w[1]);
					break;
				case "touch":
					Input.SimulateTap(new Vector2(float.Parse(w[1]), float.Parse(w[2])));
					break;
				case "hold":
				case "drag":
					{
						float[] a = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Skip(1).Select(float.Parse).ToArray();
						if (w[0] == "hold") Input.SimulateHold(new Vector2(a[0], a[1]), (int)a[2]);
						else Input.SimulateDrag(new Vector2(a[0], a[1]), new Vector2(a[2], a[3]), (int)a[4]);
					}
					break;
				case "back":
					Input.SimulateKey(KeyCode.Escape);
					break;
				case "type":
					Report(Type(w[1], w.Length > 2 ? w[2] : ""), "typed into " + w[1]);
					break;
				case "dump":
					foreach (string s in Dump(w.Length > 1 ? w[1] : null)) Console.WriteLine(s);
					break;
				case "page":
					WebViewKiwi.SendPageMessage(w[1] + (w.Length > 2 ? " " + w[2] : ""));
					Console.WriteLine("host: the page sends " + w[1]);
					break;
				case "quit":
					Application.Quit();
					return false;
				default:
					Console.WriteLine("host: ? " + line);
					break;
			}
			return true;
		}

		static void Report(string error, string done)
		{
			Console.WriteLine("host: " + (error ?? done));
		}

		/// Runs frames in step with real time enough for the network's worker threads to answer.
		public static void Frames(int n)
		{
			for (int i = 0; i < n && !Player.QuitRequested; i++)
			{
				Player.Frame();
				Controls.Settle();
				Thread.Sleep(1);
			}
		}

		/// Presses the control at the path as EZ GUI's UIManager does: PRESS, then TAP on release.
		/// Null when done, else why not.
		public static string Tap(string path)
		{
			GameObject go = Find(path);
			if (go == null) return "no active object " + path;
			IUIObject control = go.GetComponents<MonoBehaviour>().OfType<IUIObject>().FirstOrDefault();
			if (control == null) return "no control at " + path;
			if (control is UIButton) Wire((UIButton)control);
			POINTER_INFO ptr = new POINTER_INFO();
			ptr.type = POINTER_INFO.POINTER_TYPE.TOUCHPAD;
			ptr.targetObj = control;
			ptr.evt = POINTER_INFO.INPUT_EVENT.PRESS;
			control.OnInput(ref ptr);
			ptr.evt = POINTER_INFO.INPUT_EVENT.TAP;
			ptr.isTap = true;
			control.OnInput(ref ptr);
			return null;
		}

		/// A button that its (missing) prefab wired to a script gets that wiring, as the prefab
		/// had it: the game's prefabs send "BtnX" to the method OnTappedX (or OnTapX) of the
		/// nearest script above the button that has one (of the script the code set, if it did).
		static void Wire(UIButton button)
		{
			if (!string.IsNullOrEmpty(button.methodToInvoke)) return;
			string name = button.name.Replace("(Clone)", "");
			if (name.StartsWith("Btn")) name = name.Substring(3);
			string[] methods = { "OnTapped" + name, "OnTap" + name, "OnTapped" + name.Replace("Large", ""), "OnTappedLyt" + name, "OnTappedLytTo" + name };
			MonoBehaviour set = button.scriptWithMethodToInvoke;
			for (Transform t = set != null ? set.transform : button.transform; t != null; t = t.parent)
				foreach (MonoBehaviour script in t.GetComponents<MonoBehaviour>().Where(c => set == null || c == set))
					foreach (string method in methods)
						for (System.Type type = script.GetType(); type != typeof(MonoBehaviour) && type != null; type = type.BaseType)
							if (type.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null) != null)
							{
								button.scriptWithMethodToInvoke = script;
								button.methodToInvoke = method;
								return;
							}
		}

		public static string Type(string path, string text)
		{
			GameObject go = Find(path);
			UITextField field = go == null ? null : go.GetComponents<UITextField>().FirstOrDefault();
			if (field == null) return "no text field at " + path;
			field.Text = text;
			return null;
		}

		/// "path [controls] "texts"" for each active object under the path (all when null).
		public static IEnumerable<string> Dump(string path)
		{
			GameObject top = path == null ? null : Find(path);
			if (path != null && top == null) return new[] { "host: no active object " + path };
			return Numbered(Walk(top)).Select(p => p.Key + Shown(p.Value));
		}

		/// The paths with "#N" on the Nth (from 2) object of the same path.
		static IEnumerable<KeyValuePair<string, GameObject>> Numbered(IEnumerable<KeyValuePair<string, GameObject>> list)
		{
			var seen = new Dictionary<string, int>();
			foreach (var p in list)
			{
				int n;
				seen[p.Key] = n = seen.TryGetValue(p.Key, out n) ? n + 1 : 1;
				yield return new KeyValuePair<string, GameObject>(n == 1 ? p.Key : p.Key + "#" + n, p.Value);
			}
		}

		/// The texts an object shows: its text field's, else each script's Text (SpriteText,
		/// UINumber...) unless hidden; a control's label shows on its own SpriteText; a toggle
		/// button shows its state, a radio button on or off; a scene object that a touch can hit (a
		/// collider or a model) or an animated mark on the scene (a skinship's lit field) its screen
		/// point (for touch X Y).
		static string Shown(GameObject go)
		{
			string s = "";
			if (go.GetComponents<Renderer>().Any(r => !r.enabled) || go.GetComponents<SpriteRoot>().Any(r => r.IsHidden()) || go.transform.localScale == Vector3.zero) return s + " (hidden)";
			Camera cam = Camera.main;
			Transform root = go.transform;
			while (root.parent != null) root = root.parent;
			if (cam != null && root.GetComponents<Camera>().Length == 0 && (go.GetComponents<Collider>().Length > 0 || go.GetComponents<MeshRenderer>().Length > 0 || go.GetComponents<Animation>().Length > 0))
			{
				Vector3 p = cam.WorldToScreenPoint(go.transform.position);
				s += " at " + Mathf.RoundToInt(p.x) + " " + Mathf.RoundToInt(p.y);
			}
			foreach (MonoBehaviour c in go.GetComponents<MonoBehaviour>())
			{
				if (c is IUIObject) s += " [" + c.GetType().Name + "]";
				if (c is UIStateToggleBtn) s += " state " + ((UIStateToggleBtn)c).StateName;
				if (c is UIRadioBtn) s += ((UIRadioBtn)c).Value ? " on" : " off";
				UITextField field = c as UITextField;
				if (field != null) s += " \"" + field.Content + "\"";
				if (c is IUIObject || (c is SpriteText && ((SpriteText)c).IsHidden())) continue;
				PropertyInfo text = c.GetType().GetProperties().FirstOrDefault(p => p.Name == "Text" && p.PropertyType == typeof(string));
				string value = text == null || !text.CanRead ? null : (string)text.GetValue(c, null);
				if (!string.IsNullOrEmpty(value)) s += " \"" + value + "\"";
			}
			return s;
		}

		/// The active object at the path from its root, or else the first whose path ends so;
		/// PATH#N: the Nth of them (from 1).
		public static GameObject Find(string path)
		{
			Controls.Settle();
			int n = 1, hash = path.LastIndexOf('#');
			if (hash > 0 && int.TryParse(path.Substring(hash + 1), out n)) path = path.Substring(0, hash);
			path = path.Trim('/');
			var all = Walk(null).ToList();
			var exact = all.Where(p => p.Key == path).ToList();
			return (exact.Count > 0 ? exact : all.Where(p => p.Key.EndsWith("/" + path))).Select(p => p.Value).Skip(n - 1).FirstOrDefault();
		}

		/// The active objects with their paths, depth first, under top (all roots when null).
		static IEnumerable<KeyValuePair<string, GameObject>> Walk(GameObject top)
		{
			var list = new List<KeyValuePair<string, GameObject>>();
			if (top == null) foreach (GameObject root in Player.Roots) Add(root, root.name, list);
			else Add(top, PathOf(top.transform), list);
			return list;
		}

		static void Add(GameObject go, string path, List<KeyValuePair<string, GameObject>> list)
		{
			if (!go.activeSelf) return;
			list.Add(new KeyValuePair<string, GameObject>(path, go));
			foreach (Transform t in go.transform) Add(t.gameObject, path + "/" + t.name, list);
		}

		static string PathOf(Transform t)
		{
			return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
		}
	}
}
