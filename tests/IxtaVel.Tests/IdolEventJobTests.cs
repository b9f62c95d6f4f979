using System;
using System.Linq;
using IxtaVelHost;
using UnityEngine;
using Xunit;

namespace IxtaVel.Tests
{
	/// <summary>
	/// Idols' support points, their events and the event scenario, and skinship, played from the
	/// Restaurant with the host's typed commands against the server stand-in.
	/// </summary>
	[Collection("Player")]
	public class IdolEventJobTests
	{
		const string Support = "IdolSupportPointPanel/Panel/";
		const string Album = "ALBUM(Clone)/m_prefabTabMenu(Clone)/m_scrollList/Mover/m_prefabIdolItem(Clone)";
		const string Events = "EVENTS_V2(Clone)/AnchorTabMenu/m_prefabTabMenu(Clone)/m_scrollList/Mover/";

		/// A touch typed at the object's place on the screen (none while no camera shows it).
		static void Touch(Vector3 world)
		{
			if (Camera.main == null) return;
			Vector3 p = Camera.main.WorldToScreenPoint(world);
			Play.Type("touch " + p.x + " " + p.y);
		}

		static void ToRestaurant(Play play)
		{
			play.ToRestaurant();
			// the dialogs that follow the news
			Play.Until(() => !Play.Shown("BtnLargeOK"), "closed the dialogs", () => Program.Tap("BtnLargeOK"));
		}

		[Fact]
		public void Support_points_open_an_event_that_the_album_plays_to_its_end_and_marks_read()
		{
			using (var play = new Play())
			{
				ToRestaurant(play);

				// The layout's tables and chairs give idol 1 ten points: her first event opens.
				Play.Until(() => Play.Shown("LytEdit/BtnReturn"), "opened the layout edit", () => Program.Tap("MainButton/BtnLayout"));
				Program.Frames(2);	// the points panel, brought in with the edit, counts them from its first frame
				Assert.EndsWith("\"10\"", Play.Shows(Support + "m_points[0]"));
				Play.Tap(Support + "BtnDetail");
				Play.TapWhenShown("MenuIdolSupportPointDetailView(Clone)/TabMenu/MenuCloseBtn");
				Play.TapWhenShown("LytEdit/BtnReturn");
				// back in the Restaurant the edit's panels are gone: their buttons take no tap
				Play.Until(() => Play.Shown("MainButton/BtnLayout"), "left the layout edit");
				Program.Frames(30);
				Assert.False(Play.Shown(Support + "BtnDetail") || Play.Shown("LytEdit/BtnEditFurniture"), "the layout edit's panels stayed");

				// The heroine walks about: touched where she stands until the album opens.
				Play.Until(() => Play.Shown(Album), "opened the album", () => Touch(GameObject.Find("Characters/Heroine").transform.position));
				Assert.EndsWith("\"1/3\"", Play.Shows(Album + "/IdolInfo/EventProgress"));
				Play.Tap(Album);
				Play.Until(() => Play.Shown(Events + "m_prefabEventItem(Clone)#2"), "listed her events");

				// Her second event needs 30 points: locked, it starts nothing.
				Play.Tap(Events + "m_prefabEventItem(Clone)#2");
				Program.Frames(60);
				Assert.Equal("Restaurant", Application.loadedLevelName);

				Play.Tap(Events + "m_prefabEventItem(Clone)");
				Play.Until(() => Application.loadedLevelName == "ScriptSequence", "started her event");
				Play.Until(() => Play.Shown(Events + "m_prefabEventItem(Clone)/NewIcon"), "back in her events", () => Play.Type("touch 320 40"));
				Assert.Contains(11, play.Server.State.Users.Single().ReadEvents);
				Assert.Equal(Vector3.zero, Program.Find(Events + "m_prefabEventItem(Clone)/NewIcon").transform.localScale);
			}
		}

		/// An idol come for a skinship is touched, then in the skinship each field that lights up
		/// is touched (or none is); elsewhere a touch goes past the opening and the talk window.
		/// The result the server took for her.
		static int[] Skinship(bool touchFields)
		{
			using (var play = new Play())
			{
				ToRestaurant(play);
				Restaurant.CustomerBase idol = null;
				// (the dialogs the theme event brings up meanwhile are closed)
				Play.Until(() => (idol = IdolWithSkinship()) != null, "an idol came for a skinship", () => Program.Tap("BtnLargeOK"));
				int cid = idol.CustomerInfo.idolId;
				Play.Until(() => Application.loadedLevelName == "ScriptSequence", "started the skinship", () => Touch(idol.transform.position));

				Play.Until(() => Application.loadedLevelName == "Restaurant", "went back to the restaurant", () => {
					TouchField[] fields = Fields();
					TouchField lit = fields == null ? null : fields.FirstOrDefault(f => f.IsActive);
					if (fields == null) Play.Type("touch 320 40");
					else if (lit != null && touchFields) Touch(lit.Mark.transform.position);
				});
				Play.Until(() => play.Server.State.Users.Single().SkinshipResults.Count > 0, "sent the result");
				int[] result = play.Server.State.Users.Single().SkinshipResults.Single();
				Assert.Equal(cid, result[0]);
				return result;
			}
		}

		static Restaurant.CustomerBase IdolWithSkinship()
		{
			GameObject guests = GameObject.Find("Characters");
			return guests == null ? null : guests.GetComponentsInChildren<Restaurant.CustomerBase>().FirstOrDefault(c => c.CustomerInfo != null
				&& c.CustomerInfo.idolId > 0 && c.CustomerInfo.pop_icon && c.CustomerInfo.eventId == -1);
		}

		static TouchField[] Fields()
		{
			ScenarioCore core = ScenarioCore.GetInstance();
			SkinshipBackstage backstage = core == null || !core.IsRegistered(SkinshipCore.SCENARIO_WORKER_KEY) ? null : SkinshipCore.GetRegisteredInstance().Backstage;
			return backstage == null ? null : backstage.TouchFields;
		}

		[Fact]
		public void Touching_an_idol_come_for_a_skinship_and_her_lit_fields_sends_the_best_result()
		{
			Assert.Equal(3, Skinship(true)[1]);		// heaven
		}

		[Fact]
		public void A_skinship_without_touches_ends_after_its_normal_stage_with_the_lowest_result()
		{
			Assert.Equal(1, Skinship(false)[1]);
		}
	}
}
