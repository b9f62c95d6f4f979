/*
 * Runs an idol customer through scripted command lists rather than a fixed behaviour. When the
 * entrance walk ends, OnComeInFinished seeds fallback speech into GameWork if none exists and
 * switches to RunCommandState. That state snapshots the idol's free-action messages, builds a
 * ScheduleMgr, and puts the snapshot back on exit or destruction. ScheduleMgr keeps a stack of
 * ActSchedule objects; each one steps through CustomerCommand entries by creating one ActionBase
 * subclass per command, and any action may reserve a higher-priority schedule that is pushed over
 * the current one on the next update. Command lists come from MessagePack action data, parsed into
 * CRC-keyed argument dictionaries, or are built in code here.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Condition;
using MapSystem;
using MsgPack;

namespace Restaurant
{
	/// <summary>
	/// アイドル専用客クラス（フリーアクション対応）
	/// </summary>
	public class FreeActionCustomer : Customer
	{
		// 入場口で待機しているか
		bool leaveEntrance = false;

		#region フリーアクション関連変数
		/// <summary>
		/// Text CRCs whose spoken line PopText replaces with the support-point rank text for this
		/// idol. In this file only CopyEntryTextByClientStateAction adds to it, and only the Enter
		/// CRC, before the Speak command reads Enter.
		/// </summary>
		protected List<uint> m_listChangedTextTypeBySupportPoint;
		/// <summary>
		/// Theme cooking idol points earned by the latest meal and not yet committed.
		/// EatAction.EndEatStep sets it; OnPopGainThemeCookingIdolPoint and
		/// ForceFinishEatingSequence commit it and reset it to zero, so a non-zero value always
		/// means points are still pending.
		/// </summary>
		protected UInt16 m_usThemeCookingIdolPoint = 0;
		#endregion

		protected override void Initialize(CustomerInfo customerInfo)
		{
			base.Initialize(customerInfo);

			#region フリーアクション関連初期化
			// Created after base.Initialize and before any command runs, because
			// ActionBase.PopText reads this list on every spoken line.
			m_listChangedTextTypeBySupportPoint = new List<uint>();
			#endregion
		}

		/// <summary>
		/// Puts back the message table saved by RunCommandState.Enter when the customer is
		/// destroyed while that state is current. RestoreMessage sets savedMessages to null after
		/// use, so a later Exit call restores nothing a second time.
		/// </summary>
		private void OnDestroy()
		{
			if (fsm.State is FreeActionCustomer.RunCommandState) {
				FreeActionCustomer.RunCommandState stt = (FreeActionCustomer.RunCommandState)fsm.State;
				stt.RestoreMessage(this);
			}
		}

		#region Framework methods
		/// <summary>
		/// The returned RunCommandState is the state the customer continues in, so everything after
		/// the entrance walk is driven by the schedule system below.
		/// </summary>
		protected override CustomerState OnComeInFinished()
		{
			floorMaster.SpeakWelcomeMessage();	// アイドルのご挨拶
			floorMaster.UpdateFeverEffect();

			// Fallback lines are written only when GameWork holds no free-action messages at all,
			// so messages loaded earlier are not overwritten.
			if (!GameWork.IsFreeActionMessageExists()) {
				InitMessageFromClientCoding();
			}

			if (!RestaurantManager.Instance.StageManager.IsBattleMode) {
				floorMaster.AddEventSetCameraMove(this, 0.0f);
			}

			// An eventId of -1 shows the skinship icon. A positive eventId shows the event icon
			// only when that event's timing is 0. Once pop_icon is true, SpeakAction,
			// EatAction.SetText and the no-food line stay silent, and SearchActionAction skips its
			// search.
			if (CustomerInfo.eventId == -1) {
				PopSkinshipIcon();
				CustomerInfo.pop_icon = true;
			} else if (CustomerInfo.eventId > 0) {
				if (RestaurantWork.Instance.GetIdolEventInfo(IdolID).timing == 0) {
					PopEventIcon();
					CustomerInfo.pop_icon = true;
				}
			}

			return new RunCommandState();
		}

		protected override IRecipeChooser CreateRecipeChooser()
		{
			return new IdolRecipeChooser(IdolID);
		}
		protected override CustomerSpeaker CreateSpeaker()
		{
			return IdolCustomerSpeaker.Create(this);
		}
		/// <summary>
		/// Rates the single recipe in Recipes. With no recipes the result is Bad without computing
		/// anything. With two or more an error is logged and Recipe is rated anyway. The
		/// satisfaction point from FoodRater is mapped to a rating band by GetFoodRating.
		/// </summary>
		protected override FoodRating FoodRating
		{
			get
			{
				if (!RestaurantManager.Instance.IsMyShop) {
					DebugUtil.LogError("shouldn't be here.");
				}
				if (Recipes.Count() == 0) {
					return FoodRating.Bad;
				}
				if (Recipes.Count() >= 2) {
					DebugUtil.LogError("Recipes.Count() >= 2");
				}
				float point = FoodRater.ComputeSatisfactionIdol(Recipe, IdolID);
				return FoodRater.GetFoodRating(point);
			}
		}
		#endregion

		#region Actions
		/// <summary>
		/// At most one preference counter is bumped, tested in the order favorite, liked, disliked,
		/// abhor. A recipe that matches none of them adds no count, but it is still stored with its
		/// rating afterwards, and the speaker learns the recipe last.
		/// </summary>
		protected override void OnEachEatStart(RecipeInfo recipeInfo)
		{
			base.OnEachEatStart(recipeInfo);

			if (recipeInfo.IsFavoriteByIdol(IdolID)) {
				floorMaster.StoreIdolEatCountFavorite(IdolID);
			}
			else if (recipeInfo.IsLikedByIdol(IdolID)) {
				floorMaster.StoreIdolEatCountLiked(IdolID);
			}
			else if (recipeInfo.IsDislikedByIdol(IdolID)) {
				floorMaster.StoreIdolEatCountDisliked(IdolID);
			}
			else if (recipeInfo.IsAbhorByIdol(IdolID)) {
				floorMaster.StoreIdolEatCountAbhor(IdolID);
			}

			// レコードに料理を記録
			floorMaster.StoreIdolEatRecipe(IdolID, recipeInfo.id, FoodRating);

			Speaker.SetRecipeInfo(recipeInfo);
		}
		/// <summary>
		/// While an icon is showing, the timeout line is skipped, but the rating penalty always
		/// applies.
		/// </summary>
		protected override void OnWaitFoodTimeOver()
		{
			if (!CustomerInfo.pop_icon) {
				SpeakOnWaitFoodTimeOver();
			}
			RateOnWaitFoodTimeOver();
		}
		/// <summary>
		/// Each call advances the customer by delta_time and returns WalkTo's result, which every
		/// caller here treats as "arrived". On the first call only, the customer leaves the
		/// entrance: IsStayingEntrance is cleared and NumWaitingCustomers drops by one, and
		/// leaveEntrance keeps that decrement from repeating. A customer who is still seated is
		/// stood up before moving.
		/// </summary>
		protected bool Walk(float delta_time)
		{
			if (!this.leaveEntrance) {
				this.leaveEntrance = true;

				RestaurantWork.Instance.IsStayingEntrance = false;
				floorMaster.NumWaitingCustomers -= 1;
			}

			if (IsSitting) {
				OnStandUp();
				IsSitting = false;
			}
			return WalkTo(delta_time);
		}
		#endregion



		/// <summary>
		/// フリーアクション発言用の台詞をクライアントから再現する
		/// 先にGameWork.LoadFreeActionMsg()の呼出必要
		/// </summary>
		protected void InitMessageFromClientCoding()
		{
			// idx keeps counting across every key, so each message gets its own index. With the
			// table below, the Enter line gets 1 and the three Eat_NoStock lines get 2, 3 and 4.
			// id, len and overwrite stay the same for every call.
			uint idx = 1;
			uint id = 1;
			uint len = 1;
			bool overwrite = false;

			foreach (var entry in GetClientCodingMessageEntries()) {
				// Keys are stored by CRC, the same form that Speak's Text argument and the Eat
				// text tables use to look them up.
				uint crc = (uint)StringCRC.Calc(entry.Key);
				foreach (var message in entry.Value) {
					GameWork.SetFreeActionMessage(IdolID, crc, idx, id, len, message, overwrite);
					++idx;
				}
			}
		}
		/// <summary>
		/// フリーアクションの台詞をクライアントの実装から取得する
		/// </summary>
		protected Dictionary<string, List<object>> GetClientCodingMessageEntries()
		{
			// Each key maps to one or more alternative lines, and PopText later picks among them
			// through GetFreeActionMessage. Most values are text ids from
			// IdolCustomerSpeaker.GetTextId for this idol; one is a literal string and one is a
			// line from Speaker.GetWords. Values are typed as object because ActionBase.ToStr
			// accepts both numeric text ids and strings. Some keys share ids, such as Eat_Love
			// with Eat_Like and Eat_Dislike with Eat_Hate.
			var ret = new Dictionary<string, List<object>>();

			ret.Add("Enter", new List<object> {
				IdolCustomerSpeaker.GetTextId(1, IdolID),
			});
			ret.Add("Eat_NoStock", new List<object> {
				IdolCustomerSpeaker.GetTextId(10, IdolID),
				IdolCustomerSpeaker.GetTextId(11, IdolID),
				IdolCustomerSpeaker.GetTextId(12, IdolID),
			});
			ret.Add("Eat_Recommend", new List<object> {
				"Recommend!!",
			});
			ret.Add("Eat_Love", new List<object> {
				IdolCustomerSpeaker.GetTextId(14, IdolID),
				IdolCustomerSpeaker.GetTextId(15, IdolID),
				IdolCustomerSpeaker.GetTextId(16, IdolID),
			});
			ret.Add("Eat_Like", new List<object> {
				IdolCustomerSpeaker.GetTextId(14, IdolID),
				IdolCustomerSpeaker.GetTextId(15, IdolID),
				IdolCustomerSpeaker.GetTextId(16, IdolID),
			});
			ret.Add("Eat_Dislike", new List<object> {
				IdolCustomerSpeaker.GetTextId(17, IdolID),
				IdolCustomerSpeaker.GetTextId(18, IdolID),
				IdolCustomerSpeaker.GetTextId(19, IdolID),
			});
			ret.Add("Eat_Hate", new List<object> {
				IdolCustomerSpeaker.GetTextId(17, IdolID),
				IdolCustomerSpeaker.GetTextId(18, IdolID),
				IdolCustomerSpeaker.GetTextId(19, IdolID),
			});
			ret.Add("Eat_DeliciousWeak", new List<object> {
				IdolCustomerSpeaker.GetTextId(26, IdolID),
				IdolCustomerSpeaker.GetTextId(27, IdolID),
				IdolCustomerSpeaker.GetTextId(28, IdolID),
			});
			ret.Add("Eat_DefaultEat", new List<object> {
				IdolCustomerSpeaker.GetTextId(20, IdolID),
				IdolCustomerSpeaker.GetTextId(21, IdolID),
				IdolCustomerSpeaker.GetTextId(22, IdolID),
			});
			ret.Add("Eat_DefaultDrink", new List<object> {
				IdolCustomerSpeaker.GetTextId(71, IdolID),
				IdolCustomerSpeaker.GetTextId(72, IdolID),
				IdolCustomerSpeaker.GetTextId(73, IdolID),
			});
			ret.Add("Eat_RecipeLvUp", new List<object> {
				IdolCustomerSpeaker.GetTextId(41, IdolID),
			});
			ret.Add("Eat_PlayerTired", new List<object> {
				IdolCustomerSpeaker.GetTextId(42, IdolID),
			});
			ret.Add("Eat_GeneralPurpose", new List<object> {
				IdolCustomerSpeaker.GetTextId(48, IdolID),
				IdolCustomerSpeaker.GetTextId(49, IdolID),
			});
			ret.Add("Eat_ThankYou", new List<object> {
				IdolCustomerSpeaker.GetTextId(23, IdolID),
				IdolCustomerSpeaker.GetTextId(24, IdolID),
				IdolCustomerSpeaker.GetTextId(25, IdolID),
			});
			// Reuses the Enter words. This key is the Src of the CopyText command built by
			// SearchActionAction.GetClientCodingIdCommands.
			ret.Add("AboutFurniture1001", new List<object> {
				Speaker.GetWords(CustomerSpeakID.Enter),
			});
			ret.Add("Enter_NoVacancy", new List<object> {
				IdolCustomerSpeaker.GetTextId(7, IdolID),
				IdolCustomerSpeaker.GetTextId(8, IdolID),
				IdolCustomerSpeaker.GetTextId(9, IdolID),
			});
			ret.Add("Enter_Redecorate", new List<object> {
				IdolCustomerSpeaker.GetTextId(35, IdolID),
				IdolCustomerSpeaker.GetTextId(36, IdolID),
				IdolCustomerSpeaker.GetTextId(37, IdolID),
			});
			ret.Add("Enter_PlayingMySong", new List<object> {
				IdolCustomerSpeaker.GetTextId(44, IdolID),
			});
			ret.Add("Enter_PlayingMyGroupSong", new List<object> {
				IdolCustomerSpeaker.GetTextId(45, IdolID),
			});
			ret.Add("Enter_PlayingOtherGroupSong", new List<object> {
				IdolCustomerSpeaker.GetTextId(46, IdolID),
			});
			// Chosen by CopyEntryTextByClientStateAction when fewer than a fifth of the available
			// seats are used.
			ret.Add("Enter_Empty", new List<object> {
				IdolCustomerSpeaker.GetTextId(4, IdolID),
				IdolCustomerSpeaker.GetTextId(5, IdolID),
				IdolCustomerSpeaker.GetTextId(6, IdolID),
			});

			return ret;
		}

		#region フリーアクション関連
		/// <summary>
		/// Set by OnPopGainThemeCookingIdolPoint. EatAction reads it right after that call to
		/// decide whether to wait _pop_time for the idol point popup.
		/// </summary>
		public bool IsDispGainIdolPoint { get; set; }

		/// <summary>
		/// Shows nothing and commits nothing when theme cooking is unavailable or no points are
		/// pending. When the gauge position before adding points is negative, the points are
		/// committed but no popup is shown. Otherwise the points are committed, effects are
		/// cleared, the sit animation plays, and the gauge popup runs from the old position to the
		/// new one.
		/// </summary>
		public void OnPopGainThemeCookingIdolPoint()
		{
			if (!ThemeCooking.ThemeCookingManager.Instance.IsAvailableThemeCooking()) {
				this.IsDispGainIdolPoint = false;
				return;
			}
			if (m_usThemeCookingIdolPoint == 0) {
				this.IsDispGainIdolPoint = false;
				return;
			}

			// Passing 0 added points gives the gauge position the idol has now. A negative value
			// here skips the popup.
			float baseGaugePos = ThemeCooking.ThemeCookingManager.Instance.CalcIdolPointGaugePos(IdolID, 0);
			if (baseGaugePos < 0.0f) {
				this.IsDispGainIdolPoint = false;
				UserData.CommitThemeCookingIdolPoint(IdolID, m_usThemeCookingIdolPoint);
				m_usThemeCookingIdolPoint = 0;
				return;
			}
			float changedGaugePos = ThemeCooking.ThemeCookingManager.Instance.CalcIdolPointGaugePos(IdolID, m_usThemeCookingIdolPoint);
			// A negative position after adding the points is drawn as a full gauge, 1.0.
			if (changedGaugePos < 0.0f) {
				changedGaugePos = 1.0f;
			}

			// Pending points are committed and cleared before the popup is shown, so a repeated
			// call stops at the zero check instead of committing twice.
			UserData.CommitThemeCookingIdolPoint(IdolID, m_usThemeCookingIdolPoint);
			m_usThemeCookingIdolPoint = 0;

			CharacterEffectFactory.DestroyEffect(this.gameObject);
			this._character.CrossFadeAnim(Character.Anim.Sit);
			PopGainThemeCookingIdolPoint(baseGaugePos, changedGaugePos, 0.5f, 1.0f, 0.5f);
			this.IsDispGainIdolPoint = true;
		}

		/// <summary>
		/// Commits any pending idol points before the base class ends the eating sequence, so a
		/// meal that is cut short keeps them.
		/// </summary>
		public override void ForceFinishEatingSequence()
		{
			if (m_usThemeCookingIdolPoint > 0) {
				UserData.CommitThemeCookingIdolPoint(IdolID, m_usThemeCookingIdolPoint);
				m_usThemeCookingIdolPoint = 0;
			}

			base.ForceFinishEatingSequence();
		}
		#endregion

		#region フリーアクションRunCommandActionクラス
		/// <summary>
		/// Customer state that runs the scripted schedule. Once ScheduleMgr has popped every
		/// schedule, including its base WalkToDoor one, it moves the customer to GoOutState.
		/// </summary>
		protected class RunCommandState : CustomerState
		{
			private ScheduleMgr scheduleMgr;

			private Dictionary<uint, List<GameWork.Msg>> savedMessages;

			public override void Enter(CustomerBehaviour cb)
			{
				FreeActionCustomer c = (FreeActionCustomer)cb;
				// Snapshot taken before any command copies text between keys (CopyText and the
				// CopyEntryText actions). The copies therefore last only as long as this state.
				this.savedMessages = GameWork.CloneFreeActionMessages(c.IdolID);

				// The ScheduleMgr constructor already pushes the base WalkToDoor schedule.
				// SetupInitialCommands then reserves the first real schedule, and Start lets
				// Update begin pushing and running.
				this.scheduleMgr = new ScheduleMgr(c);
				this.SetupInitialCommands(c);
				this.scheduleMgr.Start();
			}
			public override void Exit(CustomerBehaviour c)
			{
				RestoreMessage(c);
			}
			/// <summary>
			/// Clears the idol's messages and writes the snapshot back. Setting savedMessages to
			/// null afterwards means the restore happens once even when both Exit and OnDestroy
			/// call it.
			/// </summary>
			public void RestoreMessage(CustomerBehaviour c)
			{
				if (savedMessages != null) {
					GameWork.ClearFreeActionMessages(c.IdolID);
					GameWork.SetFreeActionMessage(c.IdolID, savedMessages);
					savedMessages = null;
				}
			}

			public override void Update(CustomerBehaviour cb)
			{
				FreeActionCustomer c = (FreeActionCustomer)cb;
				// The manager keeps updating until the stack is empty. The transition happens on
				// the frame after the last pop.
				if (scheduleMgr.IsCompleteAll) {
					DebugUtil.Log("complete all schedule");
					c.fsm.State = CustomerBehaviour.GoOutState.Instance;
				} else {
					scheduleMgr.Update();
				}
			}

			/// <summary>
			/// 初回のスケジュールをセットアップする
			/// </summary>
			private void SetupInitialCommands(FreeActionCustomer c)
			{
				// Action-control entries of type ACTION_IDOL_ACT that target this idol take
				// precedence. If any exist, one is chosen and reserved, and the code-built
				// fallback list below is not used.
				List<ActionInfo> freeActionActs = new List<ActionInfo>();
				foreach (var cur in RestaurantWork.Instance.ActionCtrlData.infoList) {
					if (cur.type != ACTION_TYPE.ACTION_IDOL_ACT) continue;
					if (cur.target != c.IdolID) continue;
					freeActionActs.Add(cur);
				}
				if (freeActionActs.Count() > 0) {
					scheduleMgr.ChooseAndReserveSchedule(freeActionActs);
					return ;
				}

				// Fallback script, run in this order: an entry-only search of the idol's own
				// furniture, choose the entry text, speak Enter, play the entry voice, pose,
				// search reachable own furniture, walk to a seat, eat, walk to the door.
				List<CustomerCommand> cmds = new List<CustomerCommand>();
				List<CustomerCommand> enterCmds = new List<CustomerCommand>();
				{
					// PreEnter 1 keeps only entries flagged for entry, and OnlyMine keeps only the
					// idol's own furniture. Any match is reserved, and ScheduleMgr pushes it over
					// this schedule on the next update, so it runs before the rest of this list.
					enterCmds.Add(new CustomerCommand{
						type = CustomerCommand.Type.SearchAction,
						arg = new Dictionary<uint, object> {
							{ (uint)StringCRC.Calc("PreEnter"), 1 },
							{ (uint)StringCRC.Calc("SearchType"), (uint)StringCRC.Calc("Furniture") },
							{ (uint)StringCRC.Calc("FurnitureOption"), new Dictionary<uint, object> {
								{ (uint)StringCRC.Calc("OnlyMine"), 1 },
								} },
						},
					});
					// Must come before the Speak command, because it overwrites the Enter message
					// with one chosen from the restaurant's state.
					enterCmds.Add(new CustomerCommand{
						type = CustomerCommand.Type.CopyEntryTextByClientState,
					});
					// With Focus 0 the camera does not move. With WaitMS 0 the speak step finishes
					// on its first update, and the popup itself lasts the same zero-derived PopMS
					// default.
					enterCmds.Add(new CustomerCommand{
						type = CustomerCommand.Type.Speak,
						arg = new Dictionary<uint, object> {
							{ (uint)StringCRC.Calc("Text"), (uint)StringCRC.Calc("Enter") },
							{ (uint)StringCRC.Calc("Focus"), 0 },
							{ (uint)StringCRC.Calc("WaitMS"), 0u },
						},
					});
					// Setting is keyed by the idol's CRC, and PlaySoundAction reads only its own
					// idol's entry. The voice name embeds the id with two digits; for example, id
					// 3 gives V_COMM_03_010.
					enterCmds.Add(new CustomerCommand{
						type = CustomerCommand.Type.PlaySound,
						arg = new Dictionary<uint, object> {
							{ (uint)StringCRC.Calc("Setting"), new Dictionary<uint, object> {
								{ ActionBase.IdolIdToCrc[c.IdolID], new Dictionary<uint, object> {
									{ (uint)StringCRC.Calc("Name"), string.Format("V_COMM_{0:D2}_010", c.IdolID) },
									{ (uint)StringCRC.Calc("Type"), (uint)StringCRC.Calc("Voice") },
								} },
							} },
							{ (uint)StringCRC.Calc("WaitMS"), 0u },
						},
					});
					// Values are in thousandths. FadeMS 150 becomes 0.15 s and Speed 1000 becomes
					// 1.0. WaitMS is defaultPopTime in milliseconds with a 3 second floor: 2.0
					// gives 3000 and 4.5 gives 4500. Force 0 skips the pose in battle mode.
					enterCmds.Add(new CustomerCommand{
						type = CustomerCommand.Type.PlayAnim,
						arg = new Dictionary<uint, object> {
							{ (uint)StringCRC.Calc("Name"), "pose" },
							{ (uint)StringCRC.Calc("FadeMS"), 150u },
							{ (uint)StringCRC.Calc("Speed"), 1000u },
							{ (uint)StringCRC.Calc("WaitMS"), (uint)(Mathf.Max(c.defaultPopTime, 3.0f) * 1000) },
							{ (uint)StringCRC.Calc("Force"), 0 },
							{ (uint)StringCRC.Calc("LookCamera"), 1 },
							{ (uint)StringCRC.Calc("Effect"), (uint)StringCRC.Calc("Shine") },
						},
					});
					// Second search, without PreEnter. It is limited to furniture the idol can
					// reach and owns, and any match interrupts before the walk to a seat.
					enterCmds.Add(new CustomerCommand{
						type = CustomerCommand.Type.SearchAction,
						arg = new Dictionary<uint, object> {
							{ (uint)StringCRC.Calc("SearchType"), (uint)StringCRC.Calc("Furniture") },
							{ (uint)StringCRC.Calc("FurnitureOption"), new Dictionary<uint, object> {
								{ (uint)StringCRC.Calc("Reachable"), 1 },
								{ (uint)StringCRC.Calc("OnlyMine"), 1 },
								} },
						},
					});
					// Continuous 1 lets WalkToSeatAction join the turn queue when no seat can be
					// taken at once, instead of going straight to the shocked failure.
					enterCmds.Add(new CustomerCommand{
						type = CustomerCommand.Type.WalkToSeat,
						arg = new Dictionary<uint, object> {
							{ (uint)StringCRC.Calc("Continuous"), 1 },
						},
					});
					// The Eat arguments map situations to the message keys that
					// InitMessageFromClientCoding seeded.
					enterCmds.Add(new CustomerCommand{
						type = CustomerCommand.Type.Eat,
						arg = SearchActionAction.GetEatArgs(c.IdolID),
					});
					// Ends the schedule: ActSchedule treats a succeeded WalkToDoor as success of
					// the whole list.
					enterCmds.Add(new CustomerCommand{
						type = CustomerCommand.Type.WalkToDoor,
					});
				}
				{
					cmds.AddRange(enterCmds);
				}

				// Priority 1 has to exceed PriorityBorder, which the constructor sets to -1, or
				// ReserveSchedule refuses the list.
				var act = new ActionInfo{
					type = ACTION_TYPE.ACTION_IDOL_ACT,
					target = c.IdolID,
					priority = 1,
				};
				scheduleMgr.ReserveSchedule(act, cmds);
			}
		}
		#endregion

		#region フリーアクションスケジュール機能

		/// <summary>
		/// Runs one command list. It creates the action for the current command, updates that
		/// action each frame until it succeeds or fails, and then advances. Result stays None while
		/// running. It becomes Succeed after the last command or any WalkToDoor, and Failed when an
		/// action cannot be created or fails.
		/// </summary>
		public class ActSchedule
		{
			public bool IsStarted { get; private set; }
			public ActionInfo ActInfo { get; private set; }
			public int Priority
			{
				get {
					return ActInfo.priority;
				}
			}
			public enum ActResult
			{
				None,
				Succeed,
				Failed,
			}
			public ActResult Result { get; protected set; }

			private FreeActionCustomer c;
			private ScheduleMgr scheduleMgr;
			private int cmdIdx;
			private List<CustomerCommand> cmds;
			private ActionBase action;
			/// <summary>
			/// Set by Init and after each succeeded command that is not the last one, so the next
			/// action is created on the following Update rather than in the same frame.
			/// </summary>
			private bool reqCreateAction;

			public ActSchedule(FreeActionCustomer c)
			{
				this.c = c;
			}
			public void Init(ScheduleMgr scheduleMgr, ActionInfo actInfo, List<CustomerCommand> cmds)
			{
				this.scheduleMgr = scheduleMgr;
				this.ActInfo = actInfo;
				this.cmds = cmds;
				this.reqCreateAction = true;
			}
			public void Start()
			{
				this.IsStarted = true;
			}
			public void Suspend()
			{
				this.IsStarted = false;
			}
			public void Update(FreeActionCustomer c)
			{
				// A suspended schedule, one lying under a pushed schedule, does nothing here. Its
				// current action keeps its state and carries on once StartHeadSchedule starts it
				// again.
				if (!IsStarted) return ;
				if (reqCreateAction) {
					reqCreateAction = false;
					action = CreateAction(c);
					// If the command is missing or its Init fails, the whole schedule fails. This
					// check returns before the switch, so no Term is called for it.
					if (action == null) {
						Result = ActResult.Failed;
						return ;
					}
				}

				bool term = false;
				if (action == null) {
					Result = ActResult.Failed;
					return ;
				} else {
					// An action that already ended inside OnInit through ReqEnd is seen here as
					// finished on its first update, without OnUpdate ever running.
					switch (action.Result) {
					default:
						DebugUtil.LogError("invalid result: " + action.Result);
						Result = ActResult.Failed;
						break;
					case ActionBase.ActResult.None:
						action.Update();
						break;
					case ActionBase.ActResult.Succeed:
						term = true;
						// A WalkToDoor ends the schedule with success even if more commands follow
						// it.
						if (action.Type == CustomerCommand.Type.WalkToDoor) {
							Result = ActResult.Succeed;
						} else if (cmds.Count > cmdIdx + 1) {
							++cmdIdx;
							reqCreateAction = true;
						} else {
							Result = ActResult.Succeed;
						}
						break;
					case ActionBase.ActResult.Failed:
						term = true;
						Result = ActResult.Failed;
						break;
					}
				}

				// Term runs once on the finished action, and the reference is dropped so the next
				// command gets a fresh action.
				if (term) {
					action.Term();
					action = null;
				}
			}
			private CustomerCommand FetchCommand()
			{
				// Returns null for a missing list or an index past the end. ActionBase.Create then
				// logs the null and returns null, which fails the schedule.
				if (cmds == null) {
					DebugUtil.LogError("CommandList is null");
					return null;
				}
				if (cmds.Count <= cmdIdx) {
					DebugUtil.LogError("index over: " + cmdIdx);
					return null;
				}
				return cmds[cmdIdx];
			}
			private ActionBase CreateAction(FreeActionCustomer c)
			{
				var cmd = FetchCommand();
				var action = ActionBase.Create(scheduleMgr, c, ActInfo, cmd);
				// Init runs AssignArgs and then OnInit. A false result from either one discards
				// the action.
				if (action != null && action.Init(cmd.arg)) {
					return action;
				} else {
					return null;
				}
			}

			public bool IsComplete
			{
				get {
					// True only while the last command's action is running or finished and the
					// schedule is started.
					return cmds.Count <= (cmdIdx + 1) && IsStarted && action.IsComplete;
				}
			}
		}

		/// <summary>
		/// schedule管理クラス
		/// </summary>
		public class ScheduleMgr
		{
			/// <summary>
			/// In the code here only TotalHighest is read, to set the first border to -1.
			/// ReserveSchedule and ChooseSchedule accept an entry only when its priority is
			/// numerically greater than PriorityBorder.
			/// </summary>
			public enum Priority
			{
				TotalLowest		= 31,

				ChairCategory	= 16,
				FurnitureId		= 7,
				CustomerDefault	= 1,

				TotalHighest	= 0,
			}

			/// <summary>
			/// The priority a new schedule must beat to be reserved. StartHeadSchedule raises it to
			/// the started schedule's priority when that is higher, and no code here lowers it, so
			/// later interruptions need ever higher values.
			/// </summary>
			public int PriorityBorder { get; protected set; }

			public class ReserveInfo
			{
				public ActionInfo actInfo;
				/// <summary>
				/// Commands for the reserved schedule. They are kept by reference, not copied.
				/// </summary>
				public List<CustomerCommand> cmds;
			}

			// スケジュールを保持するスタックが必要なのは
			// - ベースのスケジュールがあり、その途中で割りこむように新しいスケジュールが実行されるから
			// - 終了したら保存していたスケジュールに復帰するから
			private List<ActSchedule> scheduleStack = new List<ActSchedule>();

			private FreeActionCustomer c;

			private bool isStart;
			/// <summary>
			/// At most one reservation can wait at a time. A second ReserveSchedule call before the
			/// next Update is refused and logged.
			/// </summary>
			private ReserveInfo reserveInfo = null; // スケジュール割りこみに対応するにために予約を保存しておく

			/// <summary>
			/// The stack starts with a base schedule that only walks to the door. It is pushed but
			/// not started, and it runs once the schedules above it are popped.
			/// </summary>
			public ScheduleMgr(FreeActionCustomer c)
			{
				this.c = c;

				var initInfo = new ActionInfo {
					type = ACTION_TYPE.ACTION_IDOL_ACT,
					target = c.IdolID,
				};
				var initCmds = new List<CustomerCommand> {
					new CustomerCommand{
						type = CustomerCommand.Type.WalkToDoor,
					},
				};

				PushSchedule(initInfo, initCmds);

				// -1, so the first reservation is accepted for any priority of 0 or more.
				PriorityBorder = (int)Priority.TotalHighest - 1;
			}

			public bool IsCompleteAll { get; protected set; }

			public void Start()
			{
				this.isStart = true;
			}
			/// <summary>
			/// Order matters: a reservation made by an action during the previous frame is pushed
			/// and started before the head is read, so it interrupts at once. When the head
			/// finishes, with either result, its action info is reported as used, the head is
			/// popped, and the schedule below it is started again. An empty stack sets
			/// IsCompleteAll.
			/// </summary>
			public void Update()
			{
				if (!isStart) return ;
				if (scheduleStack.Count() == 0) return ;

				if (reserveInfo != null) {
					PushAndStartSchedule(reserveInfo);
					reserveInfo = null;
				}

				var schedule = scheduleStack[0]; // Indexアクセスを順序よく使いたいので、QueueではなくListを使っている
				// An unstarted head is logged and started here so it still runs. This covers the
				// base schedule when nothing was reserved.
				if (!schedule.IsStarted) {
					DebugUtil.LogError("current schedule is not start");
					StartHeadSchedule();
				}
				schedule.Update(c);
				switch (schedule.Result) {
				default:
					DebugUtil.LogError("invalid result: " + schedule.Result);
					IsCompleteAll = true;
					break;
				case ActSchedule.ActResult.None:
					break;
				case ActSchedule.ActResult.Failed:
				case ActSchedule.ActResult.Succeed:
					RestaurantWork.Instance.OnUseActionInfo(c.IdolID, schedule.ActInfo.id);

					var oldResult = schedule.Result;
					// Popping resumes the schedule below it at its current command, with its
					// action intact, because Suspend only cleared IsStarted.
					PopSchedule();

					IsCompleteAll = (scheduleStack.Count() == 0);
					if (IsCompleteAll) {
						if (oldResult != ActSchedule.ActResult.Succeed) {
							DebugUtil.LogError("last schedule was not succeed: " + oldResult);
						}
						schedule = null;
					} else {
						StartHeadSchedule();
					}
					break;
				}
			}
			/// <summary>
			/// スケジュールを作る
			/// </summary>
			private ActSchedule CreateSchedule(ActionInfo actInfo, List<CustomerCommand> cmds)
			{
				// New schedules start at command 0 and create their first action lazily on their
				// first started Update.
				var schedule = new ActSchedule(c);
				schedule.Init(this, actInfo, cmds);
				return schedule;
			}
			/// <summary>
			/// 次のスケジュールを保持しておく
			/// </summary>
			/// <returns>false: 優先度とかで保存しない</returns>
			public bool ReserveSchedule(ActionInfo actInfo, List<CustomerCommand> cmds)
			{
				// Example: with PriorityBorder 1, an entry with priority 1 is refused and one with
				// priority 2 is accepted.
				if (PriorityBorder >= actInfo.priority) return false;

				if (reserveInfo != null) {
					DebugUtil.LogError("Already exists reserveInfo");
					return false;
				}
				reserveInfo = new ReserveInfo {
					actInfo = actInfo,
					cmds = cmds,
				};

				return true;
			}
			/// <summary>
			/// スケジュールをスタックに積む
			/// </summary>
			private void PushSchedule(ActionInfo actInfo, List<CustomerCommand> cmds)
			{
				// The previous head is suspended before the new schedule is inserted at index 0.
				// The new one is not started here, so callers must start it, as
				// PushAndStartSchedule does.
				var schedule = CreateSchedule(actInfo, cmds);

				if (scheduleStack.Count() > 0) {
					scheduleStack[0].Suspend();
				}

				scheduleStack.Insert(0, schedule);
			}
			/// <summary>
			/// スケジュールをスタックからpopする
			/// </summary>
			private void PopSchedule()
			{
				// Index 0 is the top of the stack, matching PushSchedule's Insert(0, ...).
				scheduleStack.RemoveAt(0);
			}

			/// <summary>
			/// Drops entries whose priority does not beat the border. RestaurantWork then picks an
			/// action id from what remains, and that id is resolved back to its ActionInfo. Returns
			/// null when no entry passes.
			/// </summary>
			private ActionInfo ChooseSchedule(List<ActionInfo> entries)
			{
				var queue = new List<ActionInfo>();
				foreach (var entry in entries) {
					if (entry.priority <= PriorityBorder) continue;

					queue.Add(entry);
				}
				if (queue.Count() > 0) {
					var pickedActId = RestaurantWork.Instance.ChooseActionInfo(c.IdolID, queue);
					var selectAction = RestaurantWork.Instance.GetActionInfo(pickedActId);
					return selectAction;
				} else {
					return null;
				}
			}
			/// <summary>
			/// Indexes the action data by action_id, with a later duplicate replacing an earlier
			/// one, and parses the chosen entry's MessagePack blob into commands. ReserveSchedule's
			/// result is not checked, so a reservation refused for priority or because one is
			/// already pending leaves the stack unchanged.
			/// </summary>
			public void ChooseAndReserveSchedule(List<ActionInfo> entries)
			{
				var selectAction = ChooseSchedule(entries);
				if (selectAction != null) {
					var actDataDict = new Dictionary<int, ActionData>();
					foreach (var actData in RestaurantWork.Instance.ActionCtrlData.dataList) {
						actDataDict[actData.action_id] = actData;
					}
					var cmds = ActionBase.ParseMsgPack(actDataDict[selectAction.action_id].bin);
					ReserveSchedule(selectAction, cmds);
				}
			}
			/// <summary>
			/// 予約したスケジュールを割りこませる
			/// </summary>
			private void PushAndStartSchedule(ReserveInfo info)
			{
				// Push and start happen together, so the reserved schedule becomes the running
				// head in the same Update.
				PushSchedule(info.actInfo, info.cmds);
				StartHeadSchedule();
			}

			/// <summary>
			/// スタックの先頭のスケジュールを割りこませる
			/// </summary>
			private void StartHeadSchedule()
			{
				// Raises PriorityBorder to this schedule's priority when that is higher, then
				// starts it. Example: border 1 and head priority 3 give border 3; border 3 and
				// head priority 0 leave it at 3.
				if (scheduleStack.Count() == 0) {
					DebugUtil.LogError("stack size is 0");
					return ;
				}
				var schedule = scheduleStack[0];

				PriorityBorder = (schedule.Priority <= PriorityBorder)
					? PriorityBorder
					: schedule.Priority;

				schedule.Start();
			}
		}
		#endregion

		#region ActionBaseクラス
		/// <summary>
		/// Base of every command action. Create builds the subclass for a command type and fills in
		/// the shared fields. ActSchedule then calls Init (AssignArgs, then OnInit), Update each
		/// frame while Result is None, and Term once. Subclasses finish through ReqEnd, which may
		/// already be called inside OnInit for instant commands.
		/// </summary>
		public abstract class ActionBase
		{
			public enum ActResult
			{
				None,
				Succeed,
				Failed,
			}

			protected ScheduleMgr scheduleMgr;
			protected FreeActionCustomer c;
			protected ActionInfo actInfo;
			protected CustomerCommand cmd;

			public CustomerCommand.Type Type { get {
				return cmd.type;
			} }
			public ActResult Result { get; protected set; }

			#region Command.Type => Type変換テーブル
			/// <summary>
			/// Command names arrive in MessagePack data as CRCs. ParseMsgPack logs and skips names
			/// missing from this table. PlaySound_02 builds the same PlaySoundAction as PlaySound.
			/// </summary>
			private static readonly Dictionary<uint, CustomerCommand.Type> CrcToCommandType = new Dictionary<uint, CustomerCommand.Type>() {
				{ (uint)StringCRC.Calc("ComeToFurniture"),			CustomerCommand.Type.ComeToFurniture },
				{ (uint)StringCRC.Calc("CopyEntryTextByClientState"),	CustomerCommand.Type.CopyEntryTextByClientState },
				{ (uint)StringCRC.Calc("CopyEntryTextByTension"),	CustomerCommand.Type.CopyEntryTextByTension },
				{ (uint)StringCRC.Calc("CopyText"),					CustomerCommand.Type.CopyText },
				{ (uint)StringCRC.Calc("Eat"),						CustomerCommand.Type.Eat },
				{ (uint)StringCRC.Calc("ExpressionSwitching"),		CustomerCommand.Type.ExpressionSwitching },
				{ (uint)StringCRC.Calc("Focus"),						CustomerCommand.Type.Focus },
				{ (uint)StringCRC.Calc("PlayAnim"),					CustomerCommand.Type.PlayAnim },
				{ (uint)StringCRC.Calc("PlayCharacterEffect"),		CustomerCommand.Type.PlayCharacterEffect },
				{ (uint)StringCRC.Calc("PlaySound"),					CustomerCommand.Type.PlaySound },
				{ (uint)StringCRC.Calc("SearchAction"),				CustomerCommand.Type.SearchAction },
				{ (uint)StringCRC.Calc("Speak"),						CustomerCommand.Type.Speak },
				{ (uint)StringCRC.Calc("WalkToDoor"),					CustomerCommand.Type.WalkToDoor },
				{ (uint)StringCRC.Calc("WalkToSeat"),					CustomerCommand.Type.WalkToSeat },
				{ (uint)StringCRC.Calc("PlaySound_02"),				CustomerCommand.Type.PlaySound_02 },
			};
			#endregion Command文字列 => Type変換テーブル

			#region Character.Face変換テーブル
			/// <summary>
			/// Face names as CRCs, used by SetReaction and ExpressionSwitchingAction. A face CRC
			/// missing from this table leaves the face unchanged.
			/// </summary>
			protected static readonly Dictionary<uint, Character.Face> CrcToCharacterFace = new Dictionary<uint, Character.Face>() {
				{ (uint)StringCRC.Calc("Normal"),	Character.Face.Normal },
				{ (uint)StringCRC.Calc("Shocked"),	Character.Face.Shocked },
				{ (uint)StringCRC.Calc("Smile"),	Character.Face.Smile },
				{ (uint)StringCRC.Calc("Angry"),	Character.Face.Angry },
			};
			#endregion

			#region IdolID変換テーブル
			/// <summary>
			/// Maps idol ids 1 to 6 to name CRCs, which are the per-idol keys in Setting,
			/// Expression and Crc arguments and in the fallback PlaySound command. Indexing with
			/// any other id throws KeyNotFoundException.
			/// </summary>
			internal static readonly Dictionary<int, uint> IdolIdToCrc = new Dictionary<int, uint>() {
				{1, (uint)StringCRC.Calc("Otowa")},
				{2, (uint)StringCRC.Calc("Kirishima")},
				{3, (uint)StringCRC.Calc("Tsuji")},
				{4, (uint)StringCRC.Calc("Fuwa")},
				{5, (uint)StringCRC.Calc("Date")},
				{6, (uint)StringCRC.Calc("Kanzaki")},
			};
			#endregion

			/// <summary>
			/// Looked up by GameObject.Find on first use and then cached for this action instance.
			/// </summary>
			protected ResourceManager ResMgr
			{
				get {
					if (m_resmgr == null) {
						m_resmgr = GameObject.Find("ResourceManager").GetComponent<ResourceManager>();
					}
					return m_resmgr;
				}
			}
			private ResourceManager m_resmgr;

			/// <summary>
			/// The shared fields are set after the switch, so every subclass can read c, actInfo
			/// and cmd in AssignArgs and OnInit.
			/// </summary>
			public static ActionBase Create(ScheduleMgr scheduleMgr, FreeActionCustomer c, ActionInfo actInfo, CustomerCommand cmd)
			{
				if (cmd == null) {
					DebugUtil.LogError("cmd is null");
					return null;
				}

				ActionBase action = null;
				switch (cmd.type) {
				default:
					DebugUtil.LogError("invalid type: " + cmd.type);
					break;
				case CustomerCommand.Type.ComeToFurniture:
					action = new ComeToFurniture();
					break;
				case CustomerCommand.Type.CopyEntryTextByClientState:
					action = new CopyEntryTextByClientStateAction();
					break;
				case CustomerCommand.Type.CopyEntryTextByTension:
					action = new CopyEntryTextByTensionAction();
					break;
				case CustomerCommand.Type.CopyText:
					action = new CopyTextAction();
					break;
				case CustomerCommand.Type.Eat:
					action = new EatAction();
					break;
				case CustomerCommand.Type.ExpressionSwitching:
					action = new ExpressionSwitchingAction();
					break;
				case CustomerCommand.Type.Focus:
					action = new FocusAction();
					break;
				case CustomerCommand.Type.PlayAnim:
					action = new PlayAnimAction();
					break;
				case CustomerCommand.Type.PlayCharacterEffect:
					action = new PlayCharacterEffectAction();
					break;
				case CustomerCommand.Type.PlaySound:
					action = new PlaySoundAction();
					break;
				case CustomerCommand.Type.PlaySound_02:
					action = new PlaySoundAction();
					break;
				case CustomerCommand.Type.SearchAction:
					action = new SearchActionAction();
					break;
				case CustomerCommand.Type.Speak:
					action = new SpeakAction();
					break;
				case CustomerCommand.Type.WalkToDoor:
					action = new WalkToDoorAction();
					break;
				case CustomerCommand.Type.WalkToSeat:
					action = new WalkToSeatAction();
					break;
				}
				action.scheduleMgr = scheduleMgr;
				action.c = c;
				action.actInfo = actInfo;
				action.cmd = cmd;
				return action;
			}

			/// <summary>
			/// Expects a top-level array of maps, each with a Name CRC and an Args entry. A known
			/// Name becomes a command. A nil Args gives a null arg; anything else is converted
			/// recursively by ParseArgs. The Args key must be present even when nil, and other
			/// shapes make the casts throw.
			/// </summary>
			public static List<CustomerCommand> ParseMsgPack(byte[] bytes)
			{
				var ret = new List<CustomerCommand>();

				var br = new BoxingPacker();
				var packed_info_array = (object[])br.Unpack(bytes);

				var name_crc = (uint)StringCRC.Calc("Name");
				var args_crc = (uint)StringCRC.Calc("Args");
				foreach (object obj in packed_info_array) {
					var body = (Dictionary<object, object>)obj;
					var crc = (uint)body[name_crc];
					if (CrcToCommandType.ContainsKey(crc)) {
						var cmd = new CustomerCommand{
							type = CrcToCommandType[crc],
							arg = body[args_crc] == null
								? null
								: ParseArgs(body[args_crc]),
						};
						ret.Add(cmd);
					} else {
						DebugUtil.LogError("Not contains key: " + crc);
					}
				}

				return ret;
			}

			/// <summary>
			/// Each key is unboxed as uint, so the unpacker must deliver keys boxed as uint.
			/// </summary>
			private static Dictionary<uint, object> ParseArgs(object args)
			{
				var dic = new Dictionary<uint, object>();
				foreach (var kv in (Dictionary<object, object>)args) {
					dic[(uint)kv.Key] = ParseArg(kv.Value);
				}
				return dic;
			}
			/// <summary>
			/// Nested maps and arrays are converted recursively, and arrays are rewritten in place.
			/// Byte arrays become UTF-8 strings, which is how text arguments such as Name reach
			/// TryGetValue&lt;string&gt; and ToStr.
			/// </summary>
			private static object ParseArg(object arg)
			{
				object value = arg;
				if (value is Dictionary<object, object>) {
					value = ParseArgs(value);
				} else if (value is object[]) {
					var objArray = (object[])value;
					for (int i = 0; i < objArray.Length; ++i) {
						objArray[i] = ParseArg(objArray[i]);
					}
					value = objArray;
				} else if (value is byte[]) {
					value = Encoding.UTF8.GetString((byte[])value);
				}
				return value;
			}

			/// <summary>
			/// Stops at the first false. An AssignArgs failure means OnInit never runs.
			/// </summary>
			public bool Init(object arg)
			{
				if (!AssignArgs(arg)) return false;
				if (!OnInit()) return false;
				return true;
			}
			protected abstract bool AssignArgs(object arg);
			protected abstract bool OnInit();
			protected virtual void OnTerm() {}

			public void Update() {
				OnUpdate();
			}
			protected virtual void OnUpdate() {}

			public void Term() {
				OnTerm();
			}

			/// <summary>
			/// True once ReqEnd has set Succeed or Failed.
			/// </summary>
			public bool IsComplete {
				get {
					return (Result != ActResult.None);
				}
			}

			/// <summary>
			/// Passing None is logged and turned into Failed, so any ReqEnd call ends the action.
			/// </summary>
			protected void ReqEnd(ActResult result)
			{
				if (result == ActResult.None) {
					DebugUtil.LogError("invalid result: " + result);
					result = ActResult.Failed;
				}
				Result = result;
			}
			/// <summary>
			/// Reads a CRC-keyed argument and converts it to T. A missing key fails when must is
			/// true. When must is false it returns true with default(T), which is 0 for numbers and
			/// null for dictionaries. Dictionary values come through unchanged because
			/// Convert.ChangeType returns a value that is not IConvertible as-is when it already
			/// has the requested type.
			/// </summary>
			protected bool TryGetValue<T>(object obj, string key, out T value, bool must=true)
			{
				value = default(T);

				if (!(obj is Dictionary<uint, object>)) {
					DebugUtil.LogError("target is not Dictionary: " + obj.GetType());
					return false;
				}

				var dic = (Dictionary<uint, object>)obj;
				var ukey = (uint)StringCRC.Calc(key);
				if (!dic.ContainsKey(ukey)) {
					if (must) {
						DebugUtil.LogError("not found key: " + key);
						return false;
					} else {
						DebugUtil.Log("not found key: " + key);
						return true;
					}
				}
				// Convert.ChangeType throws when the stored value cannot be converted. The null
				// check that follows catches only conversions to reference types. An array arrives
				// from the unpacker as object[] and is converted item by item.
				object[] items = dic[ukey] as object[];
				// Typed arrays such as int[] for SearchAction's Ids are built element by element.
				if (items != null && typeof(T).IsArray) {
					Type itemType = typeof(T).GetElementType();
					Array array = Array.CreateInstance(itemType, items.Length);
					for (int i = 0; i < items.Length; i++) {
						array.SetValue(Convert.ChangeType(items[i], itemType), i);
					}
					value = (T)(object)array;
				} else {
					value = (T)Convert.ChangeType(dic[ukey], typeof(T));
				}
				if (value == null) {
					DebugUtil.LogError(string.Format("[{0}] is invalid value type: {1}", key, dic[ukey].GetType()));
					return false;
				}

				return true;
			}

			/// <summary>
			/// Only Enter has a support-point variant. PopText and CopyEntryTextByClientStateAction
			/// both look up the text type here.
			/// </summary>
			protected readonly Dictionary<uint, Idol.IDOL_TEXT_TYPE_BY_SUPPORT_POINT> ChangeTextTypeDic = new Dictionary<uint, Idol.IDOL_TEXT_TYPE_BY_SUPPORT_POINT>{
				{ (uint)StringCRC.Calc("Enter"), Idol.IDOL_TEXT_TYPE_BY_SUPPORT_POINT.Enter },
			};
			/// <summary>
			/// Reads a uint CRC and maps it through convTbl. A zero CRC, including a missing
			/// optional key, leaves default(T) and succeeds. A non-zero CRC that is not in the
			/// table fails. Example: SearchAction without SearchType leaves SearchType.None (0),
			/// which AssignArgs then turns into All.
			/// </summary>
			protected bool TryGetConvertedValue<T>(object obj, Dictionary<uint, T> convTbl, string key, out T value, bool must=true)
			{
				uint uValue = 0;
				value = default(T);
				if (!TryGetValue(obj, key, out uValue, must)) {
					return false;
				}
				if (uValue != 0) {
					if (!convTbl.ContainsKey(uValue)) {
						return false;
					} else {
						value = convTbl[uValue];
					}
				}

				return true;
			}
			/// <summary>
			/// Numbers are taken as text ids and resolved through TextResource, and strings are
			/// used as they are. Any other type is logged and gives an empty string.
			/// </summary>
			protected string ToStr(object obj)
			{
				if (obj is int || obj is uint || obj is float || obj is double) {
					return TextResource.GetText(Convert.ToUInt32(obj));
				} else if (obj is string) {
					return (string)obj;
				}

				DebugUtil.LogError("unknown type: " + obj);
				return string.Empty;
			}

			/// <summary>
			/// Keys in the customer's changed-text list first try the support-point rank text. An
			/// empty rank text falls back to the normal path. There, ChooseFreeActionMessage picks
			/// a generation, and 0 means nothing to say, so the result is false. The chosen message
			/// is converted, popped and reported as used even when the popup returns false. The
			/// result is whether the popup appeared.
			/// </summary>
			protected bool PopText(uint crc, float popTime=0f)
			{
				if (c.m_listChangedTextTypeBySupportPoint.Contains(crc)) {
					var changeId = IdolWork.GetIdolTextBySupportPoint(c.IdolID, IdolWork.GetCurrentRank(RestaurantManager.Instance.IsoMap.IdolSupportPointByIdolId[c.IdolID]), ChangeTextTypeDic[crc]);
					if (!string.IsNullOrEmpty(changeId)) {
						return c.PopText(changeId, popTime);
					}
				}

				var generation = GameWork.ChooseFreeActionMessage(c.IdolID, crc);
				if (generation == 0) return false;

				var objMessage = GameWork.GetMessage(c.IdolID, crc, generation);
				if (objMessage == null) return false;

				var text = this.ToStr(objMessage);
				bool is_popped = c.PopText(text, popTime);

				GameWork.OnUseFreeActionMessage(c.IdolID, crc, generation);
				return is_popped;
			}
		}
		#endregion

		#region コマンド系

		#region ComeToFurniture
		/// <summary>
		/// Walks to the furniture whose id is actInfo.target. Choose finds a path in one frame, and
		/// Move walks it until arrival.
		/// </summary>
		public class ComeToFurniture : ActionBase
		{
			private enum Step
			{
				Choose,
				Move,
			}

			private Step step;
			private Vector3 m_target;

			protected override bool AssignArgs(object arg)
			{
				return true;
			}
			protected override bool OnInit()
			{
				return true;
			}
			protected override void OnUpdate()
			{
				switch (step) {
				case Step.Choose:
					ChooseStep();
					break;
				case Step.Move:
					MoveStep();
					break;
				}
			}
			private void ChooseStep()
			{
				int furniture_id = actInfo.target;
				Vector3[] path = null;
				var data = c.floorLayout.GetFurnitureData(furniture_id);
				if (data == null) {
					DebugUtil.LogError("FreeActionCustomerComeToFurniture: not found data. id -> " + furniture_id);
					ReqEnd(ActResult.Failed);
					return ;
				}
				// For wall or floor items, a random path is taken from the candidates and the last
				// point is faced on arrival. For other furniture, a random placed instance with
				// that id is chosen, the shortest path to it is used, and its cell position is
				// faced.
				if (data.Type == FurnitureType.Wall || data.Type == FurnitureType.Floor) {
					var paths = c.floorLayout.FindPathToFloorWall(c.transform.localPosition, furniture_id);
					if (paths.Count() > 0) {
						var path_list = RandomUtil.GetShuffled(paths);
						path = path_list.First();
						m_target = path[path.Length - 1];
					}
				} else {
					var furnitures
						= from f in c.floorLayout.Furnitures
						where f.Data.FurnitureID == furniture_id
						select f;

					var shuffle_furnitures = RandomUtil.GetShuffled(furnitures);
					Furniture furniture = shuffle_furnitures.First();
					List<Vector3[]> furniturePaths = c.floorLayout.FindPathToFurniture(c.transform.localPosition, furniture);
					m_target = FloorLayout.ToWorldPos(furniture.X, furniture.Y);

					if (furniturePaths.Count() > 0) {
						// Sorted by point count, so First takes the path with the fewest points.
						furniturePaths.Sort((x, y) => x.Count() - y.Count());
						path = furniturePaths.First();
					}
				}

				// Without any path the action fails at once, which fails its schedule.
				if (path != null) {
					c._tracker = new PathTracker(path, c._character.transform.forward);
					c._character.CrossFadeAnim(Character.Anim.Walk, 0.15f);
					c._character.SetFace(Character.Face.Normal);
					step = Step.Move;
				} else {
					DebugUtil.LogError("FreeActionCustomerComeToFurniture: not found path. id -> " + furniture_id);
					ReqEnd(ActResult.Failed);
				}
			}
			private void MoveStep()
			{
				if (c.Walk(RestaurantManager.DeltaTime)) {
					Vector3 dir = m_target - c._character.transform.localPosition;
					// Turning only when the target is farther than about 0.32 units (sqrMagnitude
					// 0.1) avoids passing a near-zero vector to Quaternion.LookRotation.
					if (dir.sqrMagnitude > 0.1f) {
						c._character.transform.localRotation = Quaternion.LookRotation(dir, Vector3.up);
					}
					c._character.CrossFadeAnim(Character.Anim.Stay, 0.15f);
					c._character.SetFace(Character.Face.Normal);
					ReqEnd(ActResult.Succeed);
				}
			}
		}
		#endregion

		#region CopyEntryTextByClientState
		/// <summary>
		/// Picks a source message from the restaurant's state and copies it over Enter, so a later
		/// Speak of Enter says the situational line. It finishes inside OnInit with success, and
		/// leaves Enter unchanged when the source is 0.
		/// </summary>
		public class CopyEntryTextByClientStateAction : ActionBase
		{
			protected override bool AssignArgs(object arg)
			{
				return true;
			}

			protected override bool OnInit()
			{
				var src = GetSrcCrc();
				var dst = (uint)StringCRC.Calc("Enter");
				if (src != 0) {
				  GameWork.CopyFreeActionMessage(c.IdolID, src, dst);
				}
				ReqEnd(ActResult.Succeed);
				return true;
			}
			protected override void OnUpdate() {}
			protected override void OnTerm() {}

			/// <summary>
			/// Checked in order: a full restaurant, then (after the support-point flag is set)
			/// redecoration, the idol's own song, a group song, and a near-empty room. Returns 0
			/// when no case applies.
			/// </summary>
			private uint GetSrcCrc()
			{
				if (RestaurantWork.Instance == null || RestaurantWork.Instance.LocalSaveData == null) {
					return 0;
				}
				int idolId = c.IdolID;
				int availableSeatsCount = RestaurantManager.Instance.GetRestaurantStatus(RestaurantManager.RestaurantStatusType.AvailableSeatsCount);
				int usedSeatsCount = RestaurantManager.Instance.GetRestaurantStatus(RestaurantManager.RestaurantStatusType.UsedSeatsCount);
				// Example: 6 available and 6 used gives the no-vacancy key. This case returns
				// before the support-point check, so the rank text does not replace it.
				if (usedSeatsCount >= availableSeatsCount) {
					return (uint)StringCRC.Calc("Enter_GreetingNoVacancy");
				}
				// 入店時応対が発生する場合、発生前に支援ポイントによって発言を切り替える
				var myCrc = (uint)StringCRC.Calc("Enter");
				if (ChangeTextTypeDic.ContainsKey(myCrc) &&
					IdolWork.IsChangeIdolTextBySupportPoint(c.IdolID, IdolWork.GetCurrentRank(RestaurantManager.Instance.IsoMap.IdolSupportPointByIdolId[c.IdolID]), ChangeTextTypeDic[myCrc])) {
					c.m_listChangedTextTypeBySupportPoint.Add(myCrc);
				}
				// 上記が発生せず、部屋のレイアウトが模様替えされている場合
				if (RestaurantWork.Instance.LocalSaveData.m_redecorated) {
					RestaurantWork.Instance.LocalSaveData.m_redecorated = false;
					return (uint)StringCRC.Calc("Enter_Redecorate");
				}
				int ctrlIdolId = RestaurantManager.Instance.GetIdolIdFromCurrentBGM();
				if (ctrlIdolId == idolId) {
					return (uint)StringCRC.Calc("Enter_PlayingMySong");
				}
				int ctrlGroupId = RestaurantManager.Instance.GetGroupIdFromCurrentBGM();
				// Group 0 skips the group check. Missing idol info also falls through to the
				// seat-count test.
				if (ctrlGroupId != 0) {
					var info = IdolWork.GetIdolInfo(idolId);
					if (info != null) {
						if (ctrlGroupId == info.gid) {
							return (uint)StringCRC.Calc("Enter_PlayingMyGroupSong");
						} else {
							return (uint)StringCRC.Calc("Enter_PlayingOtherGroupSong");
						}
					}
				}
				// Integer division: 12 available gives 2, so 0 or 1 used seats count as empty.
				// With fewer than 5 available the threshold is 0, and this case never applies.
				if (usedSeatsCount < (availableSeatsCount / 5)) {
					return (uint)StringCRC.Calc("Enter_Empty");
				}
				return 0;
			}
		}
		#endregion

		#region CopyEntryTextByTension
		/// <summary>
		/// Copies a tension-dependent message and may add an effect. Each entry is indexed as
		/// [threshold, source key, destination key, effect]. The first entry whose threshold is
		/// below the idol's tension is used, or the last entry when none is.
		/// </summary>
		public class CopyEntryTextByTensionAction : ActionBase
		{
			private bool force;

			protected override bool AssignArgs(object arg)
			{
				// The argument is optional. Without it, force stays false and effects are skipped
				// in battle mode.
				if (arg == null) return true;
				bool ret = true;
				int iForce = 0;
				ret &= TryGetValue<int>(arg, "Force", out iForce, false);
				this.force = iForce != 0;
				return ret;
			}

			protected override bool OnInit()
			{
				var infos = RestaurantWork.Instance.GetIdolEnterInfo(c.IdolID);

				// Success is set before the lookup, so missing data only logs and the schedule
				// still continues.
				ReqEnd(ActResult.Succeed);

				if (infos == null) {
					DebugUtil.LogError("not found CopyEntryTextByTensionAction.");
					return true;
				}

				var tension = UserData.GetIdolTension(c.IdolID);
				var info = infos.Find(x => tension > x[0]);
				if (info == null) {
					info = infos.Last();
				}

				// A zero source key skips the copy, and a zero effect skips the effect.
				if (info[1] != 0) {
					GameWork.CopyFreeActionMessage(c.IdolID, info[1], info[2]);
				}
				if (info[3] != 0) {
					if (this.force || !RestaurantManager.Instance.StageManager.IsBattleMode) {
						CharacterEffectFactory.CreateEffect(c._character.gameObject, info[3]);
					}
				}
				return true;
			}
			protected override void OnUpdate()
			{
			}
			protected override void OnTerm()
			{
			}
		}
		#endregion

		#region CopyText
		/// <summary>
		/// Copies the message stored under Src to Dst for this idol, and finishes at once. Both
		/// keys are required.
		/// </summary>
		public class CopyTextAction : ActionBase
		{
			uint src = 0;
			uint dst = 0;

			protected override bool AssignArgs(object arg)
			{
				bool ret = true;
				ret &= TryGetValue<uint>(arg, "Src", out src);
				ret &= TryGetValue<uint>(arg, "Dst", out dst);
				return ret;
			}

			protected override bool OnInit()
			{
				GameWork.CopyFreeActionMessage(c.IdolID, src, dst);
				ReqEnd(ActResult.Succeed);
				return true;
			}
			protected override void OnUpdate() {}
			protected override void OnTerm() {}
		}
		#endregion

		#region Eat
		/// <summary>
		/// Eats one meal. Choose waits up to 15 seconds for a recipe, Eating fires timed events,
		/// and EndEat awards points and picks popups. The remaining steps wait for those popups and
		/// the closing reaction.
		/// </summary>
		public class EatAction : ActionBase
		{
			private enum Step
			{
				Choose,
				Eating,
				EndEat,
				WaitGainPointPop,
				WaitGainIdolPointPop,
				WaitEndEatPop,
				WaitEndIconPop,
			}

			private RecipeInfo recipeInfo;
			private float endTime;
			private float timer;
			private bool isAngry;

			private class EatEvent
			{
				public float time;
				public Action<FreeActionCustomer> action;
			}
			private List<EatEvent> events;
			private int eventIndex;
			private Step step;

			/// <summary>
			/// CRC keys looked up in the EatText and EndReaction argument dictionaries, matching
			/// the keys GetEatArgs writes.
			/// </summary>
			private readonly uint noFoodKey			= (uint)StringCRC.Calc("NoFood");
			private readonly uint recommendKey		= (uint)StringCRC.Calc("Recommend");
			private readonly uint loveKey			= (uint)StringCRC.Calc("Love");
			private readonly uint likeKey			= (uint)StringCRC.Calc("Like");
			private readonly uint deliciousWeakKey	= (uint)StringCRC.Calc("DeliciousWeak");
			private readonly uint dislikeKey		= (uint)StringCRC.Calc("Dislike");
			private readonly uint hateKey			= (uint)StringCRC.Calc("Hate");
			private readonly uint defaultDrinkKey	= (uint)StringCRC.Calc("DefaultDrink");
			private readonly uint defaultEatKey		= (uint)StringCRC.Calc("DefaultEat");

			private readonly uint recipeLvUpKey		= (uint)StringCRC.Calc("RecipeLvUp");
			private readonly uint playerTiredKey	= (uint)StringCRC.Calc("PlayerTired");
			private readonly uint generalPurposeKey	= (uint)StringCRC.Calc("GeneralPurpose");
			private readonly uint thankYouKey		= (uint)StringCRC.Calc("ThankYou");

			private Dictionary<uint, object> eatTexts;
			private Dictionary<uint, object> endReactions;

			/// <summary>
			/// Both tables are required. Their values are message-key CRCs that SetText and
			/// SetReaction pass to PopText.
			/// </summary>
			protected override bool AssignArgs(object arg)
			{
				bool ret = true;
				ret &= TryGetValue(arg, "EatText", out eatTexts);
				ret &= TryGetValue(arg, "EndReaction", out endReactions);
				return ret;
			}

			/// <summary>
			/// Returns false unless the customer is already seated, so an Eat that does not follow
			/// a successful WalkToSeat fails the schedule. The 15 second timer is the wait for
			/// food.
			/// </summary>
			protected override bool OnInit()
			{
				if (!c.IsSitting) {
					return false;
				} else {
					this.timer = 15.0f;
					c.recipes.Clear();
					return true;
				}
			}
			protected override void OnUpdate()
			{
				switch (step) {
				case Step.Choose:
					ChooseStep();
					break;
				case Step.Eating:
					EatingStep();
					break;
				case Step.EndEat:
					EndEatStep();
					break;
				case Step.WaitGainPointPop:
					WaitGainPointPopStep();
					break;
				case Step.WaitGainIdolPointPop:
					WaitGainIdolPointPopStep();
					break;
				case Step.WaitEndEatPop:
					WaitEndEatPopStep();
					break;
				case Step.WaitEndIconPop:
					WaitEndIconPopStep();
					break;
				}
			}
			protected override void OnTerm() {}

			/// <summary>
			/// Example: the timer starts at 15. After 10 seconds without a recipe (timer 5 or
			/// less), the idol turns angry once. At 0 the no-food line is spoken unless an icon is
			/// showing, the timeout rating applies, and the action fails. A recipe found after the
			/// anger removes it before eating starts.
			/// </summary>
			private void ChooseStep()
			{
				this.recipeInfo = c.ChooseRecipe();
				if (this.recipeInfo != null) {
					if (isAngry) {
						CharacterEffectFactory.DestroyEffect(c._character.gameObject, CharacterEffect.Type.Anger);
						c._character.SetFace(Character.Face.Normal);
					}
					// When ClearanceFlag is set, StartEat returns with step still Choose, so a
					// recipe is chosen again next frame.
					StartEat();
				} else {
					this.timer -= RestaurantManager.DeltaTime;
					if (!isAngry && timer <= 5.0f) {
						c._character.SetFace(Character.Face.Angry);
						CharacterEffectFactory.CreateEffect(c._character.gameObject, CharacterEffect.Type.Anger);
						if (c.sound != null) {
							c.sound.PlaySe("SE_FACE_PUI", 0.0f);
						}
						isAngry = true;
					}
					if (timer <= 0.0f) {
						if (!c.CustomerInfo.pop_icon && eatTexts.ContainsKey(noFoodKey)) {
							SetText(eatTexts[noFoodKey]);
						}
						c.RateOnWaitFoodTimeOver();
						ReqEnd(ActResult.Failed);
					}
				}
			}

			private void StartEat()
			{
				if (RestaurantManager.Instance.FloorMaster.ClearanceFlag) {
					return ;
				}

				c.OnEatStart(recipeInfo);

				c.PlayEatAnimation(recipeInfo);
				c._character.SetFace(Character.Face.Normal);

				c.DestroyPopText();

				// The eating time sets every event. Example: endTime 10 gives the eating text at 3
				// and the satisfaction gain and rating effect both at 5.
				this.endTime = c.GetDefaultEatTime(recipeInfo);
				float popTime = 0.3f * this.endTime;
				float gainTime = 0.5f * this.endTime;
				float effectTime = 0.5f * this.endTime;

				// The last entry, at endTime with no action, bounds the loop in EatingStep. The
				// timer leaves for EndEat on reaching endTime before the loop runs, so the loop
				// always stops at that entry.
				this.events = new List<EatEvent> {
					new EatEvent {
						time = popTime,
						action = delegate(FreeActionCustomer customer) {
							PopTextOnEating();
						}
					},
					new EatEvent {
						time = gainTime,
						action = delegate(FreeActionCustomer customer) {
							customer.StartIncreasingSatisfaction();
						}
					},
					new EatEvent {
						time = effectTime,
						action = delegate(FreeActionCustomer customer) {
							customer.CreateTotalRatingEffect();
						}
					},
					new EatEvent {
						time = this.endTime,
					},
				};
				this.eventIndex = 0;
				this.timer = 0.0f;
				this.step = Step.Eating;
			}
			private void EatingStep()
			{
				// 食事演出の速さを決める。
				float speed = 1.0f * RestaurantManager.DeltaTime;
				this.timer += speed;

				if (this.timer >= this.endTime) {
					this.step = Step.EndEat;
					return ;
				}

				// Events that share a time, such as the gain and the effect at half time, all fire
				// in the same frame.
				while (this.timer >= this.events[this.eventIndex].time) {
					var callback = this.events[this.eventIndex].action;
					if (callback != null) callback(c);
					++this.eventIndex;
				}
			}
			/// <summary>
			/// The idol points are added to user data here and kept in m_usThemeCookingIdolPoint
			/// until a popup or a forced finish commits them. If the support-point popup is
			/// showing, it is waited for first. Otherwise the idol point popup is tried, and if
			/// neither shows, the common ending runs at once.
			/// </summary>
			private void EndEatStep()
			{
				#region フリーアクション関連
				if (ThemeCooking.ThemeCookingManager.Instance.IsAvailableThemeCooking()) {
					c.m_usThemeCookingIdolPoint = (UInt16)ThemeCooking.ThemeCookingManager.Instance.CalcIdolPoint(c.Recipe, c.IdolID);
					UserData.AddThemeCookingIdolPoint(c.IdolID, c.m_usThemeCookingIdolPoint);
				}
				#endregion フリーアクション関連

				c.OnEachEatFinished();

				if (c.IsDispGainPoint) { // 支援ポイント獲得ポップアップ
					// Clearing pop_icon here lets the popup replace the icon. The later steps show
					// the icon again.
					c.CustomerInfo.pop_icon = false;	// お食事終わるまでのアイコンはさっさと消したいので。。
					this.endTime = c._pop_time;
					this.timer = 0.0f;
					this.step = Step.WaitGainPointPop;
				} else {
					c.OnPopGainThemeCookingIdolPoint();
					if (c.IsDispGainIdolPoint) {
						c.CustomerInfo.pop_icon = false;
						this.endTime = c._pop_time;
						this.timer = 0.0f;
						this.step = Step.WaitGainIdolPointPop;
					} else {
						EndEatStep_CommonProcess();
					}
				}
			}
			/// <summary>
			/// After _pop_time the support-point popup is removed and the idol point popup is
			/// tried. If that shows nothing, the skinship or event icon is shown again under the
			/// same rules as OnComeInFinished, and the common ending runs.
			/// </summary>
			private void WaitGainPointPopStep()
			{
				// 食事演出の速さを決める。
				float speed = 1.0f * RestaurantManager.DeltaTime;
				this.timer += speed;
				if (timer >= endTime) {
					c.IsDispGainPoint = false;
					c.DestroyPop();

					c.OnPopGainThemeCookingIdolPoint();
					if (c.IsDispGainIdolPoint) {
						this.endTime = c._pop_time;
						this.timer = 0.0f;
						this.step = Step.WaitGainIdolPointPop;
					} else {
						if (c.CustomerInfo.eventId == -1) {
							c.PopSkinshipIcon();
							c.CustomerInfo.pop_icon = true;
						} else if (c.CustomerInfo.eventId > 0) {
							if (RestaurantWork.Instance.GetIdolEventInfo(c.IdolID).timing == 0) {
								c.PopEventIcon();
								c.CustomerInfo.pop_icon = true;
							}
						}
						EndEatStep_CommonProcess();
					}
				}
			}
			/// <summary>
			/// After the idol point popup's time, the icon is shown again under the same rules as
			/// OnComeInFinished, and the common ending runs.
			/// </summary>
			private void WaitGainIdolPointPopStep()
			{
				// 食事演出の速さを決める。
				float speed = 1.0f * RestaurantManager.DeltaTime;
				this.timer += speed;
				if (timer >= endTime) {
					c.IsDispGainPoint = false;
					c.DestroyPop();

					if (c.CustomerInfo.eventId == -1) {
						c.PopSkinshipIcon();
						c.CustomerInfo.pop_icon = true;
					} else if (c.CustomerInfo.eventId > 0) {
						if (RestaurantWork.Instance.GetIdolEventInfo(c.IdolID).timing == 0) {
							c.PopEventIcon();
							c.CustomerInfo.pop_icon = true;
						}
					}
					EndEatStep_CommonProcess();
				}
			}
			/// <summary>
			/// Notifies the stage, finishes the meal, and sits the idol down. When a closing
			/// reaction is chosen, it waits defaultPopTime in WaitEndEatPop; otherwise the action
			/// succeeds at once.
			/// </summary>
			private void EndEatStep_CommonProcess()
			{
				RestaurantManager.Instance.StageManager.NotifyAllDone(c.CustomerInfo);

				c.OnEatingSequenceFinishedCommon();

				bool IsEvent = (c.CustomerInfo.eventId > 0);
				bool isPopText = PopTextOnEndEat();
				if (isPopText) {
					this.timer = c.defaultPopTime;
					this.step = Step.WaitEndEatPop;
				} else {
					ReqEnd(ActResult.Succeed);
				}

				this.c._character.CrossFadeAnim(Character.Anim.Sit);
				c.IsAte = true;
			}
			/// <summary>
			/// After the closing text, an event idol whose icon is not showing gets it now, with
			/// the camera moved outside battle mode. It then waits another defaultPopTime before
			/// succeeding.
			/// </summary>
			private void WaitEndEatPopStep()
			{
				this.timer -= RestaurantManager.DeltaTime;
				if (this.timer <= 0.0f) {
					if (c.CustomerInfo.eventId > 0 && !c.CustomerInfo.pop_icon) {	// 先にお食事発言ポップアップを表示させるため
						c.PopEventIcon();
						c.CustomerInfo.pop_icon = true;
						if (!RestaurantManager.Instance.StageManager.IsBattleMode) {
							c.floorMaster.AddEventSetCameraMove(c, 0.0f);
						}
						this.timer = c.defaultPopTime;
						this.step = Step.WaitEndIconPop;
					} else {
						ReqEnd(ActResult.Succeed);
					}
				}
			}
			private void WaitEndIconPopStep()
			{
				this.timer -= RestaurantManager.DeltaTime;
				if (this.timer <= 0.0f) {
					ReqEnd(ActResult.Succeed);
				}
			}
			/// <summary>
			/// The value must be a boxed uint message key, or the cast throws. Nothing is spoken
			/// while an icon is showing. A successful popup cancels the butler message at this
			/// customer's position.
			/// </summary>
			private bool SetText(object obj)
			{
				if (!c.CustomerInfo.pop_icon) {
					uint ukey = (uint)obj;
					bool ret = PopText(ukey);
					if (ret) {
						c.floorMaster.CancelButlerMessage(c.transform.localPosition);
					}
					return ret;
				}
				return false;
			}
			/// <summary>
			/// A reaction is a dictionary with Text and Face. Both are read as required, so a
			/// missing one is logged, and the other is still applied.
			/// </summary>
			private void SetReaction(object obj)
			{
				var dicReaction = (Dictionary<uint, object>)obj;
				object valueText;
				if (TryGetValue(dicReaction, "Text", out valueText)) {
					SetText(valueText);
				}
				Character.Face face = Character.Face.Normal;
				if (TryGetConvertedValue(dicReaction, CrcToCharacterFace, "Face", out face)) {
					c._character.SetFace(face);
				}
			}
			/// <summary>
			/// The recommend line is tried first. If it was not popped, preference decides: a
			/// disliked or hated recipe rated Average or better uses DeliciousWeak, and otherwise
			/// its own line. A preference whose key is missing falls on to the drink and default
			/// lines; for example, Love without a Love key ends at DefaultEat.
			/// </summary>
			private void PopTextOnEating()
			{
				FoodRater.Preference preference = FoodRater.GetPreferenceIdol(recipeInfo, c.IdolID);
				float point = FoodRater.ComputeSatisfactionIdol(recipeInfo, c.IdolID);
				FoodRating rating = FoodRater.GetFoodRating(point);

				bool popped = false;
				if (RestaurantWork.Instance.ContainRecommendElement(recipeInfo.id) && eatTexts.ContainsKey(recommendKey)) {
					popped = SetText(eatTexts[recommendKey]);
				}
				if (!popped) {
					if (preference == FoodRater.Preference.Love && eatTexts.ContainsKey(loveKey)) {
						SetText(eatTexts[loveKey]);
					} else if (preference == FoodRater.Preference.Like && eatTexts.ContainsKey(likeKey)) {
						SetText(eatTexts[likeKey]);
					} else if (preference == FoodRater.Preference.Dislike || preference == FoodRater.Preference.Hate) {
						if (rating >= Restaurant.FoodRating.Average && eatTexts.ContainsKey(deliciousWeakKey)) {
							SetText(eatTexts[deliciousWeakKey]);
						} else if (preference == FoodRater.Preference.Dislike && eatTexts.ContainsKey(dislikeKey)) {
							SetText(eatTexts[dislikeKey]);
						} else if (preference == FoodRater.Preference.Hate && eatTexts.ContainsKey(hateKey)) {
							SetText(eatTexts[hateKey]);
						}
					} else if (recipeInfo.genre == RECIPE_GENRE.GENRE_DRINK && eatTexts.ContainsKey(defaultDrinkKey)) {
						SetText(eatTexts[defaultDrinkKey]);
					} else if (eatTexts.ContainsKey(defaultEatKey)) {
						SetText(eatTexts[defaultEatKey]);
					}
				}
			}
			/// <summary>
			/// Only the first matching reaction is used. Returning true means a reaction was chosen
			/// even if its text did not pop, so the caller still waits defaultPopTime.
			/// </summary>
			private bool PopTextOnEndEat()
			{
				float point = FoodRater.ComputeSatisfactionIdol(recipeInfo, c.IdolID);
				FoodRating rating = FoodRater.GetFoodRating(point);

				// End-of-meal reactions happen only for Average or better ratings.
				if (rating < Restaurant.FoodRating.Average) return false;

				var flag = RestaurantWork.Instance.LocalSaveData.m_recipe_level_up;
				// A recipe listed in the level-up array gets the level-up reaction once. Setting
				// its slot to 0 keeps it from firing again.
				int index = System.Array.IndexOf(flag, recipeInfo.id);
				if (index != -1 && endReactions.ContainsKey(recipeLvUpKey)) {
					flag[index] = 0;
					SetReaction(endReactions[recipeLvUpKey]);
					return true;
				}
				int eventCost = RestaurantWork.Instance.getNPCParamCost(IxtaVel.NPC_PARAM_COST_KIND.NPCK_IDOL_EVENT_SMALL);
				// The tired reaction is used when the action points are below the cost of a small
				// idol event.
				if (RestaurantWork.Instance.ActionPoint < eventCost && endReactions.ContainsKey(playerTiredKey)) {
					SetReaction(endReactions[playerTiredKey]);
					return true;
				}
				// Random.value lies in 0 to 1, so this reaction comes up for about one meal in
				// five that reaches this point.
				if (UnityEngine.Random.value <= 0.2f && endReactions.ContainsKey(generalPurposeKey)) {
					SetReaction(endReactions[generalPurposeKey]);
					return true;
				}
				if (endReactions.ContainsKey(thankYouKey)) {
					SetReaction(endReactions[thankYouKey]);
					return true;
				}
				return false;
			}
		}
		#endregion

		#region ExpressionSwitching
		/// <summary>
		/// Expression is keyed by idol CRC, and each value is the CRC of a face name. With no entry
		/// for this idol the CRC is 0, and the action succeeds without changing the face.
		/// </summary>
		public class ExpressionSwitchingAction : ActionBase
		{
			private uint crc;

			protected override bool AssignArgs(object arg)
			{
				bool ret = true;
				Dictionary<uint, object> expression = null;
				ret &= TryGetValue(arg, "Expression", out expression);
				var myCrc = IdolIdToCrc[c.IdolID];
				if (expression != null && expression.ContainsKey(myCrc) && expression[myCrc] != null) {
					this.crc = ObjectUtil.ToUInt(expression[myCrc]);
				} else {
					this.crc = 0;
				}
				return ret;
			}

			protected override bool OnInit()
			{
				if (crc == 0) {
					ReqEnd(ActResult.Succeed);
					return true;
				}

				// A face CRC that is not in the table is ignored, and the action still succeeds.
				if (CrcToCharacterFace.ContainsKey(crc)) {
					c._character.SetFace(CrcToCharacterFace[crc]);
				}
				ReqEnd(ActResult.Succeed);
				return true;
			}
			protected override void OnUpdate() {}
			protected override void OnTerm() {}
		}
		#endregion

		#region Focus
		/// <summary>
		/// Moves the camera to this customer, even in battle mode, and finishes at once.
		/// </summary>
		public class FocusAction : ActionBase
		{
			protected override bool AssignArgs(object arg)
			{
				return true;
			}

			protected override bool OnInit()
			{
				c.floorMaster.AddEventSetCameraMove(c, 0.0f);
				ReqEnd(ActResult.Succeed);
				return true;
			}
			protected override void OnUpdate() {}
			protected override void OnTerm() {}
		}
		#endregion

		#region PlayAnim
		/// <summary>
		/// Plays a named or loaded animation, optionally turns to the camera and adds an effect,
		/// then waits WaitMS before succeeding.
		/// </summary>
		public class PlayAnimAction : ActionBase
		{
			private enum Step
			{
				Load,
				Start,
				WaitFinish,
			}
			private string animName;
			private string resource;
			private int resHandle = -1;
			private float fadeLength;
			private float animSpeed;
			private float waitSec;
			private bool force;
			private bool lookCamera;
			private CharacterEffect.Type effect;
			private float time;
			private Step step;

			protected override bool AssignArgs(object arg)
			{
				bool ret = true;
				int iValue = 0;
				ret &= TryGetValue(arg, "Name",       out this.animName);
				ret &= TryGetValue(arg, "Resource",       out this.resource, false);
				// Millisecond and thousandth values are divided by 1000. FadeMS 150 gives 0.15 s,
				// Speed 1000 gives 1.0, and WaitMS 3000 gives 3 seconds.
				ret &= TryGetValue(arg, "FadeMS",     out iValue);        this.fadeLength = (float)iValue / 1000.0f;
				ret &= TryGetValue(arg, "Speed",      out iValue);        this.animSpeed  = (float)iValue / 1000.0f;
				ret &= TryGetValue(arg, "WaitMS",     out iValue);        this.waitSec    = (float)iValue / 1000.0f;
				ret &= TryGetValue(arg, "Force",      out iValue);        this.force      = (iValue != 0);
				ret &= TryGetValue(arg, "LookCamera", out iValue);        this.lookCamera = (iValue != 0);
				// Effect is required here, so a command without it fails Init and with it the
				// schedule. Its value passes through CrcToEffectType.
				ret &= TryGetConvertedValue(arg, CrcToEffectType, "Effect",    out this.effect);
				return ret;
			}
			private static readonly Dictionary<uint, CharacterEffect.Type> CrcToEffectType = new Dictionary<uint, CharacterEffect.Type>() {
				{ (uint)StringCRC.Calc("None"),		CharacterEffect.Type.None },
				{ (uint)StringCRC.Calc("Sweat"),		CharacterEffect.Type.Sweat },
				{ (uint)StringCRC.Calc("Shock"),		CharacterEffect.Type.Shock },
				{ (uint)StringCRC.Calc("Anger"),		CharacterEffect.Type.Anger },
				{ (uint)StringCRC.Calc("Shine"),		CharacterEffect.Type.Shine },
				{ (uint)StringCRC.Calc("Flower0"),	CharacterEffect.Type.Flower0 },
				{ (uint)StringCRC.Calc("Flower1"),	CharacterEffect.Type.Flower1 },
				{ (uint)StringCRC.Calc("Flower2"),	CharacterEffect.Type.Flower2 },
				{ (uint)StringCRC.Calc("Guruguru0"),	CharacterEffect.Type.Guruguru0 },
				{ (uint)StringCRC.Calc("Guruguru1"),	CharacterEffect.Type.Guruguru1 },
			};

			/// <summary>
			/// In battle mode the animation is skipped with success unless Force is set. A Resource
			/// name makes the clip load from Motions/Managed first.
			/// </summary>
			protected override bool OnInit()
			{
				if (!this.force && RestaurantManager.Instance.StageManager.IsBattleMode) {
					ReqEnd(ActResult.Succeed);
					return true;
				}
				if (!string.IsNullOrEmpty(this.resource)) {
					this.resHandle = this.ResMgr.Load("Motions/Managed/" + resource, true);
					this.step = Step.Load;
				} else {
					this.step = Step.Start;
				}
				return true;
			}
			protected override void OnUpdate()
			{
				switch (this.step) {
				case Step.Load:
					LoadStep();
					break;
				case Step.Start:
					StartStep();
					break;
				case Step.WaitFinish:
					WaitFinishStep();
					break;
				}
			}
			/// <summary>
			/// Polls until the load finishes. A missing object ends with success, not failure.
			/// Otherwise the clip is taken from a temporary instance, added to the character's
			/// Animation under its own name, and that name replaces Name.
			/// </summary>
			private void LoadStep()
			{
				if (this.ResMgr.IsDone(this.resHandle)) {
					var obj = this.ResMgr.GetObject(resHandle);
					if (obj == null) {
						ReqEnd(ActResult.Succeed);
						return ;
					}
					var newObj = UnityEngine.Object.Instantiate(obj) as GameObject;
					var clip = newObj.animation.clip;
					var anime = c._character.gameObject.GetComponentInChildren<Animation>();
					anime.AddClip(clip, clip.name);
					this.animName = clip.name;
					UnityEngine.Object.DestroyImmediate(newObj);
					this.step = Step.Start;
				}
			}
			private void StartStep()
			{
				// An animation the character does not have ends the action with success.
				if (!c._character.AnimExists(animName)) {
					ReqEnd(ActResult.Succeed);
					return ;
				}
				if (lookCamera) {
					// Turns to the fixed direction (1, 0, 1), the same one WalkToSeat faces while
					// waiting for a turn.
					c.transform.localRotation = Quaternion.LookRotation(new Vector3(1.0f, 0.0f, 1.0f), Vector3.up);
				}

				if (!string.IsNullOrEmpty(animName)) {
					c._character.CrossFadeAnim(Character.Anim.Custom, this.fadeLength, this.animName);
					c._character.SetAnimationSpeed(this.animSpeed);
				}
				if (effect != CharacterEffect.Type.None) {
					CharacterEffectFactory.CreateEffect(c._character.gameObject, effect);
				}
				this.time = this.waitSec;
				this.step = Step.WaitFinish;
			}
			private void WaitFinishStep()
			{
				this.time -= RestaurantManager.DeltaTime;
				if (this.time <= 0.0f) {
					ReqEnd(ActResult.Succeed);
				}
			}
		}
		#endregion

		#region PlayCharacterEffect
		/// <summary>
		/// Crc is keyed by idol CRC; this idol's entry gives the effect CRC as Name and a WaitMS.
		/// Without an entry, crc stays 0 and the action succeeds at once.
		/// </summary>
		public class PlayCharacterEffectAction : ActionBase
		{
			const float F_EPSILON = 0.000001f;
			private uint crc;
			private uint waitMs;
			private float waitTime;

			protected override bool AssignArgs(object arg)
			{
				var ret = true;
				Dictionary<uint, object> expression = null;
				ret &= TryGetValue(arg, "Crc", out expression);
				var myCrc = IdolIdToCrc[c.IdolID];
				if (expression != null && expression.ContainsKey(myCrc) && expression[myCrc] != null) {
					ret &= TryGetValue(expression[myCrc], "Name", out this.crc);
					ret &= TryGetValue(expression[myCrc], "WaitMS", out this.waitMs);
				}
				return ret;
			}
			protected override bool OnInit()
			{
				if (crc == 0) {
					ReqEnd(ActResult.Succeed);
					return true;
				}
				// Example: WaitMS 1500 keeps the effect 1.5 seconds and then destroys it. With
				// WaitMS 0 the action waits until the effect ends on its own.
				waitTime = waitMs / 1000.0f;
				CharacterEffectFactory.CreateEffect(c._character.gameObject, crc);
				// If the effect resource is not found it is loaded, and a negative handle ends the
				// action with success.
				if (!CharacterEffectFactory.FindResource (crc)) {
					int handle = CharacterEffectFactory.LoadResource (crc);
					if (handle < 0) {
						ReqEnd(ActResult.Succeed);
					}
				}
				return true;
			}
			protected override void OnUpdate()
			{
				if (waitMs == 0) {
					if (!CharacterEffectFactory.IsAliveEffect(c._character.gameObject, this.crc)) {
						ReqEnd(ActResult.Succeed);
					}
				} else {
					waitTime -= RestaurantManager.DeltaTime;
					if (waitTime <= 0.0f) {
						CharacterEffectFactory.DestroyEffect(c._character.gameObject, this.crc);
						ReqEnd(ActResult.Succeed);
					}
				}
			}
			protected override void OnTerm() {}
		}
		#endregion

		#region PlaySound
		/// <summary>
		/// Setting is keyed by idol CRC; this idol's entry gives Name and Type, and WaitMS is read
		/// from the top-level arguments. Without an entry, type keeps its default, None, the first
		/// enum member, and the action succeeds at once.
		/// </summary>
		public class PlaySoundAction : ActionBase
		{
			public enum Type
			{
				None,
				Se,
				Bgm,
				Voice,
			}
			private string name;
			private Type type;
			private float waitSec;
			private float time;
			private static readonly Dictionary<uint, Type> CrcToType = new Dictionary<uint, Type>() {
				{ (uint)StringCRC.Calc("None"), Type.None },
				{ (uint)StringCRC.Calc("Se"),   Type.Se },
				{ (uint)StringCRC.Calc("Bgm"),  Type.Bgm },
				{ (uint)StringCRC.Calc("Voice"), Type.Voice },
			};

			protected override bool AssignArgs(object arg)
			{
				bool ret = true;
				int iValue = 0;
				var myCrc = FreeActionCustomer.ActionBase.IdolIdToCrc[c.IdolID];
				Dictionary<uint, object> setting = null;
				ret &= TryGetValue(arg, "Setting", out setting);
				if (setting != null && setting.ContainsKey(myCrc) && setting[myCrc] != null) {
					ret &= TryGetValue(setting[myCrc], "Name",   out this.name);
					ret &= TryGetConvertedValue(setting[myCrc], CrcToType, "Type",   out this.type);
				}
				ret &= TryGetValue(arg, "WaitMS", out iValue); this.waitSec = (float)iValue / 1000.0f;
				return ret;
			}
			protected override bool OnInit()
			{
				switch (type) {
				// An unknown type is logged but still waits WaitMS before succeeding.
				default:
					DebugUtil.LogError("invalid type: " + type);
					break;
				case Type.None:
					ReqEnd(ActResult.Succeed);
					return true;
				case Type.Se:
					c.sound.PlaySe(name, 0.0f);
					break;
				case Type.Bgm:
					c.sound.PlayBgm(name, 0.0f, true);
					break;
				case Type.Voice:
					c.sound.PlayVoice(name);
					break;
				}
				time = waitSec;
				return true;
			}
			protected override void OnUpdate()
			{
				time -= RestaurantManager.DeltaTime;
				if (time <= 0.0f) {
					ReqEnd(ActResult.Succeed);
				}
			}
		}
		#endregion

		#region SearchAction
		/// <summary>
		/// Looks for a suitable action from the action-control data and reserves one through
		/// ScheduleMgr, so it interrupts the current schedule on the next update. It always
		/// succeeds, whether or not anything was found.
		/// </summary>
		public class SearchActionAction : ActionBase
		{
			bool preEnter;
			int[] ids;
			Dictionary<uint, object> furnitureOption;
			enum SearchType
			{
				None=0,
				All,
				Furniture,
				FurnitureId,
				FurnitureCategory,
			}
			static Dictionary<uint, SearchType> CrcToSearchType = new Dictionary<uint, SearchType> {
				{ (uint)StringCRC.Calc("None"),				SearchType.None },
				{ (uint)StringCRC.Calc("All"),				SearchType.All },
				{ (uint)StringCRC.Calc("Furniture"),				SearchType.Furniture },
				{ (uint)StringCRC.Calc("FurnitureId"),			SearchType.FurnitureId },
				{ (uint)StringCRC.Calc("FurnitureCategory"),	SearchType.FurnitureCategory },
			};

			/// <summary>
			/// Every key is optional, and a null arg is allowed. A missing or zero SearchType
			/// becomes All.
			/// </summary>
			protected override bool AssignArgs(object arg)
			{
				bool ret = true;

				if (arg != null) {
					int iPreEnter;
					ret &= TryGetValue<int>(arg, "PreEnter", out iPreEnter, false);
					this.preEnter = (iPreEnter != 0);
					ret &= TryGetValue<int[]>(arg, "Ids", out this.ids, false);
					ret &= TryGetValue<Dictionary<uint, object>>(arg, "FurnitureOption", out this.furnitureOption, false);
					ret &= TryGetConvertedValue<SearchType>(arg, CrcToSearchType, "SearchType", out this.searchType, false);
				}
				if (this.searchType == SearchType.None) {
					this.searchType = SearchType.All;
				}

				return ret;
			}

			Dictionary<ACTION_TYPE, Dictionary<int, ActionInfo>> actDict;
			SearchType searchType;

			/// <summary>
			/// ReqEnd comes first so that every early return still succeeds. No search happens
			/// while an icon is showing, in battle mode, or while any customer is waiting for a
			/// turn.
			/// </summary>
			protected override bool OnInit()
			{
				ReqEnd(ActResult.Succeed);

				if (c.CustomerInfo.pop_icon) {
					return true;
				}
				if (RestaurantManager.Instance.StageManager.IsBattleMode) {
					return true;
				}
				if (c.manager.TurnWaitingCustomers.Any()) {
					return true;
				}

				// Indexed by type and then target. A later entry with the same type and target
				// replaces an earlier one, so each target keeps one action.
				actDict = new Dictionary<ACTION_TYPE, Dictionary<int, ActionInfo>>();
				foreach (var info in RestaurantWork.Instance.ActionCtrlData.infoList) {
					if (!actDict.ContainsKey(info.type)) {
						actDict[info.type] = new Dictionary<int, ActionInfo>();
					}
					actDict[info.type][info.target] = info;
				}

				List<ActionInfo> all = null;
				switch (searchType) {
				default:
					DebugUtil.LogError("Not implement search type: " + searchType);
					break;
				case SearchType.All:
					// All passes the whole list, without the per-target reduction used by the
					// furniture searches.
					all = RestaurantWork.Instance.ActionCtrlData.infoList;
					break;
				case SearchType.Furniture:
					all = SearchFurniture();
					break;
				case SearchType.FurnitureId:
					all = SearchFurnitureId();
					break;
				case SearchType.FurnitureCategory:
					all = SearchFurnitureCategory();
					break;
				}

				// Keeps only entries whose ctrl_flg has the bit with value 8 set.
				if (preEnter) {
					// 入場用の行動のみに絞る
					var preEnterList = new List<ActionInfo>();
					foreach (var entry in all) {
						if ((entry.ctrl_flg & 8u) != 0u) {
							preEnterList.Add(entry);
						}
					}

					all = preEnterList;
				}
				if (all != null && all.Count() > 0) {
					scheduleMgr.ChooseAndReserveSchedule(all);
				}

				return true;
			}
			/// <summary>
			/// Collects the id of every placed furniture item and each distinct category. Furniture
			/// actions and category actions are then merged, with an ActionInfo.id that is already
			/// present keeping its first entry.
			/// </summary>
			private List<ActionInfo> SearchFurniture()
			{
				var furnitureIds = new List<int>();
				var categories = new List<int>();
				foreach (var f in RestaurantManager.Instance.IsoMap.Furnitures) {
					var parent = RestaurantWork.Instance.GetFurnitureInfo(f.Data.FurnitureID);
					furnitureIds.Add(f.Data.FurnitureID);
					if (!categories.Contains((int)parent.category)) {
						categories.Add((int)parent.category);
					}
				}

				var dict = new Dictionary<int, ActionInfo>(); // key: ActionInfo.id
				foreach (var entry in GetActionInfos(ACTION_TYPE.ACTION_FURNITURE_ACT, furnitureIds.ToArray())) {
					if (!dict.ContainsKey(entry.id)) {
						dict[entry.id] = entry;
					}
				}
				foreach (var entry in GetActionInfos(ACTION_TYPE.ACTION_FURNITURE_CATEGORY_ACT, categories.ToArray())) {
					if (!dict.ContainsKey(entry.id)) {
						dict[entry.id] = entry;
					}
				}
				return ApplyFurnitureSearchOption(dict.Values.ToList());
			}
			/// <summary>
			/// A non-empty Ids list keeps only furniture with those ids. Without Ids, every placed
			/// item counts.
			/// </summary>
			private List<ActionInfo> SearchFurnitureId()
			{
				var furnitureIds = new List<int>();
				foreach (var f in RestaurantManager.Instance.IsoMap.Furnitures) {
					if (this.ids != null && this.ids.Length > 0 && System.Array.IndexOf(this.ids, f.Data.FurnitureID) == -1) continue;
					furnitureIds.Add(f.Data.FurnitureID);
				}

				var actInfos = GetActionInfos(ACTION_TYPE.ACTION_FURNITURE_ACT, furnitureIds.ToArray());
				return ApplyFurnitureSearchOption(actInfos);
			}
			/// <summary>
			/// Here Ids name categories. Repeated categories are removed by GetActionInfos.
			/// </summary>
			private List<ActionInfo> SearchFurnitureCategory()
			{
				var categories = new List<int>();
				foreach (var f in RestaurantManager.Instance.IsoMap.Furnitures) {
					var parent = RestaurantWork.Instance.GetFurnitureInfo(f.Data.FurnitureID);
					if (this.ids != null && this.ids.Length > 0 && System.Array.IndexOf(this.ids, (int)parent.category) == -1) continue;
					categories.Add((int)parent.category);
				}

				var actInfos = GetActionInfos(ACTION_TYPE.ACTION_FURNITURE_CATEGORY_ACT, categories.ToArray());
				return ApplyFurnitureSearchOption(actInfos);
			}
			/// <summary>
			/// Furniture検索時のオプションを適用する
			/// </summary>
			private List<ActionInfo> ApplyFurnitureSearchOption(List<ActionInfo> actInfos)
			{
				// Reachable keeps actions whose target is among the furniture ids reachable from
				// the current position. OnlyMine keeps actions whose target, looked up as a
				// furniture id, is this idol's goods. ret accumulates across both reads, so a
				// failed Reachable read also skips OnlyMine.
				if (this.furnitureOption == null) return actInfos;

				bool ret = true;
				{ // 到達可能なもの
					int iReachable;
					ret &= TryGetValue<int>(this.furnitureOption, "Reachable", out iReachable, false);
					if (ret && iReachable != 0) {
						var ids = c.floorLayout.GetReachableFurnitureIDs(c.transform.localPosition);
						var list = new List<ActionInfo>();
						foreach (var info in actInfos) {
							if (System.Array.IndexOf(ids, info.target) != -1) {
								list.Add(info);
							}
						}
						actInfos = list;
					}
				}
				{ // 自分の専用家具のみ
					int iOnlyMine;
					ret &= TryGetValue<int>(this.furnitureOption, "OnlyMine", out iOnlyMine, false);
					if (ret && iOnlyMine != 0) {
						var list = new List<ActionInfo>();
						foreach (var info in actInfos) {
							var target = info.target;
							var wrapFurnitureInfo = RestaurantWork.Instance.GetFurnitureInfo(target);
							if (wrapFurnitureInfo.IsIdolGoods(c.IdolID)) {
								list.Add(info);
							}
						}
						actInfos = list;
					}
				}
				return actInfos;
			}
			/// <summary>
			/// Duplicate ids are removed in first-seen order, and one action is returned for each
			/// id that has one. With no entries of that type the list is empty.
			/// </summary>
			private List<ActionInfo> GetActionInfos(ACTION_TYPE type, int[] ids)
			{
				var list = new List<ActionInfo>();
				if (!actDict.ContainsKey(type)) return list;

				var temp = new List<int>();
				for (int i = 0; i < ids.Length; ++i) {
					if (!temp.Contains(ids[i])) {
						temp.Add(ids[i]);
					}
				}
				ids = temp.ToArray();

				foreach (int id in ids) {
					if (!actDict[type].ContainsKey(id)) continue;
					list.Add(actDict[type][id]);
				}
				return list;
			}
			protected override void OnUpdate() {}
			protected override void OnTerm() {}

			private void UseClientCodingCommands()
			{
				var PriorityCmds = new List<object[]>();
				foreach (var entry in PriorityCmds) {
					var act = new ActionInfo {
						type = ACTION_TYPE.ACTION_FURNITURE_ACT,
						target = RestaurantManager.Instance.IsoMap.Furnitures.First().Data.FurnitureID,
						priority = (int)entry[0],
					};
					if (scheduleMgr.ReserveSchedule(act, (List<CustomerCommand>)entry[1])) break;
				}
				ReqEnd(ActResult.Succeed);
			}
			/// <summary>
			/// Builds a single CopyText command that copies the AboutFurniture1001 message into
			/// Enter.
			/// </summary>
			private List<CustomerCommand> GetClientCodingIdCommands()
			{
				var ret = new List<CustomerCommand>();
				ret.Add(new CustomerCommand{
					type = CustomerCommand.Type.CopyText,
					arg = new Dictionary<uint, object> {
						{ (uint)StringCRC.Calc("Src"), (uint)StringCRC.Calc("AboutFurniture1001") },
						{ (uint)StringCRC.Calc("Dst"), (uint)StringCRC.Calc("Enter") },
					},
				});
				return ret;
			}
			/// <summary>
			/// Builds a continuous walk to a seat followed by an Eat with the standard arguments.
			/// </summary>
			private List<CustomerCommand> GetClientCodingCategoryCommands()
			{
				var ret
					= new List<CustomerCommand>{
						new CustomerCommand{
							type = CustomerCommand.Type.WalkToSeat,
							arg = new Dictionary<uint, object> {
								{ (uint)StringCRC.Calc("Continuous"), 1 },
							},
						},
						new CustomerCommand{
							type = CustomerCommand.Type.Eat,
							arg = GetEatArgs(c.IdolID),
						} };
				return ret;
			}

			/// <summary>
			/// EatText maps each meal situation to a message key. EndReaction maps each ending to a
			/// Text key and a Face CRC. The message keys are the ones InitMessageFromClientCoding
			/// seeds.
			/// </summary>
			public static Dictionary<uint, object> GetEatArgs(int idolId)
			{
				var textCrc = (uint)StringCRC.Calc("Text");
				var faceCrc = (uint)StringCRC.Calc("Face");
				return new Dictionary<uint, object> {
					{ (uint)StringCRC.Calc("EatText"), new Dictionary<uint, object> {
						{ (uint)StringCRC.Calc("NoFood"), (uint)StringCRC.Calc("Eat_NoStock") },
						{ (uint)StringCRC.Calc("Recommend"), (uint)StringCRC.Calc("Eat_Recommend") },
						{ (uint)StringCRC.Calc("Love"), (uint)StringCRC.Calc("Eat_Love") },
						{ (uint)StringCRC.Calc("Like"), (uint)StringCRC.Calc("Eat_Like") },
						{ (uint)StringCRC.Calc("Dislike"), (uint)StringCRC.Calc("Eat_Dislike") },
						{ (uint)StringCRC.Calc("Hate"), (uint)StringCRC.Calc("Eat_Hate") },
						{ (uint)StringCRC.Calc("DeliciousWeak"), (uint)StringCRC.Calc("Eat_DeliciousWeak") },
						{ (uint)StringCRC.Calc("DefaultEat"), (uint)StringCRC.Calc("Eat_DefaultEat") },
						{ (uint)StringCRC.Calc("DefaultDrink"), (uint)StringCRC.Calc("Eat_DefaultDrink") },
					} },
					{ (uint)StringCRC.Calc("EndReaction"), new Dictionary<uint, object> {
						{ (uint)StringCRC.Calc("RecipeLvUp"), new Dictionary<uint, object> {
							{ textCrc, (uint)StringCRC.Calc("Eat_RecipeLvUp") },
							{ faceCrc, (uint)StringCRC.Calc("Smile") },
						} },
						{ (uint)StringCRC.Calc("PlayerTired"), new Dictionary<uint, object> {
							{ textCrc, (uint)StringCRC.Calc("Eat_PlayerTired") },
							{ faceCrc, (uint)StringCRC.Calc("Normal") },
						} },
						{ (uint)StringCRC.Calc("GeneralPurpose"), new Dictionary<uint, object> {
							{ textCrc, (uint)StringCRC.Calc("Eat_GeneralPurpose") },
							{ faceCrc, (uint)StringCRC.Calc("Normal") },
						} },
						{ (uint)StringCRC.Calc("ThankYou"), new Dictionary<uint, object> {
							{ textCrc, (uint)StringCRC.Calc("Eat_ThankYou") },
							{ faceCrc, (uint)StringCRC.Calc("Smile") },
						} },
					} },
				};
			}
		}
		#endregion

		#region Speak
		/// <summary>
		/// Speaks the message stored under Text and waits WaitMS. PopMS sets how long the popup
		/// stays and defaults to WaitMS. Example: WaitMS 2000 without PopMS gives 2 seconds for
		/// both; PopMS 500 gives a 0.5 second popup and still a 2 second wait.
		/// </summary>
		public class SpeakAction : ActionBase
		{
			uint key;
			bool focus;
			float waitSec;
			float popSec;
			float timer;

			protected override bool AssignArgs(object arg)
			{
				bool ret = true;
				int iValue = 0;
				ret &= TryGetValue(arg, "Text",   out this.key);
				ret &= TryGetValue(arg, "Focus",  out iValue);         this.focus   = (iValue != 0);
				ret &= TryGetValue(arg, "WaitMS", out iValue);         this.waitSec = (float)iValue / 1000.0f;
				ret &= TryGetValue(arg, "PopMS",  out iValue, false);  this.popSec  = (iValue == 0) ? this.waitSec : ((float)iValue / 1000.0f);
				return ret;
			}
			protected override bool OnInit()
			{
				// With an icon showing, the line is skipped with success. If PopText fails, timer
				// stays 0 and the action ends on its first update.
				if (c.CustomerInfo.pop_icon) {
					ReqEnd(ActResult.Succeed);
				} else {
					if (this.PopText(key, this.popSec)) {
						c.floorMaster.CancelButlerMessage(c.transform.localPosition);
						this.timer = waitSec;
						if (focus && !RestaurantManager.Instance.StageManager.IsBattleMode) {
							c.floorMaster.AddEventSetCameraMove(c, 0.0f);
						}
					}
				}
				return true;
			}
			protected override void OnUpdate()
			{
				this.timer -= RestaurantManager.DeltaTime;
				if (this.timer <= 0.0f) {
					ReqEnd(ActResult.Succeed);
				}
			}
		}
		#endregion

		#region WalkToDoor
		/// <summary>
		/// Walks to the door cell and succeeds on arrival. ActSchedule then ends the whole
		/// schedule.
		/// </summary>
		public class WalkToDoorAction : ActionBase
		{
			protected override bool AssignArgs(object arg)
			{
				return true;
			}

			protected override bool OnInit()
			{
				// Door Y feeds x and Door X feeds z, each clamped at 0 and centred with 0.5.
				// Example: X 3 and Y -1 give (0.5, 0, 3.5).
				Vector3 src = new Vector3(Mathf.Max(0, c.Door.Y) + 0.5f, 0.0f, Mathf.Max(0, c.Door.X) + 0.5f);

				int srcCellX, srcCellY;
				FloorLayout.ToCellPos(out srcCellX, out srcCellY, c.transform.localPosition);
				int dstCellX, dstCellY;
				FloorLayout.ToCellPos(out dstCellX, out dstCellY, src);
				// Already in the door cell means a path of that one point.
				if (srcCellX == dstCellX && srcCellY == dstCellY) {
					#region フリーアクション
					c._tracker = new PathTracker(new[] { src }, c._character.transform.forward);
					#endregion フリーアクション
				} else {
					// The path is found from the door to the customer and then reversed, so the
					// walk heads toward the door.
					var path = Enumerable.Reverse(c.floorLayout.FindPath(src, c.transform.localPosition));
					#region フリーアクション
					c._tracker = new PathTracker(path, c._character.transform.forward);
					#endregion フリーアクション
				}

				#region フリーアクション
				c._character.PlayAnim(Character.Anim.Walk);
				#endregion

				return true;
			}

			protected override void OnUpdate()
			{
				if (c.Walk(RestaurantManager.DeltaTime)) {
					ReqEnd(ActResult.Succeed);
				}
			}
		}
		#endregion

		#region WalkToSeat
		/// <summary>
		/// Takes a vacant seat, or with Continuous queues for a turn and waits. It fails after a
		/// short shocked reaction when neither is possible.
		/// </summary>
		public class WalkToSeatAction : ActionBase
		{
			private enum Step
			{
				Choose,
				Move,
				WalkToTurnWaitingPos,
				WaitTurn,
				Shocked,
			}
			private Step step;
			private bool continuous;
			private float timer;

			protected override bool AssignArgs(object arg)
			{
				bool ret = true;
				int iValue = 0;
				ret &= TryGetValue(arg, "Continuous", out iValue); this.continuous = (iValue != 0);
				return ret;
			}
			protected override bool OnInit()
			{
				return true;
			}
			protected override void OnUpdate()
			{
				switch (this.step) {
				case Step.Choose:
					ChooseStep();
					break;
				case Step.Move:
					MoveStep();
					break;
				case Step.WalkToTurnWaitingPos:
					WalkToTurnWaitingPosStep();
					break;
				case Step.WaitTurn:
					WaitTurnStep();
					break;
				case Step.Shocked:
					ShockedStep();
					break;
				}
			}
			protected override void OnTerm() {}
			private void ChooseStep()
			{
				bool isSucceeded = true;

				var seats = GetVacantSeats();
				bool isAnyVacant = (seats.Count() > 0);

				// A seat is taken directly only if nobody is waiting for a turn. Otherwise a
				// Continuous walker joins the turn queue, provided the door has seats and a place
				// in line can be reached.
				if (!c.manager.TurnWaitingCustomers.Any() && isAnyVacant) {
					ReserveSeat(seats);
					this.step = Step.Move;
				} else if (continuous && c.floorMaster.SeatExists(c.Door)) {
					Vector3[] path = c.ComputePathToTurnWaitingPosition();
					if (path != null) {
						c.manager.EnqueueTurnWaitingCustomer(c);
						c.turnWaitingPosition = Customer.WorldToMap(path[path.Length - 1]);
						#region フリーアクション
						c._tracker = new PathTracker(path, c._character.transform.forward);
						c._character.CrossFadeAnim(Character.Anim.Walk, 0.15f);
						c._character.SetFace(Character.Face.Normal);
						#endregion フリーアクション
					} else {
						// The step below is still set, but the shocked branch then replaces it.
						isSucceeded = false;
					}
					this.step = Step.WalkToTurnWaitingPos;
				} else {
					isSucceeded = false;
				}

				if (!isSucceeded) {
					#region フリーアクション
					c._character.SetFace(Character.Face.Shocked);
					c._character.CrossFadeAnim(Character.Anim.Stay);
					CharacterEffectFactory.CreateEffect(c._character.gameObject, CharacterEffect.Type.Shock);
					// The idol stays shocked for 1.5 seconds, and then the action fails.
					this.timer = 1.5f;
					this.step = Step.Shocked;
					#endregion フリーアクション
				}
			}
			/// <summary>
			/// On arrival the customer is placed as sitting, the sit condition is checked, and the
			/// action succeeds.
			/// </summary>
			private void MoveStep()
			{
				if (c.Walk(RestaurantManager.DeltaTime)) {
					c.SetTransformAsSitting(true);
					#region フリーアクション
					c._character.PlayAnim(Character.Anim.Sit);
					#endregion フリーアクション
					c.IsSitting = true;

					ConditionWork.Instance.CheckConditionCustomerAction(c.CustomerInfo, Condition.ACTION_TYPE.SIT);

					ReqEnd(ActResult.Succeed);
				}
			}
			/// <summary>
			/// Each frame first offers the queued customer a seat. On success, the callback leaves
			/// the queue, reserves a seat and switches to Move. Otherwise the customer keeps
			/// walking to the waiting spot and, on arrival, poses and waits, then tries again,
			/// repeating until a seat is given.
			/// </summary>
			private void WalkToTurnWaitingPosStep()
			{
				// The vacant seats are gathered before the call, so the callback reserves from
				// this set.
				var seats = GetVacantSeats();
				#region フリーアクション
				System.Action successCallback = delegate {
					c.manager.DequeueTurnWaitingCustomer();
					ReserveSeat(seats);
					step = Step.Move;
				};
				if (c.ReserveSeatAsTurnWaitingCustomer(seats.Count() > 0, successCallback)) {
					return ;
				}
				#endregion フリーアクション
				if (c.Walk(RestaurantManager.DeltaTime)) {
					#region フリーアクション
					c.transform.localRotation = Quaternion.LookRotation(new Vector3(1.0f, 0.0f, 1.0f), Vector3.up);
					c._character.CrossFadeAnim(Character.Anim.Pose, 0.15f);
					float animLength = c._character.GetAnimationClip(Character.Anim.Pose).length;
					// The wait lasts the pose clip's length plus one second before the next seat
					// check.
					this.timer = animLength + 1.0f;
					this.step = Step.WaitTurn;
					#endregion フリーアクション
				}
			}
			private void WaitTurnStep()
			{
				this.timer -= RestaurantManager.DeltaTime;
				if (this.timer <= 0.0f) {
					#region フリーアクション
					this.step = Step.WalkToTurnWaitingPos;
					#endregion フリーアクション
				}
			}
			private void ShockedStep()
			{
				this.timer -= RestaurantManager.DeltaTime;
				if (this.timer <= 0.0f) {
					ReqEnd(ActResult.Failed);
				}
			}
			/// <summary>
			/// Stands the customer up if needed, picks a random seat from the narrowed vacant set,
			/// reserves it, and takes the path info for this customer's door. Single requires
			/// exactly one such path info.
			/// </summary>
			private void ReserveSeat(IEnumerable<SeatInfo> seats)
			{
				if (c.IsSitting) {
					c.OnStandUp();
					c.IsSitting = false;
				}

				c.SeatInfo = c.NarrowAvailableSeats(seats).RandomElementOrDefault();
				c.floorMaster.ReserveSeat(c.SeatInfo, c);
				c.PathInfo = c.SeatInfo.PathInfos.Single(pathInfo => (pathInfo.Door == c.Door));

				#region フリーアクション
				// 固有の行動情報の取得
				byte[] bytes = null;
				int furnitureId = c.SeatInfo.ChairCell.Parent.Data.FurnitureID;
				var furnitureInfo = RestaurantWork.Instance.GetFurnitureInfo(furnitureId);
				ActionInfo actInfo = GameWork.SystemData.action_data.infoList.Where(info => info.type == ACTION_TYPE.ACTION_FURNITURE_CATEGORY_ACT && info.target == (int)furnitureInfo.category).FirstOrDefault();
				if (actInfo != null) {
					ActionData actData = GameWork.SystemData.action_data.dataList.Where(data => data.action_id == actInfo.action_id).FirstOrDefault();
					if (actData != null) {
						bytes = actData.bin;
					}
				}
				#endregion フリーアクション
				ConditionWork.Instance.CheckConditionCustomerAction(c.CustomerInfo, Condition.ACTION_TYPE.WALK);
				#region フリーアクション
				c._tracker = new PathTracker(c.PathInfo.Path, c._character.transform.forward);
				c._character.CrossFadeAnim(Character.Anim.Walk, 0.15f);

				// 椅子を目指す
				IEnumerable<Vector3> path = c.floorLayout.FindPath(c.transform.localPosition, c.SeatInfo.Position);
				c._tracker = new PathTracker(path, c._character.transform.forward);
				c._character.CrossFadeAnim(Character.Anim.Walk, 0.15f);
				#endregion フリーアクション
			}
			/// <summary>
			/// Vacant seats for this door, except the one whose chair cell is the customer's
			/// current map cell. The query is deferred and is re-evaluated each time it is
			/// enumerated.
			/// </summary>
			private IEnumerable<SeatInfo> GetVacantSeats()
			{
				var pos = Customer.WorldToMap(c.transform.localPosition);
				var seats
					= from seat in c.floorMaster.GetVacantSeats(c.Door)
					where seat.ChairCell.Position.x != pos.x
					      || seat.ChairCell.Position.y != pos.y
					select seat;
				return seats;
			}
		}
		#endregion
		#endregion
	}
}
