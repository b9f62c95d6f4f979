using System;
using System.Linq;
using IxtaVelHost;
using UnityEngine;
using Xunit;

namespace IxtaVel.Tests
{
	/// <summary>
	/// Layout edit as a player plays it with the host's typed commands from the Restaurant (README,
	/// Jobs), against the server stand-in in-process: pieces picked from the furniture tabs, placed,
	/// turned, moved, stored, bought and saved (PUT_LAYOUT_DATA); and the refusals the edit rests on.
	/// </summary>
	[Collection("Player")]
	public class LayoutJobTests : IDisposable
	{
		readonly Play m_play = new Play();

		public void Dispose()
		{
			m_play.Dispose();
		}

		/// Typed commands, one a line.
		static void Do(params string[] lines)
		{
			foreach (string line in lines) Play.Type(line);
		}

		/// The screen point of a floor cell (x, y), as a player finds it on the map.
		static string Cell(int x, int y)
		{
			Vector3 p = Camera.main.WorldToScreenPoint(new Vector3(y + 0.5f, 0f, x + 0.5f));
			return p.x.ToString("0.0") + " " + p.y.ToString("0.0");
		}

		/// The pieces of a layout as "id@x,y".
		static string[] Pieces(MapSystem.LayoutData layout)
		{
			return layout.Furnitures.Select(f => f.FurnitureID + "@" + f.X + "," + f.Y).ToArray();
		}

		/// The layout the server holds for the player.
		MapSystem.LayoutData ServerLayout()
		{
			return new RestaurantLayoutSaveLoad().RestoreBinaryData(m_play.Server.State.Users[0].Layout);
		}

		/// Into layout edit's furniture tabs, and a piece of a tab placed at a free cell.
		static void Place(string tab, int item, int x, int y)
		{
			Do("tap " + tab, "frames 30", "tap m_prefabItemWithSupportParam(Clone)/BaseInfo/Base" + (item > 1 ? "#" + item : ""), "frames 60",
				"touch " + Cell(x, y), "frames 5", "tap Hit", "frames 30");
		}

		static void ToFurnitureEdit()
		{
			Do("frames 60", "tap BtnLayout");
			// Yes when asked to leave the guests in the shop
			Play.Until(() => Play.Shown("LowerLayoutBasePanel/LowerPanelManager/LytEdit/BtnEditFurniture"), "entered layout edit",
				() => Program.Tap("BtnYes"));
			Do("frames 30", "tap BtnEditFurniture", "frames 60");
		}

		[Fact]
		public void Pieces_placed_and_bought_in_layout_edit_are_saved_on_the_server()
		{
			m_play.ToRestaurant();
			ToFurnitureEdit();
			// the tab strip leaves the restaurant running, so the edit goes on
			Play.Until(() => Play.Shown("LAYOUT_CHAIR") && !RestaurantManager.IsPaused, "shown the furniture tabs, not paused");
			Place("LAYOUT_CHAIR", 1, 1, 1);
			Do("tap BtnRotate", "frames 30");
			Place("LAYOUT_TABLE", 1, 2, 1);
			// a long press on the chair at (3, 3) picks it up, the drag takes it to (6, 1); Store,
			// Undo and Redo each show the bill of the map as it is after the tap
			Do("drag " + Cell(3, 3) + " " + Cell(6, 1) + " 60", "frames 70");
			foreach (string[] tap in new[] { new[] { "BtnStore", "200" }, new[] { "BtnUndo", "300" }, new[] { "BtnRedo", "200" } })
			{
				Do("tap " + tap[0], "frames 30");
				Assert.Contains("\"" + tap[1] + "\"", Play.Shows("FurniturePanel/RichNum"));
			}
			uint rich = global::UserData.GetRich();
			Do("tap LytEditFurnitureExt/BtnOK", "frames 60", "tap BtnYes", "frames 90", "tap BtnYes", "frames 120");
			Assert.Equal(rich - 200, global::UserData.GetRich());	// the second table; the chair stored
			Do("tap BtnLargeOK", "frames 60");
			Assert.False(Play.Shown("LytDragPanel"), "the piece's panel stayed");
			string[] saved = Pieces(ServerLayout());
			Assert.Contains("4@2,1", saved);
			Assert.Contains("5@1,1", saved);
			Assert.DoesNotContain("5@3,3", saved);

			// the floor extended by a row and bought, then one chair more: its bill is the chair's
			// alone, as the new row's floor and wall are the default ones
			Do("tap BtnEditFloor", "frames 30", "tap BtnExtendX", "frames 30", "tap LytEditFloor/BtnOK", "frames 60",
				"tap BtnYes", "frames 90", "tap BtnYes", "frames 120", "tap BtnLargeOK", "frames 60", "tap BtnEditFurniture", "frames 60");
			Assert.Equal(2, m_play.Server.State.Users[0].ExpansionLevel);
			Place("LAYOUT_CHAIR", 1, 6, 6);
			Assert.Contains("\"100\"", Play.Shows("FurniturePanel/RichNum"));
			rich = global::UserData.GetRich();
			Do("tap LytEditFurnitureExt/BtnOK", "frames 60", "tap BtnYes", "frames 90", "tap BtnYes", "frames 120");
			Assert.Equal(rich - 100, global::UserData.GetRich());
		}

