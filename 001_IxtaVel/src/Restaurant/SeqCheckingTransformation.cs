/*
 * Shows an OK dialog when a transformation is pending with its timer at zero, then runs
 * SeqTransforming after the dialog closes; otherwise it finishes at once. Update returns true on
 * reaching END.
 */
namespace Restaurant
{
	internal class SeqCheckingTransformation : Sequence
	{
		private enum STATE
		{
			BEGIN,
			END
		}

		private enum CMD
		{
			NEXT
		}

		private StateMachine<STATE, CMD> m_sm;

		private Sequence m_sub_seq;

		public SeqCheckingTransformation()
		{
			m_sm = new StateMachine<STATE, CMD>();
			m_sm.In(STATE.BEGIN).ExecEntry(Check).ExecIdle(Wait)
				.On(CMD.NEXT)
				.GoTo(STATE.END);
			m_sm.In(STATE.END);
			m_sm.Start(STATE.BEGIN);
		}

		public override bool Update()
		{
			m_sm.Update();
			return m_sm.Current == STATE.END;
		}

		private void Check()
		{
			if (RestaurantWork.Instance.IsTransforming && UserData.GetTransTimer() == 0)
			{
				uiController.ShowDialogOK(Dialog.TYPE.NORMAL, TextResource.GetText(2097251u), delegate(object s, UI_EVENT e, object a)
				{
					if (e == UI_EVENT.CLOSE)
					{
						m_sub_seq = new SeqTransforming();
					}
				}, null, Dialog.ALIGN.DEFAULT);
			}
			else
			{
				// Nothing is pending, so advance straight to END.
				m_sm.MoveNext(CMD.NEXT);
			}
		}

		private void Wait()
		{
			// Stays in BEGIN until the close handler creates the sub-sequence and its Update
			// returns true.
			if (m_sub_seq != null && m_sub_seq.Update())
			{
				m_sub_seq = null;
				m_sm.MoveNext(CMD.NEXT);
			}
		}
	}
}
