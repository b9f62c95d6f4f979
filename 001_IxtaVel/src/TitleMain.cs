using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

// タイトル画面用メイン.
public class TitleMain : UnitPlaneController
{
    // 推奨エリアを表示する時のデフォルトサイズ.
    private const int RECOMMEND_AREA_BASE_SIZE_X = 640;
    private const int RECOMMEND_AREA_BASE_SIZE_Y = 150;
    /// <summary>
    /// Start derives the recommend area from these: scale = stdWidth / 640, width = stdWidth * 0.8,
    /// height = 150 * scale * 0.8. For example, with stdWidth 720 the scale is 1.125, giving a 576
    /// by 135 pixel area.
    /// </summary>
    private const float RECOMMEND_AREA_RATE = 0.8f;
    
    // UIManagerのドラッグ閾値.
    private const float DRAG_THRESHOLD = 12.0f;
    
    // 背景画像.
    private const string TITLE_BG = "Textures/Title/title_base_000";

    // アプリバージョン.
    private const string APP_VERSION = "2.2.2";

    // テキストID.
    private const uint TEXT_ID_AP_QUIT = 2097212u;
    private const uint TEXT_ID_ST_SUPPORT = 2097190u;
    private const uint TEXT_ID_IN_DIFFDOWNLOAD_DIALOG = 2097185u;
    private const uint TEXT_ID_IN_DIFFDOWNLOAD_INSTALLERROR = 2097257u;
    private const uint TEXT_ID_IN_DIFFDOWNLOAD_END = 2097154u;
    private const uint TEXT_ID_NW_ERROR_VERSION = 2228248u;
    private const uint TEXT_ID_NW_ERROR_VERSION_STORE = 2097246u;

    // エラーコード.
    private const uint ERROR_CODE_OK = 0u;
    /// <summary>
    /// Shares the value 1 with ERROR_CODE_NO_UPDATE. The two are told apart only by where they are
    /// tested: this one in the ENTRY step, and the other in the DL_TYPE step of the download state
    /// machine.
    /// </summary>
    private const uint ERROR_CODE_STOP_SELLING_AND_USING_JEWEL = 1u;
    private const uint ERROR_CODE_NO_UPDATE = 1u;
    private const uint ERROR_CODE_NO_NETWORK = 16u;
    private const uint ERROR_CODE_DOWNLOAD_DATA_FAILED = 17u;
    private const uint ERROR_CODE_DOWNLOAD_INFO_FAILED = 18u;
    /// <summary>
    /// ShowDownloadError chooses among these codes: DOWNLOAD_INFO_FAILED by default, NO_NETWORK or
    /// TIMEOUT when the WWW timed out, and StartDownload uses DOWNLOAD_DATA_FAILED when building
    /// the request throws.
    /// </summary>
    private const uint ERROR_CODE_TIMEOUT = 38u;
    private const uint ERROR_CODE_CLIENT_VERSION = 352u;

    // エントリーレスポンスのフラグ.
    private const uint ENTRY_FLAG_STOP_SELLING_JEWEL = 1u;
    /// <summary>
    /// Each flag is a separate bit of m_entryData.flags and is tested with a bitwise AND, so
    /// several can be set in one entry response; for example, flags 20 carries both LOGIN_URL and
    /// DAILY_LOGIN_URL.
    /// </summary>
    private const uint ENTRY_FLAG_STOP_SELLING_JEWEL_SELF = 2u;
    private const uint ENTRY_FLAG_LOGIN_URL = 4u;
    private const uint ENTRY_FLAG_RETURN_TOP = 8u;
    private const uint ENTRY_FLAG_DAILY_LOGIN_URL = 16u;

	/// <summary>
	/// 起動遷移で用いるフラグ
	/// ex. (PTFLAGS & AGREEMENT) != 0
	/// </summary>
	private enum PTFLAGS
	{
		NULL,
		INSTALL_TITLE,
		AGREEMENT,
		PLUSPASS_NEWUSER,
		PLUSPASS_CONTINUE,
		INPUT_PROFILE,
		INPUT_PROFILE_CONFIRM,
		DIFF_DOWNLOAD,
		START_COMMUNICATE,
		LOGIN_STAMP,
	}

    private class Message{
        public object obj { get; set; }
        public uint error { get; set; }
        public RequestData.TYPE type { get; set; }
    }

    /// <summary>
    /// Orders action data by ascending action_id. GetSystemDataHandler sorts dataList with this
    /// comparer and then binary-searches it with the same one; the search is only valid while both
    /// calls use the same ordering.
    /// </summary>
    private class IdolActionDataComparer : IComparer<Restaurant.ActionData>{
        public int Compare(Restaurant.ActionData x, Restaurant.ActionData y)
        {
            if (x.action_id < y.action_id) { return -1; }
            else if (x.action_id > y.action_id) { return 1; }

            return 0;
        }
    }

    /// <summary>
    /// Filled by SetAnnounceData from the "announce" and "dlg" entries of the packed entry
    /// announcement. url may stay null, and the data only counts as usable when dlgData is
    /// non-empty.
    /// </summary>
    private class AnnounceData
    {
        public string url;
        public byte[] dlgData;
    }
    
    // 状態.
    private enum STEP{
        /// <summary>
        /// Update moves between these states explicitly. Several states, such as WAIT_ENTRY,
        /// ENTRY_ERROR, SUPPORT, CHKTERM, WAITVERSION, WAITLOAD, WAIT_LOGINSTAMP and WAIT_WEBVIEW,
        /// do nothing per frame and are left only when a coroutine, server callback, menu or dialog
        /// handler assigns m_eStep.
        /// </summary>
        INIT_BG,
        FADEIN,
        WAIT_ENTRY,
        ENTRY,
        ENTRY_ERROR,
        TITLESTART,
        SUPPORT,
        TITLEMAIN,
        CHKTERM,            // 利用規約確認中.
        USRAUTH,            // ユーザー認証.
        LOGIN_WEBVIEW,      // ログイン後にWebViewを開く.
        VERSION,            // バージョンチェック.
        WAITVERSION,        // バージョンチェック.
        JEWELCONFIRM,
        WAIT_JEWELCONFIRM,
        DIFFDATA,           // 差分データ.
        DATALOAD,           // データ読み込み.
        WAITLOAD,
        IDLE,               // 起動ボイスのチェック.
        VOICE,              // 起動ボイス再生待ち.
        LOGINSTAMP,         // ログインスタンプ取得.
        WAIT_LOGINSTAMP,
        ADVERTISING,        // こっから広告
        WAIT_ADVERTISING,   // 広告表示終わりを待つ
        START_FADE,         // フェード
        FADEOUT,
        NEXTSCENE,          // シーンへ
        RECOMMEND,          // 推奨エリアOpen.
        WAIT_WEBVIEW,       // ログイン、お知らせWebView待ち
        LOWMEMORY_WARN,
        END
    }

    /// <summary>
    /// Steps of DownloadUpdateDataUpdate. GET_TYPE must stay 0, because DiffDownloadErrorHandler
    /// compares the restored step with 0. ERROR and WAIT_CB are idle steps left only through the
    /// dialog handler or GetDownloadDataTypeCbFunc, and END2 waits for CompDownloadDataCbFunc to
    /// move on to END3.
    /// </summary>
    private enum UpdateStep{
        GET_TYPE            = 0x00000000,       /*  ダウンロードタイプ取得中  */
        ERROR               = 0x00000001,       /*  エラー発生  */
        WAIT_CB             = 0x00000002,       /*  コールバック待ち  */
        DL_TYPE             = 0x00000003,       /*  ダウンロードタイプ取得完了  */
        GET_DATA            = 0x00000004,       /*  ダウンロードデータ取得中  */
        DL_DATA             = 0x00000005,       /*  ダウンロードデータ取得完了  */
        INSTALL             = 0x00000006,       /*  インストール中  */
        COMPLETE            = 0x00000007,       /*  ダウンロード完了  */
        END                 = 0x00000008,       /*  終了処理中  */
        END2                = 0x00000009,
        END3                = 0x0000000a,       /*  終了  */
        TITLE               = 0x0000000b,       /*  タイトルへ戻る  */
	}

    /// <summary>
    /// RequestLoad runs one stage per call and increments m_eLoadStep after each stage that
    /// succeeds, so the declaration order is the load order. SYSTEMDATA is an alias of START, and
    /// reaching END means loading is finished.
    /// </summary>
    private enum LOAD_STEP{
        START = 0x0,  SYSTEMDATA = START,
        RECIPE,
        FURNITURE,
        TEXTBL,
        IDOL,
        EVENT,
        FRIEND,
        BLACKLIST,
        TRACKLIST,
        ACTIVEUSER,
        RANKERLIST,
        LAYOUT,
        ITEMLIST,
        ITEMNUM,
        NOTIFYINFOLIST,
        NOTIFYINFODATA,
        CHALLENGE_QUESTS,
        STAGEDATA,
        RARITYDATA,
        END,
    }

    /// <summary>
    /// ダウンロード中かどうか.
    /// </summary>
    public static bool s_isDataDownloading;
    /// <summary>
    /// ダウンロード中かどうか.
    /// </summary>
	public static bool IsDataDownloading{
		// The backing field is set true when HttpGet begins a file and false when DL_DATA sees the
		// file finish or fail. Because it is static, the flag outlives this instance and can be
		// read without a reference to it.
		get{
			return s_isDataDownloading;
		}
		set{
			s_isDataDownloading = value;
		}
	}

    /// <summary>
    /// Assigned in the Unity inspector; Start writes the APP_VERSION text into it.
    /// </summary>
    [SerializeField]
	public SpriteText m_VersionText;

    /// <summary>
    /// Created in the TITLEMAIN step from the entry response's enable_invite value, then pumped
    /// once per frame by Exec in the USRAUTH step until it reports END or QUIT.
    /// </summary>
    private UserAuth m_usrauth;

    /// <summary>
    /// 現在のStep.
    /// </summary>
    private STEP m_eStep;

    /// <summary>
    /// 初期データロード中のStep.
    /// </summary>
    private LOAD_STEP m_eLoadStep;

    /// <summary>
    /// SE管理.
    /// </summary>
    private SoundPlayer m_Sound;

    /// <summary>
    /// サウンドハンドル.
    /// </summary>
    private int m_nSndHandle;

    /// <summary>
    /// UI管理.
    /// </summary>
    private UIController m_uiCtlr;

    /// <summary>
    /// タップ判定.
    /// </summary>
    private bool m_isTapped;
    
    /// <summary>
    /// アプリ終了ダイアログ表示中フラグ.
    /// </summary>
    private bool m_showCloseDlg;

    /// <summary>
    /// WebView.
    /// </summary>
    private WebViewBehaviour m_webView;

    /// <summary>
    /// 承諾フラグ.
    /// </summary>
    private bool m_agreement;

    /// <summary>
    /// シーン管理.
    /// </summary>
    private SceneManager m_sceneManager;
    
    /// <summary>
    /// リソース管理.
    /// </summary>
    private ResourceManager m_resourceManager;

    /// <summary>
    /// お知らせ情報.
    /// </summary>
    private IxtaVel.NotifyInfo[] m_notifyInfos;

    /// <summary>
    /// 未読お知らせ数.
    /// </summary>
    private int m_infoCount;

    /// <summary>
    /// エントリーレスポンス
    /// </summary>
    private IxtaVel.EntryData m_entryData;

    /// <summary>
    /// ダウンロードリスト.
    /// </summary>
    private IxtaVel.ResGetDownloadDataType m_downloadList;

    /// <summary>
    /// 現在ダウンロード中の差分日付.
    /// </summary>
    private int m_downloadingVer;

    /// <summary>
    /// 現在ダウンロード中の差分日付.文字列
    /// </summary>
    private string m_downloadingVerName;

    /// <summary>
    /// ダウンロードリストのインデックス.
    /// </summary>
    private int m_downloadListIndex;

    /// <summary>
    /// データのインデックス.
    /// </summary>
    private int m_downloadDataIndex;

