using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using IxtaVel;
using UnityEngine;
using Xunit;

namespace IxtaVel.Tests
{
	/// <summary>
	/// The player's own jobs through the game's classes as the program joins them (MenuManager's
	/// menus, CommunityWork's request coroutines, RestaurantLayoutSaveLoad, CommunicateManager and
	/// RequestData) against the server stand-in (stubs/Server) started in-process on 127.0.0.1:
	/// profile checks, the BGM list, recipe sort, layout slots, friends and visiting.
	/// </summary>
	[Collection("Player")]
	public class PlayerJobTests : IDisposable
	{
		readonly IxtaVelServer.Program m_server;
		readonly string m_data = Path.Combine(Path.GetTempPath(), "ixtavel-player-" + Guid.NewGuid().ToString("N"));
		readonly MenuManager m_menus;

		public PlayerJobTests()
		{
			Player.Reset();
			Environment.SetEnvironmentVariable("IXTAVEL_DATA_DIR", m_data);
			m_server = LocalServer.Start();
			HttpRequestManager.ClearError();
			CommunicateManager.Initialize();
			global::UserData.Initialize();
			IxtaVelHost.Scenes.Register();	// the host's stand-ins of the prefabs' controls
			// the HUD as the scene has it (see UiTests)
			Player.Placeholder("HUDCamera");
			Controller.transform.FindChild("UIRoot/Center");
			Player.Placeholder("SoundPlayer");
			Player.Placeholder("InputManager");
			Player.Placeholder("ResourceManager");
			m_menus = new GameObject("MenuManager").AddComponent<MenuManager>();
			WindowPrefab(Module.TYPE.DLG_TEXT_BOX);
			WindowPrefab(Module.TYPE.DLG_BASE);
			Player.Frame();
		}

		public void Dispose()
		{
			Player.Reset();
			m_server.Stop();
			Environment.SetEnvironmentVariable("IXTAVEL_DATA_DIR", null);
			try { Directory.Delete(m_data, true); } catch (IOException) { }
		}

		static UIController Controller
		{
			get { return GameObject.Find("HUDCamera/Root").GetComponent<UIController>(); }
		}

		static GameObject MenuRoot
		{
			get { return GameObject.Find("UIRoot/Center"); }
		}

		static T[] Shown<T>() where T : Component
		{
			return MenuRoot.GetComponentsInChildren<T>();
		}

		static bool ShowsText(string text)
		{
			return Shown<SpriteText>().Any(t => t.Text == text);
		}

		/// Frames until the condition holds (the game's coroutines and the network's replies).
		static void Until(Func<bool> done, string what)
		{
			var clock = Stopwatch.StartNew();
			while (!done())
			{
				if (clock.Elapsed.TotalSeconds > 30)
					Assert.Fail("never " + what + "; shown: " + string.Join(" ", Shown<SpriteText>().Select(t => t.Text)));
				Player.Frame();
				System.Threading.Thread.Sleep(5);
			}
			Assert.True(Player.LastException == null, what + ": " + Player.LastException);
		}

		/// Steps a game coroutine that yields frames only, as the frame loop would.
		static void Run(IEnumerator routine)
		{
			var clock = Stopwatch.StartNew();
			while (routine.MoveNext())
			{
				Assert.True(clock.Elapsed.TotalSeconds < 30, "request timed out");
				System.Threading.Thread.Sleep(5);
			}
		}

		static void Send(RequestData request)
		{
			Assert.True(HttpRequestManager.AddRequest(request));
			var clock = Stopwatch.StartNew();
			while (!HttpRequestManager.IsStarted(request.ID) || HttpRequestManager.IsBusy())
			{
				Assert.True(clock.Elapsed.TotalSeconds < 30, "request timed out");
				System.Threading.Thread.Sleep(5);
			}
		}

