/*
 * Shows a popup of actions for another player, built from the friend status and shop-visit flag
 * passed to Show, and carries out the chosen action. Each action that changes the relationship
 * first asks for yes/no confirmation, then sends a server request whose completion callback only
 * enqueues a Response. Update drains that queue on the menu's own frame loop. On success it
 * updates the local CommunityWork lists and shows a completion dialog that closes the menu; on
 * failure it either reboots or returns to the action dialog. Choosing the profile opens a child
 * MenuProfile, and closing it brings the action dialog back.
 */
using System.Collections;
using System.Collections.Generic;
using IxtaVel;

/// <summary>
/// プレイヤー会話ポップアップメニュー.
/// </summary>
public class MenuPlayerPopup : MenuBase
{
	/// <summary>引数の構造体</summary>
	public class Param
	{
		/// <summary>プレイヤーID</summary>
		public uint			player_id;
		/// <summary>プレイヤー名</summary>
		public string		player_name;
		/// <summary>プレイヤーの現在のフレンド状態</summary>
		public Community.PLAYER_STATUS	player_status;
		/// <summary>店に行けるかどうか</summary>
		public bool			visit;
	}

	/// <summary>レスポンス管理用</summary>
	private class Response
	{
		/// <summary>レスポンス</summary>
		public object				obj		{ get; set; }
		/// <summary>エラーコード</summary>
		public uint					error	{ get; set; }
		/// <summary>通信タイプ</summary>
		public RequestData.TYPE		type	{ get; set; }
	}

	/*====================================================
	 * メンバ変数
	 *==================================================*/
	/// <summary>レスポンス受け渡しキュー</summary>
	private Queue					m_resQueue = null;
	/// <summary>プレイヤーID</summary>
	private uint					m_playerID = 0;
	/// <summary>プレイヤー名</summary>
	private string					m_playerName = null;
	/// <summary>プレイヤーの現在のフレンド状態</summary>
	private Community.PLAYER_STATUS	m_playerStatus = Community.PLAYER_STATUS.NONE;
	/// <summary>店に行けるかどうか</summary>
	private bool					m_visit = false;
	/// <summary>プロフィールメニュー</summary>
	private MenuProfile				m_profile_menu = null;


	/*====================================================
	 * public function
	 *==================================================*/
	/// <summary>
	/// メニュー表示処理
	///		タイトルで使うのでpublic
	/// </summary>
	public override void Show( object param )
	{
		Param prm = param as Param;
		// The as-cast yields null for a missing or wrong-typed argument, and in that case the
		// popup closes at once instead of building a dialog.
		if ( prm == null ) {
			Hide();
			return;
		}

		// パラメーター保存
		m_playerID		= prm.player_id;
		// The status and visit flag decide which buttons ShowDialog builds; the name is used only
		// when a successful result adds the player to a local list.
		m_playerName	= prm.player_name;
		m_playerStatus	= prm.player_status;
		m_visit			= prm.visit;

		// ダイアログ
		ShowDialog();
	}

	/// <summary>
	/// メニュー非表示処理
	///		タイトルから呼ばれるのでpublic
	/// </summary>
	public override void Hide()
	{
		// The destroyable flag is set before CLOSE is sent, so the menu is already marked for
		// removal when listeners react to the close.
		IsDestroyable = true;
		NotifyMenuEvent( Menu.EVENT.CLOSE );
	}

	/// <summary>
	/// 戻るボタン押下処理
	/// </summary>
	public override void OnPushBack()
	{
		// Back is forwarded only while the profile child is open; with no child, the back button
		// does nothing here.
		if ( null != m_profile_menu ) {
			m_profile_menu.OnPushBack();
		}
	}


	/*====================================================
	 * unity
	 *==================================================*/
	private void Awake()
	{
		// キュー作成
		m_resQueue = Queue.Synchronized( new Queue() );
	}

	/// <summary>
	/// Queued network results are handled here, so dialogs and list changes happen on the frame
	/// loop rather than inside the request callbacks.
	/// </summary>
	private void Update()
	{
		ExecResponse();
	}


