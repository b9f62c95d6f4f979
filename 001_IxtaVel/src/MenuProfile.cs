/*
 * Shows a player's profile screen and lets the local player edit their name, shop name and four
 * comment texts. Show builds a MenuProfileModel, either from the player's own data or for another
 * player, and passes it to a view created on first use. View events either switch tabs or open a
 * text-input dialog. The dialog carries the request type as its argument, and on confirmation
 * RequestChangeProfile sends the request, waits on HttpRequestManager, and on success writes
 * UserData and the model before refreshing the view. Closing always runs the view's Hide, then its
 * CLOSE event, which destroys the view and notifies the owner.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// プロフィールメニュー（自分／他のプレイヤー）。MenuProfileViewを出し、閉じたらCLOSEを通知する。
/// 自分の名前・店名・ひとことの編集は入力ダイアログから送り、成功したらユーザーデータと表示を更新する。
/// </summary>
public class MenuProfile : MenuBase
{
	public enum TYPE
	{
		MINE,
		OTHERS,
	}

	public class Params
	{
		public TYPE type;
		public uint player_id;
	}

	// 入力できる最大文字数（ReqChangeProfileDataの検査と同じ）
	private const int USER_NAME_MAX_LENGTH = 32;
	private const int TEXT_MAX_LENGTH = 64;

	private MenuProfileView m_view;
	private MenuProfileModel m_model;

	public override void Show(object param)
	{
		base.Show(param);
		// A null or non-Params argument falls back to a default Params, so the first enum member
		// MINE and player_id 0 are used.
		Params prm = param as Params;
		if (prm == null) {
			prm = new Params();
		}
		MenuProfileModel model = (prm.type == TYPE.MINE) ? MenuProfileModel.CreateMine() : MenuProfileModel.CreateOthers(prm.player_id);
		m_model = model;

		if (m_view == null) {
			// The menu type is chosen only when the view is created; a view that is still alive is
			// reused and only given the new model.
			Menu.TYPE menu_type = (prm.type == TYPE.MINE) ? Menu.TYPE.MY_PROFILE : Menu.TYPE.USER_PROFILE;
			m_view = Controller.CreateMenuView<MenuProfileView>(menu_type, ViewEventHandler, null);
		}
		if (m_view != null) {
			m_view.Show(model);
		}
	}

	public override void Hide()
	{
		if (m_view != null) {
			m_view.Hide();
		}
	}

	public override void OnPushBack()
	{
		if (m_view != null) {
			// Back is routed through TAP_CLOSE so it follows the same hide-then-CLOSE path as the
			// close button.
			m_view.NotifyUIEvent(UI_EVENT.TAP_CLOSE);
		}
	}

	private void ViewEventHandler(object sender, UI_EVENT ui_event, object arg)
	{
		switch (ui_event) {
		case UI_EVENT.TAP_CLOSE:
			m_view.Hide();
			break;

		case UI_EVENT.CLOSE:
			// ビューは閉じ終わったら破棄し、次に開くときに作り直す
			Object.Destroy(m_view.gameObject);
			m_view = null;
			IsDestroyable = true;
			NotifyMenuEvent(Menu.EVENT.CLOSE);
			break;

		case UI_EVENT.TAP_TAB_PROF_PROFILE:
			m_view.SetTab(Menu.CATEGORY.PROF_PROFILE);
			break;
		case UI_EVENT.TAP_TAB_PROF_WORDS:
			m_view.SetTab(Menu.CATEGORY.PROF_WORDS);
			break;
		case UI_EVENT.TAP_TAB_PROF_TREASURE:
			m_view.SetTab(Menu.CATEGORY.PROF_TREASURE);
			break;

		case UI_EVENT.TAP_PROF_EDIT_USER_NAME:
			// Each edit opens the dialog prefilled with the current value from UserData; the user
			// name allows 32 characters, the other fields 64.
			ShowEditor(RequestData.TYPE.CHANGE_USERNAME, TextRes.TEXT_ID.TXT_UI_PROFILE_EDIT_NAME, USER_NAME_MAX_LENGTH, UserData.GetUserName());
			break;
		case UI_EVENT.TAP_PROF_EDIT_SHOP_NAME:
			ShowEditor(RequestData.TYPE.CHANGE_SHOPNAME, TextRes.TEXT_ID.TXT_UI_PROFILE_EDIT_SHOPNAME, TEXT_MAX_LENGTH, UserData.GetShopName());
			break;
		case UI_EVENT.TAP_PROF_EDIT_HELLO_COMMENT:
			ShowEditor(RequestData.TYPE.CHANGE_COMMENT_HELLO, TextRes.TEXT_ID.TXT_UI_MYCOMMENT_EDIT, TEXT_MAX_LENGTH, UserData.GetHelloComment());
			break;
		case UI_EVENT.TAP_PROF_EDIT_EAT_COMMENT:
			ShowEditor(RequestData.TYPE.CHANGE_COMMENT_EAT, TextRes.TEXT_ID.TXT_UI_MYCOMMENT_EDIT, TEXT_MAX_LENGTH, UserData.GetEatComment());
			break;
		case UI_EVENT.TAP_PROF_EDIT_WELCOME_COMMENT:
			ShowEditor(RequestData.TYPE.CHANGE_COMMENT_WELCOME, TextRes.TEXT_ID.TXT_UI_MYCOMMENT_EDIT, TEXT_MAX_LENGTH, UserData.GetWelcomeComment());
			break;
		case UI_EVENT.TAP_PROF_EDIT_GOODBYE_COMMENT:
			ShowEditor(RequestData.TYPE.CHANGE_COMMENT_GOODBY, TextRes.TEXT_ID.TXT_UI_MYCOMMENT_EDIT, TEXT_MAX_LENGTH, UserData.GetGoodbyeComment());
			break;
		}
	}

	/// <summary>
	/// 入力ダイアログを表示する。ダイアログの引数は送るリクエストの種類
	/// </summary>
	private void ShowEditor(RequestData.TYPE type, TextRes.TEXT_ID title, int max_length, string text)
	{
		EditorParam param = new EditorParam();
		param.default_text = text;
		param.max_length = max_length;
		param.keyboard_type = Dialog.KEYBOARD_TYPE.DEFAULT;
		// The request type is passed as the dialog argument and comes back as arg in
		// EditorListener, which casts it back to RequestData.TYPE.
		Controller.ShowDialogEditor(TextResource.GetText((uint)title), param, EditorListener, type);
	}

	private void EditorListener(object sender, UI_EVENT ui_event, object arg)
	{
		if (ui_event != UI_EVENT.TAP_YES) {
			return;
		}
		// 空の入力は送らない
		string text = StringUtil.ToValidString((sender as DialogView).Content);
		if (!string.IsNullOrEmpty(text)) {
			StartCoroutine(RequestChangeProfile((RequestData.TYPE)arg, text));
		}
	}

	/// <summary>
	/// 変更を送り、成功したらユーザーデータと表示を更新する
	/// </summary>
	private IEnumerator RequestChangeProfile(RequestData.TYPE type, string text)
	{
		RequestData request = new RequestData(type);
		request.SetParam(text);
		HttpRequestManager.AddRequest(request);

		// リクエスト開始待ち
		while (!HttpRequestManager.IsStarted(request.ID)) {
			yield return 0;
		}
		// リクエストビジー待ち
		while (HttpRequestManager.IsBusy()) {
			yield return 0;
		}

		if (HttpRequestManager.IsError()) {
			uint error = HttpRequestManager.GetErrorCode();
			// The error is cleared before the dialog opens so the next request does not see it;
			// fatal is also passed as the dialog argument for ErrorDialogHandler.
			HttpRequestManager.ClearError();
			bool fatal = NetworkManager.IsFatalError(error);
			Controller.ShowErrorDialog((NetCore.HTTP_ERROR)error, fatal, ErrorDialogHandler, fatal);
			yield break;
		}

		switch (type) {
		case RequestData.TYPE.CHANGE_USERNAME:
			UserData.SetUserName(text);
			// ProfileData only has fields for the user name, shop name and hello comment, so the
			// other comments update UserData alone.
			m_model.Profile.user_name = text;
			break;
		case RequestData.TYPE.CHANGE_SHOPNAME:
			UserData.SetShopName(text);
			m_model.Profile.shop_name = text;
			break;
		case RequestData.TYPE.CHANGE_COMMENT_HELLO:
			UserData.SetHelloComment(text);
			m_model.Profile.hello_comment = text;
			break;
		case RequestData.TYPE.CHANGE_COMMENT_EAT:
			UserData.SetEatComment(text);
			break;
		case RequestData.TYPE.CHANGE_COMMENT_WELCOME:
			UserData.SetWelcomeComment(text);
			break;
		case RequestData.TYPE.CHANGE_COMMENT_GOODBY:
			UserData.SetGoodbyeComment(text);
			break;
		}
		// 閉じていなければ今のタブを作り直す
		if (m_view != null) {
			m_view.UpdateList();
		}
	}

	/// <summary>
	/// エラーダイアログ。致命的なら再起動
	/// </summary>
	private void ErrorDialogHandler(object sender, UI_EVENT ui_event, object arg)
	{
		// arg is the fatal flag given when the dialog was shown; the game reboots only when OK is
		// tapped on a fatal error.
		if (ui_event == UI_EVENT.TAP_OK && (bool)arg) {
			RestaurantManager.Instance.Reboot();
		}
	}
}
