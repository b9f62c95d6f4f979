using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace IxtaVel.Tests
{
	/// <summary>
	/// Menus and dialogs as the game joins them: MenuManager opens the game's menus, which build
	/// their views from (placeholder) prefabs under UIRoot/Center; UIController's DialogManager
	/// queues and shows the dialogs. Buttons are pressed as EZ GUI's UIManager does, through the
	/// control's OnInput, or with the host's tap (stubs/Host, which holds the prefabs' controls); where
	/// a prefab's window holds its eight pieces, the test sets that up as the prefab would.
	/// </summary>
	[Collection("Player")]
	public class UiTests : IDisposable
	{
		readonly MenuManager m_menus;

		public UiTests()
		{
			Player.Reset();
			IxtaVelHost.Scenes.Register();	// the host's stand-ins of the prefabs' controls
			Player.Placeholder("HUDCamera");
			// the HUD as the scene has it: HUDCamera/Root with the UIController, and under it
			// UIRoot/Center where the menus and dialogs go
			Controller.transform.FindChild("UIRoot/Center");
			Player.Placeholder("SoundPlayer");
			Player.Placeholder("InputManager");
			Player.Placeholder("ResourceManager");
			m_menus = new GameObject("MenuManager").AddComponent<MenuManager>();
			Player.Frame();
		}

		public void Dispose()
		{
			Player.Reset();
		}

		static UIController Controller
		{
			get { return GameObject.Find("HUDCamera/Root").GetComponent<UIController>(); }
		}

		static GameObject MenuRoot
		{
			get { return GameObject.Find("UIRoot/Center"); }
		}

		/// What is shown under the menu root (GetComponentsInChildren, which makes nothing on a
		/// placeholder, unlike GetComponentInChildren).
		static T[] Shown<T>() where T : Component
		{
			return MenuRoot.GetComponentsInChildren<T>();
		}

		/// A dialog module's prefab with its nine-piece window as the prefab has it: the eight edge
		/// and corner sprites in place.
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

		/// The windows of the text dialog's modules.
		static void DialogPrefabs()
		{
			WindowPrefab(Module.TYPE.DLG_TEXT_BOX);
			WindowPrefab(Module.TYPE.DLG_BASE);
		}

		/// A finger down and up on the control, as EZ GUI's UIManager sends them.
		static void Tap(UIButton btn)
		{
			POINTER_INFO ptr = new POINTER_INFO();
			ptr.type = POINTER_INFO.POINTER_TYPE.TOUCHPAD;
			ptr.evt = POINTER_INFO.INPUT_EVENT.PRESS;
			btn.OnInput(ref ptr);
			ptr.evt = POINTER_INFO.INPUT_EVENT.TAP;
			ptr.isTap = true;
			btn.OnInput(ref ptr);
		}

		static void NoException()
		{
			Assert.True(Player.LastException == null, "" + Player.LastException);
		}

		/// A button of the dialog shown, pressed as the host's tap does.
		static void TapDialog(string button)
		{
			ModDialogBtn buttons = Assert.Single(Shown<ModDialogBtn>());
			string error = IxtaVelHost.Program.Tap(buttons.name + "/" + button);
			Assert.True(error == null, error);
		}

		[Fact]
		public void ADialogButtonReachesTheCallerOnceAndThenTheDialogCloses()
		{
			DialogPrefabs();
			List<UI_EVENT> events = new List<UI_EVENT>();
			List<object> args = new List<object>();
			Controller.ShowDialogYesNo(Dialog.TYPE.NORMAL, "q", (sender, ev, arg) => { events.Add(ev); args.Add(arg); }, 7);
			Player.Frames(2);
			Assert.Equal(new List<UI_EVENT> { UI_EVENT.READY }, events);

			TapDialog("BtnYes");
			TapDialog("BtnNo");
			Player.Frames(4);

			// one answer per dialog: Yes, then the close; the later No is dropped
			Assert.Equal(new List<UI_EVENT> { UI_EVENT.READY, UI_EVENT.TAP_YES, UI_EVENT.CLOSE }, events);
			Assert.All(args, a => Assert.Equal(7, a));
			Assert.Empty(Shown<CustomDialogView>());
			Assert.False(Controller.IsVisible);
			NoException();
		}

		[Fact]
		public void TheBackKeyAnswersADialogWithItsCancellingButton()
		{
			DialogPrefabs();
			List<UI_EVENT> yesno = new List<UI_EVENT>();
			List<UI_EVENT> ok = new List<UI_EVENT>();
			Controller.ShowDialogYesNo(Dialog.TYPE.BUTLER_WARN, "q", (sender, ev, arg) => yesno.Add(ev), null);
			Controller.ShowDialogOK(Dialog.TYPE.NORMAL, "i", (sender, ev, arg) => ok.Add(ev));
			Player.Frames(2);

			// the second dialog waits behind the first
			Assert.Equal(new List<UI_EVENT> { UI_EVENT.READY }, yesno);
			Assert.Empty(ok);

			Input.SimulateKey(KeyCode.Escape);
			Player.Frames(4);
			Assert.Equal(new List<UI_EVENT> { UI_EVENT.READY, UI_EVENT.TAP_NO, UI_EVENT.CLOSE }, yesno);
			Assert.Equal(new List<UI_EVENT> { UI_EVENT.READY }, ok);

			Input.SimulateKey(KeyCode.Escape);
			Player.Frames(4);
			Assert.Equal(new List<UI_EVENT> { UI_EVENT.READY, UI_EVENT.TAP_OK, UI_EVENT.CLOSE }, ok);
			Assert.False(Controller.IsVisible);
			NoException();
		}

		[Fact]
		public void TabsMapToTheirTapEventsAndOnlyTapsCountAsTouches()
		{
			Assert.Equal(UI_EVENT.TAP_TAB_PLAYER_FRIEND, MenuParams.MenuCategoryUIEvent(Menu.CATEGORY.PLAYER_FRIEND));
			Assert.Equal(UI_EVENT.TAP_TAB_VISIT_RANKER, MenuParams.MenuCategoryUIEvent(Menu.CATEGORY.PLAYER_VISIT_RANKER));
			Assert.Equal(UI_EVENT.EMPTY, MenuParams.MenuCategoryUIEvent(Menu.CATEGORY.NOTIFICATION));

			// a dialog drops further touches after the first, but never the notices
			Assert.True(UIParams.IsTouchEvent(UI_EVENT.TAP_OK));
			Assert.True(UIParams.IsTouchEvent(UI_EVENT.DRAG_LYT_POP));
			Assert.False(UIParams.IsTouchEvent(UI_EVENT.CLOSE));
			Assert.False(UIParams.IsTouchEvent(UI_EVENT.READY));
		}
	}
}
