/*
 * Runs the boot scene as a per-frame state machine. Update advances MainStep and hands the logo
 * sequence to LogoUpdate and the built-in data install to InstallUpdate. Each of those returns
 * true once its own sub-state reaches END. Alongside this, UpdateApplinkNetwork drives one
 * recommend-ad status request, and the main steps check whether it has reached END before choosing
 * between fading out and waiting. Start must run first: it finds the scene objects, initializes
 * user data and networking, reads the boot settings file and blacks out the screen. Error dialogs
 * feed back into the install sub-state through their handlers, and the last steps fade out, call
 * GameWork.Boot and load the Title scene asynchronously.
 */
using UnityEngine;
using System;
using System.Collections;
using System.IO;

public class DataInstaller : MonoBehaviour
{
    /// <summary>
    /// Update normally walks these in order, but INIT_FADE and LOGO can skip ahead. END has no case
    /// in Update, so the object idles once the scene load has started.
    /// </summary>
    private enum MainStep
    {
        INIT_BG          = 0, //	背景描画待ち
        INIT_FADE        = 1, //	フェードイン準備
        LOGO             = 2, //	ロゴ演出
        INSTALL          = 3, //	データインストール
        WAIT_APPLINK     = 4, //  アプリリンク通信待ち
        SET_FADE         = 5, //	フェードアウト指令
        FADE_OUT         = 6, //	フェードアウト
        NEXTSCENE        = 7, //   シーン切替
        END              = 8  //	終了
    };

    /// <summary>
    /// Sub-states of LogoUpdate. The logo holds for just over three seconds between its fades, and
    /// WAIT_BG waits for the background to reload as plain black.
    /// </summary>
    enum LogoStep
    {
        INIT_LOGO   = 0,	   //	テクスチャ読み込み
        FADE_IN     = 1,	   //  フェードイン中
        WAIT        = 2,	   //	待機中
        FADE_OUT    = 3,	   //	フェードアウト
        WAIT_BG     = 4,	   //	背景描画待ち
        END         = 5,	   //	終了
    };

    /// <summary>
    /// Sub-states of InstallUpdate. CHECK_INSTALLED, CALC_INSTALLSIZE and INSTALL repeat once per
    /// built-in package. ERROR does nothing itself and is left only when a dialog handler rewrites
    /// m_eInstallStep.
    /// </summary>
    private enum InstallStep
    {
        INIT_BG          = 0,	//	背景描画待ち
        FADE_IN          = 1,	//	フェードイン中
        START            = 2,	//	開始
        CHECK_INSTALLED  = 3,	//	組み込みデータインストール済みかどうか
        CALC_INSTALLSIZE = 4,	//  インストールサイズ算出
        INSTALL          = 5,	//  インストール
        REBOOT           = 6,   // 再起動を促す
        ERROR            = 7,	//	エラー
        END              = 8	//	終了
    };

    /// <summary>
    /// Tracks the single recommend-ad status request. END means the request was issued and
    /// ApplilinkNetwork later reported idle.
    /// </summary>
    private enum ApplinkStep
    {
        WAIT_INIT    = 0,    // 通信待ち
        WAIT_RECOMMEND_AD_STATUS = 1,    // 判定
        END          = 2     // 終了
    };

    private ApplinkStep applinkStep = ApplinkStep.WAIT_INIT;

    private MainStep m_eStep;
    private SoundPlayer m_sound;
    private UIController m_UIController;
    private BackgroundRenderer m_bgRenderer;
    private AccessIcon m_accessIcon;

    private LogoStep m_eLogoStep;
    private LogoRenderer m_LogoRenderer;

