/*
 * Builds and runs the slide-in main menu panel. Show places the panel at the "Center/Right"
 * anchor, slides it in, clears every tab and hides each tab's button group. Start attaches
 * notification marks to the menu bars and buttons, and Update shows or hides them each frame from
 * RestaurantWork and ApplilinkNetwork flags. Tap handlers turn button presses into UI events and
 * sounds, and all of them are ignored while IsOpenedWebView is true. Bar handlers also record the
 * current bar in m_bar so that a repeat tap on the same bar does nothing, and DeactiveAllTabs and
 * Hide reset it.
 */
using UnityEngine;
using System;

public class MenuMainView : ViewBase
{
    enum BAR {
        NONE,
        QUEST,
        ALBUM,
        PRROFILE,
        FRIEND,
        OPTION,
        HELP,
        MESSAGE,
        PLUSPASS,
        RECOMMEND,
    }

    [SerializeField] private UIPanel m_rootPanel;
    [SerializeField] private UnityEngine.Object m_prefabNotificationMark = null;

    private UIPanelTab[] m_tabs = null;
    private string m_RequestId = null;
    /// <summary>
    /// The bar tapped last. Bar tap handlers return early when it already equals their bar, so a
    /// second tap sends no event and plays no sound until DeactiveAllTabs or Hide resets it to
    /// NONE.
    /// </summary>
    private BAR m_bar = BAR.NONE;
    private WebViewBehaviour m_webView = null;
    private NotificationMark m_markBarAlbum = null;
    private NotificationMark m_markBarQuest = null;
    private NotificationMark m_markBarProfile = null;
    private NotificationMark m_markBarFriend = null;
    private NotificationMark m_markBarMessage = null;
    private NotificationMark m_markBarRecommend = null;
    private NotificationMark m_markBtnFriend = null;
    private NotificationMark m_markBtnNotification = null;
    private NotificationMark m_markBtnGift = null;
    private NotificationMark m_markRecommend = null;
    /// <summary>
    /// Looked up once by scene path and then cached. Show copies this anchor's x and y into the
    /// panel's position.
    /// </summary>
    Transform Right
    {
        get
        {
            if( m_right == null )
            {
                m_right = GameObject.Find( "Center/Right" ).transform;
            }
            return m_right;
        }
    }
    private Transform m_right = null;

    /// <summary>
    /// Fetched once from the "HUDCamera/Root" object and cached. The IsOpenedWebView setter uses
    /// it.
    /// </summary>
    protected UIController Controller
    {
        get
        {
            if( m_ctrl == null ) {
                var root = GameObject.Find( "HUDCamera/Root" );
                m_ctrl = root.GetComponent<UIController>();
            }
            return m_ctrl;
        }
    }
    private UIController m_ctrl = null;

    /// <summary>
    /// Every tap handler checks this flag first, so the menu ignores input while it is true. Each
    /// set shows or hides the controller's system screen, even when the value does not change.
    /// </summary>
    public bool IsOpenedWebView {
        get {
            return m_isOpenedWebView;
        }
        set {
            if( value ) {
                Controller.ShowSystemScreen();
            } else {
                Controller.HideSystemScreen();
            }
            m_isOpenedWebView = value;
        }
    }
    bool m_isOpenedWebView = false;

	public void Show()
    {
        gameObject.SetActive(true);

        // 子メニューの位置をリセットしておく
        Vector3 right_pos = Right.localPosition;
        transform.localPosition = new Vector3( right_pos.x, right_pos.y, 0.0f );
        m_rootPanel.BringIn();

        // Tabs are collected on first use and reused afterwards. DeactiveAllTabs shares this
        // cache, so either method may run first.
        if( m_tabs == null ) {
            m_tabs = GetComponentsInChildren<UIPanelTab>();
        }
        foreach( var tab in m_tabs ) {
            // Setting true and then false forces each tab through an on and off change, so every
            // tab ends deselected whatever its earlier state was.
            tab.Value = true;
            tab.Value = false;

            var button_root = tab.transform.FindChild( "BtnRoot" );
            if( button_root ) {
                // 親要素のVisible状態の方がInteractableの値に優先されるため、
                // 子要素のInteracableな状態を変更しても、操作ボタンは無効化されない。
                // そのため、操作ボタンの親要素ごと非表示にして、無効化することにした
                button_root.gameObject.SetActive( false );
            }
        }
    }