    /// <summary>
    /// ダウンロード済みサイズ.
    /// </summary>
    private uint m_downloadedSize;

    /// <summary>
    /// ダウンロードキー.
    /// </summary>
    private List<IxtaVel.DownloadKeyPair> m_downloadKeyPair;

    /// <summary>
    /// ダウンロードファイル数.
    /// </summary>
    private int m_downloadNum;

    /// <summary>
    /// ダウンロード済みファイル数.
    /// </summary>
    private int m_downloadedNum;

    /// <summary>
    /// シリアルID.
    /// </summary>
    private string m_serialId;

    /// <summary>
    /// インストールトーク問い合わせ画面から戻ってきた.
    /// </summary>
    private bool m_isInquiry;

    /// <summary>
    /// 現在のダウンロードステップ.
    /// </summary>
    private UpdateStep m_eUpdateStep;

    /// <summary>
    /// パッケージインストール処理.
    /// </summary>
    private PackInstaller m_PackInstaller;

    /// <summary>
    /// ダウンロードファイル毎のプログレスバー.
    /// </summary>
    private ProgressBar m_ProgressBar;

    /// <summary>
    /// ダウンロードファイル毎のプログレスバー背景.
    /// </summary>
    private ProgressBar m_ProgressBar2;

    /// <summary>
    /// ファイル毎のプログレスバー.
    /// </summary>
    private ProgressBar m_ProgressBarForFile;

    /// <summary>
    /// ファイル毎のプログレスバー背景.
    /// </summary>
    private ProgressBar m_ProgressBarForFile2;

    /// <summary>
    /// プログレスバーのテキスト.
    /// </summary>
    private UIFramedText m_uiFramedText;
    
    /// <summary>
    /// ダウンロード用WWW.
    /// </summary>
    private WWW m_wwwGet;
    
    /// <summary>
    /// タイムアウト.
    /// </summary>
    private bool m_isTimeOutWWW;
    
    /// <summary>
    /// プログレスバー用.
    /// </summary>
    private float m_fProgressTotal;
    
    /// <summary>
    /// プログレスバー用.
    /// </summary>
    private float m_fProgressNow;

    /// <summary>
    /// お知らせ情報のURL
    /// </summary>
    private string m_announceUrl;

    /// <summary>
    /// NativeWebViewでURLを開くフラグ
    /// </summary>
    private bool m_openUrlInBrowser;

    /// <summary>
    /// 推奨エリア領域
    /// </summary>
    private Rect m_advertiseRect;

    /// <summary>
    /// 推奨エリアを表示する
    /// </summary>
    private bool m_showAdvertise;

    private Copyright copyright;

    /// <summary>
    /// Completion flag shared by RequestChallengeQuest and RequestStageData with their completion
    /// lambdas and with CommunicateHandler's error callback. Each coroutine resets it before
    /// starting its request, so only one of these loads may run at a time.
    /// </summary>
    private bool m_completeCommunicate;

    /// <summary>
    /// お知らせデータ
    /// </summary>
    private AnnounceData m_announceData;


    /**
     * 初期化.
     */
    protected override void Start()
    {
        AndroidPlugin.ClearCache();

        var uiManager = GameObject.Find("UIManager").GetComponent<UIManager>();
        uiManager.dragThreshold = DRAG_THRESHOLD;
        
        // ゲームで使われる条件データを初期化
        ConditionWork.Instance.Init();
        // Init runs before Load so that the condition data starts from a reset state before saved
        // values are read back into it.
        ConditionWork.Instance.Load();

        // 各種変数をクリア.
        GameWork.Clear();

		// 現在コミュ中かどうかフラグクリア
		CommunityWork.ClearAllLastUpdateTime();

        // レシピ情報などをクリア.
        RestaurantWork.Destroy();

        // The base start runs only after the game, community and restaurant work data has been
        // cleared above, so any setup it does sees the empty state.
        base.Start();

        // The background quad gets a fresh unlit material. INIT_BG later sets the loaded title
        // texture as its mainTexture, and until then nothing is shown because of the black fade
        // below.
        renderer.sharedMaterial = new Material(Shader.Find("Unlit/Texture"));

        m_Sound = GameObject.Find("SoundPlayer").GetComponent<SoundPlayer>();
        m_uiCtlr = GameObject.Find("HUDCamera/Root").GetComponent<UIController>();

        m_sceneManager = GameObject.Find("SceneManager").GetComponent<SceneManager>();
        m_resourceManager = GameObject.Find("ResourceManager").GetComponent<ResourceManager>(); 

        // 背景画像ロード.
        m_resourceManager.Load(TITLE_BG, true);

        // 推奨エリア.
        float screenrate = (float)Screen.height * 0.6666667f;
        // stdWidth is the screen width capped at two thirds of the height. For example, 1080x1920
        // gives a cap of 1280, so stdWidth stays 1080, while 1920x1080 gives a cap of 720, so
        // stdWidth becomes 720.
        float stdWidth = Screen.width;
        if (screenrate < Screen.width) {
            stdWidth = screenrate;
        }

        // RecommendArea may be absent from the scene; both branches below check it before use, so
        // a missing object only skips the area handling.
        GameObject recommandArea = GameObject.Find("RecommendArea");

        // AD_STATUS.
        if (!ApplilinkNetwork.IsValid(ApplilinkNetwork.Flags.AD_STATUS)) {
            // When the AD_STATUS flag is invalid, the area is hidden for good and the title
            // buttons are moved to fixed positions that fill the space it would have used.
            DebugUtil.Log("AD_STATUS invalid");

            // 推奨エリアのオブジェクト自体を非表示.
            if (recommandArea) {
                recommandArea.SetActive( false );
            }

            // 一旦メッセージその他のオブジェクトを押し下げる.
            string[] objnames = { "GameStart", "Inquiry", "LeftNote", "RightNote", "LeftNote2", "RightNote2" };
            // Each entry pairs by index with objnames; the loop reads new_pos[i] for every name,
            // so both arrays must keep the same length and order.
            Vector2[] new_pos = {
                new Vector2(  0.0f, 280.0f ),    // 通常トップ.
                new Vector2(  0.0f, 146.0f ),    // インストールトークリンク.
                new Vector2( -258.0f, 66.0f ),    // お知らせボタン左.
                new Vector2(  255.0f, 39.0f ),    // お知らせボタン右.
                new Vector2( -253.0f, -124.0f ),   // ユーザーガイドボタン左.
                new Vector2(  217.0f, -142.0f ),   // ユーザーガイドボタン右.
            };

            for (int i=0; i<objnames.Length; ++i) {
                GameObject obj = GameObject.Find( objnames[i] );
                if (obj) {
                    Vector3 pos;
                    {
                        // Only x and y are replaced, and z keeps whatever the object already had.
                        // Objects not found by name are skipped without error.
                        pos = obj.transform.localPosition;
                        pos.x = new_pos[i].x;
                        pos.y = new_pos[i].y;
                        obj.transform.localPosition = pos;
                    }
                }
            }

            // With this false, INIT_BG never opens the ad area, and nothing else re-enables it in
            // this scene.
            m_showAdvertise = false;

        } else {
            // Queried before the area is laid out; the result is held by ApplilinkNetwork and is
            // not read back here.
            ApplilinkNetwork.GetInterstitialStatus();
            if (recommandArea) {
                var cam = GameObject.Find("HUDCamera").GetComponent<Camera>();
                
                // 推奨エリア内のオブジェクトを移動して初期位置を決める.
                {
                    // The area is lowered by 10 local units before its screen position is
                    // measured, so the rect computed below follows the moved position.
                    Vector3 pos = recommandArea.transform.localPosition;
                    pos.y -= 10; 
                    recommandArea.transform.localPosition = pos;
                }
                
                // Screen座標のOffset Height(下からの距離)を取得.
                Vector3 scpos = cam.WorldToScreenPoint( recommandArea.transform.position );
                DebugUtil.Log("org_width:"+Screen.width+", virtual:"+screenrate+", view:"+stdWidth);
                DebugUtil.Log(string.Format("pos:{0},{1},{2}", recommandArea.transform.position.x, recommandArea.transform.position.y, recommandArea.transform.position.z));
                DebugUtil.Log(string.Format("screenPos:{0},{1},{2}", scpos.x, scpos.y, scpos.z));

                // scale.
                var scale = (float)stdWidth / (float)RECOMMEND_AREA_BASE_SIZE_X;
                // Worked example: on a 1080x1920 screen stdWidth is 1080, so scale = 1080 / 640 =
                // 1.6875.
                DebugUtil.Log("scale:" + scale);

                // rect.
                float width = stdWidth * RECOMMEND_AREA_RATE;
                // Continuing the example, width = 864, height = 150 * 1.6875 * 0.8 = 202.5 and x =
                // (1080 - 864) / 2 = 108, which centres the area horizontally.
                float height = RECOMMEND_AREA_BASE_SIZE_Y * scale * RECOMMEND_AREA_RATE;
                float x = (Screen.width - width) / 2.0f;
                // Unity screen points count y from the bottom, while this rect counts from the
                // top, so y = Screen.height - (scpos.y + height / 2) places the area vertically
                // centred on the object's screen point.
                float y = Screen.height - ( scpos.y + height /2.0f );

                DebugUtil.Log(string.Format( "rect:{0},{1},{2},{3}", x, y, width, height ));    

                // The rect is passed to ApplilinkNetwork.OpenRecommendAdArea in INIT_BG once the
                // background is ready.
                m_advertiseRect = new Rect( x, y, width, height );

                m_showAdvertise = true;
                // The scene object is deactivated and only its measured position is kept; the
                // displayed area is the one opened through ApplilinkNetwork.
                recommandArea.SetActive( false );   // 表示されっぱ防止.
            }
        }

        // シリアルIDの取得.
        m_serialId = DeviceInfo.GetSerialID();
        DebugUtil.Log("serialID : " + m_serialId);

        // WebView
        m_webView = GameObject.Find("WebView").GetComponent<WebViewBehaviour>();

        // BGM再生.
        m_Sound.PlayBgm( "BGM_01", 0.0f, true);

        // One installer is created for the whole scene. Release is called after each file's
        // install and on the END and TITLE steps, and it is then reused for the next SetData.
        m_PackInstaller = new PackInstaller();

        // ProgressBar関係.
        m_ProgressBar = GameObject.Find("ProgressBar2").GetComponent<ProgressBar>();
        // The names cross over: m_ProgressBar and m_ProgressBar2 use the objects named with a "2"
        // and show overall progress, while m_ProgressBarForFile and m_ProgressBarForFile2 use the
        // unnumbered objects and show per-file progress.
        m_ProgressBar2 = GameObject.Find("ProgressBarBase2").GetComponent<ProgressBar>();
        m_ProgressBarForFile = GameObject.Find("ProgressBar").GetComponent<ProgressBar>();
        m_ProgressBarForFile2 = GameObject.Find("ProgressBarBase").GetComponent<ProgressBar>();
        m_uiFramedText = GameObject.Find("FramedText").GetComponent<UIFramedText>();
        // The text starts empty and is filled only by ShowDownloadProgress while a download runs.
        m_uiFramedText.Text = string.Empty; 

        m_VersionText.Text = string.Format("Ver. {0}\n", APP_VERSION);

        Screen.fullScreen = false;

        copyright = GameObject.Find("copyright2").GetComponent<Copyright>();

        Fade.FadeOut(Color.black);
    }

