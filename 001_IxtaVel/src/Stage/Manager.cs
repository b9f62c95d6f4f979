/*
 * Runs the stage and quest (boss battle) layer of the restaurant game. A lazily created Manager
 * singleton sends game actions through one multicast event, owns the running Boss object, and
 * hands server calls to the nested Communicator, which builds HTTP requests and queues them for
 * polling each frame. Persistent state lives in the SharedData singleton; the Manager and the
 * Communicator response callbacks both write it, and Serialize/Deserialize save and restore it in
 * a versioned binary layout. Quest clear conditions are CondBase subclasses built from server
 * quest data, linked into a prerequisite graph by a bitmask, and fed game actions through
 * ActionResponse while they are active. Update must be called every frame so queued requests
 * complete and a finished battle is terminated.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using IxtaVel;

using Restaurant;

namespace Stage
{
	/// <summary>
	/// Manager is a plain class, not a component, so its Update, OnDestroy and Awake run only when
	/// some caller invokes them.
	/// </summary>
	public class Manager
	{
		/// <summary>
		/// Assigned only by the Instance getter, so the same Manager serves the whole process once
		/// it is created.
		/// </summary>
		private static Manager s_instance;
		/// <summary>
		/// The three scene references below start null and are filled by the lazy properties of the
		/// same names the first time they are read.
		/// </summary>
		private CharacterGenerator		m_characterGenerator;
		private SceneManager				m_sceneManager;
		private UIController				m_ctrl;
		Communicator			m_communicator;
		Interpolator			m_interpolator;
		/// <summary>
		/// Requests waiting to finish. AddPollingHttpRequest adds to this list, and
		/// PollingHttpRequest empties it during Update.
		/// </summary>
		List<PollingHttpRequestParam>	m_pollingHttpRequests;
		/// <summary>
		/// Non-null while a battle object exists. Awake or StartBattle creates it, and TermBattle
		/// or AbortBattle sets it back to null.
		/// </summary>
		private Boss					m_boss;
		/// <summary>
		/// Pending idol event. SetStartEvent stores it, Update starts it once no boss is present,
		/// and Awake clears the flag.
		/// </summary>
		private IdolEventInfo			m_bootIdolEventInfo;
		private bool					m_bootIdolEvent;
		/// <summary>
		/// The first read constructs the Manager, which creates its Communicator and Interpolator
		/// and subscribes the routing handler before anything can call SendAction.
		/// </summary>
		public static Manager Instance
		{
			get {
				if(s_instance == null)
					s_instance = new Manager();
				return s_instance;
			}
		}
		/// <summary>
		/// The global:: prefix is needed because this property's name hides the RestaurantManager
		/// type inside the class.
		/// </summary>
		private RestaurantManager RestaurantManager{
			get{return global::RestaurantManager.Instance;}
		}

		/// <summary>
		/// The getter returns 0 in every case, so CalcLerpT always receives a customer count of 0.
		/// </summary>
		public int NumCustomersOfStage{
			get{
				return 0;
			}
			// The setter ignores the assigned value. Its only effect is to make the interpolator
			// recompute its blend factor.
			private set{
				if(m_interpolator != null)
				{
					m_interpolator.CalcLerpT();
				}
			}
		}
		private CharacterGenerator CharacterGenerator{
			get{
				// If no active object named CharacterGenerator exists, GameObject.Find returns
				// null and the GetComponent call throws.
				if(m_characterGenerator == null) m_characterGenerator = GameObject.Find( "CharacterGenerator" ).GetComponent< CharacterGenerator >();
				return m_characterGenerator;
			}
		}
		private UIController UIController
		{
			get {
				if(m_ctrl == null)
				{
					// The UI controller is found through the path of its root object under the HUD
					// camera. A missing object makes the next line throw.
					GameObject uiRoot = GameObject.Find("HUDCamera/Root");
					m_ctrl = uiRoot.GetComponent<UIController>();
				}
				return m_ctrl;
			}
		}
		private SceneManager SceneManager {
			get {
				if(m_sceneManager == null)
				{
					m_sceneManager = GameObject.Find("SceneManager").GetComponent<SceneManager>();
				}
				return m_sceneManager;
			}
		}

		/// <summary>
		/// The routing handler is attached first, so it is the first subscriber to run on every
		/// SendAction. Conditions that subscribe later run after it.
		/// </summary>
		public Manager() {
			AttachActionResponseDomain();
			m_pollingHttpRequests = new List<PollingHttpRequestParam>();
			m_communicator = new Communicator(this);
			m_interpolator = new Interpolator(this);
		}

		/// <summary>
		/// Removing a newly created delegate works because delegate equality compares the target
		/// and the method, so this removes the handler the constructor added.
		/// </summary>
		~Manager() {
			DetachActionResponseDomain();
		}

		/// <summary>
		/// Ends any running battle and leaves a visitor stage, through AbortBattle.
		/// </summary>
		public void OnDestroy() {
			AbortBattle();
		}

		/// <summary>
		/// One event carries every game action. ActionResponseDomain and every active CondBase
		/// subscribe to it, and each handler picks out the actions it cares about.
		/// </summary>
		public delegate void ActionResponseDelegate(ACTION action, object arg);
		private ActionResponseDelegate testEvent = null;

		public event ActionResponseDelegate ActionResponse
		{
			// The Synchronized attribute locks the Manager instance while a handler is added or
			// removed, and the same applies to the other two events below.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add {testEvent += value;}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove{testEvent -= value;}
		}


		/// <summary>
		/// Raised only by ActionResponseDomain when a START_RESTAURANT action is sent.
		/// </summary>
		public delegate void StartRestaurantDelegate(uint stageId);
		private StartRestaurantDelegate startRestaurantEvent=null;
		public event StartRestaurantDelegate StartRestaurantHandler
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { startRestaurantEvent = startRestaurantEvent + value;}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove{ startRestaurantEvent = startRestaurantEvent - value;}
		}

		/// <summary>
		/// Raised only by ActionResponseDomain when a CHANGE_STAGE action is sent.
		/// </summary>
		public delegate void ChangeStageDelegate(uint stageId);
		private ChangeStageDelegate changeStageEvent=null;
		public event ChangeStageDelegate ChangeStageHandler
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { changeStageEvent = changeStageEvent + value; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove{ changeStageEvent = changeStageEvent - value;}
		}

		/// <summary>
		/// Handlers run synchronously in the order they subscribed. If one throws, the handlers
		/// after it do not run for that action.
		/// </summary>
		public void SendAction(ACTION action, object arg) {
			if(testEvent != null) {
				testEvent(action, arg);
			}
		}

		/// <summary>
		/// Turns two generic actions into the typed stage events. The argument must be a boxed
		/// uint; any other type makes the cast throw InvalidCastException.
		/// </summary>
		private void ActionResponseDomain(ACTION action, object arg) {
			switch(action) {

				case ACTION.CHANGE_STAGE:
					if(changeStageEvent != null) {
						changeStageEvent((uint)arg);
					}
					break;

				case ACTION.START_RESTAURANT:
					if(startRestaurantEvent!=null){
						startRestaurantEvent((uint)arg);
					}
					break;
			}
		}

		private void AttachActionResponseDomain() {
			testEvent += new ActionResponseDelegate(ActionResponseDomain);
		}

		private void DetachActionResponseDomain() {
			testEvent -= new ActionResponseDelegate(ActionResponseDomain);
		}


		/// <summary>
		/// While a visitor stage is entered, the visitor stage id is sent; otherwise the player's
		/// own current stage id is sent.
		/// </summary>
		public void StartRestaurant()
		{
			SendAction ( ACTION.START_RESTAURANT, !IsEnterVisitorStage() ? CurrentStageId : VisitorStageId );
		}

		/// <summary>
		/// Requests are polled first, so response callbacks that change SharedData take effect
		/// before the boss runs its update in the same frame.
		/// </summary>
		public void Update() {
			PollingHttpRequest();

			if(m_boss != null) {
				m_boss.Update();

				// TermBattle sets m_boss to null, so from the next frame the else branch can start
				// a pending idol event.
				if(m_boss.CanTerminate) {
					TermBattle();
				}
			}
			else {
				// The idol event flag is cleared before the event starts, so each SetStartEvent
				// call starts the event at most once.
				if(m_bootIdolEvent) {
					m_bootIdolEvent = false;
					global::RestaurantManager.Instance.FloorMaster.StartEvent(m_bootIdolEventInfo);
				}
			}
		}

		/// <summary>
		/// The dataVer value is written first so Deserialize can select the layout. Disposing the
		/// BinaryWriter also closes the given MemoryStream, so callers should read its bytes with
		/// ToArray, which still works on a closed stream.
		/// </summary>
		public void Serialize(MemoryStream ms) {
			using(BinaryWriter bw = new BinaryWriter(ms)) {
				int dataVer = 2;
				bw.Write(dataVer);
				SharedData.Instance.Serialize(bw, dataVer);
				// SharedData is written before Boss, and Deserialize reads them in that same
				// order.
				Boss.Serialize(bw, dataVer);
			}
		}

		/// <summary>
		/// The order of reads must mirror Serialize. Data written with version 1 skips the retry
		/// fields inside SharedData.Deserialize.
		/// </summary>
		public void Deserialize(BinaryReader br) {
			int dataVer = br.ReadInt32();
			SharedData.Instance.Deserialize(br, dataVer);
			Boss.Deserialize(br, dataVer);
		}

		/// <summary>
		/// Records the new current stage, then resets the interpolator and sends CHANGE_STAGE,
		/// which reaches ChangeStageHandler subscribers with the same id.
		/// </summary>
		public void ChangeStage(uint stageId) {
			SharedData.Instance.SetCurrentStageId(stageId);

			ReceiptChangeStage(stageId);
		}

		/// <summary>
		/// Used directly when the stage id is already stored. Interpolator.Init also clears boss
		/// mode, so a battle running on that stage loses its boss blend until StartBossBattle is
		/// called again.
		/// </summary>
		public void ReceiptChangeStage(uint stageId) {
			m_interpolator.Init();

			SendAction(ACTION.CHANGE_STAGE, stageId);
		}

		/// <summary>
		/// CurrentStageId is left unchanged. Only VisitorStageId is set, which makes
		/// IsEnterVisitorStage true and redirects StartRestaurant and SetParamToCustomerInfo.
		/// </summary>
		public void EnterVisitorStage(uint stageId) {
			SharedData.Instance.SetVisitorStageId(stageId);

			ReceiptChangeStage(stageId);
		}

		/// <summary>
		/// A visitor stage id of 0 means no visitor stage. The change is then sent back to the
		/// player's own current stage.
		/// </summary>
		public void LeaveVisitorStage() {
			SharedData.Instance.SetVisitorStageId(00);

			ReceiptChangeStage(CurrentStageId);
		}

		public bool IsEnterVisitorStage() {
			return (VisitorStageId != 0);
		}

		/// <summary>
		/// Interpolator.StageLerpT returns 1 whatever the computed blend is, so this property is
		/// always 1.
		/// </summary>
		public float StageLerpT
		{
			get{
				return m_interpolator.StageLerpT;
			}
		}

		public uint CurrentStageId
		{
			get{
				return SharedData.Instance.CurrentStageId;
			}
		}

		public uint OldStageId
		{
			get{
				return SharedData.Instance.OldStageId;
			}
		}

		public uint VisitorStageId
		{
			get{
				return SharedData.Instance.VisitorStageId;
			}
		}

		/// <summary>
		/// Returns null and logs an error when the stage has not been downloaded into SharedData.
		/// </summary>
		public StageData GetStageData(uint stageId) {
			return SharedData.Instance.GetStageData(stageId);
		}
		public StageData GetCurrentStageData() {
			return GetStageData(CurrentStageId);
		}
		public StageData GetOldStageData() {
			return GetStageData(OldStageId);
		}

		public uint CurrentQuestId {
			get { return SharedData.Instance.QuestId; }
		}

		/// <summary>
		/// Returns null when no quest list is cached or the current quest id (0 when idle) is not
		/// in it.
		/// </summary>
		public StageQuestInfo GetCurrentQuestInfo() {
			return SharedData.Instance.GetCurrentQuestInfo();
		}
		public StageQuestInfo GetQuestInfo(uint questId) {
			return SharedData.Instance.GetQuestInfo(questId);
		}

		public ResNotifyStageQuestStart GetQuestData() {
			return SharedData.Instance.QuestData;
		}

		public ResNotifyStageQuestEnd GetQuestResult() {
			return SharedData.Instance.QuestResult;
		}

		public ResReserveStageQuestStart GetReservedRetryData() {
			return SharedData.Instance.ReservedRetryData;
		}

		public void ClearReservedRetryData() {
			SharedData.Instance.ClearReservedRetryData();
		}

		/// <summary>
		/// Unlike TermBattle, this keeps the SharedData quest fields, so while QuestId stays
		/// non-zero a later Awake sees battle mode and resumes with a new Boss.
		/// </summary>
		public void AbortBattle() {
			if(m_boss != null) {
				m_boss.AbortBattle();
				m_boss = null;
			}

			LeaveVisitorStage();

			// Clearing SkipAwake makes the next Awake run its full restore path again.
			SharedData.Instance.SkipAwake = false;
		}

		/// <summary>
		/// Does nothing when SkipAwake is set. Otherwise it rebuilds or resumes the battle and then
		/// either reports a finished local/server sync or resends quest-end notices that were not
		/// delivered.
		/// </summary>
		public void Awake(Boss.AcceptHandler acceptHandler) {
			if(SharedData.Instance.SkipAwake) { return; }

			// Drops any idol event queued before this call, so it cannot start on top of a resumed
			// battle.
			m_bootIdolEvent = false;

			if(IsBattleMode) {
				if(m_boss == null) {
					m_boss = new Boss(this);
				}

				m_boss.Resume(acceptHandler);
				m_interpolator.StartBossBattle();
			}
			// IsSyncLocalAndServer is set by SyncLocalAndServer when it ended or cancelled a
			// quest. It is shown once and then cleared.
			if(SharedData.Instance.IsSyncLocalAndServer) {
				SharedData.Instance.IsSyncLocalAndServer = false;
				DebugUtil.Log("ShowDialogOK");
				string text = TextResource.GetText(786465);
				UIController.ShowDialogOK(Dialog.TYPE.NORMAL, text, null, null, Dialog.ALIGN.DEFAULT);
			}
			else {
					if(SharedData.Instance.EndResult == STAGE_QUEST_ACTION.STAGE_QUEST_ACTION_SUCCCESS) {
					// 成功したのにサーバに伝達できていない
						RequestQuestEnd(SharedData.Instance.QuestId, SharedData.Instance.EndResult, true
							, null, null, null);
					}
					else if(SharedData.Instance.ReservedCancelId != 0) {
						// 予約したクエストの挑戦を取消したのにサーバに伝達できていない
						string text = TextResource.GetText(786461);
						// RequestQuestEnd sends nothing unless battle mode is on and a Boss
						// exists, so a reserved cancel outside a battle is only cleared below.
						RequestQuestEnd(SharedData.Instance.ReservedCancelId, STAGE_QUEST_ACTION.STAGE_QUEST_ACTION_CANCEL, true
							, text, null, null);
					}
			}
			// Cleared on every non-skipped Awake, so a reserved cancel is tried at most once,
			// whether or not RequestQuestEnd acted.
			SharedData.Instance.ReservedCancelId = 0;
		}

		/// <summary>
		/// In battle mode a new quest starts only if the running boss allows another quest; that
		/// battle is then ended and CurrentStageId is set back to OldStageId. Otherwise the call
		/// returns without starting anything.
		/// </summary>
		public void StartBattle(uint bossQuestId, Boss.AcceptHandler acceptHandler) {
			if(IsBattleMode) {
				if(m_boss == null) {
					m_boss = new Boss(this);
				}

				if(m_boss.IsAcceptableOtherQuest) {
					TermBattle();
					SharedData.Instance.SetCurrentStageId(OldStageId);
				}
				else {
					return;
				}
			}

			// Always creates a fresh Boss, so the one possibly created above just for the
			// IsAcceptableOtherQuest check is replaced.
			m_boss = new Boss(this);
			// The wrapper lets callers pass a null acceptHandler; the Boss always receives a
			// non-null handler.
			m_boss.Start(bossQuestId, new Boss.AcceptHandler(
				(System.Action onComplete) => {
					if(acceptHandler != null) {
						acceptHandler(onComplete);
					}
				}
			));

			m_interpolator.StartBossBattle();
		}

		/// <summary>
		/// Forwards to the running Boss only in battle mode with a Boss present. Otherwise it
		/// returns silently.
		/// </summary>
		public void RequestQuestEnd(uint questId, STAGE_QUEST_ACTION questAction, bool reboot, string tips
			, OnFailedUsr onFailedUsr, object arg)
		{
			if(!IsBattleMode)
			{ return; }

			if(m_boss == null)
			{ return; }

			m_boss.End(questAction, reboot, tips);
		}

		/// <summary>
		/// Example: with QuestId 42, ReserveCancelQuest(0) stores ReservedCancelId 42, and the next
		/// Awake sends a cancel for quest 42.
		/// </summary>
		public void ReserveCancelQuest(uint questId) {
			// (questId=0 == 挑戦中のクエストを取消す予約)
			SharedData.Instance.ReservedCancelId = (questId==0 ? SharedData.Instance.QuestId : questId);
			DebugUtil.Log("ReserveCancelQuest: " + SharedData.Instance.ReservedCancelId);
		}

		/// <summary>
		/// COMPLETE_QUEST_END is sent while m_boss and the SharedData quest fields are still set,
		/// so handlers still see the quest as running. TermQuestData runs last and resets QuestId
		/// to 0.
		/// </summary>
		private void TermBattle() {
			SendAction(ACTION.COMPLETE_QUEST_END, null);

			if(m_boss != null) {
				m_boss.Term();
				m_boss = null;
			}

			m_interpolator.EndBossBattle();

			SharedData.Instance.TermQuestData();
		}

		/// <summary>
		/// Always false in another player's shop. When RestaurantManager.Instance is null the shop
		/// check is skipped, and the result depends only on a non-zero QuestId or an existing Boss.
		/// </summary>
		public bool IsBattleMode {
			get {
				if(global::RestaurantManager.Instance != null) {
					if(!global::RestaurantManager.Instance.IsMyShop) {
						return false;
					}
				}
				return (SharedData.Instance.QuestId != 0 || m_boss != null);
			}
		}
		/// <summary>
		/// Gives the same result as IsBattleMode, except that a null RestaurantManager.Instance
		/// throws inside the try block and yields false with its stack trace logged.
		/// </summary>
		public bool IsBattleModeNonNullCheck{
			get{
				try{
					if(!global::RestaurantManager.Instance.IsMyShop)	return false;//他人の店の時も戦闘系ビヘイビア止める
				}
				catch(Exception ex){
					DebugUtil.LogError(ex.StackTrace);
					return false;
				}
				return (SharedData.Instance.QuestId != 0 || m_boss != null);
			}

		}
		public bool IsNeedCancelChallenge {
			get { return (m_boss != null && m_boss.IsNeedCancelChallenge); }
		}
		/// <summary>
		/// Outside battle mode both permissions are true. In battle mode without a Boss, for
		/// example after a quest id is set but before StartBattle, both are false.
		/// </summary>
		public bool IsPermitBreakRestaurant {
			get { return (IsBattleMode) ? (m_boss != null && m_boss.IsPermitBreakRestaurant) : true; }
		}
		public bool IsPermitTap {
			get { return (IsBattleMode) ? (m_boss != null && m_boss.IsPermitTap) : true; }
		}

		/// <summary>
		/// The parameter object is the argument that condition handlers cast to SetEatInfoParam for
		/// SET_EAT_INFO. The same pairing holds for the SET_BOSS_RESULT and SET_EAT_RESULT senders
		/// below.
		/// </summary>
		public void SetEatInfo(CustomerInfo info, RecipeInfo recipeInfo, float progress) {
			const int action = (int)ACTION.SET_EAT_INFO;
			SetEatInfoParam param = new SetEatInfoParam();
			param.info = info;
			param.recipeInfo = recipeInfo;
			param.progress = progress;

			SendAction((ACTION)action, param);
		}

		public void SetBossResult(CustomerInfo info, uint satisfaction) {
			const int action = (int)ACTION.SET_BOSS_RESULT;
			SetBossResultParam param = new SetBossResultParam();
			param.info = info;
			param.satisfaction = satisfaction;

			SendAction((ACTION)action, param);
		}

		public void SetEatResult(CustomerInfo info, List<RecipeInfo> recipeInfos, uint satisfaction) {
			const int action = (int)ACTION.SET_EAT_RESULT;
			SetEatResultParam param = new SetEatResultParam();
			param.info = info;
			param.recipeInfos = recipeInfos;
			param.satisfaction = satisfaction;

			SendAction((ACTION)action, param);
		}

		/// <summary>
		/// Sends the CustomerInfo itself as the argument, not a wrapper object.
		/// </summary>
		public void NotifyAllDone(CustomerInfo info) {
			const int action = (int)ACTION.NOTIFY_ALL_DONE;

			SendAction((ACTION)action, info);
		}

		/// <summary>
		/// The interval comes from CharacterGenerator's current appear latency. While the Boss
		/// reports a rush it is fixed at 7.
		/// </summary>
		public float GetNextCustomerInterval(float baseTime) {
			float latency = CharacterGenerator.GetAppearLatencyCurrent();
			if(m_boss != null && m_boss.IsRush) latency = 7;
			return latency;
		}

		/// <summary>
		/// Returns 0 and logs an error when no Boss exists, so callers must treat 0 as no boss id.
		/// </summary>
		public uint Boss_GetNextBossId() {
			if(m_boss == null) {
				DebugUtil.LogError("Boss instance must not null");
				return 0;
			}
			return m_boss.GetNextBossId();
		}
		/// <summary>
		/// Returns 0 when the boss id is not in the current quest's boss table. GetBossData logs
		/// the cause as well.
		/// </summary>
		public uint BossIdToIdolId(uint bossId) {
			StageBossData bossData = GetBossData(bossId);
			if(bossData == null) {
				DebugUtil.LogError("Invalid bossId: " + bossId);
				return 0;
			}
			return bossData.idol_id;
		}
		public void Boss_VacateSeat(CustomerBehaviour customer) {
			if(m_boss == null) {
				DebugUtil.LogError("Boss instance must not null");
				return;
			}

			m_boss.VacateSeat(customer);
		}

		public void Boss_OnLeaveBoss(CustomerInfo info) {
			if(m_boss == null)
			{
				DebugUtil.LogError("Boss instance must not null");
				return;
			}

			m_boss.OnLeaveBoss(info);
		}

		public StageBossData GetBossData(uint bossId) {
			return SharedData.Instance.GetBossData( bossId );
		}

		//============================================================

		public void SetQuestRemainTime(uint time, bool force=false) {
			// Once a time has been set, updates are ignored while 10 seconds or less remain,
			// unless force is true. Example: with 8 seconds left, a new value of 30 is dropped,
			// but force=true stores it.
			if(SharedData.Instance.InitializedTime && GetQuestRemainTime() <= 10 && !force) { return; }

			SharedData.Instance.InitializedTime = true;
			SharedData.Instance.QuestRemainTime = time;
			// The remaining time is stored together with the local clock time it was set, and
			// GetQuestRemainTime counts down from that pair.
			SharedData.Instance.QuestSettingTime = DateTime.Now;
		}

		/// <summary>
		/// Example: QuestRemainTime 120 set 45.7 seconds ago gives 45 elapsed whole seconds and
		/// returns 75. After 130 seconds it returns 0 instead of a negative number.
		/// </summary>
		public int GetQuestRemainTime() {
			TimeSpan ts = DateTime.Now - SharedData.Instance.QuestSettingTime;
			int eplasedSeconds = (int)ts.TotalSeconds;
			if(eplasedSeconds < 0) { eplasedSeconds = 0; } // ずれで多少マイナスになることがある.
			int remainTime = (int)SharedData.Instance.QuestRemainTime - eplasedSeconds;
			return (remainTime<0 ? 0 : remainTime);
		}


		/// <summary>
		/// クエストの詳細情報 を Stage.Manager.SharedData にセットする。
		/// </summary>
		public void AssignQuestInfo(StageQuestInfo info) {
			// A null info is ignored. SharedData.AssignQuestInfo also keeps an existing entry with
			// the same quest_id instead of replacing it.
			if(info != null) {
				SharedData.Instance.AssignQuestInfo(info);
			}
		}


		/// <summary>
		/// Boss conditions react to TAKE_CUSTOMER by clearing ReqCustomer once their boss customer
		/// has been taken.
		/// </summary>
		public void OnTakeCustomer(CustomerInfo info) {
			const int action = (int)ACTION.TAKE_CUSTOMER;
			SendAction((ACTION)action, info);
		}

		/// <summary>
		/// Outside battle mode this requests stage 0. On success the lambda switches CurrentStageId
		/// to the stage the server returned and sets OldStageId to the same value. It tests its own
		/// captured stageId, which stays 0 in that case.
		/// </summary>
		public void DownloadInitialStageData(CommunicateDelegate commHandler, System.Action<StageData, object> onSucceed, OnFailedUsr onFailedUsr, object arg) {
			uint stageId = (!IsBattleMode) ? 0 : CurrentStageId;
			DownloadStageData(commHandler, stageId, false, new System.Action<StageData, object>(
					(StageData stageData, object obj) => {
						if(stageId == 0) {
							Instance.ChangeStage(stageData.stage_id);
							SharedData.Instance.SetOldStageId(stageData.stage_id);
						}

						if(onSucceed != null) {
							onSucceed(stageData, obj);
						}
					}), onFailedUsr, arg);
		}

		/// <summary>
		/// Caches the stage in SharedData if needed and then calls onSucceed with the cached
		/// StageData and arg.
		/// </summary>
		public void DownloadStageData(CommunicateDelegate commHandler, uint stageId, bool clearError
				, System.Action<StageData, object> onSucceed, OnFailedUsr onFailedUsr = null, object arg = null) {
			m_communicator.GetStageData	(commHandler, stageId, clearError, onSucceed, onFailedUsr, arg);
		}

		/// <summary>
		/// With reqSync the caller's onSucceed is replaced by a callback that runs
		/// SyncLocalAndServer after the list arrives. onSucceed is passed on, so it then receives
		/// null as its argument instead of arg.
		/// </summary>
		public void DownloadStageQuestList(CommunicateDelegate commHandler, bool reqSync
				, System.Action<object> onSucceed, OnFailedUsr onFailedUsr, object arg) {
			System.Action<object> callback = new System.Action<object>(
				(object obj) => {
					SyncLocalAndServer(commHandler, onSucceed, onFailedUsr, null);
				}
			);
			m_communicator.GetStageQuestList(commHandler, (reqSync) ? (System.Action<object>)callback : onSucceed, onFailedUsr, arg);
		}

		public DateTime ChallengeQuestListUpdateTime {
			get {
				return SharedData.Instance.ChallengeQuestListUpdateTime;
			}
		}

		public bool IsNeedChallengeQuestListUpdate() {
			return SharedData.Instance.IsNeedChallengeQuestListUpdate();
		}

		public IEnumerable<StageQuestInfo> GetQuestList(STAGE_GENRE genre) {
			return SharedData.Instance.GetQuestList(genre);
		}

		/// <summary>
		/// A null predicate matches nothing, so the result is empty.
		/// </summary>
		public IEnumerable<StageQuestInfo> GetQuestList(System.Predicate<StageQuestInfo> pred) {
			return SharedData.Instance.GetQuestList(pred);
		}


		public void NotifyStageQuestStart(CommunicateDelegate commHandler, uint questId, uint numRetries, STAGE_QUEST_ACTION questAction
				, System.Action<object> onSucceed, OnFailedUsr onFailedUsr, object arg) {
			m_communicator.NotifyStageQuestStart(commHandler, questId, numRetries, questAction, onSucceed, onFailedUsr, arg);
		}

		public void NotifyStageQuestEnd(CommunicateDelegate commHandler, uint questId, STAGE_QUEST_ACTION questAction, bool reboot
				, System.Action<object> onSucceed, OnFailedUsr onFailedUsr, object arg) {
			// A questId of 0 means the quest currently recorded in SharedData. This overload sends
			// 0 as the idol id.
			m_communicator.NotifyStageQuestEnd(commHandler, (questId == 0)? SharedData.Instance.QuestId : questId, questAction, reboot, onSucceed, onFailedUsr, arg,0);
		}

		public void NotifyStageQuestEnd(CommunicateDelegate commHandler, uint questId,STAGE_QUEST_ACTION questAction, bool reboot
				, System.Action<object> onSucceed, OnFailedUsr onFailedUsr, object arg,uint uIdolID) {
			m_communicator.NotifyStageQuestEnd(commHandler
				, (questId == 0) ? SharedData.Instance.QuestId : questId
				, questAction, reboot, onSucceed, onFailedUsr, arg,uIdolID);
		}

		public void ReserveStageQuestStart(CommunicateDelegate commHandler, uint questId, STAGE_QUEST_ACTION questAction, uint itemId
				,System.Action<object> onSucceed
				, OnFailedUsr onFailedUsr, object arg) {
			m_communicator.ReserveStageQuestStart(commHandler, questId, questAction, itemId, onSucceed, onFailedUsr, arg);
		}

		public void DownloadIdolEvent(CommunicateDelegate commHandler, System.Action<object> onSucceed, OnFailedUsr onFailedUsr, object arg) {
			m_communicator.GetIdolEvent(commHandler, onSucceed, onFailedUsr, arg);
		}

		/// <summary>
		/// Compares the locally recorded quest with the quest the freshly downloaded list marks
		/// exec_flg. If several quests are flagged, the last one in dictionary order is used.
		/// </summary>
		private void SyncLocalAndServer(CommunicateDelegate commHandler, System.Action<object> onSucceed, OnFailedUsr onFailedUsr, object arg) {
			bool isTermBattle = false;
			bool isSimpleCancel = false;
			bool bossExistsOnFloor = false;

			uint serverQuestId = 0;
			if(SharedData.Instance.QuestInfos != null) {
				foreach(StageQuestInfo questInfo in SharedData.Instance.QuestInfos.Values) {
					if(questInfo.exec_flg) {
						serverQuestId = questInfo.quest_id;
					}
				}
			}
			// Local quest set: a different or absent server quest ends the local battle, and a
			// different non-zero server quest is also cancelled on the server.
			if(SharedData.Instance.QuestId != 0) {
				if(serverQuestId != SharedData.Instance.QuestId) {

					if(serverQuestId != 0) {
						isSimpleCancel = true;
					}
					isTermBattle = true;
				}

				if(SharedData.Instance.BossExistsOnFloor) {
					bossExistsOnFloor = true;
				}
			}
			else {
				if(serverQuestId != 0) {
					isSimpleCancel = true;
				}

				if(SharedData.Instance.ReservedRetryId != 0) {
					isTermBattle = true;
				}
			}

			// Example: local quest 5 and server quest 7 give TermBattle (QuestId becomes 0), a
			// cancel notice for 7, quest 7 marked not executing locally, and IsSyncLocalAndServer
			// true.
			if(isTermBattle) {
				TermBattle();
			}
			// When a cancel is sent, onSucceed goes to that request and runs after it completes.
			// Otherwise it is called directly here.
			if(isSimpleCancel) {
				NotifyStageQuestEnd(commHandler, serverQuestId, STAGE_QUEST_ACTION.STAGE_QUEST_ACTION_CANCEL, true
						, onSucceed, onFailedUsr, arg);
				SharedData.Instance.SetQuestInfoCancel(serverQuestId);	//サーバーからみたとき、そもそも挑戦中になってないので、ローカルを変更
				bossExistsOnFloor = false;
			}
			else if(onSucceed != null) {
				onSucceed(arg);
			}

			// Example: local and server both on quest 9 with BossExistsOnFloor set stores
			// ReservedCancelId 9, which the next Awake sends as a cancel.
			if(bossExistsOnFloor) {
				ReserveCancelQuest(0);	// コールバック時にクエストから撤退するように予約する
			}

			// True when either flag is set. Awake reads it to show its notice dialog once.
			SharedData.Instance.IsSyncLocalAndServer = (isSimpleCancel? true : isTermBattle);
		}

		/// <summary>
		/// Has the shape that Communicator uses when it calls commHandler. It wraps the impl into
		/// FloorMaster's handler type and reserves it with arg, and FloorMaster decides when the
		/// impl runs.
		/// </summary>
		public void CommunicateHandler(CommunicateImpl impl, object arg) {
			Restaurant.FloorMaster.CommunicateHandler commHandler = (obj, onFailedSys) => {
				return impl(obj, onFailedSys);
			};
			global::RestaurantManager.Instance.FloorMaster.ReserveCommunicate(commHandler, arg);
		}

		/// <summary>
		/// The request is cast to RequestData, so any other type throws InvalidCastException here.
		/// clearError decides whether the shared HTTP error state is reset when this request
		/// finishes.
		/// </summary>
		public void AddPollingHttpRequest(object request, System.Action onSucceed, OnFailedSys onFailedSys, OnFailedUsr onFailedUsr, bool clearError=true) {
			PollingHttpRequestParam param = new PollingHttpRequestParam();
			param.request = (RequestData)request;
			param.onSucceed = onSucceed;
			param.onFailedSys = onFailedSys;
			param.onFailedUsr = onFailedUsr;
			param.clearError = clearError;

			m_pollingHttpRequests.Add(param);
		}

		/// <summary>
		/// Completed requests are collected first and their callbacks run in a second pass.
		/// Callbacks can queue new requests, and changing the list during the first foreach would
		/// throw.
		/// </summary>
		private void PollingHttpRequest() {
			var completedRequests = new List<PollingHttpRequestParam>();
			foreach(var param in m_pollingHttpRequests) {
				// A request counts as finished once it has started and the HTTP manager is idle.
				// Its error code is read from the manager's shared error state at that moment.
				if(HttpRequestManager.IsStarted(param.request.ID) && !HttpRequestManager.IsBusy()) {
					if(!HttpRequestManager.IsError()) {
						param.errorCode = 0;
					}
					else {
						param.errorCode = HttpRequestManager.GetErrorCode();
					}
					// With clearError false the manager's error state is left set for whoever
					// handles it next.
					if(param.clearError) {
						HttpRequestManager.ClearError();
					}

					completedRequests.Add(param);
				}
			}

			foreach(var param in completedRequests) {
				if(param.errorCode == 0) {
					param.onSucceed();
				}
				else if(param.onFailedUsr != null) {
					param.onFailedUsr(param.errorCode, param.onFailedSys);
				}
				else {
					param.onFailedSys(param.errorCode);
				}

				m_pollingHttpRequests.Remove(param);
			}
		}

		/// <summary>
		/// Per-request polling record. errorCode is filled in when the request finishes, and 0
		/// means success.
		/// </summary>
		private class PollingHttpRequestParam {
			public RequestData	request;
			public System.Action	onSucceed;
			public OnFailedSys	onFailedSys;
			public OnFailedUsr	onFailedUsr;
			public uint			errorCode;
			public bool			clearError;
		}

		/// <summary>
		/// Returns null, not an empty list, when no Boss exists.
		/// </summary>
		public List<Manager.CondBase> GetAllConds() {
			if(m_boss == null) {
				return null;
			}
			return m_boss.GetAllConds();
		}

		/// <summary>
		/// Converts the Boss's percentage into a fraction: 45 becomes 0.45, and no Boss gives 0.
		/// </summary>
		public float GetProgressPercent() {
			if(m_boss == null) {
				return 0.0f;
			}
			return (float)m_boss.GetProgressPercent()/100f;
		}
		//--------------------------------------

		public void SetStartEvent(IdolEventInfo info){
			m_bootIdolEventInfo = info;
			m_bootIdolEvent = true;
		}

		//--------------------------------------

		public void SetParamToCustomerInfo(CustomerInfo info) {
			if(!IsEnterVisitorStage()) {
				info.oldStageId			= OldStageId;
				info.currentStageId		= CurrentStageId;
				info.stageLerpT			= StageLerpT;
				// Conditions compare challengeQuestId with CurrentQuestId, so only customers
				// carrying the running quest's id advance them.
				info.challengeQuestId	= (IsBattleMode) ? CurrentQuestId : 0;
			}
			else {
				info.oldStageId			= VisitorStageId;
				info.currentStageId		= VisitorStageId;
				info.stageLerpT			= 0.0f;
				info.challengeQuestId	= 0;
			}
		}
		//============================================================
		public void SetIdolIdForEvent(int id){
			if(m_boss != null){
				m_boss.PendingIdolEventId = id;
				m_boss.PendingIdolEvent = true;
			}
		}
		//============================================================
		public int GetIdolIdForEvent(){
			if(m_boss == null)	return 0;
			return m_boss.PendingIdolEventId;
		}
		public bool IsJumpMenuItem { get; set; }
		public bool IsStartQuestAfterResetQuestCount { get; set; }
		public uint ResetClearCountQuestID { get; set; }
		//============================================================
		public static uint SpecificBossIDToRandomIdolBossID(uint uBossId){
			if (UnityEngine.Random.Range(0.0f, 1.0f) < 0.8f)
			{
				uint nEventGroup = uBossId % 10;

				// The new number fits in the last digit only while IdolNum is at most 9.
				uint uRndIdolBossID = (uint)UnityEngine.Random.Range(1, IdolWork.IdolNum + 1);// アイドルIDで割り当てるシステムなのでアイドルの数だけ

				uint uGenneratedId = uBossId - nEventGroup + uRndIdolBossID;

				return uGenneratedId;
			}
			else
			{
				return uBossId;
			}
		}
		/// <summary>
		/// Sets the last decimal digit to zero, for example 600123 becomes 600120. Any id ending in
		/// the same group of ten maps to the same result.
		/// </summary>
		public static uint RandomIdolBossIDToSpecificBossID(uint uIdolBossID){
			// 末尾チェック
			uint nEventGroup = uIdolBossID % 10;

			uint uGenneratedId = uIdolBossID - nEventGroup;

			return uGenneratedId;
		}
		/// <summary>
		/// Both this method and the next one use m_boss without a null check, so a Boss must exist
		/// when they are called.
		/// </summary>
		public void SetRandomComeIdolId(uint uIdolId){
			m_boss.SetRandomComeIdolId(uIdolId);
		}
		public uint GetRandomComeIdolId(){
			return m_boss.GetRandomComeIdolId();
		}

		#region Communicator

		/// <summary>
		/// Each public method packs its arguments into a private Param object and passes an Impl
		/// method to commHandler, which decides when the Impl runs. Each Impl builds a
		/// CommunicateManager request and registers a response callback that writes SharedData. It
		/// then queues the request for polling with a doneCallback that calls onSucceed after the
		/// request completes without error.
		/// </summary>
		public class Communicator {
			private readonly	Manager	m_manager;

			public Communicator(Manager manager) {
				m_manager = manager;

				Init();
			}

			private UIController UIController {
				get { return m_manager.UIController; }
			}


			public void Init() {
			}



			public void GetStageData(CommunicateDelegate commHandler, uint stageId, bool clearError, System.Action<StageData, object> onSucceed, OnFailedUsr onFailedUsr, object arg) {
				commHandler(new CommunicateImpl(GetStageDataImpl), new GetStageDataParam { stageId=stageId, clearError=clearError, onSucceed=onSucceed, onFailedUsr=onFailedUsr, arg=arg });
			}

			/// <summary>
			/// When the stage is already cached, onSucceed runs at once inside this call and null
			/// is returned, meaning no request was made. Otherwise the new request is returned.
			/// </summary>
			public object GetStageDataImpl(object obj, OnFailedSys onFailedSys) {
				GetStageDataParam param          = (GetStageDataParam)obj;
				uint              stageId        = param.stageId;
				bool              clearError     = param.clearError;
				System.Action<StageData, object> onSucceed = param.onSucceed;
				OnFailedUsr       onFailedUsr    = param.onFailedUsr;
				object            arg            = param.arg;
				// The lambda reads the stage back from SharedData, so it relies on the response
				// callback having stored the stage data first.
				System.Action     doneCallback   = new System.Action(() => {
							if(onSucceed != null) {
								onSucceed(SharedData.Instance.GetStageData(stageId), arg);
							}
						});
				if(!SharedData.Instance.StageDataExists(stageId)) {
					int requestId = CommunicateManager.StartCreateRequest();
						Dictionary<string, object> dic = new Dictionary<string, object>();
							dic.Add("stage_id", stageId);
						CommunicateManager.AddRequest(requestId, Communicate.GET_STAGE_DATA, dic);
						CommunicateManager.SetCallback(requestId, delegate(uint error, ResGetStageData data) {
							if(error == 0) {
								SharedData.Instance.AssignStageData(data.data);
								// The lambdas capture the variable itself, so when stage 0 was
								// requested this assignment makes doneCallback look up the real
								// stage id the server returned.
								if(stageId == 0) { stageId = data.data.stage_id; }
							}
					});
					RequestData request = CommunicateManager.FinishCreateRequest(requestId, true);
					m_manager.AddPollingHttpRequest(request, doneCallback, onFailedSys, onFailedUsr, clearError);
					return request;
				}
				else {
					doneCallback();
				}
				return null;
			}


			/// <summary>
			/// クエストスタート通知を作成
			/// </summary>
			public void NotifyStageQuestStart(CommunicateDelegate commHandler, uint questId, uint numRetries, STAGE_QUEST_ACTION questAction
					, System.Action<object> onSucceed, OnFailedUsr onFailedUsr, object arg) {
				// The update flag is set right after the hand-off, before the request runs, so the
				// next IsNeedChallengeQuestListUpdate returns true whether or not the start
				// succeeds.
				commHandler(new CommunicateImpl(NotifyStageQuestStartImpl), new NotifyStageQuestStartParam { questId=questId, numRetries=numRetries, questAction=questAction, onSucceed=onSucceed, onFailedUsr=onFailedUsr, arg=arg });
				Manager.SharedData.Instance.ChallengeQuestListUpdateFlag = true;
			}
			/// <summary>
			/// The restaurant is paused while the start notice is in flight. QuestId and quest data
			/// are stored only when the server reports no error.
			/// </summary>
			public object NotifyStageQuestStartImpl(object obj, OnFailedSys onFailedSys) {
				NotifyStageQuestStartParam param        = (NotifyStageQuestStartParam)obj;
				uint                       questId      = param.questId;
				uint                       numRetries   = param.numRetries;
				STAGE_QUEST_ACTION         questAction  = param.questAction;
				System.Action<object>      onSucceed    = param.onSucceed;
				OnFailedUsr                onFailedUsr  = param.onFailedUsr;
				object                     arg          = param.arg;
				global::RestaurantManager.Instance.PauseOn();	//ポーリング中にシリアライズされると困る
				System.Action              doneCallback = new System.Action(() => {
						if(onSucceed != null) {
							onSucceed(arg);
						}
					});
				int requestId = CommunicateManager.StartCreateRequest();
					Dictionary<string, object> dic = new Dictionary<string, object>();
						dic.Add("quest_id", questId);
						dic.Add("action", (int)questAction);
					CommunicateManager.AddRequest(requestId, Communicate.NOTIFY_STAGE_QUEST_START, dic);
					CommunicateManager.SetCallback(requestId, delegate(uint error, ResNotifyStageQuestStart data) {
						// The pause is released for both success and error responses, before the
						// error check.
						global::RestaurantManager.Instance.PauseOff();
						if(error == 0)
						{
							SharedData.Instance.QuestId = questId;
							// AssignQuestData also rebuilds the boss table and caches the quest's
							// stage data.
							SharedData.Instance.AssignQuestData(data);
						}
					});
				RequestData request = CommunicateManager.FinishCreateRequest(requestId, true);
				m_manager.AddPollingHttpRequest(request, doneCallback, onFailedSys, onFailedUsr);
				return request;
			}
			/// <summary>
			/// クエスト終了通知を作成して、サーバーにリクエストを送ってくれます
			/// </summary>
			public void NotifyStageQuestEnd(CommunicateDelegate commHandler, uint questId, STAGE_QUEST_ACTION questAction, bool reboot
					, System.Action<object> onSucceed, OnFailedUsr onFailedUsr, object arg,uint uIdolID=0) {
				commHandler(new CommunicateImpl(NotifyStageQuestEndImpl), new NotifyStageQuestEndParam { questId=questId
					, questAction=questAction, reboot=reboot ,onSucceed=onSucceed, onFailedUsr=onFailedUsr, arg=arg , m_uIdolID = uIdolID});
				Manager.SharedData.Instance.ChallengeQuestListUpdateFlag = true;
			}
			/// <summary>
			/// On success the quest result is stored and QuestId is reset to 0. The other quest
			/// fields stay set until TermQuestData. reboot is passed to FinishCreateRequest.
			/// </summary>
			public object NotifyStageQuestEndImpl(object obj, OnFailedSys onFailedSys) {
				NotifyStageQuestEndParam param        = (NotifyStageQuestEndParam)obj;
				uint                     questId      = param.questId;
				STAGE_QUEST_ACTION       questAction  = param.questAction;
				bool                     reboot       = param.reboot;
				System.Action<object>    onSucceed    = param.onSucceed;
				OnFailedUsr              onFailedUsr  = param.onFailedUsr;
				object                   arg          = param.arg;
				uint                       uIdolID      = param.m_uIdolID;
				System.Action            doneCallback = new System.Action(() => {
						if(onSucceed != null) {
							onSucceed(arg);
						}
					});
				int requestId = CommunicateManager.StartCreateRequest();
					Dictionary<string, object> dic = new Dictionary<string, object>();
						dic.Add("quest_id", questId);
						dic.Add("action", (int)questAction);
						// The idol id is sent in every request; callers that do not supply one
						// send 0.
						dic.Add("random_come_idol", uIdolID);
				CommunicateManager.AddRequest(requestId, Communicate.NOTIFY_STAGE_QUEST_END, dic);
					CommunicateManager.SetCallback(requestId, delegate(uint error, ResNotifyStageQuestEnd data) {
						if(error == 0) {
							SharedData.Instance.AssignQuestResult(data);
							SharedData.Instance.QuestId = 0;
						}
					});
				RequestData request = CommunicateManager.FinishCreateRequest(requestId, reboot);
				m_manager.AddPollingHttpRequest(request, doneCallback, onFailedSys, onFailedUsr, true);
				return request;
			}

			public void ReserveStageQuestStart(CommunicateDelegate commHandler, uint questId, STAGE_QUEST_ACTION questAction, uint itemId
					, System.Action<object> onSucceed, OnFailedUsr onFailedUsr, object arg) {
				commHandler(new CommunicateImpl(ReserveStageQuestStartImpl), new ReserveStageQuestStartParam { questId=questId, questAction=questAction, itemId = itemId,
					 onSucceed=onSucceed, onFailedUsr=onFailedUsr, arg=arg });
			}
			/// <summary>
			/// On success the reserved quest id is stored. SyncLocalAndServer treats a non-zero
			/// ReservedRetryId with no running quest as a reason to end local battle state.
			/// </summary>
			public object ReserveStageQuestStartImpl(object obj, OnFailedSys onFailedSys) {
				ReserveStageQuestStartParam param        = (ReserveStageQuestStartParam)obj;
				uint                        questId      = param.questId;
				STAGE_QUEST_ACTION          questAction  = param.questAction;
				uint                        itemId        = param.itemId;
				System.Action<object>       onSucceed    = param.onSucceed;
				OnFailedUsr                 onFailedUsr  = param.onFailedUsr;
				object                      arg          = param.arg;
				System.Action               doneCallback = new System.Action(() => {
						if(onSucceed != null) {
							onSucceed(arg);
						}
					});
				int requestId = CommunicateManager.StartCreateRequest();
					Dictionary<string, object> dic = new Dictionary<string, object>();
						dic.Add("quest_id", questId);
						dic.Add("action", (int)questAction);
						dic.Add("itemId", itemId);
					CommunicateManager.AddRequest(requestId, Communicate.RESERVE_STAGE_QUEST_START, dic);
					CommunicateManager.SetCallback(requestId, delegate(uint error, ResReserveStageQuestStart data) {
						if(error == 0)
						{
							SharedData.Instance.ReservedRetryId = questId;
							SharedData.Instance.AssignReservedRetryData(data);
						}
					});
				RequestData request = CommunicateManager.FinishCreateRequest(requestId, false);
				m_manager.AddPollingHttpRequest(request, doneCallback, onFailedSys, onFailedUsr, true);
				return request;
			}
//--------------------------------------

			public void GetStageQuestList(CommunicateDelegate commHandler, System.Action<object> onSucceed, OnFailedUsr onFailedUsr, object arg) {
				commHandler(new CommunicateImpl(GetStageQuestListImpl), new GetStageQuestListParam { onSucceed=onSucceed, onFailedUsr=onFailedUsr, arg=arg });
			}

			/// <summary>
			/// On success the whole quest list is replaced, the update flag is cleared, and the
			/// time is recorded. IsNeedChallengeQuestListUpdate measures its intervals from that
			/// time.
			/// </summary>
			public object GetStageQuestListImpl(object obj, OnFailedSys onFailedSys) {
				GetStageQuestListParam  param        = (GetStageQuestListParam)obj;
				System.Action<object>   onSucceed    = param.onSucceed;
				OnFailedUsr             onFailedUsr  = param.onFailedUsr;
				object                  arg          = param.arg;
				System.Action           doneCallback = new System.Action(() => {
						if(onSucceed != null) {
							onSucceed(arg);
						}
					});
				int requestId = CommunicateManager.StartCreateRequest();
					CommunicateManager.AddRequest(requestId, Communicate.GET_STAGE_QUEST_LIST);
					CommunicateManager.SetCallback(requestId, delegate(uint error, ResStageQuestList data) {
						if(error == 0) {
							SharedData.Instance.AssignQuestInfos(data.data);
							Manager.SharedData.Instance.ChallengeQuestListUpdateFlag = false;
							Manager.SharedData.Instance.ChallengeQuestListUpdateTime = DateTime.Now;
						}
					});
				RequestData request = CommunicateManager.FinishCreateRequest(requestId, true);
				m_manager.AddPollingHttpRequest(request, doneCallback, onFailedSys, onFailedUsr, true);
				return request;
			}

			/// <summary>
			/// These Param classes carry a call's arguments from a public method to its Impl
			/// through commHandler's object parameter, and each Impl casts the object back to its
			/// own type.
			/// </summary>
			private class GetStageDataParam {
				public uint							stageId;
				public bool							clearError;
				public System.Action<StageData, object>	onSucceed;
				public OnFailedUsr					onFailedUsr;
				public object						arg;

			}
			
			private class NotifyStageQuestStartParam {
				public uint							questId;
				public uint							numRetries;
				public STAGE_QUEST_ACTION			questAction;
				public System.Action<object>		onSucceed;
				public OnFailedUsr					onFailedUsr;
				public object						arg;
			}

			private class NotifyStageQuestEndParam {
				public uint							questId;
				public STAGE_QUEST_ACTION			questAction;
				public bool							reboot;
				public System.Action<object>		onSucceed;
				public OnFailedUsr					onFailedUsr;
				public object						arg;
				public uint 						m_uIdolID;
			}

			private class ReserveStageQuestStartParam {
				public uint							questId;
				public STAGE_QUEST_ACTION			questAction;
				public uint							itemId;
				public System.Action<object>		onSucceed;
				public OnFailedUsr					onFailedUsr;
				public object						arg;
			}

			private class GetStageQuestListParam {
				public System.Action<object>		onSucceed;
				public OnFailedUsr					onFailedUsr;
				public object						arg;
			}
			public void GetIdolEvent(CommunicateDelegate commHandler, System.Action<object> onSucceed, OnFailedUsr onFailedUsr, object arg) {
				commHandler(new CommunicateImpl(GetIdolEventImpl), new GetIdolEventParam { onSucceed=onSucceed, onFailedUsr=onFailedUsr, arg=arg });
			}

			/// <summary>
			/// The response is passed by ref to RestaurantWork only on success. onSucceed still
			/// runs through polling whenever the request completes with error code 0.
			/// </summary>
			public object GetIdolEventImpl(object obj, OnFailedSys onFailedSys) {
				GetIdolEventParam  param        = (GetIdolEventParam)obj;
				System.Action<object>   onSucceed    = param.onSucceed;
				OnFailedUsr             onFailedUsr  = param.onFailedUsr;
				object                  arg          = param.arg;
				System.Action           doneCallback = new System.Action(() => {
						if(onSucceed != null) {
							onSucceed(arg);
						}
					});
				int requestId = CommunicateManager.StartCreateRequest();
				CommunicateManager.AddRequest(requestId, Communicate.GET_IDOL_EVENT_ALL);
					CommunicateManager.SetCallback(requestId, delegate(uint error,ref IxtaVel.IdolEventInfoList list ) {
						if(error == 0) {
							RestaurantWork.Instance.IdolEventCbFunc(error,ref list);

						}
					});
				RequestData request = CommunicateManager.FinishCreateRequest(requestId, true);
				m_manager.AddPollingHttpRequest(request, doneCallback, onFailedSys, onFailedUsr, true);
				return request;
			}
			private class GetIdolEventParam{
				public System.Action<object>	onSucceed;
				public OnFailedUsr				onFailedUsr;
				public object					arg;
			}
		}

		#endregion	//Communicator

		#region SharedData

		/// <summary>
		/// Process-wide store of stage, quest, timer and sync state. Manager, Communicator
		/// callbacks and conditions all read and write this one instance.
		/// </summary>
		public class SharedData {
			private static SharedData			s_instance;
			public static SharedData			Instance {
				get {
					if(s_instance == null) {
						s_instance = new SharedData();
					}
					return s_instance;
				}
			}

			private SharedData() {
				Init();
			}

			/// <summary>
			/// The update flag starts true, so the first IsNeedChallengeQuestListUpdate call asks
			/// for a quest list.
			/// </summary>
			private void Init() {
				StageDatas = new Dictionary<uint, StageData>();
				QuestInfos = new Dictionary<uint, StageQuestInfo>();
				ChallengeQuestListUpdateFlag = true;
			}

			/// <summary>
			/// Resets only quest-related fields. Stage ids, the visitor stage, the cached stage and
			/// quest lists, and the sync flags keep their values.
			/// </summary>
			public void TermQuestData() {
				QuestId					= 0;
				EndResult				= STAGE_QUEST_ACTION.STAGE_QUEST_ACTION_NONE;
				ReservedCancelId		= 0;
				BossExistsOnFloor		= false;
				ReservedRetryId			= 0;
				ReservedRetryData		= null;
				QuestData				= null;
				BossDatas				= null;
				QuestResult				= null;

				InitializedTime			= false;
				QuestRemainTime			= 0;
				// DateTime(0) is the minimum DateTime value, so any later GetQuestRemainTime
				// counts a very large elapsed time and returns 0.
				QuestSettingTime		= new DateTime(0);
			}

			/// <summary>
			/// The write order must match Deserialize exactly. Only the stage stored under
			/// OldStageId is saved, or null when it is not cached. Visitor stage, quest list and
			/// timer fields are not saved.
			/// </summary>
			public void Serialize(BinaryWriter bw, int dataVer) {
				Util.SerializeQuestData(bw, dataVer, QuestData);
				Util.SerializeStageData(bw, dataVer, !StageDatas.ContainsKey( OldStageId ) ? null : StageDatas[OldStageId]);

				bw.Write(QuestId);
				bw.Write(OldStageId);
				bw.Write(CurrentStageId);
				bw.Write((int)EndResult);
				bw.Write(ReservedCancelId);
				bw.Write(BossExistsOnFloor);
				// Retry reservation fields exist only from version 2, and Deserialize reads them
				// under the same check.
				if(dataVer >= 2) {
					bw.Write(ReservedRetryId);
					Util.SerializeReservedRetryData(bw, dataVer, ReservedRetryData);
				}
			}

			public void Deserialize(BinaryReader br, int dataVer) {
				// Assigning the quest data also rebuilds BossDatas. A null stage from the stream
				// is ignored by AssignStageData.
				AssignQuestData(Util.DeserializeQuestData(br, dataVer));
				AssignStageData(Util.DeserializeStageData(br, dataVer));

				QuestId				= br.ReadUInt32();
				OldStageId			= br.ReadUInt32();
				CurrentStageId		= br.ReadUInt32();
				EndResult			= (STAGE_QUEST_ACTION)br.ReadInt32();
				ReservedCancelId	= br.ReadUInt32();
				BossExistsOnFloor	= br.ReadBoolean();
				if(dataVer >= 2) {
					ReservedRetryId = br.ReadUInt32();
					AssignReservedRetryData(Util.DeserializeReservedRetryData(br, dataVer));
				}
			}

			public void SetCurrentStageId(uint stageId) {
				CurrentStageId = stageId;
			}

			public void SetOldStageId(uint stageId) {
				OldStageId = stageId;
			}

			public void SetVisitorStageId(uint stageId) {
				VisitorStageId = stageId;
			}

			/// <summary>
			/// Returns null with an error log when no quest boss table is loaded or the boss id is
			/// not in it.
			/// </summary>
			public StageBossData GetBossData(uint bossId) {
				if(BossDatas == null) {
					DebugUtil.LogError("Not found BossData instance");
					return null;
				}
				if(!BossDatas.ContainsKey(bossId)) {
					DebugUtil.LogError("Not found bossId in local: " + bossId);
					return null;
				}
				return BossDatas[bossId];
			}

			public StageData GetStageData(uint stageId) {
				if(!StageDatas.ContainsKey(stageId)) {
					DebugUtil.LogError("Not found stageId in local: " + stageId);
					return null;
				}
				return StageDatas[ stageId ];

			}

			public StageQuestInfo GetCurrentQuestInfo() {
				return GetQuestInfo(QuestId);
			}

			public StageQuestInfo GetQuestInfo(uint questId) {
				if(QuestInfos == null) { return null; }
				if(!QuestInfos.ContainsKey(questId)) {
					return null;
				}
				return QuestInfos[questId];
			}

			/// <summary>
			/// Where is evaluated lazily, so the result reflects QuestInfos at enumeration time.
			/// Enumerating it while AssignQuestInfos rebuilds the dictionary throws.
			/// </summary>
			public IEnumerable<StageQuestInfo> GetQuestList(STAGE_GENRE genre) {
				if(QuestInfos == null) { return new List<StageQuestInfo>(); }
				return QuestInfos.Values.Where(questInfo => (questInfo.genre == genre));
			}

			public IEnumerable<StageQuestInfo> GetQuestList(System.Predicate<StageQuestInfo> pred) {
				if(pred == null) { pred = (StageQuestInfo obj) => false; }
				if(QuestInfos == null) { return new List<StageQuestInfo>(); }
				return QuestInfos.Values.Where(questInfo => pred(questInfo));
			}

			/// <summary>
			/// Does nothing for a quest id that is not in the list.
			/// </summary>
			public void SetQuestInfoStart(uint questId) {
				StageQuestInfo questInfo = GetQuestInfo(questId);
				if(questInfo != null) {
					questInfo.order_cnt++;
				}
			}

			/// <summary>
			/// Mirrors a server-side cancel locally: the quest is marked not executing and
			/// order_flg is set, without refetching the list.
			/// </summary>
			public void SetQuestInfoCancel(uint questId) {
				StageQuestInfo questInfo = GetQuestInfo(questId);
				if(questInfo != null) {
					questInfo.exec_flg = false;
					questInfo.order_flg = true;
				}
			}

			
			public bool StageDataExists(uint stageId) {
				return StageDatas.ContainsKey(stageId);
			}

			/// <summary>
			/// Keyed by stage_id, so a stage with the same id replaces the cached one. A null stage
			/// is ignored.
			/// </summary>
			public void AssignStageData(StageData stageData) {
				if(stageData != null) {
					StageDatas[stageData.stage_id] = stageData;
				}
			}

			/// <summary>
			/// A null argument clears QuestData but keeps BossDatas. The boss table is also kept
			/// when the new data has no boss_data. For duplicate boss ids the last entry wins.
			/// </summary>
			public void AssignQuestData(ResNotifyStageQuestStart data) {
				QuestData = data;
				if(QuestData != null) {
					if(QuestData.boss_data != null) {
						BossDatas = new Dictionary<uint, StageBossData>();
						foreach(StageBossData bossData in QuestData.boss_data) {
							BossDatas[bossData.boss_id] = bossData;
						}
					}
					AssignStageData(data.stage);
				}
			}

			public void AssignReservedRetryData(ResReserveStageQuestStart data) {
				ReservedRetryData = data;
			}

			/// <summary>
			/// A null array keeps the old list. Otherwise the list and the shortest-wait pick are
			/// rebuilt from scratch. For duplicate quest ids the first entry is kept, because
			/// AssignQuestInfo skips existing keys.
			/// </summary>
			public void AssignQuestInfos(StageQuestInfo[] questInfos) {
				if(questInfos == null) { return; }
				QuestInfos   .Clear();
				ShortestRetryWaitInfo = null;
				foreach(StageQuestInfo info in questInfos) {
					AssignQuestInfo(info);
				}
			}

			public void AssignQuestInfo(StageQuestInfo questInfo) {
				if(QuestInfos.ContainsKey(questInfo.quest_id)) { return; }

				QuestInfos[questInfo.quest_id] = questInfo;

				//リトライ可能時間が一番小さいものを探す
				if( (questInfo.retry_wait > 0) && !questInfo.exec_flg)
				{
					if(ShortestRetryWaitInfo == null) {
						ShortestRetryWaitInfo = questInfo;
					}
					else {
						if(ShortestRetryWaitInfo.retry_wait > questInfo.retry_wait) {
							ShortestRetryWaitInfo = questInfo;
						}
					}
				}
			}

			public void AssignQuestResult(ResNotifyStageQuestEnd data) {
				QuestResult = data;
			}

			/// <summary>
			/// Example: with a shortest retry_wait of 3, the list is due again once 180 seconds
			/// have passed since ChallengeQuestListUpdateTime. Otherwise it is due after
			/// master_tap_interval seconds.
			/// </summary>
			public bool IsNeedChallengeQuestListUpdate() {
				if(ChallengeQuestListUpdateFlag) { return true; }

				TimeSpan ts = DateTime.Now - ChallengeQuestListUpdateTime;
				// A clock that moved backwards gives a negative span, which is treated as 0
				// elapsed seconds.
				uint eplasedSeconds	= (ts.TotalSeconds<=0) ? 0 : (uint)ts.TotalSeconds;

				//現時点で最もクエスト出現時間（リトライのWait時間）が近い場合
				if(ShortestRetryWaitInfo != null && (ShortestRetryWaitInfo.retry_wait*60 <= eplasedSeconds)) {
					return true;
				}

				if(eplasedSeconds >= GameWork.SystemData.master_tap_interval) { return true; }

				return false;
			}

			public void ClearReservedRetryData() {
				ReservedRetryId = 0;
				ReservedRetryData = null;
			}

			public ResNotifyStageQuestStart QuestData {
				get;
				set;
			}

			public Dictionary<uint, StageData> StageDatas {
				get;
				set;
			}


			/// <summary>
			/// A value of 0 means no quest is running. IsBattleMode and the condition handlers
			/// depend on this.
			/// </summary>
			public uint QuestId {
				get;
				set;
			}

			public uint OldStageId {
				get;
				set;
			}

			public uint CurrentStageId {
				get;
				set;
			}


			public STAGE_QUEST_ACTION EndResult {
				get;
				set;
			}

			/// <summary>
			/// Quest id whose cancel still has to be sent, or 0 for none. It is consumed by Awake.
			/// </summary>
			public uint ReservedCancelId {
				get;
				set;
			}

			public bool BossExistsOnFloor {
				get;
				set;
			}

			public uint ReservedRetryId {
				get;
				set;
			}

			public ResReserveStageQuestStart ReservedRetryData {
				get;
				set;
			}

			/// <summary>
			/// A value of 0 means the player is on their own stage, which is what
			/// IsEnterVisitorStage tests.
			/// </summary>
			public uint VisitorStageId {
				get;
				set;
			}

			public bool IsSyncLocalAndServer {
				get;
				set;
			}

			/// <summary>
			/// When true, Awake returns at once. AbortBattle clears it.
			/// </summary>
			public bool SkipAwake {
				get;
				set;
			}

			public Dictionary<uint	, StageQuestInfo>	QuestInfos {
				get;
				set;
			}

			public Dictionary<uint, StageBossData>	BossDatas {
				get;
				set;
			}

			public ResNotifyStageQuestEnd QuestResult {
				get;
				set;
			}

			public bool InitializedTime {
				get; set;
			}
			public uint QuestRemainTime {
				get; set;
			}
			public DateTime QuestSettingTime {
				get; set;
			}

			public DateTime ChallengeQuestListUpdateTime {
				get; set;
			}
			public bool ChallengeQuestListUpdateFlag {
				get; set;
			}
			public StageQuestInfo ShortestRetryWaitInfo {
				get; set;
			}
		}

		#endregion	//SharedData

		#region Interpolator

		/// <summary>
		/// Computes a 0..1 blend for the current stage from its customer count, lifted by a rate
		/// while a boss battle runs.
		/// </summary>
		public class Interpolator {
			private readonly	Manager	m_manager;
			private float		m_stageLerpT;
			private bool		m_isBossMode;

			public Interpolator(Manager manager) {
				m_manager = manager;

				Init();
			}

			/// <summary>
			/// ステージパワーの補間変数を計算
			/// </summary>
			public void CalcLerpT() {
				// The blend is computed only after a stage change (old and current stage ids
				// differ) while the blend is below 1. Otherwise it resets to 0. The current stage
				// data must be cached, because GetCurrentStageData can return null.
				if(m_manager.OldStageId != SharedData.Instance.CurrentStageId && m_stageLerpT < 1.0f) {
					StageData data = m_manager.GetCurrentStageData();
					uint powerStart = data.power_start;
					uint powerNum = data.power_num;
					uint power = (uint)m_manager.NumCustomersOfStage;
					if(power <= powerStart) {
						m_stageLerpT = 0.0f;
					}
					else if(power >= powerNum) {
						m_stageLerpT = 1.0f;
					}
					else {
						// This branch runs only when power_start < power < power_num, so range is
						// at least 1 and the division is safe. Example: start 10, num 30, power 20
						// gives 0.5.
						uint range = powerNum - powerStart;
						float lerpT = (float)(power - powerStart) / (float)range;
						if(lerpT > 1.0f) lerpT = 1.0f;
						m_stageLerpT = lerpT;
					}

					if(m_isBossMode) {
						// The blend is raised toward 1 by power_rate divided by 10000. Example: a
						// rate of 2000 turns 0.5 into 0.5 × 0.8 + 0.2 = 0.6.
						float bossRate = (float)data.power_rate/10000.0f;
						m_stageLerpT = m_stageLerpT * (1.0f - bossRate) + bossRate;
					}
				}
				else {
					m_stageLerpT = 0.0f;
				}
			}

			public void Init() {
				m_stageLerpT				= 0.0f;
				m_isBossMode				= false;
			}

			public void StartBossBattle() {
				m_isBossMode		= true;
				CalcLerpT();
			}

			public void EndBossBattle() {
				m_isBossMode		= false;
			}

			public float StageLerpT {
				get {
					//通常時にデータステージ値を返すことが無くなった
					return 1f;
				}
			}
		}

		#endregion	//Interpolator

		#region Cond

		/// <summary>
		/// Lifecycle of a quest clear condition: Init, then OnActive (which subscribes to
		/// ActionResponse), Update every frame, OnInactive (which unsubscribes), and Term.
		/// Subclasses count game actions in ActionResponse and report progress against
		/// GetMaxProgress.
		/// </summary>
		public abstract class CondBase {
			protected abstract void		ActionResponse			(ACTION action, object arg);
			protected abstract void		InitImpl				();
			protected abstract void		TermImpl				();
			protected abstract void		OnActiveImpl			(Boss boss);
			protected abstract void		OnInactiveImpl			(Boss boss);
			protected abstract void		SerializeImpl			(BinaryWriter bw, int dataVer);
			protected abstract void		DeserializeImpl			(BinaryReader br, int dataVer);
			public    abstract string	GetSummary				();
			public    abstract uint		GetMaxProgress			();
			protected abstract uint		GetCurrentProgressImpl	();
			/// <summary>
			/// CLEAR reports the maximum, INACTIVE reports 0, and ACTIVE or FAIL report the
			/// subclass count, always capped at the maximum. Example: max 3 with a count of 5 gives
			/// 3.
			/// </summary>
			public virtual uint		GetCurrentProgress		() {
				uint current = 0;
				if(State == STATE.CLEAR) {
					current = GetMaxProgress();
				}
				else if(State == STATE.INACTIVE) {
					current = 0;
				}
				else {
					current = GetCurrentProgressImpl();
				}
				uint max = GetMaxProgress();
				return (current <= max) ? current : max;
			}
			public virtual bool		KeepProgressAfterRetry	() { return true; }
			public virtual bool		NeedBoss				{ get { return false; } }
			public StageQuestClearCond Cond { get; protected set; }
			public uint							UniqueId		{ get; protected set; }
			public STATE						State			{ get; protected set; }
			public bool							Goal			{ get; protected set; }
			public bool							ReqCustomer		{ get; protected set; }
			public bool							IsDoneJudge		{ get; protected set; }

			public List<CondBase>					Prevs			{ get; protected set; }
			public List<CondBase>					Nexts			{ get; protected set; }
			/// <summary>
			/// Neighbour ids read by Deserialize. PostDeserialize turns them into object
			/// references.
			/// </summary>
			private List<uint>						m_prevIds;
			private List<uint>						m_nextIds;
			public CondBase() {
				Prevs = new List<CondBase>();
				Nexts = new List<CondBase>();
			}

			/// <summary>
			/// Goal, Prevs and Nexts are not set here. BuildDependency sets them after all
			/// conditions have been created.
			/// </summary>
			public void Init(uint uniqueId, StageQuestClearCond cond) {
				Cond				= cond;
				UniqueId			= uniqueId;
				State				= STATE.INACTIVE;
				ReqCustomer			= true;
				IsDoneJudge			= false;
				InitImpl();
			}

			public void Term() {
				TermImpl();
			}

			/// <summary>
			/// Calling OnActive twice without OnInactive subscribes the handler twice, so each
			/// action would be counted twice.
			/// </summary>
			public void OnActive(Manager manager, Boss boss) {
				manager.ActionResponse	+= ActionResponse;
				State					= STATE.ACTIVE;
				ReqCustomer				= true;
				IsDoneJudge				= false;
				OnActiveImpl(boss);
			}

			public void OnInactive(Manager manager, Boss boss) {
				OnInactiveImpl(boss);
				manager.ActionResponse	-= ActionResponse;
			}

			/// <summary>
			/// Default completion: the condition becomes CLEAR once its count reaches the maximum,
			/// even from FAIL. A maximum of 0 clears on the first update.
			/// </summary>
			protected virtual void UpdateImpl(Boss boss) {
				if(State != STATE.CLEAR && GetCurrentProgressImpl() >= GetMaxProgress()) {
					State = STATE.CLEAR;
				}
			}

			public void Update(Boss boss) {
				UpdateImpl(boss);
			}

			/// <summary>
			/// The condition type is written first so DeserializeEntryPoint can create the right
			/// subclass before reading the rest.
			/// </summary>
			public static void SerializeEntryPoint(BinaryWriter bw, int dataVer, CondBase instance) {
				bw.Write((int)instance.Cond.condition);

				instance.Serialize(bw, dataVer);
			}

			/// <summary>
			/// Returns null for a condition type that GetInstance does not know.
			/// </summary>
			public static CondBase DeserializeEntryPoint(BinaryReader br, int dataVer) {
				SRAGE_QUEST_CONDITION cond = (SRAGE_QUEST_CONDITION)br.ReadInt32();

				CondBase instance = GetInstance(cond);
				if(instance != null) {
					instance.Deserialize(br, dataVer);
				}

				return instance;
			}

			/// <summary>
			/// Layout: clear condition, id, state, three flags, the count and ids of the previous
			/// conditions, the count and ids of the next conditions, then the subclass fields.
			/// Deserialize reads the same order.
			/// </summary>
			public void Serialize(BinaryWriter bw, int dataVer) {
				Util.SerializeClearCond(bw, dataVer, Cond);
				bw.Write(UniqueId);
				bw.Write((int)State);
				bw.Write(Goal);
				bw.Write(ReqCustomer);
				bw.Write(IsDoneJudge);
				if(Prevs != null && Prevs.Count > 0) {
					bw.Write(Prevs.Count);
					foreach(var entry in Prevs) {
						bw.Write(entry.UniqueId);
					}
				}
				else {
					bw.Write(0);
				}
				if(Nexts != null && Nexts.Count > 0) {
					bw.Write(Nexts.Count);
					foreach(var entry in Nexts) {
						bw.Write(entry.UniqueId);
					}
				}
				else {
					bw.Write(0);
				}

				SerializeImpl(bw, dataVer);
			}

			/// <summary>
			/// Neighbours are read only as ids. PostDeserialize must run once every condition of
			/// the quest has been loaded.
			/// </summary>
			public void Deserialize(BinaryReader br, int dataVer) {
				Cond = Util.DeserializeClearCond(br, dataVer);

				UniqueId							= br.ReadUInt32();
				State								= (STATE)br.ReadInt32();
				Goal								= br.ReadBoolean();
				ReqCustomer							= br.ReadBoolean();
				IsDoneJudge							= br.ReadBoolean();
				int prevCount						= br.ReadInt32();
				m_prevIds							= new List<uint>();
				for(int i = 0; i < prevCount; ++i) {
					m_prevIds.Add(br.ReadUInt32());
				}
				int nextCount						= br.ReadInt32();
				m_nextIds							= new List<uint>();
				for(int i = 0; i < nextCount; ++i) {
					m_nextIds.Add(br.ReadUInt32());
				}

				DeserializeImpl(br, dataVer);
			}

			/// <summary>
			/// An id with no matching condition is logged and skipped, so the list can be shorter
			/// than the saved count.
			/// </summary>
			public void PostDeserialize(List<CondBase> allConds) {
				Prevs = new List<CondBase>();
				foreach(uint prevId in m_prevIds) {
					CondBase instance = Find(allConds, prevId);
					if(instance != null) {
						Prevs.Add(instance);
					}
					else {
						DebugUtil.LogError("prev instance must be not null");
					}
				}
				Nexts = new List<CondBase>();
				foreach(uint nextId in m_nextIds) {
					CondBase instance = Find(allConds, nextId);
					if(instance != null) {
						Nexts.Add(instance);
					}
					else {
						DebugUtil.LogError("next instance must be not null");
					}
				}
			}

			/// <summary>
			/// Each condition's UniqueId is its index in cond_data. Entries of unknown type are
			/// skipped, so the ids can have gaps.
			/// </summary>
			public static List<CondBase> GetInstances(Manager manager, Boss boss, ResNotifyStageQuestStart questData) {
				List<CondBase> instances = new List<CondBase>();

				//クリア条件＆ご褒美情報
				if(questData.cond_nums>0){
					for(uint i=0; i<questData.cond_data.Length; ++i) {
						StageQuestClearCond cond = questData.cond_data[i];
						CondBase instance = GetInstance(cond.condition);
						if(instance != null) {
							instance.Init(i, cond);
							instances.Add(instance);
						}
					}
				}

				// Only bits below cond_nums are examined when the links are built.
				BuildDependency(instances, questData.cond_nums);

				return instances;
			}

			/// <summary>
			/// Returns every condition whose prerequisites are all CLEAR. A condition with no
			/// prerequisites is always included, even if it is already CLEAR or FAIL.
			/// </summary>
			public static List<CondBase> GetActiveInstances(List<CondBase> src) {
				List<CondBase> dst = new List<CondBase>();

				foreach(CondBase instance in src) {
					bool validActivePrev = true;
					foreach(CondBase prevInstance in instance.Prevs) {
						validActivePrev &= (prevInstance.State == STATE.CLEAR);
					}
					if(validActivePrev) {
						dst.Add(instance);
					}
				}

				return dst;
			}

			private static CondBase GetInstance(SRAGE_QUEST_CONDITION condition) {
				CondBase instance = null;
				switch(condition) {
					case SRAGE_QUEST_CONDITION.SQ_COND_BOSS_SATISFY:		instance = new CondBossSatisfy	();	break;
					case SRAGE_QUEST_CONDITION.SQ_COND_BOSS_EAT_RECIPE:		instance = new CondBossEatRecipe();	break;
					case SRAGE_QUEST_CONDITION.SQ_COND_BOSS_EAT_SUB_GENRE:	instance = new CondBossEatSubGenre();	break;
					case SRAGE_QUEST_CONDITION.SQ_COND_RESTAURANT_FAME:		instance = new CondRestaurantFame();break;
					case SRAGE_QUEST_CONDITION.SQ_COND_NPC_SATISFY:			instance = new CondNpcSatisfy	();	break;
					case SRAGE_QUEST_CONDITION.SQ_COND_SERVICE_COUNT:		instance = new CondServiceCount	();	break;
					case SRAGE_QUEST_CONDITION.SQ_COND_RECIPE_COUNT:		instance = new CondRecipeCount	  ();	break;
					case SRAGE_QUEST_CONDITION.SQ_COND_RECIPE_COUNT_SATISFY:instance = new CondRecipeCountSatisfy(); break;
					default: if(condition!=0)DebugUtil.LogError("Invalide condition: " + condition); break;
				}
				return instance;
			}

			/// <summary>
			/// Bit j of validate_flg names condition j as a prerequisite, and a condition's own bit
			/// marks it as a goal. Example: condition 2 with flag 5 (binary 101) depends on
			/// condition 0 and is a goal.
			/// </summary>
			private static void BuildDependency(List<CondBase> instances, uint maxQuniqueId) {
				foreach(CondBase instance in instances) {
					instance.Prevs.Clear();
					instance.Nexts.Clear();
				}

				for(int i = 0, imax = instances.Count; i < imax; ++i) {
					for(uint j = 0; j < maxQuniqueId; ++j) {
						// The shift is done on a 32-bit int, so only ids 0 to 31 can be expressed.
						if((instances[i].Cond.validate_flg & (1 << (int)j)) != 0) {
							if(instances[i].UniqueId == j) {
								instances[i].Goal = true;
							}
							else {
								CondBase instance = Find(instances, j);
								if(instance != null) {
									instances[i].Prevs.Add(instance);
									instance.Nexts.Add(instances[i]);
								}
								else {
									DebugUtil.LogError("Not found UniqueId: " + j);
								}
							}
						}
					}
				}
			}

			/// <summary>
			/// Linear search by UniqueId. Returns null when no entry matches.
			/// </summary>
			public static CondBase Find(List<CondBase> src, uint uniqueId) {
				foreach(CondBase entry in src) {
					if(entry.UniqueId == uniqueId) {
						return entry;
					}
				}
				return null;
			}

			public static CondBase Find(HashSet<CondBase> src, uint uniqueId) {
				foreach(CondBase entry in src) {
					if(entry.UniqueId == uniqueId) {
						return entry;
					}
				}
				return null;
			}

			/// <summary>
			/// Equality uses UniqueId only, so conditions from different quests with the same index
			/// compare equal. Passing a non-CondBase object throws InvalidCastException.
			/// </summary>
			public override bool Equals(object obj) {
				if(obj == null) { return false; }
				CondBase src    = (CondBase)obj;
				return (UniqueId == src.UniqueId);
			}

			public override int GetHashCode() {
				return (int)UniqueId;
			}

			/// <summary>
			/// The int overload of Random.Range excludes its maximum, so the tip index is 1 to 9.
			/// An unknown condition type yields an empty string.
			/// </summary>
			public string GetCondTips() {
				int tipsIndex = UnityEngine.Random.Range(1, 10);
				TextRes09.SHEET sheet = TextRes09.SHEET.TIPS_SQ_COND_BOSS_SATISFY;
				switch(Cond.condition) {
					case SRAGE_QUEST_CONDITION.SQ_COND_BOSS_SATISFY:			sheet = TextRes09.SHEET.TIPS_SQ_COND_BOSS_SATISFY;			break;
					case SRAGE_QUEST_CONDITION.SQ_COND_BOSS_EAT_RECIPE:			sheet = TextRes09.SHEET.TIPS_SQ_COND_BOSS_EAT_RECIPE;		break;
					case SRAGE_QUEST_CONDITION.SQ_COND_BOSS_EAT_SUB_GENRE:		sheet = TextRes09.SHEET.TIPS_SQ_COND_BOSS_EAT_SUB_GENRE;	break;
					case SRAGE_QUEST_CONDITION.SQ_COND_RESTAURANT_FAME:			sheet = TextRes09.SHEET.TIPS_SQ_COND_RESTAURANT_FAME;		break;
					case SRAGE_QUEST_CONDITION.SQ_COND_NPC_SATISFY:				sheet = TextRes09.SHEET.TIPS_SQ_COND_NPC_SATISFY;			break;
					case SRAGE_QUEST_CONDITION.SQ_COND_SERVICE_COUNT:			sheet = TextRes09.SHEET.TIPS_SQ_COND_SERVICE_COUNT;			break;
					case SRAGE_QUEST_CONDITION.SQ_COND_RECIPE_COUNT:			sheet = TextRes09.SHEET.TIPS_SQ_COND_RECIPE_COUNT;			break;
					case SRAGE_QUEST_CONDITION.SQ_COND_RECIPE_COUNT_SATISFY:	sheet = TextRes09.SHEET.TIPS_SQ_COND_RECIPE_COUNT_SATISFY;	break;
					default:
						DebugUtil.LogError("invalid condition: " + Cond.condition);
						return string.Empty;
				}
				return TextResource.GetTipsText((int)sheet, tipsIndex);
			}

			/// <summary>
			/// Example: progress 2 of 3 gives 0.666, which truncates to 66. A maximum of 0 returns
			/// 0, avoiding a division by zero.
			/// </summary>
			public uint GetProgressPercent() {
				if(GetMaxProgress() == 0) {
					return 0;
				}
				float percent	= (float)GetCurrentProgress()/(float)GetMaxProgress();
				return (uint)Mathf.Min(100, (int)(percent * 100));
			}

			/// <summary>
			/// Averages the integer percentages, so 100 and 33 give 66. When every condition is
			/// CLEAR the result is 100, and an empty list gives 0.
			/// </summary>
			public static uint GetProgressPercent(List<CondBase> conds) {
				if(conds.Count == 0) {
					return 0;
				}
				uint       progress_sum =   0;
				bool       all_clear    =true;
				foreach(var cond in conds) {
					progress_sum += cond.GetProgressPercent();
					all_clear    &= (cond.State == CondBase.STATE.CLEAR);
				}
				if(all_clear) {
					return 100;	// 内部処理によって少数がゴミを含むことがあるので補正
				}
				uint       percent      = progress_sum / (uint)conds.Count;
				return (uint)Mathf.Min(100, (int)percent);
			}

			/// <summary>
			/// Searches the given conditions and everything reachable through Nexts for a goal that
			/// is still INACTIVE or ACTIVE. The links must not form a cycle, or the recursion never
			/// ends.
			/// </summary>
			public static bool ValidGoalCondExists(List<CondBase> conds) {
				foreach(var cond in conds) {
					if(cond.State == STATE.INACTIVE || cond.State == STATE.ACTIVE) {
						if(cond.Goal) {
							return true;
						}
					}
					if(ValidGoalCondExists(cond.Nexts)) {
						return true;
					}
				}
				return false;
			}


			public static bool ClearedCondExists(List<CondBase> conds) {
				foreach(var cond in conds) {
					if(cond.State == STATE.CLEAR) {
						return true;
					}
				}
				return false;
			}

			/// <summary>
			/// The base default is true. All boss conditions override it to false.
			/// </summary>
			public static bool KeepProgressAfterRetryCondExists(List<CondBase> conds) {
				foreach(var cond in conds) {
					if(cond.KeepProgressAfterRetry()) {
						return true;
					}
				}
				return false;
			}

			public enum STATE {
				INACTIVE,
				ACTIVE,
				CLEAR,
				FAIL
			}
		}

		//============================================================

		public class CondBossEatRecipe : CondBase {
			protected uint  m_bossId;
			protected uint  m_numEats;

			public CondBossEatRecipe() {}

			public override bool NeedBoss {get{return true;}}

			protected override void InitImpl		() {
			}
			protected override void TermImpl		() {
			}
			/// <summary>
			/// The boss id is registered with the Boss so it can appear. The eat count is not reset
			/// here.
			/// </summary>
			protected override void OnActiveImpl	(Boss boss) {
				m_bossId    = Cond.param00;
				boss.AddNextBossId(m_bossId);
			}
			protected override void OnInactiveImpl	(Boss boss) {
			}
			protected override void SerializeImpl	(BinaryWriter bw, int dataVer) {
				bw.Write(m_bossId  );
				bw.Write(m_numEats );
			}
			protected override void DeserializeImpl	(BinaryReader br, int dataVer) {
				m_bossId  = br.ReadUInt32();
				m_numEats = br.ReadUInt32();
			}
			public override string GetSummary() {
				string  text = TextResource.GetText(786453);
				return string.Format(text, TextResource.GetBossName(( int )Cond.param00), TextResource.GetRecipeName(( int )Cond.param01));
			}
			public override uint GetMaxProgress() {
				return Cond.param02;
			}
			protected override uint GetCurrentProgressImpl() {
				return m_numEats;
			}

			public override bool KeepProgressAfterRetry() {
				return false;
			}
			protected override void ActionResponse(ACTION action, object arg) {
				switch(action) {
					case ACTION.SET_EAT_INFO: {
						SetEatInfoParam param = (SetEatInfoParam)arg;
						if(param.info.challengeQuestId == Manager.Instance.CurrentQuestId) { // 挑戦中
							if(param.info.bossId == m_bossId) { // 指定IDだ
								if(param.recipeInfo.id == (int)Cond.param01) { // 指定メニューだ
									++m_numEats;
								}
							}
						}
						break;
					}
					case ACTION.SET_BOSS_RESULT: {
						SetBossResultParam param = (SetBossResultParam)arg;
						if(param.info.challengeQuestId == Manager.Instance.CurrentQuestId) { // 挑戦中
							if(param.info.bossId == m_bossId) { // 指定IDだ
								// A condition that is already CLEAR stays CLEAR when the boss
								// result arrives.
								if(State != STATE.CLEAR) { // 未クリアだ
									State = STATE.FAIL; // 達成不能となりました。
								}
							}
						}
						break;
					}
					case ACTION.TAKE_CUSTOMER: {
						CustomerInfo info = (CustomerInfo)arg;
						// This step does not check the quest id: any customer with this boss id
						// clears ReqCustomer.
						if(info.bossId == m_bossId) {
							ReqCustomer = false;
						}
						break;
					}
				}
			}
		}

		//============================================================

		public class CondBossEatSubGenre : CondBase {
			protected uint  m_bossId;
			protected uint  m_numEats;

			public CondBossEatSubGenre() {}

			public override bool NeedBoss {get{return true;}}

			protected override void InitImpl		() {
			}
			protected override void TermImpl		() {
			}
			protected override void OnActiveImpl	(Boss boss) {
				m_bossId    = Cond.param00;
				boss.AddNextBossId(m_bossId);
			}
			protected override void OnInactiveImpl	(Boss boss) {
			}
			protected override void SerializeImpl	(BinaryWriter bw, int dataVer) {
				bw.Write(m_bossId  );
				bw.Write(m_numEats );
			}
			protected override void DeserializeImpl	(BinaryReader br, int dataVer) {
				m_bossId  = br.ReadUInt32();
				m_numEats = br.ReadUInt32();
			}
			public override string GetSummary() {
				string  text = TextResource.GetText(786454);
				return string.Format(text, TextResource.GetBossName(( int )Cond.param00), TextResource.GetSubgenreName(( int )Cond.param01));
			}
			public override uint GetMaxProgress() {
				return Cond.param02;
			}
			protected override uint GetCurrentProgressImpl() {
				return m_numEats;
			}

			public override bool KeepProgressAfterRetry() {
				return false;
			}
			protected override void ActionResponse(ACTION action, object arg) {
				switch(action) {
					case ACTION.SET_EAT_INFO: {
						SetEatInfoParam param = (SetEatInfoParam)arg;
						if(param.info.challengeQuestId == Manager.Instance.CurrentQuestId) { // 挑戦中
							if(param.info.bossId == m_bossId) { // 指定IDだ
								if(param.recipeInfo.sub_genre == (int)Cond.param01) { // 指定メニューだ
									++m_numEats;
								}
							}
						}
						break;
					}
					case ACTION.SET_BOSS_RESULT: {
						SetBossResultParam param = (SetBossResultParam)arg;
						if(param.info.challengeQuestId == Manager.Instance.CurrentQuestId) { // 挑戦中
							if(param.info.bossId == m_bossId) { // 指定IDだ
								if(State != STATE.CLEAR) { // 未クリアだ
									State = STATE.FAIL; // 達成不能となりました。
								}
							}
						}
						break;
					}
					case ACTION.TAKE_CUSTOMER: {
						CustomerInfo info = (CustomerInfo)arg;
						if(info.bossId == m_bossId) {
							ReqCustomer = false;
						}
						break;
					}
				}
			}
		}

		//============================================================

		public class CondBossSatisfy : CondBase {
			protected const uint	TO_UINT_FACTOR	= 100;
			protected const float	MAX_PROGRESS	= 1.0f;
			protected uint			m_bossId;
			protected bool			m_isActivated;
			protected uint			m_satisfaction;
			protected float			m_progress;
			protected bool			m_receiptAddNextBossId;

			public CondBossSatisfy() {}

			public override bool NeedBoss {get{return true;}}
			protected override void InitImpl		() {
			}
			protected override void TermImpl		() {
			}
			protected override void OnActiveImpl	(Boss boss) {
				// Only boss ids in the tested range can be swapped for a random idol variant. The
				// chance is the user's rate divided by 10000.
				if(Cond.param00 / 100000 == 6) {
					float fIdolComeAsBoss = UserData.GetIdolComeAsBossRate() / 10000.0f;
					if (UnityEngine.Random.Range (0.0f, 1.0f) < fIdolComeAsBoss)
					{//確率で アイドルの客特殊条件へ

						// Example: param00 600125 has group digit 5 and base 600120. With idols 1
						// to 4 and mask 6 (idols 1 and 2 cleared), the candidates are 3 and 4, so
						// picking 4 gives boss id 600124.
						uint nEventGroup = Cond.param00 % 10;
						uint nSpecialCondBase = Cond.param00 - nEventGroup;// イベントの先頭

						List<uint> lsIdolIDs = new List<uint>();
						// The current quest's info must be cached, because GetCurrentQuestInfo can
						// return null here.
						int nIdolIds = Manager.Instance.GetCurrentQuestInfo().m_nTodayClearIdols;// 今日のボスでクリアしているidol達
						for (var fIdolID = 1; fIdolID < IdolWork.IdolNum + 1;fIdolID++)
						{
							// Bit n of the mask stands for idol n. Bit 0 is never tested.
							if ((nIdolIds & (1 << fIdolID)) == 0)
							{// クリア済み以外
								lsIdolIDs.Add((uint)fIdolID);
							}
						}
						if (lsIdolIDs.Count > 0)
						{
							// ランダムに抽出する
							uint fSelectIdolID = RandomUtil.RandomElement< uint >(lsIdolIDs);
							m_bossId = nSpecialCondBase + fSelectIdolID;

							// アイドルIDセット
							Manager.Instance.SetRandomComeIdolId(fSelectIdolID);
						}
						else
						{
							m_bossId = nSpecialCondBase;
						}
					}
					else
					{
						m_bossId    = Cond.param00;
					}
				}
				else
				{
					m_bossId    = Cond.param00;
				}
				m_satisfaction = 0;
				m_progress = 0;
				// No customer is requested until the Boss accepts the boss id in UpdateImpl.
				ReqCustomer = false;
				m_receiptAddNextBossId = false;
			}
			protected override void OnInactiveImpl	(Boss boss) {
			}
			/// <summary>
			/// Retries AddNextBossId every frame until the Boss accepts it. This override does not
			/// call the base, so a progress of 100 never clears the condition by itself.
			/// </summary>
			protected override void UpdateImpl		(Boss boss) {
				if (!m_receiptAddNextBossId) {
					if (boss.AddNextBossId (m_bossId)) {
						m_receiptAddNextBossId = true;
						ReqCustomer = true;
					}
				}
			}
			/// <summary>
			/// Only the boss id and the activated flag are saved. Satisfaction, progress and the
			/// acceptance flag are not restored by DeserializeImpl.
			/// </summary>
			protected override void SerializeImpl	(BinaryWriter bw, int dataVer) {
				bw.Write(m_bossId);
				bw.Write(m_isActivated);
			}
			protected override void DeserializeImpl	(BinaryReader br, int dataVer) {
				m_bossId						= br.ReadUInt32();
				m_isActivated					= br.ReadBoolean();
			}
			/// <summary>
			/// For ids in the tested range the real boss name stays hidden behind a placeholder
			/// text until that boss customer has been taken.
			/// </summary>
			public override string GetSummary	() {
				string  text = TextResource.GetText(786452);
				if(Cond.param00 / 100000 == 6) {
					if(m_isActivated) {
						return string.Format(text, TextResource.GetBossName(( int )m_bossId));
					}
					else {
						return string.Format(text, TextResource.GetText(786472));
					}
				}
				else {
					return string.Format(text, TextResource.GetBossName(( int )Cond.param00));
				}
			}
			public override uint		GetMaxProgress			() {
				return TO_UINT_FACTOR;
			}
			/// <summary>
			/// The progress is clamped to 0..1 and the cast truncates, so 0.999 gives 99.
			/// </summary>
			protected override uint		GetCurrentProgressImpl	() {
				return (uint)(m_progress*100);
			}
			public override bool		KeepProgressAfterRetry	() {
				return false;
			}

			protected bool IsSucceed() {
				return (m_satisfaction >= Cond.param01);
			}

			protected override void ActionResponse(ACTION action, object arg) {
				switch(action) {
					case ACTION.SET_EAT_INFO: {
						SetEatInfoParam param = (SetEatInfoParam)arg;
						if(param.info.challengeQuestId == Manager.Instance.CurrentQuestId) { // 挑戦中
							if(param.info.bossId == m_bossId) { // 指定IDだ
								m_progress = Mathf.Clamp(param.progress, 0.0f, 1.0f);
							}
						}
						break;
					}
					// An eat result only stores the satisfaction and marks the judgement done on
					// success. The state is decided at SET_BOSS_RESULT.
					case ACTION.SET_EAT_RESULT: {
						SetEatResultParam param = (SetEatResultParam)arg;
						if(param.info.challengeQuestId == Manager.Instance.CurrentQuestId) { // 挑戦中
							if(param.info.bossId == m_bossId) { // 指定IDだ
								m_satisfaction = param.satisfaction; // 本音の満足度取得
								if(IsSucceed()) {
									IsDoneJudge = true;
								}
							}
						}
						break;
					}
					case ACTION.SET_BOSS_RESULT: {
						SetBossResultParam param = (SetBossResultParam)arg;
						if(param.info.challengeQuestId == Manager.Instance.CurrentQuestId) { // 挑戦中
							if(param.info.bossId == m_bossId) { // 指定IDだ
								State = (IsSucceed()) ? STATE.CLEAR : STATE.FAIL; // 本音の満足度により成否を決定
							}
						}
						break;
					}
					case ACTION.TAKE_CUSTOMER: {
						// Customers taken before the Boss accepted the id are ignored.
						if (m_receiptAddNextBossId) {
							CustomerInfo info = (CustomerInfo)arg;
							if(info.bossId == m_bossId) {
								ReqCustomer = false;
								m_isActivated = true;
							}
						}
						break;
					}
				}
			}
		}

		//============================================================

		public class CondNpcSatisfy : CondBase {
			protected uint	m_numCustomers;

			public CondNpcSatisfy() {}

			public override bool NeedBoss {get{return false;}}
			protected override void InitImpl		() {
			}
			protected override void TermImpl		() {
			}
			protected override void OnActiveImpl	(Boss boss) {
			}
			protected override void OnInactiveImpl	(Boss boss) {
			}
			protected override void SerializeImpl	(BinaryWriter bw, int dataVer) {
				bw.Write(m_numCustomers);
			}
			protected override void DeserializeImpl	(BinaryReader br, int dataVer) {
				m_numCustomers = br.ReadUInt32();
			}
			public override string GetSummary() {
				return TextResource.GetText(786456);
			}
			public override uint		GetMaxProgress			() {
				return Cond.param00;
			}
			protected override uint		GetCurrentProgressImpl	() {
				return m_numCustomers;
			}
			protected override void ActionResponse(ACTION action, object arg) {
				switch(action) {
					case ACTION.SET_EAT_RESULT: {
						SetEatResultParam param = (SetEatResultParam)arg;
						if(param.info.challengeQuestId == Manager.Instance.CurrentQuestId) { // 挑戦中
							if(param.satisfaction >= Cond.param01) {
								++m_numCustomers;
							}
						}
						break;
					}
				}
			}
		}

		//============================================================

		public class CondServiceCount : CondBase {
			private uint m_numCustomers;

			public CondServiceCount() {}

			public override bool NeedBoss {get{return false;}}
			protected override void InitImpl		() {
			}
			protected override void TermImpl		() {
			}
			protected override void OnActiveImpl	(Boss boss) {
			}
			protected override void OnInactiveImpl	(Boss boss) {
			}
			protected override void SerializeImpl	(BinaryWriter bw, int dataVer) {
				bw.Write(m_numCustomers);
			}
			protected override void DeserializeImpl	(BinaryReader br, int dataVer) {
				m_numCustomers = br.ReadUInt32();
			}
			public override string GetSummary() {
				return TextResource.GetText(786457);
			}
			public override uint GetMaxProgress() {
				return Cond.param00;
			}
			protected override uint GetCurrentProgressImpl() {
				return m_numCustomers;
			}
			protected override void ActionResponse(ACTION action, object arg) {
				switch(action) {
					case ACTION.SET_EAT_RESULT: {
						SetEatResultParam param = (SetEatResultParam)arg;
						if(param.info.challengeQuestId == Manager.Instance.CurrentQuestId) {
							++m_numCustomers;
						}
						break;
					}
				}
			}
		}

		//============================================================

		public class CondRecipeCount : CondBase {
			private uint m_numEats;

			public CondRecipeCount() {}

			public override bool NeedBoss {get{return false;}}
			protected override void InitImpl		() {
			}
			protected override void TermImpl		() {
			}
			protected override void OnActiveImpl	(Boss boss) {
			}
			protected override void OnInactiveImpl	(Boss boss) {
			}
			protected override void SerializeImpl	(BinaryWriter bw, int dataVer) {
				bw.Write(m_numEats);
			}
			protected override void DeserializeImpl	(BinaryReader br, int dataVer) {
				m_numEats = br.ReadUInt32();
			}
			public override string GetSummary() {
				string  text = TextResource.GetText(786458);
				return string.Format(text, TextResource.GetRecipeName((int)Cond.param00));
			}
			public override uint		GetMaxProgress			() {
				return Cond.param01;
			}
			protected override uint		GetCurrentProgressImpl	() {
				return m_numEats;
			}
			protected override void ActionResponse(ACTION action, object arg) {
				switch(action) {
					case ACTION.SET_EAT_INFO: {
						SetEatInfoParam param = (SetEatInfoParam)arg;
						if(param.info.challengeQuestId == Manager.Instance.CurrentQuestId) {
							if(param.recipeInfo.id == Cond.param00) {
								++m_numEats;
							}
						}
						break;
					}
				}
			}
		}

		//============================================================
		public class CondRecipeCountSatisfy : CondBase {
			protected uint m_numCustomers;

			public CondRecipeCountSatisfy() {}

			public override bool NeedBoss {get{return false;}}
			protected override void InitImpl		() {
			}
			protected override void TermImpl		() {
			}
			protected override void OnActiveImpl	(Boss boss) {
			}
			protected override void OnInactiveImpl	(Boss boss) {
			}
			protected override void SerializeImpl	(BinaryWriter bw, int dataVer) {
				bw.Write(m_numCustomers);
			}
			protected override void DeserializeImpl	(BinaryReader br, int dataVer) {
				m_numCustomers = br.ReadUInt32();
			}
			public override string GetSummary() {
				string  text = TextResource.GetText(786459);
				return string.Format(text, TextResource.GetRecipeName(( int )Cond.param00));
			}
			public override uint		GetMaxProgress			() {
				return Cond.param02;
			}
			protected override uint		GetCurrentProgressImpl	() {
				return m_numCustomers;
			}
			protected override void ActionResponse(ACTION action, object arg) {
				switch(action) {
					case ACTION.SET_EAT_RESULT: {
						SetEatResultParam param = (SetEatResultParam)arg;
						if(param.info.challengeQuestId == Manager.Instance.CurrentQuestId) {
							if(param.satisfaction >= Cond.param01) {
								bool find = false;
								foreach(var info in param.recipeInfos) {
									if(info.id == Cond.param00) {
										find = true;
									}
								}
								if(find) {
									++m_numCustomers;
								}
							}
						}
						break;
					}
				}
			}
		}
		//============================================================
		public class CondRestaurantFame : CondBase {
			public CondRestaurantFame() {
			}

			public override bool NeedBoss {get{return false;}}
			protected override void InitImpl		() {
			}
			protected override void TermImpl		() {
			}
			protected override void OnActiveImpl	(Boss boss) {
			}
			protected override void OnInactiveImpl	(Boss boss) {
			}
			protected override void SerializeImpl	(BinaryWriter bw, int dataVer) {
			}
			protected override void DeserializeImpl	(BinaryReader br, int dataVer) {
			}
			public override string GetSummary() {
				return TextResource.GetText(786455);
			}
			public override uint		GetMaxProgress			() {
				return Cond.param00;
			}
			protected override uint		GetCurrentProgressImpl() {
				// Example: a reputation of 4 reports 5, so with param00 5 the condition clears on
				// its next update.
				return (uint)RestaurantWork.Instance.Reputation+1;
			}
			protected override void ActionResponse(ACTION action, object arg) {
			}
		}
		#endregion	//Cond

	}
}