		/// One COMMUNICATE batch as the game builds it.
		static void Batch(Action<int> add)
		{
			int id = CommunicateManager.StartCreateRequest();
			add(id);
			Send(CommunicateManager.FinishCreateRequest(id, false));
		}

		static void Tap(AutoSpriteControlBase control)
		{
			POINTER_INFO ptr = new POINTER_INFO();
			ptr.type = POINTER_INFO.POINTER_TYPE.TOUCHPAD;
			ptr.evt = POINTER_INFO.INPUT_EVENT.PRESS;
			control.OnInput(ref ptr);
			ptr.evt = POINTER_INFO.INPUT_EVENT.TAP;
			ptr.isTap = true;
			control.OnInput(ref ptr);
		}

		/// ENTRY, a new account and its profile, then its user data, as UserAuth joins them.
		byte[] SignUp(string name)
		{
			var entry = new RequestData(RequestData.TYPE.ENTRY);
			entry.SetCallback(new ReqEntry.CompCbFunc((e, res) => Assert.Equal(0u, e)));
			Send(entry);
			AuthData auth = null;
			var req = new RequestData(RequestData.TYPE.AUTH_CREATE);
			req.SetCallback(new ReqAuth.CompCbFunc((e, res) => auth = res));
			Send(req);
			global::UserData.SetPlusPass(auth.plus_pass);
			global::UserData.SetLoginKey(auth.login_key);
			uint error = 1;
			Batch(id => {
				CommunicateManager.AddRequest(id, Communicate.CREATE_USER_DATA,
					new Dictionary<string, object> { { "name", name }, { "birthday_m", (byte)4 }, { "birthday_d", (byte)5 } });
				CommunicateManager.SetCallback(id, new CommunicateManager.CreateUserDataCallback(e => error = e));
			});
			Assert.Equal(0u, error);
			LoadUser();
			return auth.login_key;
		}

		static IxtaVel.UserData LoadUser()
		{
			IxtaVel.UserData user = null;
			Batch(id => {
				CommunicateManager.AddRequest(id, Communicate.GET_USER_DATA);
				CommunicateManager.SetCallback(id, new CommunicateManager.GetUserDataCallback((e, res) => user = res));
			});
			Assert.NotNull(user);
			global::UserData.SetDownloadUserData(user);
			return user;
		}

		static uint ChangeProfile(Dictionary<string, object> fields)
		{
			uint error = 1;
			Batch(id => {
				CommunicateManager.AddRequest(id, Communicate.CHANGE_PROFILE_DATA, fields);
				CommunicateManager.SetCallback(id, new CommunicateManager.ChangeProfileDataCallback(e => error = e));
			});
			return error;
		}

		// ---- profile -------------------------------------------------------------------------

		[Fact]
		public void A_name_change_out_of_length_is_not_sent_and_a_refused_one_changes_nothing()
		{
			SignUp("ab");
			// the client's own checks: 1 to 32 chars for a name, 1 to 64 for the rest
			var direct = new ReqChangeProfileData();
			Assert.False(direct.StartChangeUserNameAsync(new byte[20], ""));
			Assert.False(direct.StartChangeUserNameAsync(new byte[20], new string('x', 33)));
			Assert.False(direct.StartChangeShopNameAsync(new byte[20], new string('x', 65)));

			// one bad field in a change refuses all of it: the name stays
			uint error = ChangeProfile(new Dictionary<string, object> { { "user_name", "cd" }, { "comment_b", new string('x', 65) } });
			Assert.Equal((uint)NetCore.HTTP_ERROR.ERROR_ILLEGAL_PARAM, error);
			HttpRequestManager.ClearError();
			LoadUser();
			Assert.Equal("ab", global::UserData.GetUserName());
		}

		// ---- BGM list ------------------------------------------------------------------------

