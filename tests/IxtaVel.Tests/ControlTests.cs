using System;
using System.Linq;
using IxtaVelHost;
using UnityEngine;
using Xunit;

namespace IxtaVel.Tests
{
	/// <summary>
	/// The Restaurant's controls as a user plays them with the host's commands: screen touches on
	/// the map through the scene camera, a long press in layout edit and list rows.
	/// </summary>
	[Collection("Player")]
	public class ControlTests : IDisposable
	{
		readonly Play m_play = new Play();

		public ControlTests()
		{
			m_play.ToRestaurant();
			Play.Until(() => Play.Shown("Map/ModelFurniture") && !Play.Shown("BtnLargeOK"), "the map is laid out");
		}

		public void Dispose()
		{
			m_play.Dispose();
		}

		/// The screen point (pixels) of the object whose name starts so, moved by offset in the world.
		static string At(string root, string name, Vector3 offset)
		{
			Transform t = GameObject.Find(root).GetComponentsInChildren<Transform>().First(c => c.name.StartsWith(name));
			Vector3 p = Camera.main.WorldToScreenPoint(t.position + offset);
			return (int)p.x + " " + (int)p.y;
		}

		/// From a furniture's corner to the middle of its first cell.
		static readonly Vector3 Cell = new Vector3(0.5f, 0f, 0.5f);

		/// A touch while the server is being asked (its access mark shown) is not taken: waits.
		static void Idle()
		{
			Play.Until(() => !Play.Shown("AccessIcon(Clone)"), "the server answered");
		}

		static bool Picked()
		{
			return Player.Roots.Any(r => r.GetComponentsInChildren<MovingModelFurniture>().Length > 0);
		}

		[Fact]
		public void A_touch_picks_what_is_under_it_the_kitchen_opens_the_recipes_the_butler_the_quests()
		{
			Idle();
			Play.Type("touch " + At("Map", "shop_kitchen", Cell));
			Play.Until(() => Play.Shown("MY_RECIPE(Clone)"), "opened the recipe menu");
			Assert.False(Play.Shown("QUESTS(Clone)"));
			Play.Tap("MY_RECIPE(Clone)/AnchorTabMenu/m_prefabTabMenu(Clone)/root/MENU_BUTTON(Clone)/BtnClose");
			Play.Until(() => !Play.Shown("MY_RECIPE(Clone)"), "closed the recipe menu");
			Idle();
			Play.Type("touch " + At("Characters", "Butler", Vector3.up));
			Play.Until(() => Play.Shown("QUESTS(Clone)"), "opened the quests");
			Assert.False(Play.Shown("MY_RECIPE(Clone)"));

			// a quest row reacts to a tap on the row: its details open
			Play.Until(() => Play.Shown("m_prefabQuestItem(Clone)"), "listed the quests");
			Play.Type("tap m_prefabQuestItem(Clone)");
			Play.Until(() => Play.Shown("QuestPopDialogView/MenuQuestDetailsView(Clone)"), "opened the quest's details");

			// the quest list closed, the main buttons are back
			Play.Until(() => !Play.Shown("QuestPopDialogView/MenuQuestDetailsView(Clone)"), "closed the quest's details",
				() => Program.Tap("QuestPopDialogView/MenuQuestDetailsView(Clone)/BtnClose"));
			Play.Type("tap QUESTS(Clone)/AnchorTabMenu/m_prefabTabMenu(Clone)/root/MENU_BUTTON(Clone)/BtnClose");
			Play.Until(() => Play.Shown("BtnMenu"), "the main buttons back");
			Play.Until(() => Play.Shown("BarQuest"), "opened the main menu", () => Program.Tap("BtnMenu"));
		}

		[Fact]
		public void In_layout_edit_a_long_press_picks_up_placed_furniture_and_on_the_bare_floor_nothing()
		{
			Play.Type("tap BtnLayout");
			Program.Frames(90);
			Play.Type("tap LytEdit/BtnEditFurniture");
			Program.Frames(90);

			Idle();
			Play.Type("hold " + At("Map", "Floor", new Vector3(1.5f, 0f, 1.5f)) + " 10");
			Program.Frames(20);
			Assert.False(Picked(), "picked up furniture from the bare floor");

			Play.Type("hold " + At("Map", "shop_table", Cell) + " 10");
			Play.Until(Picked, "picked up the table");
		}
	}
}
