/*
 * Sends a restaurant login request and applies its response to the floor master, using a two-state
 * machine that Update advances on each call until it returns true. Entering REQUEST builds and
 * stores the request and starts a SeqRequesting sub-sequence. The idle handler then polls that
 * sub-sequence, and its completion fires NEXT, whose transition runs UpdateWork before END is
 * reached.
 */
using UnityEngine;

using IxtaVel;

namespace Restaurant
{
	class SeqLogin : Sequence
	{
		/// <summary>
		/// 状態
		/// </summary>
		enum STATE
		{
			REQUEST = 0,
			END,
		}
		/// <summary>
		/// コマンド(遷移のきっかけ)
		/// </summary>
		enum CMD
		{
			NEXT = 0,
		}

		// ステートマシン
		StateMachine<STATE, CMD> m_sm;

		/// <summary>
		/// Only LoginCbFunc assigns this, and only when the callback reports error 0; UpdateWork
		/// reads it.
		/// </summary>
		ResNotifyRestaurantEvent m_response;
		Sequence m_sub_seq;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public SeqLogin()
		{
			// ステートマシン
			m_sm = new StateMachine<STATE, CMD>();

			m_sm.In(STATE.REQUEST)
				.ExecEntry(() => Reqeust())
				.ExecIdle(() => Wait())
				.On(CMD.NEXT).GoTo(STATE.END)
					.Exec(() => UpdateWork())
				;

			m_sm.In(STATE.END);

			m_sm.Start(STATE.REQUEST);
		}

		public override bool Update()
		{
			m_sm.Update();

			return m_sm.Current == STATE.END;
		}

		private void Reqeust()
		{
			// リクエストデータ作成
			RequestData reqdata = new RequestData(
				RequestData.TYPE.RESTAURANT_LOGIN);

			// コールバック登録
			reqdata.SetCallback(new ReqNotifyRestaurantEvent.CompCbFunc(LoginCbFunc));
			reqdata.Reboot = true;

			// リクエスト保存
			floorMaster.AddStoredRequest(reqdata);

			// リクエスト
			m_sub_seq = new SeqRequesting(reqdata);
		}

		private void Wait()
		{
			if(m_sub_seq != null && m_sub_seq.Update())
			{
				m_sub_seq = null;
				m_sm.MoveNext(CMD.NEXT);
			}
		}

		private void UpdateWork()
		{
			// マスターにセット
			int resultBonus = floorMaster.UpdateWorkFromRes(m_response, true);

			// A nonzero return is only logged, and the sequence still reaches END.
			if(resultBonus != 0)
			{
				DebugUtil.LogError("SeqLogin: get anything by bonus?");
			}
		}

		private void LoginCbFunc(uint error, ResNotifyRestaurantEvent res)
		{
			if(error == 0)
			{
				m_response = res;
			}
			else
			{
				// 失敗したか検証失敗したら保存したリクエストを消す
				floorMaster.ClearStoredRequesetParam();
			}

			// 引き続き制御をリクエスト実行者に戻すことで
			// アプリ落ち再開を任せる
		}
	}
}
