/*
 * Checks once, on entering BEGIN, whether the idol helping in the shop has run out of time. In
 * every case where it has not, it moves straight to END. When it has, LeaveAssistantExpires either
 * restarts the restaurant or starts the idol's leave event, then clears the assistant; no NEXT is
 * sent on that path, so the machine stays in BEGIN and Update keeps returning false.
 */
using IxtaVel;

namespace Restaurant
{
    internal class SeqCheckingIdolAssistant : Sequence
    {
        private enum CMD
        {
            NEXT = 0,
        }

        private enum STATE
        {
            BEGIN = 0,
            END   = 1,
        }

        StateMachine<STATE, CMD> m_sm;

        public SeqCheckingIdolAssistant()
        {
            m_sm = new StateMachine<STATE, CMD>();
            m_sm
                .In(STATE.BEGIN)
                .ExecEntry(CheckIdolAssistant)
                .On(CMD.NEXT)
                    .GoTo(STATE.END)
                    ;
            m_sm
                .In(STATE.END)
                ;
            m_sm.Start(STATE.BEGIN);
        }

        public override bool Update()
        {
            m_sm.Update();
            return (m_sm.Current == STATE.END);
        }

        /// <summary>
        /// Leaves only when all four checks pass: the restaurant may be expanded and no challenge
        /// needs cancelling, no theme cooking boss needs cancelling, an assistant is set (nonzero),
        /// and now has reached the stored limit (now &gt;= limit).
        /// </summary>
        void CheckIdolAssistant()
        {
            // 店舗広げられる状態か
            if (!RestaurantManager.Instance.StageManager.IsPermitBreakRestaurant || RestaurantManager.Instance.IsNeedCancelChallenge)
            {
                m_sm.MoveNext(CMD.NEXT);
                return;
            }

            //  イベント中か
            if (ThemeCooking.ThemeCookingManager.Instance.IsAvailableThemeCooking() && ThemeCooking.ThemeCookingManager.Instance.IsComingNeedCancelBoss())
            {
                m_sm.MoveNext(CMD.NEXT);
                return;
            }

            // 手伝いに来てるか
            if (RestaurantWork.Instance.LocalSaveData.m_idolShopAssistant == 0)
            {
                m_sm.MoveNext(CMD.NEXT);
                return;
            }

            // 時間切れか確認
            uint now = TimeUtil.GetNowTime();
            if (now < RestaurantWork.Instance.LocalSaveData.m_idolShopAssistantLimit)
            {
                m_sm.MoveNext(CMD.NEXT);
                return;
            }
            LeaveAssistantExpires(
                RestaurantWork.Instance.LocalSaveData.m_idolShopAssistant);
        }

        /// <summary>
        /// clothes is the last decimal digit of idol_id; for example, 23 gives 3 and script
        /// "03_10_0002". A digit of 9 restarts the restaurant instead. Both branches then clear the
        /// saved assistant and set the employee idol id to 0.
        /// </summary>
        void LeaveAssistantExpires(int idol_id)
        {
            int clothes = idol_id % 10;
            if (clothes == 9)
            {
                floorMaster.RestartRestaurant();
            }
            else
            {
                var param = new GameWork.ScriptParamForBoot();
                param.idolId = clothes;
                param.eventId = 0;
                param.scriptName = string.Format("{0:d2}", clothes) + "_10_0002";
                param.skipReqReadEvent = true;   // restartRestaurantとか出来ないので
                param.enableQuit = true;
                param.replay = false;
                floorMaster.StartEvent(param);
            }
            RestaurantWork.Instance.LocalSaveData.m_idolShopAssistant = 0;
            UserData.SetEmployeeIdolID(0);
        }
    }
}
