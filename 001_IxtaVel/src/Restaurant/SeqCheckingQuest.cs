/*
 * Runs two sub sequences in turn through one m_sub_seq slot: SeqCheckQuestRequest first, then
 * SeqCheckQuestResult, but only when QuestWork reports updated quests. Update returns true once
 * END is reached.
 */
using Quest;
using IxtaVel;

namespace Restaurant
{
    // クエストの判定を管理するシーケンス
    internal class SeqCheckingQuest : Sequence
    {
        private enum STATE
        {
            INIT = 0,
            REQUEST,
            RESULT,
            END,
        }

        private enum CMD
        {
            NEXT = 0,
        }

        StateMachine<STATE, CMD> m_sm;
        Sequence m_sub_seq;

        public SeqCheckingQuest()
        {
            m_sm = new StateMachine<STATE, CMD>();
            m_sm
                .In(STATE.INIT)
                    .ExecEntry(Init)
                    .On(CMD.NEXT)
                        .GoTo(STATE.REQUEST)
                    ;
            m_sm
                .In(STATE.REQUEST)
                    .ExecEntry(Request)
                    .ExecIdle(WaitSubSequence)
                    .On(CMD.NEXT)
                        .GoTo(STATE.RESULT)
                    ;
            m_sm
                .In(STATE.RESULT)
                    .ExecEntry(Result)
                    .ExecIdle(WaitSubSequence)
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


        private void Request()
        {
            m_sub_seq = new SeqCheckQuestRequest();
        }

        /// <summary>
        /// If no quest was updated, it moves on at once. m_sub_seq is left null, so the idle
        /// handler does nothing.
        /// </summary>
        private void Result()
        {
            if (!QuestWork.IsUpdated)
            {
                m_sm.MoveNext(CMD.NEXT);
                return;
            }

            m_sub_seq = new SeqCheckQuestResult();
        }

        /// <summary>
        /// Shared by REQUEST and RESULT. Clearing m_sub_seq before NEXT keeps a finished sub
        /// sequence from being polled again in the next state.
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
