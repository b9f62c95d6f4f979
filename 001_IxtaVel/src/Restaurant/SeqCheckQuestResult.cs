/*
 * Shows the results of a quest check and applies its rewards. Updated quests are sorted by status,
 * then dialogs are queued in this order: completed, failed, newly started, and then the stage
 * quests. m_quest_dialog_count counts dialogs opened but not yet closed. DialogHandlerQuest and
 * the boss dialog callback lower it, and WaitShowResults holds the machine until it reaches zero.
 * If any IdolEvent reward was seen, all idol event info is then fetched again from the server. On
 * leaving that state, floorMaster is told about each idol id collected.
 */
using System.Collections.Generic;
using Quest;
using IxtaVel;

namespace Restaurant
{
    // クエストの判定結果処理を管理するシーケンス
    internal class SeqCheckQuestResult : Sequence
    {

        private enum STATE
        {
            INIT = 0,
            SHOW_RESULTS,
            REQUEST_IDOL_EVENTS,
            END,
        }

        private enum CMD
        {
            NEXT = 0,
            ERROR,
        }

        StateMachine<STATE, CMD> m_sm;
        Sequence m_sub_seq;
        /// <summary>
        /// Raised before each dialog is shown and lowered only on close. The decrements are
        /// guarded, so it never goes below zero.
        /// </summary>
        int m_quest_dialog_count;
        /// <summary>
        /// Filled only by IdolEvent rewards in ShowDialogQuestSuccess and cleared at the start of
        /// each ShowResults. Being a set, the same idol from several quests is kept once.
        /// </summary>
        HashSet<int> m_event_idol_ids = new HashSet<int>();

