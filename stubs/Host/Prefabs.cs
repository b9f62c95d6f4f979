// Stands in for what the game's missing prefabs held where a blank placeholder cannot guess it
// (UnityEngine.Player.PlaceholderScripts, PlaceholderArrays), as the code that uses them expects:
// - a panel that a view takes as a MonoBehaviour (MenuPlusPassView's PlusPassWindow/Editor,
//   MenuFriendCodeView's Invite*, MenuRegistrationCode's Input) held EZ GUI's UIPanel;
// - a list row that a menu takes as an IUIListObject held a UIListItemContainer, as
//   UIScrollList.AddItem makes of a blank row;
// - a serialized array that a script indexes held as many slots as the script uses;
// - the stage result title's sprites (ModDialogTitle StageResult/Success, Failure) held their
//   art's size, which the dialog takes as its title's (a blank texture's 64x64).
using UnityEngine;

namespace IxtaVelHost
{
	public static class Prefabs
	{
		public static void Register()
		{
			Player.PlaceholderScripts[typeof(MonoBehaviour)] = typeof(UIPanel);
			Player.PlaceholderScripts[typeof(IUIListObject)] = typeof(UIListItemContainer);
			Player.PlaceholderArrays["MenuFusionSelectAddView.m_add_recipes_anchors"] = 4;	// ADDITIONAL_RECIPE_MAX_NUM
			Player.PlaceholderArrays["IdolSupportPointPanel.m_points"] = 6;	// the six idols' points
			Player.Placed += c => {
				SimpleSprite sprite = c as SimpleSprite;
				if (sprite != null && sprite.transform.parent != null && sprite.transform.parent.name == "StageResult")
					sprite.width = sprite.height = 64f;
			};
		}
	}
}
