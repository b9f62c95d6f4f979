using System;
using System.IO;
using System.Linq;
using IxtaVelHost;
using UnityEngine;
using Xunit;

namespace IxtaVel.Tests
{
	/// <summary>
	/// A player at the host (stubs/Host) as the README's start makes one: the server stand-in
	/// in-process on 127.0.0.1, a fresh save folder, the host's scene table, and the host's own
	/// typed commands (tap, type, touch, frames) to reach each job from the Restaurant.
	/// </summary>
	public sealed class Play : IDisposable
	{
		public readonly IxtaVelServer.Program Server;
		readonly string m_data = Path.Combine(Path.GetTempPath(), "ixtavel-play-" + Guid.NewGuid().ToString("N"));

		public Play(IxtaVelServer.Program server = null)
		{
			Reset();
			Server = server ?? LocalServer.Start();
			Environment.SetEnvironmentVariable("IXTAVEL_DATA_DIR", m_data);
			Scenes.Register();
		}

		public void Dispose()
		{
			Reset();
			Server.Stop();
			Environment.SetEnvironmentVariable("IXTAVEL_DATA_DIR", null);
			try { Directory.Delete(m_data, true); } catch (IOException) { }
			try { Directory.Delete(m_data + "-new", true); } catch (IOException) { }
		}

		/// Player.Reset once the game's one request queue is idle: a reply's handler runs on its
		/// request's thread, and one that finds its scene gone throws there and holds the queue, so the
		/// next scene's requests would wait behind it.
		public static void Reset()
		{
			for (var clock = System.Diagnostics.Stopwatch.StartNew(); HttpRequestManager.IsBusy() && clock.Elapsed.TotalSeconds < 10; )
				System.Threading.Thread.Sleep(10);
			Player.Reset();
		}

		/// The host quit and started again against the same server on a new save folder (another
		/// device): Boot up to the title.
		public void StartOnNewDevice()
		{
			Reset();
			Environment.SetEnvironmentVariable("IXTAVEL_DATA_DIR", m_data + "-new");
			Scenes.Register();
			Player.LoadScene("Boot");
			Until(() => Application.loadedLevelName == "Title", "reached the title");
		}

		/// The host quit and started again on the same save folder, a new process (no user data
		/// held but what the folder keeps): Boot up to the title.
		public void StartAgain()
		{
			Reset();
			Scenes.Register();
			ToTitle();
		}

		/// Runs frames until the condition holds, doing the step (a tap) every second of game time.
		public static void Until(Func<bool> done, string what, Action step = null)
		{
			for (int i = 0; i < 9000 && !done(); i++)
			{
				if (step != null && i % 30 == 29) step();
				Program.Frames(1);
				Assert.True(Player.LastException == null, what + ": " + Player.LastException);
			}
			Assert.True(done(), "never " + what + " (scene " + Application.loadedLevelName + ")");
		}

		public static bool Shown(string path)
		{
			return Program.Find(path) != null;
		}

		/// The line dump prints for the object at the path: its controls and shown texts.
		public static string Shows(string path)
		{
			return Program.Dump(path).First();
		}

		/// The number shown by the object at the path.
		public static long Number(string path)
		{
			return long.Parse(Shows(path).Split('"')[1]);
		}

		/// No guest in the Restaurant is eating a dish (one taken that is not paid for yet).
		public static bool NoneEating()
		{
			return GameObject.Find("Characters").GetComponentsInChildren<Restaurant.Customer>().All(c => c.FoodCurrentlyEating == null);
		}

		/// All that dump prints under the path (the object and what is in it).
		public static string Dumped(string path)
		{
			return string.Join("\n", Program.Dump(path));
		}

		/// A typed host command, as a user types it.
		public static void Type(string line)
		{
			Assert.True(Program.Command(line), line);
			Assert.True(Player.LastException == null, line + ": " + Player.LastException);
		}

		public static void Tap(string path)
		{
			Assert.Null(Program.Tap(path));
		}

		/// Taps the control once it is shown and its screen has had a frame to settle; its method
		/// runs on the next frame.
		public static void TapWhenShown(string path)
		{
			Until(() => Shown(path), "shown " + path);
			Program.Frames(2);
			Tap(path);
			Program.Frames(2);
		}

		/// The main menu from the running restaurant (a dialog that came up on its own closed first), with
		/// the bar's buttons open.
		public static void OpenMenu(string bar)
		{
			Until(() => Shown("MAIN(Clone)/MainPanel/BarManager/" + bar), "opened the main menu", () => {
				Program.Tap("BtnLargeOK");
				Program.Tap("BtnMenu");
			});
			TapWhenShown(bar);
			Program.Frames(10);
		}

		/// Boot up to the title as a new process has it: no user data of an earlier player (no idol
		/// left a moment ago, their wait is in real time), no stage quest going on.
		static void ToTitle()
		{
			global::UserData.Initialize();
			Stage.Manager.SharedData.Instance.TermQuestData();
			Player.LoadScene("Boot");
			Until(() => Application.loadedLevelName == "Title", "reached the title");
		}

		/// The README's "A new player" commands up to the running Restaurant, its news closed.
		public void ToRestaurant()
		{
			ToTitle();
			Until(() => Shown("UsrMenuSelectPlusPass(Clone)/Btn0"), "asked new or continue", () => Program.Tap("GameStart"));
			Tap("UsrMenuSelectPlusPass(Clone)/Btn0");

			Until(() => Shown("UsrMenuInputProfile(Clone)/BtnNext"), "asked the profile");
			Assert.Null(Program.Type("TextFieldName", "P1"));
			Assert.Null(Program.Type("TextFieldMonth", "4"));
			Assert.Null(Program.Type("TextFieldDay", "5"));
			Tap("UsrMenuInputProfile(Clone)/BtnNext");

			Until(() => Shown("DLG_BUTTON(Clone)/BtnYes"), "asked to confirm the profile");
			Tap("DLG_BUTTON(Clone)/BtnYes");

			Until(() => Shown("LOGIN_STAMP(Clone)/Panel/BtnClose"), "shown the login stamp");
			Tap("LOGIN_STAMP(Clone)/Panel/BtnClose");
			Until(() => Shown("BtnLargeOK"), "shown the login bonus");
			Tap("BtnLargeOK");

			Until(() => Application.loadedLevelName == "Restaurant" && RestaurantManager.Instance != null, "reached the restaurant");
			TapWhenShown("BtnLargeOK");	// the news shown on entering
		}
	}
}
