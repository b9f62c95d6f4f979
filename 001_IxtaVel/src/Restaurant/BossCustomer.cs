/*
 * Runs a boss customer that, once seated, moves through timed states: a start-eating pause, the
 * usual food wait and eating, a closing remark, then a final judgement that stores the food rating
 * as the boss result. Boss data from the stage manager sets the boredom coefficient, the dish
 * count and the speaker. Leaving for lack of a seat, or timing out while waiting for food, stores
 * a zero result.
 */
using System;
using System.Linq;
using UnityEngine;
using Restaurant;

namespace Restaurant
{
	/// <summary>
	/// ボスお客。
	/// 料理の減退あり。腹付き客。
	/// </summary>
	class BossCustomer : Customer
	{
		protected const Character.Anim posingAnim = Character.Anim.Pose;

		private Stage.StageBossData stageBossData;

		public BossCustomer()
		{
		}
		
		protected override void Initialize(CustomerInfo customerInfo)
		{
			// Assigned before base.Initialize, so the data is already in place if base
			// initialisation calls the overrides that read it.
			stageBossData = RestaurantManager.Instance.StageManager.GetBossData(customerInfo.bossId);
			base.Initialize(customerInfo);
		}
		
		protected override IRecipeChooser CreateRecipeChooser()
		{
			// An idol flag is only logged as an error; the normal chooser is still returned.
			if (this.CustomerInfo.IsIdol)
			{
				DebugUtil.LogError("IsIdol");
			}
			// 美味しさの希望などに、「自分専用」「お気に入り」を含まない。普通のを選ぶ。
			return NormalRecipeChooser.Instance;
		}
		
		protected override float DeliciousnessAttenuationCoeff
		{
			// boredom_rate is stored on a 0–10,000 scale, so dividing by 10000 gives 0–1; for
			// example, 2500 becomes 0.25.
			get { return (float)stageBossData.boredom_rate / 10000f; }//b_MAX=10,000
		}

		protected override CustomerState OnWalkToSeatFinisied()
		{
			// Records the sit action for condition checks, then inserts a pre-eating pause instead
			// of going straight to food waiting.
			ConditionWork.Instance.CheckConditionCustomerAction(this.CustomerInfo, Condition.ACTION_TYPE.SIT);
			return new WaitBeforeEatingSequenceState();
		}

		/// <summary>
		/// Pause after sitting: shows the start-eating line, counts down 4 seconds of
		/// RestaurantManager.DeltaTime, then hands over to WaitFoodState and reveals the
		/// satisfaction bar on exit.
		/// </summary>
		class WaitBeforeEatingSequenceState : CustomerState
		{
			private const float waitTime = 4.0f;
			private float timer;
			
			public WaitBeforeEatingSequenceState()
			{
			}
			
			public override void Enter(CustomerBehaviour bc)
			{
				var self = (BossCustomer)bc;
				self.PopText(self.Speaker.GetWords(CustomerSpeakID.StartEating), 0f);
				timer = waitTime;
			}
			
			public override void Update(CustomerBehaviour bc)
			{
				var self = (BossCustomer)bc;
				
				timer -= RestaurantManager.DeltaTime;
				if (timer <= 0f)
				{
					self.fsm.State = new WaitFoodState();
				}
			}
			
			public override void Exit(CustomerBehaviour bc)
			{
				var self = (BossCustomer)bc;
				self.satisfactionBar.renderer.enabled = true;
			}
		}
		protected override int InitialRemainingCombos
		{
			get { return (int)stageBossData.eat_count; }
		}

		protected override CustomerState OnEatingSequenceFinished()
		{
			// The stage manager is told the boss has finished before the shared finishing steps
			// run.
			RestaurantManager.Instance.StageManager.NotifyAllDone(this.CustomerInfo);
			OnEatingSequenceFinishedCommon();
				
			return new WaitAfterEatingSequenceState();
		}
		
