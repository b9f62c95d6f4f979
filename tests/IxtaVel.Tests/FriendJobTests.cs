using System.Linq;
using IxtaVelHost;
using UnityEngine;
using Xunit;

namespace IxtaVel.Tests
{
	/// <summary>
	/// Friends and visiting at the host, against one server that holds a second player B (as B's
	/// own device leaves B there: a layout, and a friend request to A): A finds B's request under
	/// Receive in the friend menu, approves it, visits B's restaurant (B's layout comes from the
	/// server, A's footprint stays with B), returns home, finds B in the ranking, and after the
	/// ranking and the footprints the friend menu opens again on its friend tab.
	/// </summary>
	[Collection("Player")]
	public class FriendJobTests
	{
		static void Step(string tap, int frames = 30)
		{
			Play.Tap(tap);
			Program.Frames(frames);
			Assert.True(Player.LastException == null, tap + ": " + Player.LastException);
		}

		/// Taps a HUD button until what it opens shows; a dialog that came up on its own (a
		/// reward) is closed first, as a player does.
		static void Open(string tap, System.Func<bool> shown, string what)
		{
			Play.Until(shown, what, () => { Program.Tap("BtnLargeOK"); Program.Tap(tap); });
		}

		[Fact]
		public void A_friend_request_is_approved_and_the_friend_s_restaurant_visited()
		{
			using (var a = new Play())
			{
				a.ToRestaurant();
				var state = a.Server.State;
				var playerA = state.Users.Single();
				var playerB = state.CreateUser();
				playerB.Created = true;
				playerB.Name = "PB";
				playerB.Layout = playerA.Layout;
				playerB.Entries.Add(playerA.Uid);
				// A finds B under Receive and approves
				Open("BtnMenu", () => Play.Shown("BarFriend"), "opened the main menu");
				Step("BarFriend");
				Step("BtnFriend");
				Step("PLAYER_RECEIVE");
				Play.Until(() => Play.Dumped("PLAYER(Clone)/m_prefabTabMenu(Clone)/m_scrollList").Contains("\"PB\""), "listed B's request");
				Step("m_prefabPlayerItem(Clone)");
				Step("TEXT_BUTTON(Clone)#2");
				Step("BtnYes", 90);
				Assert.Contains(playerB.Uid, playerA.Friends);
				Assert.Contains(playerA.Uid, playerB.Friends);
				Step("BtnLargeOK");
				Step("PLAYER_FRIEND");
				Play.Until(() => Play.Dumped("PLAYER(Clone)/m_prefabTabMenu(Clone)/m_scrollList").Contains("\"PB\""), "listed B as a friend");
				Step("PLAYER(Clone)/m_prefabTabMenu(Clone)/MenuCloseBtn");
				Step("MAIN(Clone)/MainPanel/BarManager/BtnClose");

				// A visits B: B's layout is asked for, A's footprint stays with B, B's chef waits
				Open("BtnVisit", () => Play.Dumped("PLAYER(Clone)/m_prefabTabMenu(Clone)/m_scrollList").Contains("\"PB\""), "listed B to visit");
				Step("m_prefabPlayerItem(Clone)");
				Play.Until(() => Play.Shown("Characters/Player") && Play.Shown("VisitFriendEntryPanel/BtnEntry"), "arrived at B's restaurant");
				Assert.Equal(new[] { playerA.Uid }, playerB.Footprints);
				Step("VisitFriendEntryPanel/BtnReturn");
				Play.Until(() => Play.Shown("LowerPanelManager/MainButton/BtnVisit"), "came home");

				// the ranking lists B
				Open("BtnVisit", () => Play.Shown("PLAYER_VISIT_RANKER"), "opened the visit list");
				Step("PLAYER_VISIT_RANKER");
				Play.Until(() => Play.Dumped("PLAYER(Clone)/m_prefabTabMenu(Clone)/m_scrollList").Contains("\"PB\""), "ranked B");

				// after the ranking and the footprints, the friend menu opens again on its friend tab
				Step("PLAYER(Clone)/m_prefabTabMenu(Clone)/MenuCloseBtn");
				Open("BtnMenu", () => Play.Shown("BarFriend"), "opened the main menu");
				Step("BarFriend");
				Step("BtnTrack", 300);
				Step("PLAYER(Clone)/m_prefabTabMenu(Clone)/MenuCloseBtn");
				Step("BarFriend");
				Step("BtnFriend");
				Play.Until(() => Play.Dumped("PLAYER(Clone)/m_prefabTabMenu(Clone)/m_scrollList").Contains("\"PB\""), "listed B as a friend again");
				Assert.EndsWith("[UIPanelTab] on", Play.Shows("PLAYER_FRIEND"));
			}
		}
	}
}
