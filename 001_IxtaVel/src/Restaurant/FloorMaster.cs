/*
 * Runs one restaurant floor: it tracks seats, routes screen taps, and hands work to an event queue
 * whose results it applies to layout, characters and saved data. The constructor builds the
 * customer, event and character managers and gives each one this object, so they can call back
 * into the seat and food methods here. Login must run before most other methods, because it sets
 * m_restaurant_work and m_local_save_work and those two are read throughout. UpdateMap rebuilds
 * the seat lists, StartShop queues the opening events, and Exec is then called repeatedly to run
 * queued events and handle the idle wake-up and fever doors. UpdateWorkFromRes merges a server
 * response into user data while keeping local money and points from dropping.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using ThemeCooking;
using IxtaVel;
using Restaurant;

namespace Restaurant
{
	//! 管理
	public class FloorMaster
	{
		/// <summary>
		/// PutFoodOnTheTable compares the serving-food count with this value using equality, so the
		/// low-stock line is spoken only when the count equals exactly 5 right after a placement.
		/// </summary>
		private const int PoorFoodStockCount = 5;
		/// <summary>
		/// Gap, in the units returned by TimeUtil.GetNowTime, between two unpaused Exec calls that
		/// makes Exec call WakeUp. The value is 3 * 60 = 180.
		/// </summary>
		private const uint ReLogInWait = 3u * 60u;
		/// <summary>
		/// Range for the door-knock counter in OnTapped. Random.Range with ints excludes its upper
		/// bound, which is why the call adds 1: the counter is reset to a value from 10 to 100
		/// inclusive.
		/// </summary>
		private const int TapDoorIdolCounterBase = 10;
		private const int TapDoorIdolCounterMax = 100;

		private LowerPanel uiLowerPanel;
		public CustomerManager customerManager;
		private EventManager eventManager;
		public CharacterManager charaManager;

		/// <summary>
		/// A seat is either in this list or a value in m_reserved_seats. ReserveSeat moves it out
		/// of this list and VacateSeat moves it back. UpdateMap refills the list from the layout
		/// and empties the reservations.
		/// </summary>
		private List<SeatInfo> m_vacant_seats = new List<SeatInfo>();
		/// <summary>
		/// Keyed by the customer sitting there. The food, money and leave-direction methods index
		/// this with the customer, so a customer without a reservation makes the indexer throw
		/// KeyNotFoundException.
		/// </summary>
		private Dictionary<CustomerBehaviour, SeatInfo> m_reserved_seats = new Dictionary<CustomerBehaviour, SeatInfo>();

		//古い情報の時、報酬など使うと古い時のものが出てくるので更新時に更新する。
		public int RevivedPointAtVisitingShop { get; set; }	//!< 来店時の行動力（古い可能性あり）
		//!< 次回更新時に置き換えるユーザデータ
		public SimpleUserData NewUserData {
			get { return m_new_user_data; }
			set { m_new_user_data = value; }
		}

		/// <summary>
		/// Maps a food rating to a signed divisor. A positive divisor raises the crowded
		/// coefficient by NPSK_CONFUSION_INC / div, and a negative one lowers it by
		/// NPSK_CONFUSION_DEC / -div, with at least 1 either way. With INC = 8, VeryGood gives 8 /
		/// 2 = 4 and Good gives 2. Any rating missing from this table makes the indexer throw.
		/// </summary>
		private static readonly Dictionary<FoodRating, int> foodRatingToCrowdedCoefficientDiv = new Dictionary<FoodRating, int> {
			{ FoodRating.Excellent, 1 },
			{ FoodRating.VeryGood,  2 },
			{ FoodRating.Good,      4 },
			{ FoodRating.Average,  -2 },
			{ FoodRating.Poor,     -1 },
			{ FoodRating.Bad,      -1 },
		};

		/// <summary>
		/// The character accessors pass through to charaManager and can return null.
		/// ExecEventVisitorLeave checks HeroineGO before using it.
		/// </summary>
		public GameObject HeroineGO {
			get { return charaManager.HeroineGO; }
		}

		public GameObject ButlerGO {
			get { return charaManager.ButlerGO; }
		}

		public GameObject IdolAssistantGO {
			get { return charaManager.IdolAssistantGO; }
		}

		public GameObject FriendChefGO {
			get { return charaManager.FriendChefGO; }
		}

		public void ExecEventHeroineSet()
		{
			charaManager.HeroineSet();
		}

		public void ExecEventButlerSet()
		{
			// The assistant id is copied from user data only when none is stored yet (value <= 0),
			// so an existing id is kept. The limit is reset every time to the current time plus
			// the employee timer. SetIdolShopAssistantInfo applies the same rule.
			if (m_local_save_work.m_idolShopAssistant <= 0 && UserData.GetEmployeeIdolID() > 0) {
				m_local_save_work.m_idolShopAssistant = UserData.GetEmployeeIdolID();
			}
			m_local_save_work.m_idolShopAssistantLimit = TimeUtil.GetNowTime() + UserData.GetEmployeeTimer();
			charaManager.ButlerSet();
		}

		public void ExecEventCustomerSet(CustomerInfo customer_info)
		{
			customerManager.CreateSittingCustomer(customer_info);
		}

		public void ExecEventCustomerCome(CustomerInfo customer_info)
		{
			// No customer is created while the layout is being edited, and the waiting count does
			// not change.
			if (RestaurantManager.Instance.IsLayoutEdit) {
				DebugUtil.LogWarning("customer can't come in LayoutEditMode.");
				return;
			}
			// A null result means no customer was spawned. The early return keeps
			// m_wait_customer_num unchanged, and CanEnterShop allows a new entry only while that
			// count is below 1.
			GameObject customer = customerManager.CreateCustomer(customer_info);
			if (customer == null)
			{
				return;
			}

			// 入店者の生成が成功した場合のみ処理
			if (RestaurantManager.Instance.IsTutorial) 
			{
				CustomerBlock = true;
			}
			m_wait_customer_num++;
		}


		/// <summary>
		/// Expects the CameraMoveInfo built by AddEventSetCameraMove. The target may be a
		/// CustomerBehaviour or a GameObject; any other target type, or a null argument, is ignored
		/// without moving the camera.
		/// </summary>
		public void ExecEventSetCameraMove(object obj)
		{
			if (obj == null) {
				return;
			}
			var info = obj as CameraMoveInfo;
			if (info == null) {
				return;
			}
			var cust = info.target as CustomerBehaviour;
			if (cust != null) {
				SetCameraMoveTo(cust.transform.localPosition, info.targeting_time);
			} else {
				var go = info.target as GameObject;
				if (go != null) {
					SetCameraMoveTo(go.transform.localPosition, info.targeting_time);
				}
			}
		}

		public void ExecEventFriendChefSet()
		{
			charaManager.FriendChefSet();
		}

		public void ExecEventVisitorSet()
		{
			charaManager.VisitorSet(customerManager.CreateVisitorCustomer());
		}

		public void ExecEventVisitorLeave(ScareclowBehaviour.Callback callback)
		{
			if (HeroineGO == null) {
				return;
			}

			var heroineGO = HeroineGO.GetComponent<CustomerBehaviour>();
			// GetVisitorLeaveDirection returns a zero vector when the heroine has no reserved
			// seat.
			var direction = GetVisitorLeaveDirection(heroineGO);

			heroineGO.FinishVisiting(direction);

			ShowPopUpOnFriendLeaving();

			if (callback != null) {
				// The callback is added to the friend chef's OnDestroyPop. It is not invoked here.
				FriendChefGO.GetComponent<ScareclowBehaviour>().OnDestroyPop += callback;
			}
		}

		/// <summary>
		/// The argument must be the ReserveCommunicateParam queued by ReserveCommunicate. The cast
		/// throws InvalidCastException for any other type.
		/// </summary>
		public void ExecEventExternalCommunicate(object obj)
		{
			ReserveCommunicateParam param = (ReserveCommunicateParam)obj;
			// The variable is declared before the handler call so that the failure lambda captures
			// it. If the failure is reported after the handler returns, the queued error event
			// carries the request the handler returned.
			RequestData request = null;
			request = (RequestData)param.handler(param.arg, (uint error) => {
				// 送信失敗時。
				eventManager.AddEvent(EventManager.TYPE.EXTERNAL_COMMUNICATE_ERROR, new object[]{ error, request });
			});
			// A null return from the handler means there is nothing to send, and no HTTP request
			// is started.
			if (request != null) {
				RestaurantManager.Instance.HttpRequest(request);
			}
		}

		public void ExecEventErrorExternalCommunicate(object obj)
		{
			// Expects the array { uint error, RequestData request } that the failure lambda in
			// ExecEventExternalCommunicate builds.
			object[] os = obj as object[];
			uint error = (uint)os[0];
			RequestData request = os[1] as RequestData;

			if (request == null) {
				DebugUtil.LogError("send request is null?");
				return;
			}

			// Does nothing while another request is still in flight, and clears an error left over
			// from an earlier request before showing a new one.
			if (HttpRequestManager.IsBusy()) {
				DebugUtil.LogError("in communicating?");
				return;
			}

			if (HttpRequestManager.IsError()) {
				DebugUtil.LogError("not called clear error?");
				HttpRequestManager.ClearError();
			}

			// Error code 1 shows no dialog and only reboots when the request asks for it. Every
			// other code plays the failure sound, shows a message, and reboots after OK if the
			// error is fatal or the request asks for a reboot.
			if (error == 1u) {
				if (request.Reboot) {
					RestaurantManager.Instance.Reboot();
				}
			} else {
				bool is_fatal = NetworkManager.IsFatalError(error);
				string text = NetworkManager.GetErrorMessage(error, is_fatal);
				PlaySe("SE_SYS_NG");
				m_uiController.ShowDialogOK(Dialog.TYPE.NORMAL, text, (s, e, a) => {
					if (e == UI_EVENT.TAP_OK) {
						if (is_fatal || request.Reboot) {
							RestaurantManager.Instance.Reboot();
						}
					}
				});
			}
		}

		public void ExecEventAwakeChallenge()
		{
			RestaurantManager.Instance.StageManager.Awake(RestaurantManager.Instance.StartBattleAcceptHandler);
		}

		public Dictionary<CustomerBehaviour, SeatInfo> ReservedSeats {
			get { return m_reserved_seats; }
		}

		/// <summary>
		/// Replacement user data set from outside. UpdateWorkFromRes applies it only when the
		/// player level changes, keeps the current money and event point, then clears it.
		/// </summary>
		private SimpleUserData m_new_user_data;

		/// <summary>
		/// Number of customers spawned by ExecEventCustomerCome. It is cleared by ClearAllCharacter
		/// and can also be set through NumWaitingCustomers.
		/// </summary>
		private int m_wait_customer_num;

		public bool CustomerBlock { get; set; }
		
		public int NumWaitingCustomers {
			get { return m_wait_customer_num; }
			set { m_wait_customer_num = value; }
		}

        
		public bool ClearanceFlag { get; set; }
		/// <summary>
		/// Records that Exec opened the doors because of fever, so the doors are opened once when
		/// fever starts and closed once when it ends, not on every call. ResetAllFurniture clears
		/// it along with the furniture animations.
		/// </summary>
		private bool DoorOpenedByFever { get; set; }

        public RestaurantLocalSaveData LocalSaveData
        {
            get { return m_local_save_work; }
        }

        public bool IsStartChallengeFromCheckQuest { get; set; }

		public bool IsStayingVisitor {
			get { return customerManager.IsStayingVisitor; }
		}
        
		public bool IsLeftVisitor {
			get { return customerManager.IsLeftVisitor; }
		}

		public bool IsRunningIdolEventSequence {
			get { return eventManager.IsRunningIdolEventSequence; }
		}

		public bool IsRunningUseItemSequence {
			get { return eventManager.IsRunningUseItemSequence; }
		}

		private FloorLayout m_layout = null;
		private UIController m_uiController = null;
		private LowerPanel m_uiLowerPanel = null;
		private uint m_last_update_time = 0;
		/// <summary>
		/// Starts at 0, so the first successful door tap takes it to -1, plays the A knock, and
		/// resets it to a random value from 10 to 100. After that, the tap that brings it to
		/// exactly 0 plays the B knock.
		/// </summary>
		private int m_door_tap_count = 0;

		private SoundPlayer m_sound = null;

		private RestaurantTouchPanel m_touchPanel = null;

		/// <summary>
		/// Recipe and position of the serving table last tapped in OnTapped.
		/// DialogHandlerClearCounter reads them later to reorder the same recipe or to clear that
		/// table's stock.
		/// </summary>
		private int m_recipeIdOnSelectedServingTable;
		private Vector3 m_posOfSelectedServingTable;

		private GameObject m_chara_root = null;

		/*
		 * ローカルセーブデータ
		 * */
		private RestaurantWork m_restaurant_work;
		private RestaurantLocalSaveData m_local_save_work;
		private Dictionary<uint, int> m_tmpConditionCompDic;
		/// <summary>
		/// Result of the last AddStoredRequest. UpdateWorkFromRes passes it to PostAddStoredRequest
		/// after the server replies and then clears it.
		/// </summary>
		private RestaurantLocalSaveData.AddStoredRequestOldParam m_addStoredRequestParam;

		/// <summary>
		/// 初期化（FloorMaster作成でシーン作成はしているイメージ）
		/// </summary>
		/// <param name="layout">床情報取得・制御クラス</param>
		public FloorMaster(FloorLayout layout, UIController uiController, LowerPanel uiLowerPanel, InputManager inputManager)
		{
			m_layout = layout;
			m_uiController = uiController;
			m_uiLowerPanel = uiLowerPanel;

			// Both scene lookups assume the objects exist. If "TouchPanel" is missing,
			// GetComponent is called on null and throws.
			m_touchPanel = GameObject.Find("TouchPanel").GetComponent<RestaurantTouchPanel>();

			m_chara_root = GameObject.Find("Characters");

			customerManager = new CustomerManager();
			// Each manager receives this object, which lets it call back into the seat, food and
			// event methods below.
			customerManager.Initialize(this, layout);

			eventManager = new EventManager();
			eventManager.Initialize(this);

			charaManager = new CharacterManager(this, layout, uiController);
		}

		/// <summary>
		/// 全キャラクター消去
		/// </summary>
		public void ClearAllCharacter()
		{
			// Queued events are dropped before any characters are destroyed. The seat collections
			// are emptied, so vacant seats stay empty until UpdateMap runs again.
			eventManager.Clear();
			charaManager.ClearAllCharacter();

			m_vacant_seats.Clear();
			m_reserved_seats.Clear();

			m_recipeIdOnSelectedServingTable = 0;
			m_posOfSelectedServingTable = Vector3.zero;

			//全客消し
			Character[] chars = m_chara_root.GetComponentsInChildren<Character>();
			Array.ForEach(chars, (character) => {
				GameObject.Destroy(character.gameObject);
			});

			m_wait_customer_num = 0;
			RestaurantWork.Instance.IsStayingEntrance = false;
			RestaurantWork.Instance.StayingIdolBit = 0u;
			m_layout.ResetMap();

			customerManager.ClearAllCustomers();
		}

		public IEnumerator AccountForMoney()
		{
			if (RestaurantManager.Instance.IsMyShop) {
				Sequence accountSeq = new SeqAccounting ();
				// Steps the accounting sequence once per frame until Update returns true. Outside
				// the player's own shop the coroutine ends at once.
				while (!accountSeq.Update ()) {
					yield return 0;
				}
			}
		}

		public void Clearance()
		{
			if (!RestaurantManager.Instance.IsMyShop) {
				return;
			}

			// Every current customer is forced to end its eating sequence before ClearanceFlag is
			// raised.
			foreach (var i in customerManager.Customers) {
				i.ForceFinishEatingSequence();
			}
			DebugUtil.Log("master.ClearanceFlag -> true");
			ClearanceFlag = true;
		}

		public bool BossExists
		{
			get {
				// True if any current customer's info is flagged as a boss. It is false when there
				// are no customers.
				return Customers.Any(customer => customer.CustomerInfo.IsBoss);
			}
		}

		public IEnumerator CheckQuestProgress()
		{
			// The flag is reset on every call, including calls outside the player's own shop and
			// calls made while offline, which skip all the sequences.
			IsStartChallengeFromCheckQuest = false;
			if (RestaurantManager.Instance.IsMyShop && !RestaurantManager.Instance.IsNotConnect) {
				Sequence seq = null;
				seq = new SeqAccounting ();
				while (!seq.Update ()) {
					yield return 0;
				}

				bool checkQuest = false;
				// The full quest check runs only if accounting actually communicated, the tap
				// interval has elapsed, or a condition has completed. When it runs, the interval
				// restarts from 0. The progress sequence below runs in either case.
				if (((SeqAccounting)seq).Status == SeqAccounting.STATUS.COMMUNICATED ||
					CheckQuestInterval >= GameWork.SystemData.master_tap_interval ||
					ConditionWork.Instance.IsComp ()
				) {
					checkQuest = true;
					CheckQuestInterval = 0;
				}
				if(checkQuest) {
					seq = new SeqCheckingQuest ();
					while (!seq.Update ()) {
						yield return 0;
					}
				}

				seq = new SeqCheckingQuestProgress ();
				while (!seq.Update ()) {
					yield return 0;
				}

			}
		}

		// SeqCheckQuestと違ってロードを行わない
		public void CheckQuest()
		{
			eventManager.AddEvent(EventManager.TYPE.CHECK_QUEST);
		}

		// マイメニュー復帰時
		public IEnumerator CheckQuestInMenu()
		{
			if(RestaurantManager.Instance.IsMyShop) {
				Sequence seq = null;
				seq = new SeqAccounting ();
				while (!seq.Update ()) {
					yield return 0;
				}

				seq = new SeqCheckingQuest ();
				while (!seq.Update ()) {
					yield return 0;
				}
			}
		}

		/// <summary>
		/// Seconds accumulated by UpdateCheckQuestInterval. Because it stops adding once it reaches
		/// master_tap_interval, it can exceed that value by at most one frame's deltaTime.
		/// </summary>
		private float CheckQuestInterval { get; set; }

		public void UpdateCheckQuestInterval()
		{
			if (CheckQuestInterval < GameWork.SystemData.master_tap_interval) {
				CheckQuestInterval += Time.deltaTime;
			}
		}

		public void ExecSequence()
		{
			// Runs the queue in sequence mode (argument true). Exec runs it with false.
			eventManager.Exec(true);
		}

		public void Exec()
		{
			eventManager.Exec(false);
			// m_last_update_time is updated only on unpaused calls. A long pause, or a long gap
			// between calls, therefore reaches ReLogInWait on the next unpaused call and triggers
			// WakeUp.
			if (!RestaurantManager.IsPaused) {
				uint update_time = TimeUtil.GetNowTime();
				if (m_last_update_time + ReLogInWait <= update_time) {
					// リターンの可否は判定するので起床処理がないかチェック
					WakeUp();
				}
				m_last_update_time = update_time;
			}
			// Fever door handling only runs in the player's own shop, and only after Login has set
			// m_restaurant_work and the layout has doors.
			if (RestaurantManager.Instance.IsMyShop && m_restaurant_work != null && m_layout.AvailableDoors != null) {
				if (m_restaurant_work.IsFever) {
					if (!DoorOpenedByFever) {
						foreach (var door in m_layout.AvailableDoors.Cast<MapSystem.IDoor>()) {
							door.Open();
						}
						DoorOpenedByFever = true;
					}
				} else {
					if (DoorOpenedByFever) {
						foreach (var door in m_layout.AvailableDoors.Cast<MapSystem.IDoor>()) {
							door.Close();
						}
						DoorOpenedByFever = false;
					}
				}
			}
		}

		private Vector3 GetVisitorLeaveDirection(CustomerBehaviour heroineCustomer)
		{
			SeatInfo seat;
			// A visitor without a reserved seat gets a zero direction.
			if (!m_reserved_seats.TryGetValue(heroineCustomer, out seat)) {
				return Vector3.zero;
			}

			// Directions are tried in the order 1, 0, 3, 2, and the first one the seat allows is
			// used. First throws InvalidOperationException if the seat allows none of them.
			int[] availDirs = { 1, 0, 3, 2 };
			var direction = availDirs.First(d => seat.IsAvailableDir(d));
			return FloorLayout.GetDir(direction);
		}

		private bool TryToShowRecipeMenu(TableInfo cookingTableInfo, TableInfo servingTableInfo)
		{
			// Builds a cookware bit mask: counter = 4, stove = 1, oven = 2. These bits are ORed
			// onto the tapped kitchen's own type. With no kitchen tapped and a stove and oven
			// available, the mask is 1 | 2 = 3.
			int cookingTableType = 0;
			if (cookingTableInfo != null) {
				if (!cookingTableInfo.IsCookingTable()) {
					DebugUtil.LogError ("!IsCookingTable");
				}
				// A kitchen with PathDir 0 cannot be used and produces a warning dialog instead of
				// the menu.
				if (cookingTableInfo.PathDir == 0) {
					ShowDialogWarn(TextRes.TEXT_ID.TXT_DLG_UNUSABLE_KITCHEN);
					return false;
				}

				cookingTableType = cookingTableInfo.GetCookingTableType ();
				if (cookingTableType == 0) {
					DebugUtil.LogError ("GetCookingTableType == 0");
					return false;
				}
			}

			// 料理中はメニュー開かない。
			if (IsCooking()) {
				DebugUtil.LogError ("don't open recipe menu in cooking");
				return false;
			}

			if (m_layout.GetAvailableCookerNum(RECIPE_COOKWARE.COOKWARE_COUNTER) > 0) {
				cookingTableType |= 4;
			}
			if (m_layout.GetAvailableCookerNum(RECIPE_COOKWARE.COOKWARE_COOKING_STOVE) > 0) {
				cookingTableType |= 1;
			}
			if (m_layout.GetAvailableCookerNum(RECIPE_COOKWARE.COOKWARE_OVEN) > 0) {
				cookingTableType |= 2;
			}
			var recipeGenre = RECIPE_GENRE.GENRE_NONE;
			// During the first tutorial the menu opens on the drink genre only.
			if (RestaurantManager.Instance.IsTutorial1) {
				recipeGenre = RECIPE_GENRE.GENRE_DRINK;
			}
			// The currently served food ids are passed in. Choosing a recipe calls Order with the
			// same kitchen and serving table that opened the menu.
			RestaurantManager.Instance.Menus.ShowRecipeMenu(cookingTableType, GetServingFoodsID().ToArray(), (m, e, a)=>{
				if (e == Menu.EVENT.RECIPE_SELECTED) {
					var mr = m as MenuRecipe;
					Order(mr.LastSelectedRecipeID, cookingTableInfo, servingTableInfo);
				}
			}, recipeGenre);
			return true;
		}

		/// <summary>
		/// Same mask as TryToShowRecipeMenu, built only from available cookers because no kitchen
		/// table is involved. The chosen recipe is ordered with no tables attached.
		/// </summary>
		public bool TryToShowRecipeMenuQuestTarget(int questID)
		{
			int cookingTableType = 0;
			// 料理中はメニュー開かない。
			if (IsCooking()) {
				DebugUtil.LogError ("don't open recipe menu in cooking");
				return false;
			}

			if (m_layout.GetAvailableCookerNum(RECIPE_COOKWARE.COOKWARE_COUNTER) > 0) {
				cookingTableType |= 4;
			}
			if (m_layout.GetAvailableCookerNum(RECIPE_COOKWARE.COOKWARE_COOKING_STOVE) > 0) {
				cookingTableType |= 1;
			}
			if (m_layout.GetAvailableCookerNum(RECIPE_COOKWARE.COOKWARE_OVEN) > 0) {
				cookingTableType |= 2;
			}
			var recipeGenre = RECIPE_GENRE.GENRE_NONE;
			RestaurantManager.Instance.Menus.ShowRecipeMenuQuestTarget(cookingTableType, GetServingFoodsID().ToArray(), (m, e, a)=>{
				if (e == Menu.EVENT.RECIPE_SELECTED) {
					var mr = m as MenuRecipe;
					Order(mr.LastSelectedRecipeID, null, null);
				}
			}, recipeGenre, true, questID);
			return true;
		}

		// 正規化された画面座標
		public bool OnTapped(Vector2 screen_pos)
		{
			if (RestaurantManager.Instance.IsLayoutEdit) {
				return false;
			}
			if (!RestaurantManager.Instance.StageManager.IsPermitTap) {
				return false;
			}

			// キャラクターにあたったかのチェック
			Character character = CheckCharacterCollision (screen_pos);
			if (character != null && character.IsIdol () && character.IsCustomer ()) {
				
				CustomerBase customer = character.GetComponent<CustomerBase> ();
				if (customer != null) {
					var ci = customer.CustomerInfo;
					// Equivalent to requiring a pop icon together with either a positive event id
					// or an event id of -1.
					if ((ci.eventId > 0 && ci.pop_icon ) ||
						(ci.eventId == -1 && ci.pop_icon )
					) {
						DebugUtil.Log ("Touch Idol");
						eventManager.AddEvent (EventManager.TYPE.TAP_IDOL_WITH_HEART, customer);
						return true;
					}
				}
			}

			if (character != null  && character.IsPlayer ()) {
				if (character.IsFriend ()) {
					DebugUtil.Log ("Touch Friend");
				} else {
					DebugUtil.Log ("Touch Player");
				}
				if (m_uiController != null) {
					// すでに取得済みのコミュニティデータから情報を取得して表示する
					uint player_id = character.GetPlayerId ();
					Community.PlayerInfo player_info = CommunityWork.getPlayerInfo (player_id);
					// An id of 0 means the player was not found in the cached community data, and
					// no popup is shown. Eating is offered only in the player's own shop or a
					// friend's shop, not for the shop's owner, and only if no meal has been chosen
					// yet.
					if (player_info.id > 0) {
						bool eatAvailable = RestaurantManager.Instance.IsMyShop || RestaurantManager.Instance.IsFriendsShop;
						eatAvailable = eatAvailable && player_info.id != RestaurantManager.Instance.VisitingShopPlayerId;
						if (RestaurantManager.Instance.VisitingEatSelected) {
							eatAvailable = false;
						}
						Community.PLAYER_STATUS status = player_info.friend ? Community.PLAYER_STATUS.FRIEND : Community.PLAYER_STATUS.APPLY;
						RestaurantManager.Instance.Menus.ShowPlayerPopup (player_id, player_info.name, status, eatAvailable);
					}
				}
				return true;
			}

			if (character != null && character.IsCustomer ()) {
				DebugUtil.Log ("Touch Customer");
				CustomerBase customer = character.GetComponent<CustomerBase> ();
				if (customer != null) {
					var ci = customer.CustomerInfo;
					// ボーナスが付いていて料理を食べ終え、かつ、吹き出しがついているか
					if (ci.bonus && customer.IsAte && ci.pop_icon) {
						DebugUtil.Log ("Touch Customer With Bonus");
						eventManager.AddEvent (EventManager.TYPE.TAP_CUSTOMER_WITH_BONUS, customer);
						return true;
					}
				}
			}

			// 家具にあたったかのチェック
			TableInfo table_info = m_layout.GetTable(screen_pos, MapSystem.FurnitureType.ServingTable | MapSystem.FurnitureType.CookingTable);
			if (RestaurantManager.Instance.IsMyShop || RestaurantManager.Instance.IsTutorial) {
				if (table_info != null && table_info.IsCookingTable()) {
					return TryToShowRecipeMenu(table_info, null);
				}
			}

			if (character != null && character.IsHeroine() && !RestaurantManager.Instance.IsTutorial) {
				DebugUtil.Log ("Touch Heroine");
				if(RestaurantManager.Instance!=null){
					RestaurantManager.Instance.Menus.ShowEventMenu(false);
				}
				return true;
			}

			if (RestaurantManager.Instance.IsMyShop || RestaurantManager.Instance.IsTutorial) {
				if (table_info != null && table_info.IsServingTable ()) {
					// A table holding stock opens the clear/cook-again dialog and remembers its
					// recipe and position for DialogHandlerClearCounter. An empty table opens the
					// recipe menu for that table.
					int num = table_info.FoodStackNum;
					if (num > 0) {
						if (RestaurantManager.Instance.IsTutorial) {
							const uint TXT_TUTORIAL_TARGET_ERROR = 2162701;

							//チュートリアルの場合、エラー
							string text = TextResource.GetText(TXT_TUTORIAL_TARGET_ERROR);
							m_uiController.ShowDialogOK (Dialog.TYPE.BUTLER_WARN, text);

							return true;
						}
						PlaySe ("SE_SYS_TOUCH");
						m_uiController.ShowDialogTouchCounter (table_info.RecipeID, num, DialogHandlerClearCounter);
						m_recipeIdOnSelectedServingTable = table_info.RecipeID;
						m_posOfSelectedServingTable = table_info.Pos;
					} else {
						return TryToShowRecipeMenu(null, table_info);
					}
					return true;
				}
			}

			// The butler branch does not return, so the same tap continues into the idol pose,
			// furniture shake and walking below.
			if (character != null && character.IsButler ()) {

				//　やばいのでここで処理。
				RestaurantManager.Instance.m_isTapButler = true;
				uiLowerPanel = GameObject.Find ("LowerPanel").GetComponent<LowerPanel> ();
				uiLowerPanel.HideCurrentPanel();
				DebugUtil.Log ("Touch Butler");
				RestaurantManager.Instance.ShowQuestMenu ();
			}

			if (character != null && character.IsIdol () && IdolAssistantGO != null) {
				ButlerBehaviour ibh = IdolAssistantGO.GetComponent<ButlerBehaviour>();
				if (ibh != null) {
					ibh.Pose ();
				}
			}

			// 家具を揺らす
			m_layout.TapFurniture(screen_pos);

			// 座標の取得と動作
			if (RestaurantManager.Instance.IsMyShop || RestaurantManager.Instance.IsTutorial) {
				if (HeroineGO != null && !IsCooking()) {
					Vector3 wpmouse = new Vector3 (screen_pos.x, screen_pos.y);
					Ray ray = Camera.main.ScreenPointToRay (wpmouse);
					// Intersects the tap ray with the floor plane y = 0 at t = -origin.y /
					// direction.y. With origin.y = 10 and direction.y = -0.5, t = 20 and the
					// point's y is 10 + 20 * -0.5 = 0.
					if (ray.direction.y <= 0) {
						float rate = ray.direction.y;
						float dy = -ray.origin.y;

						Vector3 wp = ray.origin + dy / rate * ray.direction;

						int cellX, cellY;
						FloorLayout.ToCellPos (out cellX, out cellY, wp);

						var path = m_layout.FindPath (HeroineGO.transform.localPosition, wp);

						// If a path to the point is found, the heroine walks it. Otherwise the tap
						// is tried as a door knock.
						if (path != null) {
							charaManager.SetWalkPath(path);
							return false;
						} else {
							var tapDoorSucceeded = m_layout.CheckDoor (screen_pos);
							if (tapDoorSucceeded) {
								m_door_tap_count--;
								DebugUtil.Log("Touch Door " + m_door_tap_count);
								if (m_door_tap_count == 0) {
									PlaySe ("SE_SYS_KNOCK_B");
								} else {
									PlaySe ("SE_SYS_KNOCK_A");
								}
								if (m_door_tap_count <= 0) {
									m_door_tap_count = UnityEngine.Random.Range (TapDoorIdolCounterBase, TapDoorIdolCounterMax + 1);
								}
								return false;
							}
						}
					}
				}

			}

			return false;
		}

		private Character CheckCharacterCollision(Vector2 screen_pos)
		{
			Character hit_character = null;
			Ray ray = Camera.main.ScreenPointToRay( new Vector3(screen_pos.x, screen_pos.y, 0) );
			RaycastHit hit;
			// Resolves the hit in three steps: a Character on the hit object, else the character a
			// popup is attached to, else the Character on an effect's parent.
			if (Physics.Raycast(ray, out hit)) {
				hit_character = hit.transform.gameObject.GetComponent<Character>();
				if (hit_character == null)
				{
					PopBase pop = hit.transform.gameObject.GetComponent<PopBase>();
					if ( pop != null )
					{
						hit_character = pop.GetAttachCharacter();
					}
					else
					{
						CharacterEffect ce = hit.transform.gameObject.GetComponent<CharacterEffect>();
						if (ce != null) {
							hit_character = hit.transform.parent.GetComponent<Character>();
						}
					}
				}
			}
			return hit_character;
		}

		/// <summary>
		/// 特定の場所を押し始めた時の処理
		/// </summary>
		/// <param name="screen_pos">Screen position.</param>
		public bool OnPressed(Vector2 screen_pos)
		{
			return false;
		}

		/// <summary>
		/// 特定の場所から離した場合の処理
		/// </summary>
		/// <param name="screen_pos">Screen position.</param>
		public bool OnRelease(Vector2 screen_pos)
		{
			return false;
		}

		/// <summary>
		/// 座標の更新
		/// </summary>
		public void UpdateMap()
		{
			m_layout.UpdateMap ();
			// The vacant list is rebuilt from the layout and all reservations are dropped, so this
			// must not run while customers still hold seats they will later vacate.
			m_vacant_seats = new List<SeatInfo>(m_layout.GetAvailableSeats());
			m_reserved_seats.Clear();

			if (!RestaurantManager.Instance.IsMyShop) {
				return;
			}

			// 家具ミッションの初期化判定
			FurnitureGenreRankingInfo[] rankings = m_layout.GetFurnitureRanking();
			FURNITURE_GENRE shop_genre = m_local_save_work.m_most_furniture_genre;
			bool hit = false;
			// Genres within 10 points of the first ranking entry count as leading. With points 50,
			// 42, 30, the first two are checked and the loop stops at 30.
			for (int i = 0; i < rankings.Length && rankings[i].point + 10 >= rankings[0].point; i++) {
				if (rankings[i].genre == shop_genre) {
					hit = true;   // オフ中に入れ替わってないかチェック
					break;
				}
			}
			// If the saved genre is no longer leading, the shop is marked redecorated (unless no
			// genre was saved) and the first entry's genre is stored. This reads rankings[0], so
			// at least one ranking entry is expected.
			if (!hit) {
				if (shop_genre != FURNITURE_GENRE.GENRE_NONE) {
					m_local_save_work.m_redecorated = true;
				}
				m_local_save_work.m_most_furniture_genre = rankings[0].genre;
			}
		}

		public void ResetAllFurniture()
		{
			m_layout.ResetAnimationForAllFurniture();
			DoorOpenedByFever = false;
		}

		public IEnumerable<CustomerBase> Customers { get { return customerManager.Customers; } }

		/// <summary>
		/// 全てのキャラクターのアニメーションのPausedを設定する。
		/// </summary>
		/// <param name="paused">全てのキャラクターのアニメーションを止めるならtrue</param>
		public void SetAnimationPausedForAllCharacters(bool paused)
		{
			Character[] chars = m_chara_root.GetComponentsInChildren<Character>();
			Array.ForEach(chars, (character) => {
				character.AnimationPaused = paused;
			});
		}

		/// <summary>
		/// 座標の移動を指定 あくまでも指定座標に移動する。
		/// </summary>
		/// <param name="moveto">指定座標</param>
		public void SetCameraMoveTo(Vector3 moveto, float targeting_time)
		{
			if (m_touchPanel != null) {
				// A time of 0 means the default: the NPC message display time plus 1.
				if (targeting_time == 0) {
					targeting_time = RestaurantWork.Instance.getNPCParamSimple (NPC_PARAM_SIMPLE_KIND.NPSK_MESSAGE_DISPLAY_TIME) + 1;
				}
				m_touchPanel.SetCameraMoveTo (moveto, targeting_time);
			}
		}

		/// <summary>
		/// 座標の移動を指定従来後方と指示している。。
		/// </summary>
		/// <param name="pos">指定座標</param>
		public void SetCameraPos(Vector3 pos)
		{
			if (m_touchPanel != null) {
				m_touchPanel.StartNormalCamera(pos);
			}
		}

		public void ResetCamera()
		{
			if (m_touchPanel != null) {
				m_touchPanel.ReturnToNormalCameraImmediately();
			}
		}

		/// <summary>
		/// 客の数を取得
		/// </summary>
		[Obsolete]
		public int CustomerNum
		{
			get {
				return customerManager.NumCustomers;
			}
		}

		public void AddEventSetCameraMove(object target, float targeting_time=0)
		{
			// The camera move is queued and happens when the event runs, through
			// ExecEventSetCameraMove.
			var info = new CameraMoveInfo();
			info.target = target;
			info.targeting_time = targeting_time;
			eventManager.AddEvent(EventManager.TYPE.SET_CAMERA_MOVE, info);
		}

		private class CameraMoveInfo
		{
			public object target;
			public float targeting_time;
		}

		/// SE再生
		private void PlaySe( string se_name )
		{
			if ( m_sound == null )
			{
				m_sound = GameObject.Find("SoundPlayer").GetComponent<SoundPlayer>();
			}

			if ( m_sound != null )
			{
				m_sound.PlaySe(se_name);
			}
		}

		public class ReserveCommunicateParam
		{
			public CommunicateHandler handler;
			public object arg;
		}
		public delegate object CommunicateHandler(object arg, Stage.OnFailedSys onFailedSys);

		/// <summary>
		/// The handler is not run here. ExecEventExternalCommunicate calls it when the queued event
		/// runs, and sends the request it returns.
		/// </summary>
		public void ReserveCommunicate(CommunicateHandler handler, object arg)
		{
			var param = new ReserveCommunicateParam();
			param.handler = handler;
			param.arg = arg;
			eventManager.AddEvent(EventManager.TYPE.EXTERNAL_COMMUNICATE, param);
		}

		public IEnumerator Login()
		{
			// もしかして差し替えられているかも知れないのでget
			m_restaurant_work = RestaurantWork.Instance;
			m_local_save_work = m_restaurant_work.LocalSaveData;
			m_local_save_work.UpdateFeverCounter(UserData.GetFeverCount());
			UpdateFeverEffect();

			if (RestaurantManager.Instance.IsTutorial) {
				yield break;
			}

			Sequence seq = new SeqLogin ();
			while (!seq.Update ()) {
				yield return 0;
			}
		}

		public void StartShop()
		{
			eventManager.AddEvent(EventManager.TYPE.CHECK_ASSISTANT);
			// アイドル応援ポイント
			eventManager.AddEvent(EventManager.TYPE.NOTIFY_IDOL_SUPPORT_POINT);
			eventManager.AddEvent(EventManager.TYPE.NOTIFY_IMPORTANT_INFO);
			eventManager.AddEvent(EventManager.TYPE.CHECK_TRANSFORMATION);

			if (!RestaurantManager.Instance.IsTutorial) {
				eventManager.AddEvent(EventManager.TYPE.CHECK_QUEST);
			}
			// m_restaurant_work is set in Login, so StartShop has to follow it.
			m_restaurant_work.IsStayingEntrance = false;

			// m_last_update_time starts at 0. Setting it here keeps the first Exec from seeing a
			// gap of at least ReLogInWait and calling WakeUp straight away.
			m_last_update_time = TimeUtil.GetNowTime();

			eventManager.AddEvent(EventManager.TYPE.AWAKE_CHALLENGE);
		}

		public void WakeUp()
		{
			// The wake-up timer restarts only when the event manager reports that it handled a
			// wake-up.
			if (eventManager.WakeUp()) {
				m_last_update_time = TimeUtil.GetNowTime();
			}
		}
		public void PutHeroine()
		{
			eventManager.AddEvent(EventManager.TYPE.HEROINE_SET);
		}

		public class OrderRequest {
			public int recipe_id;
			public TableInfo cooking_tbl;
			public TableInfo serving_tbl;
			public System.Action cb_request;
			public System.Action cb_complete;
		}

		//! 厨房に指示を出す（注文を出す）
		public void Order(int recipe_id, TableInfo cooking_tbl, TableInfo serving_tbl)
		{
			// Tutorial recipe restrictions apply only while no food is being served. Each tutorial
			// stage accepts a single recipe id and shows a warning for any other.
			if (RestaurantManager.Instance.IsTutorial && m_layout.GetServingFoodKindCount() == 0) {
				if (RestaurantManager.Instance.IsTutorial1) {
					if (recipe_id != 5008) {
						const uint TXT_TUTORIAL_COOK_TOSUI = 2162699;
						string text = TextResource.GetText (TXT_TUTORIAL_COOK_TOSUI);
						m_uiController.ShowDialogOK (Dialog.TYPE.BUTLER_WARN, text);
						return;
					}
				} else if (RestaurantManager.Instance.IsTutorial2) {
					if (recipe_id != 2001) {
						const uint TXT_TUTORIAL_COOK_LEMON = 2162700;
						string text = TextResource.GetText (TXT_TUTORIAL_COOK_LEMON);
						m_uiController.ShowDialogOK (Dialog.TYPE.BUTLER_WARN, text);
						return;
					}
				}
			}
			RecipeInfo info = m_restaurant_work.GetRecipeInfo(recipe_id);
			// An unknown recipe shows the recipe's name in a warning and changes nothing.
			if (!info.known) {
				PlaySe("SE_SYS_NG");
				string text = TextResource.GetRecipeName(recipe_id);
				m_uiController.ShowDialogOK(Dialog.TYPE.BUTLER_WARN, text);
				return;
			}
			//料理作成履歴(料理を作成時に払うお金のチェック用なので、初期化はレシピを開放した時)
			m_local_save_work.UpdateCookHistory(recipe_id);
			//ファイルからローカルに切り替えたのでセーブ
			UserData.Save ();

			// Customers are blocked before cooking is queued. The same unblock action serves as
			// both the request and the complete callback, and it checks CustomerBlocked first, so
			// whichever call comes second does nothing.
			RestaurantManager.Instance.BlockCustomer();
			Action unblock = () => {
				if (RestaurantManager.Instance.CustomerBlocked) {
					RestaurantManager.Instance.UnblockCustomer();
				}
			};
			eventManager.AddEvent(EventManager.TYPE.HEROINE_COOK, new OrderRequest {
				recipe_id = recipe_id,
				cooking_tbl = cooking_tbl,
				serving_tbl = serving_tbl,
				cb_request = unblock,
				cb_complete = unblock,
			});
		}

		public bool IsCooking()
		{
			return eventManager != null && eventManager.IsCooking;
		}

		//! 店員
		public void PutButler()
		{
			eventManager.AddEvent(EventManager.TYPE.BUTLER_SET);
		}

		public void PutFriendChef()
		{
			eventManager.AddEvent(EventManager.TYPE.FRIEND_CHEF_SET);
		}

		public void PutVisitor()
		{
			eventManager.AddEvent(EventManager.TYPE.VISITOR_SET);
		}

		public void VisitorEat(int recipe_id)
		{
			eventManager.AddEvent(EventManager.TYPE.VISITOR_EAT, recipe_id);
		}

		public void VisitorLeave(ScareclowBehaviour.Callback callback)
		{
			eventManager.AddEvent(EventManager.TYPE.VISITOR_LEAVE, callback);
		}

		/// <summary>
		/// 客誘導(入店だけ)
		/// </summary>
		/// <param name="customerInfo">来店客Info</param>
		public void PutCustomer(CustomerInfo customer_info, float stay_time)
		{
			// Stay time is stored scaled by 10000 and truncated to an int: 1.5 becomes 15000 and
			// 0.00005 becomes 0.
			customer_info.cost = (int)(stay_time * 10000.0f);
			RestaurantManager.Instance.StageManager.SetParamToCustomerInfo(customer_info);
			eventManager.AddEvent(EventManager.TYPE.CUSTOMER_SET, customer_info);
		}

		/// <summary>
		/// 客誘導本番(入店して席へ)
		/// </summary>
		/// <param name="customerInfo">来店客Info</param>
		public void TakeCustomer(CustomerInfo customer_info)
		{
			RestaurantManager.Instance.StageManager.SetParamToCustomerInfo(customer_info);
			eventManager.AddEvent(EventManager.TYPE.CUSTOMER_COME, customer_info);
		}

		public void PutFoodOnTheCounter(int recipeID, int num, int foodID)
		{
			m_layout.AddFoodStock(recipeID, num, foodID);
		}

		public void PutFoodOnTheCounter(int recipeID, int num)
		{
			m_layout.AddFoodStock(recipeID, num, 0);
		}

		public bool IsIdolComing(int idol_id)
		{
			return customerManager.IsIdolComing(idol_id);
		}

		// 料理が出来た
		private void StoreFoodData(int serveingTableId, int num, int recipe_id)
		{
			// Nothing is recorded while visiting another shop.
			if (RestaurantManager.Instance.IsVisitingShop) {
				return;
			}
			ConditionWork.Instance.ConditionCheck(261u, (uint)num);

			int recipeID = 0;
			int recipeGenre = 0;
			int recipeSubGenre = 0;
			// With a recipe id of 0, the id, genre and sub-genre condition checks receive 0 in
			// place of recipe data.
			if (recipe_id != 0) {
				RecipeInfo recipeInfo = m_restaurant_work.GetRecipeInfo(recipe_id);
				recipeID = recipeInfo.id;
				recipeGenre = (int)recipeInfo.genre;
				recipeSubGenre = recipeInfo.sub_genre;
			}
			ConditionWork.Instance.ConditionCheck(262u, (uint)recipeID, (uint)num);
			ConditionWork.Instance.ConditionCheck(265u, (uint)recipeGenre, (uint)num);
			ConditionWork.Instance.ConditionCheck(266u, (uint)recipeSubGenre, (uint)num);

			// The count is added under the first argument. PutFoodOnTheTable passes the layout's
			// food id there.
			var storedFoods = m_local_save_work.m_stored_foods;
			if (!storedFoods.ContainsKey(serveingTableId)) {
				storedFoods.Add(serveingTableId, 0);
			}
			storedFoods[serveingTableId] += num;
		}

		// 料理が捨てられた
		private void ThrowFoodData(int serveingTableId, int num)
		{
			var thrownFoods = m_local_save_work.m_thrown_foods;
			if (DebugUtil.isDebugBuild && thrownFoods.ContainsKey (serveingTableId)) {
				DebugUtil.LogError("already contains serveingTableId:" + serveingTableId);
			}
			// Counts thrown from the same serving table are added together until the saved data
			// is cleared.
			if (!thrownFoods.ContainsKey(serveingTableId)) {
				thrownFoods.Add(serveingTableId, 0);
			}
			thrownFoods[serveingTableId] += num;
		}

		// 好きな料理
		public void StoreIdolEatCountFavorite(int idol_id)
		{
			// Rows by category: 0 = liked, 1 = favorite, 2 = disliked, 3 = abhorred. idol_id is
			// 1-based and becomes column idol_id - 1, so idol 3 updates column 2. An id of 0 or
			// less makes the index negative and throws.
			m_local_save_work.m_stored_idol_foods[1][idol_id - 1]++;
		}

		// 好物
		public void StoreIdolEatCountLiked(int idol_id)
		{
			m_local_save_work.m_stored_idol_foods[0][idol_id - 1]++;
		}

		// 嫌いな料理
		public void StoreIdolEatCountDisliked(int idol_id)
		{
			m_local_save_work.m_stored_idol_foods[2][idol_id - 1]++;
		}

		// 嫌物
		public void StoreIdolEatCountAbhor(int idol_id)
		{
			m_local_save_work.m_stored_idol_foods[3][idol_id - 1]++;
		}

		// おすすめ料理記録
		public void StoreIdolEatRecipe(int idol_id, int recipe_id, FoodRating rating)
		{
			// おすすめ料理かのチェックをここで行わないと、料理が置かれた段階で判別できない。
			bool recommend = m_restaurant_work.ContainRecommendElement(recipe_id);
			// The meal is logged only when both ids are positive, but satisfaction and tension
			// below are added in every case.
			if (idol_id > 0 && recipe_id > 0) {
				m_local_save_work.m_idol_meal.Add(new IdolEatInfo(idol_id, recipe_id, recommend));
			}

			int pointRating = 0;
			// Good, VeryGood and Excellent award the normal, like and favorite points; every other
			// rating starts at 0. A recommended recipe adds the recommend bonus, so Excellent plus
			// recommend earns favorite + recommend points.
			switch (rating) {
			case FoodRating.Good:
				pointRating = (int)GameWork.SystemData.idol_meal_normal_point;
				break;
			case FoodRating.VeryGood:
				pointRating = (int)GameWork.SystemData.idol_meal_like_point;
				break;
			case FoodRating.Excellent:
				pointRating = (int)GameWork.SystemData.idol_meal_favorite_point;
				break;
			}
			if (recommend) {
				pointRating += (int)GameWork.SystemData.idol_meal_recommend_point;
			}
			m_restaurant_work.AddIdolSatisfactionPoint(idol_id, pointRating);
			m_restaurant_work.AddIdolTension(idol_id, pointRating);
		}

		/// <summary>
		/// 送信時に差し込まれる情報を記録して置く。
		/// </summary>
		/// <returns><c>true</c>, if stored request was added, <c>false</c> otherwise.</returns>
		/// <param name="request">Request.</param>
		public bool AddStoredRequest(RequestData request) {
			bool add = false;
			var reqNotify = request.Request as ReqNotifyRestaurantEvent;
			if (reqNotify == null) {
				DebugUtil.LogError("request is not notify");
				return false;
			}

			// The stored parameter waits until UpdateWorkFromRes, which finishes it with
			// PostAddStoredRequest once the server has replied.
			m_addStoredRequestParam = m_local_save_work.AddStoredRequest(reqNotify);
			add |= (m_addStoredRequestParam != null);

			// Satisfaction points are moved to sending even when nothing was stored.
			// UpdateWorkFromRes clears them after the response.
			m_restaurant_work.MoveIdolSatisfactionPointToSending();

			return add;
		}

		public void ClearStoredRequesetParam()
		{
			m_addStoredRequestParam = null;

		}

		/// <summary>
		/// 来店者数の計算
		/// </summary>
		/// <returns>来店者数に反映する数字、0なら来店者なし、-1なら計算失敗</returns>
		public int CalcFriendsCustomerNum()
		{
			SeatInfo[] seats = m_layout.GetAvailableSeats();
			// -1 when the layout returns no seat array; 0 when there are no seats or no food being
			// served.
			if (seats == null) {
				return -1;
			}
			if (seats.Length <= 0) {
				return 0;
			}

			if (m_layout.GetServingFoodKindCount() <= 0) {
				return 0;
			}
			int w, h;
			m_layout.GetFloorSize(out w, out h);
			// The base is floor area / 10, each popularity flag multiplies by 3/2 with integer
			// division, and the result is capped one below the seat count. A 10 x 8 floor gives 8,
			// then 12, then 18; with 10 seats the result is 9.
			var num = w * h / 10;
			if (m_restaurant_work.IsPopular) {
				num = num * 3 / 2;
			}
			if (m_restaurant_work.IsPopularFurniture) {
				num = num * 3 / 2;
			}
			if (num >= seats.Length) {
				num = seats.Length - 1;
			}

			return num;
		}

		public IEnumerable<int> GetServingFoodsID()
		{
			return m_layout.GetServingFoodsID();
		}

		/// <summary>
		/// Fever is treated as off until Login has set m_restaurant_work.
		/// </summary>
		public void UpdateFeverEffect()
		{
			if (m_restaurant_work != null && m_restaurant_work.IsFever) {
				m_uiController.BeginFeverAnim();
			} else {
				m_uiController.EndFeverAnim();
			}
		}

		public void SpeakWelcomeMessage() {
			charaManager.SpeakWelcomeMessage();
		}

		/// <summary>
		/// バトラーの演出を無理矢理消す
		/// </summary>
		/// <param name="pos">触った位置座標 null だと判定無し</param>
		public void CancelButlerMessage(Vector3 pos) {
			charaManager.CancelButlerMessage(pos);
		}



		//テーブルに乗った料理を消すことに関するダイアログアクション
		private void DialogHandlerClearCounter(object sender, UI_EVENT ui_event, object arg)
		{
            switch (ui_event)
            {
				//消去ボタンを押した場合
				case UI_EVENT.TAP_CLEAR_COUNTER:
					{
						//本当に消していいか確認のため、もう一つのダイアログを表示
						String text = TextResource.GetText(2162694);
						// This same method handles the yes/no dialog, so TAP_YES comes back here.
						m_uiController.ShowDialogYesNo(Dialog.TYPE.BUTLER_WARN, text, DialogHandlerClearCounter);
					}
					break;
				//作りなおしの場合
				case UI_EVENT.TAP_COOK_AGAIN:
					{
						//消すものと同じレシピのものを頼むために、レシピIDを送る
						Order(m_recipeIdOnSelectedServingTable, null, null);
					}
					break;
				//消去ボタンを押して、本当に消していいか確認した場合(消すと出力)
				case UI_EVENT.TAP_YES:
					{
						int x;
						int y;
						//選択した提供台のX座標,Y座標を取得
						FloorLayout.ToCellPos(out x, out y, m_posOfSelectedServingTable);

						int serveingTableId;
						int num;
						m_layout.ClearFoodStock(x, y, out serveingTableId, out num);
						ThrowFoodData(serveingTableId, num);
					}
					break;
			}
		}

		

		public MapSystem.FurnitureCell GetTableFurnitureCell(CustomerBase customer)
		{
			SeatInfo seat;
			// Returns null when the customer holds no seat. The cast requires the customer to be a
			// CustomerBehaviour.
			m_reserved_seats.TryGetValue((CustomerBehaviour)customer, out seat);
			if (seat == null) {
				return null;
			}
			return seat.TableCell;
		}

		//テーブルに料理を乗せる処理
		public void PutFoodOnTheTable(CustomerBase customer, RecipeInfo recipeInfo)
		{
			int id = recipeInfo.id;

			//頼んだ料理がなかったので、ストックに一つ作る
			if (!RestaurantManager.Instance.IsMyShop && !RestaurantManager.Instance.IsTutorial) {
				PutFoodOnTheCounter(id, 1);
			}

			//頼んだ料理をテーブルに出す
			int foodID = m_layout.GetFoodID(id);
			// If the layout refuses the placement, no food data or conditions are recorded.
			if (! m_layout.PutFoodOnTheTable(m_reserved_seats[(CustomerBehaviour)customer].TableCell, id)) {
				return;
			}

			//料理が乗せられた場合の処理
			if (!RestaurantManager.Instance.IsVisitingShop) {
				//データ反映
				StoreFoodData(foodID, 1, id);
				//アイドルの好きなもの好物かの確認へ
				if (customer.CustomerInfo.IsIdol) {
					int idolId = customer.CustomerInfo.idolId;
					if (idolId <= 0) {
						DebugUtil.LogError("idolId <= 0:" + idolId);
					}

					bool liked = recipeInfo.IsLikedByIdol(idolId);
					bool favorite = recipeInfo.IsFavoriteByIdol(idolId);
					DebugUtil.Log("like:" + liked);
					DebugUtil.Log("fav:" + favorite);
					// 食べた料理が好物・好きな料理ならクエスト達成
					if (liked || favorite) {
						ConditionWork.Instance.ConditionCheck (259, (uint)idolId, 1);
					}
				}
			}

			// Compares the serving-food count after this placement, not before.
			if (m_layout.GetServingFoodCount() == PoorFoodStockCount) {
				charaManager.PoorFoodStockSpeak();
			}
		}

		public void PutFoodAway(CustomerBase customer)
		{
			m_layout.PutFoodAway(m_reserved_seats[(CustomerBehaviour)customer].TableCell);
		}

		public void VacateSeat(CustomerBase customer)
		{
			var seat = m_reserved_seats[(CustomerBehaviour)customer];

			m_vacant_seats.Add(seat);
			m_reserved_seats.Remove((CustomerBehaviour)customer);

			// A customer who leaves without eating lowers the crowded coefficient by the full
			// decrease step (divisor 1), except when visiting another shop.
			if (!customer.IsAte && !RestaurantManager.Instance.IsVisitingShop) {
				DecreaseCrowdedCoefficient(1);
			}

			if (RestaurantManager.Instance.IsBossMode) {
				RestaurantManager.Instance.StageManager.Boss_VacateSeat(customer);
			}
		}

		//お客が料理を食べたときの料金支払いに関する処理
		public void CreateMoneyEffect(Customer customer)
		{
			PlaySe("SE_COIN_GET");
			m_layout.CreateMoneyOnTable(m_reserved_seats[(CustomerBehaviour)customer].TableCell);
		}

		//お金を取る処理
		public void TakeMoney(RecipeInfo recipeInfo, int recipeLevel)
		{
			if (RestaurantManager.Instance.IsTutorial) {
				return;
			}

			// No money is taken in the tutorial. The price depends on the recipe level the caller
			// passes in.
			uint price = (uint)m_restaurant_work.CalcRecipePriceByLevel(recipeInfo, recipeLevel);
			UserData.AddRich(price);

			ConditionWork.Instance.ConditionCheck(258, 0, price);
		}

		public void IncreaseCustomerNum()
		{
			m_local_save_work.m_customer_num++;
		}

		//クロウド曲線の値を変化
		public void ApplyCrowdedCoefficient(FoodRating rating)
		{
			ApplyCrowdedCoefficient(foodRatingToCrowdedCoefficientDiv[rating]);
		}

		private void ApplyCrowdedCoefficient(int div)
		{
			if (div < 0) {
				DecreaseCrowdedCoefficient(-div);
			} else {
				IncreaseCrowdedCoefficient(div);
			}
		}

		public void AddCrowdedCoefficient(int v)
		{
			// Clamped to 0 through NPSK_CONFUSION_MAX. With a coefficient of 95, a maximum of 100
			// and v = 8, the result is 100. The reputation display is refreshed on every call.
			var crowded_max = m_restaurant_work.getNPCParamSimple(NPC_PARAM_SIMPLE_KIND.NPSK_CONFUSION_MAX);
			m_restaurant_work.CrowdedCoefficient = Mathf.Clamp(m_restaurant_work.CrowdedCoefficient + v, 0, crowded_max);
			m_uiController.SetReputaiton(m_restaurant_work.Reputation);
		}

		private void IncreaseCrowdedCoefficient(int div)
		{
			// Integer division with a floor of 1. With INC = 3 and div = 4, 3 / 4 = 0 is raised to
			// 1.
			var v = Mathf.Max (1, m_restaurant_work.getNPCParamSimple (NPC_PARAM_SIMPLE_KIND.NPSK_CONFUSION_INC) / div);
			AddCrowdedCoefficient(v);
		}

		private void DecreaseCrowdedCoefficient(int div)
		{
			// 減らす時の値はマイナスに
			var v = -Mathf.Max (1, m_restaurant_work.getNPCParamSimple (NPC_PARAM_SIMPLE_KIND.NPSK_CONFUSION_DEC) / div);
			AddCrowdedCoefficient(v);
		}

		public IEnumerable<SeatInfo> VacantSeats
		{
			get
			{
				return m_vacant_seats;
			}
		}

		public IEnumerable<SeatInfo> GetVacantSeats(MapSystem.Furniture door = null)
		{
			if (door == null) {
				return m_vacant_seats;
			}
			// Keeps only the seats that have a path through the given door. A null door means all
			// vacant seats.
			return m_vacant_seats.Where(vacantSeat => vacantSeat.PathInfos.Any(pathInfo => pathInfo.Door == door));
		}

		public MapSystem.Furniture ChooseDoor(SeatInfo seat)
		{
			if (seat != null) {
				// With a seat, one of its path doors is picked at random. Without one, an
				// available door is picked, and if there are none, any door.
				return seat.PathInfos.RandomElement().Door;
			} else if (m_layout.AvailableDoors.Any()) {
				return m_layout.AvailableDoors.RandomElement();
			} else {
				return m_layout.Doors.RandomElement();
			}
		}

		public SeatInfo ReserveSeat(SeatInfo seat, CustomerBehaviour customer) {
			if (seat == null) {
				DebugUtil.LogError("seat is null. can't reserve.");
				return null;
			}
			// The seat must currently be vacant. It is removed from the vacant list before the
			// customer check below.
			if (!m_vacant_seats.Remove(seat)) {
				DebugUtil.LogError("seat not found in m_reserved_seats");
				return null;
			}
			if (m_reserved_seats.ContainsKey(customer)) {
				DebugUtil.LogError("m_reserved_seats already contains customer");
				return null;
			}
			m_reserved_seats[customer] = seat;
			return seat;
		}

		public bool VacantSeatExists(MapSystem.Furniture door=null, int num=0)
		{
			// True when the matching vacant seats number more than num; with the default num of 0,
			// one seat is enough.
			return GetVacantSeats(door).Count() > num;
		}

		public int GetUsedSeatsCount()
		{
			return m_reserved_seats.Count;
		}

		IEnumerable<SeatInfo> GetReservedSeats(MapSystem.Furniture door)
		{
			if (door == null) {
				return m_reserved_seats.Values;
			}
			return m_reserved_seats.Values.Where(seat => seat.PathInfos.Any(pathInfo => pathInfo.Door == door));
		}

		public bool SeatExists(MapSystem.Furniture door=null)
		{
			return GetVacantSeats(door).Any() || GetReservedSeats(door).Any();
		}

		public bool CanEnterShop()
		{
			// Entry needs no spawned customer still waiting, and either a seat or an empty shop.
			return m_wait_customer_num < 1 && (SeatExists() || customerManager.NumCustomers == 0);
		}

		public void ShowPopUpOnFriendLeaving()
		{
			//友達のコメント取得
			var userData = m_restaurant_work.OthersUserData;
			// Without the other player's data the farewell text is empty. The popup and the
			// 3-second camera move still happen.
			string text = string.Empty;
			if (userData != null) {
				text = userData.farewell_comment;
			}
			FriendChefGO.GetComponent<ScareclowBehaviour>().PopText(text, 3f);
			AddEventSetCameraMove(FriendChefGO, 3f);
		}

		public void PutFoodOnVisitorTable(int recipe_id)
		{
			var heroine = HeroineGO.GetComponent<CustomerBehaviour> ();
			var seat = m_reserved_seats[heroine];
			// One portion is stocked first so the visitor's table can be served. The visitor eats
			// only if the placement succeeds.
			PutFoodOnTheCounter(recipe_id, 1);
			if (m_layout.PutFoodOnTheTable(seat.TableCell, recipe_id)) {
				var info = m_restaurant_work.GetRecipeInfo(recipe_id);
				heroine.Eat(info);
			}
		}

		public void VisitorRevive()
		{
			// A positive stored point restores the action point, shows a dialog, and clears both
			// the point and the meal choice. Auto recovery is re-enabled in every case.
			if (RevivedPointAtVisitingShop > 0) {
				m_restaurant_work.ActionPoint = RevivedPointAtVisitingShop;
				PlaySe("SE_JIN_KAIFUKU");

				string text = TextResource.GetText(2097164);
				m_uiController.ShowDialogOK(Dialog.TYPE.NORMAL, text);
				
				RevivedPointAtVisitingShop = 0;
				RestaurantManager.Instance.VisitingEatSelected = false;
			}

			RestaurantManager.Instance.AutoRecoveryEnabled = true;
		}

		public void RequestAfterGetIdolEvent(int idolId)
		{
			eventManager.AddEvent(EventManager.TYPE.CHECK_IDOL_EVENT, idolId);
		}

		public void CorrectRichByFoodsCurrentlyEating()
		{
			var foods = customerManager.Customers
				.Where(customer => (customer.FoodCurrentlyEating != null))
					.Select(customer => customer.FoodCurrentlyEating);

			if (!foods.Any()) {
				return;
			}

			var rich = (int)UserData.GetRich();
			var themeCookingEventPoint = (int)UserData.GetThemeCookingEventPoint();

			// Foods are grouped by serving table. When a table has more foods being eaten than
			// m_stored_foods records, the extra ones with the earliest StartTime have their price
			// (and theme event points, when that is available) subtracted. The rest get their
			// RecipeLevel refreshed.
			var fed = foods.GroupBy(food => food.ServingTableId);
			foreach (var group in fed) {
				int fedNum;
				m_local_save_work.m_stored_foods.TryGetValue(group.Key, out fedNum);
				// With 3 foods from table 7 and 1 stored, 2 are subtracted. If the stored count is
				// larger than the group, the result is negative, Take returns nothing, and Skip
				// skips nothing.
				int fedNumCurrenlyEating = group.Count() - fedNum;
				var ordered = group.OrderBy(food => food.StartTime);
				var notFedYet = ordered.Take(fedNumCurrenlyEating);
				foreach (var food in notFedYet) {
					int readPrice = m_restaurant_work.CalcRecipePriceByLevel(food.Recipe, food.RecipeLevel);
					rich -= readPrice;

					if (ThemeCookingManager.Instance.IsAvailableThemeCooking()) {
						var pt = (int)ThemeCookingManager.Instance.CalcEventPoint(food.Recipe, food.RecipeLevel, food.IdolID);
						themeCookingEventPoint -= pt;
					}
				}
				foreach (var food in ordered.Skip(fedNumCurrenlyEating)) {
					food.RecipeLevel = food.Recipe.level;
				}
			}

			UserData.SetRich((uint)rich);
			UserData.SetThemeCookingEventPoint((uint)themeCookingEventPoint);

			var dishesForIdols = customerManager.Customers
									.Where(customer => customer.FoodCurrentlyEating != null)
									.Where(customer => customer.IsIdol);
			if (!dishesForIdols.Any()) {
				return;
			}

			// Idol ids are 1 through 6 and index this array at id - 1.
			var idolPoints = new int[6];
			for (int i = 1; i <= 6; i++) {
				idolPoints[i-1] = (int)UserData.GetThemeCookingIdolPoint(i);
			}

			foreach (var customer in dishesForIdols) {
				bool reported = false;
				foreach (var idol_meal in m_local_save_work.m_idol_meal) {
					if (idol_meal.idol_id == customer.IdolID && idol_meal.recipe_id == customer.FoodCurrentlyEating.Recipe.id) {
						reported = true;
						break;
					}
				}
				// The idol point is subtracted only for dishes not yet logged in m_idol_meal under
				// the same idol and recipe.
				if (!reported) {
					int idol_point = ThemeCookingManager.Instance.CalcIdolPoint(customer.FoodCurrentlyEating.Recipe, customer.IdolID);
					idolPoints[customer.IdolID - 1] -= idol_point;
				}
			}

			for (int i = 1; i <= 6; i++) {
				UserData.SetThemeCookingIdolPoint(i, (ushort)idolPoints[i - 1]);
			}
		}

		/// <summary>
		/// サーバーからもらったデータを記録し、変化などを反映する。
		/// 必ずNotifyRestaurantEventResの後に呼び出し、
		/// すぐ次のTakeLocalSaveDataが呼び出されることを前提として、不足項目はここで生成する。
		/// </summary>
		/// <param name="res">Res.</param>
		/// <param name="handler">Handler.</param>
		public int UpdateWorkFromRes(ResNotifyRestaurantEvent res, bool login, UIHandler handler = null)
		{
			var count = 0;

			// Kept so that, after the response is assigned and foods being eaten are corrected,
			// money and event point are raised back to these values if they came out lower.
			var richBeforeUpdate = UserData.GetRich();
			var themeCookingEventPointBeforeUpdate = UserData.GetThemeCookingEventPoint();

			UserData.AssignData(res);
			m_restaurant_work.AssignData(res);

			// 通信終了後でないと反映できないデータは次回通信に回す。
			m_local_save_work.PostAddStoredRequest(m_addStoredRequestParam);
			m_addStoredRequestParam = null;

			// 送れたので0にする
			m_restaurant_work.ClearIdolSatisfactionPointForSending();

			if (res.recommend_nums > 0) {
				m_restaurant_work.RecommendElements = res.recommend;
			}

			// ユーザーデータの反映でお金が渡りから出来立ての料理分下がっているのを上げる。
			CorrectRichByFoodsCurrentlyEating();
			if (UserData.GetRich() < richBeforeUpdate) {
				DebugUtil.Log("rich decreased.");
				UserData.SetRich(richBeforeUpdate);
			}
			if (UserData.GetThemeCookingEventPoint() < themeCookingEventPointBeforeUpdate) {
				DebugUtil.Log("nice decreased.");
				UserData.SetThemeCookingEventPoint(themeCookingEventPointBeforeUpdate);
			}

			m_local_save_work.UpdateFeverCounter((uint)res.fever);

			// Serving-food counts from the server are applied only at login.
			if (login && res.food_nums != null) {
				m_layout.UpdateServingFoodNums(res.food_nums);
			}

			UpdateFeverEffect();

			// count is the number of dialogs queued: 2 for a level-up, plus one for each new
			// recipe and each unlocked furniture, plus one for a recipe level-up. A level-up with
			// 2 recipes and 1 furniture returns 5.
			if (res.player_level != res.player_level_old) {

				// The replacement data is applied but keeps the money and event point computed
				// above.
				if (m_new_user_data != null) {
					var rich = UserData.GetRich();
					var themeCookingEventPoint = UserData.GetThemeCookingEventPoint();
					UserData.SetSimpleUserData(m_new_user_data);
					UserData.SetRich(rich);
					UserData.SetThemeCookingEventPoint(themeCookingEventPoint);
					m_new_user_data = null;
				}

				string text = string.Empty;
				if (res.hp_max_up) {
					text += TextResource.GetText(2097187) + "\n";
				}
				text += TextResource.GetText(2097188) + "\n";
				if (res.friend_max_up) {
					text += TextResource.GetText(2097189) + "\n";
				}
				count += 2;
				m_uiController.ShowDialogPlayerLevelUp(res.player_level, handler);
				m_uiController.ShowDialogOK(Dialog.TYPE.NORMAL, text, handler);
				
				var heroine = HeroineGO.GetComponent<ChefBehaviour>();
				if (heroine != null) {
					heroine.Smile ();
				}
				if (res.get_recipes != null) {
					foreach (int recipe_id in res.get_recipes) {
						count++;
						m_uiController.ShowDialogGetRecipe(recipe_id, 1, handler);
					}
				}
				int[] furniture_ids = m_restaurant_work.GetFurnitureByPlayerLevelUp(res.player_level_old, res.player_level);
				foreach (int id in furniture_ids) {
					count++;
					m_uiController.ShowDialogFurnitureOpen(id, handler);
				}

				PartyTrackLaunch.SendLevelUpEvent(res.player_level);
			}
			if (res.recipe_id > 0 && res.recipe_level != res.recipe_level_old) {
				count++;
				m_uiController.ShowDialogRecipeLevelUp(res.recipe_id, handler);
				var heroine = HeroineGO.GetComponent<ChefBehaviour>();
				if (heroine != null) {
					heroine.Smile ();
				}
			}

			UserData.Save ();
			return count;
		}
		
		private void ShowDialogWarn(TextRes.TEXT_ID text_id)
		{
			PlaySe ("SE_SYS_NG");
			string text = TextResource.GetText ((uint)text_id);
			m_uiController.ShowDialogOK (Dialog.TYPE.NORMAL, text);
		}


		//! スクリプト開始
		public bool StartEvent(IdolEventInfo info)
		{
			GameWork.ScriptParamForBoot param = new GameWork.ScriptParamForBoot();
			param.idolId = info.cid;
			param.eventId = (uint)info.id;
			param.scriptName = info.script;
			param.skipReqReadEvent = false;
			// Quitting is allowed only when the event's count is not 0.
			param.enableQuit = !(info.count == 0);
			param.replay = false;

			return StartEvent(param);
		}

		//! スクリプト開始
		public bool StartEvent(GameWork.ScriptParamForBoot param)
		{
			// 情報を飛ばして追記するだけなので遷移とタイミングがどうでも良いので先に飛ばす
			RestaurantManager.Instance.Save();

			GameObject go = GameObject.Find("SceneManager");
			
			if (go == null)
			{
				DebugUtil.LogError("Nothing SceneManager Object!");
				ClearanceFlag = false;
				return false;
			}
			
			SceneManager mgr = go.GetComponent<SceneManager>();
			
			if (mgr == null)
			{
				DebugUtil.LogError("Nothing SceneManager Component!");
				ClearanceFlag = false;
				return false;
			}

			if (m_sound == null)
			{
				m_sound = GameObject.Find("SoundPlayer").GetComponent<SoundPlayer>();
			}

			if (m_sound != null)
			{
				m_sound.StopBgmQueue(0.5f);
			}

			Fade.FadeOut(Color.black, 0.5f);

			mgr.StartScriptSequence(param);
			return true;
		}

		/// <summary>
		/// Follows the same save, lookup, BGM stop and fade steps as StartEvent, then starts the
		/// restaurant scene.
		/// </summary>
		public bool RestartRestaurant()
		{
			// 情報を飛ばして追記するだけなので遷移とタイミングがどうでも良いので先に飛ばす
			RestaurantManager.Instance.Save();

			GameObject go = GameObject.Find("SceneManager");
			
			if (go == null)
			{
				DebugUtil.LogError("Nothing SceneManager Object!");
				ClearanceFlag = false;
				return false;
			}
			
			SceneManager mgr = go.GetComponent<SceneManager>();
			
			if (mgr == null)
			{
				DebugUtil.LogError("Nothing SceneManager Component!");
				ClearanceFlag = false;
				return false;
			}

			if (m_sound == null)
			{
				m_sound = GameObject.Find("SoundPlayer").GetComponent<SoundPlayer>();
			}

			if (m_sound != null)
			{
				m_sound.StopBgmQueue(0.5f);
			}

			Fade.FadeOut(Color.black, 0.5f);

			mgr.StartRestaurant();
			return true;
		}

	    /// <summary>
	    /// Follows the same steps as StartEvent except the fade-out, which this method does not
	    /// perform.
	    /// </summary>
	    public bool StartSkinship(GameWork.ScriptParamForSkinship param)
	    {
            // 情報を飛ばして追記するだけなので遷移とタイミングがどうでも良いので先に飛ばす
            RestaurantManager.Instance.Save();

	        GameObject go = GameObject.Find("SceneManager");

	        if (go == null)
	        {
	            DebugUtil.LogError("Nothing SceneManager Object!");
	            ClearanceFlag = false;
	            return false;
	        }

	        SceneManager mgr = go.GetComponent<SceneManager>();

	        if (mgr == null)
	        {
	            DebugUtil.LogError("Nothing SceneManager Component!");
	            ClearanceFlag = false;
	            return false;
	        }

			if (m_sound == null)
			{
				m_sound = GameObject.Find("SoundPlayer").GetComponent<SoundPlayer>();
			}

			if (m_sound != null)
			{
				m_sound.StopBgmQueue(0.5f);
			}

			mgr.StartScriptSequenceToSkinship(param);

            return true;
        }

        public void SetIdolShopAssistantInfo(int id, uint time)
        {
            // Same rule as ExecEventButlerSet: an existing assistant id is kept, and the limit is
            // always reset to now plus time.
            if (m_local_save_work.m_idolShopAssistant <= 0 && id > 0)
            {
                m_local_save_work.m_idolShopAssistant = id;
            }

            m_local_save_work.m_idolShopAssistantLimit = TimeUtil.GetNowTime() + time;
        }

		public void OpenItemMenu(bool only_recover_tab)
		{
			eventManager.AddEvent(EventManager.TYPE.OPEN_ITEM_MENU, only_recover_tab);
		}

		public void ClearEventQueue()
		{
			// Drops queued events without touching characters or seats, unlike ClearAllCharacter.
			eventManager.Clear();
		}
	}
}