    /**
     */
    void Update()
    {
		//ステージマネージャ
		Stage.Manager.Instance.Update ();
        
        // Stage.Manager is updated every frame before the state switch, whatever the current step
        // is.
        switch( m_eStep )
        {
        // 背景画像＆フォントを読み込む.
        case STEP.INIT_BG:
            // コピーライトも画像が揃ってから画面表示.
            bool copyrightReady = true;
            if( copyright != null )
            {
                copyrightReady = copyright.IsReady;
            }

            if (m_resourceManager.IsDone(TITLE_BG))
            {
                if (copyrightReady)
                {
                    Texture2D texture = (Texture2D)m_resourceManager.GetObject(TITLE_BG);
                    // A null texture keeps the step in INIT_BG, so the check repeats on later
                    // frames instead of fading in on an empty background.
                    if (texture)
                    {
                        renderer.sharedMaterial.mainTexture = texture;
                        
                        m_eStep = STEP.FADEIN;
                        Fade.FadeIn( 0.5f, false );

                        if (m_showAdvertise) {
                            // The rect is the one computed in Start. The area is shown here and
                            // later hidden by a tap, the support dialog or START_FADE.
                            ApplilinkNetwork.OpenRecommendAdArea( m_advertiseRect, (ApplilinkNetwork.AdModel)2, ApplilinkNetwork.AdLocation.CENTER, ApplilinkNetwork.AdVerticalAlign.DEFAULT );
                            ApplilinkNetwork.SetRecommendAreaVisible( true );
                        }
                    }
                }
            }
            break;
        
        // だんだん見えてくるやつが終わるのを待つ.
        case STEP.FADEIN:
            {
                if (!Fade.IsFading())
                {
                    // Clears any leftover tap, including the true value OnCheckedTerm sets when
                    // terms are declined or after returnToTop, so TITLESTART always begins waiting
                    // for a fresh tap.
                    m_isTapped = false;

                    m_eStep = STEP.TITLESTART;
                }
            }
            break;

        // タイトルスタート待ち.
        case STEP.TITLESTART:
            // The back button opens a quit dialog only once; m_showCloseDlg stays set until
            // DialogHandlerAppQuit sees No, and the break skips tap handling on that frame.
            if (!m_showCloseDlg && HardwareButton.OnPushBack())
            {
                m_showCloseDlg = true;
                string message = TextResource.GetText(TEXT_ID_AP_QUIT);
                m_uiCtlr.ShowDialogYesNo(
                    Dialog.TYPE.NORMAL,
                    message,
                    new UIHandler(DialogHandlerAppQuit));

                break;
            }

            // Set by OnTapStart, or directly by OnCheckedTerm after the terms are accepted, so
            // acceptance resumes this path on the next frame without another tap.
            if (m_isTapped)
            {
                // 初期化
                m_announceUrl = string.Empty;
                
                // ダウンロードレベル.
                UserData.SetDownloadLevel( 0 );

                // 利用規約.
                if( UserData.IsAgreeToTerm() == false && m_agreement == false)    // 初期起動 or 新規ユーザー.
                {
                    m_eStep = STEP.CHKTERM;
                    // m_agreement is held only in memory, so within this scene accepting once
                    // skips this check on later taps. CHKTERM is idle until the web view calls
                    // OnCheckedTerm.
                    m_webView.OpenURL( "https://login.example/terms/top.php", OnCheckedTerm );
                    break;
                }
                
                // エントリーリクエスト送信.
                StartCoroutine( RequestEntry() );

                // EntryCallback leaves this step, moving to ENTRY or, for an outdated client, to
                // WAITVERSION.
                m_eStep = STEP.WAIT_ENTRY;
            }
            break;

        // エントリー処理待ち.
        case STEP.WAIT_ENTRY:
            break;

        // エントリー情報返答.
        case STEP.ENTRY:
            // Waits until the entry request is fully finished. The error code is then read and
            // cleared so it does not leak into later request checks.
            if( !HttpRequestManager.IsBusy() )
            {
                if( HttpRequestManager.IsError() )
                {
                    uint error = HttpRequestManager.GetErrorCode();
                    HttpRequestManager.ClearError();

                    // For this code the player is returned to the title without any dialog.
                    if( error == ERROR_CODE_STOP_SELLING_AND_USING_JEWEL )
                    {
                        returnToTop();
                        break;
                    }

                    bool hasDialogData = false;
                    if (m_entryData != null)
                    {
                        // Any other error prefers the server's announcement dialog when the entry
                        // response carried valid dialog data, and otherwise shows the standard
                        // network error dialog. Every button on either dialog leads back to the
                        // title.
                        hasDialogData = SetAnnounceData(m_entryData.announce);
                    }

                    m_eStep = STEP.ENTRY_ERROR;

                    if( !hasDialogData )
                    {
                        ShowErrorDialog( (NetCore.HTTP_ERROR)error );
                    }
                    else
                    {
                        // サーバから取得したお知らせ
                        m_uiCtlr.ShowDialog( m_announceData.dlgData, (s, e, a) =>
                        {
                            // Positive buttons open the announcement URL, built with the plus
                            // pass, in the external browser and set m_isInquiry, so
                            // OnApplicationPause re-shows the recommend area on return; the title
                            // is restored in every case.
                            switch( e )
                            {
                            case UI_EVENT.TAP_OK:	        // OK.
                            case UI_EVENT.TAP_YES:	        // はい.
                            case UI_EVENT.TAP_NOW:	        // 今すぐ.
                            case UI_EVENT.TAP_NEXT:	        // 次へ.
                                DebugUtil.Log("announce.url:" + m_announceData.url);
                                if (!string.IsNullOrEmpty(m_announceData.url)) {
                                    string url = StringUtil.CreateInquiryUrl( m_announceData.url, UserData.GetPlusPass() );                                  
                                    if (!string.IsNullOrEmpty(url)) {
                                        Application.OpenURL( url );    // インストールトーク.
                                        m_isInquiry = true;
                                    }
                                }
                                returnToTop();
                                break;

                            case UI_EVENT.TAP_NO:	        // いいえ.
                            case UI_EVENT.TAP_LATER:		// 後で.	
                            default:
                                returnToTop();
                                break;
                            }
                        }, null );
                    }

                }
                else
                {
                    if (m_entryData != null)
                    {
                        bool isJewelDisable = false;
                        bool isReceipt = false;
                        // Bit 1 disables jewel sales and use, and bit 2 sets the receipt flag.
                        // Both booleans are always passed, so absent bits clear the state.
                        if( (m_entryData.flags & ENTRY_FLAG_STOP_SELLING_JEWEL) != 0 ) isJewelDisable = true;
                        if( (m_entryData.flags & ENTRY_FLAG_STOP_SELLING_JEWEL_SELF) != 0 ) isReceipt = true;
                        GameWork.StopJewelSellingAndUsing(isJewelDisable, isReceipt);

                        // The agreement version from the server is persisted before moving on to
                        // user authentication.
                        UserData.SetAgreementVersion(m_entryData.agreement_version);
                        UserData.Save();
                    }

                    m_eStep = STEP.TITLEMAIN;
                }
            }
            break;

        case STEP.ENTRY_ERROR:
            break;

        // サポートダイアログ返答待ち.
        case STEP.SUPPORT:
            break;

        case STEP.TITLEMAIN:
            // A non-zero enable_invite enables the invite path of UserAuth.
            m_usrauth = new UserAuth( m_entryData.enable_invite == 0 ? false : true );
            m_eStep = STEP.USRAUTH;
            break;

        case STEP.CHKTERM:
            break;

        // ユーザー認証中.
        case STEP.USRAUTH:
            {
                // Exec is called once per frame. WAIT leaves the step unchanged, END records the
                // reward user id when one was given, and QUIT returns to the title.
                var m_usrauthStatus = m_usrauth.Exec();

                switch(m_usrauthStatus)
                {
                    case UserAuth.STATUS.END:
                        if (!string.IsNullOrEmpty( m_usrauth.RewardUid ))
                        {
                            ApplilinkNetwork.SetUserId( m_usrauth.RewardUid );
                            DebugUtil.Log("reward_uid:" + m_usrauth.RewardUid);
                        }

                        m_eStep = STEP.LOGIN_WEBVIEW;
                        break;
                    
                    case UserAuth.STATUS.QUIT:
                        returnToTop();
                        break;

                    case UserAuth.STATUS.WAIT:
                        break;
                }

                break;
            }
        
        // ログイン後にWebViewを開く.
        case STEP.LOGIN_WEBVIEW:
            // With the daily bit set, no web view opens here. Otherwise it opens when the
            // LOGIN_URL bit is set or when the server's openurl_version differs from the one saved
            // after the last view. For example, flags 4 opens it, and flags 20 goes straight to
            // VERSION.
            bool openurl = false;
            bool is_login_bonus = false;

            // ログインスタンプフラグ
            if ((m_entryData.flags & ENTRY_FLAG_LOGIN_URL) != 0)
            {
                openurl = true;
            }

            // デイリーログインスタンプフラグ
            if ((m_entryData.flags & ENTRY_FLAG_DAILY_LOGIN_URL) != 0)
            {
                is_login_bonus = true;
            }

            bool show_webview = false;
            string url_login = string.Empty;

            // ログインスタンプはログインスタンプメニューで開く
            if (is_login_bonus == false)
            {
                // WebViewの多重起動防止
                if (openurl || m_entryData.openurl_version != UserData.GetLoginViewUrlVersion())
                {
                    url_login = IxtaVel.ReqUrlTable.Ref(IxtaVel.ReqUrlTable.URL_ID.OPEN_WEBVIEW);
                    
                    if (!string.IsNullOrEmpty(url_login))
                    {
                        // The table entry is only checked for emptiness first; the final URL is
                        // then built from it together with the login key.
                        url_login = StringUtil.CreateUrl(IxtaVel.ReqUrlTable.Ref(IxtaVel.ReqUrlTable.URL_ID.OPEN_WEBVIEW), UserData.GetLoginKeyString());
                        show_webview = true;
                    }
                }
            }

            if (show_webview)
            {
                // 表示方法を仕分けるために以下の関数を挟みます
                m_openUrlInBrowser = WebViewKiwi.CheckWebViewOrBrowser(url_login);
                m_eStep = STEP.WAIT_WEBVIEW;
                m_webView.OpenURL(url_login, OnCloseWebViewAfterLogin);
            }
            else
            {
                m_eStep = STEP.VERSION;
            }
            break;

        
        // データバージョンチェック.
        case STEP.VERSION:
            // The step is set before StartCoroutine because Unity runs CheckVersion up to its
            // first yield at once, and CheckVersion assigns JEWELCONFIRM or DIFFDATA in that time;
            // assigning afterwards would overwrite that.
            m_eStep = STEP.WAITVERSION;
            StartCoroutine(CheckVersion());
            break;
        
        case STEP.WAITVERSION:
			break;

        /////////
        case STEP.JEWELCONFIRM:
            // Polls the confirmation started in CheckVersion. A fatal result returns to the title,
            // and any other finished result goes on to the data download.
            if (JewelConfirm.Instance.IsFinished)
            {
                if( JewelConfirm.Instance.IsFatal )
                {
                    returnToTop();
                    break;
                }

                m_eStep = STEP.DIFFDATA;
            }
            break;

        case STEP.WAIT_JEWELCONFIRM:
            break;

        // 差分データのバージョンチェック.
        case STEP.DIFFDATA:
        {
            // DownloadUpdateDataUpdate is pumped every frame and returns true only after the
            // completion notice succeeds in END3. Loading then restarts from the first load stage.
            if (DownloadUpdateDataUpdate() == true)
            {
                m_eStep = STEP.DATALOAD;
                m_eLoadStep = LOAD_STEP.SYSTEMDATA;

                // サウンドのリストを差し替え.
                {
                    byte[] data;
                    // The install may have replaced these files, so the sound lists are re-read
                    // from storage. A null load keeps the list already in the player.
                    data = FileUtil.Load("SoundList");
                    if (data != null)
                    {
                        m_Sound.InitList(data);
                    }
                    
                    data = FileUtil.Load("SoundAliasList");
                    if (data != null)
                    {
                        m_Sound.SetLabelAliasList(data);
                    }
                }
                
                WakeupVoice.LoadSetting();
            }
            break;
        }
        
        // 本データ読み込み.
        case STEP.DATALOAD:
            // Set before the coroutine starts because a stage can finish without yielding, for
            // example NOTIFYINFODATA with no ids, and RequestLoad then sets DATALOAD itself; that
            // value must not be overwritten.
            m_eStep = STEP.WAITLOAD;
            StartCoroutine(RequestLoad());
            break;
            
        case STEP.WAITLOAD:
            break;
        
        /////////
        // 起動ボイスのチェック.
        case STEP.IDLE:
            {
                // Runs once the voice settings are loaded. The checking flag is raised only around
                // Check, and a non-empty group plays a voice and fades the BGM, while otherwise
                // the flow goes to the login stamp when there is bonus history or straight to the
                // ad step.
                if (WakeupVoice.IsFinishedLoadSetting() && WakeupVoice.IsCheckingSetting() == false)
                {
                    WakeupVoice.SetCheckingSetting( true );
                    string voiceGroup = WakeupVoice.Check(0);
                    WakeupVoice.SetCheckingSetting( false );

                    DebugUtil.LogWarning(voiceGroup);

                    if (string.IsNullOrEmpty(voiceGroup) == false)
                    {
                        m_nSndHandle = m_Sound.PlayVoice(voiceGroup);
                        m_Sound.StopBgm(0.5f);
                        m_eStep = STEP.VOICE;
                    }
                    else if (GameWork.SystemData.login_bonus.history_num > 0)
                    {
                        m_eStep = STEP.LOGINSTAMP;
                    }
                    else
                    {
                        m_eStep = STEP.ADVERTISING;
                    }

                    // Saved whichever branch was taken, after the voice check.
                    UserData.Save();
                }
            }
            break;

        // 起動ボイス再生中.
        case STEP.VOICE:
            {
                // 再生が終わったら次へ.
                if (false == m_Sound.IsPlaying(m_nSndHandle))
                {
                    // Same choice as in IDLE, made only after the voice handle stops playing.
                    if (GameWork.SystemData.login_bonus.history_num > 0)
                    {
                        m_eStep = STEP.LOGINSTAMP;
                    }
                    else
                    {
                        m_eStep = STEP.ADVERTISING;
                    }
                }
            }
            break;


        // ログインスタンプ
        case STEP.LOGINSTAMP:
            // The step is set to the waiting state before the menu opens. The menu's CLOSE event
            // moves to ADVERTISING, and other events are ignored.
            m_eStep = STEP.WAIT_LOGINSTAMP;
            MenuManager menuCtrl = GameObject.Find("MenuManager").GetComponent<MenuManager>();
            menuCtrl.ShowLoginStampMenu((MenuBase sender, Menu.EVENT menu_event, object arg) => {
                if (menu_event == Menu.EVENT.CLOSE) {
                    m_eStep = STEP.ADVERTISING;
                }
            });
            break;

        case STEP.WAIT_LOGINSTAMP:
            break;

        // アドネットワーク
        case STEP.ADVERTISING:
            // Waits while the ad network reports busy, then starts the closing fade.
            if (ApplilinkNetwork.IsBusy())
            {
                break;
            }

            m_eStep = STEP.START_FADE;
            break;

        case STEP.WAIT_ADVERTISING:
            {
                if (ApplilinkNetwork.IsBusy()) {
                    break;
                }
                m_eStep = STEP.START_FADE;
            }
            break;
        
        case STEP.START_FADE:
            // メッセージ受け取りの開始
            NativeNotificationManager.StartCommunication();
			Fade.FadeOut( Color.black, 0.5f, false );

            // The recommend area is closed before leaving the scene; returnToTop does not reopen
            // it.
            ApplilinkNetwork.CloseRecommendAdArea();

            m_Sound.StopBgm( 0.5f );

            m_eStep = STEP.FADEOUT;
            break;
        
        // だんだん隠れてくのを終わるのを待つ.
        case STEP.FADEOUT:
            if( !Fade.IsFading() )
            {
                // The background texture is unloaded only once the fade has fully covered it.
                m_resourceManager.Unload( TITLE_BG );

                m_eStep = STEP.NEXTSCENE;
            }
            break;

        // 次のシーンへ行ってにゃあ～.
        case STEP.NEXTSCENE:
            // END does nothing, so the scene start is requested only once.
            m_sceneManager.StartRestaurant();
            m_eStep = STEP.END;
            break;
	

        // 推奨エリア.
        case STEP.RECOMMEND:
            break;

        // 低メモリ警告待ち.
        case STEP.LOWMEMORY_WARN:
            break;

        // WebView.
        case STEP.WAIT_WEBVIEW:
            break;

		case STEP.END:
			break;
        }
    }