		[Fact]
		public void The_BGM_list_is_kept_in_id_order_and_found_by_id_as_the_playlist_needs()
		{
			SignUp("ab");
			IxtaVel.ResGetBGMList bgm = null;
			Batch(id => {
				CommunicateManager.AddRequest(id, Communicate.GET_BGM_LIST);
				CommunicateManager.SetCallback(id, new CommunicateManager.GetBGMListCallback((e, res) => bgm = res));
			});
			Assert.True(bgm.nums > 1);
			// stored in reverse, read back in id order, and found by plain id as StartBGM does
			Array.Reverse(bgm.infos);
			RestaurantWork.Instance.SetBGMList(bgm);
			var ids = RestaurantWork.Instance.BGMInfos.Select(b => b.id).ToArray();
			Assert.Equal(ids.OrderBy(i => i), ids);
			int last = ids.Last();
			Assert.Equal(ids.Length - 1, Array.BinarySearch(RestaurantWork.Instance.BGMInfos, last));
			Assert.True(Array.BinarySearch(RestaurantWork.Instance.BGMInfos, last + 1) < 0);
		}

		// ---- recipe menu ---------------------------------------------------------------------

		static IComparer<Restaurant.RecipeInfo> Sorter(string name)
		{
			return (IComparer<Restaurant.RecipeInfo>)Activator.CreateInstance(
				typeof(MenuRecipeViewWithSort).GetNestedType(name, BindingFlags.NonPublic), true);
		}

		[Fact]
		public void The_cost_sort_puts_the_dearest_first_and_equal_keys_in_genre_and_id_order()
		{
			SignUp("ab");
			RecipeInfoList recipes = null;
			Batch(id => {
				CommunicateManager.AddRequest(id, Communicate.GET_RECIPE_LIST);
				CommunicateManager.SetCallback(id, new CommunicateManager.GetRecipeListCallback((e, res) => recipes = res));
			});
			RestaurantWork.Instance.SetRecipeList(recipes);
			var infos = RestaurantWork.Instance.GetRecipeDictionary().Values.ToList();
			Assert.True(infos.Count > 2);

			var byCost = infos.OrderBy(i => i, Sorter("CompareByCost")).ToList();
			var costs = byCost.Select(i => RestaurantWork.Instance.CalcRecipeCost(i)).ToList();
			Assert.Equal(costs.OrderByDescending(c => c), costs);
			Assert.True(costs.First() > costs.Last());
			// equal keys fall back to genre then id
			var byDefault = infos.OrderBy(i => i, Sorter("CompareByDefault")).ToList();
			Assert.Equal(infos.OrderBy(i => i.genre).ThenBy(i => i.sub_genre).ThenBy(i => i.id).Select(i => i.id), byDefault.Select(i => i.id));
		}

		/// A dialog module's prefab with its nine-piece window in place (see UiTests).
		static void WindowPrefab(Module.TYPE type)
		{
			Transform win = ((GameObject)Resources.Load("UI/Module/" + type)).transform.FindChild("Window");
			UIBaseWindow window = win.GetComponent<UIBaseWindow>();
			SimpleSprite[] pieces = (SimpleSprite[])typeof(UIBaseWindow).GetField("m_sprites", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(window);
			for (int i = 0; i < pieces.Length; i++) {
				if (pieces[i] == null) {
					pieces[i] = win.FindChild("Piece" + i).GetComponent<SimpleSprite>();
				}
			}
		}

		/// A button of the dialog shown, wired to its tap method as the prefab does.
		/// A button of the dialog shown, pressed as the host's tap does.
		static void TapDialog(string button)
		{
			ModDialogBtn buttons = Assert.Single(Shown<ModDialogBtn>());
			string error = IxtaVelHost.Program.Tap(buttons.name + "/" + button);
			Assert.True(error == null, error);
			Player.Frames(4);
		}

		/// The OK shown (the large one on a wide dialog).
		static void TapDialogOK()
		{
			TapDialog(Assert.Single(Shown<ModDialogBtn>()).transform.FindChild("BtnOK").gameObject.activeSelf ? "BtnOK" : "BtnLargeOK");
		}
	}
}
