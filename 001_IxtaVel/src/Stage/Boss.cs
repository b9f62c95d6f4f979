using System.Collections.Generic;
using System.IO;
using System.Linq;

using IxtaVel;

using Restaurant;

namespace Stage
{
	/// <summary>
	/// One challenge quest being played: tells the server it starts, keeps its clear conditions
	/// (Manager.CondBase) going, sends the bosses they ask for, and tells the server how it ended.
	/// The conditions of the running quest are kept in a static list, so the saved game
	/// (Manager.Serialize) holds them and a new Boss resumes them.
	/// </summary>
	public class Boss
	{
		/// <summary>
		/// Called once the server accepted the quest; the restaurant calls onComplete when it is
		/// ready for the battle.
		/// </summary>
		public delegate void AcceptHandler(System.Action onComplete);

		private enum STATE {
			NONE,		// 未開始
			STARTING,	// 開始通知中
			ACCEPTING,	// 開始準備中
			BATTLE,		// 挑戦中
			ENDING,		// 終了通知中
			ENDED,		// 終了
		}

		private static List<Manager.CondBase>	s_conds;
		private static List<uint>				s_nextBossIds = new List<uint>();
		private static uint						s_bossOnFloor;
		private static uint						s_randomComeIdolId;

		private readonly Manager				m_manager;
		private STATE							m_state;

		public Boss(Manager manager) {
			m_manager = manager;
			m_state = STATE.NONE;
		}

		public int PendingIdolEventId { get; set; }
		public bool PendingIdolEvent { get; set; }

		//------------------------------------
		//  @brief 保存
		//------------------------------------
		public static void Serialize(BinaryWriter bw, int dataVer) {
			var conds = s_conds ?? new List<Manager.CondBase>();
			bw.Write(conds.Count);
			foreach(var cond in conds) {
				Manager.CondBase.SerializeEntryPoint(bw, dataVer, cond);
			}
			bw.Write(s_nextBossIds.Count);
			foreach(uint bossId in s_nextBossIds) {
				bw.Write(bossId);
			}
			bw.Write(s_bossOnFloor);
			bw.Write(s_randomComeIdolId);
		}

		/// <summary>
		/// An unknown condition ends the list, since its fields can not be skipped.
		/// </summary>
		public static void Deserialize(BinaryReader br, int dataVer) {
			int count = br.ReadInt32();
			var conds = new List<Manager.CondBase>();
			for(int i = 0; i < count; ++i) {
				Manager.CondBase cond = Manager.CondBase.DeserializeEntryPoint(br, dataVer);
				if(cond == null) {
					DebugUtil.LogError("unknown condition in saved data.");
					s_conds = null;
					return;
				}
				conds.Add(cond);
			}
			foreach(var cond in conds) {
				cond.PostDeserialize(conds);
			}
			s_conds = (count > 0) ? conds : null;
			s_nextBossIds = new List<uint>();
			int bossCount = br.ReadInt32();
			for(int i = 0; i < bossCount; ++i) {
				s_nextBossIds.Add(br.ReadUInt32());
			}
			s_bossOnFloor = br.ReadUInt32();
			s_randomComeIdolId = br.ReadUInt32();
		}

		//------------------------------------
		//  @brief 開始
		//------------------------------------
		public void Start(uint bossQuestId, AcceptHandler acceptHandler) {
			ClearBattle();
			m_state = STATE.STARTING;
			Manager.SharedData.Instance.EndResult = STAGE_QUEST_ACTION.STAGE_QUEST_ACTION_NONE;
			m_manager.NotifyStageQuestStart(m_manager.CommunicateHandler, bossQuestId, 0, STAGE_QUEST_ACTION.STAGE_QUEST_ACTION_ORDER,
				(object arg) => {
					Manager.SharedData.Instance.SetQuestInfoStart(bossQuestId);
					Accept(acceptHandler);
				}, null, null);
		}

