/*
 * Tests that profile changes are checked both on the client and by a local IxtaVel server. Each
 * test gets a fresh temporary data directory, a server and reset client managers, and tears them
 * down afterwards. Send queues one RequestData and polls the shared HttpRequestManager until it
 * has finished. Batch wraps one COMMUNICATE round of requests and callbacks under a single id.
 * SignUp and LoadUser chain ENTRY, AUTH_CREATE, CREATE_USER_DATA and GET_USER_DATA to produce a
 * downloaded user.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using IxtaVel;
using UnityEngine;
using Xunit;

namespace IxtaVel.Tests
{
	/// <summary>
	/// The profile change's checks through the game's classes (ReqChangeProfileData,
	/// CommunicateManager and RequestData) against the server stand-in (stubs/Server) started
	/// in-process on 127.0.0.1.
	/// </summary>
	[Collection("Player")]
	public class PlayerJobTests : IDisposable
	{
		readonly IxtaVelServer.Program m_server;
		/// <summary>
		/// Each test instance gets its own directory under the system temp path; the "N" Guid
		/// format is 32 hex digits with no hyphens.
		/// </summary>
		readonly string m_data = Path.Combine(Path.GetTempPath(), "ixtavel-player-" + Guid.NewGuid().ToString("N"));

		public PlayerJobTests()
		{
			Player.Reset();
			// The variable is set before LocalServer.Start and cleared only after Stop, so it
			// stays set for the server's whole life.
			Environment.SetEnvironmentVariable("IXTAVEL_DATA_DIR", m_data);
			m_server = LocalServer.Start();
			HttpRequestManager.ClearError();
			CommunicateManager.Initialize();
			global::UserData.Initialize();
		}

		public void Dispose()
		{
			Player.Reset();
			m_server.Stop();
			Environment.SetEnvironmentVariable("IXTAVEL_DATA_DIR", null);
			// DirectoryNotFoundException derives from IOException, so a directory that was never
			// created is ignored as well.
			try { Directory.Delete(m_data, true); } catch (IOException) { }
		}

		static void Send(RequestData request)
		{
			Assert.True(HttpRequestManager.AddRequest(request));
			var clock = Stopwatch.StartNew();
			// The loop waits until the request has started and the manager is idle again, sleeping
			// 5 ms per turn; it fails the test after 30 seconds.
			while (!HttpRequestManager.IsStarted(request.ID) || HttpRequestManager.IsBusy())
			{
				Assert.True(clock.Elapsed.TotalSeconds < 30, "request timed out");
				System.Threading.Thread.Sleep(5);
			}
		}

		/// One COMMUNICATE batch as the game builds it.
		static void Batch(Action<int> add)
		{
			// The id ties together the requests and callbacks that add registers;
			// FinishCreateRequest turns them into one RequestData for Send.
			int id = CommunicateManager.StartCreateRequest();
			add(id);
			Send(CommunicateManager.FinishCreateRequest(id, false));
		}

		/// ENTRY, a new account and its profile, then its user data, as UserAuth joins them.
		byte[] SignUp(string name)
		{
			var entry = new RequestData(RequestData.TYPE.ENTRY);
			entry.SetCallback(new ReqEntry.CompCbFunc((e, res) => Assert.Equal(0u, e)));
			Send(entry);
			AuthData auth = null;
			var req = new RequestData(RequestData.TYPE.AUTH_CREATE);
			req.SetCallback(new ReqAuth.CompCbFunc((e, res) => auth = res));
			Send(req);
			// Both values come from the AUTH_CREATE reply and are stored before the COMMUNICATE
			// batch below is sent.
			global::UserData.SetPlusPass(auth.plus_pass);
			global::UserData.SetLoginKey(auth.login_key);
			// It starts at 1, so a callback that never fires fails the assertion that follows.
			uint error = 1;
			Batch(id => {
				CommunicateManager.AddRequest(id, Communicate.CREATE_USER_DATA,
					new Dictionary<string, object> { { "name", name }, { "birthday_m", (byte)4 }, { "birthday_d", (byte)5 } });
				CommunicateManager.SetCallback(id, new CommunicateManager.CreateUserDataCallback(e => error = e));
			});
			Assert.Equal(0u, error);
			// After the account is created, GET_USER_DATA fetches the new user and stores it as
			// the downloaded data.
			LoadUser();
			return auth.login_key;
		}

		static IxtaVel.UserData LoadUser()
		{
			IxtaVel.UserData user = null;
			Batch(id => {
				CommunicateManager.AddRequest(id, Communicate.GET_USER_DATA);
				CommunicateManager.SetCallback(id, new CommunicateManager.GetUserDataCallback((e, res) => user = res));
			});
			Assert.NotNull(user);
			global::UserData.SetDownloadUserData(user);
			return user;
		}

		static uint ChangeProfile(Dictionary<string, object> fields)
		{
			// It returns 1 when the callback never ran, and 0 only when the server accepted the
			// change.
			uint error = 1;
			Batch(id => {
				CommunicateManager.AddRequest(id, Communicate.CHANGE_PROFILE_DATA, fields);
				CommunicateManager.SetCallback(id, new CommunicateManager.ChangeProfileDataCallback(e => error = e));
			});
			return error;
		}

		// ---- profile -------------------------------------------------------------------------

		[Fact]
		public void A_name_change_out_of_length_is_not_sent_and_a_refused_one_changes_nothing()
		{
			SignUp("ab");
			// the client's own checks: 1 to 32 chars for a name, 1 to 64 for the rest
			var direct = new ReqChangeProfileData();
			// The empty string is 0 characters, below the minimum of 1; 33 is one over the name
			// limit and 65 one over the shop name limit, so each call returns false.
			Assert.False(direct.StartChangeUserNameAsync(new byte[20], ""));
			Assert.False(direct.StartChangeUserNameAsync(new byte[20], new string('x', 33)));
			Assert.False(direct.StartChangeShopNameAsync(new byte[20], new string('x', 65)));

			// one bad field in a change refuses all of it: the name stays
			uint error = ChangeProfile(new Dictionary<string, object> { { "user_name", "cd" }, { "comment_b", new string('x', 65) } });
			// comment_b is 65 characters, so the whole batch is refused, including the valid
			// user_name.
			Assert.Equal((uint)NetCore.HTTP_ERROR.ERROR_ILLEGAL_PARAM, error);
			// The recorded error is cleared before the next batch, as the constructor does before
			// the first.
			HttpRequestManager.ClearError();
			LoadUser();
			// Reloading from the server shows the name is still the one given at sign-up.
			Assert.Equal("ab", global::UserData.GetUserName());
		}
	}
}