	/*====================================================
	 * 内部オブジェクトのイベントハンドラ
	 *==================================================*/
	/// <summary>
	/// プロフィールメニューイベントハンドラを設定
	/// </summary>
	private void ProfileMenuHandler( MenuBase sender, Menu.EVENT menu_event, object arg )
	{
		// Only CLOSE is acted on; other events from the profile menu are ignored.
		switch ( menu_event ) {
		case Menu.EVENT.CLOSE:
			 // Destroying the child and clearing the reference also stops OnPushBack from
			 // forwarding to it; the action dialog is then rebuilt so the player returns to the
			 // same list of actions.
			 DestroyChildMenu( m_profile_menu );
			 m_profile_menu = null;
			 NotifyMenuEvent( Menu.EVENT.POPUP_PROFILE_MENU_HIDE );

			 // もどる
			 ShowDialog();
			break;
		}
	}

	/// <summary>
	/// ダイアログ表示
	/// </summary>
	private void ShowDialog()
	{
		// フレンド操作ダイアログ
		List<MultiButtonParam> btn_param = new List<MultiButtonParam>();
		
		// フレンド状態で操作を変更（他プレイヤーの場合のみ）
		Community.PLAYER_STATUS status = m_playerStatus;
		
		// プロフイール確認
		MultiButtonParam param = new MultiButtonParam();
		// The profile button is always first; action buttons follow in the order they are added
		// below.
		param.text		= TextResource.GetText( TextData.ID.MENU_FRIEND_PROFILE );
		param.ui_event	= UI_EVENT.TAP_FRIEND_PROFILE;
		btn_param.Add( param );

		// フレンド操作
		switch ( status ) {
		case Community.PLAYER_STATUS.FRIEND:
			// 管理しているお店
			param.text		= TextResource.GetText( TextData.ID.MENU_FRIEND_REMOVE );
			param.ui_event	= UI_EVENT.TAP_FRIEND_REMOVE;
			// Removing a friend is offered only while RestaurantManager reports the current shop
			// as the player's own; anywhere else a friend gets no action button besides profile
			// and, if allowed, visit.
			if ( RestaurantManager.Instance.IsMyShop ) {
				btn_param.Add( param );
			}
			break;
		case Community.PLAYER_STATUS.FRIEND_ENTRY:
			// 申請中ユーザー
			param.text		= TextResource.GetText( TextData.ID.MENU_FRIEND_ENTRY_CANCEL );
			param.ui_event	= UI_EVENT.TAP_FRIEND_CANCEL;
			btn_param.Add( param );
			break;
		// A player in this state gets two buttons, approve and deny, and each is later confirmed
		// with its own yes/no text.
		case Community.PLAYER_STATUS.FRIEND_PENDING:
			// 承認待ちユーザー
			param.text		= TextResource.GetText( TextData.ID.MENU_FRIEND_APPROVAL );
			param.ui_event	= UI_EVENT.TAP_FRIEND_APPROVE;
			btn_param.Add( param );

			param.text		= TextResource.GetText( TextData.ID.MENU_FRIEND_DENY );
			param.ui_event	= UI_EVENT.TAP_FRIEND_DENY;
			btn_param.Add( param );
			break;
		case Community.PLAYER_STATUS.BLACK:
			// ブラックユーザー
			param.text		= TextResource.GetText( TextData.ID.MENU_FRIEND_BLACK_REMOVE );
			param.ui_event	= UI_EVENT.TAP_FRIEND_BLACK_REMOVE;
			btn_param.Add( param );
			break;
		// A player with no relation can be sent a request or blacklisted; a status not listed in
		// this switch adds no action button.
		case Community.PLAYER_STATUS.NONE:
			// 未知のユーザー
			param.text		= TextResource.GetText( TextData.ID.MENU_FRIEND_ENTRY );
			param.ui_event	= UI_EVENT.TAP_FRIEND_SEND;
			btn_param.Add( param );

			param.text		= TextResource.GetText( TextData.ID.MENU_FRIEND_BLACK_ADD );
			param.ui_event	= UI_EVENT.TAP_FRIEND_BLACK_ADD;
			btn_param.Add( param );
			break;
		}

		// 相手のお店へ
		if ( m_visit ) {
			param.text		= TextResource.GetText( TextData.ID.MENU_FRIEND_VISIT );
			param.ui_event	= UI_EVENT.TAP_FRIEND_VISIT;
			btn_param.Add( param );
		}

		// MultiButtonHandler switches on each button's ui_event; for example a FRIEND_PENDING
		// player with visit allowed yields profile, approve, deny, visit.
		Controller.ShowDialogMultiButton( btn_param.ToArray(), MultiButtonHandler, null );
	}