    /**
     */
    void returnToTop(){
        // Goes back through FADEIN rather than straight to TITLESTART. With no fade running,
        // FADEIN passes on the next frame and clears m_isTapped first. m_eLoadStep and
        // m_eUpdateStep are not touched here.
        m_eStep = STEP.FADEIN;
        ApplilinkNetwork.SetRecommendAreaVisible(true);
    }

    /**
     */
    void ShowErrorDialog( NetCore.HTTP_ERROR error, bool retry=false )
    {
        // retry travels as the dialog argument and ErroDialogHandler casts it back to bool, so
        // every caller of this dialog must pass a bool.
        m_uiCtlr.ShowErrorDialog(
            error,
            false,
            ErroDialogHandler,
            retry
            );
    }
    
    /**
     */
    void ErroDialogHandler(object sender, UI_EVENT ui_event, object arg)
    {
        switch(ui_event){
        case UI_EVENT.TAP_OK:
            // A retry goes to DATALOAD with m_eLoadStep unchanged; RequestLoad returned before
            // incrementing it, so the same stage runs again.
            bool retry = (bool)arg;
            // リトライの場合は現在の読み込みステップを再度行うので、ここでは戻らない.
            if (!retry)
            {
                returnToTop();
            }
            else
            {
                m_eStep = STEP.DATALOAD;
            }
            break;
        }
    }

    /**
     * バージョンチェック.
     */
    IEnumerator CheckVersion()
    {
        // ダウンロードレベル.
        UserData.SetDownloadLevel( 0 );

        // Confirmation runs only when CheckReceipt reports something to check and StartConfirm
        // accepts; every other case goes straight to DIFFDATA. The step is assigned before the
        // first yield.
        if (JewelConfirm.Instance.CheckReceipt()) {
            if( JewelConfirm.Instance.StartConfirm(false) )
            {
                DebugUtil.Log("JewelConfirm");
                m_eStep = STEP.JEWELCONFIRM;
            }
            else
            {
                m_eStep = STEP.DIFFDATA;
            }
        }else{
            m_eStep = STEP.DIFFDATA;
        }
        yield return 0;
    }

    /**
     * バージョンのエラー処理のハンドラ.
     */
    void VersionCheckErrorHandler(object sender, UI_EVENT ui_event, object arg)
    {
        // Every button returns to the title. Yes also opens the store, or shows the no-network
        // message when the device reports no connection.
        HttpRequestManager.ClearError();

        switch(ui_event){
        case UI_EVENT.TAP_OK:	// OK.
        case UI_EVENT.TAP_NO:	// いいえ.
            returnToTop();
            break;
        case UI_EVENT.TAP_YES:	// はい.
            returnToTop();
            if (ConnectionStatus.GetStatus() == ConnectionStatus.Status.Unconnected) {
                // ストアに接続出来ない.
                string message = NetworkManager.GetErrorMessage(ERROR_CODE_NO_NETWORK);
                m_uiCtlr.ShowDialogOK(
                    Dialog.TYPE.NORMAL,
                    message,
                    null);
            }else{
                GameWork.OpenStore();
            }
            break;
        }
    }

    /**
     * 本データロード.
     */
    IEnumerator RequestLoad()
    {
        // Runs exactly one load stage per call. After the stage's coroutine ends, the shared
        // HttpRequestManager error decides the outcome, because each stage's own callback only
        // stores data on success.
        DebugUtil.Log("Title: start "+m_eLoadStep);
        switch(m_eLoadStep){
        case LOAD_STEP.SYSTEMDATA:
            yield return StartCoroutine(RequestSystemData());
            break;
            
        case LOAD_STEP.RECIPE:
            yield return StartCoroutine(RequestLoadRecipeInfo());
            break;

        case LOAD_STEP.FURNITURE:
            yield return StartCoroutine(RequestLoadFurnitureInfo());
            break;

        case LOAD_STEP.TEXTBL:
            yield return StartCoroutine(RequestLoadTextureTable());
            break;

        case LOAD_STEP.IDOL:
            yield return StartCoroutine(IdolWork.RequestLoadIdolInfoList());
            break;

        case LOAD_STEP.EVENT:
            yield return StartCoroutine(IdolWork.RequestLoadEventInfoList());
            break;

        case LOAD_STEP.FRIEND:
            yield return StartCoroutine(CommunityWork.RequestLoadFriendList());
            break;

        case LOAD_STEP.BLACKLIST:
            yield return StartCoroutine(CommunityWork.RequestLoadBlackList());
            break;

        case LOAD_STEP.TRACKLIST:
            yield return StartCoroutine(CommunityWork.RequestLoadTrackerList());
            break;

        case LOAD_STEP.ACTIVEUSER:
            yield return StartCoroutine(CommunityWork.RequestLoadActivePlayerList());
            break;
            
        case LOAD_STEP.RANKERLIST:
            yield return StartCoroutine(CommunityWork.RequestLoadRankerList());
            break;
            
        case LOAD_STEP.LAYOUT:
            yield return StartCoroutine(RequestLoadLayoutData());
            break;

        case LOAD_STEP.ITEMLIST:
            yield return StartCoroutine(ItemWork.RequestLoadItemInfo());
            break;

        case LOAD_STEP.ITEMNUM:
            yield return StartCoroutine(ItemWork.RequestLoadItemNum());
            break;

        case LOAD_STEP.NOTIFYINFOLIST:
            yield return StartCoroutine(RequestNotifyInfoList());
            break;

        case LOAD_STEP.NOTIFYINFODATA:
			// Bodies are fetched only for the ids of the forced notices. With no ids no request is
			// made and the stage counts as done.
			var idlist =
				from info in NotifyInfoWork.GetInfosForced()
				select info.id;

			int[] notify_info_ids = idlist.ToArray();

			if (notify_info_ids.Length > 0)
				yield return  StartCoroutine( RequestNotifyInfoData( notify_info_ids ) );
            break;

         case LOAD_STEP.CHALLENGE_QUESTS:
            yield return StartCoroutine( RequestChallengeQuest() );
            break;

        case LOAD_STEP.STAGEDATA:
            yield return StartCoroutine( RequestStageData() );
            break;
			
        case LOAD_STEP.RARITYDATA:
            yield return StartCoroutine(RequestSystemInfo());
            break;
        }

        if( HttpRequestManager.IsError() )
        {
            var error = (NetCore.HTTP_ERROR)HttpRequestManager.GetErrorCode();
            HttpRequestManager.ClearError();

			// A missing layout is answered by uploading the bundled default layout. If the upload
			// also fails, a retry dialog with the original error re-runs this LAYOUT stage; on
			// success the bytes are cached and loading continues.
			if (error == NetCore.HTTP_ERROR.ERROR_LAYOUT_NOT_FOUND) {
				// Layoutデータがないと起動できないので、デフォルトのレイアウトを登録する

				TextAsset asset = Resources.Load (GameWork.DefaultLayoutPath, typeof(TextAsset)) as TextAsset;

				yield return StartCoroutine (RequestPutLayoutData (asset.bytes));

				if (HttpRequestManager.IsError ()) {
					HttpRequestManager.ClearError ();
					ShowErrorDialog (error, true);
					yield break;
				}

				GameWork.CacheLayoutData (asset.bytes);

				Resources.UnloadAsset(asset);
			} else if (error == NetCore.HTTP_ERROR.ERROR_USER_CANCEL) {
				// キャンセルボタンが押されたら、起動前の画面に戻る
				returnToTop();
				yield break;
			} else {
				ShowErrorDialog( error );
				yield break;
			}
        }

        
        // On success the stage advances. Reaching END moves on to the voice check and refreshes
        // the player list status; otherwise DATALOAD starts the next stage on the next frame.
        DebugUtil.Log("Title: end   "+m_eLoadStep);
        //次のステップ.
        m_eLoadStep++;
        
        //終わったかどうか判断して、処理変わります.
        if( m_eLoadStep >= LOAD_STEP.END )
        {
            m_eStep = STEP.IDLE;
            DebugUtil.Log("Title: complete load step. ");

			// プレイヤー一覧のステータス情報を、最新の状態に更新する
			CommunityWork.UpdatePlayerListStatus();
        } else {
            m_eStep = STEP.DATALOAD;
        }
    }