    /// <summary>
    /// Clears the selection on every tab and forgets the current bar, so the next tap on any bar is
    /// handled again.
    /// </summary>
    public void DeactiveAllTabs()
    {
        if( m_tabs == null ) {
            m_tabs = GetComponentsInChildren<UIPanelTab>();
        }
        foreach( var tab in m_tabs ) {
            tab.Value = false;
        }
        m_bar = BAR.NONE;
    }

	/// <summary>
	/// When send_event is false, the panel still slides out and deactivates but raises no CLOSE
	/// event. The lambda captures send_event, and the callback added after Dismiss runs once when
	/// the dismiss transition ends.
	/// </summary>
	public void Hide( bool send_event = true )
    {
        // スライドアウト後に離れる
        m_bar = BAR.NONE;
        m_rootPanel.Dismiss();
        m_rootPanel.AddTempTransitionDelegate( delegate( UIPanelBase panel, EZTransition transition )
        {
            this.gameObject.SetActive( false );
            if( send_event ) {
                NotifyUIEvent( UI_EVENT.CLOSE );
            }
        } );
    }

    /// <summary>
    /// Resolves the bars and buttons by fixed child paths under MainPanel/BarManager. It then
    /// creates one hidden notification mark for each, and Update decides their visibility
    /// afterwards. The three buttons are looked up under their bar's BtnRoot.
    /// </summary>
    void Start()
    {
        var bar_album = transform.FindChild( "MainPanel/BarManager/BarAlbum" );
        var bar_quest = transform.FindChild( "MainPanel/BarManager/BarQuest" );
        var bar_profil = transform.FindChild( "MainPanel/BarManager/BarProfile" );
        var bar_friend = transform.FindChild( "MainPanel/BarManager/BarFriend" );
        var bar_message = transform.FindChild( "MainPanel/BarManager/BarMessage" );
        var bar_recommend = transform.FindChild( "MainPanel/BarManager/BarRecommend" );
        var btn_friend = bar_friend.FindChild( "BtnRoot/BtnFriend" );
        var btn_notification = bar_message.FindChild( "BtnRoot/BtnNotification" );
        var btn_giftbox = bar_message.FindChild( "BtnRoot/BtnGift" );

        m_markBarAlbum = CreateNotificationMark( bar_album.gameObject, BarMarkPos );
        m_markBarQuest = CreateNotificationMark( bar_quest.gameObject, BarMarkPos );
        m_markBarProfile = CreateNotificationMark( bar_profil.gameObject, BarMarkPos );
        m_markBarFriend = CreateNotificationMark( bar_friend.gameObject, BarMarkPos );
        m_markBarMessage = CreateNotificationMark( bar_message.gameObject, BarMarkPos );
        m_markBtnFriend = CreateNotificationMark( btn_friend.gameObject, BtnMarkPos );
        m_markBtnNotification = CreateNotificationMark( btn_notification.gameObject, BtnMarkPos );
        m_markBtnGift = CreateNotificationMark( btn_giftbox.gameObject, BtnMarkPos );

        // When the recommend feature is off, m_markBarRecommend stays null, and Update skips that
        // mark. The close button is moved into the recommend bar's slot and the recommend bar is
        // hidden.
        if( ApplilinkNetwork.IsValid( ApplilinkNetwork.Flags.RECOMMEND ) ) {
            m_markBarRecommend = CreateNotificationMark( bar_recommend.gameObject, BarMarkPos );
        } else {
            // おすすめ機能無効
            var btnClose = transform.FindChild( "MainPanel/BarManager/BtnClose" );
            btnClose.localPosition = bar_recommend.localPosition;
            bar_recommend.gameObject.SetActive( false );
        }
    }

    /// <summary>
    /// Polls the new-content flags every frame. The friends flag drives both the friend bar mark
    /// and the friend button mark. The recommend mark appears when the unread count is above zero.
    /// </summary>
    void Update() {
        UpdateNotificationMark( m_markBarAlbum, RestaurantWork.Instance.HasNewInAlbum() );
        UpdateNotificationMark( m_markBarQuest, RestaurantWork.Instance.HasNewInQuest() );
        UpdateNotificationMark( m_markBarProfile, RestaurantWork.Instance.HasNewInMyProfile() );
        UpdateNotificationMark( m_markBarFriend, RestaurantWork.Instance.HasNewInFriends() );
        UpdateNotificationMark( m_markBarMessage, RestaurantWork.Instance.HasNewInMessages() );
        if( m_markBarRecommend != null ) {
            UpdateNotificationMark( m_markBarRecommend, ApplilinkNetwork.UnreadCount > 0 );
        }
        UpdateNotificationMark( m_markBtnFriend, RestaurantWork.Instance.HasNewInFriends() );
        UpdateNotificationMark( m_markBtnNotification, RestaurantWork.Instance.HasNewInNotifications() );
        UpdateNotificationMark( m_markBtnGift, RestaurantWork.Instance.HasNewInGifts() );
    }

