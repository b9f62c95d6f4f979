/*
 * Refreshes the saved transform flag, then swaps the heroine character behind a black fade while
 * the restaurant is paused and input is ignored. INIT stores the flag, saves it and issues NEXT.
 * Entering MAIN starts the HeroineChange coroutine, MAIN's idle handler issues NEXT to END, and
 * after that Update returns true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Restaurant
{
	/// <summary>
	/// ヒロイン変身モード中に立ち去ったかどうか監視し、
	/// それに応じて必要に応じてキャラ変化のためのシーケンスを実行する。
	/// </summary>
	class SeqTransforming : Sequence
	{
		/// <summary>
		/// 状態
		/// </summary>
		enum STATE
		{
			INIT = 0,
			MAIN,
			END,
		}
		/// <summary>
		/// コマンド(遷移のきっかけ)
		/// </summary>
		enum CMD
		{
			NEXT = 0,
			QUIT,
		}

		// ステートマシン
		StateMachine<STATE, CMD> m_sm;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public SeqTransforming()
		{
			// ステートマシン
			m_sm = new StateMachine<STATE, CMD>();

			m_sm.In(STATE.INIT)
				.ExecEntry(() => Init())
				.On(CMD.NEXT).GoTo(STATE.MAIN);

			m_sm.In(STATE.MAIN)
				.ExecEntryCoroutine(() => HeroineChange())
				.ExecIdle(() => Wait())
				.On(CMD.NEXT).GoTo(STATE.END);

			m_sm.In(STATE.END);

			m_sm.Start(STATE.INIT);
		}

		public override bool Update()
		{
			m_sm.Update();

			return m_sm.Current == STATE.END;
		}

		private void Init()
		{
			// 変身タイマーが残っているかでマップ入店セット用フラグを更新する
			RestaurantWork.Instance.LocalSaveData.m_transforming = System.Convert.ToUInt32(
					UserData.GetTransTimer() <= 0 ? 0 : 1 );
				
			// The flag written just above is 1 while GetTransTimer is positive (for example 30)
			// and 0 when it is 0 or below, and saving here persists it before MAIN begins.
			UserData.Save();

			m_sm.MoveNext(CMD.NEXT);
		}

		private void Wait()
		{
			// This issues NEXT whenever it is called and does not check on the HeroineChange
			// coroutine.
			m_sm.MoveNext(CMD.NEXT);
		}

		private IEnumerator HeroineChange()
		{
			RestaurantManager.Instance.PauseOn();

			// 娘操作不能にする
			RestaurantManager.Instance.DisregardInput();

			// 画面フェード
			// フェードアウト待機
			Fade.FadeOut(Color.black, 0.5f);
			while (Fade.IsFading())
			{
				yield return 0;
			}

			// BL前処理
			floorMaster.charaManager.HeroineChangeBefore();

			// BL出すとき以外（UI出すときなど）はここで描画されるタイミングを待つ
			if (GameObject.Find("Heroine"))
			{
				yield return 0;
			}

			// キャラ変えコール
			Character chara = floorMaster.charaManager.HeroineChangeAfter();
			// This keeps yielding until the new character reports ready, so the fade-in never
			// starts over an unready character.
			while (!chara.IsReady())
			{
				yield return 0;
			}

			// フェードイン開始
			Fade.FadeIn();
			while (Fade.IsFading())
			{
				yield return 0;
			}

			// These undo the PauseOn and DisregardInput calls from the start, so pause and input
			// return only after the character is ready and the fade-in has finished.
			RestaurantManager.Instance.PauseOff();

			// 娘操作可に
			RestaurantManager.Instance.RegardInput();

			yield break;
		}
	}
}
