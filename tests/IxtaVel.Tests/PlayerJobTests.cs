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
	/// profile, options, registration code, recipe sort, layout slots, friends and visiting.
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

		/// Plays as the account of this key from now on.
		static void Use(byte[] key)
		{
			global::UserData.SetLoginKey(key);
			LoadUser();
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
		public void A_name_changed_in_the_profile_menu_is_shown_and_kept_on_the_server()
		{
			SignUp("ab");
			m_menus.ShowMyProfileMenu();
			Player.Frames(2);
			Assert.Single(Shown<MenuProfileView>());
			Assert.True(ShowsText("ab"), "the name is shown");

			// the edit button under the name, the editor, its text, Yes
			ProfileItem player = Shown<ProfileItem>().First();
			Tap(player.GetComponentsInChildren<UIButton>().First());
			Until(() => Shown<ModEditor>().Length > 0, "the editor");
			Player.Frames(4);
			UITextField field = Assert.Single(Shown<ModEditor>()).GetComponentInChildren<UITextField>();
			Assert.Equal("ab", field.Text);
			field.Text = "cd";
			TapDialog("BtnYes", "OnTappedYes");
			Until(() => global::UserData.GetUserName() == "cd", "the new name in the user data");
			Player.Frames(2);
			Assert.True(ShowsText("cd"), "the new name is shown");
			Assert.False(ShowsText("ab"), "the old name is gone");
			Assert.Equal("cd", LoadUser().user_name);

			// the plus pass menu shows the account's pass
			m_menus.HideCurrentMenu();
			Player.Frames(3);
			m_menus.ShowPlusPassMenu();
			Player.Frames(2);
			Assert.Single(Shown<MenuPlusPassView>());
			Assert.True(ShowsText(global::UserData.GetPlusPass()), "the plus pass is shown");
			Assert.True(Player.LastException == null, "" + Player.LastException);
		}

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

		// ---- options and BGM -----------------------------------------------------------------

		[Fact]
		public void An_option_changed_in_the_menu_is_kept_after_a_restart_and_push_flags_reach_the_server()
		{
			SignUp("ab");
			global::UserData.Save();
			new GameObject("NativeNotificationManager").AddComponent<NativeNotificationManager>();
			m_menus.ShowOptionMenu();
			Player.Frames(2);
			MenuOptionView view = Assert.Single(Shown<MenuOptionView>());
			UIScrollList list = Assert.Single(view.GetComponentsInChildren<TabMenu>()).ScrollList;
			// the rows: vibration, message speed, BGM, the two push notification types, a caution
			Tap(list.GetItem(0).transform.FindChild("BtnOff").GetComponentInChildren<UIRadioBtn>());
			Tap(list.GetItem(4).transform.FindChild("BtnOn").GetComponentInChildren<UIRadioBtn>());
			int flags = 1 << (int)NativeNotificationManager.PUSH_NOTIFICATION_TYPE.HP_RECOVER;
			Assert.Equal(flags, view.PushNotificationFlags);

			view.NotifyUIEvent(UI_EVENT.TAP_CLOSE);
			Until(() => global::UserData.GetPushNotificationFlags() == flags, "push flags accepted");
			Until(() => Shown<MenuOptionView>().Length == 0, "the menu closed");

			// a restart reads the saved options; the server keeps the flags for the next download
			global::UserData.Load();
			Assert.False(global::UserData.GetVibrate());
			Assert.Equal(flags, LoadUser().m_nPushNotificationFlags);
		}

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

			// the BGM menu lists each, none picked yet: the pick is only the closing 0
			m_menus.ShowBgmMenu();
			Player.Frames(2);
			MenuBgmView view = Assert.Single(Shown<MenuBgmView>());
			UIStateToggleBtn[] rows = view.GetComponentsInChildren<UIStateToggleBtn>();
			Assert.Equal(ids, rows.Select(r => (int)r.Data).ToArray());
			Assert.All(rows, r => Assert.Equal("False", r.StateName));
			Assert.Equal(new[] { 0 }, view.SelectedBGMs());

			// one picked and the menu closed: the pick is the next playlist
			rows[0].SetToggleState("True");
			view.NotifyUIEvent(UI_EVENT.TAP_CLOSE);
			Assert.Equal(new[] { ids[0], 0 }, global::UserData.GetSelectBGM());
		}

		// ---- registration code ---------------------------------------------------------------

		[Fact]
		public void An_unknown_registration_code_is_refused_and_the_menu_shows_the_error_and_unlocks()
		{
			SignUp("ab");
			// the menu's prefab: its input panel holds the fields and buttons
			GameObject go = Player.Placeholder("MenuRegistrationCode");
			go.SetActive(false);
			var menu = go.AddComponent<MenuRegistrationCode>();
			menu.Show();
			for (int i = 0; i < 3; i++) Assert.Null(IxtaVelHost.Program.Type("Input/TextField" + i, "123" + i));
			Assert.Null(IxtaVelHost.Program.Tap("Input/BtnNext"));

			string code = ((uint)NetCore.HTTP_ERROR.ERROR_CERTIFICATE_WRONG_CODE).ToString("X4");
			Until(() => ShowsText(code), "the error dialog");
			Assert.False(HttpRequestManager.IsError());
			// not fatal: OK unlocks the input instead of rebooting
			TapDialogOK();
			Assert.False((bool)typeof(MenuRegistrationCode).GetField("m_lock", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(menu));
		}

		// ---- recipe menu ---------------------------------------------------------------------

		static IComparer<Restaurant.RecipeInfo> Sorter(string name)
		{
			return (IComparer<Restaurant.RecipeInfo>)Activator.CreateInstance(
				typeof(MenuRecipeViewWithSort).GetNestedType(name, BindingFlags.NonPublic), true);
		}

		[Fact]
		public void The_recipe_sort_picked_is_saved_and_cost_sorts_dearest_first_then_by_genre_and_id()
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

			// the sort dialog's choice is what the recipe menu reads on its next show
			var dialog = new GameObject("RecipeSort").AddComponent<RecipeSortMenuPopDialogView>();
			dialog.Show();
			MenuRecipeSortSelectView select = dialog.GetComponentInChildren<MenuRecipeSortSelectView>();
			// a sort button's tap
			typeof(MenuRecipeSortSelectView).GetMethod("OnSelected", BindingFlags.Instance | BindingFlags.NonPublic)
				.Invoke(select, new object[] { MenuRecipeSortSelectView.SORT_TYPE.COST });
			Assert.Equal((int)MenuRecipeSortSelectView.SORT_TYPE.COST, global::UserData.GetRecipeSortType());
		}

		// ---- layout save slots ---------------------------------------------------------------

		[Fact]
		public void A_layout_saved_to_a_slot_is_loaded_back_from_it_and_a_new_slot_is_unlocked()
		{
			SignUp("ab");
			Assert.True(global::UserData.GetSystemValidFlags().m_isLayoutSaveLoadFlagValid);
			var saveLoad = new RestaurantLayoutSaveLoad();
			// the default layout with its last furniture taken away
			MapSystem.LayoutData data = saveLoad.RestoreBinaryData(RestaurantLayoutSaveLoad.LoadDefaultData());
			data.Furnitures.RemoveAt(data.Furnitures.Count - 1);
			byte[] layout = saveLoad.MakeBinaryData(data);

			// slot 1, as LayoutEdit saves it (RestaurantLayoutSaveLoad.SaveLayoutSaveLoad's fields)
			uint error = 1;
			Batch(id => {
				CommunicateManager.AddRequest(id, Communicate.PUT_LAYOUT_DATA_SAVE_LOAD, new Dictionary<string, object> {
					{ "layout_id", 1 }, { "layout_name", "n1" }, { "layout", layout }, { "size", layout.Length }, { "chairs", 1 } });
				CommunicateManager.SetCallback(id, new CommunicateManager.PutLayoutDataSaveLoadCallback((e, res) => error = e));
			});
			Assert.Equal(0u, error);

			saveLoad.RestoreBinaryData(RestaurantLayoutSaveLoad.LoadDefaultData());
			saveLoad.LoadLayoutSaveLoad((int)global::UserData.GetUserID());
			Until(() => !saveLoad.IsBusy(), "slots loaded");
			Assert.False(HttpRequestManager.IsError());
			ResGetLayoutDataSaveLoad slots = GameWork.Instance.m_layoutDataSaveLoad;
			Assert.Equal(1, slots.iLayoutUserUseNum);
			Assert.Equal("n1", slots.layoutName[0]);
			saveLoad.SetLayoutDataToNowLayout(1);
			Assert.Equal(layout, saveLoad.GetBinaryData());
			Assert.Equal(data.Furnitures.Count, saveLoad.RestoreBinaryData().Furnitures.Count);

			// slot 2 is locked: choosing it changes nothing, saving to it is refused
			saveLoad.RestoreBinaryData(RestaurantLayoutSaveLoad.LoadDefaultData());
			byte[] before = saveLoad.GetBinaryData();
			saveLoad.SetLayoutDataToNowLayout(2);
			Assert.Same(before, saveLoad.GetBinaryData());
			Batch(id => CommunicateManager.AddRequest(id, Communicate.PUT_LAYOUT_DATA_SAVE_LOAD, new Dictionary<string, object> {
				{ "layout_id", 2 }, { "layout_name", "n2" }, { "layout", layout }, { "size", layout.Length }, { "chairs", 1 } }));
			Assert.True(HttpRequestManager.IsError());
			HttpRequestManager.ClearError();

			// unlocking it, as LayoutEdit does: reserve, then confirm
			Restaurant.LayoutEdit.UnlockLayoutSaveSlotStatus reserve = Restaurant.LayoutEdit.UnlockLayoutSaveSlotStatus.ALL_UNLOCKED, confirm = reserve;
			Batch(id => {
				CommunicateManager.AddRequest(id, Communicate.RESERVE_UNLOCK_LAYOUT_SAVE_SLOT);
				CommunicateManager.SetCallback(id, new CommunicateManager.ReserveUnlockLayoutSaveSlotCallback((e, res) => reserve = res.m_eStats));
			});
			Batch(id => {
				CommunicateManager.AddRequest(id, Communicate.CONFIRM_UNLOCK_LAYOUT_SAVE_SLOT);
				CommunicateManager.SetCallback(id, new CommunicateManager.ConfirmUnlockLayoutSaveSlotCallback((e, res) => confirm = res.m_eStats));
			});
			Assert.Equal(Restaurant.LayoutEdit.UnlockLayoutSaveSlotStatus.ENABLE, reserve);
			Assert.Equal(Restaurant.LayoutEdit.UnlockLayoutSaveSlotStatus.ENABLE, confirm);
			saveLoad.LoadLayoutSaveLoad((int)global::UserData.GetUserID());
			Until(() => !saveLoad.IsBusy(), "slots loaded again");
			Assert.Equal(2, GameWork.Instance.m_layoutDataSaveLoad.iLayoutUserUseNum);
			Assert.False(GameWork.Instance.m_layoutDataSaveLoad.isLayoutData[1]);
		}

		// ---- friends and visiting ------------------------------------------------------------

		static string Text(TextData.ID id)
		{
			return TextResource.GetText(id);
		}

		/// The player popup as the player uses it: the action's button in its choices, Yes in the
		/// confirm dialog, then the result handled on the next frames and shown in a dialog.
		void PopupAction(uint player, string name, Community.PLAYER_STATUS status, TextData.ID button, TextData.ID confirm)
		{
			m_menus.ShowPlayerPopup(player, name, status, false);
			Until(() => Shown<ModTextBtn>().Any(b => b.GetComponentInChildren<UIButton>().Text == Text(button)), "the popup's choices");
			Player.Frames(4);
			ModTextBtn choice = Shown<ModTextBtn>().First(b => b.GetComponentInChildren<UIButton>().Text == Text(button));
			UIButton btn = choice.GetComponentInChildren<UIButton>();
			btn.scriptWithMethodToInvoke = choice;
			btn.methodToInvoke = "OnTapped";
			Tap(btn);
			Until(() => ShowsText(Text(confirm)), "the confirm dialog");
			TapDialog("BtnYes", "OnTappedYes");
			Until(() => !HttpRequestManager.IsBusy() && Shown<ModDialogBtn>().Length > 0, "the result dialog");
		}

		/// OK on the result dialog; after an error the popup shows its choices again, whose OK
		/// closes it.
		void ClosePopup()
		{
			TapDialogOK();
			if (m_menus.GetComponentsInChildren<MenuPlayerPopup>().Length > 0)
			{
				Until(() => Shown<ModTextBtn>().Length > 0, "the choices again");
				TapDialogOK();
			}
			Assert.Empty(m_menus.GetComponentsInChildren<MenuPlayerPopup>());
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
		static void TapDialog(string button, string method)
		{
			ModDialogBtn buttons = Assert.Single(Shown<ModDialogBtn>());
			UIButton btn = buttons.transform.FindChild(button).GetComponent<UIButton>();
			btn.scriptWithMethodToInvoke = buttons;
			btn.methodToInvoke = method;
			Tap(btn);
			Player.Frames(4);
		}

		static void TapDialogOK()
		{
			TapDialog("BtnOK", "OnTappedOK");
		}

		/// The community lists as the game loads them before a player list is shown.
		static void LoadLists()
		{
			Run(CommunityWork.RequestLoadFriendList(true));
			Run(CommunityWork.RequestLoadBlackList());
			Run(CommunityWork.RequestLoadTrackerList());
			Run(CommunityWork.RequestLoadActivePlayerList());
			Run(CommunityWork.RequestLoadFriendEntryList());
			Run(CommunityWork.RequestLoadFriendPendingList());
			Assert.False(HttpRequestManager.IsError());
		}

		static uint[] Ids(Community.PlayerIndex[] list)
		{
			return list == null ? new uint[0] : list.Select(p => p.id).ToArray();
		}

		[Fact]
		public void A_friend_petition_approved_shows_in_both_friend_lists()
		{
			byte[] a = SignUp("ab");
			uint aUid = global::UserData.GetUserID();
			byte[] b = SignUp("cd");
			uint bUid = global::UserData.GetUserID();

			Use(a);
			LoadLists();
			PopupAction(bUid, "cd", Community.PLAYER_STATUS.NONE, TextData.ID.MENU_FRIEND_ENTRY, TextData.ID.MENU_FRIEND_ENTRY_CONFIRM);
			ClosePopup();
			Assert.Contains(bUid, Ids(CommunityWork.FriendEntryList));

			Use(b);
			LoadLists();
			Assert.Contains(aUid, Ids(CommunityWork.FriendPendingList));
			PopupAction(aUid, "ab", Community.PLAYER_STATUS.FRIEND_PENDING, TextData.ID.MENU_FRIEND_APPROVAL, TextData.ID.MENU_FRIEND_APPROVAL_CONFIRM);
			ClosePopup();
			Assert.Contains(aUid, Ids(CommunityWork.FriendList));
			Assert.DoesNotContain(aUid, Ids(CommunityWork.FriendPendingList));

			Run(CommunityWork.RequestLoadFriendList(true));
			Assert.Equal(new[] { aUid }, Ids(CommunityWork.FriendList));
			Use(a);
			Run(CommunityWork.RequestLoadFriendList(true));
			Assert.Equal(new[] { bUid }, Ids(CommunityWork.FriendList));
			Run(CommunityWork.RequestLoadFriendEntryList());
			Assert.Empty(Ids(CommunityWork.FriendEntryList));
		}

		[Fact]
		public void A_blocked_player_cannot_be_petitioned_and_the_popup_shows_the_refusal()
		{
			byte[] a = SignUp("ab");
			SignUp("cd");
			uint bUid = global::UserData.GetUserID();
			Use(a);
			LoadLists();
			PopupAction(bUid, "cd", Community.PLAYER_STATUS.NONE, TextData.ID.MENU_FRIEND_BLACK_ADD, TextData.ID.MENU_FRIEND_BLACK_ADD_CONFIRM);
			ClosePopup();
			Assert.Contains(bUid, Ids(CommunityWork.BlackList));

			PopupAction(bUid, "cd", Community.PLAYER_STATUS.NONE, TextData.ID.MENU_FRIEND_ENTRY, TextData.ID.MENU_FRIEND_ENTRY_CONFIRM);
			Assert.True(ShowsText(((uint)NetCore.HTTP_ERROR.ERROR_FRIEND_BLACK_USER).ToString("X4")));
			Assert.False(HttpRequestManager.IsError());
			Assert.DoesNotContain(bUid, Ids(CommunityWork.FriendEntryList));
			ClosePopup();

			// and oneself is no friend either
			PopupAction(global::UserData.GetUserID(), "ab", Community.PLAYER_STATUS.NONE, TextData.ID.MENU_FRIEND_ENTRY, TextData.ID.MENU_FRIEND_ENTRY_CONFIRM);
			Assert.True(ShowsText(((uint)NetCore.HTTP_ERROR.ERROR_FRIEND_ONESELF).ToString("X4")));
			ClosePopup();
		}

		[Fact]
		public void A_friend_code_typed_in_the_invite_menu_finds_its_player_and_petitions_them()
		{
			byte[] a = SignUp("ab");
			uint aUid = global::UserData.GetUserID();
			string aCode = m_server.State.ByUid(aUid).FCode;	// what the AUTH reply gave a
			SignUp("cd");
			uint bUid = global::UserData.GetUserID();
			LoadLists();
			m_menus.ShowInviteMenu();
			Player.Frames(2);
			MenuFriendCodeView view = Assert.Single(Shown<MenuFriendCodeView>());
			Transform input = view.transform.FindChild("InviteInput");

			// copying the own code leaves the window as it is
			Assert.Null(IxtaVelHost.Program.Tap("InviteWindow/TextButton"));
			Assert.Null(IxtaVelHost.Program.Tap("InviteWindow/TextButtonReview"));
			Player.Frames(2);
			Assert.True(input.gameObject.activeSelf);

			// a code nobody has is refused and the input stays
			Assert.Null(IxtaVelHost.Program.Type("InviteInput/TextField0", aCode + "0"));
			Assert.Null(IxtaVelHost.Program.Tap("InviteInput/BtnNext"));
			Until(() => ShowsText(((uint)NetCore.HTTP_ERROR.ERROR_NO_FCODE).ToString("X4")), "refused the unknown code");
			Assert.True(input.gameObject.activeSelf);
			Assert.False(HttpRequestManager.IsError());

			Assert.Null(IxtaVelHost.Program.Type("InviteInput/TextField0", aCode));
			Assert.Null(IxtaVelHost.Program.Tap("InviteInput/BtnNext"));
			Until(() => ShowsText("ab"), "confirmed the player of the code");
			Assert.False(input.gameObject.activeSelf);
			Assert.Null(IxtaVelHost.Program.Tap("InviteConfirm/BtnNext"));
			Until(() => Ids(CommunityWork.FriendEntryList).Contains(aUid), "petitioned the player");

			Use(a);
			LoadLists();
			Assert.Contains(bUid, Ids(CommunityWork.FriendPendingList));
		}

		[Fact]
		public void Visiting_loads_the_other_player_s_layout_and_none_is_found_for_a_player_without_one()
		{
			byte[] a = SignUp("ab");
			uint aUid = global::UserData.GetUserID();
			SignUp("cd");
			uint bUid = global::UserData.GetUserID();
			byte[] layout = RestaurantLayoutSaveLoad.LoadDefaultData();
			Batch(id => CommunicateManager.AddRequest(id, Communicate.PUT_LAYOUT_DATA,
				new Dictionary<string, object> { { "layout", layout }, { "size", layout.Length }, { "chairs", 1 } }));

			Use(a);
			var visit = new RestaurantLayoutSaveLoad();
			Run(visit.Load((int)bUid));
			Until(() => !visit.IsBusy(), "the layout loaded");
			Assert.False(HttpRequestManager.IsError());
			Assert.Equal(layout, visit.GetBinaryData());

			var none = new RestaurantLayoutSaveLoad();
			Run(none.Load((int)aUid));
			Until(() => !none.IsBusy(), "the reply");
			Assert.Equal((uint)NetCore.HTTP_ERROR.ERROR_LAYOUT_NOT_FOUND, HttpRequestManager.GetErrorCode());
			Assert.Null(none.GetBinaryData());
			Assert.Equal(0u, none.StageId);
			HttpRequestManager.ClearError();
		}
	}
}
