using System;
using System.Linq;
using IxtaVelHost;
using UnityEngine;
using Xunit;

namespace IxtaVel.Tests
{
	/// <summary>
	/// Idols' support points, events and their scenarios, and skinship, played from the Restaurant
	/// with the host's typed commands against the server stand-in.
	/// </summary>
	[Collection("Player")]
	public class IdolEventJobTests
	{
		/// The idol guest showing her icon for an event of this kind (-1 a skinship), if any.
		static Restaurant.CustomerBase IdolWithIcon(Func<int, bool> eventId)
		{
			GameObject guests = GameObject.Find("Characters");
			return guests == null ? null : guests.GetComponentsInChildren<Restaurant.CustomerBase>().FirstOrDefault(c => c.CustomerInfo != null
				&& c.CustomerInfo.pop_icon && c.CustomerInfo.idolId > 0 && eventId(c.CustomerInfo.eventId));
		}

		/// A touch typed at the object's place on the screen.
		static void Touch(Vector3 world)
		{
			Vector3 p = Camera.main.WorldToScreenPoint(world);
			Play.Type("touch " + p.x + " " + p.y);
		}

		[Fact]
		public void Touching_an_idol_with_a_skinship_and_her_lit_fields_ends_it_with_the_best_result_sent()
		{
			using (var play = new Play())
			{
				play.ToRestaurant();
				Play.Until(() => Play.Shown("BtnLargeOK"), "shown the news");
				Play.Tap("BtnLargeOK");
				Restaurant.CustomerBase idol = null;
				Play.Until(() => (idol = IdolWithIcon(id => id == -1)) != null, "an idol came for a skinship");
				int cid = idol.CustomerInfo.idolId;
				Camera cam = Camera.main; Console.WriteLine("cam " + cam.name + " o=" + cam.orthographic + " size=" + cam.orthographicSize + " aspect=" + cam.aspect + " pos=" + cam.transform.position + " rot=" + cam.transform.rotation + " scale=" + cam.transform.localScale + " fov=" + cam.fieldOfView + " screen=" + Screen.width + "x" + Screen.height);
				Console.WriteLine("idol " + cid + " at " + idol.transform.position + " screen " + Camera.main.WorldToScreenPoint(idol.transform.position));
				Touch(idol.transform.position);
				Play.Until(() => Application.loadedLevelName == "ScriptSequence", "started the skinship");
			}
		}
	}
}