    /**
	 * IDからレシピリストを取得.
     */
    IEnumerator RequestLoadRecipeInfo()
    {
        // The request-building pattern used by most loads: open a request slot, add the command
        // and its callback, and finish it into a RequestData. Then wait frame by frame until the
        // queue accepts it, until it starts by ID, and until the manager is idle.
        int nIndex = CommunicateManager.StartCreateRequest();
        
        CommunicateManager.AddRequest( nIndex, IxtaVel.Communicate.GET_RECIPE_LIST );

        CommunicateManager.SetCallback( nIndex, new CommunicateManager.GetRecipeListCallback(GetRecipeInfoHandler) );

        RequestData request = CommunicateManager.FinishCreateRequest( nIndex );
        
        while( !HttpRequestManager.AddRequest( request ) )
        {
            yield return 0;
        }
        
        while( !HttpRequestManager.IsStarted( request.ID ) )
        {
            yield return 0;
        }
        
        while( HttpRequestManager.IsBusy() ){
            yield return 0;
        }
    }
    
    /**
	 * レシピ一覧取得後のハンドラ.
     */
    private void GetRecipeInfoHandler( uint error, IxtaVel.RecipeInfoList res )
    {
        // Data is stored only on success. On failure nothing is kept, and RequestLoad sees the
        // manager's error.
        if( error == ERROR_CODE_OK )
        {
            RestaurantWork.Instance.SetRecipeList(res);
        }
    }
 
   /**
	 * IDから家具リストを取得.
     */
    IEnumerator RequestLoadFurnitureInfo()
    {
        int nIndex = CommunicateManager.StartCreateRequest();
        
        CommunicateManager.AddRequest( nIndex, IxtaVel.Communicate.GET_FURNITURE_LIST );

        // Same build-and-wait pattern as the recipe load, with the furniture callback.
        CommunicateManager.SetCallback( nIndex, new CommunicateManager.GetFurnitureListCallback(GetFurnitureInfoHandler) );

        RequestData request = CommunicateManager.FinishCreateRequest( nIndex );
        
        while( !HttpRequestManager.AddRequest( request ) )
        {
            yield return 0;
        }
        
        while( !HttpRequestManager.IsStarted( request.ID ) )
        {
            yield return 0;
        }
        
        while( HttpRequestManager.IsBusy() ){
            yield return 0;
        }
    }
    
    /**
	 * 家具一覧取得後のハンドラ.
     */
    private void GetFurnitureInfoHandler( uint error, IxtaVel.FurnitureInfoList res )
    {
        if( error == ERROR_CODE_OK ) 
        {
            RestaurantWork.Instance.SetFurnitureList(res);
        }
    }

    /**
     */
    private IEnumerator RequestLoadTextureTable()
    {
        int nIndex = CommunicateManager.StartCreateRequest();

        CommunicateManager.AddRequest( nIndex, IxtaVel.Communicate.GET_TEXTURE_TBL );
        // Same pattern; the callback stores the texture table in GameWork when the request
        // succeeds.
        CommunicateManager.SetCallback( nIndex, new CommunicateManager.GetTextureTblCallback(GetTextureTableHandler) );

        RequestData request = CommunicateManager.FinishCreateRequest( nIndex );
        while( !HttpRequestManager.AddRequest( request ) )
        {
            yield return 0;
        }
        
        while( !HttpRequestManager.IsStarted( request.ID ) )
        {
            yield return 0;
        }
        
        while( HttpRequestManager.IsBusy() ){
            yield return 0;
        }
    }
    
    private void GetTextureTableHandler( uint error, IxtaVel.ResGetTextureTbl res )
    {
        if( error == ERROR_CODE_OK )
        {
            GameWork.SetTextureTable(res);
        }
    }

    
    /**
     * レイアウトデータ読込.
     */
    IEnumerator RequestLoadLayoutData()
    {
        int nIndex = CommunicateManager.StartCreateRequest();

        Dictionary<string, System.Object> dicParam = new Dictionary<string, System.Object>(); 
        
        // The user ID is cast to int before it goes into the request parameters.
        dicParam.Add( "uid", (int)UserData.GetUserID() );

        CommunicateManager.AddRequest( nIndex, IxtaVel.Communicate.GET_LAYOUT_DATA, dicParam );

        CommunicateManager.SetCallback( nIndex, new CommunicateManager.GetLayoutDataCallback(GetLayoutDataCbFunc) );

        RequestData request = CommunicateManager.FinishCreateRequest( nIndex );
        
        while( !HttpRequestManager.AddRequest( request ) )
        {
            yield return 0;
        }
        
        while( !HttpRequestManager.IsStarted( request.ID ) )
        {
            yield return 0;
        }
        
        while( HttpRequestManager.IsBusy() ){
            yield return 0;
        }
    }
    
    private void GetLayoutDataCbFunc( uint error, IxtaVel.ResGetLayoutData res )
    {
        if( error == ERROR_CODE_OK )
        {
            // One response updates both the restaurant's action control data and the cached layout
            // bytes.
            RestaurantWork.Instance.UpdateActionCtrlData( res.action_data );
            GameWork.CacheLayoutData( res.layout );
        }
    }
    
    /**
     * お知らせ母艦リスト取得.
     */
    IEnumerator RequestNotifyInfoList()
    {	
        // NotifyInfoWork builds the request itself, but the same three waits as the other loads
        // apply.
        RequestData request = NotifyInfoWork.CreateRequestNotifyInfoListForced();
        
        while( !HttpRequestManager.AddRequest( request ) )
        {
            yield return 0;
        }

        while( !HttpRequestManager.IsStarted( request.ID ) )
        {
            yield return 0;
        }
        
        while( HttpRequestManager.IsBusy() ){
            yield return 0;
        }
		// The notice body dictionary is cleared after the list arrives and before NOTIFYINFODATA
		// fetches fresh bodies.
		NotifyInfoWork.NotifyDataDictionary.Clear();
    }
    
    
    /**
     * お知らせの本体を取得.
     */
    IEnumerator RequestNotifyInfoData( int[] ids )
    {
        RequestData request = NotifyInfoWork.CreateRequestNotifyInfoDataForced( ids );

        while( !HttpRequestManager.AddRequest( request ) )
        {
            yield return 0;
        }
        
        while( !HttpRequestManager.IsStarted( request.ID ) )
        {
            yield return 0;
        }
        
        while( HttpRequestManager.IsBusy() ){
            yield return 0;
        }
    }

    /**
     */
    private IEnumerator RequestSystemData()
    {
        int nIndex = CommunicateManager.StartCreateRequest();

        CommunicateManager.AddRequest( nIndex, IxtaVel.Communicate.GET_SYSTEM_DATA );
        CommunicateManager.SetCallback( nIndex, new CommunicateManager.GetSystemDataCallback(GetSystemDataHandler) );

        RequestData request = CommunicateManager.FinishCreateRequest( nIndex );
        while( !HttpRequestManager.AddRequest( request ) )
        {
            yield return 0;
        }
        
        while( !HttpRequestManager.IsStarted( request.ID ) )
        {
            yield return 0;
        }
        
        while( HttpRequestManager.IsBusy() ){
            yield return 0;
        }
    }

    private IEnumerator RequestChallengeQuest()
    {
      
      // The flag is reset first, then set by the completion lambda or by CommunicateHandler's
      // error callback, so the loop below ends on success or failure.
      m_completeCommunicate = false;

      Stage.Manager.Instance.DownloadStageQuestList(
                CommunicateHandler,
                true,   // 大試練が初期化済みでもダウンロードする
                 (arg) => { // onCompleted
                 m_completeCommunicate = true;
             },
             null,
             null );

        while(!m_completeCommunicate)
        {
          yield return 0;
        }
        
    }

    private IEnumerator RequestStageData()
    {
      // Same flag protocol as RequestChallengeQuest, for the first stage data download.
      m_completeCommunicate = false;

      //初回のステージダウンロード
      Stage.Manager.Instance.DownloadInitialStageData(
                CommunicateHandler,
                ( stageData, arg ) => { // onCompleted
                m_completeCommunicate = true;
            },
            null,
            null
        );

      while(!m_completeCommunicate)
      {
        yield return 0;
      }
    }

    /// <summary>
    /// The stage manager hands over a builder. Its error callback also sets m_completeCommunicate
    /// so a failed request ends the waiting loop, and a null request means nothing is queued.
    /// </summary>
    private void CommunicateHandler(Stage.CommunicateImpl impl, object arg)
    {
      var req = (RequestData)impl(arg,
          (uint error) => m_completeCommunicate = true 
          );

      if( req != null )
      {
        HttpRequestManager.AddRequest(req);
      }
    }


    /**
     */
    IEnumerator RequestSystemInfo()
    {
        // All four system info commands travel in one RequestData, and their results arrive
        // through the single callback registered below.
        int nIndex = CommunicateManager.StartCreateRequest();
        
        CommunicateManager.AddRequest( nIndex, IxtaVel.Communicate.SYSTEM_INFO_RARE );
        CommunicateManager.AddRequest( nIndex, IxtaVel.Communicate.SYSTEM_INFO_RATE );
        CommunicateManager.AddRequest( nIndex, IxtaVel.Communicate.SYSTEM_INFO_TENSION );
        CommunicateManager.AddRequest( nIndex, IxtaVel.Communicate.SYSTEM_INFO_ENTER_TEXT );

        CommunicateManager.SetCallback( nIndex, new CommunicateManager.SystemInfoRareCallback(SystemInfoCbFunc) );
        
        RequestData request = CommunicateManager.FinishCreateRequest( nIndex );
        
        while( !HttpRequestManager.AddRequest( request ) )
        {
            yield return 0;
        }
        
        while( !HttpRequestManager.IsStarted( request.ID ) )
        {
            yield return 0;
        }
        
        while( HttpRequestManager.IsBusy() ){
            yield return 0;
        }
    }

    /**
     */
    private void SystemInfoCbFunc( uint error, IxtaVel.ResCommunicateData res )
    {
        if( error == ERROR_CODE_OK )
        {
            RestaurantWork.Instance.SetSystemInfo(res);
        }
    }

    /**
     */
    private void GetSystemDataHandler( uint error, IxtaVel.SystemData res )
    {
        // The sort by action_id lets BinarySearch find each comment's data. For ids [3, 7, 12],
        // searching 7 returns 1, while searching 8 returns a negative index and that comment is
        // skipped.
        if( error == ERROR_CODE_OK )
        {
            GameWork.SystemData = res;

            // 行動データの連想配列化
            if( res.action_data != null )
            {
                var dataComparer = new IdolActionDataComparer();
                res.action_data.dataList.Sort( dataComparer );

                List<Restaurant.IdolCommentData> comments = new List<Restaurant.IdolCommentData>();
                foreach( Restaurant.ActionInfo info in res.action_data.infoList )
                {
                    if( info.type == Restaurant.ACTION_TYPE.ACTION_IDOL_COMMENT )
                    {
                        // The probe needs only action_id set, because the comparer looks at
                        // nothing else.
                        Restaurant.ActionData a_data = new Restaurant.ActionData();
                        a_data.action_id = info.action_id;
                        int index = res.action_data.dataList.BinarySearch( a_data, dataComparer );
                        DebugUtil.Log("action_id:"+info.action_id+", index:"+index);
                        if( index >= 0 )
                        {
                            Restaurant.IdolCommentData commentData = 
                                new Restaurant.IdolCommentData( info.target, res.action_data.dataList[index].bin );

                            comments.Add( commentData );
                        }
                    }
                }

                // Comments are built only for infos of the idol comment type and only when
                // matching data exists; the list is handed over in one call.
                GameWork.SetFreeActionMessages( comments, true );
            }
        }
    }