		/// <summary>
		/// Goes on with the quest of the saved game; without saved conditions they are made anew
		/// from the quest data, as after a start. A quest whose end is already told stays ended.
		/// </summary>
		public void Resume(AcceptHandler acceptHandler) {
			if(m_state == STATE.ENDING || m_state == STATE.ENDED) { return; }
			if(s_conds != null) {
				m_state = STATE.BATTLE;
				foreach(var cond in s_conds.Where(c => c.State == Manager.CondBase.STATE.ACTIVE)) {
					cond.OnActive(m_manager, this);
				}
				return;
			}
			if(m_manager.GetQuestData() != null) {
				Accept(acceptHandler);
			}
		}

		private void Accept(AcceptHandler acceptHandler) {
			ResNotifyStageQuestStart questData = m_manager.GetQuestData();
			if(questData == null) {
				DebugUtil.LogError("quest data is null.");
				m_state = STATE.ENDED;
				return;
			}
			s_conds = Manager.CondBase.GetInstances(m_manager, this, questData);
			m_state = STATE.ACCEPTING;
			System.Action onComplete = () => {
				if(m_state != STATE.ACCEPTING) { return; }
				m_state = STATE.BATTLE;
				ActivateConds();
				Util.CreateTelop(ChallengeTelop.LABEL.ENTER);
			};
			if(acceptHandler != null) {
				acceptHandler(onComplete);
			}
			else {
				onComplete();
			}
		}

		/// <summary>
		/// Activates the conditions whose prerequisites are all cleared.
		/// </summary>
		private void ActivateConds() {
			foreach(var cond in Manager.CondBase.GetActiveInstances(s_conds)) {
				if(cond.State == Manager.CondBase.STATE.INACTIVE) {
					cond.OnActive(m_manager, this);
				}
			}
		}

		private void DeactivateConds() {
			if(s_conds == null) { return; }
			foreach(var cond in s_conds) {
				if(cond.State != Manager.CondBase.STATE.INACTIVE) {
					cond.OnInactive(m_manager, this);
				}
			}
		}

		//------------------------------------
		//  @brief 更新
		//------------------------------------
		/// <summary>
		/// A cleared goal wins the quest; when no goal can be reached any more it is lost.
		/// </summary>
		public void Update() {
			if(m_state != STATE.BATTLE || s_conds == null) { return; }

			foreach(var cond in s_conds.Where(c => c.State == Manager.CondBase.STATE.ACTIVE).ToList()) {
				cond.Update(this);
			}
			ActivateConds();

			if(s_conds.Any(cond => cond.Goal && cond.State == Manager.CondBase.STATE.CLEAR)) {
				End(STAGE_QUEST_ACTION.STAGE_QUEST_ACTION_SUCCCESS, true, null);
			}
			else if(!Manager.CondBase.ValidGoalCondExists(s_conds)) {
				End(STAGE_QUEST_ACTION.STAGE_QUEST_ACTION_FAILED, true, null);
			}
			else if(Manager.SharedData.Instance.ReservedCancelId == Manager.SharedData.Instance.QuestId && s_bossOnFloor == 0) {
				End(STAGE_QUEST_ACTION.STAGE_QUEST_ACTION_CANCEL, true, null);
			}
		}

		//------------------------------------
		//  @brief 終了
		//------------------------------------
		/// <summary>
		/// Tells the server how the quest ended; once it answered, the result (but for a cancel)
		/// and its rewards are shown, and when they are closed the battle can terminate.
		/// </summary>
		public void End(STAGE_QUEST_ACTION questAction, bool reboot, string tips) {
			if(m_state == STATE.ENDING || m_state == STATE.ENDED) { return; }

			DeactivateConds();
			m_state = STATE.ENDING;
			uint questId = m_manager.CurrentQuestId;
			Manager.SharedData.Instance.EndResult = questAction;
			m_manager.NotifyStageQuestEnd(m_manager.CommunicateHandler, 0, questAction, reboot,
				(object arg) => {
					Manager.SharedData.Instance.EndResult = STAGE_QUEST_ACTION.STAGE_QUEST_ACTION_NONE;
					if(questAction == STAGE_QUEST_ACTION.STAGE_QUEST_ACTION_CANCEL) {
						m_state = STATE.ENDED;
						return;
					}
					ShowResult(questId, questAction == STAGE_QUEST_ACTION.STAGE_QUEST_ACTION_SUCCCESS, tips);
				}, null, null, s_randomComeIdolId);
		}

