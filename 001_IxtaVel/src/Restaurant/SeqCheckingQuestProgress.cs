/*
 * Asks QuestManager for quest progress and polls QuestWork until loading ends. A load error shows
 * an error dialog. There is no retry: error code 1, or closing a non-fatal error dialog, both end
 * the sequence, while a fatal error reboots the restaurant.
 */
using Quest;
using IxtaVel;
using NetCore;

namespace Restaurant
{
    // クエスト達成状況を確認するためのリクエストを行うシーケンス
    internal class SeqCheckingQuestProgress : Sequence
    {
        private enum STATE
        {
            INIT = 0,
            REQUEST_CHECK_PROGRESS,
            REQUEST_CHECK_PROGRESS_ERROR,
            END,
        }

        private enum CMD
        {
            NEXT = 0,
            ERROR,
            QUIT,
        }

        StateMachine<STATE, CMD> m_sm;
        Sequence m_sub_seq;

        public SeqCheckingQuestProgress()
        {
            m_sm = new StateMachine<STATE, CMD>();
            m_sm
            .In(STATE.INIT)
                .ExecEntry(Init)
                .On(CMD.NEXT)
                    .GoTo(STATE.REQUEST_CHECK_PROGRESS)
                ;
            m_sm
            .In(STATE.REQUEST_CHECK_PROGRESS)
                .ExecEntry(RequestCheckProgress)
                .ExecIdle(WaitRequestCheckProgress)
                .On(CMD.NEXT)
                    .GoTo(STATE.END)
                .On(CMD.ERROR)
                    .GoTo(STATE.REQUEST_CHECK_PROGRESS_ERROR)
                ;
            // Left only on QUIT, sent either at once for error code 1 or when a non-fatal dialog
            // closes.
            m_sm
            .In(STATE.REQUEST_CHECK_PROGRESS_ERROR)
                .ExecEntry(ShowErrorDialog)
                .On(CMD.QUIT)
                    .GoTo(STATE.END);
            ;
            m_sm
                .In(STATE.END)
                ;

            m_sm.Start(STATE.INIT);
        }

        public override bool Update()
        {
            m_sm.Update();
            return m_sm.Current == STATE.END;
        }

        private void Init()
        {
            m_sm.MoveNext(CMD.NEXT);
        }


        /// <summary>
        /// If quests are already loading, this logs and moves to END without checking the result.
        /// Otherwise it starts QuestCheckProgress, and WaitRequestCheckProgress watches for the
        /// end.
        /// </summary>
        private void RequestCheckProgress()
        {
            if (QuestWork.IsLoading)
            {
                DebugUtil.LogError("SeqCheckingQuest.RequestCheckProgress: already checking quests?");
                m_sm.MoveNext(CMD.NEXT);
                return;
            }

            QuestManager.QuestCheckProgress(null);
        }

        /// <summary>
        /// Runs each frame, waiting while QuestWork is loading. A load error sends ERROR; otherwise
        /// it finishes, and no data is copied here.
        /// </summary>
        private void WaitRequestCheckProgress()
        {
            if (QuestWork.IsLoading)
            {
                return;
            }

            if (QuestWork.IsLoadError)
            {
                m_sm.MoveNext(CMD.ERROR);
                return;
            }

            m_sm.MoveNext(CMD.NEXT);
        }

        /// <summary>
        /// Reads the error code before clearing the HTTP error. Code 1 quits without a dialog. For
        /// other codes, only CLOSE acts: a fatal error reboots, any other quits to END.
        /// </summary>
        private void ShowErrorDialog()
        {
            var error_code = QuestWork.ErrorCode;
            HttpRequestManager.ClearError();
            bool is_fatal = NetworkManager.IsFatalError(error_code);

            sound.PlaySe("SE_SYS_NG", 0f);

            if (error_code == 1u)
            {
                m_sm.MoveNext(CMD.QUIT);
            }
            else
            {
                uiController.ShowErrorDialog(
                        (HTTP_ERROR)(int)error_code, is_fatal,
                        (s, e, a) =>
                        {
                            if (e == UI_EVENT.CLOSE)
                            {
                                if (is_fatal)
                                {
                                    RestaurantManager.Instance.Reboot();
                                }
                                else
                                {
                                    m_sm.MoveNext(CMD.QUIT);
                                }
                            }
                        });
            }
        }
    }
}