		/// <summary>
		/// Hides the satisfaction bar, shows a finish-eating line picked by FoodRating, and after 4
		/// seconds moves to the overall judgement.
		/// </summary>
		class WaitAfterEatingSequenceState : CustomerState
		{
			private const float waitTime = 4.0f;
			private float timer;
			
			public WaitAfterEatingSequenceState()
			{
			}
			
			public override void Enter(CustomerBehaviour bc)
			{
				var self = (BossCustomer)bc;
				
				self.satisfactionBar.renderer.enabled = false;
				self.PopText(self.Speaker.GetWords(CustomerSpeakID.FinishEating, self.FoodRating), 0f);
				timer = waitTime;
			}
			
			public override void Update(CustomerBehaviour bc)
			{
				var self = (BossCustomer)bc;
				float deltaTime = RestaurantManager.DeltaTime;
				
				timer -= deltaTime;
				if (timer <= 0f)
				{
					self.fsm.State = new OverallJudgementState();
					return;
				}
			}
		}
		
		/// <summary>
		/// Shows the final-rating line, moves the camera to the boss, waits defaultPopTime, then
		/// stands the boss up with a 4-second wait.
		/// </summary>
		class OverallJudgementState : CustomerState
		{
			private const float waitStandUpTime = 4.0f;
			private float timer;
			public OverallJudgementState()
			{
			}
			
			public override void Enter(CustomerBehaviour bc)
			{
				var self = (BossCustomer)bc;
				self.PopText(self.Speaker.GetWords(CustomerSpeakID.FinalRating, (int)self.FoodRating), 0f);
				timer = self.defaultPopTime;

				self.floorMaster.AddEventSetCameraMove(self, 0f);

				self.floorMaster.CancelButlerMessage(self.transform.localPosition);
			}
			
			public override void Update(CustomerBehaviour bc)
			{
				var self = (BossCustomer)bc;
				float deltaTime = RestaurantManager.DeltaTime;
				
				timer -= deltaTime;
				if (timer <= 0f)
				{
					self.fsm.State = new WaitStandingUpState(waitStandUpTime);
					return;
				}
			}

			public override void Exit(CustomerBehaviour bc)
			{
				var self = (BossCustomer)bc;
				// The result is stored when this state is left, using the FoodRating value as the
				// score, and the leave-seat line is shown at the same moment.
				RestaurantManager.Instance.StageManager.SetBossResult(self.CustomerInfo, (uint)self.FoodRating);
				self.PopText(self.Speaker.GetWords(CustomerSpeakID.LeaveSeat), 0f);
			}
		}
			
		protected override void OnWaitGoOutByNoSeatFinished()
		{
			if (DebugUtil.isDebugBuild && floorMaster.SeatExists(Door)) {
				DebugUtil.LogError("SeatExists");
			}
			RestaurantManager.Instance.StageManager.SetBossResult(this.CustomerInfo, 0u);
		}

		protected override CustomerSpeaker CreateSpeaker()
		{
			return BossCustomerSpeaker.Create(this, (int)stageBossData.message_id);
		}

		/// <summary>
		/// Shared arrival steps, called from InitializePosing here and in IdolBossCustomer: welcome
		/// message, an entry line keyed by the current quest's clear_cnt when quest info exists,
		/// camera move, butler message cancel and satisfaction bar creation.
		/// </summary>
		protected void OnComeInFinished()
		{
			floorMaster.SpeakWelcomeMessage();
			Stage.StageQuestInfo info = RestaurantManager.Instance.StageManager.GetCurrentQuestInfo();
			if (info != null)
			{
				int targetId = (int)info.clear_cnt;
				PopText(Speaker.GetWords(CustomerSpeakID.Enter, targetId), 0);
			}
			floorMaster.AddEventSetCameraMove(this, 0f);
			floorMaster.CancelButlerMessage(transform.localPosition);
			CreateSatisfactionBar();
		}
		
