/*
 * Drives the HUD TV, which has a scrolling telop bar, an icon animation and a balloon popup. Each
 * frame Update chooses what to show, in this order: the balloon rotation while it is active, a
 * pending BGM telop, queued local telops, and then the server telop list from RestaurantWork.
 * After a full pass over that list comes either a wait of loop_time or the balloon. A coroutine
 * started in Start loads the balloon textures and face icons. StartShowBaloon hides the bar before
 * the balloon appears, and Update holds off until it ends. OnTappedTVIcon may ask for confirmation
 * before saving and switching to the idol TV scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class InformationBar : MonoBehaviour
{
  [SerializeField]
  private UnityEngine.Object m_prefabNotificationMark;

  private SoundPlayer m_sound;
  protected SoundPlayer Sound
  {
    get
    {
      // Comparing as UnityEngine.Object uses Unity's null check, which also treats a destroyed
      // object as null, so the lookup by name runs again.
      if( ( ( UnityEngine.Object )m_sound ) == null )
      {
        m_sound = GameObject.Find( "SoundPlayer" ).GetComponent<SoundPlayer>();
      }
      return m_sound;
    }
  }

  private UIScrollText m_uiScrollText;
  /// <summary>
  /// Time in seconds. Update counts it down while it is above zero, and it gates the next pass, the
  /// balloon switch and the wait after a full pass.
  /// </summary>
  private float m_fTimer;
  /// <summary>
  /// Index into the server telop list. It is -1 until the list has been shown once, which makes
  /// Update start at index 0 without waiting on the timer.
  /// </summary>
  private int m_nCount;
  private PackedSprite m_imageTV;
  private EffectShake m_eftTV;
  private EffectScale m_eftBar;
  private NotificationMark m_nmarkBtnMenu;
  private readonly Vector3 BtnMarkPos = new Vector3( -40.0f, 40.0f, -0.01f );

  private UIController m_ctrl;
  protected UIController Controller
  {
    get
    {
      if ( ( ( UnityEngine.Object )m_ctrl ) == null )
      {
        GameObject root = GameObject.Find( "HUDCamera/Root" );
        m_ctrl = root.GetComponent<UIController>();
      }
      return m_ctrl;
    }
  }

  private class TelopData
  {
    public string message;
    public Color color;

    public TelopData( string message, Color color )
    {
      this.message = message;
      this.color = color;
    }
  }

  /// <summary>
  /// True while the TV is on, so Update doesn't replay the switch-on animation for each new telop.
  /// </summary>
  private bool m_enableTV;
  /// <summary>
  /// The telop now scrolling. Update clears it once the scroll ends or nothing is showing, which
  /// lets the next one in.
  /// </summary>
  private TelopData m_activeTelop;
  /// <summary>
  /// Only the latest BGM telop is kept, and it takes priority over the local queue.
  /// </summary>
  private TelopData m_soundTelop;
  /// <summary>
  /// Created in Start, so AddLocalTelop needs Start to have run.
  /// </summary>
  private Queue<TelopData> m_localTelop;

  public void SetBGMTelop( string message, Color color )
  {
    m_soundTelop = null;
    m_soundTelop = new TelopData( message, color );
  }

  public void AddLocalTelop( string message, Color color )
  {
    m_localTelop.Enqueue( new TelopData( message, color ) );
  }

  //==============================================================================
  /// <summary>
  /// テロップオブジェクトをセットします。
  /// 引数に指定されたテロップを表示します
  /// </summary>
  /// <param name="telop"></param>
  //==============================================================================
  private bool m_showing = false;

  private void SetScrollText( TelopData telop )
  {
    // Marks that something has been shown since the server list last wrapped. Update treats false
    // the same as an ended scroll.
    m_showing = true;
    m_activeTelop = telop;
    m_uiScrollText.Text = telop.message;
    m_uiScrollText.Color = telop.color;
    DebugUtil.Log( "Telop:" + telop.message );
  }

  private void SetScrollText( IxtaVel.TelopInfo info )
  {
    Color color;
    // r, g and b range from 0 to 255 and are scaled to 0–1, so 255, 128, 0 gives (1, 0.50, 0).
    // Without the color flag the telop is white.
    if( info.color )
    {
      color = new Color( info.r / 255.0f, info.g / 255.0f, info.b / 255.0f );
    }
    else
    {
      color = new Color( 1.0f, 1.0f, 1.0f );
    }
    SetScrollText( new TelopData( info.message, color ) );
  }


  /// <summary>
  /// True from the start of a pass over the server list until the index wraps back to 0. While it
  /// is true, the list isn't restarted.
  /// </summary>
  private bool m_waitLoop = false;

  // Use this for initialization
  //==============================================================================
  void Start()
  {
    // インフォメーションTV
    m_uiScrollText = this.transform.FindChild( "TV_bar/ScrollText" ).GetComponent<UIScrollText>();
    m_uiScrollText.Text = string.Empty;
    m_nCount = -1;
    m_uiScrollText.SetVisible( false );

    m_imageTV = this.transform.FindChild( "TV2/Image" ).GetComponent<PackedSprite>();
    m_eftTV = this.transform.FindChild( "TV2" ).GetComponent<EffectShake>();
    m_eftBar = this.transform.FindChild( "TV_bar" ).GetComponent<EffectScale>();

    m_nmarkBtnMenu = CreateNotificationMark( m_imageTV.gameObject, BtnMarkPos );
    UpdateNotificationMarks();

    m_localTelop = new Queue<TelopData>();
    m_isBaloonActive = false;
    m_isBaloonEnable = true;
    m_tvBaloon = this.transform.FindChild( "TV_baloon" ).gameObject;
    m_tvBaloonImg = this.transform.FindChild( "TV_baloon/Image" ).GetComponent<SimpleSprite>();
    m_tvBaloonTxt = this.transform.FindChild( "TV_baloon/Text" ).GetComponent<SpriteText>();
    m_nTvBaloonCount = 0;
    m_tvBaloon.SetActive( false );

    m_isLoadedBaloonImage = false;
    m_isStartingShowBaloon = false;
    // Images load in the background, and StartShowBaloon waits on m_isLoadedBaloonImage before
    // using them.
    StartCoroutine( LoadBaloonImage() );

    m_imageTV.PlayAnim( "OFF" );
  }

  private NotificationMark CreateNotificationMark( GameObject to, Vector3 pos )
  {
    // The mark is instantiated at pos, attached under the target and hidden until
    // UpdateNotificationMarks finds something new.
    GameObject prefabMark =
      UnityEngine.Object.Instantiate( m_prefabNotificationMark, pos, Quaternion.identity ) as GameObject;
    NotificationMark mark = prefabMark.GetComponentInChildren<NotificationMark>();
    GameObjectUtil.Attatch( prefabMark, to, true );
    mark.SetVisible( false );
    return mark;
  }

  public void UpdateNotificationMarks()
  {
    if ( m_nmarkBtnMenu != null )
    {
      m_nmarkBtnMenu.SetVisible( RestaurantWork.Instance.HasNewInTV() );
    }
  }

  #region BaloonTVメンバ
  //==============================================================================

  protected class BaloonData
  {
    public string m_message;
    public Color m_color;
    public int m_nType;

    public BaloonData( string message, Color color, int nType )
    {
      m_message = message;
      m_color = color;
      m_nType = nType;
    }
  }

  //==============================================================================
  protected bool m_isBaloonEnable;
  /// <summary>
  /// m_isBaloonEnable means balloons may be shown at all, and m_isBaloonActive means the balloon
  /// rotation currently owns the TV.
  /// </summary>
  protected bool m_isBaloonActive;
  protected GameObject m_tvBaloon;
  protected SimpleSprite m_tvBaloonImg;
  protected SpriteText m_tvBaloonTxt;
  protected int m_nTvBaloonCount;

  //==============================================================================
  private static ResourceManager s_resource;
  protected static ResourceManager ResourceMgr
  {
    get
    {
      // Uses the same Unity null check as Sound. s_resource is static, so every InformationBar
      // shares the manager once it is found.
      if ( ( ( UnityEngine.Object )s_resource ) == null )
      {
        s_resource = GameObject.Find( "ResourceManager" ).GetComponent<ResourceManager>();
      }
      return s_resource;
    }
  }

  //==============================================================================
  protected List<int> m_loadHandles;
  protected bool m_isLoadedBaloonImage;

  protected IEnumerator LoadBaloonImage()
  {
    // A second load without an unload first releases the earlier handles.
    if( m_loadHandles != null )
    {
      DebugUtil.LogError( "InformationBar: not yet unload texture." );
      UnloadBaloonImage();
    }

    m_loadHandles = new List<int>();

    IxtaVel.ResGetTelopList li = null;
    // Polls once per frame until RestaurantWork exists and has its telop list.
    while( true )
    {
      if( RestaurantWork.Instance != null )
      {
        li = RestaurantWork.Instance.TelopList;
        if( li != null )
        break;
        yield return 0;
      }
      else
        yield return 0;
    }

    // バルーンで使われるタイプのリストを作成する
    if( li.m_nBaloonNums > 0 )
    {
      List<int> ballonList = new List<int>();
      foreach( IxtaVel.BaloonInfo info in li.m_baloonInfos )
      {
        ballonList.Add( info.type );
      }
      // リストを重複削除してリストから配列に変換
      int[] ballonArray = ballonList.Distinct().ToArray();

      // 取得できたタイプの画像を一度だけ読み込む
      foreach( int nType in ballonArray )
      {
        // D2 pads the type to two digits, so type 3 loads balloon_03. SetBaloonText builds the
        // same path to fetch the texture, so the two formats must match.
        string path = string.Format( "Textures/Managed/balloon_{0:D2}", nType );
        int nHandle = ResourceMgr.Load( path, true );
        // Loads run one after another, each waited for, and every handle is kept for
        // UnloadBaloonImage.
        while( !ResourceMgr.IsDone( nHandle ) )
        {
          yield return 0;
        }
        m_loadHandles.Add( nHandle );
      }

      // 出現中のアイドル画像を一度だけ読み込む
      foreach( Idol.IdolInfo idol in IdolWork.IdolInfos )
      {
        int handle = ResourceMgr.Load( IdolWork.GetFaceIconPath( idol.cid ), true );
        while( !ResourceMgr.IsDone( handle ) )
        {
          yield return 0;
        }
        m_loadHandles.Add( handle );
      }
    }
    else
    {
      m_isBaloonEnable = false;
    }

    // Set even when there are no balloons, because StartShowBaloon waits on this flag.
    m_isLoadedBaloonImage = true;
  }

  protected void UnloadBaloonImage()
  {
    if( m_loadHandles == null )
    {
      return;
    }

    foreach( var handle in m_loadHandles )
    {
      ResourceMgr.Unload( handle );
    }
    m_loadHandles = null;
  }

  //==============================================================================
  protected bool m_isStartingShowBaloon;
  protected bool m_isTelopBehind;
  /// <summary>
  /// loop_time is saved when the balloon starts, so closing the balloon restarts the wait before
  /// the next pass.
  /// </summary>
  protected float m_fLoopTelop;

  /// <summary>
  /// テロップが消えた状態からバルーンが表示されるまでのコルーチン
  /// </summary>
  /// <returns></returns>
  protected IEnumerator StartShowBaloon( IxtaVel.BaloonInfo info, float fTimer, float fAppear )
  {
    // バルーンの表示中はバルーン切り替えタイマーが動作しない状態(バルーン表示に入ったが、実際にidol_tvに移らなかったら、バルーン1回分表示時間が足りないため）
    m_isStartingShowBaloon = true;

    // 事前にリソースが用意できているのを待つ
    while( !m_isLoadedBaloonImage )
    {
      // m_isStartingShowBaloon was set first, so for this whole sequence Update returns early
      // after counting down the timer. Here the coroutine waits for the images.
      yield return 0;
    }

    // ループテロップが動いている場合は終わるまで待つ
    m_eftBar.PlayBack( ()=>m_isTelopBehind = true );  // スッと消える
    // The bar plays backwards and its callback sets m_isTelopBehind. The text is hidden now so it
    // can't keep scrolling into view.
    m_uiScrollText.SetVisible( false ); // スッと消えた後に更にスクロールし続けて右から出てくるのを防ぐ

    // 消えるのを待つ
    while( !m_isTelopBehind )
    {
      yield return 0;
    }
    // fAppear is the gap in seconds between the bar vanishing and the balloon appearing.
    yield return new WaitForSeconds( fAppear );

    // バルーン用の画像をアニメーションさせて、表示する
    PlayTVBaloon();

    // タイマーを指定された時間にセット
    m_fTimer = fTimer;

    // テロップの表示と内容設定
    m_tvBaloon.SetActive( true );
    // SetBaloonText marks the balloon active and enabled, so Update's balloon branch takes over
    // and switches after fTimer seconds.
    SetBaloonText( info );
    m_isStartingShowBaloon = false;
  }
    #endregion

  //==============================================================================
  // Update is called once per frame
  //==============================================================================
  void Update()
  {
    // お問い合わせ＋データ復元からの復帰の際は全てのTVを停止する
    if (RestaurantManager.IsPaused)
    {
      // While paused, the scroll and effects are frozen and the frame ends before m_fTimer is
      // counted down.
      m_uiScrollText.Pause();
      PauseTV();
      return;
    }

    // 現在のテロップ表示終了
    bool uiScrEnd = m_uiScrollText.IsEndScroll();

    // 読み込んだ全テロップ取得
    IxtaVel.ResGetTelopList telopList = null;
    if ( RestaurantWork.Instance != null )
    {
      telopList = RestaurantWork.Instance.TelopList;
    }

    //-----------------------------------------------------------
    // バルーン用の初期化処理
    //-----------------------------------------------------------
    if( ( telopList == null ) || ( telopList.m_nBaloonNums == 0 ) )
    {
      // This keeps the rule the balloon paths rely on: when m_isBaloonEnable is true, the list
      // exists and has balloons. As a result, indexing m_baloonInfos and the modulo by
      // m_nBaloonNums never meet a null list or a zero.
      m_isBaloonEnable = false;
    }

    if( ( telopList == null )
    ||  ( telopList.nums == 0 ) )
    {
      // With nothing to show from any source, the effects resume and the frame ends before the
      // timer is touched.
      if( ( m_localTelop.Count == 0 )
      &&  ( m_soundTelop == null )
      &&  ( m_activeTelop == null )
      &&  ( m_isBaloonEnable == false ) )
      {
        ResumeTV();
        m_uiScrollText.Resume();
        return;
      }
    }

    // タイマー値減算
    if( m_fTimer > 0 )
    {
      m_fTimer -= Time.deltaTime;
    }

    // A finished scroll, or nothing shown since the last wrap, frees the slot for the next telop
    // below.
    if( uiScrEnd
    ||  ( m_showing == false ) )
    {
      m_activeTelop = null;
    }

    if( m_isStartingShowBaloon )
    {
      return;
    }

    if( ( m_isBaloonActive == true )
    &&  ( m_isBaloonEnable == true ) )
    {
      ResumeTV();
      // バルーン表示処理（プレイヤーがタップを止めても止まってはダメとの事）
      if( m_fTimer <= 0 )
      {
        // テロップの表示と内容設定
        m_fTimer = telopList.m_nBaloonSwitchIntervalMills / 1000.0f;
        // The switch interval is converted from milliseconds to seconds, so 5000 gives 5.0. The TV
        // animation starts only if the TV is off.
        SetBaloonText( telopList.m_baloonInfos[m_nTvBaloonCount] );
        if( m_enableTV == false )
        {
          PlayTVBaloon();
        }

        // インデックスを次の位置に
        m_nTvBaloonCount = ( m_nTvBaloonCount + 1 ) % telopList.m_nBaloonNums;
      }
    }
    else if( m_activeTelop == null )
    {
      // When the slot is free, the order is the BGM telop, then the local queue, then the server
      // list, then the balloon.
      if( m_soundTelop != null )
      {
        SetScrollText( m_soundTelop );
        m_soundTelop = null;
        if( m_enableTV == false )
        {
          PlayTV();
        }
      }
      else if( m_localTelop.Count > 0 )
      {
        var next = m_localTelop.Dequeue();
        SetScrollText( next );
        if( m_enableTV == false )
        {
          PlayTV();
        }
      }
      else if( ( telopList != null )
      &&  ( telopList.nums > 0 ) )
      {
        if( m_nCount < 0 )
        {
          m_nCount = 0;
          m_fTimer = 0.0f;
          m_waitLoop = true;	// ワークから取得したテロップのみループ制御
          SetScrollText( telopList.infos[m_nCount] );
          if( m_enableTV == false )
          {
            PlayTV();
          }
        }
        else if( ( m_fTimer <= 0 )
        &&  ( m_waitLoop == false ) )
        {
          // 新しい情報が入っていてもリセットする
          m_nCount = 0;
          // Once the wait after a full pass has run out, the pass restarts from index 0.
          m_fTimer = 0.0f;
          m_waitLoop = true;	// ワークから取得したテロップのみループ制御
          SetScrollText( telopList.infos[m_nCount] );
          if( m_enableTV == false )
          {
            PlayTV();
          }
        }
        else
        {
          if( ( m_waitLoop == false )
          &&  ( m_isBaloonEnable == true ) )
          {
            // Between passes, while the wait is still counting down and balloons are on, the TV is
            // switched off.
            StopTV();
          }
        }

        ResumeTV();
        // 表示していたのが終わる または 時間内に1回もスクロールしなかった場合
        // (滞在時間が短い場合取りこぼす)
        if( m_fTimer <= 0 )
        {
          //（プレイヤーがタップを止めた場合は止まってはダメとの事）
          // telopList.infos.Lengthはないので、telopListを使います
          if( uiScrEnd
          ||  ( m_showing == false ) )
          {
            // 次の情報
            m_nCount = ( m_nCount + 1 ) % telopList.nums;
            // Advances with wrap-around: with nums 3, index 2 becomes 0, which ends the pass.
            SetScrollText( telopList.infos[m_nCount] );

            // 新聞全体を一巡回した場合
            // ※これを判断せずにm_waitLoop = falseにすると
            //   現在、滞在時間を一巡回する間確認をしないことになる
            if( m_nCount == 0 )
            {
              // テロップを一つも表示しなかった場合、表示するのまでループ開始とする
              m_showing = false;

              // ループテロップの表示が終了したので、テロップを表示できる
              m_waitLoop = false;
              m_uiScrollText.Pause();
              if( m_isBaloonEnable == true )
              {
                // 次のテロップはループテロップが開始した時間に専念する
                m_fLoopTelop = telopList.loop_time;
                // Millisecond settings become seconds, so 3000 becomes 3.0. The balloon index
                // advances right away so the next switch shows the following balloon.
                StartCoroutine( StartShowBaloon( telopList.m_baloonInfos[m_nTvBaloonCount], telopList.m_nBaloonSwitchIntervalMills / 1000.0f, telopList.m_nBallonAppearIntervalMills / 1000.0f ) );
                m_nTvBaloonCount = ( m_nTvBaloonCount + 1 ) % telopList.m_nBaloonNums;
              }
              else
              {
                // 一巡回した場合TVの再生を止める
                m_fTimer = telopList.loop_time;
                // ループ演出
                StopTV();
              }
            }
          }
        }
      }
      else
      {
        // ここに来る場合、最低でもどっちかのバルーンが有効でないといけない

        // ループテロップが何もなかった場合は、一巡回テロップを出しても意味がない。
        // →バルーンが有効にすることによって出しても有効な状態へ移行させる。
        m_showing = false;
        // Reached when there are no server telops. If balloons are off, the TV simply turns off.
        m_uiScrollText.Pause();
        if( m_isBaloonEnable == true )
        {
          StartCoroutine( StartShowBaloon( telopList.m_baloonInfos[m_nTvBaloonCount], telopList.m_nBaloonSwitchIntervalMills / 1000.0f, telopList.m_nBallonAppearIntervalMills / 1000.0f ) );
          m_nTvBaloonCount = ( m_nTvBaloonCount + 1 ) % telopList.m_nBaloonNums;
        }
        else
        {
          // ループ演出→演出しない
          StopTV();
        }
      }
    }
    else
    {
      ResumeTV();
      m_uiScrollText.Resume();
    }
  }

  #region 制御シーン情報
  //==============================================================================
  // UI制御
  //==============================================================================
  private void OnTappedTVIcon()
  {
    // チュートリアル中はブロック
    bool isTutorial = RestaurantManager.Instance.IsTutorial;
    // The tutorial blocks the tap before the sound plays. Otherwise a yes/no warning is shown for
    // the first case that applies: a challenge to cancel, a theme-cooking boss to cancel, an idol
    // staying, or customers present. Only when none applies does the TV open at once.
    if ( isTutorial == true )
    {
      return;
    }
      
    Sound.PlaySe( "SE_SYS_TV", 0.0f );

    if ( RestaurantManager.Instance.IsNeedCancelChallenge )
    {
      string message = TextResource.GetText( 786450 );
      Controller.ShowDialogYesNo(
        Dialog.TYPE.BUTLER_WARN,
        message,
        ConfirmDialogHandler );
    }
    else if( ThemeCooking.ThemeCookingManager.Instance.IsAvailableThemeCooking() && ThemeCooking.ThemeCookingManager.Instance.IsComingNeedCancelBoss() )
    {
      string message = TextResource.GetText( 786475 );
      Controller.ShowDialogYesNo(
        Dialog.TYPE.BUTLER_WARN,
        message,
        ConfirmDialogHandler );
    }
    else if ( RestaurantWork.Instance.StayingIdolBit != 0 )
    {
      string message = TextResource.GetText( 2162706 );
      Controller.ShowDialogYesNo(
        Dialog.TYPE.BUTLER_WARN,
        message,
        ConfirmDialogHandler );
    }
    else if ( RestaurantManager.Instance.CustomerNum > 0 )
    {
      string message = TextResource.GetText( 2162707 );
      Controller.ShowDialogYesNo(
        Dialog.TYPE.BUTLER_WARN,
        message,
        ConfirmDialogHandler );
    }
    else
    {
      OpenIdolTV();
    }
  }

  private void ConfirmDialogHandler( System.Object sender, UI_EVENT ui_event, System.Object arg )
  {
    switch( ui_event )
    {
    case UI_EVENT.TAP_YES:
      {
        // Only TAP_YES is handled. The two cancel cases are checked again and the matching boss is
        // cancelled before opening, while the idol and customer warnings need nothing beyond
        // opening.
        if( RestaurantManager.Instance.IsNeedCancelChallenge )
        {
          RestaurantManager.Instance.CancelBossBattle( 0 );
          OpenIdolTV();
        }
        else if( ThemeCooking.ThemeCookingManager.Instance.IsAvailableThemeCooking() && ThemeCooking.ThemeCookingManager.Instance.IsComingNeedCancelBoss() )
        {
          ThemeCooking.ThemeCookingManager.Instance.CancelBoss();
          OpenIdolTV();
        }
        else
        {
          OpenIdolTV();
        }
      }
      break;
    }
  }

  private void OpenIdolTV()
  {
    Sound.StopBgmQueue( 0.5f );

    // The PartyTrack event is sent once and recorded in UserData, so later openings skip it.
    if ( !UserData.GetSentPartyTrackTokimekiChannelOpen() )
    {
      PartyTrackLaunch.SendEvent( PartyTrackDef.EVENT_ID.TOKIMEKI_CHANNEL_OPEN );
      UserData.SetSentPartyTrackTokimekiChannelOpen( true );
    }

    RestaurantManager.Instance.Save();

    GameObject sceneManager = GameObject.Find( "SceneManager" );
    SceneManager managerScene = null;
    if ( sceneManager != null )
    {
      managerScene = sceneManager.GetComponent<SceneManager>();
    }
    // Without the SceneManager component, the TV doesn't open: FloorMaster's ClearanceFlag is
    // cleared and the method returns.
    if ( managerScene == null )
    {
      DebugUtil.LogError( "OpenIdolTV: NotFound SceneManager" );
      RestaurantManager.Instance.FloorMaster.ClearanceFlag = false;
      return;
    }

    managerScene.StartIdolTV();
  }
  //==============================================================================
  #endregion

  #region アイドルTV制御メインループ内で行われる制御
  //==============================================================================
  private void PlayTV()
  {
    // The bar effect plays first, and its callback starts the shake and shows the text, so the
    // telop appears only from that callback.
    m_imageTV.PlayAnim( "ON" );
    m_uiScrollText.SetVisible( false );
    m_eftBar.Play( () =>
    {
      m_eftTV.Play();
      m_uiScrollText.SetVisible( true );
    } );
    m_enableTV = true;
    UpdateNotificationMarks();
  }

  private void ResumeTV()
  {
    m_eftTV.Resume();
    m_eftBar.Resume();
  }

  private void PauseTV()
  {
    m_eftTV.Pause();
    m_eftBar.Pause();
  }
  //==============================================================================
  private void StopTV()
  {
    // The shake stops first, and its callback turns the icon OFF and plays the bar backwards. The
    // text hides at once, and m_enableTV is cleared so the next telop switches the TV on again.
    m_eftTV.Stop( () =>
    {
      m_imageTV.PlayAnim( "OFF" );
      m_eftBar.PlayBack( null );
    } );
    m_uiScrollText.SetVisible( false );
    m_enableTV = false;
  }
  #endregion

  #region 新アイドルTV制御 ポップアップ（バルーン）
  //==============================================================================
  protected void OnTappedTVBaloonClose()
  {
    // Clearing both flags makes Update skip the balloon branch until SetBaloonText sets them
    // again.
    m_isBaloonActive = false;
    m_isBaloonEnable = false;
    m_tvBaloon.SetActive( false );

    m_eftTV.Stop( () =>
    {
      m_imageTV.PlayAnim( "OFF" );
    } );
    m_uiScrollText.SetVisible( false );
    m_enableTV = false;

    // ループテロップ再開
    m_fTimer = m_fLoopTelop;
  }

  //==============================================================================
  protected void SetBaloonText( BaloonData baloon )
  {
    // Setting these three flags is what hands the TV over to Update's balloon branch.
    m_showing = true;
    m_isBaloonEnable = true;
    m_isBaloonActive = true;

    string path = string.Format( "Textures/Managed/balloon_{0:D2}", baloon.m_nType );
    // Looks up the texture by the path LoadBaloonImage used and sets it on the sprite's shared
    // material.
    Texture2D texIcon = ResourceMgr.GetObject( path ) as Texture2D;
    m_tvBaloonImg.renderer.sharedMaterial.mainTexture = texIcon;
    m_tvBaloonTxt.Text = baloon.m_message;
    m_tvBaloonTxt.Color = baloon.m_color;
  }
  //==============================================================================

  protected void SetBaloonText( IxtaVel.BaloonInfo info )
  {
    Color color;
    if( info.color )
    {
      color = new Color( info.r / 255.0f, info.g / 255.0f, info.b / 255.0f );
    }
    else
    {
      color = new Color( 70.0f / 255.0f, 40.0f / 255.0f, 29.0f / 255.0f );
    }

    SetBaloonText( new BaloonData( info.message, color, info.type ) );
  }

  /// <summary>
  /// 新アイドルTVの「バルーン」に表示する画像を切り替える時に再生するアニメーションフラグオン
  /// </summary>
  protected void PlayTVBaloon()
  {
    // Switches the icon to SP and hides the scroll text. m_enableTV is set so the balloon branch
    // doesn't restart the animation on every switch.
    m_imageTV.PlayAnim( "SP" );
    m_uiScrollText.SetVisible( false );
    m_enableTV = true;
    UpdateNotificationMarks();
  }
  #endregion
  //==============================================================================
}