		/// From the Restaurant, layout edit: the table moved beside the cell in front of the door (3, 0)
		/// and a chair to its inner side, a chair bought onto it (the only seat, where a guest comes
		/// in) and, when the line is closed, one for its last free side; saved, back in the Restaurant.
		void SeatInFrontOfTheDoor(bool lineClosed)
		{
			m_play.ToRestaurant();
			ToFurnitureEdit();
			Do("drag " + Cell(4, 3) + " " + Cell(4, 0) + " 60", "frames 70", "drag " + Cell(3, 3) + " " + Cell(3, 1) + " 60", "frames 70");
			if (lineClosed) Place("LAYOUT_CHAIR", 1, 2, 0);
			Place("LAYOUT_CHAIR", 1, 3, 0);
			Do("tap LytEditFurnitureExt/BtnOK", "frames 60", "tap BtnYes", "frames 90", "tap BtnYes", "frames 120", "tap BtnLargeOK", "frames 60",
				"tap LytEdit/BtnReturn", "frames 60");
			Assert.Contains("5@3,0", Pieces(ServerLayout()));
		}

		static Restaurant.Customer[] Guests()
		{
			return GameObject.Find("Characters").GetComponentsInChildren<Restaurant.Customer>();
		}

		[Fact]
		public void An_idol_who_sat_in_front_of_the_door_leaves_the_seat_to_the_guests_after_her()
		{
			SeatInFrontOfTheDoor(false);
			// an idol comes in onto the seat, waits in line beside it, sits and goes out
			bool came = false, sat = false;
			Play.Until(() => (came |= Guests().OfType<Restaurant.FreeActionCustomer>().Any())
				&& (sat |= Guests().OfType<Restaurant.FreeActionCustomer>().Any(c => c.IsSitting)) && Guests().Length == 0,
				"an idol came, sat and went", () => Program.Tap("BtnLargeOK"));
			Play.Until(() => Guests().Any(c => c.IsSitting), "a guest sat down after the idol", () => Program.Tap("BtnLargeOK"));
		}

		[Fact]
		public void An_idol_with_no_place_to_wait_in_line_leaves_the_seat_to_the_guests_after_her()
		{
			SeatInFrontOfTheDoor(true);
			// an idol comes in onto the seat, finds none to walk to nor a place in line and goes out
			bool came = false;
			Play.Until(() => (came |= Guests().OfType<Restaurant.FreeActionCustomer>().Any()) && Guests().Length == 0, "an idol came and went",
				() => Program.Tap("BtnLargeOK"));
			Play.Until(() => Guests().Any(c => c.IsSitting), "a guest sat down after the idol", () => Program.Tap("BtnLargeOK"));
		}