    /// <summary>
    /// Positions passed to Instantiate for bar marks and button marks. Both sit slightly toward
    /// negative z.
    /// </summary>
    private static readonly Vector3 BarMarkPos = new Vector3( 8.0f,  32.0f, -0.01f );
    private static readonly Vector3 BtnMarkPos = new Vector3( -40.0f, 40.0f, -0.01f );

    /// <summary>
    /// Instantiates the mark prefab, takes the first NotificationMark found in it, and attaches the
    /// new object under the target. The mark starts hidden until the next Update.
    /// </summary>
    NotificationMark CreateNotificationMark( GameObject to, Vector3 pos ) {
        var obj = Instantiate( m_prefabNotificationMark, pos, Quaternion.identity ) as GameObject;
        NotificationMark ret = obj.GetComponentInChildren<NotificationMark>();
        GameObjectUtil.Attatch( obj, to, true );
        ret.SetVisible(false);
        return ret;
    }

    /// <summary>
    /// Null marks are skipped. SetVisible is called only when the wanted state differs from the
    /// current one, so polling every frame does not set the mark again when nothing has changed.
    /// </summary>
    void UpdateNotificationMark( NotificationMark mark, bool new_flag ) {
        if( mark == null ) return;
        if( new_flag != mark.IsVisible() ) {
            mark.SetVisible( new_flag );
        }
    }

    /// <summary>
    /// The close button is not tied to m_bar, so every tap raises the close event.
    /// </summary>
    void OnTappedClose() {
        if( IsOpenedWebView ) {
            return;
        }
        NotifyUIEvent( UI_EVENT.TAP_MAIN_MENU_CLOSE );
        Sound.PlaySe( "SE_SYS_TAB" );
    }

