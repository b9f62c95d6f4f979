/*
 * Runs one restaurant accounting request as a two-state machine. Entering REQUEST queues a
 * RESTAURANT request on floorMaster and polls it through a SeqRequesting sub-sequence. When that
 * finishes, Status becomes COMMUNICATED and the NEXT transition applies the stored response to the
 * work data before END. Update returns true once END is reached.
 */
namespace Restaurant
{
	internal class SeqAccounting : Sequence
	{
		private StateMachine<STATE, CMD>             m_sm;
		private Sequence                             m_sub_seq;
		private IxtaVel.ResNotifyRestaurantEvent      m_response;
		private STATUS                               m_stat;

		private enum CMD
		{
			NEXT,
			QUIT,
		}

		private enum STATE
		{
			REQUEST,
			END,
		}

		public enum STATUS
		{
			NONE,
			COMMUNICATED,
		}

		// Constructor
		public SeqAccounting()
		{
			this.m_sm = new StateMachine<STATE, CMD>();
			// Only the NEXT edge runs UpdateWork. A QUIT to END skips applying the response and
			// leaves Status at NONE.
			this.m_sm.In(STATE.REQUEST)
				.ExecEntry(Reqeust)
				.ExecIdle(Wait)
				.On(CMD.NEXT).GoTo(STATE.END)
				// 情報更新
				.Exec(UpdateWork)
				.On(CMD.QUIT).GoTo(STATE.END);
			this.m_sm.In(STATE.END);
			this.m_sm.Start(STATE.REQUEST);
		}

		// アップデート
		public override bool Update()
		{
			this.m_sm.Update();
			return this.m_sm.Current == STATE.END;
		}

		// ステータスの取得.
		public STATUS Status
		{
			get {return this.m_stat;}
		}

		// リクエスト実行
		private void Reqeust()
		{
			bool succeeded = false;

			if (RestaurantManager.Instance.IsMyShop)
			{
				// リクエスト生成
				RequestData newRequest = new RequestData (RequestData.TYPE.RESTAURANT);
				newRequest.SetCallback (new IxtaVel.ReqNotifyRestaurantEvent.CompCbFunc (NotifyCbFunc));
				newRequest.Reboot = true;
				// 送信実行
				if (this.floorMaster.AddStoredRequest (newRequest))
				{
					this.m_sub_seq = new SeqRequesting (newRequest, null);
					succeeded = true;
				}
			}
			else
			{
				DebugUtil.LogError ("SeqAccounting: shop mode is wrong.");
			}

			// Reached when the shop is not the player's own or AddStoredRequest returned false.
			// QUIT then ends the sequence without waiting or updating work.
			if (!succeeded) {
				this.m_sm.MoveNext (CMD.QUIT);
			}
		}

		// アイドル
		private void Wait()
		{
			// Polls the sub-sequence on each idle tick and does nothing until its Update returns
			// true.
			if ( this.m_sub_seq == null || !this.m_sub_seq.Update () ) { return; }

			this.m_sub_seq  = null;
			this.m_stat     = STATUS.COMMUNICATED;
			this.m_sm.MoveNext (CMD.NEXT);
		}

		// work情報のアップデート.
		private void UpdateWork()
		{
			if (this.m_response == null)
			{
				DebugUtil.LogError ("SeqAccounting: response is null.");
				return;
			}

			// A nonzero return is only logged, and the sequence still reaches END.
			int ret = this.floorMaster.UpdateWorkFromRes (this.m_response, false, null);
			if (ret != 0)
			{
				DebugUtil.LogError ("SeqAccounting: get anything by accounting?");
			}
		}

		// リクエストのコールバック
		private void NotifyCbFunc(uint error,IxtaVel.ResNotifyRestaurantEvent res)
		{
			// On success the response is kept for UpdateWork. On error it stays null, so
			// UpdateWork only logs and returns.
			if (error == 0)
			{// No Error
				this.m_response = res;
			}
			else
			{
				this.floorMaster.ClearStoredRequesetParam ();
			}
		}
	}
}
