/*
 * Maps a customer speech event to a message ID through subclass hooks, then shows that message's
 * words and face through the customer.
 */
using UnityEngine;

namespace Restaurant {
	public abstract class CustomerSpeakerBase : CustomerSpeaker {

		protected CustomerBase customer;

		protected abstract int GetMessageID(CustomerSpeakID id, object param);
		protected abstract string GetWords(int messageId);
		protected abstract Character.Face GetFace(int messageId);
		protected abstract string Name { get; }

		protected CustomerSpeakerBase(CustomerBase customer) {
			this.customer = customer;
		}

		public virtual void SetRecipeInfo(RecipeInfo recipeInfo) { }

		private bool Speak(int id)
		{
			// Message ID 0 means nothing to say, so nothing is shown and false is returned.
			if (id == 0) 
				return false;

			string words = GetWords(id);
			DebugUtil.Log(Name + " said " + words);
			customer.PopTextWithFace(words, GetFace(id));
			return true;
		}

		public bool Speak(CustomerSpeakID id)
		{
			return Speak(GetMessageID(id, null));
		}

		public string GetWords(CustomerSpeakID id, object param)
		{
			return GetWords(GetMessageID(id, param));
		}

		protected static int GetRandomMessageID(int first, int last) {
			// Unity's integer Range excludes its upper bound, so the +1 makes last reachable: (3,
			// 5) yields 3, 4 or 5.
			return Random.Range(first, last + 1);
		}
	}
}