	/// <summary>
	/// ダイアログハンドラ
	/// </summary>
	private void MultiButtonHandler( System.Object sender, UI_EVENT ui_event, object arg )
	{
		// Every action that changes the relationship goes through a yes/no dialog, which receives
		// the tapped ui_event as its argument so OnYesNoDialogHandler knows which request to send.
		switch ( ui_event )
		{
		case UI_EVENT.TAP_FRIEND_PROFILE:
			// プロフィール確認
			MenuProfile.Params param = new MenuProfile.Params();
			param.player_id	= m_playerID;
			param.type		= MenuProfile.TYPE.OTHERS;

			// The child reports back through ProfileMenuHandler, and the reference is kept so back
			// presses and the child's close can be handled.
			m_profile_menu = CreateChildMenu<MenuProfile>( ProfileMenuHandler );
			m_profile_menu.Show( param );

			// The parent is told the profile is showing; ProfileMenuHandler sends the matching
			// hide event when it closes.
			NotifyMenuEvent( Menu.EVENT.POPUP_PROFILE_MENU_SHOW );
			break;
		case UI_EVENT.TAP_FRIEND_REMOVE:
			Controller.ShowDialogYesNo
			(
				Dialog.TYPE.NORMAL,
				TextResource.GetText( TextData.ID.MENU_FRIEND_REMOVE_CONFIRM ),
				OnYesNoDialogHandler,
				ui_event
			);
			break;
		case UI_EVENT.TAP_FRIEND_APPROVE:
			Controller.ShowDialogYesNo
			(
				Dialog.TYPE.NORMAL,
				TextResource.GetText( TextData.ID.MENU_FRIEND_APPROVAL_CONFIRM ),
				OnYesNoDialogHandler,
				ui_event
			);
			break;
		case UI_EVENT.TAP_FRIEND_DENY:
			Controller.ShowDialogYesNo
			(
				Dialog.TYPE.NORMAL,
				TextResource.GetText( TextData.ID.MENU_FRIEND_DENY_CONFIRM ),
				OnYesNoDialogHandler,
				ui_event
			);
			break;
		case UI_EVENT.TAP_FRIEND_CANCEL:
			Controller.ShowDialogYesNo
			(
				Dialog.TYPE.NORMAL,
				TextResource.GetText( TextData.ID.MENU_FRIEND_ENTRY_CANCEL_CONFIRM ),
				OnYesNoDialogHandler,
				ui_event
			);
			break;
		case UI_EVENT.TAP_FRIEND_SEND:
			Controller.ShowDialogYesNo
			(
				Dialog.TYPE.NORMAL,
				TextResource.GetText( TextData.ID.MENU_FRIEND_ENTRY_CONFIRM ),
				OnYesNoDialogHandler,
				ui_event
			);
			break;
		case UI_EVENT.TAP_FRIEND_BLACK_ADD:
			Controller.ShowDialogYesNo
			(
				Dialog.TYPE.NORMAL,
				TextResource.GetText( TextData.ID.MENU_FRIEND_BLACK_ADD_CONFIRM ),
				OnYesNoDialogHandler,
				ui_event
			);
			break;
		case UI_EVENT.TAP_FRIEND_BLACK_REMOVE:
			Controller.ShowDialogYesNo
			(
				Dialog.TYPE.NORMAL,
				TextResource.GetText( TextData.ID.MENU_FRIEND_BLACK_REMOVE_CONFIRM ),
				OnYesNoDialogHandler,
				ui_event
			);
			break;
		case UI_EVENT.TAP_FRIEND_VISIT:
			// Visiting needs no confirmation, and the popup closes right after the request is
			// issued.
			RestaurantManager.Instance.VisitShopRequest( m_playerID );
			Hide();
			break;
		// OK closes the popup without sending any request.
		case UI_EVENT.TAP_OK:
			Hide();
			break;
		}
	}

