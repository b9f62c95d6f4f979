/*
 * Runs an idol customer whose recipe choice, food rating and right or wrong verdicts follow the
 * idol's favourite, liked, disliked and abhorred recipes. On arrival it shows a skinship icon, an
 * arrival event icon or an entry line. After eating it may show a rating line, an event icon, both
 * or nothing before standing up. CustomerInfo.pop_icon marks that an icon is up, which suppresses
 * the eating line, the after-eating pop-ups and the timeout speech. Battle mode skips camera moves
 * and the pose.
 */
using System.Linq;
using UnityEngine;

namespace Restaurant
{
	/// <summary>
	/// アイドルお客。
	/// </summary>
	class IdolCustomer : Customer
	{
		public IdolCustomer()
		{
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
		/// An eventId of -1 means skinship. A positive value is an event that fires on arrival when
		/// its timing is 0. Any other case just speaks the entry line.
		/// </summary>
		private void OnComeInFinished()
		{
			floorMaster.SpeakWelcomeMessage();
			if (!RestaurantManager.Instance.StageManager.IsBattleMode) {
				floorMaster.AddEventSetCameraMove(this, 0f);
			}
			floorMaster.CancelButlerMessage(transform.localPosition);
			//アイドルイベントのポップ処理
			if (this.CustomerInfo.eventId == -1)
			{
				PopSkinshipIcon();
				this.CustomerInfo.pop_icon = true;
			}else if (this.CustomerInfo.eventId > 0){
				if(RestaurantWork.Instance.GetIdolEventInfo(IdolID).timing == 0)	//来店時に発生するイベントがセットされている場合
				{
					PopEventIcon();
					this.CustomerInfo.pop_icon = true;
				}else{			//食事後に発生するイベントがセットされている場合
					Speaker.Speak(CustomerSpeakID.Enter);
				}
			}
			else
			{
				Speaker.Speak(CustomerSpeakID.Enter);
			}
		}
		protected override float InitializePosing()
		{	
			OnComeInFinished();

			if (sound != null)
			{
				// V_COMM_{id:D2}_010
				string cueName = string.Format("V_COMM_{0:D2}_010", IdolID);
				sound.PlayVoice(cueName);
			}
			transform.localRotation = Quaternion.LookRotation(new Vector3(1.0f, 0.0f, 1.0f), Vector3.up);
			// In battle mode posing takes no time, and the pose animation and shine effect are
			// skipped.
			if (RestaurantManager.Instance.StageManager.IsBattleMode) {
				return 0f;
			}
			_character.CrossFadeAnim(Character.Anim.Pose, 0.15f, string.Empty);
			CharacterEffectFactory.CreateEffect(_character.gameObject, CharacterEffect.Type.Shine);
			return Mathf.Max(defaultPopTime, 3f);
		}

		protected override bool WaitTurnIfSeatExists
		{
			get { return true; }
		}
		
		protected override FoodRating FoodRating
		{
			get {
				// 自動バトルで再利用されるので、このフラグはあてにならない。
				if (!RestaurantManager.Instance.IsMyShop)
				{
					DebugUtil.LogError("shouldn't be here.");
				}
				// With no recipe the rating is Bad; otherwise the single current Recipe is scored
				// for this idol.
				if (Recipes.Count() == 0)
				{
					// 1度の食事で1品ずつ食べていく仕様なので、食事終了処理に Recipes.Count() == 0 が来たときは
					// レートはBad扱い。
					return FoodRating.Bad;
				}
				if (Recipes.Count() >= 2)
				{	// 1度の食事で1品ずつ食べていく仕様なので、ここに来ることは無いはず。
					DebugUtil.LogError("Recipes.Count() >= 2");
				}

				float foodScore = FoodRater.ComputeSatisfactionIdol(Recipe, IdolID);

				return FoodRater.GetFoodRating(foodScore);
			}
		}

		protected override bool IsRightChoice
		{
			get { return Recipe.IsLikedByIdol(IdolID) || Recipe.IsFavoriteByIdol(IdolID); }
		}

		protected override bool IsWrongChoice
		{
			get { return Recipe.IsDislikedByIdol(IdolID) || Recipe.IsAbhorByIdol(IdolID); }
		}

		protected override void OnEachEatStart(RecipeInfo recipeInfo)
		{
			base.OnEachEatStart(recipeInfo);
			// Favourite is checked before liked, so a recipe that is both is counted only as
			// favourite.
			if (recipeInfo.IsFavoriteByIdol(IdolID)) {
				floorMaster.StoreIdolEatCountFavorite(IdolID);
			} else if(recipeInfo.IsLikedByIdol(IdolID)) {
				floorMaster.StoreIdolEatCountLiked(IdolID);
			} else if(recipeInfo.IsDislikedByIdol(IdolID)) {
				floorMaster.StoreIdolEatCountDisliked(IdolID);	//不味いレシピを食べたという記憶
			} else if (recipeInfo.IsAbhorByIdol(IdolID)) {
				floorMaster.StoreIdolEatCountAbhor(IdolID);	//大嫌いレシピを食べたという記憶
			}
			floorMaster.StoreIdolEatRecipe(IdolID, recipeInfo.id, FoodRating);
			Speaker.SetRecipeInfo(recipeInfo);
		}

		protected override void PopTextOnEating()
		{
			// 自動バトルで再利用されるので、このフラグはあてにならない。
			if (!RestaurantManager.Instance.IsMyShop)
			{
				DebugUtil.LogError("shouldn't be here.");
				return;
			}
			// No eating line once an icon has been shown.
			if (CustomerInfo.pop_icon) {
				return;
			}
			PopText(Speaker.GetWords(CustomerSpeakID.Eat), 0f);

			floorMaster.CancelButlerMessage(transform.localPosition);
		}
		private void WaitAfterEatFinished_ShowPopUpAfterWaiting()
		{
			PopEventIcon();
			this.CustomerInfo.pop_icon = true;
			if (!RestaurantManager.Instance.StageManager.IsBattleMode) {
				floorMaster.AddEventSetCameraMove(this, 0f);
			}
			floorMaster.CancelButlerMessage(transform.localPosition);
		}
		/// <summary>
		/// After the rating wait ends, pops the event icon and waits defaultPopTime before standing
		/// up.
		/// </summary>
		private class WaitAfterEatState_ShowPopUpAfterWaiting : WaitAfterEatState
		{
			public WaitAfterEatState_ShowPopUpAfterWaiting(float time)
				: base(time)
			{
			}
			public override CustomerState OnFinished(CustomerBehaviour bc)
			{
				var self = (IdolCustomer)bc;
				self.WaitAfterEatFinished_ShowPopUpAfterWaiting();
				return new WaitStandingUpState(self.defaultPopTime);
			}
		}
	
		/// <summary>
		/// Cases: icon already up, stand at once; no rating line and no pending event, stand at
		/// once; event with rating, wait and then pop the icon; event without rating, pop the icon
		/// now; rating only, stand after defaultPopTime.
		/// </summary>
		protected override CustomerState ShowPopUpAfterEating()
		{
			if (CustomerInfo.pop_icon) {
				return new WaitStandingUpState(0f);
			}
			// A positive eventId that reaches here is an after-eating event, since arrival events
			// already set pop_icon and returned above.
			bool isLimited = (CustomerInfo.eventId > 0);
			// Speak's result decides whether a rating pause is needed.
			bool showRating = Speaker.Speak(CustomerSpeakID.FinishEating);
			if (DebugUtil.isDebugBuild) {
				if (isLimited) {
					IxtaVel.IdolEventInfo info = RestaurantWork.Instance.GetIdolEventInfo(IdolID);
					if (info.timing != 1) {
						DebugUtil.LogError(string.Format("IdolEventInfo.timing != 1: {0}", RestaurantWork.Instance.GetIdolEventInfo(IdolID).timing));
					}
					if (CustomerInfo.eventId == -1) {
						DebugUtil.LogError("skinship after eating");
					}
				}
			}

			if (!showRating && !isLimited) {
				return new WaitStandingUpState(0f);
			}
			floorMaster.CancelButlerMessage(transform.localPosition);
			if (isLimited) {
				if (showRating) {
					return new WaitAfterEatState_ShowPopUpAfterWaiting(defaultPopTime);
				}
				PopEventIcon();
				this.CustomerInfo.pop_icon = true;
				if (!RestaurantManager.Instance.StageManager.IsBattleMode) {
					floorMaster.AddEventSetCameraMove(this, 0f);
				}
			}
			return new WaitStandingUpState(defaultPopTime);
		}
	
		protected override void OnWaitFoodTimeOver()
		{
			// The timeout speech is skipped while an icon is shown, but the timeout rating always
			// applies.
			if (!CustomerInfo.pop_icon) {
				SpeakOnWaitFoodTimeOver();
			}
			RateOnWaitFoodTimeOver();
		}
	}
}
