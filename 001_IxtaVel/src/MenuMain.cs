/*
 * Runs the main menu screen. The view is built lazily on first access, and its UI events go into a
 * queue that Update flushes each frame into ViewEventHandler, which sends each tap to its own
 * handler. Most handlers block touches, push this menu onto the menu stack and open another menu;
 * the quest path first waits for a download coroutine and a quest-progress check. The manual opens
 * an in-app web view, whose close callback unblocks touches and may open a registration-code menu,
 * which the back button then closes first. A CLOSE event destroys the view and marks this menu
 * destroyable.
 */
using System.Collections.Generic;
using UnityEngine;


public class MenuMain : MenuBase
{
    /// <summary>
    /// Looked up by GameObject name on the first ShowManual call and reused after that.
    /// </summary>
    private WebViewBehaviour m_webView = null;

    /// <summary>
    /// Created together with the view and null until View is first read, so every use checks it for
    /// null first.
    /// </summary>
    private UIEventQueue m_event_queue = null; // 画面からのイベントを蓄積

    private MenuMainView m_view = null;
    /// <summary>
    /// The queue is created before the view because the view's handler lambda enqueues into it.
    /// After CLOSE sets m_view to null, the next read builds a new view and a new queue, and any
    /// events left in the old queue are dropped.
    /// </summary>
    private MenuMainView View
    {
        get
        {
            if (m_view == null)
            {
                m_event_queue = new UIEventQueue(ViewEventHandler);

                m_view = Controller.CreateMenuView<MenuMainView>(
                    Menu.TYPE.MAIN,
                    (sender, ui_event, arg) => m_event_queue.Enqueue(sender, ui_event, arg),
                    null
                );
            }

            return m_view;
        }
    }

    /// <summary>
    /// View events are handled here, on a later Update than the one that raised them, not inside
    /// the view's callback.
    /// </summary>
    void Update()
    {
        if (m_event_queue != null)
        {
            m_event_queue.Flush();
        }
    }

    /// <summary>
	/// 表示
	/// </summary>
    public override void Show(object param)
    {
        View.Show();
    }

    /// <summary>
    /// 非表示
    /// </summary>
    public override void Hide()
    {
        // Touches are cleared and blocked before hiding; Show does not unblock them, so unblocking
        // is left to the callbacks of the individual handlers.
        if (m_event_queue != null)
        {
            m_event_queue.ClearTouchEvent();
            m_event_queue.BlockTouchEvent();
        }

        View.Hide(true);
    }

    /// <summary>
    /// 外部から戻る操作
    /// </summary>
    public override void OnPushBack()
    {
        // 登録コードメニューが開いていれば、その戻るボタンと同じく閉じる（送信中は閉じない）
        if (m_registrationCode != null && m_registrationCode.gameObject.activeSelf)
        {
            // Reuses the registration menu's own back handler and returns, so the main menu stays
            // open behind it.
            m_registrationCode.SendMessage("OnTappedInputBack");
            return;
        }

        // webが開かれている時・・・WebView、バックボタンで外部ブラウザ使う感じで
        if (!View.IsOpenedWebView)
        {
            // While a web view is open the back press does nothing here; otherwise it raises the
            // same event as the close button, so it reaches Hide through the queue.
            View.NotifyUIEvent(UI_EVENT.TAP_MAIN_MENU_CLOSE);
        }
    }

    /// <summary>
    /// Shared first step of the menu handlers: it drops touch events already queued and blocks new
    /// ones until UnblockTouchEvent runs. It does nothing before the view has been created.
    /// </summary>
    private void ClearAndBlockTouchEvent()
    {
        if (m_event_queue != null)
        {
            m_event_queue.ClearTouchEvent();
            m_event_queue.BlockTouchEvent();
        }
    }

    private void UnblockTouchEvent()
    {
        if (m_event_queue != null)
        {
            m_event_queue.Unblock();
        }
    }