    private InstallStep m_eInstallStep;
    /// <summary>
    /// Set when a save exists but fails to load. Only InstallUpdate acts on it, by opening the
    /// corrupt-save dialog.
    /// </summary>
    private bool m_bUserDataError = false;
    /// <summary>
    /// Resource names under Data/, installed in array order. The array length also splits the
    /// progress bar into equal slices.
    /// </summary>
    private string[] m_BuiltInPackages = {"datapack00", "bgm00", "se00"};
    /// <summary>
    /// Index of the package being installed. It advances only after a package installs without
    /// error, so a retry resumes at the failed package.
    /// </summary>
    private int m_nBuiltInPackagesNum = 0;
    private PackInstaller m_PackInstaller;
    private TextAsset m_Asset;
    private ProgressBar m_ProgressBar;
    private ProgressBar m_ProgressBar2;

    private float m_fTimer;
    private float m_fProgress;
    /// <summary>
    /// Total and installed amounts for the current package, as PackInstaller reports them. INSTALL
    /// uses them for the progress bar.
    /// </summary>
    private uint m_nInstallSize;
    private uint m_nInstalledSize;

    /// <summary>
    /// Cleared in Awake and set in Start, so Update skips any frame that arrives before Start has
    /// found its objects.
    /// </summary>
    private bool m_initialized = false;

    private const string INSTALL_FAILED     = "データインストールに\n失敗しました。\n\n空き容量の確認を\nお願いします。";        //	データインストールが失敗した
    private const string SAVEDATA_CORRUPT   = "設定データが壊れています。\n初期化しますか？";      //	セーブデータが破損している
    private const string PLEASE_REBOOT      = "アプリの再起動を\nお試しください。";		    //	再起動を促す

    private const string TEXTRES 			= "textres00";

    private bool m_showLogo;
    /// <summary>
    /// Bit 0 of the boot settings flag word turns the logo on. Bit 1 lets the file's colour replace
    /// the default background.
    /// </summary>
    private const uint SHOW_LOGO_FLAG          = (uint)(1 << 0);
    private const uint FORCE_BG_COLOR          = (uint)(1 << 1);

    /// <summary>
    /// Creates the access indicator on first use from the UI/AccessIcon prefab. It is parented
    /// under the HUD centre node at z -3 with identity rotation and unit scale, and the component
    /// is cached for later calls.
    /// </summary>
    private AccessIcon Access
    {
        get
        {
            if (m_accessIcon == null)
            {
                GameObject obj = Instantiate(Resources.Load("UI/AccessIcon")) as GameObject;
                obj.transform.parent = GameObject.Find("HUDCamera/Root/UIRoot/Center").transform;
                obj.transform.localPosition = new Vector3(0f, 0f, -3f);
                obj.transform.localRotation = Quaternion.identity;
                obj.transform.localScale = Vector3.one;
                m_accessIcon = obj.GetComponent<AccessIcon>();
            }
            return m_accessIcon;
        }
    }

    /// <summary>
    /// Started once from NEXTSCENE; it yields until the asynchronous load of the Title scene
    /// completes.
    /// </summary>
    IEnumerator loadScene()
    {
        yield return Application.LoadLevelAsync("Title");
    }

    private void initSoundList()
    {
        // The sound list is optional: when FileUtil returns null, the player's list is left as it
        // was.
        byte[] data = FileUtil.Load("SoundList");
        if ( data != null )
            m_sound.InitList(data);
    }

    /// <summary>
    /// Ends the built-in install stage. With bSave true, used after the last package installs, it
    /// records the install in UserData and saves it; false is used when the packages were already
    /// present. In both cases the installer is released and the sound list is loaded.
    /// </summary>
    void compBuiltinDataInstall(bool bSave)
    {
        if ( bSave )
        {
            UserData.BuiltInPackageInstalled();
            UserData.Save();
        }

        m_PackInstaller.Release();

        initSoundList();
    }

    void OnDestroy()
    {
    }

    void Awake()
    {
        m_initialized = false;
    }

