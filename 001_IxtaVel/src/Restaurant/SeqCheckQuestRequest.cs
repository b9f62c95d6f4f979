/*
 * Runs the quest exchanges with the server in a fixed order. It first sends the completed
 * condition keys, if there are any. It then has QuestManager check quests and polls QuestWork
 * until loading ends. Last, it requests the state of each condition key that ConditionWork wants
 * checked. Both condition requests go through CommunicateManager and are driven by a SeqRequesting
 * kept in m_sub_seq, which WaitSubSequence polls from the idle handler; ConditionWork is saved on
 * leaving either of those states. A failed quest check shows an error dialog that either retries
 * the check or reboots the restaurant.
 */
using System.Collections.Generic;
using IxtaVel;
using NetCore;

namespace Restaurant
{
    // レストラントシーン内のクエストの状態を確認するためのリクエストを行うシーケンス
    internal class SeqCheckQuestRequest : Sequence
    {
        /// <summary>
        /// The states are configured to run in declaration order. REQUEST_CHECK_ERROR is the only
        /// branch, and it returns to REQUEST_CHECK on RETRY.
        /// </summary>
        private enum STATE
        {
            INIT = 0,
            REQUSET_SEND_COMPLETES,
            REQUEST_CHECK,
            REQUEST_CHECK_ERROR,
            REQUEST_UPDATE_CONDITIONS,
            END,
        }

        private enum CMD
        {
            NEXT = 0,
            ERROR,
            RETRY,
        }

        StateMachine<STATE, CMD> m_sm;
        /// <summary>
        /// Holds the request in flight for the two network states. It stays null when an entry
        /// handler skips sending, and WaitSubSequence then has nothing to poll.
        /// </summary>
        Sequence m_sub_seq;

        public SeqCheckQuestRequest()
        {
            m_sm = new StateMachine<STATE, CMD>();
            m_sm
                .In(STATE.INIT)
                    .ExecEntry(Init)
                    .On(CMD.NEXT)
                        .GoTo(STATE.REQUSET_SEND_COMPLETES)
                ;
            // SaveConditions is the exit handler here, so ConditionWork is saved when this state
            // is left, even when RequestSendCompletes skipped sending and moved on at once.
            m_sm
                .In(STATE.REQUSET_SEND_COMPLETES)
                    .ExecEntry(RequestSendCompletes)
                    .ExecIdle(WaitSubSequence)
                    .ExecExit(SaveConditions)
                    .On(CMD.NEXT)
                        .GoTo(STATE.REQUEST_CHECK)
                ;
            m_sm
                .In(STATE.REQUEST_CHECK)
                    .ExecEntry(RequestCheck)
                    .ExecIdle(WaitRequestCheck)
                    .On(CMD.NEXT)
                        .GoTo(STATE.REQUEST_UPDATE_CONDITIONS)
                    .On(CMD.ERROR)
                        .GoTo(STATE.REQUEST_CHECK_ERROR)
                ;
            // No NEXT transition is configured here. The state is left only through RETRY from the
            // dialog callback; on a reboot it is not left at all.
            m_sm
                .In(STATE.REQUEST_CHECK_ERROR)
                    .ExecEntry(ShowErrorDialog)
                    .On(CMD.RETRY)
                        .GoTo(STATE.REQUEST_CHECK)

                ;
            m_sm
                .In(STATE.REQUEST_UPDATE_CONDITIONS)
                    .ExecEntry(RequestUpdateConditions)
                    .ExecIdle(WaitSubSequence)
                    .ExecExit(SaveConditions)
                    .On(CMD.NEXT)
                        .GoTo(STATE.END)
                ;
            m_sm
                .In(STATE.END)
                ;

            m_sm.Start(STATE.INIT);
        }

        /// <summary>
        /// Advances the state machine by one step and returns true once END is reached, so the
        /// owner polls it until it returns true.
        /// </summary>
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
        /// Any of these three cases moves to NEXT without a request: nothing complete, HTTP still
        /// busy, or a null dictionary. In each case m_sub_seq stays null. A leftover HTTP error is
        /// logged and cleared, and sending goes on.
        /// </summary>
        private void RequestSendCompletes()
        {
            if (!ConditionWork.Instance.IsComp())
            {
                m_sm.MoveNext(CMD.NEXT);
                return;
            }

            if (HttpRequestManager.IsBusy())
            {
                DebugUtil.LogError("SeqCheckingQuest.RequestSendCompletes: mustn't be communicating.");
                m_sm.MoveNext(CMD.NEXT);
                return;
            }

            if (HttpRequestManager.IsError())
            {
                DebugUtil.LogError("SeqCheckingQuest.RequestSendCompletes: missing clear error?");
                HttpRequestManager.ClearError();
            }

            Dictionary<uint, int> dict = ConditionWork.Instance.GetCompleteKeyDictionary();

            if (dict == null)
            {
                m_sm.MoveNext(CMD.NEXT);
                return;
            }

            // The four CommunicateManager calls work on the same idx in this order: open a
            // request, add the LOCAL_QUEST_COMPLETION payload, attach the callback, then finish it
            // into a request object.
            var idx = CommunicateManager.StartCreateRequest();

            CommunicateManager.AddRequest(
                idx,
                Communicate.LOCAL_QUEST_COMPLETION,
                dict);

            CommunicateManager.SetCallback(
                idx,
                new CommunicateManager.LocalQuestCompletionCallback(ConditionCompCbFunc));

            var req = CommunicateManager.FinishCreateRequest(idx, true);

            m_sub_seq = new SeqRequesting(req);
        }

