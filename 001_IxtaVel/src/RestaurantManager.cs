/*
 * Drives the restaurant scene from one MonoBehaviour. Awake caches scene objects and builds the
 * floor layout, floor master and layout editor. The Start coroutine wires the map and panels, then
 * sets started, and the first Update after that launches Init, which logs in, loads data and
 * begins loading the saved layout. Each Update then applies any pending layout, places characters
 * through FadeAndPutCharacter, and runs the floor master and editor while unpaused. A ShopMode
 * field switches between the own shop, visited shops, layout edit and two tutorial modes, and
 * several transitions (returning home, reloading a layout, loading a visited shop) only reset
 * m_firstPut and let Update redo the placement.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class RestaurantManager : MonoBehaviour
{
	/// <summary>
	/// Passed to IsometricMap.Deserialize in Update, but only when the layout save/load flag is
	/// valid; otherwise Update always passes true.
	/// </summary>
	public bool m_isClearDiscardedFoods = true;
	/// <summary>
	/// Read each frame by Update through AutoRecoveryEnabled; while false,
	/// UserData.CheckAutoRecovery is skipped.
	/// </summary>
	private bool m_autoRecoveryEnabled = true;
	private IsometricMap isoMap;
	private CharacterGenerator charaGene;
	private Restaurant.FloorMaster master;
	private Restaurant.FloorLayout layout;
	private Restaurant.VisitorFlow visitor_flow;
	private Restaurant.LayoutEdit edit;
	private InputManager inputManager;
	private UIController uiController;
	private UpperPanel uiUpperPanel;
	private LowerPanel uiLowerPanel;
	private LowerLayoutSaveLoadPanel uiLowerLayoutSaveLoadPanel;
	private CenterLayoutSaveLoadPanel uiCenterLayoutSaveLoadPanel;
	private LowerLayoutBasePanel uiLowerLayoutBasePanel;
	private LowerVisitFriendPanel uiLowerVisitFriendPanel;
	private GameObject informationBar;
	private MenuManager menuManager;
	private SoundPlayer sound;
	/// <summary>
	/// Local time packed by OnApplicationPause on suspend and unpacked on resume.
	/// </summary>
	private uint pauseTime;
	/// <summary>
	/// Set as the last step of the Start coroutine; Update returns at once until then.
	/// </summary>
	private bool started;
	/// <summary>
	/// Guards Update so the Init coroutine is started only once.
	/// </summary>
	private bool startInit;
	/// <summary>
	/// Result of RestaurantWork.Initialize in Start; Init calls the tutorial's LoadStep only when
	/// this is false.
	/// </summary>
	private bool dataInitialized;
	/// <summary>
	/// True while QuestManager.QuestLoad is outstanding; Init waits on it, and QuestLoadCbFunc or
	/// DialogHandlerQuestLoadError clears it.
	/// </summary>
	private bool loadingQuest;
	/// <summary>
	/// When true, closing the quest menu brings the main lower button panel back.
	/// </summary>
	public bool m_isTapButler;

	private bool m_isThemeCookingManagerInitialized;
	/// <summary>
	/// Child of the information bar, found in Awake; SetActiveThemeCookingInfo dereferences it
	/// without a null check, so it must have been found there.
	/// </summary>
	private GameObject m_themeCookingInfo;

	/// <summary>
	/// Returns null only when the child object was never found; otherwise it returns the component
	/// lookup on that object.
	/// </summary>
	public ThemeCooking.ThemeCookingInfo ThemeCookingInfo {
		get{
			if (m_themeCookingInfo != null) {
				return m_themeCookingInfo.GetComponent<ThemeCooking.ThemeCookingInfo>();
			}
			return null;
		}
	}

	public void SetActiveThemeCookingInfo(bool isActive) {
		m_themeCookingInfo.gameObject.SetActive(isActive);
	}

	public UIController UIController {
		get { return uiController; }
	}
	
	/// <summary>
	/// Reads false and ignores writes when no visitor flow exists, which ChangeMode ensures outside
	/// the friend and non-friend modes.
	/// </summary>
	public bool VisitingEatSelected {
		get { return (visitor_flow != null && visitor_flow.EatSelected); }
		set { if (visitor_flow != null) visitor_flow.EatSelected = value; }
	}

	/// <summary>
	/// Set in Awake and cleared in OnDestroy; static members such as IsPaused read it and treat a
	/// missing instance as paused.
	/// </summary>
	private static RestaurantManager s_instance = null;
	public static RestaurantManager Instance {
		get {
			return s_instance;
		}
	}

	public Restaurant.FloorLayout FloorLayout {
		get { return layout; }
	}
	
	public Restaurant.FloorMaster FloorMaster {
		get { return master; }
	}

	public Stage.Manager StageManager {
		get { return Stage.Manager.Instance; }
	}
	
	public IsometricMap IsoMap {
		get { return this.isoMap; }
	}
	
	/// <summary>
	/// Both grid sizes report 0 while the map reference is null.
	/// </summary>
	public int MapGridX {
		get { return (isoMap != null) ? isoMap.NumGridsX : 0; }
	}
	
	public int MapGridY {
		get { return (isoMap != null) ? isoMap.NumGridsY : 0; }
	}
	
	public bool AutoRecoveryEnabled {
		get { return m_autoRecoveryEnabled; }
		set { m_autoRecoveryEnabled = value; }
	}
	
	/// <summary>
	/// Only sets CustomerBlocked, which this class exposes but does not read itself.
	/// </summary>
	public void BlockCustomer()
	{
		DebugUtil.Log("BlockCustomer");
		this.CustomerBlocked = true;
	}
	
	public void UnblockCustomer()
	{
		DebugUtil.Log("UnblockCustomer");
		this.CustomerBlocked = false;
	}

	public bool CustomerBlocked { get; private set; }

	private GameObject m_markerObj = null;
	/// <summary>
	/// Finds the cooker marker by scene path on first use and caches it; while the object is absent
	/// the lookup repeats on every access.
	/// </summary>
	private GameObject MarkerObject
	{
		get
		{
			if (m_markerObj == null)
			{
				m_markerObj = GameObject.Find("Map/CookerMarker");
			}
			return m_markerObj;
		}
	}

	/// <summary>
	/// Current play context; IsMyShop, IsVisitingShop, IsLayoutEdit and IsTutorial all derive from
	/// it, and only ChangeMode and Init assign it.
	/// </summary>
	private enum ShopMode
	{
		None,
		Mine,
		Friends,
		NonFriends,
		LayoutEdit,
		Tutorial1,
		Tutorial2,
	}

	[SerializeField] private ShopMode m_shopMode;
	/// <summary>
	/// Previous mode, recorded by ChangeMode so it can cache the home layout when leaving Mine.
	/// </summary>
	[SerializeField] private ShopMode m_beforeShopMode;
	/// <summary>
	/// ReturnMyShop and EnterLayoutEdit reset this to 0, and ReturnMyShop reads 0 as not coming
	/// back from a visit.
	/// </summary>
	[SerializeField] private uint m_visitingShopPlayerId;

	public bool IsMyShop { get { return m_shopMode == ShopMode.Mine; } }
	public bool IsFriendsShop { get { return m_shopMode == ShopMode.Friends; } }
	private bool IsNonFriendsShop { get { return m_shopMode == ShopMode.NonFriends; } }
	public bool IsVisitingShop { get { return IsFriendsShop || IsNonFriendsShop; } }
	public bool IsLayoutEdit { get { return m_shopMode == ShopMode.LayoutEdit; } }
	public bool IsTutorial1 { get { return m_shopMode == ShopMode.Tutorial1; } }
	public bool IsTutorial2 { get { return m_shopMode == ShopMode.Tutorial2; } }
	public bool IsTutorial { get { return IsTutorial1 || IsTutorial2; } }

	public int CustomerNum {
		get { return (master != null) ? master.CustomerNum : 0; }
	}
	
	public MenuManager Menus { get { return menuManager; } }
	
	public uint VisitingShopPlayerId {
		get { return m_visitingShopPlayerId; }
		set { m_visitingShopPlayerId = value; }
	}
	
	/// <summary>
	/// Frame time for logic that should freeze: 0 whenever IsPaused holds, which includes any
	/// visible dialog or menu.
	/// </summary>
	public static float DeltaTime {
		get { return IsPaused ? 0f : Time.deltaTime; }
	}
	
	/// <summary>
	/// Explicit pause from PauseOn and PauseOff; IsPaused also counts visible dialogs and menus, so
	/// clearing this alone may leave the game paused.
	/// </summary>
	[SerializeField] private bool m_pause;
	/// <summary>
	/// Nesting count raised by DisregardInput; RegardInput resets it to zero by default instead of
	/// only decrementing.
	/// </summary>
	[SerializeField] private int m_disregardInputCount;
	
	private bool m_oldPaused = false;
	/// <summary>
	/// False until Update has applied the pending layout and started FadeAndPutCharacter; resetting
	/// it makes the next unpaused Update place characters again.
	/// </summary>
	private bool m_firstPut;
	/// <summary>
	/// Set by a failed visited-shop load or by an exception during Deserialize; Update shows a
	/// reload or default-layout dialog when it sees it.
	/// </summary>
	private bool m_loadError;
	/// <summary>
	/// Set by DialogHandlerConfirmDefaultLayout when the player accepts the default layout; Init
	/// waits on it.
	/// </summary>
	private bool m_confirmDefaultLayout;
	/// <summary>
	/// Set at the end of Init; CacheMyShopLayout does nothing before then, so no layout is cached
	/// before Init has started loading one.
	/// </summary>
	private bool m_initialized;
	/// <summary>
	/// True while FadeAndPutCharacter runs; Update holds back a queued boss battle until it turns
	/// false.
	/// </summary>
	private bool m_isFadeAndPut;

	[SerializeField] private RestaurantWork m_restaurantWork;
	
	/// <summary>
	/// Also true with no instance and while any UI dialog or menu is visible, so opening one
	/// freezes DeltaTime and most of Update.
	/// </summary>
	public static bool IsPaused {
		get {
			return (s_instance == null)
					|| s_instance.m_pause
					|| s_instance.uiController.IsVisible
					|| s_instance.menuManager.IsVisible;
		}
	}
	
	public void PauseOn()
	{
		this.m_pause = true;
	}
	
	public void PauseOff()
	{
		this.m_pause = false;
	}
	
	/// <summary>
	/// Input counts as ignored while the counter is positive or any UI dialog or menu is shown.
	/// </summary>
	public bool IsDisregardedInput 
	{ 
		get { return (m_disregardInputCount > 0) || uiController.IsVisible; } 
	}
	
	/// <summary>
	/// Each call adds one nesting level and hides the cooker marker.
	/// </summary>
	public void DisregardInput()
	{
		++m_disregardInputCount;
		if (MarkerObject != null)
		{
			MarkerObject.renderer.enabled = false;
		}
	}
	
	/// <summary>
	/// With the default force=true the count drops to zero whatever the nesting, e.g. three
	/// DisregardInput calls are undone by one RegardInput(); pass false to undo one level. Marker
	/// visibility is set on every call regardless of the remaining count, and shown only in the own
	/// shop or a tutorial.
	/// </summary>
	public void RegardInput(bool force = true)
	{
		--m_disregardInputCount;
		if (force)
		{
			m_disregardInputCount = 0;
		}
		if (IsMyShop || IsTutorial)
		{
			if (MarkerObject != null)
			{
				MarkerObject.renderer.enabled = true;
			}
		}
		else
		{
			if (MarkerObject != null)
			{
				MarkerObject.renderer.enabled = false;
			}
		}
	}

	/// <summary>
	/// Always false, so the network branches in loadVisitedShop and Init always run.
	/// </summary>
	public bool IsNotConnect {
		get {
			return false;
		}
	}

	public bool IsDebugMode {
		get {
			return false;
		}
	}

	[SerializeField]
	private GameObject m_HideObject = null;

	/// <summary>
	/// enable=true activates the covering object. The cooker marker renderer is switched off in
	/// every case, while the food counter is shown only when the cover is lifted in the own shop or
	/// a tutorial.
	/// </summary>
	public void HideScreen(bool enable) {
		if (m_HideObject != null) {
			m_HideObject.active = enable;
		}else{
			DebugUtil.LogError("HideObject is null!");
		}
		bool marker_enabled = !enable;
		if (!IsMyShop && !IsTutorial) marker_enabled = false;
		if (MarkerObject != null)
		{
			MarkerObject.renderer.enabled = false;
		}
		GameObject counterObj = GameObject.Find("Map/FoodCounter");
		if (counterObj != null) {
			counterObj.GetComponent<FoodCounter>().Visible = marker_enabled;
		}
	}

	/// <summary>
	/// False when there is no instance or no cover object.
	/// </summary>
	public static bool IsActiveHideScreen {
		get {
			if (s_instance == null) { return false; }
			return (s_instance.m_HideObject != null) && (s_instance.m_HideObject.active == true);
		}
	}

	/// <summary>
	/// Layout parsed and queued for resource loading; Update applies it with Deserialize once
	/// loadResult completes and then sets it back to null.
	/// </summary>
	private RestaurantManager.LoadLayout m_loadLayout = null;
	/// <summary>
	/// Callback run once by FadeAndPutCharacter after the screen has faded out, then cleared;
	/// StartBattleAcceptHandler sets it and Update adds ResetAllFurniture to it.
	/// </summary>
	private Action onFadeOutInFadeAndPutCharacterComplete;

	/// <summary>
	/// True while a save-slot layout is being applied; FadeAndPutCharacter then skips its own fade
	/// out and fade in, and Update clears it after starting the placement.
	/// </summary>
	public bool IsLoadLayoutSaveSlot {
		get;
		set;
	}

	/// <summary>
	/// Switches back to the own shop and clears m_firstPut, so the next unpaused Update re-places
	/// characters; the map itself is not reloaded, which is what ReturnAndReloadMyShop adds. The
	/// condition check runs only when no other player's shop was being visited.
	/// </summary>
	public void ReturnMyShop()
	{
		if (VisitingShopPlayerId == 0)
		{
			ConditionWork.Instance.ConditionCheck(257, 0, 0, 0);
		}
		uiUpperPanel.OpenIdolSupportPointPanel();
		uiUpperPanel.HideIdolSupportPointPanel();
		VisitingShopPlayerId = 0;
		ChangeMode(ShopMode.Mine);
		m_firstPut = false;
	}

	/// <summary>
	/// Chooses Friends or NonFriends mode from the player's community info, and ChangeMode then
	/// builds a fresh visitor flow; the visited layout is loaded separately through
	/// LoadVisitedShop.
	/// </summary>
	private void VisitShop(uint player_id)
	{
		VisitingShopPlayerId = player_id;
		var player = CommunityWork.getPlayerInfo(player_id);
		if (player.friend)
		{
			ChangeMode(ShopMode.Friends);
		}
		else
		{
			ChangeMode(ShopMode.NonFriends);
		}
		ConditionWork.Instance.ConditionCheck(274, 0, 0, 0);
	}

	public void EnterLayoutEdit()
	{
		VisitingShopPlayerId = 0;
		ChangeMode(ShopMode.LayoutEdit);
	}

	public void StartBossBattle(uint questId)
	{
		StageManager.StartBattle(questId, StartBattleAcceptHandler);
	}

	/// <summary>
	/// Accept handler passed to StageManager.StartBattle. onComplete is stored and later run by
	/// FadeAndPutCharacter right after its fade out; a callback still pending is logged and
	/// replaced.
	/// </summary>
	public void StartBattleAcceptHandler(Action onComplete)
	{
		if (onFadeOutInFadeAndPutCharacterComplete != null) {
			DebugUtil.LogError (onFadeOutInFadeAndPutCharacterComplete != null);
		}
		onFadeOutInFadeAndPutCharacterComplete = onComplete;
		StartCoroutine(this.ClearAndClearance());
	}

	/// <summary>
	/// Settles the shop before a battle: clearance, a wait for money accounting, food cleared from
	/// dining tables, then ReturnMyShop, whose re-placement runs the stored callback.
	/// </summary>
	private IEnumerator ClearAndClearance()
	{
		this.master.Clearance();
		yield return StartCoroutine(this.master.AccountForMoney());
		this.isoMap.UnsetFoodsForAllDiningTables();
		ReturnMyShop();
	}

	public void EndBossBattle(uint questId, Stage.STAGE_QUEST_ACTION questAction, bool reboot, Stage.OnFailedUsr onFailedUsr, object arg)
	{
		StageManager.RequestQuestEnd(questId, questAction, reboot, String.Empty, onFailedUsr, arg);
	}

	public void CancelBossBattle(uint questId)
	{
		StageManager.ReserveCancelQuest(questId);
	}

	public bool IsBossMode
	{
		get { return StageManager.IsBattleMode; }
	}
	
	public bool IsNeedCancelChallenge
	{
		get { return StageManager.IsNeedCancelChallenge; }
	}
	
	/// <summary>
	/// Falls back to the current stage id when the loaded layout carries 0, then yields each frame
	/// until the download callback has entered that stage.
	/// </summary>
	private IEnumerator EnterVisitorStage(RestaurantLayoutSaveLoad save_load)
	{
		bool complete = false;
		uint stageId = (save_load.StageId == 0) ? StageManager.CurrentStageId : save_load.StageId;
		StageManager.DownloadStageData(StageManager.CommunicateHandler, stageId, true,
			(Stage.StageData stageData, object args) =>
			{
				StageManager.EnterVisitorStage(stageId);
				complete = true;
			});
		while(!complete)
			yield return 0;
	}
	
	private void LeaveVisitorStage()
	{
		StageManager.LeaveVisitorStage();
	}
	
	/// <summary>
	/// Every switch removes all characters, clears the clearance flag and stops the generator.
	/// Entering a visit always replaces the visitor flow with a new one; leaving one leaves the
	/// visitor stage before destroying the flow. Moving from Mine into a visit or layout edit
	/// caches the home layout so ReturnAndReloadMyShop can restore it.
	/// </summary>
	private void ChangeMode(ShopMode mode)
	{
		this.master.ClearAllCharacter();
		DebugUtil.Log("master.ClearanceFlag -> false");
		this.master.ClearanceFlag = false;

		this.m_beforeShopMode = this.m_shopMode;
		this.m_shopMode = mode;
		if (IsFriendsShop || IsNonFriendsShop)
		{
			if (this.visitor_flow != null)
			{
				this.visitor_flow.OnDestroy();
			}
			this.visitor_flow = new Restaurant.VisitorFlow(this.master);
			this.visitor_flow.Start();
		}
		else
		{
			if (this.visitor_flow != null)
			{
				LeaveVisitorStage();
				this.visitor_flow.OnDestroy();
			}
			this.visitor_flow = null;
		}
		charaGene.Stop();

		if (!IsMyShop && !IsTutorial && m_beforeShopMode == RestaurantManager.ShopMode.Mine) {
			CacheMyShopLayout ();
		}

		master.UpdateFeverEffect();
	}
	
	/// <summary>
	/// Checks, in priority order, a running challenge, a pending theme cooking boss, a staying idol
	/// and present customers. The last two prompt only in the own shop and otherwise go straight to
	/// the visit; Yes reaches DialogHandlerVisitRequest with the player id as its argument.
	/// </summary>
	public void VisitShopRequest(uint player_id)
	{
		if (IsNeedCancelChallenge)
		{
			string text = TextResource.GetText(786450);
			uiController.ShowDialogYesNo(Dialog.TYPE.BUTLER_WARN, text, DialogHandlerVisitRequest, player_id, Dialog.ALIGN.DEFAULT); //おもてなしを中断して、他の人のレストランを見に行きますか？
		}
		else if(ThemeCooking.ThemeCookingManager.Instance.IsAvailableThemeCooking() && ThemeCooking.ThemeCookingManager.Instance.IsComingNeedCancelBoss()){
			string text = TextResource.GetText(786475);
			uiController.ShowDialogYesNo(Dialog.TYPE.BUTLER_WARN, text, DialogHandlerVisitRequest, player_id, Dialog.ALIGN.DEFAULT); //プレイモードを中断して、他の人のレストランを見に行きますか？		
		}
		else if(charaGene.IsIdolStaying)
		{
			if(IsMyShop)
			{
				string text = TextResource.GetText(2162697);
				uiController.ShowDialogYesNo(Dialog.TYPE.BUTLER_WARN, text, DialogHandlerVisitRequest, player_id, Dialog.ALIGN.DEFAULT); //おもてなし中アイドルがいます。…他のレストランに行きますか？
			}
			else
			{
				VisitPlayerSelectHandler(player_id);
			}
		}
		else if(master.CustomerNum > 0)
		{
			if (IsMyShop)
			{
				string text = TextResource.GetText(2162698);
				uiController.ShowDialogYesNo(Dialog.TYPE.BUTLER_WARN, text, DialogHandlerVisitRequest, player_id, Dialog.ALIGN.DEFAULT); //現在来客中です。…他のレストランに行きますか？
			}
			else
			{
				VisitPlayerSelectHandler(player_id);
			}
		}
		else
		{
			VisitPlayerSelectHandler(player_id);
		}
	}
	
	/// <summary>
	/// Aborts any battle and pauses before the coroutine, so nothing advances while money is
	/// settled.
	/// </summary>
	private void ShowLayoutMenu()
	{
		StageManager.AbortBattle();
		PauseOn();
		StartCoroutine(showLayoutMenu());
	}
	
	/// <summary>
	/// Enters layout edit only after money accounting finishes, then shows the base panel or the
	/// older edit panel depending on the save/load flag.
	/// </summary>
	private IEnumerator showLayoutMenu()
	{
		master.Clearance();
		yield return StartCoroutine(master.AccountForMoney());

		EnterLayoutEdit();
		uiUpperPanel.ShowJewelPanel();
		uiUpperPanel.ShowIdolSupportPointPanel();
		if (UserData.GetSystemValidFlags().m_isLayoutSaveLoadFlagValid)
		{
			uiLowerLayoutBasePanel.ShowLayoutEditPanel();
		}
		else
		{
			uiLowerPanel.ShowLayoutEditPanel();
		}
		edit.ChangeMode(Restaurant.LayoutEdit.MODE.START);
		PauseOff();
	}
	
	public void ShowQuestMenu()
	{
		PauseOn();
		StartCoroutine(showQuestMenu());
	}
	
	/// <summary>
	/// If the quest check itself started a challenge the menu is not opened; the flag is reset
	/// either way.
	/// </summary>
	private IEnumerator showQuestMenu()
	{
		//dlの進行状態取得
		Restaurant.DlNotifier notifier = new Restaurant.DlNotifier();
		yield return StartCoroutine(notifier.Run());
		yield return StartCoroutine(master.CheckQuestProgress());

		if(master.IsStartChallengeFromCheckQuest == false){
			ShowQuestMenuFunc(null, null);
		}
		master.IsStartChallengeFromCheckQuest = false;
		PauseOff();
	}
	
	/// <summary>
	/// The current menu is stacked first; without a set security code the plus pass menu is shown
	/// before the jewel menu.
	/// </summary>
	public void ShowJewelMenu(Menu.Handler handler = null, object arg = null)
	{
		Menus.StackCurrentMenu();
		if(!UserData.IsEditedSecurityCode()){
			Menus.ShowPlusPassMenu();
		}
		Menus.ShowJewelMenu(handler, arg);
	}

	/// <summary>
	/// Quest id chosen in the quest menu; Update starts that boss battle once unpaused and outside
	/// FadeAndPutCharacter, then resets it to 0.
	/// </summary>
	private uint m_startChallengeQuestId = 0;
	/// <summary>
	/// preStart and postStart wrap both the order and the abort actions, and either may be null.
	/// </summary>
	public void ShowQuestMenuFunc(Action preStart, Action postStart)
	{
		menuManager.ShowQuestMenu(
			(MenuBase sender, Menu.EVENT menu_event, object arg) =>
			{
				var sender_t = (MenuQuestRoot)sender;
				switch(menu_event)
				{
				case Menu.EVENT.BOSS_ORDER_ENTRY:
					if (preStart != null)
					{
						preStart();
					}
					// Only records the quest; the battle itself is started later from Update.
					m_startChallengeQuestId = sender_t.GetSelectedBossQuestId();
					if (postStart != null)
					{
						postStart();
					}
					break;
				case Menu.EVENT.BOSS_ABORT_ENTRY:
					if (preStart != null)
					{
						preStart();
					}
					// Cancels the current quest with id 0 and reboot set; a user-cancel error is
					// swallowed and any other error goes to the system failure handler.
					EndBossBattle(
						0,
						Stage.STAGE_QUEST_ACTION.STAGE_QUEST_ACTION_CANCEL,
						true,
						(uint error, Stage.OnFailedSys onFailedSys) =>
						{
							switch ((NetCore.HTTP_ERROR)error) {
							case NetCore.HTTP_ERROR.ERROR_USER_CANCEL:
								return;
							default:
								break;
							}
							onFailedSys(error);
						},
						null
					);
					if(postStart != null)
					{
						postStart();
					}
					break;
				case Menu.EVENT.CLOSE:
					// おもてなし係から開いた時は下のボタンを戻す
					if (m_isTapButler)
					{
						uiLowerPanel.ShowMainButtonPanel();
					}
					break;
				}
			},
			null
		);
	}
	
	/// <summary>
	/// Pauses while the quest progress check runs; complete is called before unpausing.
	/// </summary>
	public void CheckQuestProgress(Action complete)
	{
		PauseOn();
		StartCoroutine(checkQuestProgress(complete));
	}

	private IEnumerator checkQuestProgress(Action complete)
	{
		yield return StartCoroutine(master.CheckQuestProgress());
		if(complete != null){
			complete();
		}
		PauseOff();
	}

	public void CheckQuest()
	{
		master.CheckQuest();
	}

	public void CheckQuestInMenu(Action complete)
	{
		PauseOn();
		StartCoroutine(checkQuestInMenu(complete));
	}

	private IEnumerator checkQuestInMenu(Action complete)
	{
		yield return StartCoroutine(master.CheckQuestInMenu());
		if(complete != null){
			complete();
		}
		PauseOff();
	}

	public IEnumerator AccountForMoney(){
		yield return StartCoroutine(master.AccountForMoney());
	}

	/// <summary>
	/// Nesting count for HideLowerButtons: the panel hides on the first call and the main buttons
	/// return when ShowLowerButtons brings the count back to zero, e.g. two hides need two shows.
	/// </summary>
	private int m_lower_btn_hide_count = 0;

	public void HideLowerButtons()
	{
		if (m_lower_btn_hide_count == 0)
		{
			uiLowerPanel.HideCurrentPanel();
		}
		m_lower_btn_hide_count++;
	}

	/// <summary>
	/// A call with no matching hide logs an error, drives the count negative and still shows the
	/// main buttons.
	/// </summary>
	public void ShowLowerButtons()
	{
		if (m_lower_btn_hide_count <= 0)
		{
			DebugUtil.LogError("lower button hide count is wrong. count " + m_lower_btn_hide_count);
		}
		m_lower_btn_hide_count--;
		if (m_lower_btn_hide_count <= 0)
		{
			uiLowerPanel.ShowMainButtonPanel();
		}
	}

	/// <summary>
	/// Own shop and tutorials get the heroine and butler, visits get the friend chef, and other
	/// modes get no characters.
	/// </summary>
	private void PutCharacter()
	{
		// カメラの向きリセット
		master.ResetCamera();

		if (IsMyShop || IsTutorial)
		{
			// ヒロイン配置
			master.PutHeroine ();
			
			// おもてなし係配置
			master.PutButler();
		}
		else if (IsVisitingShop)
		{
			// 友達アイドル配置
			master.PutFriendChef();
		}
	}

	/// <summary>
	/// Lists the characters PutCharacter should have made, plus the assistant idol when one is
	/// employed, and requires each to exist and report ready. In modes with nothing listed the list
	/// is empty and All returns true at once.
	/// </summary>
	private bool IsReadyForInitialCharacters {
		get {
			List<GameObject> gameObjects = new List<GameObject>();
			if (IsMyShop || IsTutorial)
			{
				gameObjects.Add(master.HeroineGO);
				gameObjects.Add(master.ButlerGO);
				if (UserData.GetEmployeeIdolID() > 0)
				{
					gameObjects.Add(master.IdolAssistantGO);
				}
			}
			else if (IsVisitingShop)
			{
				gameObjects.Add(master.FriendChefGO);
			}
			return gameObjects.All(go => go != null && go.GetComponent<Character>().IsReady());
		}
	}
	
	/// <summary>
	/// Runs once per placement started by Update. The stored callback runs only after the screen is
	/// faded out, assets are unloaded before new characters are put, and input is regarded again
	/// only after characters, visitors and the download notifier are ready.
	/// </summary>
	private IEnumerator FadeAndPutCharacter()
	{
		m_isFadeAndPut = true;
		if (!IsVisitingShop && !IsLoadLayoutSaveSlot)
		{
			Fade.FadeOut (Color.black, 0.5f);
		}
		while (Fade.IsFading())
			yield return 0;

		// Copied and cleared before invoking, so a callback that stores a new one keeps it for the
		// next placement.
		var complete = onFadeOutInFadeAndPutCharacterComplete;
		onFadeOutInFadeAndPutCharacterComplete = null;
		if (complete != null)
		{
			complete();
		}

		
		DebugUtil.Log("UnloadUnusedAssets");
		Resources.UnloadUnusedAssets();
		HeapInfo.GC();

		if (!IsVisitingShop)
		{
			HideScreen(false);
		}

		PutCharacter();

		while (IsReadyForInitialCharacters == false)
		{
			yield return 0;
		}
		
		if (IsVisitingShop)
		{
			while(!visitor_flow.IsReadyForAllCustomers)
			{
				yield return 0;
			}
		}
		else
		{
			if (!IsLoadLayoutSaveSlot)
			{
				Fade.FadeIn (0.5f);
			}
		}
		//dlの進行状態取得
		Restaurant.DlNotifier notifiler = new Restaurant.DlNotifier();
		yield return StartCoroutine(notifiler.Run());

		// Forced reset: any pending DisregardInput levels are dropped here.
		RegardInput ();
		GameWork.ScriptParamFromAlbum spfa = null;

		if (IsMyShop) {
			uiLowerPanel.ShowMainButtonPanel();
			SetActiveThemeCookingInfo(ThemeCooking.ThemeCookingManager.Instance.IsAvailableThemeCooking());
			ThemeCookingInfo.SetMaxPoint(ThemeCooking.ThemeCookingManager.Instance.EVENT_POINT_MAX);

			informationBar.SetActive(true);

			// When returning from an album script, StartShop and the generator restart are left to
			// the album branch at the end.
			spfa = GameWork.GetScriptParamFromAlbum();
			if (spfa != null && spfa.isFromAlbum) {

			} else {
				master.StartShop ();
			}
		} else {
			SetActiveThemeCookingInfo(false);
			informationBar.SetActive(false);
		}

		GameObject shopInfoObj = GameObject.Find ("VisitingShopInfo");
		var shopInfo = (shopInfoObj != null) ? shopInfoObj.GetComponent<VisitingShopInfo> () : null;

		if (IsVisitingShop == false)
		{
			if (shopInfo != null)
			{
				shopInfo.SetVisible(false);
			}
		}
		else
		{
			if (shopInfo != null)
			{
				shopInfo.SetVisible(true);
				// Fills the visited player's shop name into the localized template.
				string format = TextResource.GetText (589825);
				string text = String.Format (format, RestaurantWork.Instance.OthersUserData.shop_name);
				shopInfo.SetText (text);
			}
		}

		GameObject counterObj = GameObject.Find("Map/FoodCounter");

		if (IsMyShop || IsTutorial)
		{
			if (spfa == null || spfa.isFromAlbum == false) {
				charaGene.Restart ();
			}
			if (MarkerObject != null)
			{
				MarkerObject.GetComponent<CookerMarker> ().SetCookerInfo (layout.GetAvailableCookers ());
				MarkerObject.renderer.enabled = true;
			}
			if (counterObj != null) {
				counterObj.GetComponent<FoodCounter>().Visible = true;
			}
		}
		else
		{
			if (MarkerObject != null)
			{
				MarkerObject.renderer.enabled = false;
			}
			if (counterObj != null) {
				counterObj.GetComponent<FoodCounter>().Visible = false;
			}
		}

		// Album return path: shows the event menu, restarts the generator a frame later, fades in,
		// then waits until everything unpauses; the shop starts only if no boss challenge was
		// queued meanwhile.
		if(spfa != null && spfa.isFromAlbum == true)
		{
			IdolWork.IncreaseEventCount(spfa.eventId);
			menuManager.ShowEventMenuAfterScript(spfa.idolId, spfa.isFromMenu, spfa.isFromLimited);
			GameWork.ClearScriptParamFromAlbum();
			RestaurantWork.Instance.SetNewEventNum(IdolWork.CountNewEvent());
			yield return 0; // イベントメニューが出る前に飛んでくるお客さんのCS対応(表示が崩れます)
			charaGene.Restart();
			Fade.FadeIn (0.5f);
			while (IsPaused)
			{
				yield return 0;
			}
			if (m_startChallengeQuestId == 0) {
				master.StartShop ();
			}
		}
		m_isFadeAndPut = false;
	}

	/// <summary>
	/// Restores the cached home layout: the map is cleared and resources start loading here, and
	/// Update finishes the Deserialize and character placement once they complete.
	/// </summary>
	public void ReturnAndReloadMyShop()
	{
		ReturnMyShop();//これを最初に呼ばないと姿見がおかしくなる

		isoMap.ClearMap(true);
		m_loadLayout = new LoadLayout();
		var layoutBin = GameWork.GetLayoutCache();
		var save_load = new RestaurantLayoutSaveLoad();
		m_loadLayout.layoutData = save_load.RestoreBinaryData(layoutBin);
		m_loadLayout.loadResult = isoMap.LoadResources(m_loadLayout.layoutData);

		m_firstPut = false;
		uiLowerPanel.ShowMainButtonPanel();

		GameObject shopInfoObj = GameObject.Find ("VisitingShopInfo");
		if (shopInfoObj != null)
		{
			var shopInfo = shopInfoObj.GetComponent<VisitingShopInfo> ();
			if (shopInfo != null)
			{
				shopInfo.SetVisible (false);
			}
		}
	}
	
	/// <summary>
	/// Serializes the current map into the layout cache; any exception is logged and not rethrown.
	/// </summary>
	private void CacheMyShopLayout()
	{
		if (!m_initialized) return;
		try
		{
			var layoutData = this.isoMap.Serialize();
			var save_load = new RestaurantLayoutSaveLoad();
			GameWork.CacheLayoutData(save_load.MakeBinaryData(layoutData));
		}
		catch (System.Exception e)
		{
			DebugUtil.LogError("Cache: Exception " + e.Message);
		}
	}

	/// <summary>
	/// Applies a save-slot layout; setting IsLoadLayoutSaveSlot makes the placement that Update
	/// then starts run without fades.
	/// </summary>
	public void SetShopLayoutSaveLoad(MapSystem.LayoutData layoutData)
	{
		isoMap.ClearMap(false);
		m_loadLayout = new LoadLayout();
		m_loadLayout.layoutData = layoutData;
		m_loadLayout.loadResult = isoMap.LoadResources(m_loadLayout.layoutData);
		m_firstPut = false;
		IsLoadLayoutSaveSlot = true;
	}

	/// <summary>
	/// True once Update has applied the pending layout and started placement, or has failed and
	/// shown the error dialog.
	/// </summary>
	public bool IsFinishedLayoutLoad()
	{
		return m_firstPut;
	}

	/// <summary>
	/// cbFunc is called when loading ends; IsSucceedLoadVisitedShop must be checked inside it,
	/// because the error flag is cleared right after the callback returns.
	/// </summary>
	public void LoadVisitedShop(Action cbFunc)
	{
		m_loadLayout = new LoadLayout();
		StartCoroutine(loadVisitedShop(cbFunc));
	}

	private IEnumerator loadVisitedShop(Action cbFunc)
	{
		ClearErrorVisitedShop();

		var save_load = new RestaurantLayoutSaveLoad();
		if (!IsNotConnect)
		{
			while (HttpRequestManager.IsBusy()) yield return 0;

			StartCoroutine(save_load.Load((int)VisitingShopPlayerId));
			yield return 0;

			while (save_load.IsBusy()) yield return 0;
			if (HttpRequestManager.IsError())
			{
				uint error = HttpRequestManager.GetErrorCode();
				// Fatal errors other than code 1 show a reboot dialog; other errors mark the load
				// failed and are cleared from HttpRequestManager.
				if (NetworkManager.IsFatalError(error) && (error != 1))
				{
					string text = NetworkManager.GetErrorMessage(error, true);
					uiController.ShowDialogOK(Dialog.TYPE.NORMAL, text, DialogHandlerReboot, false, Dialog.ALIGN.DEFAULT);
				}
				else
				{
					m_loadError = true;
					DebugUtil.LogWarning("Error " + error.ToString("x4"));
					HttpRequestManager.ClearError();
				}
			}
			
			if(!m_loadError)
			{
				yield return StartCoroutine(EnterVisitorStage(save_load));
			}
		}

		// The map is replaced only when the download succeeded; an exception from LoadResources
		// marks the load failed.
		if (!m_loadError)
		{
			isoMap.ClearMap(true);
			m_loadLayout.layoutData = save_load.RestoreBinaryData();
			try
			{
				m_loadLayout.loadResult = isoMap.LoadResources(m_loadLayout.layoutData);
			}
			catch (System.Exception e)
			{
				m_loadError = true;
				DebugUtil.LogError("Visited: Exception " + e.Message);
			}
			m_firstPut = false;
		}
		if (cbFunc != null)
		{
			cbFunc();
		}

		ClearErrorVisitedShop();
	}

	public bool IsSucceedLoadVisitedShop()
	{
		return !m_loadError;
	}

	private void ClearErrorVisitedShop()
	{
		m_loadError = false;
	}
	
	/// <summary>
	/// Refreshes the map through the floor master, then grades cookers, serving tables and seats,
	/// each by its first matching rule. For example, no usable cooking table while GetUnuseCooker
	/// reports an unusable cooker gives CannotUseAll; with cooking tables present, an owned but
	/// unplaced stove gives NotSetCookingStove before the counter is checked.
	/// </summary>
	public RestaurantAvailableInfo GetRestaurantAvailableInfo()
	{
		master.UpdateMap();
		
		var availableInfo = new RestaurantAvailableInfo();

		// === cooker === //
		var cookers = layout.GetAvailableCookers();
		int numAvailableCookingTables = 0;
		foreach (var cooker in cookers) {
			if (cooker.Type == MapSystem.FurnitureType.CookingTable) {
				++numAvailableCookingTables;
			}
		}
		if (numAvailableCookingTables == 0) {
			if (!layout.GetUnuseCooker()) {
				availableInfo.cooker_status = RestaurantAvailableInfo.CookerStatus.Nothing;
			}
			else {
				availableInfo.cooker_status = RestaurantAvailableInfo.CookerStatus.CannotUseAll;
			}
		}
		else if (layout.GetPlacedCookerNum(Restaurant.RECIPE_COOKWARE.COOKWARE_COOKING_STOVE) <= 0 &&
			m_restaurantWork.CheckHaveCookware(Restaurant.RECIPE_COOKWARE.COOKWARE_COOKING_STOVE)) {
			availableInfo.cooker_status = RestaurantAvailableInfo.CookerStatus.NotSetCookingStove;
		}
		else if (layout.GetPlacedCookerNum(Restaurant.RECIPE_COOKWARE.COOKWARE_COUNTER) <= 0 &&
			m_restaurantWork.CheckHaveCookware(Restaurant.RECIPE_COOKWARE.COOKWARE_COUNTER)) {
			availableInfo.cooker_status = RestaurantAvailableInfo.CookerStatus.NotSetCounter;
		}
		else if (layout.GetUnuseCooker()) {
			availableInfo.cooker_status = RestaurantAvailableInfo.CookerStatus.CannotUseSomething;
		}
		else {
			availableInfo.cooker_status = RestaurantAvailableInfo.CookerStatus.NoProblem;
		}

		// === serving table === //
		var numAvailableServingTables = layout.GetAvailableServingTableNum();
		if (numAvailableServingTables <= 0) {
			availableInfo.serving_table_status = RestaurantAvailableInfo.ServingTableStatus.Nothing;
		}
		else {
			availableInfo.serving_table_status = RestaurantAvailableInfo.ServingTableStatus.NoProblem;
		}

		// === customer seats === //
		var seats = layout.GetAvailableSeats();
		if (seats.Length == 0) {
			if (!layout.GetUnuseSeat() && !layout.GetNotPairSeat()) {
				availableInfo.customer_seat_status = RestaurantAvailableInfo.CustomerSeatStatus.Nothing;
			}
			else if (layout.GetUnuseSeat()) {
				availableInfo.customer_seat_status = RestaurantAvailableInfo.CustomerSeatStatus.CannotUseAll;
			}
			else {
				availableInfo.customer_seat_status = RestaurantAvailableInfo.CustomerSeatStatus.CannotUseAllPair;
			}
		}
		else if (layout.GetUnuseSeat()) {
			availableInfo.customer_seat_status = RestaurantAvailableInfo.CustomerSeatStatus.CannotUseSomething;
		}
		else if (layout.GetNotPairSeat()) {
			availableInfo.customer_seat_status = RestaurantAvailableInfo.CustomerSeatStatus.CannotUsePair;
		}
		else {
			availableInfo.customer_seat_status = RestaurantAvailableInfo.CustomerSeatStatus.NoProblem;
		}

		return availableInfo;
	}

	public int GetNumFurniture(int fid)
	{
		return (isoMap != null) ? isoMap.GetNumFurnitures(fid) : 0;
	}

	public enum RestaurantStatusType {
		AvailableSeatsCount,
		UsedSeatsCount,
		ServingFoodKindCount
	}

	/// <summary>
	/// ServingFoodKindCount has no case here and returns 0, as does any other unlisted value.
	/// </summary>
	public int GetRestaurantStatus(RestaurantStatusType type)
	{
		int val = 0;
		switch(type)
		{
			case RestaurantStatusType.AvailableSeatsCount:
				val = layout.GetAvailableSeatsCount();
				break;
			case RestaurantStatusType.UsedSeatsCount:
				val = master.GetUsedSeatsCount();
				break;
			default:
				break;
		}
		return val;
	}

	public IEnumerable<int> GetServedRecipes ()
	{
		if (layout == null)
		{
			return null;
		}
		return layout.GetServingFoodsID();
	}

	/// <summary>
	/// Array.BinarySearch needs BGMInfos ordered for the comparison against the bgm id; a negative
	/// index (not found) and a missing table both give 0.
	/// </summary>
	public int GetIdolIdFromCurrentBGM()
	{
		if (m_restaurantWork.BGMInfos == null)
		{
			return 0;
		}

		int bgm_id = sound.GetCurrentIdFromBgmQueue();
		int index = Array.BinarySearch(m_restaurantWork.BGMInfos, bgm_id);
		if (index >= 0)
		{
			return m_restaurantWork.BGMInfos[index].idol_id;
		}
		return 0;
	}

	/// <summary>
	/// Same lookup as GetIdolIdFromCurrentBGM, returning the group id instead.
	/// </summary>
	public int GetGroupIdFromCurrentBGM()
	{
		if (m_restaurantWork.BGMInfos == null)
		{
			return 0;
		}

		int bgm_id = sound.GetCurrentIdFromBgmQueue();
		int index = Array.BinarySearch(m_restaurantWork.BGMInfos, bgm_id);
		if (index >= 0)
		{
			return m_restaurantWork.BGMInfos[index].group_id;
		}
		return 0;
	}

	/// <summary>
	/// Saves only in the own shop, so nothing is written during a visit or layout edit; clearance
	/// runs before the user data and layout are saved.
	/// </summary>
	public void Save()
	{
		if (IsMyShop && master != null)
		{
			master.Clearance();
			UserData.Save();
			CacheMyShopLayout();
			ConditionWork.Instance.Save();
		}
	}

	/// <summary>
	/// Runs before Start: publishes the singleton, looks up scene objects by path, builds the
	/// layout, floor master and editor, and pauses so Update cannot apply a layout before Init
	/// ends.
	/// </summary>
	void Awake()
	{
		s_instance = this;
		m_restaurantWork = RestaurantWork.Instance;
		m_oldPaused = false;
		isoMap = GameObject.Find("Map").GetComponent<IsometricMap>();
		uiController = GameObject.Find("HUDCamera/Root").GetComponent<UIController>();
		uiLowerPanel = GameObject.Find("LowerPanel").GetComponent<LowerPanel>();

		// Each save/load panel is created from Resources only when the flag is set and no object
		// of that name exists, then renamed so later lookups find it; otherwise the existing one
		// is reused.
		if (UserData.GetSystemValidFlags().m_isLayoutSaveLoadFlagValid)
		{
			if (GameObject.Find("LowerLayoutSaveLoadPanel") == null)
			{
				GameObject panel_obj = (GameObject)GameObject.Instantiate(Resources.Load("UI/RestaurantHUD/LowerLayoutSaveLoadPanel"), new Vector3(0, 0, -0.01f), Quaternion.identity);
				uiLowerLayoutSaveLoadPanel = panel_obj.GetComponent<LowerLayoutSaveLoadPanel>();
				GameObject panel_parent = GameObject.Find("HUDCamera/Root/UIRoot/Footer");
				uiLowerLayoutSaveLoadPanel.transform.parent = panel_parent.transform;
				uiLowerLayoutSaveLoadPanel.transform.localScale = Vector3.one;
				uiLowerLayoutSaveLoadPanel.transform.localPosition = Vector3.zero;
				uiLowerLayoutSaveLoadPanel.name = "LowerLayoutSaveLoadPanel";
			}
			else
			{
				uiLowerLayoutSaveLoadPanel = GameObject.Find("LowerLayoutSaveLoadPanel").GetComponent<LowerLayoutSaveLoadPanel>();
			}

			if (GameObject.Find("CenterLayoutSaveLoadPanel") == null)
			{
				GameObject panel_obj = (GameObject)GameObject.Instantiate(Resources.Load("UI/RestaurantHUD/CenterLayoutSaveLoadPanel"), new Vector3(0, 0, -0.01f), Quaternion.identity);
				uiCenterLayoutSaveLoadPanel = panel_obj.GetComponent<CenterLayoutSaveLoadPanel>();
				GameObject panel_parent = GameObject.Find("HUDCamera/Root/UIRoot/Center");
				uiCenterLayoutSaveLoadPanel.transform.parent = panel_parent.transform;
				uiCenterLayoutSaveLoadPanel.transform.localScale = Vector3.one;
				uiCenterLayoutSaveLoadPanel.transform.localPosition = Vector3.zero;
				uiCenterLayoutSaveLoadPanel.name = "CenterLayoutSaveLoadPanel";
			}
			else
			{
				uiCenterLayoutSaveLoadPanel = GameObject.Find("CenterLayoutSaveLoadPanel").GetComponent<CenterLayoutSaveLoadPanel>();
			}

			if (GameObject.Find("LowerLayoutBasePanel") == null)
			{
				GameObject panel_obj = (GameObject)GameObject.Instantiate(Resources.Load("UI/RestaurantHUD/LowerLayoutBasePanel"), new Vector3(0, 0, -0.01f), Quaternion.identity);
				uiLowerLayoutBasePanel = panel_obj.GetComponent<LowerLayoutBasePanel>();
				GameObject panel_parent = GameObject.Find("HUDCamera/Root/UIRoot/Footer");
				uiLowerLayoutBasePanel.transform.parent = panel_parent.transform;
				uiLowerLayoutBasePanel.transform.localScale = Vector3.one;
				uiLowerLayoutBasePanel.transform.localPosition = Vector3.zero;
				uiLowerLayoutBasePanel.name = "LowerLayoutBasePanel";
			}
			else
			{
				uiLowerLayoutBasePanel = GameObject.Find("LowerLayoutBasePanel").GetComponent<LowerLayoutBasePanel>();
			}
		}

		if (GameObject.Find("LowerVisitFriendPanel") == null)
		{
			GameObject panel_obj = (GameObject)GameObject.Instantiate(Resources.Load("UI/RestaurantHUD/LowerVisitFriendPanel"), new Vector3(0, 0, -0.01f), Quaternion.identity);
			uiLowerVisitFriendPanel = panel_obj.GetComponent<LowerVisitFriendPanel>();
			GameObject panel_parent = GameObject.Find("HUDCamera/Root/UIRoot/Footer");
			uiLowerVisitFriendPanel.transform.parent = panel_parent.transform;
			uiLowerVisitFriendPanel.transform.localScale = Vector3.one;
			uiLowerVisitFriendPanel.transform.localPosition = Vector3.zero;
			uiLowerVisitFriendPanel.name = "LowerVisitFriendPanel";
		}
		else
		{
			uiLowerVisitFriendPanel = GameObject.Find("LowerVisitFriendPanel").GetComponent<LowerVisitFriendPanel>();
		}
		
		uiUpperPanel = GameObject.Find("UpperPanel").GetComponent<UpperPanel>();
		inputManager = GameObject.Find("InputManager").GetComponent<InputManager>();
		informationBar = GameObject.Find ("InformationBar");
		layout = new Restaurant.FloorLayout();
		master = new Restaurant.FloorMaster(layout, uiController, uiLowerPanel, inputManager);
		charaGene = GameObject.Find ("CharacterGenerator").GetComponent<CharacterGenerator>();
		edit = new Restaurant.LayoutEdit (this, uiLowerPanel);
		sound = GameObject.Find("SoundPlayer").GetComponent<SoundPlayer>();
		menuManager = GameObject.Find("MenuManager").GetComponent<MenuManager>();
		PauseOn();

		// These subscriptions are removed again in OnDestroy.
		StageManager.ChangeStageHandler += CharacterFactory.OnStageChanged;
		StageManager.ChangeStageHandler += ConditionWork.Instance.OnStageChanged;
		StageManager.StartRestaurantHandler += CharacterFactory.OnStageChanged;

		m_themeCookingInfo = informationBar.transform.FindChild ("ThemeCookingInfo").gameObject;
		SetActiveThemeCookingInfo(false);

		DebugUtil.Log("RestaurantManager.Awake");
		started = false;
		m_lower_btn_hide_count = 0;
		ConditionWork.Instance.DataInitialized = false;
	}

	/// <summary>
	/// Registers NPC model name CRCs: ids 0 and 1 as female, 2 and 3 as male, two variants each,
	/// for every part. path_components is indexed by the part's integer value, e.g. id 1, part 0,
	/// index 1 gives npc_001_body_001 before hashing with the managed model path.
	/// </summary>
	[Obsolete]
	private void InitializeCharacterModelData()
	{
		CharacterFactory.MaleRate = 0.5f;
		var path_components = new string[] { "body", "hair", "face" };
		for (int id = 0; id < 2; ++id) {
			for (int index = 0; index < 2; ++index) {
				foreach (CharacterFactory.Parts part in Enum.GetValues(typeof(CharacterFactory.Parts))) {
					var name = string.Format("npc_{0:D3}_{1}_{2:D3}",
						id,
						path_components[(int)part],
						index);//< dd3.phpは_0000ではダメ_000で3桁
					var model_name_crc = (uint)StringCRC.Calc(ResourceManager.ManagedModelPath + name);
					CharacterFactory.AddNPCModelNameCrc(CharacterFactory.Sex.Female, part, model_name_crc);
				}
			}
		}
		for (int id = 2; id < 4; ++id) {
			for (int index = 0; index < 2; ++index) {
				foreach (CharacterFactory.Parts part in Enum.GetValues(typeof(CharacterFactory.Parts))) {
					var name = string.Format("npc_{0:D3}_{1}_{2:D3}",
						id,
						path_components[(int)part],
						index);//< dd3.phpは_0000ではダメ_000で3桁
					var model_name_crc = (uint)StringCRC.Calc(ResourceManager.ManagedModelPath + name);
					CharacterFactory.AddNPCModelNameCrc(CharacterFactory.Sex.Male, part, model_name_crc);
				}
			}
		}
	}

	/// <summary>
	/// Wires the map loader, sound and panel handlers and initializes RestaurantWork; started is
	/// set last so Update begins Init only after all of this.
	/// </summary>
	IEnumerator Start()
	{
		DebugUtil.Log("ReataurantManager.Start - top");
		charaGene.SetFloorMaster (master);
		edit.SetListener ();
		charaGene.Stop ();
		
		informationBar.SetActive (false);

		ResourceManager resourceManager =
				GameObject.Find("ResourceManager").GetComponent<ResourceManager>();
		isoMap.Initialize(new Loader(resourceManager));
		isoMap.SePlayer = (name) =>
		{
			sound.PlaySe(name);
		};
		IsometricMap.IsDoorMovable = (GameWork.SystemData.door_movable_flag != 0);
		IsometricMap.MultipleDoorsEnabled = false;
		// Retries each frame until a fade out has actually begun, so the near-instant black fade
		// is in place before the fade in below.
		do
		{
			Fade.Reset();
			Fade.FadeOut(Color.black, 0.00001f);
			if (Fade.IsFading())
			{
				break;
			}
			yield return 0;
		}
		while (GameObject.Find("CommonObject/FadeManager").GetComponent<FadeManager>() != null);

		yield return 0;
		Fade.FadeIn(0.5f);
		
		uiLowerPanel.HideCurrentPanel();
		HideScreen(true);

		uiController.SetShopName(UserData.GetShopName());

		layout.SetMap(isoMap);
		edit.SetMap(isoMap);
		
		uiLowerPanel.AddHandler(new UIHandler(LowerPanelHandler), null);
		if (UserData.GetSystemValidFlags().m_isLayoutSaveLoadFlagValid)
		{
			uiLowerLayoutSaveLoadPanel.AddHandler(new UIHandler(LowerLayoutSaveLoadPanelHandler), null);
			uiCenterLayoutSaveLoadPanel.AddHandler(new UIHandler(CenterLayoutSaveLoadPanelHandler), null);
			uiLowerLayoutBasePanel.AddHandler(new UIHandler(LowerLayoutBasePanelHandler), null);
		}
		uiLowerVisitFriendPanel.AddHandler(new UIHandler(LowerVisitFriendPanelHandler), null);
		inputManager.AddListener(OnTouched);

		CharacterEffectFactory.LoadBuiltInEffects();

		dataInitialized = m_restaurantWork.Initialize();

		DebugUtil.Log("RestaurantManager.Start - bottom");
		started = true;
	}

	/// <summary>
	/// In a tutorial it loads data if needed and waits until a tutorial mode is set or the tutorial
	/// ends; otherwise it loads player data, plays any forced idol event script and waits for
	/// quests. Both paths then start BGM, feed food and furniture data to the map and start loading
	/// the cached or default layout, which Update applies after PauseOff.
	/// </summary>
	IEnumerator Init()
	{
		//チュートリアルならチュートリアル進行
		GameObject tuto_obj = GameObject.Find("Tutorial");
		if(tuto_obj != null)
		{
			var tuto = tuto_obj.GetComponent<Tutorial>();
			//tuto はnullではないと思う
			if(tuto != null)
			{
				//リロードしていない場合はロード
				if(m_restaurantWork.Loaded == false)
				{
					m_restaurantWork.Initialize();
					yield return(StartCoroutine(m_restaurantWork.LoadData()));
				}
				while(m_restaurantWork.IsLoading)
				{
					yield return 0;
				}

				//RestaurantWork をLoadしてないのに
				//dataInitialized がtrueにって 
				//tuto.LoadStep()をしてしまう。
				if(dataInitialized == false) tuto.LoadStep();

				while(tuto.NextStep() == false)
				{
					yield return 0;
				}
			
				// Polled each frame until the tutorial reports a mode or its end.
				while(tuto != null)
				{
					if(tuto.IsTutorial1)
					{
						ChangeMode(ShopMode.Tutorial1);
						break;
					}
					else if(tuto.IsTutorial2)
					{
						ChangeMode(ShopMode.Tutorial2);
						break;
					}
					else if(tuto.IsEnd)
					{
						break;
					}

					yield return 0;
				}
			}
		
		}

		yield return(StartCoroutine(master.Login()));

		if(IsTutorial == false)
		{
			// Set directly rather than through ChangeMode, so no characters are cleared and no
			// layout is cached here.
			m_shopMode = ShopMode.Mine;
			m_beforeShopMode = ShopMode.Mine;
			yield return(StartCoroutine(m_restaurantWork.LoadData()));
			while(m_restaurantWork.IsLoading)
			{
				yield return 0;
			}

			IxtaVel.IdolEventInfo[] forceInfos = IdolWork.GetForceIdolEventInfos();
			// Only the first forced event is played, and Init waits for its script sequence to
			// finish.
			if (forceInfos != null && 0 < forceInfos.Length) {
				var paramFromBootScene = new GameWork.ScriptParamForBoot {
					idolId = forceInfos[0].cid,
					eventId = (uint)forceInfos[0].id,
					scriptName = forceInfos[0].script,
					enableQuit = (forceInfos[0].count > 0),
				};
				bool finish = false;
				System.Action onFinish = () =>
				{
					finish = true;
				};
				GameObject.Find ("SceneManager").GetComponent<SceneManager>().StartScriptSequence(paramFromBootScene, onFinish);
				while(!finish)
				{
					yield return 0;
				}
			}
			if (!IsNotConnect)
			{
				loadingQuest = true;
				QuestManager.QuestLoad (QuestLoadCbFunc, true);
				// Waits for both the quest callback and any other HTTP traffic, then clears
				// leftover errors.
				while (loadingQuest || HttpRequestManager.IsBusy())
			    {
			        yield return 0;
			    }
				HttpRequestManager.ClearError();
			}

			// Hides the recovery counter when either the recovery amount or the interval is 0.
			if (UserData.GetHpAutoRecoveryPoint() == 0 || UserData.GetAutoRecoveryIntervalSec() == 0) {
				uiController.SetVisibleRecoverCount(false);
			}
		}
		else
		{
			uiController.SetVisibleRecoverCount(false);
		}

		DebugUtil.Log("StartBGM");
		m_restaurantWork.StartBGM();

		if (GameWork.IsSetTextureTable())
		{
			GameWork.SetTextureTableToMap(isoMap);
		}
		isoMap.ClearFoodData();
		m_restaurantWork.SetFoodDataToMap(isoMap);
		isoMap.ClearFurnitureData();
		m_restaurantWork.SetFurnitureInfoToMap(isoMap);
		m_loadLayout = new LoadLayout();
		var layoutBin = GameWork.GetLayoutCache();
		// Without a cached layout the player must accept the default one, and No reboots; the
		// default is then cached so later returns reuse it.
		if (layoutBin == null)
		{
			m_confirmDefaultLayout = false;
			uiController.ShowDialogYesNo(Dialog.TYPE.NORMAL, TextResource.GetText(2228289),
				DialogHandlerConfirmDefaultLayout, null, Dialog.ALIGN.DEFAULT);
			while (!m_confirmDefaultLayout)
			{
				yield return 0;
			}
			layoutBin = RestaurantLayoutSaveLoad.LoadDefaultData();
			GameWork.CacheLayoutData(layoutBin);
		}
		var save_load = new RestaurantLayoutSaveLoad();
		m_loadLayout.layoutData = save_load.RestoreBinaryData(layoutBin);
		m_loadLayout.loadResult = isoMap.LoadResources(m_loadLayout.layoutData);

		isoMap.MapState = IsometricMap.State.Game;

		// PauseOff lets Update pass its IsPaused check and apply the layout started above.
		m_initialized = true;
		PauseOff();

	}

	/// <summary>
	/// Waits for Start, launches Init once, and returns early while data loads. Until m_firstPut is
	/// set it waits for the pending layout's resources, deserializes them and starts
	/// FadeAndPutCharacter; afterwards it drives pause state, the stage manager, queued boss
	/// battles, the back button, the floor master and the layout editor.
	/// </summary>
	void Update()
	{
		//Startが終了するフレームのUpdateから実行される。
		if(started == false)
		{
			DebugUtil.Log("RestaurantManager.Update - Start isnot finish.");
			return;
		}

		if(startInit == false)
		{
			startInit = true;
			StartCoroutine(Init());
		}

		if (master == null)
			return;
		
		master.UpdateCheckQuestInterval();

		if (m_restaurantWork.IsLoading) {
			return;
		}

		// The visitor flow runs before any pause check, so it advances even while paused.
		if (this.visitor_flow != null)
		{
			this.visitor_flow.Exec();
		}
			
		if (!m_firstPut)
		{
			//リストアデータがまだ届いていない
			if (IsPaused)
				return;

			if (m_loadLayout != null)
			{
				// Resources still loading: this repeats on the next frame.
				if (m_loadLayout.loadResult == null || !m_loadLayout.loadResult.IsCompleted)
					return;
		
				//リストアデータの受け取り
				try
				{
					// clear food on discarded food's coordinates
					// before layout was forcibly changed in old version
					if (UserData.GetSystemValidFlags().m_isLayoutSaveLoadFlagValid) {
						isoMap.Deserialize(m_loadLayout.layoutData, m_isClearDiscardedFoods);
					} else {
						isoMap.Deserialize(m_loadLayout.layoutData, true);
					}
				}
				catch (Exception e)
				{
					m_loadError = true;
					DebugUtil.LogError("Load: Exception " + e.Message);
				}
				// Reset after every load, so a false value set before a load applies to that one
				// layout only.
				if (UserData.GetSystemValidFlags().m_isLayoutSaveLoadFlagValid) {
					m_isClearDiscardedFoods = true;
				}
				m_loadLayout = null;
			}
		
			//リストア失敗.
			if (m_loadError)
			{
				// A failed restore still sets m_firstPut so the dialog appears once; outside the
				// own shop it offers a reload of the own shop, inside it offers the default
				// layout.
				ClearErrorVisitedShop();

				m_firstPut = true;
				if(sound != null) sound.PlaySe("SE_SYS_NG");
				if (!IsMyShop)
				{
					string text = TextResource.GetText(2228266);
					uiController.ShowDialogOK(Dialog.TYPE.NORMAL, text, DialogHandlerReload, null, Dialog.ALIGN.DEFAULT);
				}
				else
				{
					string text = TextResource.GetText(2228289);
					uiController.ShowDialogYesNo(Dialog.TYPE.NORMAL, text, DialogHandlerConfirmDefaultLayout2, null, Dialog.ALIGN.DEFAULT);
				}
				Fade.FadeIn(0.0f);
				inputManager.Unlock();
				return;
			}

			// Success path: ResetAllFurniture joins the callback so furniture is reset while the
			// screen is faded out, before characters are placed.
			StageManager.StartRestaurant();
			master.UpdateMap();
			if (IsMyShop)
			{
				ConditionWork.Instance.ConditionCheck(257, 0, 0, 0);
				ConditionWork.Instance.ConditionCheck(263, (uint)RestaurantWork.Instance.Reputation, 0, 0);
			}
			onFadeOutInFadeAndPutCharacterComplete += master.ResetAllFurniture;
			StartCoroutine(FadeAndPutCharacter());
			m_firstPut = true;

			IsLoadLayoutSaveSlot = false;
		}

		bool paused = IsPaused;
		m_oldPaused = paused;
		master.SetAnimationPausedForAllCharacters(paused);
		RestaurantWork.Instance.DecayIdolTension();
		if (AutoRecoveryEnabled) {
			UserData.CheckAutoRecovery();
		}

		StageManager.Update();

		// While paused only the floor master's sequence advances; boss starts, the back button and
		// normal execution wait.
		if (IsPaused)
		{
			master.ExecSequence();
			return;
		}
		
		// Held back during FadeAndPutCharacter so the battle starts only after placement
		// completes.
		if(m_isFadeAndPut == false && m_startChallengeQuestId != 0){
			StartBossBattle(m_startChallengeQuestId);
			m_startChallengeQuestId = 0;
		}

		// Outside visits and layout edit, with no fade, fade-out or HTTP request in progress, the
		// back button prompts; Yes reboots through DialogHandlerReboot with true.
		if (!IsDisregardedInput && 
			!IsVisitingShop && 
			!IsLayoutEdit && 
			!Fade.IsFading() &&
			!Fade.IsFadedOut() && 
			!HttpRequestManager.IsBusy() &&
			HardwareButton.OnPushBack())
		{
			string text = TextResource.GetText(2097211);
			uiController.ShowDialogYesNo(Dialog.TYPE.NORMAL, text, DialogHandlerReboot, true, Dialog.ALIGN.DEFAULT);
			return;
		}
		master.Exec();
		edit.Update();
	}

	/// <summary>
	/// Undoes the Awake subscriptions and clears the singleton, so IsPaused reports paused
	/// afterwards.
	/// </summary>
	void OnDestroy()
	{
		StageManager.StartRestaurantHandler -= CharacterFactory.OnStageChanged;
		StageManager.ChangeStageHandler -= ConditionWork.Instance.OnStageChanged;
		StageManager.ChangeStageHandler -= CharacterFactory.OnStageChanged;
		StageManager.OnDestroy();
		s_instance = null;
	}

	/// <summary>
	/// Touches hitting UI, arriving while input is ignored or paused, or under the cover object are
	/// dropped. A drag that is not a tap goes to OnRelease, while a drag still flagged as a tap
	/// reaches OnPressed.
	/// </summary>
	private void OnTouched(POINTER_INFO ptr)
	{
		if(inputManager.DidAnyPointerHitUI()) return;
		if (IsDisregardedInput || IsPaused)
		{
			return;
		}
		if (m_HideObject != null && m_HideObject.active)
		{
			return;
		}
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			master.OnTapped(new Vector2(ptr.devicePos.x, ptr.devicePos.y));
		}
		else if ((ptr.evt == POINTER_INFO.INPUT_EVENT.DRAG && ptr.isTap == false) ||
				 ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE ||
				 ptr.evt == POINTER_INFO.INPUT_EVENT.MOVE_OFF ||
				 ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF)
		{
			master.OnRelease(new Vector2(ptr.devicePos.x, ptr.devicePos.y));
		}
		else if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS ||
				 ptr.evt == POINTER_INFO.INPUT_EVENT.DRAG)
		{
			master.OnPressed(new Vector2(ptr.devicePos.x, ptr.devicePos.y));
		}
	}

	private void DialogHandlerReload(object sender, UI_EVENT ui_event, object arg)
	{
		switch (ui_event) 
		{
		case UI_EVENT.CLOSE:
			ReturnAndReloadMyShop();
			break;
		}
	}
	
	/// <summary>
	/// Events from the main lower panel, ignored while a fade runs; layout buttons map to
	/// LayoutEdit modes and the others open menus or dialogs.
	/// </summary>
	private void LowerPanelHandler(object sender, UI_EVENT ui_event, object arg)
	{
		if (Fade.IsFading())
		{
			DebugUtil.Log("Fading!");
			return;
		}
		switch (ui_event) 
		{
		case UI_EVENT.TAP_LYT_EDIT_FURNITURE:
			edit.ChangeMode(Restaurant.LayoutEdit.MODE.LAYOUT_START);
			break;

		case UI_EVENT.TAP_LYT_EDIT_FLOOR:
			edit.ChangeMode(Restaurant.LayoutEdit.MODE.EDIT_FLOOR_START);
			break;

		case UI_EVENT.TAP_LYT_EDIT_EXCHANGE:
			// 交換所に飛ぶ
			menuManager.ShowExchangeMenu(
				(MenuBase m, Menu.EVENT e, object a) =>
				{
					if (e == Menu.EVENT.CLOSE)
					{
						uiLowerPanel.ShowLayoutEditPanel();
						uiUpperPanel.ShowJewelPanel();
					}
				},
				null);
			uiUpperPanel.HideJewelPanel();
			break;

		case UI_EVENT.TAP_LOW_ITEM:
			master.OpenItemMenu(false);
			break;

		// The panel is hidden first; each warning's Yes goes through DialogHandlerToLayout, and No
		// there brings the main buttons back.
		case UI_EVENT.TAP_LOW_LAYOUT:
			{
				uiLowerPanel.HideCurrentPanel();
				if (IsNeedCancelChallenge == true)
				{
					string text = TextResource.GetText(786450);
					uiController.ShowDialogYesNo(Dialog.TYPE.BUTLER_WARN, text, DialogHandlerToLayout, null, Dialog.ALIGN.DEFAULT); //おもてなしを中断して、レイアウト編集を行いますか？
				}
				else if(ThemeCooking.ThemeCookingManager.Instance.IsAvailableThemeCooking() && ThemeCooking.ThemeCookingManager.Instance.IsComingNeedCancelBoss()){
					string text = TextResource.GetText(786475);
					uiController.ShowDialogYesNo(Dialog.TYPE.BUTLER_WARN, text, DialogHandlerToLayout, null, Dialog.ALIGN.DEFAULT); //プレイモードを中断して、レイアウト編集を行いますか？
				}
				else if(!StageManager.IsPermitTap)
				{
					//ボス討伐系に干渉するのでここに戻るときは何もできないように
					//レイアウト編集も出入り口から行えなくなるので問題ない。
				}
				else if(charaGene.IsIdolStaying)
				{
					string text = TextResource.GetText(2162704);
					uiController.ShowDialogYesNo(Dialog.TYPE.BUTLER_WARN, text, DialogHandlerToLayout, null, Dialog.ALIGN.DEFAULT); //おもてなし中アイドルがいます。…レイアウト編集を行いますか？
				}
				else if(master.CustomerNum > 0)
				{
					string text = TextResource.GetText(2162705);
					uiController.ShowDialogYesNo(Dialog.TYPE.BUTLER_WARN, text, DialogHandlerToLayout, null, Dialog.ALIGN.DEFAULT); //来店客を放置して…レイアウト編集を行いますか？
				}
				else
				{
					ShowLayoutMenu();
				}
			}
			break;

		// From a visited shop the challenge, idol and customer warnings are skipped; the theme
		// cooking warning still applies.
		case UI_EVENT.TAP_LOW_VISIT:
			{
				uiLowerPanel.HideCurrentPanel();
				if (IsNeedCancelChallenge == true && !IsVisitingShop)
				{
					string text = TextResource.GetText(786450);
					uiController.ShowDialogYesNo(Dialog.TYPE.BUTLER_WARN, text, DialogHandlerToVisit, null, Dialog.ALIGN.DEFAULT); //おもてなしを中断して、他の人のレストランを見に行きますか？
				}
				else if(ThemeCooking.ThemeCookingManager.Instance.IsAvailableThemeCooking() && ThemeCooking.ThemeCookingManager.Instance.IsComingNeedCancelBoss()){
					string text = TextResource.GetText(786475);
					uiController.ShowDialogYesNo(Dialog.TYPE.BUTLER_WARN, text, DialogHandlerToVisit, null, Dialog.ALIGN.DEFAULT); //プレイモードを中断して、他の人のレストランを見に行きますか？
				}
				else if(charaGene.IsIdolStaying && !IsVisitingShop)
				{
					string text = TextResource.GetText(2162697);
					uiController.ShowDialogYesNo(Dialog.TYPE.BUTLER_WARN, text, DialogHandlerToVisit, null, Dialog.ALIGN.DEFAULT); //おもてなし中アイドルがいます。…他のレストランに行きますか？
				}
				else if(master.CustomerNum > 0 && !IsVisitingShop)
				{
					string text = TextResource.GetText(2162698);
					uiController.ShowDialogYesNo(Dialog.TYPE.BUTLER_WARN, text, DialogHandlerToVisit, null, Dialog.ALIGN.DEFAULT); //現在来客中です。…他のレストランに行きますか？
				}
				else
				{
					menuManager.ShowVisitSelectPlayer(VisitPlayerSelectMenuHandler, null);
				}
			}
			break;

		case UI_EVENT.TAP_LOW_MENU:
			uiLowerPanel.HideCurrentPanel();
			menuManager.ShowMainMenu(MainMenuHandler, null);
			break;

		// StartCoroutine runs AccountForMoney only up to its first yield before PauseOff, so the
		// remaining accounting continues while the gacha menu is open.
		case UI_EVENT.TAP_LOW_GACHA:
			uiLowerPanel.HideCurrentPanel();
			PauseOn();
			StartCoroutine (AccountForMoney ());
			PauseOff();
			menuManager.ShowGachaMenu(GachaMenuHandler, null);
			break;

		// The second argument is 1 for the X buttons and 0 for the Z buttons.
		case UI_EVENT.TAP_LYT_EXTEND_X:
			edit.ChangeMode (Restaurant.LayoutEdit.MODE.EXTEND, 1);
			DebugUtil.Log (ui_event);
			break;

		case UI_EVENT.TAP_LYT_EXTEND_Z:
			edit.ChangeMode (Restaurant.LayoutEdit.MODE.EXTEND, 0);
			DebugUtil.Log (ui_event);
			break;

		case UI_EVENT.TAP_LYT_SHRINK_X:
			edit.ChangeMode (Restaurant.LayoutEdit.MODE.SHRINK, 1);
			DebugUtil.Log (ui_event);
			break;

		case UI_EVENT.TAP_LYT_SHRINK_Z:
			edit.ChangeMode (Restaurant.LayoutEdit.MODE.SHRINK, 0);
			DebugUtil.Log (ui_event);
			break;

		case UI_EVENT.TAP_LYT_ROTATE:
			edit.ChangeMode (Restaurant.LayoutEdit.MODE.ROTATE);
			break;

		case UI_EVENT.TAP_LYT_STORE:
			edit.ChangeMode (Restaurant.LayoutEdit.MODE.STORE);
			break;

		case UI_EVENT.TAP_LYT_SET_OVERALL:
			edit.ChangeMode (Restaurant.LayoutEdit.MODE.OVERALL);
			break;

		case UI_EVENT.TAP_LYT_EDIT_RETURN:
			uiUpperPanel.HideJewelPanel();
			edit.ChangeMode (Restaurant.LayoutEdit.MODE.END);
			break;

		case UI_EVENT.TAP_LYT_FURNITURE_OK:
			edit.ChangeMode (Restaurant.LayoutEdit.MODE.LAYOUT_SAVE);
			break;

		case UI_EVENT.TAP_LYT_FURNITURE_CANCEL:
			edit.ChangeMode (Restaurant.LayoutEdit.MODE.LAYOUT_RESTORE);
			break;

		case UI_EVENT.TAP_LYT_FLOOR_OK:
			edit.ChangeMode (Restaurant.LayoutEdit.MODE.EDIT_FLOOR_SAVE);
			break;

		case UI_EVENT.TAP_LYT_FLOOR_CANCEL:
			edit.ChangeMode (Restaurant.LayoutEdit.MODE.EDIT_FLOOR_RESTORE);
			break;

		case UI_EVENT.PRESS_LYT_POP:
			edit.ChangeMode (Restaurant.LayoutEdit.MODE.POP);
			break;

		case UI_EVENT.RELEASE_LYT_POP:
			break;

		case UI_EVENT.DRAG_LYT_POP:
			break;

		// The ON event selects MULTI_OFF and the OFF event selects MULTI_ON.
		case UI_EVENT.TAP_LYT_MULTI_ON:
			edit.ChangeMode (Restaurant.LayoutEdit.MODE.MULTI_OFF);
			break;

		case UI_EVENT.TAP_LYT_MULTI_OFF:
			edit.ChangeMode (Restaurant.LayoutEdit.MODE.MULTI_ON);
			break;

		case UI_EVENT.TAP_LYT_UNDO:
			edit.ChangeMode (Restaurant.LayoutEdit.MODE.UNDO);
			break;

		case UI_EVENT.TAP_LYT_REDO:
			edit.ChangeMode (Restaurant.LayoutEdit.MODE.REDO);
			break;

		// These events are ignored here, as is any unlisted event.
		case UI_EVENT.TAP_FCODE_SHOW:
		case UI_EVENT.TAP_FCODE_ENTRY:
		case UI_EVENT.TAP_NOTIFICATION_MENU_ITEM:
		case UI_EVENT.TAP_NOTIFICATION_MENU_DELETE:
		case UI_EVENT.TAP_GIFTBOX_MENU_GET_ALL:
		case UI_EVENT.TAP_GIFTBOX_MENU_ITEM:
		case UI_EVENT.TAP_GIFTBOX_MENU_RECEIVE:
		case UI_EVENT.TAP_VISIT_NONFRIEND_RETURN:
		case UI_EVENT.TAP_VISIT_FRIEND_RETURN:
		case UI_EVENT.TAP_VISIT_FRIEND_ENTRY:
		case UI_EVENT.TAP_VISIT_FRIEND_EXIT:
		case UI_EVENT.TAP_VISIT_FRIEND_EAT:
		case UI_EVENT.TAP_PLUSPASS_WINDOW_EDIT:
		case UI_EVENT.TAP_PLUSPASS_WINDOW_RETURN:
		case UI_EVENT.TAP_PLUSPASS_EDITOR_NEXT:
		case UI_EVENT.TAP_PLUSPASS_EDITOR_RETURN:
		case UI_EVENT.TAP_FRIENDCODE_WINDOW_CLOSE:
		case UI_EVENT.TAP_FRIENDCODE_WINDOW_COPY:
		case UI_EVENT.TAP_FRIENDCODE_WINDOW_REVIEW:
		case UI_EVENT.TAP_FRIENDCODE_INPUT_NEXT:
		case UI_EVENT.TAP_FRIENDCODE_INPUT_RETURN:
		case UI_EVENT.TAP_FRIENDCODE_CONFIRM_NEXT:
		case UI_EVENT.TAP_FRIENDCODE_CONFIRM_RETURN:
		default:
			break;
		}
	}

	/// <summary>
	/// Panel used while visiting. Its visit button repeats the TAP_LOW_VISIT checks but hides
	/// whichever panel the save/load flag selects; the other buttons drive the visitor flow, which
	/// exists only in a visit mode.
	/// </summary>
	private void LowerVisitFriendPanelHandler(object sender, UI_EVENT ui_event, object arg)
	{
		if (Fade.IsFading())
		{
			DebugUtil.Log("Fading!");
			return;
		}
		switch (ui_event) 
		{
		case UI_EVENT.TAP_LOW_VISIT:
			if (UserData.GetSystemValidFlags().m_isLayoutSaveLoadFlagValid)
			{
				uiLowerVisitFriendPanel.HideCurrentPanel();
			}
			else
			{
				uiLowerPanel.HideCurrentPanel();
			}
			if (IsNeedCancelChallenge == true && !IsVisitingShop)
			{
				string text = TextResource.GetText(786450);
				uiController.ShowDialogYesNo(Dialog.TYPE.BUTLER_WARN, text, DialogHandlerToVisit, null, Dialog.ALIGN.DEFAULT); //おもてなしを中断して、他の人のレストランを見に行きますか？
			}
			else if(ThemeCooking.ThemeCookingManager.Instance.IsAvailableThemeCooking() && ThemeCooking.ThemeCookingManager.Instance.IsComingNeedCancelBoss()){
				string text = TextResource.GetText(786475);
				uiController.ShowDialogYesNo(Dialog.TYPE.BUTLER_WARN, text, DialogHandlerToVisit, null, Dialog.ALIGN.DEFAULT); //プレイモードを中断して、他の人のレストランを見に行きますか？
			}
			else if(charaGene.IsIdolStaying && !IsVisitingShop)
			{
				string text = TextResource.GetText(2162697);
				uiController.ShowDialogYesNo(Dialog.TYPE.BUTLER_WARN, text, DialogHandlerToVisit, null, Dialog.ALIGN.DEFAULT); //おもてなし中アイドルがいます。…他のレストランに行きますか？
			}
			else if(master.CustomerNum > 0 && !IsVisitingShop)
			{
				string text = TextResource.GetText(2162698);
				uiController.ShowDialogYesNo(Dialog.TYPE.BUTLER_WARN, text, DialogHandlerToVisit, null, Dialog.ALIGN.DEFAULT); //現在来客中です。…他のレストランに行きますか？
			}
			else
			{
				menuManager.ShowVisitSelectPlayer(VisitPlayerSelectMenuHandler, null);
			}
			break;

		case UI_EVENT.TAP_VISIT_NONFRIEND_RETURN:
			visitor_flow.Leave();
			uiLowerVisitFriendPanel.HideCurrentPanel();
			break;

		case UI_EVENT.TAP_VISIT_FRIEND_RETURN:
			visitor_flow.Leave();
			uiLowerVisitFriendPanel.HideCurrentPanel();
			break;

		case UI_EVENT.TAP_VISIT_FRIEND_ENTRY:
			visitor_flow.Enter();
			uiLowerVisitFriendPanel.ShowVisitNonFriendPanel();
			break;

		case UI_EVENT.TAP_VISIT_FRIEND_EXIT:
			visitor_flow.Leave();
			uiLowerVisitFriendPanel.HideCurrentPanel();
			break;

		case UI_EVENT.TAP_VISIT_FRIEND_EAT:
			visitor_flow.Eat();
			break;
		}
	}

	private void LowerLayoutSaveLoadPanelHandler(object sender, UI_EVENT ui_event, object arg)
	{
		if (Fade.IsFading())
		{
			DebugUtil.Log("Fading!");
			return;
		}
		switch (ui_event) 
		{
		case UI_EVENT.TAP_LYT_EDIT_CANCEL_SAVE_LOAD:
			edit.ChangeMode(Restaurant.LayoutEdit.MODE.EXIT_CANCEL_SAVE_LOAD);
			break;

		case UI_EVENT.TAP_LYT_EDIT_CHANGE_TO_LOAD:
			edit.ChangeMode(Restaurant.LayoutEdit.MODE.SHOW_DIALOG_CHANGE_TO_LOAD);
			break;

		case UI_EVENT.TAP_LYT_EDIT_CHANGE_TO_SAVE:
			edit.ChangeMode(Restaurant.LayoutEdit.MODE.SHOW_DIALOG_CHANGE_TO_SAGE);
			break;

		case UI_EVENT.TAP_LYT_EDIT_LOAD_LAYOUT:
			edit.ChangeMode(Restaurant.LayoutEdit.MODE.EDIT_LOAD_LAYOUT);
			break;

		case UI_EVENT.TAP_LYT_EDIT_SAVE_LAYOUT:
			edit.ChangeMode(Restaurant.LayoutEdit.MODE.EDIT_SAVE_LAYOUT);
			break;
		}
	}

	private void CenterLayoutSaveLoadPanelHandler(object sender, UI_EVENT ui_event, object arg)
	{
		if (Fade.IsFading())
		{
			DebugUtil.Log("Fading!");
			return;
		}
		switch (ui_event) 
		{
		// Slot buttons 1 to 10 pass their own number to EDIT_LAYOUT.
		case UI_EVENT.TAP_LYT_EDIT_LAYOUT_1:
			edit.ChangeMode(Restaurant.LayoutEdit.MODE.EDIT_LAYOUT, 1);
			break;

		case UI_EVENT.TAP_LYT_EDIT_LAYOUT_2:
			edit.ChangeMode(Restaurant.LayoutEdit.MODE.EDIT_LAYOUT, 2);
			break;

		case UI_EVENT.TAP_LYT_EDIT_LAYOUT_3:
			edit.ChangeMode(Restaurant.LayoutEdit.MODE.EDIT_LAYOUT, 3);
			break;

		case UI_EVENT.TAP_LYT_EDIT_LAYOUT_4:
			edit.ChangeMode(Restaurant.LayoutEdit.MODE.EDIT_LAYOUT, 4);
			break;

		case UI_EVENT.TAP_LYT_EDIT_LAYOUT_5:
			edit.ChangeMode(Restaurant.LayoutEdit.MODE.EDIT_LAYOUT, 5);
			break;

		case UI_EVENT.TAP_LYT_EDIT_LAYOUT_6:
			edit.ChangeMode(Restaurant.LayoutEdit.MODE.EDIT_LAYOUT, 6);
			break;

		case UI_EVENT.TAP_LYT_EDIT_LAYOUT_7:
			edit.ChangeMode(Restaurant.LayoutEdit.MODE.EDIT_LAYOUT, 7);
			break;

		case UI_EVENT.TAP_LYT_EDIT_LAYOUT_8:
			edit.ChangeMode(Restaurant.LayoutEdit.MODE.EDIT_LAYOUT, 8);
			break;

		case UI_EVENT.TAP_LYT_EDIT_LAYOUT_9:
			edit.ChangeMode(Restaurant.LayoutEdit.MODE.EDIT_LAYOUT, 9);
			break;

		case UI_EVENT.TAP_LYT_EDIT_LAYOUT_10:
			edit.ChangeMode(Restaurant.LayoutEdit.MODE.EDIT_LAYOUT, 10);
			break;

		case UI_EVENT.TAP_LYT_EDIT_NOW_LAYOUT_SAVE:
			edit.ChangeMode(Restaurant.LayoutEdit.MODE.EDIT_NOW_LAYOUT_SAVE);
			break;

		case UI_EVENT.TAP_LYT_EDIT_NOW_LAYOUT_LOAD:
			edit.ChangeMode(Restaurant.LayoutEdit.MODE.EDIT_NOW_LAYOUT_LOAD);
			break;

		case UI_EVENT.TAP_LYT_EDIT_INIT_LAYOUT_LOAD:
			edit.ChangeMode(Restaurant.LayoutEdit.MODE.EDIT_INIT_LAYOUT_LOAD);
			break;

		case UI_EVENT.TAP_LYT_EDIT_LOCKED_LAYOUT_SAVE_SLOT:
			edit.ChangeMode(Restaurant.LayoutEdit.MODE.START_RESERVE_UNLOCK_LAYOUT_SAVE_SLOT);
			break;

		case UI_EVENT.TAP_LYT_EDIT_UNABLE_LAYOUT_SAVE_SLOT:
			edit.ChangeMode(Restaurant.LayoutEdit.MODE.SHOW_DIALOG_TAP_UNABLE_LAYOUT_SLOT);
			break;

		}
	}

	/// <summary>
	/// Stands in for the layout buttons of LowerPanelHandler when the save/load flag is set;
	/// returning hides this panel before ending the edit.
	/// </summary>
	private void LowerLayoutBasePanelHandler(object sender, UI_EVENT ui_event, object arg)
	{
		if (Fade.IsFading())
		{
			DebugUtil.Log("Fading!");
			return;
		}
		switch (ui_event) 
		{
		case UI_EVENT.TAP_LYT_EDIT_FURNITURE:
			edit.ChangeMode(Restaurant.LayoutEdit.MODE.LAYOUT_START);
			break;

		case UI_EVENT.TAP_LYT_EDIT_FLOOR:
			edit.ChangeMode(Restaurant.LayoutEdit.MODE.EDIT_FLOOR_START);
			break;

		case UI_EVENT.TAP_LYT_EDIT_EXCHANGE:
			// 交換所に飛ぶ
			menuManager.ShowExchangeMenu(
				(MenuBase m, Menu.EVENT e, object a) =>
				{
					if (e == Menu.EVENT.CLOSE)
					{
						uiLowerLayoutBasePanel.ShowLayoutEditPanel();
						uiUpperPanel.ShowJewelPanel();
					}
				},
				null);
			uiUpperPanel.HideJewelPanel();
			break;

		case UI_EVENT.TAP_LYT_EDIT_SAVE_LOAD_LAYOUT:
			edit.ChangeMode(Restaurant.LayoutEdit.MODE.EDIT_SAVE_LOAD_LAYOUT_SAVE_START);
			break;

		case UI_EVENT.TAP_LYT_EDIT_RETURN:
			uiLowerLayoutBasePanel.HideCurrentPanel();
			uiUpperPanel.HideJewelPanel();
			edit.ChangeMode(Restaurant.LayoutEdit.MODE.END);
			break;

		case UI_EVENT.TAP_LYT_EDIT_START_LAYOUT_SAVE:
			edit.ChangeMode(Restaurant.LayoutEdit.MODE.START_LAYOUT_SAVE_MODE);
			break;

		case UI_EVENT.TAP_LYT_EDIT_START_LAYOUT_LOAD:
			edit.ChangeMode(Restaurant.LayoutEdit.MODE.START_LAYOUT_LOAD_MODE);
			break;
		}
	}

	/// <summary>
	/// Yes first cancels a running challenge or pending theme cooking boss, then opens layout edit;
	/// No brings the main buttons back.
	/// </summary>
	private void DialogHandlerToLayout(object sender, UI_EVENT ui_event, object arg)
	{
		switch (ui_event) 
		{
		case UI_EVENT.TAP_YES:
			if (IsNeedCancelChallenge == true)
			{
				Instance.CancelBossBattle(0);
				{
					ShowLayoutMenu();
				}
			}
			else if(ThemeCooking.ThemeCookingManager.Instance.IsAvailableThemeCooking() && ThemeCooking.ThemeCookingManager.Instance.IsComingNeedCancelBoss()){
				ThemeCooking.ThemeCookingManager.Instance.CancelBoss();
				{
					ShowLayoutMenu();
				}
			}
			else
			{
				ShowLayoutMenu();
			}
			break;

		case UI_EVENT.TAP_NO:
			uiLowerPanel.ShowMainButtonPanel();
			break;
		}
	}

	/// <summary>
	/// No restores the visit panel inside a visited shop and the main buttons elsewhere.
	/// </summary>
	private void DialogHandlerToVisit(object sender, UI_EVENT ui_event, object arg)
	{
		switch (ui_event) 
		{
		case UI_EVENT.TAP_YES:
			menuManager.ShowVisitSelectPlayer(VisitPlayerSelectMenuHandler, null);
			break;

		case UI_EVENT.TAP_NO:
			if (IsVisitingShop)
			{
				uiLowerVisitFriendPanel.ShowVisitPanelFromState();
			}
			else
			{
				uiLowerPanel.ShowMainButtonPanel();
			}
			break;
		}
	}

	/// <summary>
	/// arg is the player id boxed as uint by VisitShopRequest. No opens that player's popup, whose
	/// helper flag is set only from the own or a friend's shop, for a different player, and when
	/// eating was not chosen.
	/// </summary>
	private void DialogHandlerVisitRequest(object sender, UI_EVENT ui_event, object arg)
	{
		switch (ui_event) 
		{
		case UI_EVENT.TAP_YES:
			if (IsNeedCancelChallenge == true)
			{
				Instance.CancelBossBattle(0);
			}
			else if(ThemeCooking.ThemeCookingManager.Instance.IsAvailableThemeCooking() && ThemeCooking.ThemeCookingManager.Instance.IsComingNeedCancelBoss()){
				ThemeCooking.ThemeCookingManager.Instance.CancelBoss();
			}
			
			VisitPlayerSelectHandler((uint)arg);
			break;

		case UI_EVENT.TAP_NO:
			{
				uint player_id = (uint)arg;
				var player = CommunityWork.getPlayerInfo(player_id);
				bool is_halp = (IsMyShop || IsFriendsShop) && 
							(player_id != VisitingShopPlayerId) &&
							VisitingEatSelected == false;
				var status = player.friend ? 
						Community.PLAYER_STATUS.IN_FRIEND :
						Community.PLAYER_STATUS.IN_FR_OUT;
				menuManager.ShowPlayerPopup(player_id, player.name, status, is_halp);
			}
			break;
		}
	}

	/// <summary>
	/// A selected player is visited after cancelling any running challenge or theme cooking boss;
	/// on close the lower panel is restored only if the main panel is not already visible.
	/// </summary>
	private void VisitPlayerSelectMenuHandler(MenuBase sender, Menu.EVENT ui_event, object arg) {
		switch (ui_event) 
		{
		case Menu.EVENT.PLAYER_SELECTED:
			{
				var menu = sender as MenuPlayer;
				
				if (IsNeedCancelChallenge == true)
				{
					Instance.CancelBossBattle(0);
				}
				else if(ThemeCooking.ThemeCookingManager.Instance.IsAvailableThemeCooking() && ThemeCooking.ThemeCookingManager.Instance.IsComingNeedCancelBoss()){
					ThemeCooking.ThemeCookingManager.Instance.CancelBoss();
				}
				
				VisitPlayerSelectHandler(menu.LastSelectedPlayerID);
			}
			break;
		
		case Menu.EVENT.CLOSE:
			if (!uiLowerPanel.IsVisible)
			{
				if (IsVisitingShop)
				{
					uiLowerVisitFriendPanel.ShowVisitPanelFromState();
				}
				else
				{
					uiLowerPanel.ShowMainButtonPanel();
				}
				
			}
			break;
		}
	}

	/// <summary>
	/// Aborts battles and runs clearance before switching mode, then shows the friend entry panel
	/// or the non-friend panel.
	/// </summary>
	private void VisitPlayerSelectHandler(uint player_id)
	{
		StageManager.AbortBattle();
		master.Clearance();
		VisitShop(player_id);
		if (IsFriendsShop)
		{
			uiLowerPanel.HideCurrentPanel();
			uiLowerVisitFriendPanel.ShowVisitFriendEntryPanel();
		}
		else
		{
			uiLowerPanel.HideCurrentPanel();
			uiLowerVisitFriendPanel.ShowVisitNonFriendPanel();
		}
	}

	private void MainMenuHandler(MenuBase sender, Menu.EVENT menu_event, object arg) {
		switch(menu_event)
		{
		case Menu.EVENT.CLOSE:
			uiLowerPanel.ShowMainButtonPanel();
			break;
		}
	}

	/// <summary>
	/// The quest check runs only when a draw happened before the menu closed.
	/// </summary>
	private void GachaMenuHandler(MenuBase sender, Menu.EVENT menu_event, object arg)
	{
		switch(menu_event)
		{
		case Menu.EVENT.CLOSE:
		{
			var gacha = sender as MenuGacha;

			if(gacha != null && gacha.GachaDrawn) {
				master.CheckQuest();
			}

			uiLowerPanel.ShowMainButtonPanel();
		}
			break;
		}
	}

	/// <summary>
	/// arg must be a boxed bool: true from the back-button prompt records two conditions before
	/// rebooting, false from network errors reboots directly.
	/// </summary>
	private void DialogHandlerReboot(object sender, UI_EVENT ui_event, object arg)
	{
		bool increment_gacen = (bool)arg;
		switch(ui_event)
		{
		case UI_EVENT.TAP_OK:
		case UI_EVENT.TAP_YES:
			if(increment_gacen){
				ConditionWork.Instance.ConditionCheck(274, 0, 0, 0);
				ConditionWork.Instance.ConditionCheck(275, 0, 0, 0);
			}
			Reboot();
			break;
		}
	}

	/// <summary>
	/// Init waits for Yes; No reboots.
	/// </summary>
	private void DialogHandlerConfirmDefaultLayout(object sender, UI_EVENT ui_event, object arg)
	{
		switch (ui_event)
		{
		case UI_EVENT.TAP_YES:
			m_confirmDefaultLayout = true;
			break;
		case UI_EVENT.TAP_NO:
			Reboot();
			break;
		}
	}

	/// <summary>
	/// Used after a failed restore in the own shop: Yes caches the default layout and reloads it.
	/// </summary>
	private void DialogHandlerConfirmDefaultLayout2(object sender, UI_EVENT ui_event, object arg)
	{
		switch (ui_event)
		{
		case UI_EVENT.TAP_YES:
			GameWork.CacheLayoutData(RestaurantLayoutSaveLoad.LoadDefaultData());
			ReturnAndReloadMyShop();
			break;
		case UI_EVENT.TAP_NO:
			Reboot();
			break;
		}
	}

	/// <summary>
	/// On suspend, packs local time into pauseTime and saves; on resume, unloads unused assets,
	/// unpacks the time and reacts to the elapsed minutes.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		if (pause)
		{
			DebugUtil.Log("Restaurant Pause");
			
			{
				DateTime now = DateTime.Now;
				
				// Bits 0 to 10 hold minutes since midnight (at most 1439, which fits 11 bits), 11
				// to 15 the day, 16 to 19 the month and 20 to 31 the year; e.g. 14:30 packs to 870
				// in the low bits. Seconds are dropped.
				pauseTime = (uint)(now.Hour * 60 + now.Minute) & 0x7ff;
				pauseTime |= ((uint)now.Day & 0x1f) << 11;
				pauseTime |= ((uint)now.Month & 0xf) << 16;
				pauseTime |= ((uint)now.Year & 0xfff) << 20;
			}
			
			UserData.Save();
			ConditionWork.Instance.Save();
		}
		else
		{
			DebugUtil.Log("UnloadUnusedAssets");
			Resources.UnloadUnusedAssets();
			// 0 is the initial value before any suspension was recorded, and nothing is checked
			// then.
			if (pauseTime == 0)
			{
				return;
			}
			
			var vowelList = new int[5];
			vowelList[0] = (int)(pauseTime >> 20) & 0xfff;
			vowelList[1] = (int)(pauseTime >> 16) & 0xf;
			vowelList[2] = (int)(pauseTime >> 11) & 0x1f;
			int hm = (int)pauseTime & 0x7ff;
			vowelList[3] = hm / 60;
			vowelList[4] = hm % 60;
			
			// Elapsed time is measured to the minute because seconds were dropped; suspended at
			// 14:30:59 and resumed at 14:31:00 counts as one minute.
			DateTime pastDate = new DateTime(vowelList[0], vowelList[1], vowelList[2],
				vowelList[3], vowelList[4], 0);
			DateTime now = DateTime.Now;
			
			TimeSpan t = now - pastDate;
			// After 15 minutes or more a wake-up voice may play; after at least one minute the own
			// shop, when not paused, also runs WakeUp.
			if ((int)t.TotalMinutes >= 15)
			{
				string voice_name = WakeupVoice.Check(1);
				if (!string.IsNullOrEmpty(voice_name))
				{
					sound.PlayVoice(voice_name);
				}
			}
			if ((int)t.TotalMinutes >= 1 && master != null && IsMyShop && !IsPaused)
			{
				master.WakeUp();
			}
		}
	}

	void OnApplicationQuit()
	{
		UserData.Save();
	}

	internal void HttpRequest(RequestData request) {
		StartCoroutine(httpRequest(request));
	}

	/// <summary>
	/// Retries each frame until the request manager accepts the request.
	/// </summary>
	IEnumerator httpRequest(RequestData request) {
		while (!HttpRequestManager.AddRequest(request)) yield return 0;
	}

	/// <summary>
	/// Stops the generator, saves (own shop only), fades out BGM, destroys the network manager and
	/// tutorial objects, then asks the scene manager to return to boot.
	/// </summary>
	public void Reboot()
	{
		DebugUtil.Log("Reboot");
		charaGene.Stop();
		Save();
		sound.StopBgmQueue(0.5f);
		
		var networkManagerObject = GameObject.Find("NetworkManager");
		if (networkManagerObject != null)
		{
			GameObject.Destroy(networkManagerObject);
		}
		var tutorialObject = GameObject.Find("Tutorial");
		if (tutorialObject != null)
		{
			GameObject.Destroy(tutorialObject);
		}
		GameObject.Find ("SceneManager").GetComponent<SceneManager>().ReturnBoot();
	}

	IEnumerator loadBootScene()
	{
		Fade.FadeOut(Color.black, 0.5f);
		while (Fade.IsFading ()) 
			yield return 0;
		yield return Application.LoadLevelAsync("Boot");
	}

	public void RebootRestaurant()
	{
		StartCoroutine(loadRestaurantScene());
	}

	IEnumerator loadRestaurantScene()
	{
		yield return Application.LoadLevelAsync("Restaurant");
	}

	/// <summary>
	/// 0 ends the quest wait and code 1 reboots at once; other codes show a dialog, and only the
	/// non-fatal one lets Init continue by clearing loadingQuest on OK.
	/// </summary>
	void QuestLoadCbFunc(uint error)
	{
		if (error == 0){
			loadingQuest = false;
		}
		else if(error == 1){
			Reboot();
		}
		else{
			bool isFatal = NetworkManager.IsFatalError(error);
			string text = NetworkManager.GetErrorMessage(error, true);
			if (!isFatal)
			{
				uiController.ShowDialogOK(Dialog.TYPE.NORMAL, text, DialogHandlerQuestLoadError, null, Dialog.ALIGN.DEFAULT);
			}
			else
			{
				uiController.ShowDialogOK(Dialog.TYPE.NORMAL, text, DialogHandlerReboot, false, Dialog.ALIGN.DEFAULT);
			}
			DebugUtil.LogWarning("QuestLoadCb:communicate error " + error.ToString("x4"));
		}
	}

	void DialogHandlerQuestLoadError(object sender, UI_EVENT ui_event, object arg)
	{
		switch (ui_event)
		{
		case UI_EVENT.TAP_OK:
			loadingQuest = false;
			break;
		case UI_EVENT.TAP_YES:
			loadingQuest = false;
			break;
		}
	}

	/// <summary>
	/// Pairs parsed layout data with its pending resource load.
	/// </summary>
	private class LoadLayout
	{
		public MapSystem.LayoutData layoutData;
		public MapSystem.ILoadResult loadResult;
	}

	/// <summary>
	/// Bridges the map's resource dictionary to ResourceManager, with resources identified by CRC.
	/// </summary>
	private class Loader : MapSystem.ResourceDictionary.ILoader
	{
		public MapSystem.ResourceDictionary.Resource Load(uint crc, System.Type type)
		{
			// Only textures and prefabs are accepted; textures are requested with mipmaps.
			if (type != typeof(Texture2D) && type != typeof(GameObject)) {
				DebugUtil.LogError("only Texture2D or GameObject supported.");
				return null;
			}
			bool mipmap = (type == typeof(Texture2D));
			int id = resourceManager.Load(crc, mipmap);
			return new MapSystem.ResourceDictionary.Resource(crc, id);
		}

		/// <summary>
		/// A null asset is logged and not unloaded.
		/// </summary>
		public void Unload(uint crc, UnityEngine.Object asset)
		{
			if (asset == null)
			{
				DebugUtil.LogError("invalid resource : crc = " + string.Format("{0, 8:x8}", crc));
				return;
			}
			resourceManager.Unload(crc);
		}

		/// <summary>
		/// Polled by the dictionary: once the manager is done, the resource gets either Error or
		/// its asset, and Finished stops further polling.
		/// </summary>
		public void Update(MapSystem.ResourceDictionary.Resource resource) 
		{
			if (resource.Finished)
			{
				return; // resouce loaded or error occured already.
			}
			
			if (!resourceManager.IsDone(resource.HashCode)) {
				return; // load continues.
			}

			if (resourceManager.IsError(resource.HashCode)) {
				// resource not loaded because error occured.
				resource.Error = true;
			} else {
				// resource loaded.
				resource.Asset = resourceManager.GetObject(resource.HashCode);
			}
			resource.Finished = true;
		}

		public Loader(ResourceManager resourceManager)
		{
			this.resourceManager = resourceManager;
		}

		private readonly ResourceManager resourceManager = null;
	}
}