    /// <summary>
    /// The quest, album, profile, plus pass and recommend bar handlers follow one pattern: ignore
    /// the tap if the web view is open or the bar is already current, record the bar, raise its
    /// event and play the tab sound.
    /// </summary>
    void OnTappedQuestBar() {
        if( IsOpenedWebView ) {
            return;
        }
        if( m_bar == BAR.QUEST ) { return; }
        m_bar = BAR.QUEST;
        NotifyUIEvent( UI_EVENT.TAP_MAIN_MENU_QUEST );
        Sound.PlaySe( "SE_SYS_TAB" );
    }
    void OnTappedAlbumBar() {
        if( IsOpenedWebView ) {
            return;
        }
        if( m_bar == BAR.ALBUM ) { return; }
        m_bar = BAR.ALBUM;
        NotifyUIEvent( UI_EVENT.TAP_MAIN_MENU_ALBUM );
        Sound.PlaySe( "SE_SYS_TAB" );
    }
    void OnTappedProfileBar() {
        if( IsOpenedWebView ) {
            return;
        }
        if( m_bar == BAR.PRROFILE ) { return; }
        m_bar = BAR.PRROFILE;
        NotifyUIEvent( UI_EVENT.TAP_MAIN_MENU_PROFILE );
        Sound.PlaySe( "SE_SYS_TAB" );
    }
    /// <summary>
    /// The friend, option, help and message bar handlers raise no UI event. They only record the
    /// bar and play the tab sound.
    /// </summary>
    void OnTappedFriendBar() {
        if( IsOpenedWebView ) {
            return;
        }
        if( m_bar == BAR.FRIEND ) { return; }
        m_bar = BAR.FRIEND;
        Sound.PlaySe( "SE_SYS_TAB" );
    }
    void OnTappedOptionBar() {
        if( IsOpenedWebView ) {
            return;
        }
        if( m_bar == BAR.OPTION ) { return; }
        m_bar = BAR.OPTION;
        Sound.PlaySe( "SE_SYS_TAB" );
    }
    void OnTappedHelpBar() {
        if( IsOpenedWebView ) {
            return;
        }
        if( m_bar == BAR.HELP ) { return; }
        m_bar = BAR.HELP;
        Sound.PlaySe( "SE_SYS_TAB" );
    }
    void OnTappedMessageBar() {
        if( IsOpenedWebView ) {
            return;
        }
        if( m_bar == BAR.MESSAGE ) { return; }
        m_bar = BAR.MESSAGE;
        Sound.PlaySe( "SE_SYS_TAB" );
    }
    void OnTappedPlusPassBar() {
        if( IsOpenedWebView ) {
            return;
        }
        if( m_bar == BAR.PLUSPASS ) { return; }
        m_bar = BAR.PLUSPASS;
        NotifyUIEvent( UI_EVENT.TAP_MAIN_MENU_PLUSPASS );
        Sound.PlaySe( "SE_SYS_TAB" );
    }
    void OnTappedRecommendBar() {
        if( IsOpenedWebView ) {
            return;
        }
        if( m_bar == BAR.RECOMMEND ) { return; }
        m_bar = BAR.RECOMMEND;
        NotifyUIEvent( UI_EVENT.TAP_MAIN_MENU_RECOMMEND );
        Sound.PlaySe( "SE_SYS_TAB" );
    }
    /// <summary>
    /// The handlers from here on are for buttons inside the bars. They have no m_bar check, so
    /// every tap raises its event. Most play the touch sound, but OnTappedEntry plays the tab
    /// sound.
    /// </summary>
    void OnTappedFriend() {
        if( IsOpenedWebView ) {
            return;
        }
        NotifyUIEvent( UI_EVENT.TAP_MAIN_MENU_FRIEND );
        Sound.PlaySe( "SE_SYS_TOUCH" );
    }
    void OnTappedEntry() {
        if( IsOpenedWebView ) {
            return;
        }
        NotifyUIEvent( UI_EVENT.TAP_MAIN_MENU_FRIENDCODE );
        Sound.PlaySe( "SE_SYS_TAB" );
    }
    void OnTappedBlack() {
        if( IsOpenedWebView ) {
            return;
        }
        NotifyUIEvent( UI_EVENT.TAP_MAIN_MENU_BLACKLIST );
        Sound.PlaySe( "SE_SYS_TOUCH" );
    }
    void OnTappedTrack() {
        if( IsOpenedWebView ) {
            return;
        }
        NotifyUIEvent( UI_EVENT.TAP_MAIN_MENU_TRACKERLIST );
        Sound.PlaySe( "SE_SYS_TOUCH" );
    }
    void OnTappedSettings() {
        if( IsOpenedWebView ) {
            return;
        }
        NotifyUIEvent( UI_EVENT.TAP_MAIN_MENU_OPTION );
        Sound.PlaySe( "SE_SYS_TOUCH" );
    }
    void OnTappedBgm() {
        if( IsOpenedWebView ) {
            return;
        }
        NotifyUIEvent( UI_EVENT.TAP_MAIN_MENU_BGM );
        Sound.PlaySe( "SE_SYS_TOUCH" );
    }
    void OnTappedQuit() {
        if( IsOpenedWebView ) {
            return;
        }
        NotifyUIEvent( UI_EVENT.TAP_MAIN_MENU_QUIT );
        Sound.PlaySe( "SE_SYS_TOUCH" );
    }
    void OnTappedManual() {
        if( IsOpenedWebView ) {
            return;
        }
        NotifyUIEvent( UI_EVENT.TAP_MAIN_MENU_MANUAL );
        Sound.PlaySe( "SE_SYS_TOUCH" );
    }
    void OnTappedInquiry() {
        if( IsOpenedWebView ) {
            return;
        }
        NotifyUIEvent( UI_EVENT.TAP_MAIN_MENU_INQUIRY );
        Sound.PlaySe( "SE_SYS_TOUCH" );
    }
    void OnTappedNotification() {
        if( IsOpenedWebView ) {
            return;
        }
        NotifyUIEvent( UI_EVENT.TAP_MAIN_MENU_NOTIFICATION );
        Sound.PlaySe( "SE_SYS_TOUCH" );
    }
    void OnTappedGift() {
        if( IsOpenedWebView ) {
            return;
        }
        NotifyUIEvent( UI_EVENT.TAP_MAIN_MENU_GIFTBOX );
        Sound.PlaySe( "SE_SYS_TOUCH" );
    }
}