	/// <summary>
	/// はいいいえダイアログハンドラ
	/// </summary>
	private void OnYesNoDialogHandler( System.Object sender, UI_EVENT ui_event, object arg )
	{
		switch ( ui_event ) {
		case UI_EVENT.TAP_YES:
			// YES
			RequestData request = null;
		
			// 通信単位でIDを振る
			int requestId = CommunicateManager.StartCreateRequest();
			Dictionary<string, object>	dicReleaseReq = new Dictionary<string, object>();
			dicReleaseReq.Add( "peer_uid", m_playerID );
			
			// arg is the ui_event boxed by MultiButtonHandler when it opened this yes/no dialog,
			// and the cast unboxes it to pick the command and its callback.
			UI_EVENT ev = (UI_EVENT)arg;
			switch ( ev ) {
			case UI_EVENT.TAP_FRIEND_REMOVE:
				// フレンド解除
				CommunicateManager.AddRequest( requestId, Communicate.RELEASE_FRIEND_LIST, dicReleaseReq );
				// Each branch pairs a server command with a callback that only records the result
				// type; the real handling happens later in ExecResponse.
				CommunicateManager.SetCallback( requestId, new CommunicateManager.ReleaseFriendListCallback( FriendListReleaseHandler ) );
				break;
			case UI_EVENT.TAP_FRIEND_APPROVE:
				// 承認
				CommunicateManager.AddRequest( requestId, Communicate.APPROVAL_FRIEND_PENDING, dicReleaseReq );
				CommunicateManager.SetCallback( requestId, new CommunicateManager.ApprovalFriendPendingCallback( FriendApproveHandler ) );
				break;
			case UI_EVENT.TAP_FRIEND_DENY:
				// 拒否
				CommunicateManager.AddRequest( requestId, Communicate.REJECTION_FRIEND_PENDING, dicReleaseReq );
				CommunicateManager.SetCallback( requestId, new CommunicateManager.RejectionFriendPendingCallback( FriendRejectHandler ) );
				break;
			case UI_EVENT.TAP_FRIEND_CANCEL:
				// キャンセル
				CommunicateManager.AddRequest( requestId, Communicate.CANCEL_FRIEND_ENTRY, dicReleaseReq );
				CommunicateManager.SetCallback( requestId, new CommunicateManager.CancelFriendEntryCallback( FriendCancelHandler ) );
				break;
			case UI_EVENT.TAP_FRIEND_SEND:
				// 申請
				CommunicateManager.AddRequest( requestId, Communicate.PETITION_FRIEND_ENTRY, dicReleaseReq );
				CommunicateManager.SetCallback( requestId, new CommunicateManager.PetitionFriendEntryCallback( FriendEntryHandler ) );
				break;
			case UI_EVENT.TAP_FRIEND_BLACK_ADD:
				// ブラック追加
				CommunicateManager.AddRequest( requestId, Communicate.ADD_BLACK_LIST, dicReleaseReq );
				CommunicateManager.SetCallback( requestId, new CommunicateManager.AddBlackListCallback( BlackListAddHandler ) );
				break;
			case UI_EVENT.TAP_FRIEND_BLACK_REMOVE:
				// ブラック解除
				CommunicateManager.AddRequest( requestId, Communicate.RELEASE_BLACK_LIST, dicReleaseReq );
				CommunicateManager.SetCallback( requestId, new CommunicateManager.ReleaseBlackListCallback( BlackListReleaseHandler ) );
				break;
			}
			// The finished request is handed to HttpRequestManager and nothing waits here; the
			// result arrives through the callback registered above.
			request = CommunicateManager.FinishCreateRequest( requestId, false );
			
			// リクエスト設定
			HttpRequestManager.AddRequest( request );

			break;
		// Declining rebuilds the action dialog with the same buttons.
		case UI_EVENT.TAP_NO:
			// NO
			ShowDialog();
			break;
		}
	}

	/// <summary>
	/// フレンドリリースハンドラ
	/// </summary>
	private void FriendListReleaseHandler( uint error )
	{
		// Each completion callback tags the error code with its request type, so ExecResponse can
		// pick the matching message and list update.
		EnqueueResponse( RequestData.TYPE.FRIENDLIST_RELEASE, error );
	}