        public SeqCheckQuestResult()
        {
            m_sm = new StateMachine<STATE, CMD>();
            m_sm
                .In(STATE.INIT)
                    .ExecEntry(Init)
                    .On(CMD.NEXT)
                        .GoTo(STATE.SHOW_RESULTS)
                    ;
            m_sm
                .In(STATE.SHOW_RESULTS)
                    .ExecEntry(ShowResults)
                    .ExecIdle(WaitShowResults)
                    .On(CMD.NEXT)
                        .GoTo(STATE.REQUEST_IDOL_EVENTS)
                    ;
            m_sm
                .In(STATE.REQUEST_IDOL_EVENTS)
                    .ExecEntry(RequestIdolEvents)
                    .ExecIdle(WaitSubSequence)
                    .ExecExit(RequestIdolEventsExit)
                    .On(CMD.NEXT)
                        .GoTo(STATE.END)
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
        /// Sorting into lists first fixes the dialog order, whatever order GetUpdatedQuestList
        /// returns. A quest with a status other than the four listed gets no dialog and keeps its
        /// updated flag.
        /// </summary>
        private void ShowResults()
        {
            var list_success = new List<QuestData>();
            var list_deleted = new List<QuestData>();
            var list_failure = new List<QuestData>();

            foreach (var data in QuestWork.GetUpdatedQuestList())
            {
                switch (data.status)
                {
                case Status.Start:
                    list_success.Add(data);
                    break;
                // Complete and CompletedStart share the success path; ShowDialogQuestSuccess tells
                // them apart by status.
                case Status.Complete:
                case Status.CompletedStart:
                    list_deleted.Add(data);
                    break;
                case Status.Failure:
                    list_failure.Add(data);
                    break;
                }
            }

            // Cleared here because only the success loop below adds ids, so ids from an earlier
            // run cannot leak into RequestIdolEvents.
            m_event_idol_ids.Clear();
            foreach (var data in list_deleted)
            {
                ShowDialogQuestSuccess(data);
                data.ResetUpdatedFlag();
            }
            foreach (var data in list_failure)
            {
                ShowDialogQuestFailure(data);
                data.ResetUpdatedFlag();
            }
            foreach (var data in list_success)
            {
                ShowDialogQuestOpen(data);
                data.ResetUpdatedFlag();
            }

            // When stage quests have occurred, each happen_info entry is assigned to StageManager
            // and gets a boss details dialog. When none occurred but end_quest_id is positive,
            // that boss battle is ended as a timeout. When both are zero, nothing is done.
            if (QuestWork.StageQuest.happen_nums > 0)
            {
                foreach (var sq_info in QuestWork.StageQuest.happen_info)
                {
                    RestaurantManager.Instance.StageManager.AssignQuestInfo(sq_info);

                    ShowDialogChallengeQuestOpen(sq_info);

                }
            }
            else if (QuestWork.StageQuest.end_quest_id > 0)
            {
                RestaurantManager.Instance.EndBossBattle(
                        QuestWork.StageQuest.end_quest_id,
                        Stage.STAGE_QUEST_ACTION.STAGE_QUEST_ACTION_TIMEOUT,
                        true,
                        null, null);
            }

            // 通知表示更新
            lowerPanel.UpdateNotificationMarks();
            // The lower layout base panel is refreshed only when this system flag is valid; the
            // lower panel above is always refreshed.
            if (UserData.GetSystemValidFlags().m_isLayoutSaveLoadFlagValid)
                lowerLayoutBasePanel.UpdateNotificationMarks();
        }


        /// <summary>
        /// Idle handler of SHOW_RESULTS. If no dialog was opened, it moves on at its first call.
        /// </summary>
        public void WaitShowResults()
        {
            if (m_quest_dialog_count > 0)
            {
                return;
            }

            m_sm.MoveNext(CMD.NEXT);
        }


        #region クエスト成功の表示処理

        /// <summary>
        /// A CompletedStart quest is marked Opened and gets a pop dialog before its result dialog.
        /// For example, a CompletedStart quest with one Rich reward of 100 raises the count by 3:
        /// pop, result and rich.
        /// </summary>
        private void ShowDialogQuestSuccess(QuestData data)
        {
            if (data.status == Status.CompletedStart)
            {
                data.Opened();
                m_quest_dialog_count++;
                uiController.ShowQuestPopDialog(data.id, DialogHandlerQuest);
            }
            m_quest_dialog_count++;
            uiController.ShowDialogQuestResult(data.id, true, DialogHandlerQuest);
            // Rewards are read in array order. CountAndInvalidateSameReward sets every matching
            // entry to Nothing, so a later duplicate falls to default. For example, [Item 5, Item
            // 5, Item 7] gives one dialog for item 5 with count 2 and one for item 7 with count 1.
            foreach (QuestData.Reward reward in data.reward_list)
            {
                switch (reward.reward_type)
                {
                case RewardType.Item:
                    int item_count = CountAndInvalidateSameReward(reward, data.reward_list);
                    m_quest_dialog_count++;
                    uiController.ShowDialogGetItem((uint)reward.reward, item_count, DialogHandlerQuest);
                    break;
                case RewardType.Recipe:
                    int recipe_count = CountAndInvalidateSameReward(reward, data.reward_list);
                    m_quest_dialog_count++;
                    // 図鑑表示はテキスト変更のみなので、処理はUI表示内にお任せちゃおう
                    uiController.ShowDialogGetRecipe(reward.reward, recipe_count, DialogHandlerQuest);
                    RestaurantWork.Instance.AddRecipe(reward.reward, recipe_count);
                    break;
                case RewardType.FurnitureOpen:
                    m_quest_dialog_count++;
                    uiController.ShowDialogFurnitureOpen(reward.reward, DialogHandlerQuest);
                    break;
                case RewardType.IdolEvent:
                    {
                        // Reads the first two characters of reward_name as decimal digits, so "07"
                        // gives 0*10+7 = 7. No dialog is counted for this reward.
                        int idol_id = (data.reward_name[0] - '0') * 10 + (data.reward_name[1] - '0');
                        m_event_idol_ids.Add(idol_id);
                        break;
                    }
                case RewardType.FurnitureGet:
                    int fg_count = CountAndInvalidateSameReward(reward, data.reward_list);
                    m_quest_dialog_count++;
                    uiController.ShowDialogGetFurniture(reward.reward, fg_count, DialogHandlerQuest);
                    break;
                case RewardType.Rich:
                    // A Rich or Jewel amount of zero or less is skipped with no dialog. A positive
                    // amount is added to UserData before its dialog opens.
                    if (reward.reward <= 0)
                    {
                        break;
                    }
                    UserData.AddRich((uint)reward.reward);
                    m_quest_dialog_count++;
                    uiController.ShowDialogGetRich(reward.reward, DialogHandlerQuest);
                    break;
                case RewardType.Jewel:
                    if (reward.reward <= 0)
                    {
                        break;
                    }
                    UserData.AddJewel((uint)reward.reward, 2);

                    m_quest_dialog_count++;
                    uiController.ShowDialogGetJewel(reward.reward, DialogHandlerQuest);
                    break;
                case RewardType.Achievement:
                    break;
                case RewardType.BGM:
                    RestaurantWork.Instance.BGMListUpdateFlag = true;
                    m_quest_dialog_count++;
                    uiController.ShowDialogGetBgm(reward.reward, DialogHandlerQuest);
                    break;
                // Yell only shows a formatted text dialog when the amount is positive; nothing is
                // added to UserData here.
                case RewardType.Yell:
                    if (reward.reward > 0)
                    {
                        m_quest_dialog_count++;
                        string format = TextResource.GetText(2359297u);
                        uiController.ShowDialogOK(
                                Dialog.TYPE.NORMAL,
                                string.Format(format, reward.reward),
                                DialogHandlerQuest);
                    }
                    break;
                case RewardType.ThemeCookingEventType:
                    // The break skips both the add and CommitThemeCookingEventPoint, so a commit
                    // happens only for a positive amount, after AddThemeCookingEventPoint.
                    if (reward.reward <= 0)
                    {
                        break;
                    }
                    {
                        m_quest_dialog_count++;
                        string format = TextResource.GetText(2359298u);
                        RestaurantManager.Instance.UIController.ShowDialogOK(
                                Dialog.TYPE.NORMAL,
                                string.Format(format, reward.reward),
                                DialogHandlerQuest);

                        UserData.AddThemeCookingEventPoint((uint)reward.reward);
                    }
                    UserData.CommitThemeCookingEventPoint((uint)reward.reward);
                    break;

                default:
                    break;
                }
            }
        }

        #endregion // クエスト成功の表示処理

        /// <summary>
        /// Failed quests get only a result dialog, with false as the success argument, and no
        /// rewards.
        /// </summary>
        private void ShowDialogQuestFailure(QuestData data)
        {
            m_quest_dialog_count++;
            uiController.ShowDialogQuestResult(data.id, false, DialogHandlerQuest);
        }

        /// <summary>
        /// Sets the butler's NewQuest speak flag for each newly started quest, then shows its pop
        /// dialog.
        /// </summary>
        private void ShowDialogQuestOpen(QuestData data)
        {
            RestaurantWork.Instance.LocalSaveData.SetButlerSpeakFlag(RestaurantLocalSaveData.ButlerSpeakFlag.NewQuest, true);
            m_quest_dialog_count++;
            uiController.ShowQuestPopDialog(data.id, DialogHandlerQuest);
        }

        /// <summary>
        /// quest_id is unsigned, so the check skips only 0, and no dialog is counted then. The
        /// callback counts apply, abort and close as a dialog closing; apply and abort also log an
        /// error.
        /// </summary>
        private void ShowDialogChallengeQuestOpen(Stage.StageQuestInfo sq_info)
        {
            uint quest_id = sq_info.quest_id;

            if (quest_id <= 0)
            {
                return;
            }

            m_quest_dialog_count++;

            uiController.ShowBossDetailsDialog(
                MenuStageQuestDetailsView.TYPE.OCCUR,
                quest_id,
                (sender, ui_event, arg) =>
                {
                    switch (ui_event)
                    {
                    case UI_EVENT.TAP_BOSS_APPLY:
                        if (m_quest_dialog_count > 0)
                        {
                            m_quest_dialog_count--;
                        }
                        DebugUtil.LogError("ChallengeQuest cannot order here.");
                        break;
                    case UI_EVENT.TAP_BOSS_ABORT:
                        if (m_quest_dialog_count > 0)
                        {
                            m_quest_dialog_count--;
                        }
                        DebugUtil.LogError("Abort should not be called here");
                        break;
                    case UI_EVENT.TAP_BOSS_CLOSE:
                        if (m_quest_dialog_count > 0)
                        {
                            m_quest_dialog_count--;
                        }
                        break;
                    }
                }
            );
        }


        /// <summary>
        /// Works in two passes. The first counts entries whose type and value both match; the
        /// second sets each match to Nothing and writes it back into the array. reward_match is
        /// itself in the list when called from ShowDialogQuestSuccess, so the count is at least 1.
        /// </summary>
        private int CountAndInvalidateSameReward(QuestData.Reward reward_match, QuestData.Reward[] reward_list)
        {
            int num = 0;
            foreach (QuestData.Reward reward in reward_list)
            {
                if (reward.reward_type == reward_match.reward_type &&
                        reward.reward == reward_match.reward)
                {
                    num++;
                }
            }
            if (num == 0)
            {
                return 0;
            }
            for (int i = 0; i < reward_list.Length; i++)
            {
                QuestData.Reward reward = reward_list[i];
                if (reward.reward_type == reward_match.reward_type &&
                        reward.reward == reward_match.reward)
                {
                    reward.reward_type = RewardType.Nothing;
                    reward_list[i] = reward;
                }
            }
            return num;
        }

        /// <summary>
        /// Only CLOSE lowers the count; other events from the same dialogs leave it unchanged.
        /// </summary>
        private void DialogHandlerQuest(object sender, UI_EVENT	ui_event, object arg)
        {
            if (ui_event == UI_EVENT.CLOSE)
            {
                if (m_quest_dialog_count > 0)
                {
                    m_quest_dialog_count--;
                }
            }
        }

        /// <summary>
        /// With no idol ids collected, it moves on without a request and m_sub_seq stays null.
        /// Otherwise it deletes the event info of each idol that is not coming and clears the
        /// forced event info, then requests all idol events.
        /// </summary>
        private void RequestIdolEvents()
        {
            if (m_event_idol_ids.Count == 0)
            {
                m_sm.MoveNext(CMD.NEXT);
                return;
            }

            foreach (int idol_id in IdolWork.IdolIDs)
            {
                if (floorMaster.IsIdolComing(idol_id))
                {
                    continue;
                }
                RestaurantWork.Instance.DeleteIdolEventInfo(idol_id);
            }
            IdolWork.DeleteForceIdolEventInfo();


            var idx = CommunicateManager.StartCreateRequest();

            CommunicateManager.AddRequest(
                    idx,
                    Communicate.GET_IDOL_EVENT_ALL);

            CommunicateManager.SetCallback(
                    idx,
                    new CommunicateManager.GetIdolEventAllCallback(GetEventAllCbFunc));

            var req = CommunicateManager.FinishCreateRequest(idx, true);

            m_sub_seq = new SeqRequesting(req);
        }

        /// <summary>
        /// On error, nothing is set, so the info deleted in RequestIdolEvents stays deleted. On
        /// success, info is stored only for idols not coming; the whole list goes to IdolWork, and
        /// addList goes to GameWork.
        /// </summary>
        private void GetEventAllCbFunc(uint error, ref IdolEventInfoList list)
        {
            if (error != 0)
            {
                return;
            }

            for (int i = 0; i < list.nums; ++i)
            {
                if (floorMaster.IsIdolComing(list.infos[i].cid))
                {
                    continue;
                }
                RestaurantWork.Instance.SetIdolEventInfo(list.infos[i]);

            }
            IdolWork.SetForceIdolEventInfo(ref list);
            // 追加したアイドルイベントをフリーアクションメッセージに反映する
            GameWork.SetAdditionalFreeActionMessages(list.addList);
        }

        /// <summary>
        /// Exit handler of REQUEST_IDOL_EVENTS. It runs after the request finishes, or right after
        /// the skip when no ids were collected, in which case the set is empty.
        /// </summary>
        public void RequestIdolEventsExit()
        {
            foreach (int cid in m_event_idol_ids)
            {
                floorMaster.RequestAfterGetIdolEvent(cid);
            }
        }


        /// <summary>
        /// Polls the idol event request. When it finishes, the field is cleared and NEXT leads to
        /// END.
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




    }
}
