/*
 * Runs a coroutine-driven state machine, stepped once per frame, that first refreshes user data
 * from the server when needed and then shows the download-level update notification. Run starts at
 * REQUEST, which sends the user-data request. On success it moves to NOTIFY; after a non-fatal
 * error it returns to REQUEST to retry, and after a fatal one it goes to REBOOT. RunAtNotification
 * starts directly at NOTIFY, which shows the dialog if one is due and then moves to END, or to
 * REBOOT when the player accepts a restart. The static TryShowDialogUpdateNotification shows the
 * same dialog outside the state machine and reboots the restaurant by default.
 */
using System.Collections;
using UnityEngine;

namespace Restaurant
{
    internal class DlNotifier
    {
        private enum CMD
        {
            NONE = 0,
            NEXT,
            BACK,
            QUIT
        };

        private enum STATE {
            NONE = 0,
            REQUEST,
            NOTIFY,
            END,
            REBOOT
        };

        UIController m_uiCtrl;
        /// <summary>
        /// Rebuilt by Init on every run.
        /// </summary>
        StateMachine<STATE, CMD> m_fsm;
        /// <summary>
        /// Set only on entering END.
        /// </summary>
        bool m_complete;

        public DlNotifier()
        {
        }

        public IEnumerator Run()
        {
            return RunAt(STATE.REQUEST);
        }

        public IEnumerator RunAtNotification()
        {
            return RunAt(STATE.NOTIFY);
        }

        private IEnumerator RunAt(STATE state)
        {
            // Init runs on every start, so the UI lookup and the transitions are rebuilt each
            // time.
            Init();
            m_complete = false;
            m_fsm.Start(state);
            while (!m_complete)
            {
                // Steps the machine once per frame until END sets m_complete.
                m_fsm.Update();
                yield return 0;
            }
        }

        private void Init()
        {
            // Requires a HUDCamera/Root object carrying a UIController in the scene.
            m_uiCtrl = GameObject.Find("HUDCamera/Root").GetComponent<UIController>();

            m_fsm = new StateMachine<STATE, CMD>();
            // BACK re-enters REQUEST, which reruns its entry coroutine and so retries the request.
            m_fsm.In(STATE.REQUEST)
                 .ExecEntryCoroutine(ReqeustEntry)
                 .On(CMD.NEXT).GoTo(STATE.NOTIFY)
                 .On(CMD.BACK).GoTo(STATE.REQUEST)
                 .On(CMD.QUIT).GoTo(STATE.REBOOT);
            m_fsm.In(STATE.NOTIFY)
                 .ExecEntry(NotifyEntry)
                 .On(CMD.NEXT).GoTo(STATE.END)
                 .On(CMD.QUIT).GoTo(STATE.REBOOT);
            // REBOOT has no outgoing transition; END only flags completion.
            m_fsm.In(STATE.REBOOT)
                 .ExecEntry(RebootEntry);
            m_fsm.In(STATE.END)
                 .ExecEntry(() => { m_complete = true; });
        }

        private IEnumerator ReqeustEntry()
        {
            // When no download is needed, the coroutine goes straight to NEXT.
            if (UserData.NeedToDownloadUserData())
            {
                int nIndex = CommunicateManager.StartCreateRequest();
                CommunicateManager.AddRequest(nIndex, IxtaVel.Communicate.GET_SIMPLE_USER_DATA);
                CommunicateManager.SetCallback(nIndex, new CommunicateManager.GetSimpleUserDataCallback(GetUserDataCbFunc));
                RequestData request = CommunicateManager.FinishCreateRequest(nIndex, true);

                // Each wait polls once per frame: until the request is queued, then until it has
                // started, then until the manager is idle.
                while (!HttpRequestManager.AddRequest(request))
                {
                    yield return 0;
                }
            
                while (!HttpRequestManager.IsStarted(request.ID))
                {
                    yield return 0;
                }

                while (HttpRequestManager.IsBusy())
                {
                    yield return 0;
                }

                // The error code is read and cleared before the dialog opens; the state moves only
                // when the dialog callback fires, and yield break skips the NEXT below.
                if (HttpRequestManager.IsError())
                {
                    uint error = HttpRequestManager.GetErrorCode();
                    HttpRequestManager.ClearError();
                    bool is_fatal = NetworkManager.IsFatalError(error);
                    m_uiCtrl.ShowErrorDialog((NetCore.HTTP_ERROR)error, is_fatal,
                        (s, e, a) =>
                        {
                            if (is_fatal)
                            {
                                m_fsm.MoveNext(CMD.QUIT);
                            }
                            else
                            {
                                m_fsm.MoveNext(CMD.BACK);
                            }
                        });
                    yield break;
                }
            }
            m_fsm.MoveNext(CMD.NEXT);
        }

