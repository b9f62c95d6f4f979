/*
 * Chooses what an ordinary customer says when seats run out, when it wants more food, or when it
 * takes a bite, with the text fetched by message number from the shared text resource.
 * GetMessageID picks the number, choosing at random inside a range where there are variants.
 * GetWords and GetFace then turn that number into text and an expression.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Restaurant
{
	public class OrdinaryCustomerSpeaker : CustomerSpeakerBase
	{
		private enum MessageID : uint
		{
			None = 0U,
			NoSeatsAvailable1 = 6750209U,
			NoSeatsAvailable2 = 6750210U,
			NoSeatsAvailable3 = 6750211U,
			WantToEatMore1 = 6750212U,
			WantToEatMore2 = 6750213U,
			WantToEatMore3 = 6750214U,
			EatLike1 = 6750215U,
			EatLike2 = 6750216U,
			EatLike3 = 6750217U,
			EatDontLike1 = 6750218U,
			EatDontLike2 = 6750219U,
			EatDontLike3 = 6750220U,
			EatLikeButBad = 6750222U,
			EatDontLikeButGood = 6750221U,
		}

		/// <summary>
		/// This is the argument for the Eat event: the sign of preference selects liked or disliked
		/// lines, and rating can override that choice.
		/// </summary>
		public class PreferenceParam
		{
			public int preference;
			public FoodRating rating;
		}

		private OrdinaryCustomerSpeaker(CustomerBase customer) : base(customer)
		{
		}

		protected override string Name
		{
			get{ return "Customer"; }
		}

		public static CustomerSpeaker Create(CustomerBase customer)
		{
			return new OrdinaryCustomerSpeaker(customer);
		}

		private static readonly Dictionary<MessageID, Character.Face> faceData =
			new Dictionary<MessageID, Character.Face>
		{
			{MessageID.NoSeatsAvailable1, Character.Face.Shocked},
			{MessageID.NoSeatsAvailable2, Character.Face.Shocked},
			{MessageID.NoSeatsAvailable3, Character.Face.Shocked},
			{MessageID.WantToEatMore1, Character.Face.Smile},
			{MessageID.WantToEatMore2, Character.Face.Smile},
			{MessageID.WantToEatMore3, Character.Face.Smile},
		};

		private MessageID GetEatMessageID(CustomerSpeakID id, object param)
		{
			PreferenceParam prefparam = (PreferenceParam)param;
			if (prefparam.preference > 0)
			{
				// A liked dish whose rating has an underlying value of 2 or lower gets the single
				// EatLikeButBad line; a disliked dish rated 4 or higher gets EatDontLikeButGood.
				// Otherwise one of three variants is picked.
				if ((int)prefparam.rating <= 2)
				{
					return MessageID.EatLikeButBad;
				}
				return (MessageID)GetRandomMessageID(6750215, 6750217);
			}

			if (prefparam.preference < 0)
			{
				if ((int)prefparam.rating >= 4)
				{
					return MessageID.EatDontLikeButGood;
				}
				return (MessageID)GetRandomMessageID(6750218, 6750220);
			}

			return MessageID.None;
		}

		protected override int GetMessageID(CustomerSpeakID id, object param)
		{
			switch (id)
			{
			case CustomerSpeakID.NoSeatsAvailable:
				return GetRandomMessageID(6750209, 6750211);
			case CustomerSpeakID.WantToEatMore:
				return GetRandomMessageID(6750212, 6750214);
			case CustomerSpeakID.Eat:
				return (int)GetEatMessageID(id, param);
			default:
				// Events other than these three have no line and return 0, which GetWords turns
				// into an empty string without a text lookup.
				return 0;
			}
		}

		protected override string GetWords(int id)
		{
			if (id == 0)
			{
				return string.Empty;
			}

			return TextResource.GetText((uint)id);
		}

		protected override Character.Face GetFace(int id)
		{
			// Only the three NoSeatsAvailable and three WantToEatMore messages have entries in
			// faceData.
			return faceData[(MessageID)id];
		}
	}
}