    /**
     */
    IEnumerator RequestPutLayoutData( byte[] data )
    {
        int nIndex = CommunicateManager.StartCreateRequest();

        Dictionary<string, System.Object> dicParam = new Dictionary<string, System.Object>(); 

        dicParam.Add( "layout", data);
        dicParam.Add( "size", data.Length );
        dicParam.Add( "chairs", 3 ); // 椅子数が増えるとレイアウトデータがチェック失敗する。
        {
            // The support point map has keys 1 through 6, each with the value 0.
            Dictionary<int, int> dicSuppotPoint = new Dictionary<int, int>();
            for( int j=1; j<=6; ++j ) { 
                dicSuppotPoint.Add( j, 0 );
            }
            dicParam.Add( "idol_support_point", dicSuppotPoint );
        }

        CommunicateManager.AddRequest( nIndex, IxtaVel.Communicate.PUT_LAYOUT_DATA, dicParam );

        CommunicateManager.SetCallback( nIndex, new CommunicateManager.PutLayoutDataCallback(PutLayoutDataCbFunc) );

        RequestData request = CommunicateManager.FinishCreateRequest( nIndex );
        
        while( !HttpRequestManager.AddRequest( request ) )
        {
            yield return 0;
        }
        
        while( !HttpRequestManager.IsStarted( request.ID ) )
        {
            yield return 0;
        }
        
        while( HttpRequestManager.IsBusy() ){
            yield return 0;
        }
    }

    private void PutLayoutDataCbFunc( uint error, IxtaVel.ResPutLayoutData res )
    {
        if( error == ERROR_CODE_OK )
        {
            RestaurantWork.Instance.UpdateActionCtrlData( res.action_data );
        }
    }
    /***********************************************************************

        メッセージ処理.
    
     ***********************************************************************/

    /**
     * タイトル画面タップ.
     */
    private void OnTapStart()
    {
        // Taps count only while waiting on the title. The recommend area is hidden here and shown
        // again by returnToTop or by declining the terms.
        if( m_eStep == STEP.TITLESTART )
        {
            m_isTapped = true;

            m_Sound.PlaySe( "SE_JIN_COME_IDOL", 0.0f );

            // 推奨エリア.
            ApplilinkNetwork.SetRecommendAreaVisible( false );
        }
    }

    /**
     * サポートボタンタップ.
     */
    private void OnTapSupport()
    {
        // Moves to SUPPORT so further title taps are ignored until SupportDialogHandler puts the
        // step back.
        if( m_eStep == STEP.TITLESTART )
        {
            m_eStep = STEP.SUPPORT;

            m_Sound.PlaySe( "SE_SYS_TOUCH", 0.0f );
            ShowSupportDialog();
        }
    }
        
    /**
     */
    private void ShowSupportDialog()
    {
        string message = TextResource.GetText( TEXT_ID_ST_SUPPORT );
        m_uiCtlr.ShowDialogYesNo(
            Dialog.TYPE.NORMAL,
            message,
            new UIHandler(SupportDialogHandler));

        // 推奨エリア.
        ApplilinkNetwork.SetRecommendAreaVisible( false );
    }

    /**
     * サポートダイアログのハンドラ.
     */
    private void SupportDialogHandler( object sender, UI_EVENT ui_event, object arg)
    {
        switch(ui_event){
        case UI_EVENT.TAP_YES:	// はい.
            // インストールトーク経由でお問い合わせページを開く.
            string url = StringUtil.CreateInquiryUrl( "https://support.example/inquiry/android/Form", UserData.GetPlusPass() );
            Application.OpenURL( url );
            m_isInquiry = true;
            m_eStep = STEP.TITLESTART;
            break;

        case UI_EVENT.TAP_NO:	// いいえ.
            ApplilinkNetwork.SetRecommendAreaVisible( true );
            m_eStep = STEP.TITLESTART;
            break;
        }
    }
    
    /**
     * WebViewを閉じた際のコールバック（利用規約）.
     */
    private void OnCheckedTerm( uint ret )
    {
        // Any non-zero result counts as agreement. Setting m_isTapped as well makes TITLESTART
        // continue on the next frame as if the player had tapped again.
        bool checked_term = false;
        if( ret != 0 ) {
            checked_term = true;
        }
        m_agreement = checked_term;
        m_isTapped = checked_term;

        m_eStep = STEP.TITLESTART;

        // チェックしてないとき.
        if( !m_isTapped ) {
            // 推奨エリア.
            ApplilinkNetwork.SetRecommendAreaVisible( true );
        }
    }

    /**
     * WebViewを閉じた際のコールバック（サポート）.
     */
    private void OnSupportPageClose( uint ret )
    {
        // Returns to the title and shows the recommend area again.
        m_eStep = STEP.TITLESTART;
        // 推奨エリア.
        ApplilinkNetwork.SetRecommendAreaVisible( true );
    }
    