        private void GetUserDataCbFunc(uint error, IxtaVel.SimpleUserData res)
        {
            // Applies the response only on error code 0; failures are handled through
            // HttpRequestManager's error state in ReqeustEntry.
            if (error == 0)
            {
                UserData.UpdateUserDataWithoutAccountingForMoney(res);
            }
        }

        private void NotifyEntry()
        {
            // A confirmed reboot maps to QUIT and a plain close maps to NEXT.
            if (!tryShowDialogUpdateNotification(() => m_fsm.MoveNext(CMD.QUIT),
                                                 () => m_fsm.MoveNext(CMD.NEXT),
                                                 m_uiCtrl))
            {
                // With no dialog due, NOTIFY passes straight on to END.
                m_fsm.MoveNext(CMD.NEXT);
                return;
            }
        }

        private void RebootEntry()
        {
            RestaurantManager.Instance.Reboot();
        }

        public static bool TryShowDialogUpdateNotification(System.Action onClosing)
        {
            // Used outside the state machine: a reboot goes straight to RestaurantManager, and a
            // null controller makes the helper look up the UIController itself.
            return tryShowDialogUpdateNotification(() => RestaurantManager.Instance.Reboot(),
                                                   onClosing,
                                                   null);
        }

        private static bool tryShowDialogUpdateNotification(System.Action onRebooting, System.Action onClosing, UIController ctrl)
        {
            // No dialog is shown during battle, shop visits or the tutorial, or when no
            // notification is pending; DoneUpdateNotification is not called on these paths.
            if (!UserData.NeedToNotifyForUpdateNotification() ||
                Stage.Manager.Instance.IsBattleMode ||
                RestaurantManager.Instance.IsVisitingShop ||
                RestaurantManager.Instance.IsTutorial)
            {
                return false;
            }

            if (ctrl == null)
            {
                ctrl = GameObject.Find("HUDCamera/Root").GetComponent<UIController>();
            }

            // Set by the dialog's confirm button and read when the dialog closes to choose between
            // onRebooting and onClosing.
            bool rebooted = false;

            string message = string.Empty;
            var onclosing = new System.Action(() =>
            {
                if (rebooted)
                {
                    if (onRebooting != null)
                    {
                        onRebooting();
                    }
                }
                else
                {
                    if (onClosing != null)
                    {
                        onClosing();
                    }
                }
            });

            var downloadLevel = (IxtaVel.TBL_DL_LEVEL)UserData.GetDownloadLevel();
            switch (downloadLevel)
            {
                // Level 2 offers only OK and never sets rebooted, so closing always leads to
                // onClosing.
                case IxtaVel.TBL_DL_LEVEL.LEVEL_2:
                    message = TextResource.GetText(2097253);
                    ctrl.ShowDialogOK(Dialog.TYPE.NORMAL,
                                           message,
                                           (s, e, a) =>
                                           {
                                               if (e == UI_EVENT.CLOSE) { onclosing(); }
                                           });
                    break;
                case IxtaVel.TBL_DL_LEVEL.LEVEL_3:
                    message = TextResource.GetText(2097254);
                    // Level 3 reboots only if Yes was tapped before the close event.
                    ctrl.ShowDialogYesNo(Dialog.TYPE.NORMAL,
                                              message,
                                              (s, e, a) =>
                                              {
                                                  if (e == UI_EVENT.TAP_YES) { rebooted = true; }
                                                  if (e == UI_EVENT.CLOSE) { onclosing(); }
                                              });
                    break;
                case IxtaVel.TBL_DL_LEVEL.LEVEL_4:
                    message = TextResource.GetText(2097255);
                    // Level 4 reboots when OK is tapped.
                    ctrl.ShowDialogOK(Dialog.TYPE.NORMAL,
                                           message,
                                           (s, e, a) =>
                                           {
                                               if (e == UI_EVENT.TAP_OK) { rebooted = true; }
                                               if (e == UI_EVENT.CLOSE) { onclosing(); }
                                           });
                    break;
                default:
                    // For an unknown level nothing is shown and the notification is not marked
                    // done.
                    DebugUtil.LogError("Restaurant.DlNotifier.TryShowDialogUpdateNotification: unsupported download level -> " + downloadLevel);
                    return false;
            }

            // Marked done as soon as a dialog is opened, before the player answers.
            UserData.DoneUpdateNotification();
            return true;
        }
    }
}