		[Fact]
		public void A_layout_saved_into_a_slot_under_a_name_loads_back_and_a_locked_slot_opens()
		{
			m_play.ToRestaurant();
			var user = m_play.Server.State.Users[0];
			Do("frames 60", "tap BtnLayout");
			Play.Until(() => Play.Shown("LytEdit/BtnEditFurniture"), "entered layout edit", () => Program.Tap("BtnYes"));

			// slot 1 under a name: an empty name is refused, "n1" is saved
			Do("frames 30", "tap BtnStartLayoutSave", "frames 30");
			Assert.Equal("no control at GuidLayoutSaveCurrentPanel", Program.Tap("GuidLayoutSaveCurrentPanel"));	// the screen's guide is no button
			Do("tap BtnLayout1", "frames 30", "tap BtnSaveLayout");
			Play.Until(() => Play.Shown("EDITOR(Clone)"), "asked the slot's name");
			Do("type EDITOR(Clone)", "tap BtnYes", "frames 60");
			Assert.Empty(user.Slots);
			Play.Until(() => Play.Shown("EDITOR(Clone)"), "asked the name again", () => Program.Tap("BtnLargeOK"));
			Do("type EDITOR(Clone) n1", "tap BtnYes");
			Play.Until(() => { lock (m_play.Server.State) return user.Slots.ContainsKey(0); }, "saved slot 1", () => Program.Tap("BtnLargeOK"));
			Assert.Equal("n1", user.Slots[0].Name);

			// loaded back: the map takes slot 1's pieces and the server stores them as the layout
			byte[] before = user.Layout;
			Play.Until(() => Play.Shown("DLG_BUTTON(Clone)/BtnLargeOK"), "told it is saved");
			Do("tap BtnLargeOK", "frames 30", "tap BtnStartLayoutLoad", "frames 30", "tap BtnLayoutLoad1", "frames 30", "tap BtnLoadLayout", "frames 30");
			Play.Until(() => user.Layout != before, "loaded slot 1", () => { Program.Tap("BtnYes"); Program.Tap("BtnLargeOK"); });
			Assert.Equal(Pieces(new RestaurantLayoutSaveLoad().RestoreBinaryData(user.Slots[0].Layout)), Pieces(ServerLayout()));

			// the locked slot 2 opens
			Play.Until(() => Play.Shown("LytEdit/BtnStartLayoutSave") && !Play.Shown("BtnLargeOK"), "back in layout edit", () => Program.Tap("BtnLargeOK"));
			Do("tap BtnStartLayoutSave", "frames 30", "tap BtnLayoutLocked2", "frames 30");
			Play.Until(() => user.SlotsUnlocked == 2, "opened slot 2", () => { Program.Tap("BtnYes"); Program.Tap("BtnLargeOK"); });

			// back in the Restaurant the save screens' guides and fade are gone
			Play.Until(() => Play.Shown("BtnLayout2") && !Play.Shown("BtnLargeOK"), "shown slot 2 open", () => Program.Tap("BtnLargeOK"));
			Play.TapWhenShown("LytEditLayoutSaveLoad/BtnCancel");
			Play.TapWhenShown("LytEdit/BtnReturn");
			Play.Until(() => Play.Shown("MainButton/BtnLayout"), "left the layout edit");
			Assert.False(Play.Dumped("Header/UpperPanel").Contains("GuidLayout") || Play.Shown("m_prefabFade(Clone)"), "the save screens' guides stayed");
		}

		[Fact]
		public void A_piece_dropped_on_another_a_floor_at_its_smallest_and_a_piece_beyond_the_money_are_refused()
		{
			m_play.ToRestaurant();
			ToFurnitureEdit();
			// the table dragged onto the chair at (3, 3) goes back to its cell, where it is saved
			Do("drag " + Cell(4, 3) + " " + Cell(3, 3) + " 60", "frames 70", "tap LytEditFurnitureExt/BtnOK", "frames 60");
			Assert.Contains("\"2097218\"", Play.Dumped("CustomDialogView"));	// the layout's warning
			Do("tap BtnYes", "frames 90");
			Assert.Contains("4@4,3", Pieces(ServerLayout()));
			Assert.DoesNotContain("4@3,3", Pieces(ServerLayout()));

			// the table of 5000 rich: its purchase is refused with the game's dialog, nothing bought
			uint rich = global::UserData.GetRich();
			Do("tap BtnEditFurniture", "frames 60");
			Place("LAYOUT_TABLE", 2, 6, 1);
			Do("tap LytEditFurnitureExt/BtnOK", "frames 60");
			Assert.Contains("\"2097218\"", Play.Dumped("CustomDialogView"));
			Do("tap BtnYes");
			Play.Until(() => Play.Dumped("CustomDialogView").Contains("\"2162690\""), "refused for too little money");
			Do("tap BtnLargeOK", "frames 30");
			Assert.Equal(rich, global::UserData.GetRich());
			Assert.False(m_play.Server.State.Users[0].Furniture.ContainsKey(10));
			Do("tap LytEditFurnitureExt/BtnCancel", "frames 30", "tap BtnYes", "frames 90");

			// the floor of the default layout is the smallest: the second shrink is refused, so the
			// floor is as it was and nothing is saved
			Do("tap BtnEditFloor", "frames 30", "tap BtnExtendX", "frames 30", "tap BtnShrinkX", "frames 30", "tap BtnShrinkX", "frames 30",
				"tap LytEditFloor/BtnOK", "frames 60");
			Assert.Contains("\"2097218\"", Play.Dumped("CustomDialogView"));
			Do("tap BtnYes", "frames 60");
			Assert.Equal(8, ServerLayout().NumGridsX);
			Assert.Equal(8, ServerLayout().NumGridsY);
		}
	}
}
