/*
 * Sorts restaurant events into a high and a low queue using a fixed priority table, and drains
 * them from Exec on each call. Types with a direct handler call FloorMaster or the idol check at
 * once. Other types become the single running Sequence, which Exec updates until it reports
 * completion. An IdolEventManager is stepped whenever no sequence runs, and after it starts an
 * event the queues stop draining. Initialize must run before Exec, because it sets the FloorMaster
 * and creates the idol event manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using IxtaVel;
using MapSystem;
using ThemeCooking;

namespace Restaurant
{
	public class EventManager
	{
		/// <summary>
		/// Pairs an event type with an untyped payload. The handler for the type casts Obj to what
		/// it expects, such as CustomerInfo for CUSTOMER_SET or an int for VISITOR_EAT and
		/// CHECK_IDOL_EVENT.
		/// </summary>
		public class Event
		{
			public Event (TYPE type, object obj)
			{
				Type = type;
				Obj = obj;
			}
			public TYPE Type{ get; private set;}
			public object Obj{ get; private set;}
		}

		public enum TYPE
		{
			NONE,
			SET_CAMERA_MOVE,			// 鈴谷睡眠終了直後のカメラアニメ
			HEROINE_SET,				// ヒロイン追加
			BUTLER_SET,					// バトラー追加
			CUSTOMER_COME,				// 客待ち追加
			CUSTOMER_SET,				// 客追加
			FRIEND_CHEF_SET,			// フレンドのシェフを店に追加する
			VISITOR_SET,				// 通行人追加
			VISITOR_EAT,
			VISITOR_LEAVE,				// 通行人の待ち時間に自然消滅させる
			AWAKE_CHALLENGE,			// 鈴谷睡眠終了後の挑戦者の応対
			EXTERNAL_COMMUNICATE,		// Twitter連携
			EXTERNAL_COMMUNICATE_ERROR,	// Twitter連携失敗時のイベント
			HEROINE_COOK,				// 料理開始

			WAKEUP,						// ログイン帰宅
			NOTIFY_IMPORTANT_INFO,		// 重要度の高いお知らせウィンドウを表示する
			TAP_IDOL_WITH_HEART,		// ハートを集めたアイドルをタップした時のセリフ
			TAP_CUSTOMER_WITH_BONUS,	// ボーナスを持ったお客をタップした時のセリフ
			CHECK_QUEST,				// クエスト通知イベント
			CHECK_IDOL_EVENT,			// アイドルイベント通知
			CHECK_ASSISTANT,			// アイドル助っ人チェック
			CHECK_TRANSFORMATION,		// 変身チェック
			OPEN_ITEM_MENU,				// アイテム使用メニュー表示
			NOTIFY_IDOL_SUPPORT_POINT,	// ナオのサポートポイント通知
		}

		/// <summary>
		/// NONE has no queue, so AddEvent logs and drops any event mapped to it.
		/// </summary>
		public enum PRIORITY
		{
			NONE,
			HIGH,
			LOW,
		}

		// 優先度のテーブル
		private static readonly Dictionary<TYPE, PRIORITY> s_prio_tbl = new Dictionary<TYPE, PRIORITY>(){
			{ TYPE.NONE,				   PRIORITY.NONE },
			{ TYPE.SET_CAMERA_MOVE,			   PRIORITY.HIGH},
			{ TYPE.HEROINE_SET,				   PRIORITY.HIGH},
			{ TYPE.BUTLER_SET,				   PRIORITY.HIGH},
			{ TYPE.CUSTOMER_COME,			   PRIORITY.HIGH},
			{ TYPE.CUSTOMER_SET,			   PRIORITY.HIGH},
			{ TYPE.FRIEND_CHEF_SET,			   PRIORITY.HIGH},
			{ TYPE.VISITOR_SET,				   PRIORITY.HIGH},
			{ TYPE.VISITOR_EAT,				   PRIORITY.LOW },
			{ TYPE.VISITOR_LEAVE,			   PRIORITY.HIGH},
			{ TYPE.AWAKE_CHALLENGE,			   PRIORITY.LOW },
			{ TYPE.EXTERNAL_COMMUNICATE,	   PRIORITY.LOW },
			{ TYPE.EXTERNAL_COMMUNICATE_ERROR, PRIORITY.LOW },
			{ TYPE.HEROINE_COOK,			   PRIORITY.LOW },
			{ TYPE.WAKEUP,					   PRIORITY.LOW },
			{ TYPE.NOTIFY_IMPORTANT_INFO,	   PRIORITY.LOW },
			{ TYPE.TAP_IDOL_WITH_HEART,		   PRIORITY.LOW },
			{ TYPE.TAP_CUSTOMER_WITH_BONUS,	   PRIORITY.LOW },
			{ TYPE.CHECK_QUEST,				   PRIORITY.LOW },
			{ TYPE.CHECK_IDOL_EVENT,		   PRIORITY.LOW },
			{ TYPE.CHECK_ASSISTANT,			   PRIORITY.LOW },
			{ TYPE.CHECK_TRANSFORMATION,	   PRIORITY.LOW },
			{ TYPE.OPEN_ITEM_MENU,			   PRIORITY.LOW },
			{ TYPE.NOTIFY_IDOL_SUPPORT_POINT,  PRIORITY.LOW },
		};

		// イベントキュー
		private EventQueue<Event> m_event_queue_low  = new EventQueue<Event>();
		/// <summary>
		/// Low events start only while no sequence runs. High events are drained on every call that
		/// reaches ExecQueue, whatever sequence is running.
		/// </summary>
		private EventQueue<Event> m_event_queue_high = new EventQueue<Event>();

		private FloorMaster floorMaster;
		/// <summary>
		/// The one sequence allowed at a time. CreateSequence sets it, and Exec clears it when its
		/// Update returns true.
		/// </summary>
		private Sequence m_sequence;
		private IdolEventManager m_idol_event_manager;

		// === public ===
		public EventManager()
		{
		}

		// イベント追加
		public void AddEvent (TYPE type, object obj = null) {
            // Types missing from s_prio_tbl are logged and dropped, so the table lookup below
            // cannot throw.
            if(!s_prio_tbl.ContainsKey(type)){
                DebugUtil.LogError("RestaurantEventManager: unsupported type -> " + type);
                return;
            }
			Event e = new Event (type, obj);

			// TYPE.NONE maps to PRIORITY.NONE, so it falls to the default branch and is never
			// queued.
			switch (s_prio_tbl[type]) {
			case PRIORITY.HIGH:
				m_event_queue_high.Enqueue (e);
				break;
			case PRIORITY.LOW:
				m_event_queue_low.Enqueue (e);
				break;
			default:
                DebugUtil.LogError("RestaurantEventManager: unsupported priority -> " + s_prio_tbl[type]);
                break;
			}
		}

		// イベントキュークリア
		public void Clear() {
			m_event_queue_low.Clear();
			m_event_queue_high.Clear();
		}

		// できごと発生待ち行列の数
		public int Count(PRIORITY prio) {
			switch( prio ) {
			case PRIORITY.HIGH:
				return m_event_queue_high.Count;
			case PRIORITY.LOW:
				return m_event_queue_low.Count;
            // PRIORITY.NONE, or any other value, logs an error and counts as 0.
            default:
                DebugUtil.LogError("RestaurantEventManager: unsupported priority -> " + prio);
                break;
			}
            return 0;
		}

        // 料理中かどうか
        public bool IsCooking {
            get {
                // True only while the current sequence is a SeqCooking, and false when no sequence
                // runs.
                return ( m_sequence != null ) && ( m_sequence is SeqCooking );
            }
        }

        // アイドルイベント中か
        public bool IsRunningIdolEventSequence {
            get {
                return ( m_sequence != null ) && ( m_sequence is SeqIdolEvent );
            }
        }

        // アイテム使用中か
        public bool IsRunningUseItemSequence {
            get {
                return ( m_sequence != null ) && ( m_sequence is SeqUsingItem );
            }
        }

		/// <summary>
		/// With only_sequence true, this advances the running sequence and the idol manager but
		/// starts nothing from the queues.
		/// </summary>
		public void Exec(bool only_sequence) {
			if( m_sequence != null) {
				// A finished sequence is cleared first, so the idol manager and the low queue can
				// start new work in the same call.
				if( m_sequence.Update() ) {
					m_sequence = null;
				}
			}
            // アイドル
            if (m_sequence == null && m_idol_event_manager.Update())
            {
                // The idol manager is not stepped while a sequence runs. Once its Update has
                // returned true it keeps returning true, so from then on this return skips queue
                // processing on every call with no sequence.
                return;
            }

            if (only_sequence)
            {
                return;
            }
            else
            {
                // シーケンス新規開始
			    ExecQueue(m_event_queue_low, CanExecLowEvent);
			    ExecQueue(m_event_queue_high, null);
            }
		}

		private bool CanExecLowEvent() {

			// シーケンス実行中は新たなシーケンスを開始しない。
			return (m_sequence == null);
		}

		private void ExecQueue(EventQueue<Event> event_queue, Func<bool> can_exec) {
			// Only the events present on entry are processed, so an event enqueued by a handler
			// during the loop waits for the next call. For example, 3 queued events allow at most
			// 3 dequeues.
			int count = event_queue.Count;
			while( count-- > 0 ) { // 1フレーム中にサイクルしない為のカウンタ
				// When can_exec fails, the loop stops before dequeuing, which leaves the remaining
				// events in order for a later call.
				if( can_exec != null && !can_exec() ) {
					break;
				}

				Event e = event_queue.Dequeue();

				switch( e.Type ) {
				case TYPE.HEROINE_SET:
					floorMaster.ExecEventHeroineSet();
					break;
				case TYPE.BUTLER_SET:
					floorMaster.ExecEventButlerSet();
					break;
				case TYPE.CUSTOMER_SET:
					floorMaster.ExecEventCustomerSet( (CustomerInfo)e.Obj );
					break;
				case TYPE.CUSTOMER_COME:
					floorMaster.ExecEventCustomerCome( (CustomerInfo)e.Obj );
					break;
				case TYPE.SET_CAMERA_MOVE:
					floorMaster.ExecEventSetCameraMove( e.Obj );
					break;
				case TYPE.FRIEND_CHEF_SET:
					floorMaster.ExecEventFriendChefSet();
					break;
				case TYPE.VISITOR_SET:
					floorMaster.ExecEventVisitorSet();
					break;
				case TYPE.VISITOR_LEAVE:
					floorMaster.ExecEventVisitorLeave( e.Obj as ScareclowBehaviour.Callback );
					break;
                case TYPE.CHECK_IDOL_EVENT:
                    // アイドルイベントのチェック
                    ExecEventIdolEventCheck(e.Obj);
                    break;
				case TYPE.EXTERNAL_COMMUNICATE:
					floorMaster.ExecEventExternalCommunicate( e.Obj );
					break;
				case TYPE.EXTERNAL_COMMUNICATE_ERROR:
					floorMaster.ExecEventErrorExternalCommunicate( e.Obj );
					break;
				case TYPE.AWAKE_CHALLENGE:
					floorMaster.ExecEventAwakeChallenge();
					break;
				// Every high-priority type has a case above, so only low events reach here.
				// Because CanExecLowEvent is checked before each dequeue, they find no sequence
				// running.
				default:
					if( m_sequence == null ) {
						m_sequence = CreateSequence(e.Type, e.Obj);
					} else {
						DebugUtil.LogError("RestaurantEventManager.ExecQueue: sequence is not null. type " + e.Type);
					}
					break;
				}
			}
		}

		/// <summary>
		/// Builds the sequence for a type by casting obj to that type's payload. Unsupported types
		/// log an error and return null, which leaves no sequence running.
		/// </summary>
		private Sequence CreateSequence(TYPE type, object obj) {
			switch( type ) {
			case TYPE.HEROINE_COOK: {
					var order = obj as FloorMaster.OrderRequest;
					var param = new SeqCooking.Params();
                    // Copies the order's recipe, cooking table, serving table and both callbacks
                    // into the SeqCooking parameters.
                    param.recipe_id     = order.recipe_id;
                    param.cooking_tbl   = order.cooking_tbl;
                    param.serving_tbl   = order.serving_tbl;
					param.cb_request    = order.cb_request;
                    param.cb_complete   = order.cb_complete;
					return new SeqCooking(param);
				}
			case TYPE.TAP_IDOL_WITH_HEART:
				return new SeqIdolEvent((CustomerBase)obj);
			case TYPE.TAP_CUSTOMER_WITH_BONUS:
				return new SeqBonus((CustomerBase)obj);
			case TYPE.OPEN_ITEM_MENU:
				return new SeqUsingItem((bool)obj);
			case TYPE.NOTIFY_IMPORTANT_INFO:
				return new SeqNotifyingNews();
			case TYPE.CHECK_ASSISTANT:
				return new SeqCheckingIdolAssistant();
			case TYPE.CHECK_QUEST:
				return new SeqCheckingQuest();
			case TYPE.WAKEUP:
				return new SeqLogin();
			case TYPE.VISITOR_EAT:
				return new SeqVisitingEat((int)obj);
			case TYPE.CHECK_TRANSFORMATION:
				return new SeqCheckingTransformation();
			case TYPE.NOTIFY_IDOL_SUPPORT_POINT:
				return new SeqNotifyIdolSupportPoint();
			default:
				DebugUtil.LogError("RestaurantEventManager.CreateSequence: unsupported type:" + type);
				break;
			}
			return null;
		}

		public void Initialize(FloorMaster floorMaster)
		{
			this.floorMaster = floorMaster;

            // The idol manager gets this EventManager so it can check the low queue count before
            // starting normal idol events.
            m_idol_event_manager = new IdolEventManager(floorMaster, this);
		}

		/// <summary>
		/// Returns false outside IsMyShop, or when a WAKEUP is already in the low queue. During the
		/// tutorial it returns true without queuing anything.
		/// </summary>
		public bool WakeUp() {
			if (RestaurantManager.Instance.IsMyShop) {
				if (!RestaurantManager.Instance.IsTutorial) {
					//  既に鈴谷起きるイベントがあったらスルー
					if (m_event_queue_low.Any(e=>e.Type == TYPE.WAKEUP)) {
						return false;											//  ログインイベントは絶対に潰さない
					}
					AddEvent(TYPE.WAKEUP, null);
				}
				return true;
			}
			return false;
		}

        /// <summary>
        /// アイドルイベント呼び出し
        /// </summary>
        public void ExecEventIdolEventCheck(object obj)
        {
            // idol_id
            int idol_id = (int)obj;

            IdolEventInfo[] force_idol_event_infos = IdolWork.GetForceIdolEventInfos();

            // 強制発生
            if (force_idol_event_infos != null && force_idol_event_infos.Length > 0)
            {
                // Only the first forced event is reserved per call, at MIDDLE priority, and the
                // idol_id is ignored in that case.
                IdolEventInfo info = force_idol_event_infos[0];
                m_idol_event_manager.ReserveEventCall(info, IdolEventManager.PRIORITY.MIDDLE);
                return;
            }
            // 通常
            else
            {
                // 有効なidol_idかどうか
                if (IdolWork.IsValidIdolID(idol_id))
                {
                    // An idol is recorded only when m_eventComingIdol is 0. With a nonzero value
                    // already saved, this call does nothing.
                    if (RestaurantWork.Instance.LocalSaveData.m_eventComingIdol == 0)
                    {
                        RestaurantWork.Instance.LocalSaveData.m_eventComingIdol = idol_id;

                        // 客キャラの生成
                        var generator = CharacterGenerator.Instance;

                        if (generator != null)
                        {
                            // When no generator instance exists, only the saved idol id is set.
                            // Otherwise the next coming idol is updated and 3.0f is passed to
                            // Defer.
                            generator.UpdateNextComingIdol();

                            // キャラ生成
                            generator.Defer(3.0f);
                        }
                    }
                }
            }
        }
	}
}