	/// <summary>
	/// フレンド承認ハンドラ
	/// </summary>
	private void FriendApproveHandler( uint error )
	{
		EnqueueResponse( RequestData.TYPE.FRIEND_APPROVAL, error );
	}

	/// <summary>
	/// フレンド拒否ハンドラ
	/// </summary>
	private void FriendRejectHandler( uint error )
	{
		EnqueueResponse( RequestData.TYPE.FRIEND_REJECT, error );
	}

	/// <summary>
	/// フレンドキャンセルハンドラ
	/// </summary>
	private void FriendCancelHandler( uint error )
	{
		EnqueueResponse( RequestData.TYPE.FRIEND_CANCEL, error );
	}

	/// <summary>
	/// フレンド申請ハンドラ
	/// </summary>
	private void FriendEntryHandler( uint error )
	{
		EnqueueResponse( RequestData.TYPE.FRIEND_ENTRY, error );
	}

	/// <summary>
	/// ブラック追加ハンドラ
	/// </summary>
	private void BlackListAddHandler( uint error )
	{
		EnqueueResponse( RequestData.TYPE.BLACKLIST_ADD, error );
	}

	/// <summary>
	/// ブラック解除ハンドラ
	/// </summary>
	private void BlackListReleaseHandler( uint error )
	{
		EnqueueResponse( RequestData.TYPE.BLACKLIST_RELEASE, error );
	}


	/*====================================================
	 * レスポンス
	 *==================================================*/
	/// <summary>
	/// レスポンスをキューイングする
	/// </summary>
	private void EnqueueResponse( RequestData.TYPE req_type, uint error )
	{
		Response resObj = new Response();
		resObj.type  = req_type;
		resObj.error = error;
		// The queue is the Queue.Synchronized wrapper created in Awake, so an enqueue is locked
		// against the dequeues in Update.
		m_resQueue.Enqueue( resObj );
	}