		/// <summary>
		/// The result dialog, then one dialog a reward the server paid (the money and jewels are
		/// added here as the server added them); the battle ends when the last one closes.
		/// </summary>
		private void ShowResult(uint questId, bool success, string tips) {
			UIController ctrl = global::RestaurantManager.Instance.UIController;
			int open = 1;
			UIHandler closed = (object sender, UI_EVENT ui_event, object arg) => {
				if(ui_event == UI_EVENT.TAP_RETRY) {
					Retry(questId);
				}
				if(ui_event == UI_EVENT.CLOSE && --open == 0) {
					m_state = STATE.ENDED;
				}
			};
			ctrl.ShowDialogStageQuestResult(questId, tips, success, true, closed, null);
			ResNotifyStageQuestEnd result = m_manager.GetQuestResult();
			if(result == null || result.reward_data == null) { return; }
			foreach(StageQuestRewardData reward in result.reward_data) {
				if(reward == null) { continue; }
				++open;
				switch(reward.reward) {
					case STAGE_QUEST_REWARD.STAGE_QUEST_REWARD_RICH:
						UserData.AddRich(reward.num);
						ctrl.ShowDialogGetRich((int)reward.num, closed);
						break;
					case STAGE_QUEST_REWARD.STAGE_QUEST_REWARD_JEWEL:
						UserData.AddJewel(reward.num, 2);
						ctrl.ShowDialogGetJewel((int)reward.num, closed);
						break;
					case STAGE_QUEST_REWARD.STAGE_QUEST_REWARD_ITEM:
						ctrl.ShowDialogGetItem(reward.id, (int)reward.num, closed);
						break;
					case STAGE_QUEST_REWARD.STAGE_QUEST_REWARD_RECIPE:
						RestaurantWork.Instance.AddRecipe((int)reward.id, (int)reward.num);
						ctrl.ShowDialogGetRecipe((int)reward.id, (int)reward.num, closed);
						break;
					case STAGE_QUEST_REWARD.STAGE_QUEST_REWARD_FURNITURE_GET:
						ctrl.ShowDialogGetFurniture((int)reward.id, (int)reward.num, closed);
						break;
					default:
						--open;
						break;
				}
			}
		}

		/// <summary>
		/// A lost quest tried again: the server takes the retry's jewels (SystemData retry_jewel_cost)
		/// or refuses, and its error is shown; once paid the quest starts anew.
		/// </summary>
		private void Retry(uint questId) {
			m_manager.ReserveStageQuestStart(m_manager.CommunicateHandler, questId, STAGE_QUEST_ACTION.STAGE_QUEST_ACTION_RETRY, 0,
				(object arg) => {
					UserData.SetJewel(m_manager.GetReservedRetryData().jewel_result, 0);
					m_manager.ClearReservedRetryData();
					global::RestaurantManager.Instance.StartBossBattle(questId);
				}, null, null);
		}

		public bool CanTerminate {
			get { return m_state == STATE.ENDED; }
		}

		/// <summary>
		/// Stops without telling the server (the saved quest stays for a later Resume).
		/// </summary>
		public void AbortBattle() {
			DeactivateConds();
			m_state = STATE.NONE;
		}

		public void Term() {
			DeactivateConds();
			if(s_conds != null) {
				foreach(var cond in s_conds) {
					cond.Term();
				}
			}
			ClearBattle();
			m_state = STATE.ENDED;
		}

