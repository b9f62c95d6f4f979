/*
 * Holds idol events waiting to start in a normal queue and a priority queue, and tries to start
 * them through FloorMaster.StartEvent from Update. Priority entries are tried whenever Update
 * runs. Normal entries are tried only when the EventManager's low queue is empty and none of the
 * network, pause, restaurant or theme-cooking checks blocks them. An event that fails to start
 * goes back to the end of its queue. Once any start succeeds, Update returns true on every later
 * call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using IxtaVel;
using ThemeCooking;

namespace Restaurant
{
    class IdolEventManager
    {
        // 優先度
        public enum PRIORITY
        {
            LOW = 0,
            MIDDLE = 1,
            HIGH = 2,
            DEFAULT = MIDDLE,
        }

        // イベントの開始を待つ行列
        private Queue<IdolEventInfo> m_queue = new Queue<IdolEventInfo>();
        
        // 割り込みイベントがあるならこちらに入れる
        private Queue<IdolEventInfo> m_prior_queue = new Queue<IdolEventInfo>();

        // アイドルイベントフロア
        private FloorMaster m_floorMaster;

        // 鈴谷共通イベントマネージャー
        private EventManager m_eventManager;

        // コール結果
        private bool m_call_result = false;

        public IdolEventManager(FloorMaster floorMaster, EventManager eventManager)
        {
            m_floorMaster = floorMaster;
            m_eventManager = eventManager;
        }

        /// <summary>
        /// 更新
        /// 次にコールできそうならされる
        /// </summary>
        public bool Update()
        {
            // すでにコールしていた
            if (m_call_result)
            {
                // m_call_result is never reset in this class, so after one successful start this
                // returns true without trying further events.
                return m_call_result;
            }
            
            // 優先度の高いコールを優先
            if (ExecQuece(m_prior_queue))
            {
                m_call_result = true;
                return m_call_result;
            }
            
            // 鈴谷共通イベントがあるならやめておく
            if (m_eventManager.Count(EventManager.PRIORITY.LOW) > 0)
            {
                return m_call_result;
            }
            
            // 通信を使用中
            if (HttpRequestManager.IsBusy())
            {
                return m_call_result;
            }
            
            // 現在ポーズ中
            if (RestaurantManager.IsPaused)
            {
                return m_call_result;
            }

            // 開始できない状態
            if (!RestaurantManager.Instance.StageManager.IsPermitBreakRestaurant)
            {
                return m_call_result;
            }

            // モスキャラ再設定中
            if(RestaurantManager.Instance.IsNeedCancelChallenge){
                return m_call_result;
            }

            // 開催中の大盛況イベントがボス中オファー進行可能状態じゃない場合は発生させない
            var theme_cooking = ThemeCookingManager.Instance;
            if (theme_cooking.IsAvailableThemeCooking() && theme_cooking.IsComingNeedCancelBoss()) {
                return m_call_result;
            }

            if (ExecQuece(m_queue))
            {
                m_call_result = true;
                return m_call_result;
            }
            
            return m_call_result;
        }

        /// <summary>
        /// コール予約
        /// </summary>
        public void ReserveEventCall(IdolEventInfo idol_event_info, PRIORITY prio = PRIORITY.MIDDLE)
        {
            // LOW is not kept apart from MIDDLE: both share the normal queue, first in first out.
            switch ( prio )
            {
            case PRIORITY.LOW:
            case PRIORITY.MIDDLE:
                // MIDDLEの場合はキューに入れる
                m_queue.Enqueue(idol_event_info);
                break;
            case PRIORITY.HIGH:
                m_prior_queue.Enqueue(idol_event_info);
                break;
            default:
                DebugUtil.LogError("IdolEventManager: unsupported priority -> " + prio);
                break;
            }
        }


        /// <summary>
        /// キュー中を実行
        /// </summary>
        private bool ExecQuece(Queue<IdolEventInfo> queue)
        {
            // Each entry present on entry is tried at most once. For example, with A, B and C
            // queued, if A fails and B starts, A goes behind C, leaving C then A, and the call
            // returns true.
            int count = queue.Count;

            while( count-- > 0 ) { // 1フレーム中にサイクルしない為のカウンタ

                // キューから取り出し
                IdolEventInfo info = queue.Dequeue();

                // 成功
                bool res = m_floorMaster.StartEvent( info );

                // コール成功したら終了
                if( res ) {
                    return true;
                }

                // 開始できなかったら次回に再試行
                queue.Enqueue(info);
            }
            // False means every entry failed, and the full rotation has left the queue in its
            // original order.
            return false;
        }
    }
}