	/// <summary>
	/// キューに溜まったレスポンスを処理する
	/// </summary>
	private void ExecResponse()
	{
		// コールバック
		for ( int i = m_resQueue.Count; i > 0 ; --i ) {
			// The count is read once, so only responses already queued when the loop starts are
			// handled; anything enqueued meanwhile waits for the next Update.
			Response resObj = m_resQueue.Dequeue() as Response;
			// The raw uint error is reinterpreted as the HTTP_ERROR enum, and NONE means success.
			NetCore.HTTP_ERROR cur_error = (NetCore.HTTP_ERROR)resObj.error;
			if ( cur_error == NetCore.HTTP_ERROR.NONE ) {
				string message = null;
				switch ( resObj.type ) {
				case RequestData.TYPE.FRIENDLIST_RELEASE:
					message = TextResource.GetText( TextData.ID.MENU_FRIEND_REMOVE_COMPLETED );
					// On success the local CommunityWork lists are changed to match the server
					// without refetching them.
					CommunityWork.RemoveFriendList( m_playerID );
					break;
				case RequestData.TYPE.FRIEND_APPROVAL:
					message = TextResource.GetText( TextData.ID.MENU_FRIEND_APPROVAL_COMPLETED );
					// Approval moves the player into the friend list and removes them from both
					// the pending and the entry lists.
					CommunityWork.AddFriendList( m_playerID, m_playerName );
					CommunityWork.RemoveFriendPendingList( m_playerID );
					CommunityWork.RemoveFriendEntryList( m_playerID );
					break;
				case RequestData.TYPE.FRIEND_REJECT:
					message = TextResource.GetText( TextData.ID.MENU_FRIEND_DENY_COMPLETED );
					CommunityWork.RemoveFriendPendingList( m_playerID );
					break;
				case RequestData.TYPE.FRIEND_CANCEL:
					message = TextResource.GetText( TextData.ID.MENU_FRIEND_ENTRY_CANCEL_COMPLETED );
					CommunityWork.RemoveFriendEntryList( m_playerID );
					break;
				case RequestData.TYPE.FRIEND_ENTRY:
					message = TextResource.GetText( TextData.ID.MENU_FRIEND_ENTRY_COMPLETED );
					CommunityWork.AddFriendEntryList( m_playerID, m_playerName );
					break;
				case RequestData.TYPE.BLACKLIST_ADD:
					message = TextResource.GetText( TextData.ID.MENU_FRIEND_BLACK_ADD_COMPLETED );
					CommunityWork.AddBlackList( m_playerID, m_playerName );
					break;
				case RequestData.TYPE.BLACKLIST_RELEASE:
					message = TextResource.GetText( TextData.ID.MENU_FRIEND_BLACK_REMOVE_COMPLETED );
					CommunityWork.RemoveBlackList( m_playerID );
					break;
				}

				// リストを更新
				CommunityWork.UpdatePlayerListStatus();

				// ダイアログ
				Controller.ShowDialogOK
				(
					Dialog.TYPE.NORMAL,
					message,
					CompleteDialogHandler,
					null
				);
			}
			else {
				// The manager's error state is cleared first so the handled error does not stay
				// set for later requests.
				HttpRequestManager.ClearError();
				bool bFatal = NetworkManager.IsFatalError( resObj.error );
				// These friend and blacklist rule errors are treated as non-fatal whatever
				// IsFatalError says, so they only show a message and then return to the action
				// dialog.
				if ( cur_error == NetCore.HTTP_ERROR.ERROR_FRIEND_ONESELF ||
					 cur_error == NetCore.HTTP_ERROR.ERROR_FRIEND_NO_PEER ||
					 cur_error == NetCore.HTTP_ERROR.ERROR_FRIEND_OVER_NUM ||
					 cur_error == NetCore.HTTP_ERROR.ERROR_FRIEND_REGISTERED_USER ||
					 cur_error == NetCore.HTTP_ERROR.ERROR_FRIEND_BLACK_USER ||
					 cur_error == NetCore.HTTP_ERROR.ERROR_FRIEND_ENTRY_USER ||
					 cur_error == NetCore.HTTP_ERROR.ERROR_FRIEND_PENDING_OVER_NUM ||
					 cur_error == NetCore.HTTP_ERROR.ERROR_BLACK_ONESELF ||
					 cur_error == NetCore.HTTP_ERROR.ERROR_BLACK_NO_PEER ||
					 cur_error == NetCore.HTTP_ERROR.ERROR_BLACK_OVER_NUM ||
					 cur_error == NetCore.HTTP_ERROR.ERROR_BLACK_REGISTERED_USER ||
					 cur_error == NetCore.HTTP_ERROR.ERROR_BLACK_FRIEND_USER ||
					 cur_error == NetCore.HTTP_ERROR.ERROR_BLACK_FRIEND_ENTRY_USER )
				{
					bFatal = false;
				}

				// キャンセル
				if ( cur_error == NetCore.HTTP_ERROR.ERROR_USER_CANCEL ) {
					// ダイアログを表示する
					ShowDialog();
				}
				else {
					// A user cancel skips this and reshows the action dialog directly; otherwise
					// bFatal is passed both to the dialog and as the argument that
					// ErrorDialogHandler reads back to decide on a reboot.
					Controller.ShowErrorDialog( cur_error, bFatal, ErrorDialogHandler, bFatal );
				}
			}
		}
	}
	
	/// <summary>
	/// 完了ダイアログハンドラ
	/// </summary>
	private void CompleteDialogHandler( object sender, UI_EVENT ui_event, object arg )
	{
		// On OK the parent is told a request finished before the popup closes, so it can refresh
		// its own view.
		switch ( ui_event ) {
		case UI_EVENT.TAP_OK:
			// 通信完了を通知
			NotifyMenuEvent( Menu.EVENT.POPUP_REQUEST_COMPLETED );

			// 自分を閉じる
			Hide();
			break;
		}
	}

	/// <summary>
	/// エラーダイアログハンドラ
	/// </summary>
	private void ErrorDialogHandler( object sender, UI_EVENT ui_event, object arg )
	{
		// arg is the bool boxed when ShowErrorDialog was called; fatal errors reboot through
		// RestaurantManager, and all others rebuild the action dialog.
		bool bFatal = (bool)arg;
		switch ( ui_event ) {
		case UI_EVENT.TAP_OK:	// OKボタン
			// リブート
			if ( bFatal ) {
				RestaurantManager.Instance.Reboot();
			}
			else {
				// ダイアログを再表示
				ShowDialog();
			}
			break;
		}
	}

}
