// Stands in for the game's Unity scenes (Boot, Title, Restaurant, IdolTV, ScriptSequence, Empty),
// whose files are not here: each scene is the list of its named objects, as the game's code finds
// them (GameObject.Find, FindChild), with the components the code asks them for, and the HUD's
// gauges (Gauge*), scripts that no code finds and that the scene held. The objects are
// blank placeholders (UnityEngine.Player.Placeholder): a part that the code asks for and that is
// not listed here is made on first ask, as a scene's serialized parts would be there. A line
//   "path: Comp, Comp"             makes the object at path (and its parents) with the components,
//   "path: UIButton > Script.Method" wires the button to Script's Method, as the scene did.
//   "name #Tag: ..."               gives the object a tag.
// A component type that is not in the build is logged as Unity logs a missing script.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace IxtaVelHost
{
	public static class Scenes
	{
		const string UIRoot = "HUDCamera/Root/UIRoot";

		/// Kept across scene loads once made (Object.DontDestroyOnLoad), as their OnLevelWasLoaded
		/// handlers and SceneManager's load through the Empty scene need: the Boot scene made them
		/// so. A later scene's line for one of them finds it and adds nothing.
		static readonly string[] Kept = { "SceneManager", "SoundPlayer", "ResourceManager", "JewelConfirm" };

		/// In every scene but Empty: the managers that the scene code finds by name or by Instance.
		static readonly string[] Common = {
			"Main Camera #MainCamera: Camera",
			"CommonObject/FadeManager: FadeManager",
			"ApplilinkNetwork: ApplilinkNetwork",
			"SoundPlayer: SoundPlayer",
			"ResourceManager: ResourceManager",
			"UIManager: UIManager",
			"InputManager: InputManager",
			"SceneManager: SceneManager",
			"MenuManager: MenuManager",
			"WakeupVoice: WakeupVoice",
			"CharacterEffectFactory: CharacterEffectFactory",
			"ThemeCookingManager: ThemeCookingManager",
			"JewelConfirm: JewelConfirm",
			"PaymentManager: PaymentManager",
			"PartyTrackLaunch: PartyTrackLaunch",
			"NativeNotificationManager: NativeNotificationManager",
			"WebView: WebViewBehaviour",
			"HUDCamera: Camera",
			"HUDCamera/Root: UIController",
			UIRoot + "/Header",
			UIRoot + "/Center/Left",
			UIRoot + "/Center/Right",
			UIRoot + "/Footer",
		};

		public static readonly Dictionary<string, string[]> Table = new Dictionary<string, string[]> {
			{ "Boot", new[] {
				"DataInstaller: DataInstaller",
				"Background: BackgroundRenderer",
				"Logo: LogoRenderer",
				UIRoot + "/Center/ProgressBarBase: ProgressBar",
				UIRoot + "/Center/ProgressBar: ProgressBar",
			} },
			{ "Title", new[] {
				"TitleMain: TitleMain",
				UIRoot + "/Center/GameStart: UIButton > TitleMain.OnTapStart",
				UIRoot + "/Center/Inquiry: UIButton > TitleMain.OnTapSupport",
				UIRoot + "/Center/RecommendArea",
				UIRoot + "/Center/LeftNote",
				UIRoot + "/Center/RightNote",
				UIRoot + "/Center/LeftNote2",
				UIRoot + "/Center/RightNote2",
				UIRoot + "/Center/FramedText: UIFramedText",
				UIRoot + "/Center/ProgressBarBase: ProgressBar",
				UIRoot + "/Center/ProgressBar: ProgressBar",
				UIRoot + "/Center/ProgressBarBase2: ProgressBar",
				UIRoot + "/Center/ProgressBar2: ProgressBar",
				UIRoot + "/Footer/copyright2: Copyright",
			} },
			{ "Restaurant", new[] {
				"RestaurantManager: RestaurantManager",
				"QuestManager: QuestManager",
				"Map: IsometricMap",
				"Map/Floor: FloorMeshRenderer",
				"Map/Wall: WallMeshRenderer",
				"Map/FoodCounter: FoodCounter",
				"Map/CookerMarker: CookerMarker",
				"Map/CookerEffect: CookerEffect",
				"Characters",
				"CharacterGenerator: CharacterGenerator",
				"TouchPanel: RestaurantTouchPanel",
				UIRoot + "/Header/UpperPanel: UpperPanel",
				UIRoot + "/Header/Status/GameMoney: UINumber, GaugeGameMoney",
				UIRoot + "/Header/Status/RealMoney: UINumber, GaugeRealMoney",
				UIRoot + "/Header/Status/Level: GaugeLevel",
				UIRoot + "/Header/Status/Exp: GaugeExp",
				UIRoot + "/Header/Status/ActionPoint: GaugeActionPoint",
				UIRoot + "/Header/InformationBar: InformationBar",
				UIRoot + "/Header/InformationBar/ThemeCookingInfo",
				UIRoot + "/Header/InformationBar/ThemeCookingInfo: ThemeCookingInfo",
				UIRoot + "/Header/InformationBar/ThemeCookingInfo/BtnInfo: UIButton > ThemeCookingInfo.OnTappedInfo",
				UIRoot + "/Footer/LowerPanel: LowerPanel",
			} },
			{ "IdolTV", new[] {
				"IdolTVMain: IdolTVMain",
				"Background: BackgroundRenderer",
			} },
			{ "ScriptSequence", new[] {
				"ScenarioCore: ScenarioCore",
				"L2dCamera: Camera",
				"L2dModelController: L2dModelController",
				"ShakeScreen: ShakeScreenController",
				UIRoot + "/Center/TalkTextController: TalkTextController",
				UIRoot + "/Center/LocationTextController: LocationTextController",
				UIRoot + "/Center/DialogTextController: DialogTextController",
				UIRoot + "/Center/SelectWindow: SelectWindow",
				UIRoot + "/Header/QuitButton: BoxCollider, QuitButton",
			} },
			{ "Empty", new string[0] },
		};

		/// Puts every scene into the player's scene table (Boot first: it is scene 0).
		public static void Register()
		{
			Controls.Register();
			Prefabs.Register();
			foreach (KeyValuePair<string, string[]> scene in Table)
			{
				string[] lines = scene.Key == "Empty" ? scene.Value : Common.Concat(scene.Value).ToArray();
				Player.RegisterScene(scene.Key, () => Build(lines));
			}
		}

		static void Build(string[] lines)
		{
			var made = new List<Component>();
			var wires = new List<KeyValuePair<UIButton, string>>();
			foreach (string line in lines)
			{
				int colon = line.IndexOf(':');
				string[] path = (colon < 0 ? line : line.Substring(0, colon)).Split('#');
				GameObject go = Make(path[0]);
				if (path.Length > 1) go.tag = path[1].Trim();
				if (colon < 0) continue;
				foreach (string part in line.Substring(colon + 1).Split(','))
				{
					string[] wire = part.Split('>');
					Type type = FindType(wire[0].Trim());
					if (type == null)
					{
						Debug.LogWarning("The referenced script (" + wire[0].Trim() + ") on " + go.name + " is missing!");
						continue;
					}
					Component c = go.GetComponent(type);
					made.Add(c);
					if (wire.Length > 1 && c is UIButton) wires.Add(new KeyValuePair<UIButton, string>((UIButton)c, wire[1].Trim()));
				}
			}
			foreach (GameObject root in Player.Roots.Where(r => Kept.Contains(r.name)).ToList())
				KeepOnLoad(root);
			foreach (KeyValuePair<UIButton, string> w in wires)
			{
				string[] target = w.Value.Split('.');
				w.Key.scriptWithMethodToInvoke = made.OfType<MonoBehaviour>().FirstOrDefault(c => c.GetType().Name == target[0]);
				w.Key.methodToInvoke = target[1];
			}
		}

		static void KeepOnLoad(GameObject go)
		{
			UnityEngine.Object.DontDestroyOnLoad(go);
		}

		/// The object at the path, made with its missing parents.
		static GameObject Make(string path)
		{
			Transform parent = null;
			foreach (string name in path.Trim().Split('/'))
			{
				Transform found = parent == null
					? Player.Roots.Where(r => r.name == name).Select(r => r.transform).FirstOrDefault()
					: Child(parent, name);
				if (found == null)
				{
					found = Player.Placeholder(name).transform;
					found.parent = parent;
				}
				parent = found;
			}
			return parent.gameObject;
		}

		/// A child by name, without making one (Transform.Find makes missing children of placeholders).
		internal static Transform Child(Transform parent, string name)
		{
			foreach (Transform t in parent)
				if (t.name == name) return t;
			return null;
		}

		static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();

		/// The component type of that name in the game, the stand-ins or the engine.
		static Type FindType(string name)
		{
			Type found;
			if (s_types.TryGetValue(name, out found)) return found;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = a.GetTypes(); }
				catch (ReflectionTypeLoadException e) { types = e.Types; }
				found = types.FirstOrDefault(t => t != null && t.Name == name && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract);
				if (found != null) break;
			}
			return s_types[name] = found;
		}
	}
}
