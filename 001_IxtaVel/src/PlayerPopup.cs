/*
 * Shows a menu of friend and block-list actions for one player, sends a confirmed action to the
 * server and reports the result. Callers set the player with SetPlayer, and optionally call
 * SetCompleteHandler and AddVisitButton, before Start runs, because Start builds the menu from
 * those fields. A confirmed action builds a request whose callback only puts a Response into a
 * synchronized queue. Update drains that queue each frame, updates the local community lists on
 * success and shows a result dialog. The dialogs lead back to the menu, to a reboot after a fatal
 * error, or to destroying the popup.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class PlayerPopup : MonoBehaviour {
    /// <summary>
    /// Holds Response objects from request callbacks until Update processes them; it is created in
    /// Awake, so it exists before any request can be sent.
    /// </summary>
    private Queue		m_resQueue;

    /// ----------------------------------------------------------------------
    // Field
    /// ----------------------------------------------------------------------

    private UIController     m_ctrl;

    private uint             m_playerID;
    private string           m_playerName;
    /// <summary>
    /// Set only by SetPlayer and read by ShowDialog to decide which action buttons appear.
    /// </summary>
    private Community.PLAYER_STATUS m_playerStatus;
    public delegate void CompleteHandler();
    /// <summary>
    /// Invoked only after the user taps OK on the success dialog, just before the popup destroys
    /// itself; errors, cancels and the visit action never call it.
    /// </summary>
    CompleteHandler          m_complete;
	/// <summary>
	/// Set by AddVisitButton; when true, ShowDialog adds a visit button as the last menu entry.
	/// </summary>
	bool					m_visit = false;

    /// ----------------------------------------------------------------------
    // Property
    /// ----------------------------------------------------------------------

    private UIController Controller {
        get {
            // Finds the UIController on the HUDCamera/Root object the first time it is needed and
            // caches it; if no such object exists, Find returns null and the GetComponent call
            // throws.
            if( m_ctrl == null ) {
                GameObject root = GameObject.Find( "HUDCamera/Root");
                m_ctrl = root.GetComponent<UIController>();
            }
            return m_ctrl;
        }
    }

    /// ----------------------------------------------------------------------
    // functions
    /// ----------------------------------------------------------------------

    public void SetPlayer( uint player_id, string player_name, Community.PLAYER_STATUS player_status ) {
        // Only stores the values; the menu reads them when Start calls ShowDialog, so call this
        // before the first frame after the popup is instantiated.
        m_playerID     = player_id;
        m_playerName   = player_name;
        m_playerStatus = player_status;
    }

    public void SetCompleteHandler( CompleteHandler complete ) {
        m_complete = complete;
    }

    public void AddVisitButton() {
		// To affect the first menu this must be called before Start; later calls show up only when
		// the menu is rebuilt, for example after the profile closes or the user answers No.
		m_visit = true;
	}

    public void Hide() {
        // Unity destroys the object at the end of the frame; after that Update no longer runs, so
        // anything still in m_resQueue is never processed.
        Destroy( this.gameObject );
    }

    /// ----------------------------------------------------------------------
    // MonoBehaviour Functions
    /// ----------------------------------------------------------------------

    private void Awake() {
		
		// Queue.Synchronized wraps the queue so that each Enqueue and Dequeue takes a lock on it.
		m_resQueue = Queue.Synchronized(new Queue());
    }

    private void Start() {
        // Builds the first menu from the fields that were set before this frame.
        ShowDialog();
    }

    private void Update() {
        // Polls for request results every frame, so list updates and result dialogs run here
        // rather than inside the network callbacks.
        ExecResponse();
    }

    /// ----------------------------------------------------------------------
    // Event Handler
    /// ----------------------------------------------------------------------

    private void ProfileMenuHandler( MenuBase sender, Menu.EVENT menu_event, object arg ) {
        // Returns to the action menu when the profile menu opened from it closes; every other
        // event is ignored.
        switch( menu_event ) {
        case Menu.EVENT.CLOSE:
            ShowDialog();
            break;
        }
    }

    /// ----------------------------------------------------------------------
    // Private Functions
    /// ----------------------------------------------------------------------

    private void ShowDialog() {
        // Rebuilds the button list from scratch on every call, so it reflects the current m_visit.
        // The profile button always comes first and the visit button always comes last. For
        // example, FRIEND_PENDING with m_visit set gives profile, approve, deny, visit. A status
        // with no case below gets only the profile button, plus visit if m_visit is set.
        List<MultiButtonParam> button_menu = new List<MultiButtonParam>();
        Community.PLAYER_STATUS stat = m_playerStatus;

        MultiButtonParam param = new MultiButtonParam();
        param.text  = TextResource.GetText( 2293763u );
        param.ui_event = UI_EVENT.TAP_FRIEND_PROFILE;
        button_menu.Add( param );

        switch( stat ) {
        case Community.PLAYER_STATUS.FRIEND:
            param = new MultiButtonParam();
            param.text  = TextResource.GetText( 2293768u );
            param.ui_event = UI_EVENT.TAP_FRIEND_REMOVE;
            button_menu.Add( param );
            break;

        case Community.PLAYER_STATUS.FRIEND_ENTRY:
            param = new MultiButtonParam();
            param.text  = TextResource.GetText( 2293767u );
            param.ui_event = UI_EVENT.TAP_FRIEND_CANCEL;
            button_menu.Add( param );
            break;

        case Community.PLAYER_STATUS.FRIEND_PENDING:
            param = new MultiButtonParam();
            param.text  = TextResource.GetText( 2293765u );
            param.ui_event = UI_EVENT.TAP_FRIEND_APPROVE;
            button_menu.Add( param );

            param = new MultiButtonParam();
            param.text  = TextResource.GetText( 2293766u );
            param.ui_event = UI_EVENT.TAP_FRIEND_DENY;
            button_menu.Add( param );
            break;

        case Community.PLAYER_STATUS.BLACK:
            param = new MultiButtonParam();
            param.text  = TextResource.GetText( 2293770u );
            param.ui_event = UI_EVENT.TAP_FRIEND_BLACK_REMOVE;
            button_menu.Add( param );
            break;

        case Community.PLAYER_STATUS.NONE:
            param = new MultiButtonParam();
            param.text  = TextResource.GetText( 2293764u );
            param.ui_event = UI_EVENT.TAP_FRIEND_SEND;
            button_menu.Add( param );

            param = new MultiButtonParam();
            param.text  = TextResource.GetText( 2293769u );
            param.ui_event = UI_EVENT.TAP_FRIEND_BLACK_ADD;
            button_menu.Add( param );
            break;
        }
		

		if( m_visit ) {
			param = new MultiButtonParam();
	        param.text  = TextResource.GetText( 2293771u );
	        param.ui_event = UI_EVENT.TAP_FRIEND_VISIT;
	        button_menu.Add( param );
		}

        // MultiButtonHandler switches on the ui_event values set above.
        Controller.ShowDialogMultiButton(
            button_menu.ToArray(),
            new UIHandler( MultiButtonHandler ),
            null
        );
    }

    private void MultiButtonHandler( object sender, UI_EVENT ui_event, object arg ) {
        // Friend and block-list actions only open a yes/no confirmation here. Each passes the
        // tapped event as the dialog's arg so that ConfirmDialogHandler knows which request to
        // send; nothing reaches the server until the user taps Yes.
        switch( ui_event ) {
        case UI_EVENT.TAP_FRIEND_PROFILE:
            // The current menu is stacked before the profile menu opens; ProfileMenuHandler
            // redisplays this button menu when the profile closes.
            RestaurantManager.Instance.Menus.StackCurrentMenu();
            RestaurantManager.Instance.Menus.ShowPlayerProfileMenu(
                m_playerID,
                new Menu.Handler( ProfileMenuHandler )
            );
            break;

        case UI_EVENT.TAP_FRIEND_REMOVE:
            Controller.ShowDialogYesNo(
                Dialog.TYPE.NORMAL,
                TextResource.GetText( 2097168u ),
                new UIHandler( ConfirmDialogHandler ),
                ui_event,
                Dialog.ALIGN.DEFAULT
            );
            break;

        case UI_EVENT.TAP_FRIEND_APPROVE:
            Controller.ShowDialogYesNo(
                Dialog.TYPE.NORMAL,
                TextResource.GetText( 2097169u ),
                new UIHandler( ConfirmDialogHandler ),
                ui_event,
                Dialog.ALIGN.DEFAULT
            );
            break;

        case UI_EVENT.TAP_FRIEND_DENY:
            Controller.ShowDialogYesNo(
                Dialog.TYPE.NORMAL,
                TextResource.GetText( 2097170u ),
                new UIHandler( ConfirmDialogHandler ),
                ui_event,
                Dialog.ALIGN.DEFAULT
            );
            break;

        case UI_EVENT.TAP_FRIEND_CANCEL:
            Controller.ShowDialogYesNo(
                Dialog.TYPE.NORMAL,
                TextResource.GetText( 2097171u ),
                new UIHandler( ConfirmDialogHandler ),
                ui_event,
                Dialog.ALIGN.DEFAULT
            );
            break;

        case UI_EVENT.TAP_FRIEND_SEND:
            Controller.ShowDialogYesNo(
                Dialog.TYPE.NORMAL,
                TextResource.GetText( 2097166u ),
                new UIHandler( ConfirmDialogHandler ),
                ui_event,
                Dialog.ALIGN.DEFAULT
            );
            break;

        case UI_EVENT.TAP_FRIEND_BLACK_ADD:
            Controller.ShowDialogYesNo(
                Dialog.TYPE.NORMAL,
                TextResource.GetText( 2097172u ),
                new UIHandler( ConfirmDialogHandler ),
                ui_event,
                Dialog.ALIGN.DEFAULT
            );
            break;

        case UI_EVENT.TAP_FRIEND_BLACK_REMOVE:
            Controller.ShowDialogYesNo(
                Dialog.TYPE.NORMAL,
                TextResource.GetText( 2097174u ),
                new UIHandler( ConfirmDialogHandler ),
                ui_event,
                Dialog.ALIGN.DEFAULT
            );
            break;

		case UI_EVENT.TAP_FRIEND_VISIT:
            // Sends the visit request and destroys the popup without waiting for a result, so no
            // response for this action passes through m_resQueue.
            RestaurantManager.Instance.VisitShopRequest( m_playerID ); 

				Hide();
			break;
			
        case UI_EVENT.TAP_OK:
            Hide();
            break;
        }
    }

    private void ConfirmDialogHandler( object sender, UI_EVENT ui_event, object arg ) {
        switch( ui_event ) {
        case UI_EVENT.TAP_YES:
            {
                RequestData request = null;
                // The request is built in steps on req_id: it is opened here, filled by AddRequest
                // and SetCallback, closed by FinishCreateRequest and then handed to
                // HttpRequestManager. Every action sends the same peer_uid parameter holding the
                // player ID; only the command and the callback differ.
                int req_id = CommunicateManager.StartCreateRequest();
                Dictionary<string, object> param = new Dictionary<string, object>();
                param.Add( "peer_uid", m_playerID );

                // arg carries the UI_EVENT that MultiButtonHandler gave to ShowDialogYesNo, and it
                // selects the command and its callback.
                switch( (UI_EVENT)arg ) {
                case UI_EVENT.TAP_FRIEND_REMOVE:
                    CommunicateManager.AddRequest( req_id, IxtaVel.Communicate.RELEASE_FRIEND_LIST, param );
                    CommunicateManager.SetCallback( req_id, new CommunicateManager.ReleaseFriendListCallback( FriendListReleaseHandler ) );
                    break;

                case UI_EVENT.TAP_FRIEND_APPROVE:
                    CommunicateManager.AddRequest( req_id, IxtaVel.Communicate.APPROVAL_FRIEND_PENDING, param );
                    CommunicateManager.SetCallback( req_id, new CommunicateManager.ApprovalFriendPendingCallback( FriendApproveHandler ) );
                    break;

                case UI_EVENT.TAP_FRIEND_DENY:
                    CommunicateManager.AddRequest( req_id, IxtaVel.Communicate.REJECTION_FRIEND_PENDING, param );
                    CommunicateManager.SetCallback( req_id, new CommunicateManager.RejectionFriendPendingCallback( FriendRejectHandler ) );
                    break;

                case UI_EVENT.TAP_FRIEND_CANCEL:
                    CommunicateManager.AddRequest( req_id, IxtaVel.Communicate.CANCEL_FRIEND_ENTRY, param );
                    CommunicateManager.SetCallback( req_id, new CommunicateManager.CancelFriendEntryCallback( FriendCancelHandler ) );
                    break;

                case UI_EVENT.TAP_FRIEND_SEND:
                    CommunicateManager.AddRequest( req_id, IxtaVel.Communicate.PETITION_FRIEND_ENTRY, param );
                    CommunicateManager.SetCallback( req_id, new CommunicateManager.PetitionFriendEntryCallback( FriendEntryHandler ) );
                    break;

                case UI_EVENT.TAP_FRIEND_BLACK_ADD:
                    CommunicateManager.AddRequest( req_id, IxtaVel.Communicate.ADD_BLACK_LIST, param );
                    CommunicateManager.SetCallback( req_id, new CommunicateManager.AddBlackListCallback( BlackListAddHandler ) );
                    break;

                case UI_EVENT.TAP_FRIEND_BLACK_REMOVE:
                    CommunicateManager.AddRequest( req_id, IxtaVel.Communicate.RELEASE_BLACK_LIST, param );
                    CommunicateManager.SetCallback( req_id, new CommunicateManager.ReleaseBlackListCallback( BlackListReleaseHandler ) );
                    break;
                }

                request = CommunicateManager.FinishCreateRequest( req_id, false );
                HttpRequestManager.AddRequest( request );
            }
            break;

        case UI_EVENT.TAP_NO:
            // Answering No returns to the action menu instead of closing the popup.
            ShowDialog();
            break;
        }
    }

    /// <summary>
    /// Each of these callbacks only tags the error code with its request type and queues it; all
    /// handling waits until ExecResponse runs in Update.
    /// </summary>
    private void FriendListReleaseHandler( uint error ) {
        EnqueueResponse( RequestData.TYPE.FRIENDLIST_RELEASE, error );
    }

    private void FriendApproveHandler( uint error ) {
        EnqueueResponse( RequestData.TYPE.FRIEND_APPROVAL, error );
    }

    private void FriendRejectHandler( uint error ) {
        EnqueueResponse( RequestData.TYPE.FRIEND_REJECT, error );
    }

    private void FriendCancelHandler( uint error ) {
        EnqueueResponse( RequestData.TYPE.FRIEND_CANCEL, error );
    }

    private void FriendEntryHandler( uint error ) {
        EnqueueResponse( RequestData.TYPE.FRIEND_ENTRY, error );
    }

    private void BlackListAddHandler( uint error ) {
        EnqueueResponse( RequestData.TYPE.BLACKLIST_ADD, error );
    }

    private void BlackListReleaseHandler( uint error ) {
        EnqueueResponse( RequestData.TYPE.BLACKLIST_RELEASE, error );
    }

	//レスポンスリストにデータ突っ込んでるはず
	private void EnqueueResponse( RequestData.TYPE req_type, uint error ) {
        Response res = new Response();
        res.type  = req_type;
        res.error = error;
        m_resQueue.Enqueue( res );
    }

    private void ExecResponse() {
        // Counts down from the queue size seen on entry, so responses queued during this loop wait
        // for the next frame instead of extending it.
        for( int i = m_resQueue.Count; i > 0; i-- ) {
	        Response res = m_resQueue.Dequeue() as Response;
			// The raw code is cast to HTTP_ERROR, and 0 means success.
			NetCore.HTTP_ERROR httpError = (NetCore.HTTP_ERROR)res.error;
			
            if( httpError == 0) { //成功なら
                string text = null;
                // Each success case picks its message and repeats the server change in
                // CommunityWork's local lists. For example, FRIEND_APPROVAL adds the player as a
                // friend and removes them from both the pending list and the entry list.
                switch( res.type ) {

                case RequestData.TYPE.FRIENDLIST_RELEASE:
                    text = TextResource.GetText( 2097177u );
                    CommunityWork.RemoveFriendList( m_playerID );
                    break;

                case RequestData.TYPE.FRIEND_APPROVAL:
                    text = TextResource.GetText( 2097178u );
                    CommunityWork.AddFriendList( m_playerID, m_playerName );
                    CommunityWork.RemoveFriendPendingList( m_playerID );
                    CommunityWork.RemoveFriendEntryList( m_playerID );
                    break;

                case RequestData.TYPE.FRIEND_REJECT:
                    text = TextResource.GetText( 2097179u );
                    CommunityWork.RemoveFriendPendingList( m_playerID );
                    break;

                case RequestData.TYPE.FRIEND_CANCEL:
                    text = TextResource.GetText( 2097180u );
                    CommunityWork.RemoveFriendEntryList( m_playerID );
                    break;

                case RequestData.TYPE.FRIEND_ENTRY:
                    text = TextResource.GetText( 2097167u );
                    CommunityWork.AddFriendEntryList( m_playerID, m_playerName );
                    break;

                case RequestData.TYPE.BLACKLIST_ADD:
                    text = TextResource.GetText( 2097173u );
                    CommunityWork.AddBlackList( m_playerID, m_playerName );
                    break;

                case RequestData.TYPE.BLACKLIST_RELEASE:
                    text = TextResource.GetText( 2097181u );
                    CommunityWork.RemoveBlackList( m_playerID );
                    break;
                }

                CommunityWork.UpdatePlayerListStatus();

                // Tapping OK here calls the complete handler and destroys the popup, so a success
                // always ends the popup.
                Controller.ShowDialogOK(
                    Dialog.TYPE.NORMAL,
                    text,
                    new UIHandler( CompleteDialogHandler ),
                    null,
                    Dialog.ALIGN.DEFAULT
                );
            } else {	// エラーが出たとき
	            // The manager's error is cleared before the result is reported. NetworkManager
	            // decides whether the error is fatal, but the friend and block-list errors listed
	            // below are forced non-fatal, so they return to the menu instead of rebooting.
	            HttpRequestManager.ClearError();
				//通信断だと、再起動が必要
				bool fatal = NetworkManager.IsFatalError( res.error );
					
            	if(httpError == NetCore.HTTP_ERROR.ERROR_FRIEND_ONESELF || 
               		httpError == NetCore.HTTP_ERROR.ERROR_FRIEND_NO_PEER || httpError == NetCore.HTTP_ERROR.ERROR_FRIEND_OVER_NUM || 
               		httpError == NetCore.HTTP_ERROR.ERROR_FRIEND_REGISTERED_USER || httpError == NetCore.HTTP_ERROR.ERROR_FRIEND_BLACK_USER || 
               		httpError == NetCore.HTTP_ERROR.ERROR_FRIEND_ENTRY_USER || httpError == NetCore.HTTP_ERROR.ERROR_FRIEND_PENDING_OVER_NUM ||
               		httpError == NetCore.HTTP_ERROR.ERROR_BLACK_ONESELF || httpError == NetCore.HTTP_ERROR.ERROR_BLACK_NO_PEER || 
               		httpError == NetCore.HTTP_ERROR.ERROR_BLACK_OVER_NUM || httpError == NetCore.HTTP_ERROR.ERROR_BLACK_REGISTERED_USER ||
               		httpError == NetCore.HTTP_ERROR.ERROR_BLACK_FRIEND_USER || httpError == NetCore.HTTP_ERROR.ERROR_BLACK_FRIEND_ENTRY_USER) { //フレンドブラックの致命的ではないエラーは再起動いらない。
					fatal = false;
				}
                // A user cancel skips the error dialog and goes straight back to the menu.
                if( httpError == NetCore.HTTP_ERROR.ERROR_USER_CANCEL ) {
                    ShowDialog();
                } else {
                    // fatal is passed twice: once as a dialog setting and once as the arg that
                    // ErrorDialogHandler reads to choose between a reboot and the menu.
                    Controller.ShowErrorDialog( httpError,
                                                fatal,
                                                new UIHandler( ErrorDialogHandler ),
                                                fatal
                                               );
                }
            }
        }
    }

    private void CompleteDialogHandler( object sender, UI_EVENT ui_event, object arg ) {
        switch( ui_event ) {
        case UI_EVENT.TAP_OK:
            if( m_complete != null ) m_complete();
            Hide();
            break;
        }
    }

    private void ErrorDialogHandler( object sender, UI_EVENT ui_event, object arg ) {
        // arg is the fatal flag passed by ExecResponse. If it is true, OK reboots the game; if it
        // is false, OK returns to the action menu.
        bool fatal = (bool)arg;

        switch( ui_event ) {
        case UI_EVENT.TAP_OK:
            if( fatal ) {
                RestaurantManager.Instance.Reboot();
            } else {
                ShowDialog();
            }
            break;
        }
    }

	/// <summary>
	/// Holds one queued request result. type selects the success message and the list update, and
	/// error is the raw code that ExecResponse casts to HTTP_ERROR.
	/// </summary>
	private class Response {
		public object obj {get; set;}
		public uint	error {get; set;}
		public RequestData.TYPE type {get; set;}
	}

	


}
