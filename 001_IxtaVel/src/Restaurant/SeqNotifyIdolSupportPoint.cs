/*
 * Sends the map's idol support points to the server once and finishes when the request
 * sub-sequence completes. INIT issues NEXT as soon as it is entered, so REQUEST's entry builds the
 * request on the first update. REQUEST's idle handler polls the SeqRequesting sub-sequence and
 * moves to END, whose entry does nothing, after which Update returns true.
 */
using System.Collections.Generic;
using UnityEngine;

using IxtaVel;

namespace Restaurant
{
	/// <summary>
	/// エピソードを到達したタイミングでサーバへ送信する
	/// </summary>
	class SeqNotifyIdolSupportPoint : Sequence
	{
		/// <summary>
		/// 状態
		/// </summary>
		enum STATE
		{
			INIT = 0,
			REQUEST,
			END,
		}
		/// <summary>
		/// コマンド(遷移のきっかけ)
		/// </summary>
		enum CMD
		{
			NEXT = 0,
			SKIP,
		}
		// ステートマシン
		StateMachine<STATE, CMD> m_sm;

		Sequence m_sub_seq;
		int[] m_read_ids;

		public SeqNotifyIdolSupportPoint()
		{
			// ステートマシン
			m_sm = new StateMachine<STATE, CMD>();

			m_sm.In(STATE.INIT)
				.ExecEntry(() => Init())
				.On(CMD.NEXT).GoTo(STATE.REQUEST);

			m_sm.In(STATE.REQUEST)
				.ExecEntry(() => Request())
				.ExecIdle(() => Wait())
				.On(CMD.NEXT).GoTo(STATE.END);

			m_sm.In(STATE.END)
				.ExecEntry(() => End());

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
			// The handle ties AddRequest and SetCallback to one request until FinishCreateRequest
			// turns it into the RequestData sent below.
			int handle = CommunicateManager.StartCreateRequest();

			// 送信用データ作成
			Dictionary<string, object> reqdata = new Dictionary<string, object>();
			// The support point values are read from the map when REQUEST is entered, not later.
			reqdata.Add("idol_support_point", RestaurantManager.Instance.IsoMap.IdolSupportPointByIdolId);
			CommunicateManager.AddRequest(handle, Communicate.NOTIFY_IDOL_SUPPORT_POINT, reqdata);

			// コールバック登録
			CommunicateManager.SetCallback(handle, new CommunicateManager.NotifyIdolSupportPointCallback(delegate(uint error)
			{
				// Errors get no handling here, so once SeqRequesting finishes the sequence moves
				// to END either way.
				if(error == 0)
				{
					DebugUtil.Log("Require notify: idol_support_point");
					// 成功した場合の処理はありません。
				}
			}));

			// リクエスト送信データ作成
			RequestData requestData = CommunicateManager.FinishCreateRequest(handle, false);

			// リクエスト送信開始
			m_sub_seq = new SeqRequesting(requestData);
		}

		private void Wait()
		{
			if (m_sub_seq != null && m_sub_seq.Update())
			{
				m_sub_seq = null;
				m_sm.MoveNext(CMD.NEXT);
			}
		}

		private void End()
		{

		}
	}
}