		private static void ClearBattle() {
			s_conds = null;
			s_nextBossIds = new List<uint>();
			s_bossOnFloor = 0;
			s_randomComeIdolId = 0;
			Manager.SharedData.Instance.BossExistsOnFloor = false;
		}

		//------------------------------------
		//  @brief 状態
		//------------------------------------
		/// <summary>
		/// Another quest may replace this one while no boss of it is in the restaurant.
		/// </summary>
		public bool IsAcceptableOtherQuest {
			get { return s_bossOnFloor == 0; }
		}

		public bool IsNeedCancelChallenge {
			get { return m_state == STATE.BATTLE; }
		}

		/// <summary>
		/// Idol events and leaving the restaurant wait while a boss is in it.
		/// </summary>
		public bool IsPermitBreakRestaurant {
			get { return m_state == STATE.BATTLE && s_bossOnFloor == 0; }
		}

		public bool IsPermitTap {
			get { return m_state == STATE.BATTLE || m_state == STATE.NONE; }
		}

		/// <summary>
		/// Customers come quickly while a condition counts ordinary customers.
		/// </summary>
		public bool IsRush {
			get {
				return m_state == STATE.BATTLE && s_conds != null
					&& s_conds.Any(cond => !cond.NeedBoss && cond.State == Manager.CondBase.STATE.ACTIVE);
			}
		}

		//------------------------------------
		//  @brief ボス
		//------------------------------------
		/// <summary>
		/// Queues a boss to come (once); false before the battle has begun.
		/// </summary>
		public bool AddNextBossId(uint bossId) {
			if(m_state != STATE.BATTLE) {
				return false;
			}
			if(!s_nextBossIds.Contains(bossId)) {
				s_nextBossIds.Add(bossId);
			}
			return true;
		}

		/// <summary>
		/// The boss to come next (0 for none, and while one is in the restaurant); it is taken, and
		/// the conditions hear of it.
		/// </summary>
		public uint GetNextBossId() {
			if(m_state != STATE.BATTLE || s_bossOnFloor != 0 || s_nextBossIds.Count == 0) {
				return 0;
			}
			uint bossId = s_nextBossIds[0];
			s_nextBossIds.RemoveAt(0);
			s_bossOnFloor = bossId;
			Manager.SharedData.Instance.BossExistsOnFloor = true;
			m_manager.OnTakeCustomer(new CustomerInfo {
				type = CUSTOMER_TYPE.BOSS,
				bossId = bossId,
				challengeQuestId = m_manager.CurrentQuestId,
			});
			return bossId;
		}

		/// <summary>
		/// A boss of the quest that leaves its seat (its result was sent by the boss itself,
		/// SetBossResult) no longer holds the restaurant: the next boss may come.
		/// </summary>
		public void VacateSeat(CustomerBehaviour customer) {
			CustomerBase boss = customer as CustomerBase;
			if(boss != null && boss.CustomerInfo != null && boss.CustomerInfo.IsBoss) {
				OnLeaveBoss(boss.CustomerInfo);
			}
		}

		public void OnLeaveBoss(CustomerInfo info) {
			if(info.bossId == s_bossOnFloor) {
				s_bossOnFloor = 0;
				Manager.SharedData.Instance.BossExistsOnFloor = false;
			}
		}

		public void SetRandomComeIdolId(uint idolId) {
			s_randomComeIdolId = idolId;
		}

		public uint GetRandomComeIdolId() {
			return s_randomComeIdolId;
		}

		//------------------------------------
		//  @brief 条件
		//------------------------------------
		public List<Manager.CondBase> GetAllConds() {
			return s_conds;
		}

		/// <summary>
		/// 0 to 100.
		/// </summary>
		public uint GetProgressPercent() {
			if(s_conds == null) { return 0; }
			return Manager.CondBase.GetProgressPercent(s_conds);
		}
	}
}
