/*
 * Chooses the line an idol customer says at each restaurant event and supplies its text and facial
 * expression. GetMessageID maps a speak event to a MessageID. To do so it uses the recipe and
 * like/dislike flags stored by SetRecipeInfo, the save data, seat counts and the current
 * background music. GetWords turns such a number into a text resource id for the customer's idol,
 * and GetFace looks it up in the face table. Most lines have numbered variants that sit next to
 * each other in the enum, so one can be picked by adding a random offset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Restaurant
{
	public class IdolCustomerSpeaker : CustomerSpeakerBase
	{
		private const TextRes.TEXT_ID messageTopIdol1 = TextRes.TEXT_ID.TXT_BLN_OTOWA_01;

		private const TextRes.TEXT_ID messageTopIdol2 = TextRes.TEXT_ID.TXT_BLN_KIRISHIMA_01;

		/// <summary>
		/// Recipe being served, set by SetRecipeInfo. Rating, IsDrink and the recipe level-up check
		/// all read it.
		/// </summary>
		private RecipeInfo recipeInfo;

		/// <summary>
		/// Set when the recipe is a favourite of this idol or liked by them. SelectEatingSpeak
		/// checks it before the dislike flag.
		/// </summary>
		private bool m_liked_food;

		private bool m_disliked_food;

		/// <summary>
		/// Values are message numbers passed to GetTextId, so each member selects a fixed text
		/// slot. Variants such as Greeting, Greeting2 and Greeting3 must stay consecutive, because
		/// GetRandomVariationMessage picks one by adding an offset. Drinking1 is pinned to 71, so
		/// 51 to 70 are unused, and members from Drinking1 on keep their numbers if members are
		/// inserted earlier.
		/// </summary>
		public enum MessageID : uint
		{
			None,
			Greeting,
			Greeting2,
			Greeting3,
			GreetingEmpty,
			GreetingEmpty2,
			GreetingEmpty3,
			GreetingNoVacancy,
			GreetingNoVacancy2,
			GreetingNoVacancy3,
			NoStock,
			NoStock2,
			NoStock3,
			AnotherHelping,
			FavoriteFood,
			FavoriteFood2,
			FavoriteFood3,
			WeakFood,
			WeakFood2,
			WeakFood3,
			Eating1,
			Eating2,
			Eating3,
			ThankYou,
			ThankYou2,
			ThankYou3,
			DeliciousWeakFood,
			DeliciousWeakFood2,
			DeliciousWeakFood3,
			KoiRecipe,
			KoiRecipe2,
			KoiRecipe3,
			PlayerBirthDay,
			Christmas,
			NewYear,
			Redecorate,
			Redecorate2,
			Redecorate3,
			FavoriteInterior,
			FavoriteInterior2,
			FavoriteInterior3,
			RecipeLevelUp,
			PlayerTired,
			PoorlyStocked,
			PlayingMySong,
			PlayingMyGroupSong,
			PlayingOtherGroupSong,
			ComingFriend,
			GeneralPurpose,
			GeneralPurpose2,
			GeneralPurposeWaiting,
			Drinking1 = 71u,
			Drinking2,
			Drinking3,
			WantToEatMore1,
			WantToEatMore2,
			WantToEatMore3
		}

		/// <summary>
		/// Expression shown with each message. GetFace indexes it directly, so a number with no
		/// entry here, such as 51, throws KeyNotFoundException.
		/// </summary>
		private static readonly Dictionary<MessageID, Character.Face> s_message_face = new Dictionary<MessageID, Character.Face>
		{
			{
				MessageID.None,
				Character.Face.Normal
			},
			{
				MessageID.Greeting,
				Character.Face.Normal
			},
			{
				MessageID.Greeting2,
				Character.Face.Normal
			},
			{
				MessageID.Greeting3,
				Character.Face.Normal
			},
			{
				MessageID.GreetingEmpty,
				Character.Face.Normal
			},
			{
				MessageID.GreetingEmpty2,
				Character.Face.Normal
			},
			{
				MessageID.GreetingEmpty3,
				Character.Face.Normal
			},
			{
				MessageID.GreetingNoVacancy,
				Character.Face.Shocked
			},
			{
				MessageID.GreetingNoVacancy2,
				Character.Face.Shocked
			},
			{
				MessageID.GreetingNoVacancy3,
				Character.Face.Shocked
			},
			{
				MessageID.NoStock,
				Character.Face.Angry
			},
			{
				MessageID.NoStock2,
				Character.Face.Angry
			},
			{
				MessageID.NoStock3,
				Character.Face.Angry
			},
			{
				MessageID.AnotherHelping,
				Character.Face.Smile
			},
			{
				MessageID.FavoriteFood,
				Character.Face.Smile
			},
			{
				MessageID.FavoriteFood2,
				Character.Face.Smile
			},
			{
				MessageID.FavoriteFood3,
				Character.Face.Smile
			},
			{
				MessageID.WeakFood,
				Character.Face.Shocked
			},
			{
				MessageID.WeakFood2,
				Character.Face.Shocked
			},
			{
				MessageID.WeakFood3,
				Character.Face.Shocked
			},
			{
				MessageID.Eating1,
				Character.Face.Normal
			},
			{
				MessageID.Eating2,
				Character.Face.Normal
			},
			{
				MessageID.Eating3,
				Character.Face.Normal
			},
			{
				MessageID.ThankYou,
				Character.Face.Smile
			},
			{
				MessageID.ThankYou2,
				Character.Face.Smile
			},
			{
				MessageID.ThankYou3,
				Character.Face.Smile
			},
			{
				MessageID.DeliciousWeakFood,
				Character.Face.Smile
			},
			{
				MessageID.DeliciousWeakFood2,
				Character.Face.Smile
			},
			{
				MessageID.DeliciousWeakFood3,
				Character.Face.Smile
			},
			{
				MessageID.KoiRecipe,
				Character.Face.Smile
			},
			{
				MessageID.KoiRecipe2,
				Character.Face.Smile
			},
			{
				MessageID.KoiRecipe3,
				Character.Face.Smile
			},
			{
				MessageID.PlayerBirthDay,
				Character.Face.Smile
			},
			{
				MessageID.Christmas,
				Character.Face.Smile
			},
			{
				MessageID.NewYear,
				Character.Face.Smile
			},
			{
				MessageID.Redecorate,
				Character.Face.Normal
			},
			{
				MessageID.Redecorate2,
				Character.Face.Normal
			},
			{
				MessageID.Redecorate3,
				Character.Face.Normal
			},
			{
				MessageID.FavoriteInterior,
				Character.Face.Normal
			},
			{
				MessageID.FavoriteInterior2,
				Character.Face.Normal
			},
			{
				MessageID.FavoriteInterior3,
				Character.Face.Normal
			},
			{
				MessageID.RecipeLevelUp,
				Character.Face.Smile
			},
			{
				MessageID.PlayerTired,
				Character.Face.Normal
			},
			{
				MessageID.PoorlyStocked,
				Character.Face.Normal
			},
			{
				MessageID.PlayingMySong,
				Character.Face.Normal
			},
			{
				MessageID.PlayingMyGroupSong,
				Character.Face.Normal
			},
			{
				MessageID.PlayingOtherGroupSong,
				Character.Face.Normal
			},
			{
				MessageID.ComingFriend,
				Character.Face.Normal
			},
			{
				MessageID.GeneralPurpose,
				Character.Face.Normal
			},
			{
				MessageID.GeneralPurpose2,
				Character.Face.Normal
			},
			{
				MessageID.GeneralPurposeWaiting,
				Character.Face.Normal
			},
			{
				MessageID.Drinking1,
				Character.Face.Normal
			},
			{
				MessageID.Drinking2,
				Character.Face.Normal
			},
			{
				MessageID.Drinking3,
				Character.Face.Normal
			},
			{
				MessageID.WantToEatMore1,
				Character.Face.Smile
			},
			{
				MessageID.WantToEatMore2,
				Character.Face.Smile
			},
			{
				MessageID.WantToEatMore3,
				Character.Face.Smile
			}
		};

		protected override string Name
		{
			get
			{
				return "Idol";
			}
		}

		/// <summary>
		/// Picks the Drinking lines instead of the Eating lines in SelectEatingSpeak. It reads
		/// recipeInfo, so SetRecipeInfo must have run first.
		/// </summary>
		private bool IsDrink
		{
			get
			{
				return this.recipeInfo.genre == RECIPE_GENRE.GENRE_DRINK;
			}
		}

		private IdolCustomerSpeaker(CustomerBase idol) : base(idol)
		{
			this.m_liked_food = false;
			this.m_disliked_food = false;
		}

		public static CustomerSpeaker Create(CustomerBase idol)
		{
			return new IdolCustomerSpeaker(idol);
		}

		/// <summary>
		/// Random.Range with int bounds excludes the upper bound, so the result is normal plus 0 to
		/// variation_num - 1. For example, GeneralPurpose (48) with 2 gives 48 or 49, never
		/// GeneralPurposeWaiting (50).
		/// </summary>
		private static MessageID GetRandomVariationMessage(MessageID normal, int variation_num)
		{
			return (MessageID)((uint)normal + (uint)UnityEngine.Random.Range(0, variation_num));
		}

		protected override Character.Face GetFace(int id)
		{
			return s_message_face[(MessageID)id];
		}

		/// <summary>
		/// Looks up the text for a message number in this customer's idol block. A number of 0
		/// gives an empty string.
		/// </summary>
		protected override string GetWords(int id)
		{
			return IdolCustomerSpeaker.GetText(id, this.customer.IdolID);
		}

		/// <summary>
		/// Stores the recipe and sorts it into liked or disliked: favourite and liked both count as
		/// liked, while disliked and abhorred both count as disliked. The checks run in that order,
		/// so at most one flag is set, and a recipe on none of the lists leaves both false. Both
		/// flags are reset on every call, so they always describe the latest recipe.
		/// </summary>
		public override void SetRecipeInfo(RecipeInfo recipeInfo)
		{
			this.recipeInfo = recipeInfo;
			int idolID = customer.IdolID;
			bool liked = false;
			bool disliked = false;
			if (recipeInfo.IsFavoriteByIdol(idolID))
			{
				liked = true;
			}
			else if (recipeInfo.IsLikedByIdol(idolID))
			{
				liked = true;
			}
			else if (recipeInfo.IsDislikedByIdol(idolID))
			{
				disliked = true;
			}
			else if (recipeInfo.IsAbhorByIdol(idolID))
			{
				disliked = true;
			}
			this.m_liked_food = liked;
			this.m_disliked_food = disliked;
		}

		/// <summary>
		/// Maps a speak event to a message number. Sit, Order and any event not handled below
		/// return 0 (None), which GetText turns into an empty string.
		/// </summary>
		protected override int GetMessageID(CustomerSpeakID id, object param)
		{
			CustomerSpeakID customerSpeakID = id;
			switch (customerSpeakID)
			{
			case CustomerSpeakID.Enter:
			{
				return (int)this.SelectEnterSpeak();
			}
			case CustomerSpeakID.Sit:
				break;
			case CustomerSpeakID.Order:
				break;
			case CustomerSpeakID.NoSeatsAvailable:
			{
				return (int)IdolCustomerSpeaker.GetRandomVariationMessage(MessageID.GreetingNoVacancy, 3);
			}
			default:
				if (customerSpeakID != CustomerSpeakID.NoFood)
				{
					if (customerSpeakID == CustomerSpeakID.Eat)
					{
						return (int)this.SelectEatingSpeak();
					}
					if (customerSpeakID == CustomerSpeakID.WantToEatMore)
					{
						return (int)IdolCustomerSpeaker.GetRandomVariationMessage(MessageID.WantToEatMore1, 3);
					}
					if (customerSpeakID == CustomerSpeakID.FinishEating)
					{
						return (int)this.SelectAfterEatingSpeak();
					}
				}
				else
				{
					return (int)IdolCustomerSpeaker.GetRandomVariationMessage(MessageID.NoStock, 3);
				}
				break;
			}
			return 0;
		}

		/// <summary>
		/// Rules are tried in priority order and the first match wins: a date message, full house,
		/// redecoration, the idol's own song, a group song, then an empty or normal greeting.
		/// </summary>
		private MessageID SelectEnterSpeak()
		{
			if (RestaurantWork.Instance == null || RestaurantWork.Instance.LocalSaveData == null)
			{
				return MessageID.None;
			}
			int idolID = this.customer.IdolID;
			// The flag is set only when a date message is chosen. While the save data reports it
			// spoken today, no date message is picked again. The birthday takes precedence over
			// Christmas and New Year.
			if (!RestaurantWork.Instance.LocalSaveData.DoesRealTimeMessageSpeakedToday(idolID))
			{
				DateTime now = DateTime.Now;
				if (now.Month == UserData.GetBirthMonth() && now.Day == UserData.GetBirthDay())
				{
					RestaurantWork.Instance.LocalSaveData.SetRealTimeMessageSpeakedToday(idolID, true);
					return MessageID.PlayerBirthDay;
				}
				if (now.Month == 12 && (now.Day == 24 || now.Day == 25))
				{
					RestaurantWork.Instance.LocalSaveData.SetRealTimeMessageSpeakedToday(idolID, true);
					return MessageID.Christmas;
				}
				if (now.Month == 1 && now.Day <= 3)
				{
					RestaurantWork.Instance.LocalSaveData.SetRealTimeMessageSpeakedToday(idolID, true);
					return MessageID.NewYear;
				}
			}
			int availableSeats = RestaurantManager.Instance.GetRestaurantStatus(RestaurantManager.RestaurantStatusType.AvailableSeatsCount);
			int usedSeats = RestaurantManager.Instance.GetRestaurantStatus(RestaurantManager.RestaurantStatusType.UsedSeatsCount);
			// Also true when there are no seats at all, since 0 >= 0.
			if (usedSeats >= availableSeats)
			{
				return IdolCustomerSpeaker.GetRandomVariationMessage(MessageID.GreetingNoVacancy, 3);
			}
			if (RestaurantWork.Instance.LocalSaveData.m_redecorated)
			{
				RestaurantWork.Instance.LocalSaveData.m_redecorated = false;
				return IdolCustomerSpeaker.GetRandomVariationMessage(MessageID.Redecorate, 3);
			}
			int idol_id_int = RestaurantManager.Instance.GetIdolIdFromCurrentBGM();
			if (idol_id_int == idolID)
			{
				return MessageID.PlayingMySong;
			}
			int groupIdFromCurrentBGM = RestaurantManager.Instance.GetGroupIdFromCurrentBGM();
			// A group id of 0 skips the group-song check. If the idol's info is missing, control
			// falls through to the greetings.
			if (groupIdFromCurrentBGM != 0)
			{
				Idol.IdolInfo idolInfo = IdolWork.GetIdolInfo(idolID);
				if (idolInfo != null)
				{
					if (groupIdFromCurrentBGM == idolInfo.gid)
					{
						return MessageID.PlayingMyGroupSong;
					}
					return MessageID.PlayingOtherGroupSong;
				}
			}
			// This uses integer division. With 12 seats the threshold is 2, so 0 or 1 used seats
			// count as nearly empty. Below 5 seats the threshold is 0, and the empty greeting
			// never appears.
			if (usedSeats < availableSeats / 5)
			{
				return IdolCustomerSpeaker.GetRandomVariationMessage(MessageID.GreetingEmpty, 3);
			}
			return IdolCustomerSpeaker.GetRandomVariationMessage(MessageID.Greeting, 3);
		}

		/// <summary>
		/// Satisfaction score for the stored recipe, bucketed into a FoodRating. When no recipe has
		/// been set, it logs an error and reports Bad.
		/// </summary>
		public FoodRating Rating
		{
			get
			{
				if (this.recipeInfo == null)
				{
					Debug.LogError("recipeInfo is null");
					return FoodRating.Bad;
				}
				float value = FoodRater.ComputeSatisfactionIdol(this.recipeInfo, this.customer.IdolID);
				return FoodRater.GetFoodRating(value);
			}
		}

		/// <summary>
		/// Liked food always gets a favourite line. Disliked food gets a surprised line unless it
		/// rated VeryGood or better. Anything else stays silent 10% of the time.
		/// </summary>
		private MessageID SelectEatingSpeak()
		{
			if (this.m_liked_food)
			{
				return IdolCustomerSpeaker.GetRandomVariationMessage(MessageID.FavoriteFood, 3);
			}
			if (this.m_disliked_food)
			{
				if (this.Rating >= FoodRating.VeryGood)
				{
					return IdolCustomerSpeaker.GetRandomVariationMessage(MessageID.DeliciousWeakFood, 3);
				}
				return IdolCustomerSpeaker.GetRandomVariationMessage(MessageID.WeakFood, 3);
			}
			else
			{
				// Range(0, 100) yields 0 to 99, so the values 90 to 99 make 10 of the 100 outcomes
				// silent.
				if (UnityEngine.Random.Range(0, 100) >= 90)
				{
					return MessageID.None;
				}
				return IdolCustomerSpeaker.GetRandomVariationMessage(this.IsDrink ? MessageID.Drinking1 : MessageID.Eating1, 3);
			}
		}

		private MessageID SelectAfterEatingSpeak()
		{
			// Only a VeryGood or better rating earns an after-meal line. Anything worse is silent,
			// including the null-recipe fallback.
			if (this.Rating < FoodRating.VeryGood)
			{
				return MessageID.None;
			}
			// Recipe level-up and tiredness lines take precedence over the general and thank-you
			// lines.
			MessageID messageID = this.SelectAfterEatingAdditionalSpeak();
			if (messageID != MessageID.None)
			{
				return messageID;
			}
			// Random.value lies in [0, 1], so about one in five well-rated meals gets one of the
			// two general lines instead of a thank-you.
			if (UnityEngine.Random.value <= 0.2f)
			{
				return IdolCustomerSpeaker.GetRandomVariationMessage(MessageID.GeneralPurpose, 2);
			}
			return IdolCustomerSpeaker.GetRandomVariationMessage(MessageID.ThankYou, 3);
		}

		/// <summary>
		/// Returns a one-off line for a recipe that has levelled up. Failing that, it returns a
		/// tired line when action points are below the small idol event cost, and otherwise None.
		/// </summary>
		private MessageID SelectAfterEatingAdditionalSpeak()
		{
			if (RestaurantWork.Instance == null)
			{
				return MessageID.None;
			}
			if (RestaurantWork.Instance.LocalSaveData != null)
			{
				int[] m_recipe_level_up = RestaurantWork.Instance.LocalSaveData.m_recipe_level_up;
				int num = Array.IndexOf<int>(m_recipe_level_up, this.recipeInfo.id);
				// Zeroing the entry consumes it, so the level-up line is said once per recorded
				// entry. IndexOf clears only the first match if the id appears twice.
				if (num != -1)
				{
					m_recipe_level_up[num] = 0;
					return MessageID.RecipeLevelUp;
				}
			}
			// Also reached when LocalSaveData is null, so the tiredness check still runs.
			int actionPoint = RestaurantWork.Instance.ActionPoint;
			int npcParamCost = RestaurantWork.Instance.getNPCParamCost(IxtaVel.NPC_PARAM_COST_KIND.NPCK_IDOL_EVENT_SMALL);
			if (actionPoint < npcParamCost)
			{
				return MessageID.PlayerTired;
			}
			return MessageID.None;
		}

		private static string GetText(int mes, int idol_id)
		{
			if (mes == 0)
			{
				return string.Empty;
			}
			return TextResource.GetText(IdolCustomerSpeaker.GetTextId(mes, idol_id));
		}

		/// <summary>
		/// Adds the idol's block offset and the message number minus one to a fixed base. For
		/// example, idol 1 with Greeting (1) gives the base itself, and idol 2 with the same
		/// message gives base + 65536.
		/// </summary>
		public static uint GetTextId(int mes, int idol_id)
		{
			return 6356993u + (uint)IdolCustomerSpeaker.GetIdolMessageOffset(idol_id) + (uint)mes - 1u;
		}

		/// <summary>
		/// Each idol has a block of 65536 text ids: idol 1 starts at offset 0, idol 2 at 65536 and
		/// idol 3 at 131072.
		/// </summary>
		public static int GetIdolMessageOffset(int idol_id)
		{
			int num = 65536;
			return num * (idol_id - 1);
		}
	}
}