    /**
     */
    private bool DownloadUpdateDataUpdate()
    {
        // Pumped once per frame from the DIFFDATA step. It returns true only in END3 after the
        // completion notice succeeds, and false for every other step and frame.
        bool ret = false;

        switch( m_eUpdateStep )
        {
        case UpdateStep.GET_TYPE:
        {
            // ダウンロードレベル.
            UserData.SetDownloadLevel( 0 );

            // WAIT_CB is set before the request is queued; GetDownloadDataTypeCbFunc moves on to
            // DL_TYPE whether or not the request failed.
            m_eUpdateStep = UpdateStep.WAIT_CB;
            
            int nIndex = CommunicateManager.StartCreateRequest();
            {
                Dictionary<string, System.Object> dicParam = new Dictionary<string, System.Object>(); 
                
                // The server decides what to send from the platform, the Unity and client
                // versions, the currently installed data version and the first-download flag.
                dicParam.Add( "platform", DeviceType.Platform );
                dicParam.Add( "uver", DeviceType.UnityVersion );
                dicParam.Add( "cver", APP_VERSION );
                dicParam.Add( "dver", UserData.GetDownloadDataVersion() );
                dicParam.Add( "v2dlfirst", UserData.GetV2DLFirst() );

                CommunicateManager.AddRequest( nIndex, IxtaVel.Communicate.GET_DOWNLOAD_DATA_TYPE, dicParam );
                CommunicateManager.SetCallback( nIndex, new CommunicateManager.GetDownloadDataTypeCallback(GetDownloadDataTypeCbFunc) );
            }
            
            RequestData request = CommunicateManager.FinishCreateRequest( nIndex );
            
            // Clearing first means any error seen in DL_TYPE comes from this request.
            HttpRequestManager.ClearError();
            HttpRequestManager.AddRequest( request );
            break;
        }

        case UpdateStep.ERROR:
        // Idle steps that wait for DiffDownloadErrorHandler or the type callback to set the next
        // step.
        case UpdateStep.WAIT_CB:
            break;
        
        case UpdateStep.DL_TYPE:
            if( !HttpRequestManager.IsBusy() )
            {
                if( HttpRequestManager.IsError() )
                {
                    uint error = HttpRequestManager.GetErrorCode();
                    HttpRequestManager.ClearError();
    
                    // This code means there is nothing new, and the flow goes back to the title
                    // through the TITLE step.
                    if( error == ERROR_CODE_NO_UPDATE )
                    {
                        // ダウンロードデータに更新なし.
                        m_eUpdateStep = UpdateStep.TITLE;
                        break;
                    }

                    m_eUpdateStep = UpdateStep.ERROR;
                    
                    string message = NetworkManager.GetErrorMessage( error );
                    ShowDiffDownloadErrorDialog( message, UpdateStep.TITLE );
                }
                else
                {

                // An empty list skips straight to END, which still sends the completion notice.
                if( m_downloadList.download_info == null || m_downloadList.download_info.Count == 0 )
                {
                    m_eUpdateStep = UpdateStep.END;
                    break;
                }

                // すでにダウンロード中のデータがあるか、チェック.
                m_downloadDataIndex = UserData.GetDownloadDataIndex();
                m_downloadedSize = UserData.GetDownloadedDataSize();


                // The resume point is kept only when the saved hash list matches the server's list
                // for this version entry for entry and in order; any difference restarts the
                // version from its first file.
                if( m_downloadList.download_info.TryGetValue( m_downloadingVer, out m_downloadKeyPair ) )
                {

                    if( (m_downloadDataIndex > 0) || (m_downloadedSize > 0) )
                    {
                        // ローカルリストとサーバーのリストのチェック.
                        Func<byte[][], bool> chk = ( localList ) => 
                        {
                            if( localList.Length != m_downloadKeyPair.Count ) { return false; }
                            for( int i=0; i<localList.Length; ++i ) {
                                if( !localList[i].SequenceEqual( m_downloadKeyPair[i].sha ) ) {
                                    return false;
                                }
                            }
                            return true;
                        };

                        if( !chk( UserData.GetDownloadingList() ) )
                        {
                            DebugUtil.LogWarning("TitleMain.DownloadUpdateDataUpdate: not match local downloading list.");
                            
                            m_downloadDataIndex = 0;
                            m_downloadedSize = 0;
                        }
                    }
                }

                // 残りのダウンロードサイズ.
                uint totalSize = m_downloadList.dl_size;
                // The size shown is what remains. If the saved size exceeds the total, the full
                // total is shown instead of a wrapped unsigned value.
                if( m_downloadList.dl_size >= m_downloadedSize )
                {
                    totalSize = m_downloadList.dl_size - m_downloadedSize;
                }
                else
                {
                    DebugUtil.LogWarning("TitleMain.DownloadUpdateDataUpdate: downloaded size over total size.");
                }

                // The size is rounded to MB, always rounded up by one tenth. For example,
                // 5,000,000 bytes is about 4.768 MB, times 10 is 47.68, floor 47, plus 1 gives 48,
                // so 4.8 MB; exactly 3 MiB shows as 3.1.
                float totalMB = ((float)(totalSize) / 1024.0f / 1024.0f);
                totalMB = totalMB * 10.0f;;
                totalMB = Mathf.Floor(totalMB);
                totalMB = totalMB + 1.0f;
                totalMB = totalMB / 10.0f;

                // データダウンロード前に確認ダイアログを挟む.
                m_eUpdateStep = UpdateStep.ERROR;
                string message = TextResource.GetText( TEXT_ID_IN_DIFFDOWNLOAD_DIALOG );
                ShowDiffDownloadErrorDialog( string.Format( message, totalMB.ToString("0.0") ), UpdateStep.GET_DATA );

                    
                // Counts files across all versions, minus those already done. For example, 3 + 2
                // files with a resume index of 1 gives 4, and a zero count is clamped to 1 so
                // later progress divisions are never by zero.
                m_downloadNum = 0;
                foreach( KeyValuePair<int, List<IxtaVel.DownloadKeyPair>> pair in m_downloadList.download_info )
                {
                    m_downloadNum += pair.Value.Count;
                }
                if( m_downloadNum > m_downloadDataIndex )
                {
                    m_downloadNum -= m_downloadDataIndex;
                }
                if( m_downloadNum == 0 )
                {
                    DebugUtil.LogError("DownloadNum == 0!");
                    m_downloadNum = 1;
                }

                m_downloadedNum = 0;

                m_fProgressNow = 0;
                m_fProgressTotal = m_downloadNum;
                // Each file counts twice, once for download and once for install, so 4 files give
                // 8 progress units.
                m_fProgressTotal *= 2; // データ*2 . [ download | install ]
                }
            }
            break;

        case UpdateStep.GET_DATA:
            // The current version's hash list is saved before the first file starts so a later
            // launch can validate the resume point. If the version is not in the list, the step
            // stays here.
            if( m_downloadList.download_info != null &&
                m_downloadList.download_info.TryGetValue( m_downloadingVer, out m_downloadKeyPair ) )
            {
                List<byte[]> ddList = new List<byte[]>();
                foreach(IxtaVel.DownloadKeyPair pair in m_downloadKeyPair)
                {
                    ddList.Add( pair.sha );
                }
                UserData.SetDownloadingList(ddList.ToArray());
                UserData.Save();
                StartDownload();
            }
            break;

        case UpdateStep.DL_DATA:
            if (m_wwwGet != null && string.IsNullOrEmpty( m_wwwGet.error ) && !m_isTimeOutWWW )
            {
                // Worked example: with 2 of 8 units done and the WWW at 0.5, overall progress is
                // 2.5 / 8 = 0.3125. The file bar covers only its first half, 0.25, while
                // downloading.
                ShowDownloadProgress( true, (m_fProgressNow + m_wwwGet.progress) / ( m_fProgressTotal ) );
                ShowDownloadFileProgress( true, (m_wwwGet.progress) / 2.0f );
                if( m_wwwGet.isDone )
                {
                    DeviceInfo.IdleTimerDisabled (false);

                    // Ends HttpGet and its TimeOutCheck, together with any other coroutine running
                    // on this component.
                    StopAllCoroutines();

					TitleMain.IsDataDownloading = false;

                    bool isDLError = false;

                    // エラー判定.
                    if (!string.IsNullOrEmpty(m_wwwGet.error) || m_isTimeOutWWW)
                    {
                        // エラー.
                        isDLError = true;
                    }
                    else 
                    {
                        // SHA1チェック.
                        byte[] checkHash = new SHA1Managed().ComputeHash( m_wwwGet.bytes );
                        // The file was requested by this same hash, so a body with a different
                        // SHA-1 is treated as a failed download.
                        if( !checkHash.SequenceEqual( m_downloadKeyPair[m_downloadDataIndex].sha ) ) {
                            isDLError = true;
                        }
                        // Camellia復号.
                        else
                        {
                            // 初期化.
                            string iv = "0000000000000000";

                            // The body is decrypted with this file's crypt_key in CFB mode. The
                            // output buffer is the same length as the input because CFB needs no
                            // padding.
                            NetCore.Camellia enc = new NetCore.Camellia();
                            enc.Init( true, m_downloadKeyPair[m_downloadDataIndex].crypt_key );
                            NetCore.CFB mode = new NetCore.CFB( enc, iv );

                            // デコード.
                            byte[] decData = new byte[m_wwwGet.bytes.Length];
                            mode.Decrypt( m_wwwGet.bytes, decData );
                            
                            // インストール.
                            if (decData != null && decData.Length > 0 && 
                                m_PackInstaller.SetData( decData, 0, decData.Length))
                            {
                                // The saved byte count grows only after the installer accepts the
                                // data. It is written to UserData only after the install succeeds.
                                m_downloadedSize += (uint)decData.Length;

                                // Install runs incrementally in the INSTALL step; the completed
                                // download adds one progress unit.
                                m_PackInstaller.StartDeleteAndInstall();
                                m_eUpdateStep = UpdateStep.INSTALL;
                            

                                m_uiCtlr.ShowAccess( true );
                            
                                // プログレスバー計算.
                                m_fProgressNow ++;

                                // 終了処理.
                                DisposeWWW();
                            }
                            else
                            {
                                isDLError = true;
                            }
                        }
                        
                    }

                    // ダウンロード.
                    if (isDLError)
                    {
                        ShowDownloadError();
                    }
                    
                }
            }
            else
            {
                // Reached when the WWW is gone, has an error or was timed out. The keep-awake
                // timer is released and the download flag cleared before the error dialog.
                DisposeWWW();

                DebugUtil.LogWarning("Download error");
                DeviceInfo.IdleTimerDisabled(false);

				TitleMain.IsDataDownloading = false;

                // エラー表示.
                ShowDownloadError();
            }
            break;
        
        case UpdateStep.INSTALL:
            // The installer is stepped once per frame, and its progress drives the second half of
            // both bars until it reports not busy.
            m_PackInstaller.UpdateDeleteAndInstall();
            
            if( !m_PackInstaller.IsBusy() )
            {
                m_uiCtlr.ShowAccess( false );

                // インストーラを破棄.
                m_PackInstaller.Release();
            
                // テキストキャッシュクリア.
                TextResource.ClearCache();
                
                // エラー処理.
                if (m_PackInstaller.IsError())
                {
                    // An install failure goes back to the title after the dialog.
                    m_eUpdateStep = UpdateStep.ERROR;
                    string errmsg = TextResource.GetText( TEXT_ID_IN_DIFFDOWNLOAD_INSTALLERROR );
                    ShowDiffDownloadErrorDialog( errmsg, UpdateStep.TITLE );
                    break;
                }

                // プログレスバー.
                m_fProgressNow ++;
                m_downloadDataIndex ++;
                m_downloadedNum ++;
                ShowDownloadFileProgress(true, 1.0f);

                // More files remain in this version, so the resume point is saved before the next
                // download starts.
                if (m_downloadDataIndex < m_downloadKeyPair.Count)
                {
                    // セーブ.
                    UserData.SetDownloadedDataSize( m_downloadedSize );
                    UserData.SetDownloadDataIndex( m_downloadDataIndex );
                    UserData.Save();

                    StartDownload();
                }
                else
                {
                    // The version is complete: its name is saved as the installed data version,
                    // the first-download flag is cleared and the resume state is reset.
                    m_downloadDataIndex = 0;
                    m_downloadListIndex ++;
                    m_downloadedSize = 0;

                    DebugUtil.Log("save:"+m_downloadingVerName);                    
                    UserData.SetDownloadDataVersion(m_downloadingVerName);
                    if (UserData.GetV2DLFirst())
                    {
                        UserData.SetV2DLFirst(false);
                    }
                    UserData.SetDownloadDataIndex(m_downloadDataIndex);
                    UserData.SetDownloadedDataSize( m_downloadedSize );
                    UserData.ClearDownloadingList();

                    UserData.Save();

                    // nextファイルがなければおわしまい.
                    if (m_downloadListIndex < m_downloadList.ver_list.Count)
                    {
                        if (!m_downloadList.ver_names.TryGetValue(m_downloadList.ver_list[m_downloadListIndex], out m_downloadingVerName))
                        {
                            DebugUtil.LogError("ver_name not found : ver" + m_downloadList.ver_list[m_downloadListIndex]);
                        }
                        m_downloadingVer = m_downloadList.ver_list[m_downloadListIndex];
                        // 次のファイル開始!
                        m_eUpdateStep = UpdateStep.GET_DATA;
                    }
                    else 
                    {
                        // 終わり.
                        m_eUpdateStep = UpdateStep.COMPLETE;
                    }
                }
            }
            else
            {                
                // インストール中のプログレス.
                ShowDownloadProgress( true, 
                    (m_fProgressNow + m_PackInstaller.Progress) / (m_fProgressTotal) );
                ShowDownloadFileProgress( true, 
                    (1.0f + m_PackInstaller.Progress) / 2.0f );
            }
            break;

        case UpdateStep.COMPLETE:
            // ダウンロード完了.
            {
                // Held in ERROR while the completion dialog is open; OK moves to END.
                m_eUpdateStep = UpdateStep.ERROR;
                ShowDownloadProgress( false, 0 );
                ShowDownloadFileProgress( false, 0 );

                // 差分ダウンロード完了イベント送信.
                PartyTrackLaunch.SendEvent(PartyTrackDef.EVENT_ID.DIFF_DOWNLOAD); 

                string message = TextResource.GetText( TEXT_ID_IN_DIFFDOWNLOAD_END );       // 差分データダウンロードが完了しました。

                ShowDiffDownloadErrorDialog(message, UpdateStep.END);
            }
            break;

        // 終了処理.
        case UpdateStep.END:
            // Releases the installer and tells the server the download finished. END2 idles until
            // CompDownloadDataCbFunc moves to END3.
            m_PackInstaller.Release();

            m_eUpdateStep = UpdateStep.END2;

            {
                int nIndex = CommunicateManager.StartCreateRequest();
                
                CommunicateManager.AddRequest( nIndex, IxtaVel.Communicate.COMP_DOWNLOAD_DATA );
                CommunicateManager.SetCallback( nIndex, new CommunicateManager.CompDownloadDataCallback(CompDownloadDataCbFunc) );
                
                RequestData request = CommunicateManager.FinishCreateRequest( nIndex );

                HttpRequestManager.ClearError();
                HttpRequestManager.AddRequest( request );
            }
            break;

        case UpdateStep.END2:
            break;

        // 終了処理完了待ち.
        case UpdateStep.END3:
            // Success is judged by the manager's error state, not by the callback. Resetting to
            // GET_TYPE means the next DIFFDATA pass starts a fresh type query.
            if (!HttpRequestManager.IsBusy())
            {
                if (!HttpRequestManager.IsError())
                {
                    m_eUpdateStep = UpdateStep.GET_TYPE;
                    //ここに来たらアップデートも終わったので、gameにいく
                    ret=true;

                }
                else
                {
                    uint error = HttpRequestManager.GetErrorCode();
                    HttpRequestManager.ClearError();
                    m_eUpdateStep = UpdateStep.ERROR;
                    string message = NetworkManager.GetErrorMessage( error );
                    ShowDiffDownloadErrorDialog(message, UpdateStep.TITLE);
                }
            }
            break;

        case UpdateStep.TITLE:
            // Hides both progress bars and returns to the title with the download machine reset to
            // its start.
            m_PackInstaller.Release();
            ShowDownloadProgress( false, 0 );
            ShowDownloadFileProgress( false, 0 );
            returnToTop();
            m_eUpdateStep = UpdateStep.GET_TYPE;
            break;
        }
        return ret;
    }
    
    /**
     * ダウンロードデータ取得待ち.
     */
    public void GetDownloadDataTypeCbFunc( uint error, IxtaVel.ResGetDownloadDataType res )
    {
        // A success resets the list position and picks the first version. m_downloadingVer stays 0
        // when that version has no name entry.
        if( error == ERROR_CODE_OK )
        {
            m_downloadList = res;
            m_downloadListIndex = 0;
            m_downloadingVer = 0;
            m_downloadingVerName = string.Empty;
            if (res.ver_list != null && res.ver_names != null)
            {
                if (!res.ver_names.TryGetValue(res.ver_list[m_downloadListIndex], out m_downloadingVerName))
                {
                    DebugUtil.LogError("ver_name not found : ver" + res.ver_list[m_downloadListIndex]);
                }
                else {
                    m_downloadingVer = res.ver_list[m_downloadListIndex];
                }
            }
        }
        
        // Moves on even on error, because DL_TYPE reads the manager's error itself.
        m_eUpdateStep = UpdateStep.DL_TYPE;
    }

    /**
     * データダウンロード完了後処理完了待ち.
     */
    public void CompDownloadDataCbFunc( uint error )
    {
        // Advances whatever the error; END3 checks the manager's error state.
        m_eUpdateStep = UpdateStep.END3;
    }

    
    /**
     */
    private void ShowDiffDownloadErrorDialog( string message, object arg )
    {
        // arg is the UpdateStep to resume once the player presses OK.
        m_uiCtlr.ShowDialogOK(
            Dialog.TYPE.NORMAL,
            message,
            new UIHandler(DiffDownloadErrorHandler), arg
        );
    }
    
    /**
     */
    private void DiffDownloadErrorHandler( object sender, UI_EVENT ui_event, object arg ) 
    {
        switch( ui_event )
        {
        case UI_EVENT.TAP_OK:	// OKボタン.
            HttpRequestManager.ClearError();
            // The boxed step is unboxed and restored; 0 is GET_TYPE, for which an empty overall
            // bar is drawn.
            m_eUpdateStep = (UpdateStep)arg;
            if( m_eUpdateStep == 0 )
            {
                // 終わって戻るときにはこっちではなく、ただのタイトル.
                ShowDownloadProgress(true, 0.0f);
            }
            break;
        }
    }