		protected override float InitializePosing()
		{
			OnComeInFinished();
			_character.CrossFadeAnim(posingAnim, 0.15f, string.Empty);
			// Turns the boss to face diagonally between +X and +Z; the returned 3.0 is the posing
			// time.
			transform.localRotation = Quaternion.LookRotation(new Vector3(1.0f, 0.0f, 1.0f), Vector3.up);
			return 3.0f;
		}

		protected override bool WaitTurnIfSeatExists
		{
			get { return true; }
		}
		
		protected override void OnWaitFoodTimeOver()
		{
			base.OnWaitFoodTimeOver();
			// A food-wait timeout also stores a zero result after the base handling.
			RestaurantManager.Instance.StageManager.SetBossResult(CustomerInfo, 0);
		}
		
		static readonly float[] attenuationLevelThresholds = { 0.8f, 0.5f, 0.25f };
		
		/// <summary>
		/// Returns the index of the first threshold the attenuation exceeds, or 3 if it exceeds
		/// none: 0.9 gives 0, 0.6 gives 1, 0.3 gives 2 and 0.2 gives 3. Exactly 0.8 gives 1 because
		/// the comparison is strict.
		/// </summary>
		private static int ComputeAttenuationLevel(float attenuation)
		{
			for (int i = 0; i < attenuationLevelThresholds.Length; ++i)
			{
				if (attenuation > attenuationLevelThresholds[i]) {
					return i;
				}
			}
			return attenuationLevelThresholds.Length;
		}
		
		protected override bool IsTired
		{
			get {
				return (ComputeAttenuationLevel(DeliciousnessAttenuation) > 0);
			}
		}
		
		protected override void PopTextOnEating()
		{
			// Checked in order: wrong choice, then boredom, then right choice. A fresh dish that
			// is neither right nor wrong shows no line.
			if (IsWrongChoice) {
				// マズい
				PopText(Speaker.GetWords(CustomerSpeakID.Eat, -1), 0f);
				floorMaster.CancelButlerMessage(transform.localPosition);
				return;
			}
			
			int attLevel = ComputeAttenuationLevel(DeliciousnessAttenuation);
			if (attLevel > 0) {
				// 食べ飽きた
				PopText(Speaker.GetWords(CustomerSpeakID.TiredOfEating, attLevel), 0f);
				floorMaster.CancelButlerMessage(transform.localPosition);
				return;
			}
			
			// 美味しい
			if (IsRightChoice) {
				PopText(Speaker.GetWords(CustomerSpeakID.Eat, 1), 0f);
				floorMaster.CancelButlerMessage(transform.localPosition);
				return;
			}
		}

		protected override CustomerState ShowPopUpAfterEating()
		{
			DebugUtil.LogError("Shouldn't be here.");
			return null;
		}
	}
	
	/// <summary>
	/// Boss customer that chooses recipes by idol preference and adds a shine effect and an entry
	/// voice to the posing step.
	/// </summary>
	internal class IdolBossCustomer : BossCustomer
	{
		public IdolBossCustomer()
		{
		}
		protected override IRecipeChooser CreateRecipeChooser()
		{
			
			return new IdolRecipeChooser(IdolID);
		}

		protected override float InitializePosing()
		{
			OnComeInFinished();
			_character.CrossFadeAnim(posingAnim, 0.15f, string.Empty);
			transform.localRotation = Quaternion.LookRotation(new Vector3(1.0f, 0.0f, 1.0f), Vector3.up);
			CharacterEffectFactory.CreateEffect(_character.gameObject, CharacterEffect.Type.Shine);
			if (sound != null)
			{
				// V_COMM_{id:D2}_010
				string cueName = string.Format("V_COMM_{0:D2}_010", IdolID);
				sound.PlayVoice(cueName);
			}
			return Mathf.Max(defaultPopTime, 3f);
		}
	}
}