    /// <summary>
    /// 画面からのイベント処理
    /// </summary>
    private void ViewEventHandler(object sender, UI_EVENT ui_event, object arg)
    {
        // Events not listed here are ignored.
        switch (ui_event)
        {
            case UI_EVENT.TAP_MAIN_MENU_QUEST:
                ShowQuest();
                break;

            case UI_EVENT.TAP_MAIN_MENU_ALBUM:
                ShowAlbum();
                break;

            case UI_EVENT.TAP_MAIN_MENU_PROFILE:
                ShowProfile();
                break;

            case UI_EVENT.TAP_MAIN_MENU_OPTION:
                ShowOption();
                break;

            case UI_EVENT.TAP_MAIN_MENU_BGM:
                ShowBgm();
                break;

            case UI_EVENT.TAP_MAIN_MENU_FRIEND:
                ShowFriend();
                break;

            case UI_EVENT.TAP_MAIN_MENU_BLACKLIST:
                ShowBlack();
                break;

            case UI_EVENT.TAP_MAIN_MENU_TRACKERLIST:
                ShowTrack();
                break;

            case UI_EVENT.TAP_MAIN_MENU_FRIENDCODE:
                ShowFriendCodeMenu();
                break;

            case UI_EVENT.TAP_MAIN_MENU_QUIT:
                ShowQuitDialog();
                break;

            case UI_EVENT.TAP_MAIN_MENU_MANUAL:
                ShowManual();
                break;

            case UI_EVENT.TAP_MAIN_MENU_INQUIRY:
                ShowInquiry();
                break;

            case UI_EVENT.TAP_MAIN_MENU_NOTIFICATION:
                ShowNotificationMenu();
                break;

            case UI_EVENT.TAP_MAIN_MENU_GIFTBOX:
                ShowGiftBoxMenu();
                break;

            case UI_EVENT.TAP_MAIN_MENU_PLUSPASS:
                ShowPlusPass();
                break;

            case UI_EVENT.TAP_MAIN_MENU_RECOMMEND:
                ShowRecommend();
                break;

            case UI_EVENT.TAP_MAIN_MENU_CLOSE:
                Hide();
                break;

            case UI_EVENT.CLOSE:
                if (m_view != null)
                {
                    // Destroying the view and nulling m_view makes the next View access build a
                    // fresh view and queue.
                    Object.Destroy(m_view.gameObject);
                    m_view = null;
                }
                IsDestroyable = true;

                // The menu CLOSE event is sent only when the menu system has no standby MAIN menu.
                if (!RestaurantManager.Instance.Menus.HasStandbyMenu(Menu.TYPE.MAIN))
                {
                    NotifyMenuEvent(Menu.EVENT.CLOSE);
                }
                break;
        }
    }

    private void ShowQuest()
    {
        if (m_event_queue != null)
        {
            m_event_queue.ClearTouchEvent();
            m_event_queue.BlockTouchEvent();
        }

        // Runs as a coroutine because it must wait for the download before anything else.
        StartCoroutine(showQuest());
    }

    private System.Collections.IEnumerator showQuest()
    {
        // questでイベントのスカウトメッセージ表示をここで行うので先にDLして表示。
        var notifier = new Restaurant.DlNotifier();
        yield return StartCoroutine(notifier.Run());

        // Calls the view directly rather than this class's Hide, because ShowQuest has already
        // done the touch blocking.
        View.Hide(false);

        RestaurantManager.Instance.CheckQuestProgress( delegate()
        {
            // When the check starts a challenge, the main menu is hidden and the flag is reset so
            // that a later check does not take this branch again.
            if ( RestaurantManager.Instance.FloorMaster.IsStartChallengeFromCheckQuest )
            {
                Hide();
                RestaurantManager.Instance.FloorMaster.IsStartChallengeFromCheckQuest = false;
            }
            else
            {
                // Otherwise this menu is stacked, and the stack is cleared in the quest menu's
                // callback.
                RestaurantManager.Instance.Menus.StackCurrentMenu();

                RestaurantManager.Instance.m_isTapButler = false;
                RestaurantManager.Instance.ShowQuestMenuFunc( delegate()
                {
                    RestaurantManager.Instance.Menus.ClearStack();
                }, null);
            }
        });
    }

