/*
 * Chooses what the boss customer says and which face it shows for each speech event. GetMessageID
 * turns a CustomerSpeakID and its boxed argument into a boss message number, either from a fixed
 * lookup table or by picking at random within a range. GetWords then reads that number's text from
 * the sheet selected by sheetId, and GetFace maps it to a facial expression, defaulting to Normal.
 * Recipe information is ignored.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Restaurant
{
	public class BossCustomerSpeaker : CustomerSpeakerBase
	{
		private enum MessageID
		{
			None = 0,
			Enter1 = 301,
			Enter2 = 302,
			NoSeatsAvailable = 303,
			NoFood = 304,
			StartEating = 305,

			FinishEatingExcellent = 310,
			FinishEatingVeryGood = 311,
			FinishEatingGood = 312,
			FinishEatingAverage = 313,
			FinishEatingPoor = 315,
			FinishEatingBad = 317,
			EatLike1 = 323,
			EatLike2 = 324,
			EatLike3 = 325,
			EatDontLike1 = 326,
			EatDontLike2 = 327,
			EatDontLike3 = 328,
			TiredOfEating1_0 = 331,
			TiredOfEating1_1 = 332,
			TiredOfEating2_0 = 333,
			TiredOfEating2_1 = 334,
			TiredOfEating3_0 = 335,
			Win1 = 318,
			Win2 = 319,
			Lose1 = 320,
			Lose2 = 321,
			LeaveSeat = 322,
			WantToEatMore1 = 306,
			WantToEatMore2 = 307,
			WantToEatMore3 = 308,
			WantToEatMore4 = 309,
		}

		public enum Preference
		{
			Hate,
			DontLike,
			Like,
			Love,
		}

		/// <summary>
		/// Selects the text sheet that GetWords reads boss messages from; it is set once in the
		/// constructor.
		/// </summary>
		private int sheetId;

		public BossCustomerSpeaker(CustomerBase customer, int sheetId) : base(customer)
		{
			this.sheetId = sheetId;
		}

		protected override string Name
		{
			get{ return "Boss"; }
		}

		public static CustomerSpeaker Create(CustomerBase customer, int sheetId)
		{
			return new BossCustomerSpeaker(customer, sheetId);
		}

		/// <summary>
		/// Only the two entry messages and the no-seat and no-food messages have a face here; every
		/// other message falls back to Normal in GetFace.
		/// </summary>
		private static readonly Dictionary<MessageID, Character.Face> faceData =
			new Dictionary<MessageID, Character.Face>
		{
			{MessageID.Enter1, Character.Face.Normal},
			{MessageID.Enter2, Character.Face.Normal},
			{MessageID.NoSeatsAvailable, Character.Face.Shocked},
			{MessageID.NoFood, Character.Face.Angry},
		};

		/// <summary>
		/// param must be a boxed int, or the unboxing throws; 0 gives Enter1 and any other value
		/// gives Enter2.
		/// </summary>
		private MessageID GetEnterMessageID(CustomerSpeakID id, object param)
		{
			if ((int)param == 0)
			{
				return MessageID.Enter1;
			}
			return MessageID.Enter2;
		}

		private static readonly Dictionary<FoodRating, MessageID> finishEatingMessages =
			new Dictionary<FoodRating, MessageID>
		{
			{FoodRating.Bad, MessageID.FinishEatingBad},
			{FoodRating.Poor, MessageID.FinishEatingPoor},
			{FoodRating.Average, MessageID.FinishEatingAverage},
			{FoodRating.Good, MessageID.FinishEatingGood},
			{FoodRating.VeryGood, MessageID.FinishEatingVeryGood},
			{FoodRating.Excellent, MessageID.FinishEatingExcellent},
		};

		/// <summary>
		/// Indexed by attenuation level minus one: level 1 picks between TiredOfEating1_0 and 1_1,
		/// level 2 between 2_0 and 2_1, and level 3 always gives TiredOfEating3_0.
		/// </summary>
		private static readonly MessageID[][] tiredOfEatingMessages = new MessageID[][]
		{
			new MessageID[]
			{
				MessageID.TiredOfEating1_0,
				MessageID.TiredOfEating1_1,
			},
			new MessageID[]
			{
				MessageID.TiredOfEating2_0,
				MessageID.TiredOfEating2_1,
			},
			new MessageID[]
			{
				MessageID.TiredOfEating3_0,
			},
		};

		private MessageID GetTiredOfEatingMessageID(CustomerSpeakID id, object param)
		{
			int attenuationLevel = (int)param;
			// Level 0 or below has no row in the table, so it is logged as an error and yields
			// None.
			if (attenuationLevel > 0)
			{
				return tiredOfEatingMessages[attenuationLevel - 1].RandomElement();
			}

			DebugUtil.LogError("invalid attenuationLevel");
			return MessageID.None;
		}

		private MessageID GetEatMessageID(CustomerSpeakID id, object param)
		{
			int rating = (int)param;
			if (rating > 0)
			{
				// The bounds are the numbers of EatLike1 and EatLike3; a negative rating uses
				// those of EatDontLike1 and EatDontLike3, and a rating of zero gives None.
				return (MessageID)GetRandomMessageID(323, 325);
			}

			if (rating < 0)
			{
				return (MessageID)GetRandomMessageID(326, 328);
			}

			return MessageID.None;
		}

		private static readonly Dictionary<CustomerSpeakID, MessageID> messages =
			new Dictionary<CustomerSpeakID, MessageID>
		{
			{CustomerSpeakID.NoSeatsAvailable, MessageID.NoSeatsAvailable},
			{CustomerSpeakID.NoFood, MessageID.NoFood},
			{CustomerSpeakID.StartEating, MessageID.StartEating},
			{CustomerSpeakID.LeaveSeat, MessageID.LeaveSeat},
		};

		protected override int GetMessageID(CustomerSpeakID id, object param)
		{
			switch (id)
			{
			case CustomerSpeakID.Enter:
				return (int)GetEnterMessageID(id, param);
			case CustomerSpeakID.TiredOfEating:
				return (int)GetTiredOfEatingMessageID(id, param);
			case CustomerSpeakID.Eat:
				return (int)GetEatMessageID(id, param);
			case CustomerSpeakID.FinishEating:
				FoodRating rating = (FoodRating)param;
				return (int)finishEatingMessages[rating];
			case CustomerSpeakID.WantToEatMore:
				int remainedWaitCount = (int)param;
				// Counts up from WantToEatMore1 and stops at WantToEatMore4: a remaining wait
				// count of 0 gives 306, 2 gives 308, and 5 is capped at 309.
				return Mathf.Min(306 + remainedWaitCount, 309);
			case CustomerSpeakID.FinalRating:
				int finalRating = (int)param;
				// Only a final rating of exactly 5 picks one of the Win messages; every other
				// value picks a Lose message.
				if (finalRating == 5)
				{
					return GetRandomMessageID(318, 319);
				}
				return GetRandomMessageID(320, 321);
			default:
				// The remaining events come from the messages table, and an event not listed there
				// returns None (0).
				return (int)(!messages.ContainsKey(id) ? MessageID.None : messages[id]);
			}
		}

		protected override string GetWords(int id)
		{
			return TextResource.GetBossBaloonMessage(sheetId, id);
		}

		protected override Character.Face GetFace(int id)
		{
			MessageID messageId = (MessageID)id;
			return !faceData.ContainsKey(messageId) ? Character.Face.Normal : faceData[messageId];
		}

		public override void SetRecipeInfo(RecipeInfo recipeInfo)
		{
		}
	}
}