    /**
     */
    private void ShowDownloadProgress( bool enable, float progress )
    {
        // Shows files done over files to do, such as "1/4", 32 units above the per-file bar, with
        // the background bar drawn full.
        if( enable )
        {
            m_uiFramedText.Text = string.Format("{0}/{1}", m_downloadedNum, m_downloadNum);
            m_uiFramedText.transform.localPosition = m_ProgressBarForFile.transform.localPosition
                                                   + new Vector3( 0, 32, 0 );
            m_ProgressBar.Progress = progress;
            m_ProgressBar2.Progress = 1.0f;
        }
        else
        {
            m_uiFramedText.Text = string.Empty; 
            m_ProgressBar.Progress = 0;
            m_ProgressBar2.Progress = 0;
        }
    }
    
    /**
     * ファイル毎のプログレスバー表示.
     */
    private void ShowDownloadFileProgress( bool enable, float progress )
    {
        if( enable ) 
        {
            m_ProgressBarForFile.Progress = progress;
            m_ProgressBarForFile2.Progress = 1.0f;
        }
        else
        {
            m_ProgressBarForFile.Progress = 0;
            m_ProgressBarForFile2.Progress = 0;
        }
    }
    
    /**
     */
    private void DialogHandlerAppQuit( object sender, UI_EVENT ui_event, object arg ) 
    {
        // No simply closes the dialog and lets the back button open it again.
        switch( ui_event )
        {
        case UI_EVENT.TAP_YES:	// はいボタン.
	        // 終了.
			Application.Quit();
            break;
        
        case UI_EVENT.TAP_NO:	// いいえボタン.
            m_showCloseDlg = false;
            break;
        }
    }

    /**
     */
    private void DialogHandlerLowMemoryWarn( object sender, UI_EVENT ui_event, object arg ) 
    {
        switch( ui_event )
        {
        case UI_EVENT.TAP_OK:	// OKボタン.
	        // タイトル画面へ.
			m_eStep = STEP.TITLESTART;
            break;
        }
    }
    
    /**
     */
    private IEnumerator RequestEntry()
    {
        // The request is queued once without checking whether it was accepted. The coroutine then
        // waits for it to start and finish, and EntryCallback decides the next step.
        RequestData request = new RequestData(RequestData.TYPE.ENTRY);
        request.SetCallback(new IxtaVel.ReqEntry.CompCbFunc(EntryCallback));
        HttpRequestManager.AddRequest(request);
        
        while(!HttpRequestManager.IsStarted(request.ID))
        {
            yield return 0;
        }
        while(HttpRequestManager.IsBusy())
        {
            yield return 0;
        }
    }

    /**
     */
    private void EntryCallback(uint error, IxtaVel.EntryData res)
    {
        // The response is stored even on error so the ENTRY step can read its announcement. An
        // all-zero announcement, such as [0, 0, 0], counts as empty.
        m_entryData = res;

        bool isAnnounceEmpty = false;
        if (m_entryData == null || m_entryData.announce == null || m_entryData.announce.Length == 0) { isAnnounceEmpty = true; }
        else { 
            isAnnounceEmpty = true;
            for (int i = 0; i < m_entryData.announce.Length; i++) {
                if (m_entryData.announce[i] != 0) {
                    isAnnounceEmpty = false;
                    break;
                }
            }
        }

        // 古いバージョン時にエラー表示で処理する形に変更
        // （バージョンチェックが後になって処理が変わるため）.
        if (isAnnounceEmpty && error == ERROR_CODE_CLIENT_VERSION ) {

            // バージョンチェックの直前にして、エラーダイアログを表示する
            m_eStep = STEP.WAITVERSION;

            // ストアURLが無いと、ネットから消えていた時に応急処置が出来ない
            string message = TextResource.GetText( TEXT_ID_NW_ERROR_VERSION );
            // An outdated client with no announcement parks in WAITVERSION, an idle step. The
            // dialog is OK-only when no store URL is known and Yes/No otherwise, and both lead to
            // VersionCheckErrorHandler.
            if( string.IsNullOrEmpty( GameWork.StoreURL ) ) {
                m_uiCtlr.ShowDialogOK(
                    Dialog.TYPE.NORMAL,
                    message,
                    VersionCheckErrorHandler
                )
;
            } else {
                message += "\n\n";
                message += TextResource.GetText( TEXT_ID_NW_ERROR_VERSION_STORE );
                m_uiCtlr.ShowDialogYesNo(
                    Dialog.TYPE.NORMAL,
                    message,
                    new UIHandler(VersionCheckErrorHandler)
                );
            }

            // Every other case goes to ENTRY, which reads the error state from HttpRequestManager.
            return;
        }

        // ここでは確認しない.
        m_eStep = STEP.ENTRY;
    }

    /**
     * ダウンロードのエラー処理.
     */
    private void ShowDownloadError()
    {
        DisposeWWW();

        uint error = ERROR_CODE_DOWNLOAD_INFO_FAILED;
        // A timeout maps to no-network when the device reports no connection and to the timeout
        // code otherwise; a hash or install failure keeps the default code.
        if( m_isTimeOutWWW )
        {
            if( ConnectionStatus.GetStatus() == ConnectionStatus.Status.Unconnected )
            {
                error = ERROR_CODE_NO_NETWORK;
            }
            else
            {
                // タイムアウト系.
                error = ERROR_CODE_TIMEOUT;
            }
        }

        m_eUpdateStep = UpdateStep.ERROR;
        string message = NetworkManager.GetErrorMessage( error );
        ShowDiffDownloadErrorDialog(message, UpdateStep.TITLE);
    }
     
    /**
     * ダウンロード開始.
     */
    private void StartDownload()
    {
        // With no connection, nothing is requested and the error dialog leads back to the title.
        if( ConnectionStatus.GetStatus() == ConnectionStatus.Status.Unconnected )
        {
            // ネットワークに繋がっていない.
            m_eUpdateStep = UpdateStep.ERROR;
            string message = NetworkManager.GetErrorMessage( ERROR_CODE_NO_NETWORK );
            ShowDiffDownloadErrorDialog(message, UpdateStep.TITLE);
            return;
        }

        //URLを作ります
        try
        {
            // The file URL is the list's base URL followed by the string form of the file's SHA-1,
            // taken from StringUtil.ByteArrayToString.
            string url = m_downloadList.dl_url + StringUtil.ByteArrayToString(
                m_downloadKeyPair[m_downloadDataIndex].sha);

            // Keeps the device awake during the download; DL_DATA turns this off when the file
            // finishes or fails.
            DeviceInfo.IdleTimerDisabled( true );

            // HTTP-GETをWWWで書こうかと思いますよ.
            StartCoroutine(HttpGet( url ));

            //呼び出しのルーチンはDLでループで回せばいける!
            m_eUpdateStep = UpdateStep.DL_DATA;
        }
        catch (System.Exception e)
        {
            DebugUtil.LogError( e.Message );

            m_eUpdateStep = UpdateStep.ERROR;
            string message = NetworkManager.GetErrorMessage( ERROR_CODE_DOWNLOAD_DATA_FAILED );
            ShowDiffDownloadErrorDialog(message, UpdateStep.TITLE);    
        }
    }
    
    /**
     * ダウンロード用WWW.
     */
    private void DisposeWWW()
    {
        // Disposes and clears the request, so calling it twice is harmless.
        if( m_wwwGet != null )
        {
            m_wwwGet.Dispose();
            m_wwwGet = null;
        }
    }
    
    /** HTTP-GET.
     */
    private IEnumerator HttpGet( string url )
    {
        // Sets the shared download flag, clears the timeout flag, drops any earlier request and
        // sends the platform name as the User-Agent, then waits up to 300 seconds.
        DebugUtil.Log("Get Start : "+url);

		TitleMain.IsDataDownloading = true;

        m_isTimeOutWWW = false;
        
        //もし残ってたら殺します
        DisposeWWW();

        // ヘッダー.
        Hashtable ua = new Hashtable();

        ua["User-Agent"] = DeviceType.Platform;

        //実際にダウンロードを開始。
        m_wwwGet = new WWW( url, null, ua );

        // タイムアウト.
        yield return StartCoroutine( TimeOutCheck(m_wwwGet, 300 ) );
        
        if (m_wwwGet != null){
            if( !string.IsNullOrEmpty( m_wwwGet.error ) || m_isTimeOutWWW )
            {
                DebugUtil.LogWarning("HttpGet:error or timeout");
            }
        }
        yield return 0;
    }
 
    /**
     * タイムアウトチェック.
     */
    private IEnumerator TimeOutCheck(WWW www, float timeout){
        // Uses Time.time, which is scaled game time. The loop stops when the request finishes, the
        // connection drops, an error appears or 300 seconds pass; for example, a request started
        // at 10 s is marked timed out at 310 s.
        float requestTime = Time.time;

        while((www != null) && !www.isDone)
        {
            if( ConnectionStatus.GetStatus() == ConnectionStatus.Status.Unconnected )
            {
                // 強制終了.
                m_isTimeOutWWW = true;
                DebugUtil.LogWarning("connection failed");
                break;
            }
                
            // エラーが起きても何も返ってこないのでここでチェック.
            if( !string.IsNullOrEmpty(www.error) )
            {
                DebugUtil.LogWarning("www error:" + www.error);
                break;
            }

            if ((Time.time - requestTime) < timeout)
            {
                yield return null;
            }
            else
            {
                // 強制終了.
                m_isTimeOutWWW = true;
                DebugUtil.LogWarning("Timeout");
                break;
            }
        }

        yield return 0;
    }
 
    /**
     */
    private bool SetAnnounceData(byte[] packedData)
    {
        // The data is a MessagePack map with UTF-8 byte keys; only "announce" and "dlg" are read.
        // Any cast or unpack failure returns false, and the result is true only when the dialog
        // data is non-empty.
        if (packedData == null || packedData.Length == 0)
        {
            return false;
        }

        try {
            var packer = new MsgPack.BoxingPacker();
            var json_array = (Dictionary<System.Object, System.Object>)packer.Unpack(packedData);
            // A new object replaces the previous one on every call, so data from an earlier entry
            // never carries over.
            m_announceData = new AnnounceData();
            
            foreach (KeyValuePair<System.Object, System.Object> pair in json_array)
            {
                // お知らせURLのデータを取り出す
                string key = System.Text.Encoding.UTF8.GetString((byte[])pair.Key);
                if (key == "announce") {
                    m_announceData.url = System.Text.Encoding.UTF8.GetString((byte[])pair.Value);
                }
                else if (key == "dlg") {
                    m_announceData.dlgData = (byte[])pair.Value;
                }
            }
        } catch (System.Exception except) {
            DebugUtil.LogError(except.Message);
            return false;
        }
        
        if (m_announceData.dlgData == null || m_announceData.dlgData.Length == 0)
        {
            return false;
        }
        
        return true;
    }

    /**
     * WebViewを閉じた際のコールバック（回線チェックに使われたWebView以外）
     */
    private void OnCloseWebViewAfterLogin( uint ret )
    {
        // The version is saved so the same page is not shown again unless the LOGIN_URL flag asks
        // for it. The RETURN_TOP flag ends at the title instead of the version check.
        UserData.SetLoginViewUrlVersion(m_entryData.openurl_version);   // バージョン.
        UserData.Save();

        if( (m_entryData.flags & ENTRY_FLAG_RETURN_TOP) != 0 )
        {
            returnToTop();  // ここで終了する.
        }
        else
        {
            m_eStep = STEP.VERSION;
        }
    }

    private void OnApplicationPause(bool pause) {
        if (!pause) {

            // When the login page opened outside the app, returning to the app counts as closing
            // it. Otherwise a pending inquiry return re-shows the recommend area once.
            if (m_eStep == STEP.WAIT_WEBVIEW && m_openUrlInBrowser) {
                OnCloseWebViewAfterLogin(0);
            } else if (m_isInquiry) {
                ApplilinkNetwork.SetRecommendAreaVisible( true );
                m_isInquiry = false;
            }
        }
    }

    /**
     */
    private void OnAnnoucePageClose( uint ret )
    {
        // Closing the announcement page always returns to the title.
        returnToTop();
    }
}