    private void ShowAlbum()
    {
        // Each of these handlers keeps the same order: block touches, stack this menu so it can be
        // returned to, then open the target menu. Touches are not unblocked here.
        ClearAndBlockTouchEvent();

        RestaurantManager.Instance.Menus.StackCurrentMenu();
        RestaurantManager.Instance.Menus.ShowEventMenu(true);
    }

    private void ShowProfile()
    {
        ClearAndBlockTouchEvent();

        RestaurantManager.Instance.Menus.StackCurrentMenu();
        RestaurantManager.Instance.Menus.ShowMyProfileMenu();
    }

    private void ShowOption()
    {
        ClearAndBlockTouchEvent();

        RestaurantManager.Instance.Menus.StackCurrentMenu();
        RestaurantManager.Instance.Menus.ShowOptionMenu();
    }

    private void ShowBgm()
    {
        ClearAndBlockTouchEvent();

        RestaurantManager.Instance.Menus.StackCurrentMenu();
        RestaurantManager.Instance.Menus.ShowBgmMenu();
    }

    private void ShowFriend()
    {
        ClearAndBlockTouchEvent();

        RestaurantManager.Instance.Menus.StackCurrentMenu();
        RestaurantManager.Instance.Menus.ShowFriendListMenu(null, null);
    }
    private void ShowBlack()
    {
        ClearAndBlockTouchEvent();

        RestaurantManager.Instance.Menus.StackCurrentMenu();
        RestaurantManager.Instance.Menus.ShowBlackListMenu(null, null);
    }

    private void ShowTrack()
    {
        ClearAndBlockTouchEvent();

        RestaurantManager.Instance.Menus.StackCurrentMenu();
        RestaurantManager.Instance.Menus.ShowTrackListMenu(null, null);
    }

    private void ShowPlusPass()
    {
        ClearAndBlockTouchEvent();

        RestaurantManager.Instance.Menus.StackCurrentMenu();
        RestaurantManager.Instance.Menus.ShowPlusPassMenu();
    }

    private void ShowRecommend()
    {
        ClearAndBlockTouchEvent();

        RestaurantManager.Instance.Menus.StackCurrentMenu();
        RestaurantManager.Instance.Menus.ShowRecommendMenu();
    }

    private void ShowFriendCodeMenu()
    {
        ClearAndBlockTouchEvent();

        RestaurantManager.Instance.Menus.StackCurrentMenu();
        RestaurantManager.Instance.Menus.ShowInviteMenu();
    }

    //退店ダイアログ出して OKなら saveして終了
    private void ShowQuitDialog()
    {
        ClearAndBlockTouchEvent();

        string message = TextResource.GetText(2097211u);
        // On Yes, two condition checks run before Reboot. On any answer, No included, touches are
        // unblocked afterwards.
        UIHandler handler = delegate(object sender, UI_EVENT ui_event, object arg)
        {
            if (ui_event == UI_EVENT.TAP_YES)
            {
				ConditionWork.Instance.ConditionCheck( 274, 0, 0, 0 );
				ConditionWork.Instance.ConditionCheck( 275, 0, 0, 0 );
				RestaurantManager.Instance.Reboot();
            }

            UnblockTouchEvent();
        };

        Controller.ShowDialogYesNo(Dialog.TYPE.NORMAL, message, handler, null, Dialog.ALIGN.DEFAULT);
    }
    
    private void ShowNotificationMenu()
    {
        ClearAndBlockTouchEvent();

        RestaurantManager.Instance.Menus.StackCurrentMenu();
        RestaurantManager.Instance.Menus.ShowNotificationMenu();
    }

