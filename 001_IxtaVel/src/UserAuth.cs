/*
 * Runs the startup account flow as a state machine. It either creates a new PlusPass account,
 * takes over an existing one by PlusPass and security code, or re-authenticates with the stored
 * PlusPass. It then fetches the user data and may offer invite-code entry. The constructor wires
 * every state's entry and idle actions, and the owner polls Exec, which runs one StateMachine
 * update and reports m_status. UI callbacks move the machine with MoveNext, while HTTP responses
 * only enqueue a Message that the matching *Wait method dequeues once HttpRequestManager is idle.
 * Credentials go to UserData and are saved as each step succeeds, and m_curUsrMenu carries the
 * locked menu from the handler that left a screen to the next entry, which hides it.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

internal class UserAuth
{
    /// <summary>
    /// Holds one HTTP completion: the request type it answers, the error code as uint
    /// (NetCore.HTTP_ERROR.NONE on success) and the response object, which is null for profile
    /// creation.
    /// </summary>
    private class Message
    {
        public object obj { get; set; }
        public uint error { get; set; }
        public RequestData.TYPE type { get; set; }
    }

    /// <summary>
    /// The *Wait methods registered as idle actions are written to be called repeatedly, returning
    /// early until a response has been queued, while entry actions issue the request or show the
    /// screen once.
    /// </summary>
    private StateMachine<STATE, CMD> m_fsm;
    private UIController m_uiCtlr;
    private SoundPlayer m_Sound;
    /// <summary>
    /// Menu that the last UI handler locked before moving the machine; the next entry action hides
    /// it through HideCurrentMenu and clears the field, so each screen is removed by the state that
    /// replaces it.
    /// </summary>
    private UsrMenuBase m_curUsrMenu;

    // PlusPass/SecurityCode入力値
    private string m_pluspass;
    /// <summary>
    /// m_pluspass is reset when a takeover begins and prefills the input menu; m_scode holds the
    /// value already passed through ConvertSecurityCode. PlusPassAuthEntry loads both from UserData
    /// instead, so the same request code serves takeover and re-authentication.
    /// </summary>
    private string m_scode;


    // サーバへ送った時のpluspass等
    // サーバから間違ったエラーが帰ってきた時のための措置
    private string m_send_pluspass;
    /// <summary>
    /// m_send_scode is the value written with SetSecurityCode after a successful continue or use
    /// request, so the stored code is exactly the one the server accepted.
    /// </summary>
    private string m_send_scode;

    // プロフィール名
    private string m_checkedName;

    // 誕生日
    private int m_checkedMonth;
    /// <summary>
    /// Set only after IsValidDate accepts them, so they lie in 1–12 and 1–31 and fit the byte casts
    /// in ProfileRequestEntry.
    /// </summary>
    private int m_checkedDay;

    // 招待コードの入力を許可するならtrue
    private bool m_enable_invite;

    /// <summary>
    /// Starts as RUN in the constructor; QuitEntry and EndEntry are the only places that change it,
    /// and nothing sets it back to RUN.
    /// </summary>
    private STATUS m_status;

    public UserAuth(bool enable_invite)
    {
        // Both components are looked up by scene path while the object is built, so the HUD camera
        // root and SoundPlayer objects must already exist at that point.
        m_uiCtlr = GameObject.Find("HUDCamera/Root").GetComponent<UIController>();
        m_Sound = GameObject.Find("SoundPlayer").GetComponent<SoundPlayer>();
        m_enable_invite = enable_invite;
        // Response callbacks enqueue here and the wait methods dequeue; the Synchronized wrapper
        // locks each individual Enqueue and Dequeue call.
        m_msgQueue = Queue.Synchronized(new Queue());

        m_fsm = new StateMachine<STATE, CMD>();

        // INIT decides at once: no stored PlusPass leads to the new/continue menu, while an
        // existing one skips straight to re-authentication with no menu.
        m_fsm.In(STATE.INIT)
            .ExecEntry(InitEntry)
            .On(CMD.NEXT).GoTo(STATE.PLUSPASS_ENTRY)
            .On(CMD.SKIP).GoTo(STATE.PLUSPASS_AUTH);

        m_fsm.In(STATE.PLUSPASS_ENTRY)
            .ExecEntry(PlusPassEntry)
            .On(CMD.NEXT).GoTo(STATE.PLUSPASS_NEW)
            .On(CMD.SKIP).GoTo(STATE.PLUSPASS_CONTINUE)
            .On(CMD.BACK).GoTo(STATE.QUIT);

        // New-account path: a PlusPass is created, then a profile is required; PROFILE_INPUT and
        // PROFILE_REQUEST loop through BACK until the server accepts the name.
        m_fsm.In(STATE.PLUSPASS_NEW)
            .ExecEntry(PlusPassNewEntry)
            .ExecIdle(PlusPassNewWait)
            .On(CMD.NEXT).GoTo(STATE.PROFILE_INPUT)
            .On(CMD.QUIT).GoTo(STATE.QUIT);

        m_fsm.In(STATE.PROFILE_INPUT)
            .ExecEntry(ProfileInputEntry)
            .On(CMD.NEXT).GoTo(STATE.PROFILE_REQUEST);

        m_fsm.In(STATE.PROFILE_REQUEST)
            .ExecEntry(ProfileRequestEntry)
            .ExecIdle(ProfileRequestWait)
            .On(CMD.NEXT).GoTo(STATE.PROFILE_INPUT_GAMEDATA_GET_REQUEST)
            .On(CMD.QUIT).GoTo(STATE.QUIT)
            .On(CMD.BACK).GoTo(STATE.PROFILE_INPUT);

        m_fsm.In(STATE.PROFILE_INPUT_GAMEDATA_GET_REQUEST)
            .ExecEntry(GameDataRequestEntry)
            .ExecIdle(GameDataRequestWait)
            .On(CMD.NEXT).GoTo(STATE.ENDING)
            .On(CMD.BACK).GoTo(STATE.PROFILE_INPUT)
            .On(CMD.QUIT).GoTo(STATE.QUIT);

        // Takeover path: the input screen leads to an auth request whose NEW result routes to the
        // confirmation for creating data under the entered PlusPass instead of failing.
        m_fsm.In(STATE.PLUSPASS_CONTINUE)
            .ExecEntry(PlusPassContinueEntry)
            .On(CMD.NEXT).GoTo(STATE.PLUSPASS_CONTINUE_INPUT);

        m_fsm.In(STATE.PLUSPASS_CONTINUE_INPUT)
            .ExecEntry(PlusPassInputEntry)
            .On(CMD.NEXT).GoTo(STATE.PLUSPASS_CONTINUE_REQUEST)
            .On(CMD.BACK).GoTo(STATE.PLUSPASS_ENTRY);

        m_fsm.In(STATE.PLUSPASS_CONTINUE_REQUEST)
            .ExecEntry(PlusPassRequestEntry)
            .ExecIdle(PlusPassRequestWait)
            .On(CMD.NEXT).GoTo(STATE.PLUSPASS_CONTINUE_GAMEDATA_GET_REQUEST)
                .Exec(() =>
                {
                    // デバイスでPlusPassを入力したことにします（このデバイスで作ったとは表現してない。ポイントは「作成側」ではないということ）
                    UserData.EditedSecurityCode();
                    UserData.Save();
                })
            .On(CMD.BACK).GoTo(STATE.PLUSPASS_CONTINUE_INPUT)
            .On(CMD.NEW).GoTo(STATE.PLUSPASS_CONTINUE_CONFIRM_CREATE_USER_BY_PLUSPASS)
            .On(CMD.QUIT).GoTo(STATE.QUIT);

        m_fsm.In(STATE.PLUSPASS_CONTINUE_CONFIRM_CREATE_USER_BY_PLUSPASS)
            .ExecEntry(ConfirmCreateUserByPlusPass)
            .On(CMD.NEXT).GoTo(STATE.PLUSPASS_CONTINUE_CREATE_USER_BY_PLUSPASS)
            .On(CMD.BACK).GoTo(STATE.PLUSPASS_CONTINUE_INPUT);

        m_fsm.In(STATE.PLUSPASS_CONTINUE_CREATE_USER_BY_PLUSPASS)
            .ExecEntry(CreateUserByPlusPassEntry)
            .ExecIdle(CreateUserByPlusPassWait)
            .On(CMD.NEXT).GoTo(STATE.PROFILE_INPUT)
            .On(CMD.QUIT).GoTo(STATE.QUIT);

        // All three game-data states share GameDataRequestEntry and GameDataRequestWait; a
        // USER_DATA_NOT_FOUND response sends BACK, which in each of them leads to PROFILE_INPUT.
        m_fsm.In(STATE.PLUSPASS_CONTINUE_GAMEDATA_GET_REQUEST)
            .ExecEntry(GameDataRequestEntry)
            .ExecIdle(GameDataRequestWait)
            .On(CMD.NEXT).GoTo(STATE.PLUSPASS_CONTINUE_SHOW_STATUS)
            .On(CMD.BACK).GoTo(STATE.PROFILE_INPUT)
            .On(CMD.QUIT).GoTo(STATE.QUIT);

        m_fsm.In(STATE.PLUSPASS_CONTINUE_SHOW_STATUS)
            .ExecEntry(ShowStatus)
            .On(CMD.NEXT).GoTo(STATE.ENDING);

        // Re-authentication path: its BACK goes to the takeover input screen, so when the stored
        // credentials are rejected with a profile error the user can type a PlusPass by hand.
        m_fsm.In(STATE.PLUSPASS_AUTH)
            .ExecEntry(PlusPassAuthEntry)
            .On(CMD.NEXT).GoTo(STATE.PLUSPASS_AUTH_REQUEST);

        m_fsm.In(STATE.PLUSPASS_AUTH_REQUEST)
            .ExecEntry(PlusPassRequestEntry)
            .ExecIdle(PlusPassRequestWait)
            .On(CMD.NEXT).GoTo(STATE.PLUSPASS_AUTH_GAMEDATA_GET_REQUEST)
            .On(CMD.NEW).GoTo(STATE.PLUSPASS_CONTINUE_CONFIRM_CREATE_USER_BY_PLUSPASS)
            .On(CMD.BACK).GoTo(STATE.PLUSPASS_CONTINUE_INPUT)
            .On(CMD.QUIT).GoTo(STATE.QUIT);

        m_fsm.In(STATE.PLUSPASS_AUTH_GAMEDATA_GET_REQUEST)
            .ExecEntry(GameDataRequestEntry)
            .ExecIdle(GameDataRequestWait)
            .On(CMD.NEXT).GoTo(STATE.ENDING)
            .On(CMD.BACK).GoTo(STATE.PROFILE_INPUT)
            .On(CMD.QUIT).GoTo(STATE.QUIT);

        // QUIT and END have no outgoing transitions; their entry actions set m_status, which is
        // what Exec then keeps returning to the owner.
        m_fsm.In(STATE.QUIT)
            .ExecEntry(QuitEntry);
        // ENDING picks between invite-code entry and finishing; INVITECODE_CONFIRM asks before
        // skipping the code, and INVITECODE_VIEW returns to the selection unless the web view was
        // closed normally.
        m_fsm.In(STATE.ENDING)
            .ExecEntry(EndingEntry)
            .On(CMD.NEXT).GoTo(STATE.INVITECODE_SELECT)
            .On(CMD.SKIP).GoTo(STATE.END);

        m_fsm.In(STATE.INVITECODE_SELECT)
            .ExecEntry(InviteCodeSelectEntry)
            .On(CMD.NEXT).GoTo(STATE.INVITECODE_VIEW)
            .On(CMD.SKIP).GoTo(STATE.INVITECODE_CONFIRM);

        m_fsm.In(STATE.INVITECODE_CONFIRM)
            .ExecEntry(InviteCodeConfirmEntry)
            .On(CMD.NEXT).GoTo(STATE.END)
            .On(CMD.BACK).GoTo(STATE.INVITECODE_SELECT);

        m_fsm.In(STATE.INVITECODE_VIEW)
            .ExecEntry(InviteCodeViewEntry)
            .On(CMD.NEXT).GoTo(STATE.END)
            .On(CMD.BACK).GoTo(STATE.INVITECODE_SELECT)
            .On(CMD.QUIT).GoTo(STATE.QUIT);

        m_fsm.In(STATE.END)
            .ExecEntry(EndEntry);
        // Start is called after every state is registered, since INIT's entry immediately issues a
        // command that targets other states.
        m_fsm.Start(STATE.INIT);

        m_status = STATUS.RUN;
    }
    /// <summary>
    /// Cleared to empty before each create, continue or use request and set to the server's
    /// reward_uid only when that request succeeds; the profile and game-data steps leave it alone.
    /// </summary>
    public String RewardUid { get; private set; }

    /// <summary>
    /// Called repeatedly by the owner; each call advances the machine once and returns RUN until
    /// the QUIT or END state has been entered.
    /// </summary>
    public STATUS Exec()
    {
        m_fsm.Update();

        return m_status;
    }
    /// <summary>
    /// 認証処理の初期化
    /// </summary>
    private void InitEntry()
    {
        // PlusPass未発行なら新規
        if (String.IsNullOrEmpty(UserData.GetPlusPass()))
        {
            // A null or empty PlusPass means this device has no account yet, so the user is asked
            // to choose between new and continue.
            m_fsm.MoveNext(CMD.NEXT);
            return;
        }

        // PlusPass発行済なら現在アカウント使用
        m_fsm.MoveNext(CMD.SKIP);
    }

    /// <summary>
    /// PlusPassによる認証メニュー表示
    /// </summary>
    private void PlusPassEntry()
    {
        // Hides any menu left locked by a previous screen, for example the PlusPass input when its
        // Return tap sends BACK here.
        HideCurrentMenu();

        // メニュー表示
        m_uiCtlr.ShowUsrMenuSelectNewConitue(SelectNewContinueHandler);
    }

    /// <summary>
    /// 新規作成を選択ハンドラ
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="ui_event"></param>
    /// <param name="arg"></param>
    private void SelectNewContinueHandler(object sender, UI_EVENT ui_event, object arg)
    {
        // Each recognized tap stores and locks the sending menu before moving the machine, so the
        // next entry action hides it; unrecognized events change nothing.
        UsrMenuBase menu = sender as UsrMenuBase;

        switch (ui_event)
        {
            case UI_EVENT.TAP_USRMENU_PLUSPASS_NEW:
                m_curUsrMenu = menu;
                m_Sound.PlaySe("SE_SYS_TOUCH");
                m_curUsrMenu.Lock();
                m_fsm.MoveNext(CMD.NEXT);
                break;
            case UI_EVENT.TAP_USRMENU_PLUSPASS_CONTINUE:
                m_curUsrMenu = menu;
                m_Sound.PlaySe("SE_SYS_TOUCH");
                m_curUsrMenu.Lock();
                m_fsm.MoveNext(CMD.SKIP);
                break;
            // Return from this first menu sends BACK, which PLUSPASS_ENTRY maps to QUIT, ending
            // the flow with STATUS.QUIT.
            case UI_EVENT.TAP_RETURN:
                m_curUsrMenu = menu;
                m_Sound.PlaySe("SE_SYS_TOUCH");
                m_curUsrMenu.Lock();
                m_fsm.MoveNext(CMD.BACK);
                break;
        }
    }

    /// <summary>
    /// PlusPass新規作成情報取得リクエスト
    /// </summary>
    private void PlusPassNewEntry()
    {
        // Cleared so a reward id from an earlier attempt is not reported if this request fails.
        RewardUid = String.Empty;
        RequestData req = new RequestData(RequestData.TYPE.AUTH_CREATE);
        req.SetCallback(AuthCreateHandler);
        HttpRequestManager.AddRequest(req);

        // 計測: PlusPass 新規作成
        PartyTrackLaunch.SendEvent(PartyTrackDef.EVENT_ID.PLUSPASS_NEWUSER);
    }

    /// <summary>
    /// PlusPass新規作成情報取得リクエスト終了待ち
    /// </summary>
    private void PlusPassNewWait()
    {
        // Returns without action until the HTTP manager is idle and a response has been queued;
        // one message is handled per call.
        if (HttpRequestManager.IsBusy())
        {
            return;
        }

        if (m_msgQueue.Count == 0)
        {
            return;
        }

        Message msg = m_msgQueue.Dequeue() as Message;
        switch (msg.type)
        {
            case RequestData.TYPE.AUTH_CREATE:
                IxtaVel.AuthData res_auth = msg.obj as IxtaVel.AuthData;

                if (msg.error == (uint)NetCore.HTTP_ERROR.NONE)
                {
                    // Stores the credentials and friend code the server returned for the new
                    // account before the security code is set.
                    UserData.SetPlusPass(res_auth.plus_pass);
                    UserData.SetLoginKey(res_auth.login_key);
                    UserData.SetFriendCode(res_auth.fcode);

                    // The new account's security code starts from 0 formatted as four upper-case
                    // hex digits, "0000", which ConvertSecurityCode transforms before it is
                    // stored.
                    int code = 0;
                    String scode = UserData.ConvertSecurityCode(code.ToString("X4"));
                    UserData.SetSecurityCode(scode);
                    UserData.Save();

                    // 新規作成はコンディション情報を常に削除する。
                    ConditionWork.Instance.Delete();

                    RewardUid = res_auth.reward_uid;

                    m_fsm.MoveNext(CMD.NEXT);
                }
                else
                {
                    // The manager's error state is cleared before either branch; REFUSE quits
                    // directly, and any other error shows a dialog whose OK also leads to QUIT
                    // through ErroDialogHandler.
                    HttpRequestManager.ClearError();
                    if (msg.error == (uint)NetCore.HTTP_ERROR.REFUSE)
                    {
                        m_fsm.MoveNext(CMD.QUIT);
                    }
                    else
                    {
                        ShowErrorDialog((NetCore.HTTP_ERROR)msg.error);
                    }
                }
                break;              
            // An unexpected message type is logged and dropped, leaving the machine in this state
            // to wait for another message on a later call.
            default:
                DebugUtil.LogError("UserAuth.PlusPassNewWait: unsupported request type -> " + msg.type);
                break;
        }
    }

    /// <summary>
    /// PlusPassによる引き継ぎの入力開始
    /// </summary>
    private void PlusPassContinueEntry()
    {
        // Starts the takeover with an empty PlusPass, which PlusPassInputEntry uses to prefill the
        // input menu.
        m_pluspass = String.Empty;

        // 計測: PlusPass 引き継ぎ
        PartyTrackLaunch.SendEvent(PartyTrackDef.EVENT_ID.PLUSPASS_CONTINUE);

        // A takeover is not a new profile, so the creating flag is cleared and saved; EndingEntry
        // then skips the invite offer unless PROFILE_INPUT sets the flag again later.
        UserData.ClearCreatingGameData();
        UserData.Save();

        m_fsm.MoveNext(CMD.NEXT);
    }

    /// <summary>
    /// PlusPass入力メニューを表示
    /// </summary>
    private void PlusPassInputEntry()
    {
        // After BACK from a failed request this hides the locked input menu, and the new one is
        // prefilled with the PlusPass kept in m_pluspass.
        HideCurrentMenu();

        // メニュー表示
        m_uiCtlr.ShowUsrMenuInputPlusPass(m_pluspass, InputPlusPassHandler);
    }

    /// <summary>
    /// PlusPass入力ハンドラ
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="ui_event"></param>
    /// <param name="arg"></param>
    private void InputPlusPassHandler(object sender, UI_EVENT ui_event, object arg) {
        UsrMenuInputPlusPass menu = sender as UsrMenuInputPlusPass;

        switch (ui_event)
        {
            case UI_EVENT.TAP_NEXT:
                // Stores the typed PlusPass and the converted security code; the PlusPass prefills
                // the menu again if the flow returns to this screen.
                m_pluspass = menu.PlusPass;
                m_scode = UserData.ConvertSecurityCode(menu.SecurityCode);
                m_curUsrMenu = menu;
                m_curUsrMenu.Lock();
                m_fsm.MoveNext(CMD.NEXT);
                break;

            // Return sends BACK to PLUSPASS_ENTRY and its new/continue menu.
            case UI_EVENT.TAP_RETURN:
                m_curUsrMenu = menu;
                m_curUsrMenu.Lock();
                m_fsm.MoveNext(CMD.BACK);
                break;
        }
    }

    /// <summary>
    /// PlusPass引き継ぎ認証リクエスト
    /// </summary>
    private void PlusPassRequestEntry()
    {
        // Shared by the takeover and re-authentication request states; both read m_pluspass and
        // m_scode, filled either by the input handler or by PlusPassAuthEntry.
        RewardUid = String.Empty;
        RequestAuthContinue(m_pluspass, m_scode);
    }

    /// <summary>
    /// PlusPass引き継ぎ認証リクエストの生成
    /// </summary>
    /// <param name="pluspass"></param>
    /// <param name="scode"></param>
    private void RequestAuthContinue(String pluspass, String scode)
    {
        RequestData req = new RequestData(RequestData.TYPE.AUTH_CONTINUE);
        // The assignments inside the array record exactly what was sent, so the wait method later
        // stores the same security code the server accepted.
        req.SetParam(new object[] { m_send_pluspass = pluspass, m_send_scode = scode });
        req.SetCallback(AuthContinueHandler);
        HttpRequestManager.AddRequest(req);
    }

    /// <summary>
    /// PlusPass引き継ぎ認証リクエスト終了待ち
    /// </summary>
    private void PlusPassRequestWait()
    {
        if (HttpRequestManager.IsBusy())
        {
            return;
        }

        if (m_msgQueue.Count == 0)
        {
            return;
        }

        Message msg = m_msgQueue.Dequeue() as Message;
        switch (msg.type)
        {
            case RequestData.TYPE.AUTH_CONTINUE:
                IxtaVel.AuthData res_auth = msg.obj as IxtaVel.AuthData;
                if (msg.error == (uint)NetCore.HTTP_ERROR.NONE)
                {
                    // Successful takeover or re-authentication: the server's account data replaces
                    // local credentials, with the security code taken as sent.
                    UserData.SetPlusPass(res_auth.plus_pass);
                    UserData.SetLoginKey(res_auth.login_key);
                    UserData.SetFriendCode(res_auth.fcode);
                    UserData.SetSecurityCode(m_send_scode);
                    UserData.Save();

                    RewardUid = res_auth.reward_uid;

                    m_fsm.MoveNext(CMD.NEXT);
                }
                else if (msg.error == (uint)NetCore.HTTP_ERROR.PLUS_PASS_NOT_FOUND)
                {
                    // PlusPass/SecurityCode不正の場合は、誤って新規はじめる可能性ありそう。　問い合わせサーバ側でエラーを分けた。
                    HttpRequestManager.ClearError();
                    // NEW routes to the yes/no question about creating data under this PlusPass
                    // rather than treating the response as a generic error.
                    m_fsm.MoveNext(CMD.NEW);
                }
                else
                {
                    if ((msg.error == (uint)NetCore.HTTP_ERROR.STUDIO_INFO_ERROR) || // プロフィール情報不正様の文言
                        (msg.error == (uint)NetCore.HTTP_ERROR.PROFILE_ERROR))
                    {
                        HttpRequestManager.ClearError();
                        // These two errors use AuthErrorDialogHandler, whose OK sends BACK to the
                        // PlusPass input instead of quitting.
                        m_uiCtlr.ShowErrorDialog((NetCore.HTTP_ERROR)msg.error, false, AuthErrorDialogHandler);
                    }
                    else
                    {
                        HttpRequestManager.ClearError();
                        if (msg.error == (uint)NetCore.HTTP_ERROR.REFUSE)
                        {
                            m_fsm.MoveNext(CMD.QUIT);
                        }
                        else
                        {
                            ShowErrorDialog((NetCore.HTTP_ERROR)msg.error);
                        }
                    }
                }
                break;            
            default:
                DebugUtil.LogError("UserAuth.PlusPassRequestWait: unsupported request type -> " + msg.type);
                break;
        }
    }

    /// <summary>
    /// 確認ダイアログ（エラーが発生PlusPass/SecurityCode不正 または NewData検出しNew案内後のNo）
    ///   PlusPass/SecurityCode入力範囲へ戻る。
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="ui_event"></param>
    /// <param name="arg"></param>
    private void AuthErrorDialogHandler(object sender, UI_EVENT ui_event, object arg)
    {
        switch (ui_event)
        {
            case UI_EVENT.TAP_OK:
                // Both auth request states map BACK to PLUSPASS_CONTINUE_INPUT, so the user
                // re-enters the PlusPass and security code.
                m_fsm.MoveNext(CMD.BACK);
                break;
        }
    }

    /// <summary>
    /// 確認ダイアログ表示
    /// </summary>
    private void ConfirmCreateUserByPlusPass()
    {
        // Yes sends NEXT to the AUTH_USE request; No sends BACK to the PlusPass input.
        m_uiCtlr.ShowDialogYesNo(
            Dialog.TYPE.NORMAL,
            TextResource.GetText(2097227u),
            ConfirmDialogHandlerCreateUserDataByExistingPlusPass);
    }

    /// <summary>
    /// 新規作成案内の確認ダイアログHandler
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="ui_event"></param>
    /// <param name="arg"></param>
    private void ConfirmDialogHandlerCreateUserDataByExistingPlusPass(object sender, UI_EVENT ui_event, object arg)
    {
        switch (ui_event)
        {
            case UI_EVENT.TAP_YES:
                m_fsm.MoveNext(CMD.NEXT);
                break;
            case UI_EVENT.TAP_NO:
                m_fsm.MoveNext(CMD.BACK);
                break;
        }
    }

    /// <summary>
    /// 既存PlusPassを使用して新規作成のリクエスト
    /// </summary>
    private void CreateUserByPlusPassEntry()
    {
        // Reuses the PlusPass and security code from the request that returned
        // PLUS_PASS_NOT_FOUND, since the confirmation step leaves m_pluspass and m_scode
        // unchanged.
        RequestAuthUse(m_pluspass, m_scode);
    }

    /// <summary>
    /// 既存PlusPass使用の新規作成リクエストの発行
    /// </summary>
    /// <param name="pluspass"></param>
    /// <param name="scode"></param>
    private void RequestAuthUse(String pluspass, String scode)
    {
        RequestData req = new RequestData(RequestData.TYPE.AUTH_USE);
        req.SetParam(new object[] { m_send_pluspass = pluspass, m_send_scode = scode });
        req.SetCallback(AuthUseHandler);
        HttpRequestManager.AddRequest(req);
    }

    /// <summary>
    /// 既存PlusPass使用の新規作成リクエストの終了待ち
    /// </summary>
    private void CreateUserByPlusPassWait()
    {
        if (HttpRequestManager.IsBusy())
        {
            return;
        }

        if (m_msgQueue.Count == 0)
        {
            return;
        }

        Message msg = m_msgQueue.Dequeue() as Message;
        switch (msg.type)
        {
            case RequestData.TYPE.AUTH_USE:
                //  新規作成時ケース
                IxtaVel.AuthData res_auth = msg.obj as IxtaVel.AuthData;

                // On success the account is stored like a takeover, but NEXT leads to
                // PROFILE_INPUT because no game data exists for it yet; PLUS_PASS_NOT_FOUND has no
                // own branch here, so it ends at QUIT after the dialog.
                if (msg.error == (uint)NetCore.HTTP_ERROR.NONE)
                {
                    UserData.SetPlusPass(res_auth.plus_pass);
                    UserData.SetLoginKey(res_auth.login_key);
                    UserData.SetFriendCode(res_auth.fcode);
                    UserData.SetSecurityCode(m_send_scode);

                    // デバイスでPlusPassを入力したことにします（このデバイスで作ったとは表現してない。ポイントは「作成側」ではないということ）
                    UserData.EditedSecurityCode();
                    UserData.Save();

                    RewardUid = res_auth.reward_uid;

                    m_fsm.MoveNext(CMD.NEXT);
                }
                else
                {
                    HttpRequestManager.ClearError();
                    if (msg.error == (uint)NetCore.HTTP_ERROR.REFUSE)
                    {
                        m_fsm.MoveNext(CMD.QUIT);
                    }
                    else
                    {
                        ShowErrorDialog((NetCore.HTTP_ERROR)msg.error);
                    }
                }
                break;
            default:
                DebugUtil.LogError("UserAuth.CreateUserByPlusPassWait: unsupported request type -> " + msg.type);
                break;
        }
        
    }

    /// <summary>
    /// PlusPass再認証開始準備
    /// </summary>
    private void PlusPassAuthEntry()
    {
        // Re-authentication uses the stored credentials, so no input menu appears unless a failure
        // sends BACK to PLUSPASS_CONTINUE_INPUT.
        m_pluspass = UserData.GetPlusPass();
        m_scode = UserData.GetSecurityCode();

        m_fsm.MoveNext(CMD.NEXT);
    }

    /// <summary>
    /// プロフィール入力UI開始
    /// </summary>
    private void ProfileInputEntry()
    {
        HideCurrentMenu();

        // メニュー表示
        m_uiCtlr.ShowUsrMenuInputProfile(InputProfileHandler);

        // Marks that a new profile is being made and saves it; EndingEntry reads this flag to
        // offer the invite code. It is set again each time BACK returns to this state.
        UserData.BeginCreatingGameData();
        UserData.Save();
    }

    /// <summary>
    /// プロフィール入力ハンドラ
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="ui_event"></param>
    /// <param name="arg"></param>
    private void InputProfileHandler(object sender, UI_EVENT ui_event, object arg)
    {
        switch (ui_event)
        {
            case UI_EVENT.TAP_NEXT:
                {
                    UsrMenuInputProfile menu = sender as UsrMenuInputProfile;

                    // A failed check shows an OK dialog and leaves the menu unlocked and the state
                    // unchanged, so the user can correct the input.
                    if (!IsValidName(menu.PlayerName))
                    {
                        String str = TextResource.GetText(2228249u);
                        m_uiCtlr.ShowDialogOK(Dialog.TYPE.NORMAL, str, null);
                        break;
                    }
                    // The name is kept even if the date check below fails, but it is overwritten
                    // on the next tap, so only a pair that passed both checks reaches
                    // ProfileRequestEntry.
                    m_checkedName = String.Copy(menu.PlayerName);


                    int month = menu.Month;
                    int day = menu.Day;
                    if (!IsValidDate(month, day))
                    {
                        String str = TextResource.GetText(2228250u);
                        m_uiCtlr.ShowDialogOK(Dialog.TYPE.NORMAL, str, null);
                        break;
                    }

                    m_checkedMonth = menu.Month;
                    m_checkedDay = menu.Day;

                    // The menu stays locked while the confirmation is up; No unlocks it, and Yes
                    // moves on and leaves it for the next entry to hide.
                    m_curUsrMenu = menu;
                    m_curUsrMenu.Lock();

                    m_uiCtlr.ShowDialogYesNo(
                        Dialog.TYPE.NORMAL,
                        TextResource.GetText(2097228u),
                        InputProfileConfirmDialogHandler);
                }
                break;
        }

    }

    /// <summary>
    /// プロフィール入力確認ダイアログハンドラ
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="ui_event"></param>
    /// <param name="arg"></param>
    private void InputProfileConfirmDialogHandler(object sender, UI_EVENT ui_event, object arg)
    {
        switch (ui_event)
        {
            case UI_EVENT.TAP_YES:
                m_fsm.MoveNext(CMD.NEXT);
                break;
            case UI_EVENT.TAP_NO:
                // No keeps the state in PROFILE_INPUT and only re-enables the locked menu for
                // editing.
                m_curUsrMenu.Unlock();
                break;
        }
    }

    /// <summary>
    /// プロフィール作成リクエスト
    /// </summary>
    private void ProfileRequestEntry()
    {
        // The request is built through CommunicateManager's start, add, callback and finish
        // sequence, and only the finished RequestData is queued on HttpRequestManager;
        // UsrCreateHandler reports the result with no response object.
        int req_id = CommunicateManager.StartCreateRequest();
        Dictionary<string, object> param = new Dictionary<string, object>();

        param.Add("name", m_checkedName);
        // Month and day fit in a byte because IsValidDate limited them to 1–12 and at most 31.
        param.Add("birthday_m", (byte)m_checkedMonth);
        param.Add("birthday_d", (byte)m_checkedDay);

        CommunicateManager.AddRequest(req_id, IxtaVel.Communicate.CREATE_USER_DATA, param);
        CommunicateManager.SetCallback(req_id, new CommunicateManager.CreateUserDataCallback(UsrCreateHandler));
        RequestData req = CommunicateManager.FinishCreateRequest(req_id);
        HttpRequestManager.AddRequest(req);
    }

    /// <summary>
    /// プロフィール作成リクエスト終了待ち
    /// </summary>
    private void ProfileRequestWait()
    {
        if (HttpRequestManager.IsBusy())
        {
            return;
        }

        if (m_msgQueue.Count == 0)
        {
            return;
        }

        Message msg = m_msgQueue.Dequeue() as Message;
        switch (msg.type)
        {
            case RequestData.TYPE.USERDATA_CREATE:
                // Only success moves on to fetching the game data; the message carries no object
                // for this request type.
                if (msg.error == (uint)NetCore.HTTP_ERROR.NONE)
                {
                    m_fsm.MoveNext(CMD.NEXT);
                }
                else if (msg.error == (uint)NetCore.HTTP_ERROR.INVALID_REQUEST) // 4128 名前が変更または不正の文言
                {
                    HttpRequestManager.ClearError();
                    // The dialog handler sends BACK to PROFILE_INPUT so another name can be
                    // entered.
                    m_uiCtlr.ShowErrorDialog((NetCore.HTTP_ERROR)msg.error, false, ProfileRequestErrorDialogHandler);
                }
                else
                {
                    HttpRequestManager.ClearError();
                    if (msg.error == (uint)NetCore.HTTP_ERROR.REFUSE)
                    {
                        m_fsm.MoveNext(CMD.QUIT);
                    }
                    else
                    {
                        ShowErrorDialog((NetCore.HTTP_ERROR)msg.error);
                    }
                }
                break;            
            default:
                DebugUtil.LogError("UserAuth.ProfileRequestWait: unsupported request type -> " + msg.type);
                break;
        }
    }

    /// <summary>
    /// エラーダイアログからプロフィール入力画面へ戻るハンドラ
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="ui_event"></param>
    /// <param name="arg"></param>
    private void ProfileRequestErrorDialogHandler(object sender, UI_EVENT ui_event, object arg)
    {
        switch (ui_event)
        {
            case UI_EVENT.TAP_OK:
                m_fsm.MoveNext(CMD.BACK);
                break;
        }
    }

    /// <summary>
    /// ゲームデータ取得リクエスト
    /// </summary>
    private void GameDataRequestEntry()
    {
        // Used by all three game-data states; the callback is GetUserDataHandler, which queues a
        // USERDATA message for GameDataRequestWait.
        int req_id = CommunicateManager.StartCreateRequest();
        CommunicateManager.AddRequest(req_id, IxtaVel.Communicate.GET_USER_DATA);
        CommunicateManager.SetCallback(req_id, GetUserDataHandler);
        RequestData req = CommunicateManager.FinishCreateRequest(req_id);
        HttpRequestManager.AddRequest(req);
    }

    /// <summary>
    /// ゲームデータ取得リクエスト終了待ち
    /// </summary>
    private void GameDataRequestWait()
    {
        if (HttpRequestManager.IsBusy())
        {
            return;
        }

        if (m_msgQueue.Count == 0)
        {
            return;
        }

        Message msg = m_msgQueue.Dequeue() as Message;
        switch (msg.type)
        {
            case RequestData.TYPE.USERDATA:

                if (msg.error == (uint)NetCore.HTTP_ERROR.NONE)
                {
                    IxtaVel.UserData ud = msg.obj as IxtaVel.UserData;
                    // Stores the downloaded data, resets the download level to 0 and sets the
                    // device flag before NEXT, which leads to the status screen after a takeover
                    // and to ENDING otherwise.
                    UserData.SetDownloadUserData(ud);

                    // 計測: id
                    PartyTrackLaunch.SendID(UserData.GetPlusPass());
                    DebugUtil.LogWarning("uid : " + ud.uid);

                    UserData.SetDownloadLevel(0);

                    // 現在の端末にユーザーデータが存在するフラグを設定。
                    NativeNotificationManager.SetIsDownloadedUserData(true);

                    m_fsm.MoveNext(CMD.NEXT);
                }
                else if (msg.error == (uint)NetCore.HTTP_ERROR.USER_DATA_NOT_FOUND)
                {
                    HttpRequestManager.ClearError();
                    // No user data exists for the authenticated account, so all three states send
                    // BACK to PROFILE_INPUT and a profile is created first.
                    m_fsm.MoveNext(CMD.BACK);
                }
                else
                {
                    HttpRequestManager.ClearError();
                    if (msg.error == (uint)NetCore.HTTP_ERROR.REFUSE)
                    {
                        m_fsm.MoveNext(CMD.QUIT);
                    }
                    else
                    {
                        ShowErrorDialog((NetCore.HTTP_ERROR)msg.error);
                    }
                }
                break;            
            default:
                DebugUtil.LogError("UserAuth.GameDataRequestWait: unsupported request type -> " + msg.type);
                break;
        }
    }

    /// <summary>
    /// ステータス表示メニュー表示
    /// </summary>
    private void ShowStatus()
    {
        // Shows the name and level just stored by GameDataRequestWait so the user can confirm the
        // taken-over account; TAP_NEXT is the only way on.
        HideCurrentMenu();

        // メニュー表示
        m_uiCtlr.ShowUsrMenuNamePlate(UserData.GetUserName(), (int)UserData.GetLevel(), ConfirmUserData);
    }

    /// <summary>
    /// ステータスメニューの確認ハンドラ
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="ui_event"></param>
    /// <param name="arg"></param>
    private void ConfirmUserData(object sender, UI_EVENT ui_event, object arg)
    {
        switch (ui_event)
        {
            case UI_EVENT.TAP_NEXT:
                {
                    UsrMenuBase menu = sender as UsrMenuBase;
                    m_curUsrMenu = menu;
                    m_curUsrMenu.Lock();
                    m_fsm.MoveNext(CMD.NEXT);
                }
                break;
        }
    }

    /// <summary>
    /// 招待コード入力準備
    /// </summary>
    private void InviteCodeSelectEntry()
    {
        // Hides the previously locked menu, such as the name plate, or the selection menu itself
        // when the confirm dialog or web view sent BACK.
        HideCurrentMenu();

        // メニュー表示
        m_uiCtlr.ShowUsrMenuSelectInputInviteCode(SelectInputInviteCode);
    }

    /// <summary>
    /// 招待コード入力選択ハンドラ
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="ui_event"></param>
    /// <param name="arg"></param>
    private void SelectInputInviteCode(object sender, UI_EVENT ui_event, object arg)
    {
        UsrMenuBase menu = sender as UsrMenuBase;

        switch (ui_event)
        {
            // Starting without a code goes through INVITECODE_CONFIRM; choosing input opens the
            // invite web page.
            case UI_EVENT.TAP_USRMENU_START_GAME:
                m_curUsrMenu = menu;
                m_curUsrMenu.Lock();
                m_fsm.MoveNext(CMD.SKIP);
                break;
            case UI_EVENT.TAP_USRMENU_START_INPUT:
                m_curUsrMenu = menu;
                m_curUsrMenu.Lock();
                m_fsm.MoveNext(CMD.NEXT);
                break;
        }
    }

    /// <summary>
    /// 招待コード未入力確認ダイアログ
    /// </summary>
    private void InviteCodeConfirmEntry()
    {
        // The selection menu stays locked in m_curUsrMenu while this dialog is up; No sends BACK
        // and InviteCodeSelectEntry hides it and shows a new one.
        String str = TextResource.GetText(65556u);
        m_uiCtlr.ShowDialogYesNo(
            Dialog.TYPE.NORMAL,
            str,
            delegate(object sender, UI_EVENT ui_event, object arg)
            {
                switch (ui_event)
                {
                    case UI_EVENT.TAP_YES:
                        m_fsm.MoveNext(CMD.NEXT);
                        break;
                    case UI_EVENT.TAP_NO:
                        m_fsm.MoveNext(CMD.BACK);
                        break;
                }
            });
    }

    /// <summary>
    /// 招待コードページ開始
    /// </summary>
    private void InviteCodeViewEntry()
    {
        // The page URL is the table entry combined with the login key; the web view reports how it
        // closed through OnInviteCodeViewClosing.
        String url = IxtaVel.ReqUrlTable.Ref(IxtaVel.ReqUrlTable.URL_ID.GET_WEB_INVITE);
        url = StringUtil.CreateUrl(url, UserData.GetLoginKeyString(), false);
        WebViewBehaviour webview = GameObject.Find("WebView").GetComponent<WebViewBehaviour>();
        webview.OpenURL(url, OnInviteCodeViewClosing);
    }

    /// <summary>
    /// 招待コードページから戻ったハンドラ
    /// </summary>
    /// <param name="ret"></param>
    private void OnInviteCodeViewClosing(uint ret)
    {
        // Swipe right or the close button count as finishing and go to END after hiding the locked
        // selection menu; any other return code goes BACK to the selection.
        if (ret == (uint)WebViewBehaviour.RETURN_TYPE.SWIPE_RIGHT ||
            ret == (uint)WebViewBehaviour.RETURN_TYPE.CLOSE_BUTTON)
        {
            HideCurrentMenu();
            m_fsm.MoveNext(CMD.NEXT);
        }
        else
        {
            m_fsm.MoveNext(CMD.BACK);
        }
    }

    /// <summary>
    /// 終了開始
    /// </summary>
    private void QuitEntry()
    {
        // Sets the status Exec reports; QUIT has no exits, so the flow stays stopped.
        HideCurrentMenu();
        m_status = STATUS.QUIT;
    }

    /// <summary>
    /// エンディング開始
    /// </summary>
    private void EndingEntry()
    {
        // 招待コード入力の対象になるのはプロフィール作成のみ
        if (m_enable_invite == true && UserData.IsCreatingGameData() == true)
        {
            m_fsm.MoveNext(CMD.NEXT);
        }
        else
        {
            m_fsm.MoveNext(CMD.SKIP);
        }
    }

    /// <summary>
    /// 終了開始
    /// </summary>
    private void EndEntry()
    {
        HideCurrentMenu();
        m_status = STATUS.END;

        // The creating flag is cleared only when the whole flow completes; QuitEntry leaves it as
        // it was.
        UserData.ClearCreatingGameData();
        UserData.Save();
    }

    /// <summary>
    /// 現在表示中のメニューを非表示にする
    /// </summary>
    private void HideCurrentMenu()
    {
        // Does nothing when no menu is stored, as on the first entry or right after another hide.
        if (m_curUsrMenu == null)
        {
            return;
        }

        m_curUsrMenu.Hide();
        m_curUsrMenu = null;
    }

    /// <summary>
    /// エラー発生時の処理
    /// </summary>
    /// <param name="error"></param>
    private void ShowErrorDialog(NetCore.HTTP_ERROR error)
    {
        // Every generic request error goes through this dialog, and its OK handler hides the
        // current menu and sends QUIT.
        m_uiCtlr.ShowErrorDialog(error, false, ErroDialogHandler);
    }

    /// <summary>
    /// エラーダイアログハンドラ
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="ui_event"></param>
    /// <param name="arg"></param>
    private void ErroDialogHandler(object sender, UI_EVENT ui_event, object arg)
    {
        switch (ui_event)
        {
            case UI_EVENT.TAP_OK:
                HideCurrentMenu();
                m_fsm.MoveNext(CMD.QUIT);
                break;
        }
    }

    /// <summary>
    /// 有効な日付チェック
    /// </summary>
    /// <param name="month"></param>
    /// <param name="day"></param>
    /// <returns></returns>
    private bool IsValidDate(int month, int day)
    {
        // DateTime.MinValue.Month and MaxValue.Month are 1 and 12, so months 1–12 pass.
        if (month < DateTime.MinValue.Month || month > DateTime.MaxValue.Month)
        {
            DebugUtil.Log("invalid month -> " + month);
            return false;
        }

        // Leap year 2000 gives the longest February: month 2 allows day 29, month 4 allows 30, so
        // April 31 is rejected.
        int max_day = DateTime.DaysInMonth(2000, month);

        // DateTime.MinValue.Day is 1, so day 0 or a negative day fails.
        if ((day < DateTime.MinValue.Day) ||
            (day > max_day))
        {
            DebugUtil.Log("invalid day -> " + day);
            return false;
        }

        return true;
    }

    /// <summary>
    /// 有効なプレイヤー名チェック
    /// </summary>
    /// <param name="str_name"></param>
    /// <returns></returns>
    private bool IsValidName(string str_name)
    {
        if (String.IsNullOrEmpty(str_name) == true)
        {
            return false;
        }

        // Length counts UTF-16 code units, so 32 passes and 33 fails, and a character outside the
        // Basic Multilingual Plane counts as two.
        if (str_name.Length > 32)
        {
            return false;
        }

        return true;

    }

    /// <summary>
    /// 認証リクエストハンドラ
    /// </summary>
    /// <param name="error"></param>
    /// <param name="res"></param>
    private void AuthCreateHandler(uint error, IxtaVel.AuthData res)
    {
        EnqueueMessage(RequestData.TYPE.AUTH_CREATE, error, res);
    }

    /// <summary>
    /// 認証リクエストハンドラ
    /// </summary>
    /// <param name="error"></param>
    /// <param name="res"></param>
    private void AuthContinueHandler(uint error, IxtaVel.AuthData res)
    {
        EnqueueMessage(RequestData.TYPE.AUTH_CONTINUE, error, res);
    }

    /// <summary>
    /// 認証リクエストハンドラ
    /// </summary>
    /// <param name="error"></param>
    /// <param name="res"></param>
    private void AuthUseHandler(uint error, IxtaVel.AuthData res)
    {
        EnqueueMessage(RequestData.TYPE.AUTH_USE, error, res);
    }

    /// <summary>
    /// プロフィール作成リクエストハンドラ
    /// </summary>
    /// <param name="error"></param>
    private void UsrCreateHandler(uint error)
    {
        // Profile creation returns only an error code, so the message's obj is null.
        EnqueueMessage(RequestData.TYPE.USERDATA_CREATE, error, null);
    }

    /// <summary>
    /// ゲームデータ取得ハンドラ
    /// </summary>
    /// <param name="error"></param>
    /// <param name="res"></param>
    private void GetUserDataHandler(uint error, IxtaVel.UserData res)
    {
        EnqueueMessage(RequestData.TYPE.USERDATA, error, res);
    }

    /// <summary>
    /// メッセージをエンキューする
    /// </summary>
    /// <param name="req_type"></param>
    /// <param name="error"></param>
    /// <param name="res"></param>
    private void EnqueueMessage(RequestData.TYPE req_type, uint error, object res)
    {
        // Each response callback only wraps its result in a Message tagged with the request type;
        // the wait method checks that tag before casting obj to the expected response class.
        Message msg = new Message();
        msg.type = req_type;
        msg.error = error;
        msg.obj = res;

        m_msgQueue.Enqueue(msg);
    }

    /// <summary>
    /// Exec returns whatever m_status holds; once it reads QUIT or END, polling it further returns
    /// the same value.
    /// </summary>
    public enum STATUS
    {
        NONE,
        RUN,
        QUIT,
        END,
        WAIT	// TitleMain waits on it; Exec does not return it
    }

    private Queue m_msgQueue;

    /// <summary>
    /// Meaning depends on the state: NEXT advances, SKIP takes the alternate branch, NEW is sent
    /// only by the auth request wait, QUIT ends the flow, and BACK returns to an earlier screen
    /// except from PLUSPASS_ENTRY, where it quits.
    /// </summary>
    private enum CMD
    {
        NONE,
        NEXT,
        BACK,
        SKIP,
        NEW,
        QUIT
    }

    private enum STATE
    {
        NONE,
        INIT,
        PLUSPASS_ENTRY,
        PLUSPASS_NEW,   // 新規作成
        PLUSPASS_CONTINUE,    // 引き継ぎ
        PLUSPASS_CONTINUE_INPUT,  // 認証
        PLUSPASS_CONTINUE_REQUEST,    // 認証中
        PLUSPASS_CONTINUE_GAMEDATA_GET_REQUEST,   // GameData取得中
        PLUSPASS_CONTINUE_SHOW_STATUS,   // ステイタス表示
        PLUSPASS_CONTINUE_CONFIRM_CREATE_USER_BY_PLUSPASS,   // 既存PlusPass使用の新規作成確認
        PLUSPASS_CONTINUE_CREATE_USER_BY_PLUSPASS,   // 既存PlusPass使用の新規作成    
        PLUSPASS_AUTH,
        PLUSPASS_AUTH_REQUEST,    // 認証中
        PLUSPASS_AUTH_GAMEDATA_GET_REQUEST,   // GameData取得中
        PROFILE_INPUT,
        PROFILE_REQUEST,
        PROFILE_INPUT_GAMEDATA_GET_REQUEST,   // GameData取得中
        QUIT,
        ENDING,
        INVITECODE_SELECT,
        INVITECODE_CONFIRM,
        INVITECODE_VIEW,
        END
    }


    

}