        /// <summary>
        /// On a nonzero error the response is not passed to RestaurantWork. Advancing the state
        /// still depends only on the SeqRequesting finishing.
        /// </summary>
        private void ConditionCompCbFunc(uint error, ResCommunicateData res)
        {
            if (error != 0)
            {
                return;
            }

            RestaurantWork.Instance.CommunicateCbFunc(error, res);
        }

        /// <summary>
        /// If quests are already loading, this logs and moves straight on to
        /// REQUEST_UPDATE_CONDITIONS without any error check. Otherwise it starts QuestCheck, and
        /// WaitRequestCheck watches for the end.
        /// </summary>
        private void RequestCheck()
        {
            if (QuestWork.IsLoading)
            {
                DebugUtil.LogError("SeqCheckingQuest.RequestCheck: already checking quests?");
                m_sm.MoveNext(CMD.NEXT);
                return;
            }

            QuestManager.QuestCheck(null);
        }

        /// <summary>
        /// Runs each frame. It waits while QuestWork is loading and sends ERROR on a load error. On
        /// success it copies the stage quest's remain_time into StageManager before moving on.
        /// </summary>
        private void WaitRequestCheck()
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

            RestaurantManager.Instance.StageManager.SetQuestRemainTime(
                    QuestWork.StageQuest.remain_time, false);

            m_sm.MoveNext(CMD.NEXT);
        }

        /// <summary>
        /// The error code is read before ClearError so the clear cannot lose it. Code 1 reboots at
        /// once without a dialog. Any other code shows the dialog, and on close a fatal error
        /// reboots, while a non-fatal one sends RETRY, which re-enters REQUEST_CHECK and calls
        /// QuestCheck again.
        /// </summary>
        private void ShowErrorDialog()
        {
            var error_code = QuestWork.ErrorCode;
            HttpRequestManager.ClearError();
            bool is_fatal = NetworkManager.IsFatalError(error_code);

            sound.PlaySe("SE_SYS_NG", 0f);

            if (error_code == 1u)
            {
                RestaurantManager.Instance.Reboot();
            }
            else
            {
                // Events other than CLOSE are ignored, so the machine waits in REQUEST_CHECK_ERROR
                // until the dialog closes.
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
                                    m_sm.MoveNext(CMD.RETRY);
                                }
                            }
                        });
            }
        }

        // クエストの状況を取得
        public void RequestUpdateConditions()
        {
            // Has the same guards as RequestSendCompletes, plus a skip when quests are not opened.
            // Each skip moves to END without a request, but SaveConditions still runs on exit.
            if (QuestWork.IsLoading)
            {
                DebugUtil.LogError("SeqCheckingQuest.RequestConditionList: mustn't be loading quests.");
                m_sm.MoveNext(CMD.NEXT);
                return;
            }

            if (!QuestWork.IsOpened)
            {
                m_sm.MoveNext(CMD.NEXT);
                return;
            }

            if (HttpRequestManager.IsBusy())
            {
                DebugUtil.LogError("SeqCheckingQuest.RequestConditionList: mustn't be communicating.");
                m_sm.MoveNext(CMD.NEXT);
                return;
            }

            if (HttpRequestManager.IsError())
            {
                DebugUtil.LogError("SeqCheckingQuest.RequestConditionList: missing clear error?");
                HttpRequestManager.ClearError();
            }

            // Starting from an empty array means a null key list still sends a LOCAL_QUEST_LIST
            // request, with zero keys.
            uint[] keys = new uint[0];
            List<uint> key_list = ConditionWork.Instance.GetCheckKeyList();
            if (key_list != null)
            {
                keys = key_list.ToArray();
            }

            var idx = CommunicateManager.StartCreateRequest();

            CommunicateManager.AddRequest(
                    idx,
                    Communicate.LOCAL_QUEST_LIST,
                    keys);

            CommunicateManager.SetCallback(
                    idx,
                    new CommunicateManager.LocalQuestListCallback(ConditionUpdateCbFunc));

            var req = CommunicateManager.FinishCreateRequest(idx, true);

            m_sub_seq = new SeqRequesting(req);
        }

        /// <summary>
        /// Like ConditionCompCbFunc, this passes only error-free responses on to RestaurantWork.
        /// </summary>
        private void ConditionUpdateCbFunc(uint error, ResCommunicateData res)
        {
            if (error != 0)
            {
                return;
            }

            RestaurantWork.Instance.CommunicateCbFunc(error, res);
        }

        /// <summary>
        /// Returns at once when m_sub_seq is null. When the sub sequence reports done, the field is
        /// cleared so the next network state starts with no stale request, and then NEXT is sent.
        /// </summary>
        private void WaitSubSequence()
        {
            if (m_sub_seq == null)
            {
                return;
            }

            if (m_sub_seq.Update())
            {
                m_sub_seq = null;
                m_sm.MoveNext(CMD.NEXT);
            }
        }

        /// <summary>
        /// Exit handler shared by both network states, so the condition data is saved after each
        /// exchange.
        /// </summary>
        private void SaveConditions()
        {
            ConditionWork.Instance.Save();
        }
    }
}