    private void ShowGiftBoxMenu()
    {
        ClearAndBlockTouchEvent();
        
        RestaurantManager.Instance.Menus.StackCurrentMenu();
        RestaurantManager.Instance.Menus.ShowGiftBoxMenu();
    }

    private void ShowManual()
    {
        ClearAndBlockTouchEvent();

        if (m_webView == null)
        {
            // Only looked up the first time; later calls reuse the cached component.
            m_webView = GameObject.Find("WebView").GetComponent<WebViewBehaviour>();
        }

        if (!View.IsOpenedWebView)
        {
            // The link URL combines the table entry, the login key and two jewel values.
            string url = StringUtil.CreateLinkPageUrl(
                IxtaVel.ReqUrlTable.Ref( IxtaVel.ReqUrlTable.URL_ID.GET_WEB_LINK ),
                UserData.GetLoginKeyString(),
                UserData.GetJewel(1),
                UserData.GetJewel(2),
                true
                );
            // The flag is set before OpenURL, so a second tap or the back button sees the web view
            // as open until WebViewCloseCb clears it.
            View.IsOpenedWebView = true;
            m_webView.OpenURL( url, WebViewCloseCb );
        }
    }

    private void ShowInquiry()
    {
        ClearAndBlockTouchEvent();

        string message = TextResource.GetText(2097190u);
        Controller.ShowDialogYesNo ( Dialog.TYPE.NORMAL, message, InquiryDialogHandler, null, Dialog.ALIGN.DEFAULT);

        // The sound plays after the dialog is requested. Touches stay blocked until
        // InquiryDialogHandler receives Yes or No.
        Sound.PlaySe("SE_SYS_TOUCH", 0f);
    }

    // P問い合わせダイアログ用コールバック
    private void InquiryDialogHandler ( object sender, UI_EVENT ui_event, object arg_obj )
    {
        string url;

        switch (ui_event)
        {
        // Yes opens the inquiry form in the external browser; the plus pass value is passed to the
        // URL builder. Events other than Yes or No leave touches blocked.
        case UI_EVENT.TAP_YES:
            url = StringUtil.CreateInquiryUrl("https://www.inquiry-portal.example/inquiry/android/olg/ja/Form", UserData.GetPlusPass());
            Application.OpenURL( url );
            UnblockTouchEvent();
            break;

        case UI_EVENT.TAP_NO:
            UnblockTouchEvent();
            break;
        }
    }


    /// <summary>
    /// Unblocks touches and yields once, so when run by StartCoroutine it ends after one frame.
    /// </summary>
    private System.Collections.IEnumerator RequestCommunicate()
    {
        UnblockTouchEvent();
        yield return 0;
    }

    private void WebViewCloseCb( uint ret )
    {
        // Runs on every close, whatever status bits are set.
        UnblockTouchEvent();
        View.IsOpenedWebView = false;

        // ページが登録コードの入力を求めて閉じたら登録コードメニューを開く
        if ((ret & (uint)WebViewBehaviour.STATUS.ENTER_INVITECODE) != 0)
        {
            ShowRegistrationCode();
        }
    }

    /// <summary>
    /// Created on first need and reused after that. OnPushBack reads activeSelf to tell whether it
    /// is showing.
    /// </summary>
    private MenuRegistrationCode m_registrationCode = null;

    private void ShowRegistrationCode()
    {
        if (m_registrationCode == null)
        {
            // Loaded from Resources, attached under the menu root and deactivated before its
            // component is taken; displaying it is left to Show.
            GameObject go = Object.Instantiate(Resources.Load("UI/Menu/MenuRegistrationCode")) as GameObject;
            GameObjectUtil.Attatch(go, Controller.MenuRoot, true);
            go.SetActive(false);
            m_registrationCode = go.GetComponent<MenuRegistrationCode>();
        }
        m_registrationCode.Show();
    }
}