    void Start()
    {
        m_eStep = MainStep.INIT_BG;
        m_bgRenderer = GameObject.Find("Background").GetComponent<BackgroundRenderer>();

        // Black when GameWork reports the game booted, otherwise a light grey. The boot settings
        // read below may override this.
        if ( GameWork.IsBooted() )
            m_bgRenderer.SetColor( Color.black );
        else
            m_bgRenderer.SetColor(new Color(0.92156863f, 0.92156863f, 0.92156863f, 1.0f));
        UserData.Initialize();
        CommunicateManager.Initialize();

        m_sound = GameObject.Find("SoundPlayer").GetComponent<SoundPlayer>();
        m_UIController = GameObject.Find("HUDCamera/Root").GetComponent<UIController>();
        m_UIController.DisableScreen();

        m_eLogoStep = LogoStep.INIT_LOGO;
        m_LogoRenderer = GameObject.Find("Logo").GetComponent<LogoRenderer>();

        m_eInstallStep = InstallStep.INIT_BG;
        m_nBuiltInPackagesNum = 0;
        // A new installer for this scene; compBuiltinDataInstall releases it when the install
        // stage ends.
        m_PackInstaller = new PackInstaller();

        m_ProgressBar = GameObject.Find("ProgressBar").GetComponent<ProgressBar>();
        m_ProgressBar2 = GameObject.Find("ProgressBarBase").GetComponent<ProgressBar>();

        m_initialized = true;

        m_bUserDataError = false;

        ApplilinkNetwork.Initialize ();

        // UpdateApplinkNetwork sends the request on the first Update in which ApplilinkNetwork is
        // idle.
        applinkStep = ApplinkStep.WAIT_INIT;
        DebugUtil.Log("Applink Step = WAIT_INIT");

        /*----- 起動設定データの読み込み -----*/
        m_showLogo = true;
        // The file holds a uint32 flag word, then, only when not booted, a uint32 packed colour. A
        // missing file keeps the logo on and the default colour. A file too short for a read
        // throws, which is caught and logged, and everything set before the failing read is kept.
        byte[] bootData = FileUtil.Load("bootsetting_ktg");
        if (bootData != null)
        {
            using (MemoryStream ms = new MemoryStream(bootData))
            {
                using (BinaryReader br = new BinaryReader(ms))
                {
                    uint calcFlag = 0;
                    uint bgcolor = 0;
                    try
                    {
                        calcFlag = br.ReadUInt32();
                        bool showLogo = ((calcFlag & SHOW_LOGO_FLAG) > 0) ? true : false;
                        bool forceBgColor = ((calcFlag & FORCE_BG_COLOR) > 0) ? true : false;
                        m_showLogo = showLogo;

                        /*----- 背景色の指定 -----*/
                        if (!GameWork.IsBooted())
                        {
                            bgcolor = br.ReadUInt32();
                            // The top byte becomes alpha, and the next three bytes from high to
                            // low feed the first three Color arguments. For example, 0xFF204080
                            // gives alpha 1.0 and the arguments 32/255, 64/255 and 128/255 in that
                            // order.
                            byte a = (byte)((bgcolor >> 24) & 0xff);
                            byte b = (byte)((bgcolor >> 16) & 0xff);
                            byte g = (byte)((bgcolor >> 8) & 0xff);
                            byte r = (byte)((bgcolor >> 0) & 0xff);
                            Color col = new Color(b / 255.0f, g / 255.0f, r / 255.0f, a / 255.0f);

                            // With the logo off, the background is forced black whatever the
                            // colour. The colour is applied only when the logo is on and bit 1 is
                            // set.
                            if (showLogo == false)      // ロゴを表示しない場合
                            {
                                m_bgRenderer.SetColor(Color.black);        //　真っ黒にする
                            }
                            else if ( forceBgColor )    // パブリックで設定がされている場合
                            {
                                m_bgRenderer.SetColor(col);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                       DebugUtil.LogError("LoadError:boolsetting:" + e.Message);
                    }
                }
            }
        }

        // A zero-length fade to black starts the scene dark, so the fade-ins in Update reveal the
        // background and logo.
        Fade.FadeOut(Color.black, 0.0f, false);
    }

    void Update()
    {
        if (!m_initialized)
        {
            DebugUtil.LogWarning("DataInstaller.Update - Start isnot finished.");
            return;
        }

        // The network request advances every frame whatever the main step is, so it can finish
        // during the logo or the install.
        UpdateApplinkNetwork();

        switch (m_eStep)
        {
            case MainStep.INIT_BG:
                if (m_bgRenderer.IsReady() == true)
                {
                    m_eStep = MainStep.INIT_FADE;
                    DebugUtil.Log("DataInstaller Msin Step : INIT_BG END");
                }
                break;
            case MainStep.INIT_FADE:
                // On a reboot the logo and install are skipped. The scene waits for the ad request
                // only if it has not finished; otherwise it goes straight to fading out.
                if (GameWork.IsBooted())
                {
                    // A reboot reads back the saved user data that Start initialized, as the install path does.
                    loadUserData();
                    m_LogoRenderer.Enable(false);
                    m_bgRenderer.Enable(true);
                    if (applinkStep != ApplinkStep.END)
                    {
                        Fade.FadeIn(0.5f, false);
                        Access.Show();
                        m_eStep = MainStep.WAIT_APPLINK;
                        DebugUtil.Log("DataInstaller Msin Step : INIT_FADE END");
                    }
                    else
                    {
                        Fade.FadeOut(Color.black, 0.0f, false);
                        m_eStep = MainStep.SET_FADE;
                        DebugUtil.Log("DataInstaller Msin Step : INIT_FADE END");
                    }
                }
                else
                {
                    // First boot: the logo shows only if the boot settings allow it. A save that
                    // fails to load is only flagged here, and the dialog appears later in the
                    // install stage.
                    m_LogoRenderer.Enable(m_showLogo);
                    m_bgRenderer.Enable(true);
                    Fade.FadeIn(0.3f, false);

                    if (UserData.IsExist())
                    {
                        if ( UserData.Load() == false )
                        {
                            m_bUserDataError = true;
                        }
                        else
                        {
                            if (UserData.GetBGMOnOff())
                                m_sound.SetCategoryVolume(SoundCategory.BGM, 1.0f);
                            else
                                m_sound.SetCategoryVolume(SoundCategory.BGM, 0.0f);
                        }
                    }

                    m_eStep = MainStep.LOGO;
                    DebugUtil.Log("DataInstaller Msin Step : INIT_FADE END");
                }
                break;
            case MainStep.LOGO:
                // When the logo is off, LogoUpdate is never called and this step passes on its
                // first frame.
                if ( !m_showLogo || LogoUpdate() == true )
                {
                    m_LogoRenderer.Enable(false);
                    m_bgRenderer.Enable(true);
                    // Install runs only while UserData reports the built-in packages missing.
                    // Otherwise the step waits for the ad request or fades out directly.
                    if (UserData.IsBuiltInPackageInstalled() == false)
                    {
                        m_eStep = MainStep.INSTALL;
                        DebugUtil.Log("DataInstaller Msin Step : LOGO END");
                    }
                    else if (applinkStep == ApplinkStep.END)
                    {
                        m_eStep = MainStep.SET_FADE;
                        DebugUtil.Log("DataInstaller Msin Step : LOGO END");
                    }
                    else
                    {
                        Fade.FadeIn(0.3f, false);
                        Access.Show();
                        m_eStep = MainStep.WAIT_APPLINK;
                        DebugUtil.Log("DataInstaller Msin Step : LOGO END");
                    }
                }
                break;
            case MainStep.INSTALL:
                if (InstallUpdate() == true)
                {
                    // If the request is still pending, the indicator stays up and WAIT_APPLINK
                    // hides it.
                    if (applinkStep == ApplinkStep.END)
                    {
                        Access.Hide();
                        m_eStep = MainStep.SET_FADE;
                        DebugUtil.Log("DataInstaller Msin Step : INSTALL END");
                    }
                    else
                    {
                        m_eStep = MainStep.WAIT_APPLINK;
                        DebugUtil.Log("DataInstaller Msin Step : INSTALL END");
                    }
                }
                break;
            case MainStep.WAIT_APPLINK:
                // This step does not check applinkStep: it hides the indicator and moves to
                // SET_FADE on its first frame.
                Access.Hide();
                m_eStep = MainStep.SET_FADE;
                DebugUtil.Log("DataInstaller Msin Step : WAIT_APPLINK END");
                break;
            case MainStep.SET_FADE:
                // Runs once: it starts a half-second fade to black, moves on, and calls
                // GameWork.Boot before the scene changes.
                Fade.FadeOut(Color.black, 0.5f, false);
                m_eStep = MainStep.FADE_OUT;
                DebugUtil.Log("DataInstaller Msin Step : SET_FADE END");
                GameWork.Boot();
                break;
            case MainStep.FADE_OUT:
                if (Fade.IsFading() == false)
                {
                    m_eStep = MainStep.NEXTSCENE;
                    DebugUtil.Log("DataInstaller Msin Step : FADE_OUT END");
                }
                break;
            case MainStep.NEXTSCENE:
                DebugUtil.Log("Data Install complete");

                // Unused assets are released before the switch. Moving to END, which has no case,
                // ensures the load coroutine is started only once.
                Resources.UnloadUnusedAssets();
                
                StartCoroutine(loadScene());
                m_eStep = MainStep.END;
                break;
        }
    }

    // ロゴ演出
    private bool LogoUpdate()
    {
        // Returns true from the frame the background is ready, and keeps returning true from END
        // if called again.
        bool ret = false;
        switch (m_eLogoStep)
        {
            case LogoStep.INIT_LOGO:
                if (m_LogoRenderer.IsReady() == true)
                {
                    Fade.FadeIn(0.5f, false);
                    m_eLogoStep = LogoStep.FADE_IN;
                }
                break;
            case LogoStep.FADE_IN:
                if (Fade.IsFading() == false)
                {
                    m_eLogoStep = LogoStep.WAIT;
                    m_fTimer = 0.0f;
                }
                break;
            case LogoStep.WAIT:
                m_fTimer += Time.deltaTime;
                // The timer is reset on entering WAIT, so the logo holds for just over 3 seconds
                // of frame time after its fade-in ends.
                if (m_fTimer > 3.0f)
                {
                    m_eLogoStep = LogoStep.FADE_OUT;
                    Fade.FadeOut(Color.black, 0.5f, false);
                }
                break;
            case LogoStep.FADE_OUT:
                if (Fade.IsFading() == false)
                {
                    // The background is reloaded as plain black with the texture name "none".
                    // WAIT_BG then waits for it to report ready before the logo stage ends.
                    m_bgRenderer.UpdateTexture(Color.black, "none");
                    m_eLogoStep = LogoStep.WAIT_BG;
                }
                break;
            case LogoStep.WAIT_BG:
                if (m_bgRenderer.IsReady() == true)
                {
                    m_eLogoStep = LogoStep.END;
                    ret = true;
                }
                break;
            case LogoStep.END:
                ret = true;
                break;
        }
        return ret;
    }

    // インストール
    private bool InstallUpdate()
    {
        // Called every frame while m_eStep is INSTALL; it returns true only in END.
        bool ret = false;
        switch (m_eInstallStep)
        {
            case InstallStep.INIT_BG:
                if (m_bgRenderer.IsReady() == true)
                {
                    Fade.FadeIn(0.5f, false);
                    m_eInstallStep = InstallStep.FADE_IN;
                    // The second bar is set full here, while m_ProgressBar fills during INSTALL.
                    m_ProgressBar2.Progress = 1.0f;
                }
                break;
            case InstallStep.FADE_IN:
                if (Fade.IsFading() == false)
                {
                    // ユーザーデータ読み込み
                    if ( !m_bUserDataError )
                        loadUserData();
                    
                    if ( m_bUserDataError )
                    {
                        // セーブデータが何か壊れていたらここから帰れない
                        string msg = SAVEDATA_CORRUPT;
                        ShowErrorCorruptSaveData(msg);
                        m_eInstallStep = InstallStep.ERROR;
                    }
                    else
                    {
                        m_eInstallStep = InstallStep.START;
                    }
                }
                break;

            case InstallStep.START:
                Access.Show();
                m_eInstallStep = InstallStep.CHECK_INSTALLED;
                break;
            case InstallStep.CHECK_INSTALLED:
                if (UserData.IsBuiltInPackageInstalled() == false)
                {
                    // Loads the current package from Resources/Data as a TextAsset, hands its
                    // bytes to the installer and starts the delete phase. CALC_INSTALLSIZE steps
                    // that phase each frame.
                    m_Asset = (TextAsset)Resources.Load("Data/" + m_BuiltInPackages[m_nBuiltInPackagesNum]);
                    m_PackInstaller.SetData(m_Asset.bytes, 0, 0);
                    m_PackInstaller.StartDelete();
                    m_eInstallStep = InstallStep.CALC_INSTALLSIZE;
                }
                else
                {
                    compBuiltinDataInstall(false);
                    m_eInstallStep = InstallStep.END;
                }
                break;
            case InstallStep.CALC_INSTALLSIZE:
                m_PackInstaller.UpdateDelete();
                // Once deletion finishes, the install starts only if the package reports a
                // non-zero size. Either way the step moves to INSTALL, where UpdateInstall and
                // IsBusy decide completion.
                if( m_PackInstaller.IsBusy() == false )
                {
                    if( m_PackInstaller.GetInstallSize() > 0 )
                    {
                        m_PackInstaller.StartInstall();
                        m_eInstallStep = InstallStep.INSTALL;
                        m_nInstallSize = m_PackInstaller.GetInstallSize();
                        m_nInstalledSize = 0;
                    }

                    m_eInstallStep = InstallStep.INSTALL;
                }
                break;
            case InstallStep.INSTALL:
                m_PackInstaller.UpdateInstall();
                m_nInstalledSize = m_PackInstaller.GetInstalledSize();
                // Each package fills an equal slice of the bar. With 3 packages, package index 1
                // half installed gives 1/3 × 1 + 0.5 × 1/3 = 0.5.
                float prog = 1.0f / m_BuiltInPackages.Length * m_nBuiltInPackagesNum;
                prog += ((float)m_nInstalledSize / (float)m_nInstallSize) * (1.0f / m_BuiltInPackages.Length);
                m_ProgressBar.Progress = prog;
                if (m_PackInstaller.IsBusy() == false)
                {
                    // The package asset is unloaded after every package, whether it succeeded or
                    // failed, before the next one is loaded.
                    Resources.UnloadAsset(m_Asset);
                    m_Asset = null;
                    if (m_PackInstaller.IsError() == true)
                    {
                        Access.Hide();
                        // Tapping OK returns to FADE_IN, which reloads user data and retries from
                        // START at the same package index.
                        ShowErrorDialog(INSTALL_FAILED, InstallStep.FADE_IN);
                        m_eInstallStep = InstallStep.ERROR;
                    }
                    else
                    {
                        m_nBuiltInPackagesNum++;
                        // More packages loop back to CHECK_INSTALLED. UserData still reports them
                        // missing there, because the installed flag is set only by
                        // compBuiltinDataInstall(true).
                        if ( m_nBuiltInPackagesNum < m_BuiltInPackages.Length )
                        {
                            m_eInstallStep = InstallStep.CHECK_INSTALLED;
                        }
                        else
                        {
                            compBuiltinDataInstall(true);
                            m_eInstallStep = InstallStep.END;
                        }
                    }
                }
                break;
            case InstallStep.REBOOT:
                {
                    // Reached after the player declines to reset the corrupt data. OK on this
                    // dialog also returns to FADE_IN.
                    string msg = PLEASE_REBOOT;
                    ShowErrorDialog(msg, InstallStep.FADE_IN);
                    m_eInstallStep = InstallStep.ERROR;
                }
                break;
            case InstallStep.ERROR:
                break;
            case InstallStep.END:
                if (applinkStep == ApplinkStep.END)
                {
                    Access.Hide();
                }
                ret = true;
                break;
        }
        return ret;
    }

    /// <summary>
    /// Reinitializes UserData, loads the save if one exists, and applies its BGM setting to the BGM
    /// volume, even after a failed load. A failure sets m_bUserDataError, but a success never
    /// clears it.
    /// </summary>
    private void loadUserData()
    {
        UserData.Initialize();

        if ( UserData.IsExist() )
        {
            if ( !UserData.Load() )
            {
                // セーブデータ読み込みミス
                m_bUserDataError = true;
            }
        }

        // 音OnOff反映
        if ( UserData.GetBGMOnOff() )
            m_sound.SetCategoryVolume(SoundCategory.BGM, 1.0f);
        else
            m_sound.SetCategoryVolume(SoundCategory.BGM, 0.0f);
    }

    /// <summary>
    /// The arg goes through to ErrorDialogHandler. Callers pass the InstallStep to resume at.
    /// </summary>
    private void ShowErrorDialog(string message,object arg)
    {
        m_UIController.ShowDialogOK(Dialog.TYPE.NORMAL, message, new UIHandler(ErrorDialogHandler), arg);
    }
    
    private void ErrorDialogHandler(object sender, UI_EVENT ui_event, System.Object arg)
    {
        switch (ui_event)
        {
            case UI_EVENT.TAP_OK:
                {
                    // OK changes state only while the main step is INSTALL. It resumes the install
                    // sub-state at the step passed as arg and clears the user-data error, so
                    // FADE_IN loads the save again.
                    switch ( m_eStep )
                    {
                        case MainStep.INSTALL:
                            m_eInstallStep = (InstallStep) arg;
                            m_bUserDataError = false;
                            break;
                        default:
                            break;
                    }
                }
                break;
            default:
                break;
        }
    }
    
    private void ShowErrorCorruptSaveData(string message)
    {
        // A Yes/No dialog with no argument; ShowErrorCorruptSaveDataHandler chooses the next
        // install step.
        m_UIController.ShowDialogYesNo(Dialog.TYPE.NORMAL, message, new UIHandler(ShowErrorCorruptSaveDataHandler), null);
    }

    private void ShowErrorCorruptSaveDataHandler(object sender, UI_EVENT ui_event, System.Object arg)
    {
        switch (ui_event)
        {
            // Yes continues from START with the data as it is. No leads to the reboot message, and
            // that dialog's OK clears the error flag.
            case UI_EVENT.TAP_YES:
                m_eInstallStep = InstallStep.START;		// セーブデータ破損を無視して進む
                m_bUserDataError = false;
                break;
            case UI_EVENT.TAP_NO:
                m_eInstallStep = InstallStep.REBOOT;	// 再起動
                break;
        }
    }

    void UpdateApplinkNetwork()
    {
        // Advances only while the network is idle. The first idle frame sends the request, and the
        // next idle frame after that marks it finished; the response itself is not read here.
        if ( applinkStep != ApplinkStep.END && ApplilinkNetwork.IsBusy() == false )
        {
            switch ( applinkStep )
            {
            case ApplinkStep.WAIT_INIT:
                ApplilinkNetwork.GetRecommendAdStatus ( ApplilinkNetwork.AdModel.INSTALL_OPEN );
                applinkStep = ApplinkStep.WAIT_RECOMMEND_AD_STATUS;
                DebugUtil.Log("Applink Step = WAIT_RECOMMEND_AD_STATUS");
                break;
                
            case ApplinkStep.WAIT_RECOMMEND_AD_STATUS:
                applinkStep = ApplinkStep.END;
                DebugUtil.Log("Applink Step = END");
                break;   
            }
        }     
    }
}
