/*
 * Tests that the client's handlers parse the system, recipe and furniture master data sent back by
 * a local server. Each test starts its own server and resets the process-wide HttpRequestManager
 * and CommunicateManager state. Send queues a request and polls until it is done. Entry and Auth
 * return the error code reported to their callbacks. SignUp runs ENTRY and then AUTH_CREATE,
 * storing the keys. CreateUser then adds a user, and only after that is a batch of master data
 * loads sent.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using IxtaVel;
using Xunit;

namespace IxtaVel.Tests
{
	/// <summary>
	/// The client's parsing of the master data through its own classes (RequestData,
	/// HttpRequestManager, ReqEntry, ReqAuth, CommunicateManager and its handlers, encrypted as the
	/// client sends), against the server stand-in (stubs/Server) started in-process on 127.0.0.1.
	/// </summary>
	[Collection("network")]
	public class ServerJobTests : IDisposable
	{
		/// <summary>
		/// Started in the constructor and stopped in Dispose, so every test talks to a fresh
		/// server.
		/// </summary>
		readonly IxtaVelServer.Program m_server;

		public ServerJobTests()
		{
			m_server = LocalServer.Start();
			// Error state and batch state are held on the types themselves, so they are reset here
			// to stop one test's leftovers from reaching the next.
			HttpRequestManager.ClearError();
			CommunicateManager.Initialize();
		}

		public void Dispose()
		{
			m_server.Stop();
		}

		// Sends the request and polls the queue as the game's coroutines do, until it is done.
		static void Send(RequestData request)
		{
			Assert.True(HttpRequestManager.AddRequest(request));
			var clock = Stopwatch.StartNew();
			// It polls every 10 ms until the request has started and the manager is no longer
			// busy, failing after 30 seconds.
			while (!HttpRequestManager.IsStarted(request.ID) || HttpRequestManager.IsBusy())
			{
				Assert.True(clock.Elapsed.TotalSeconds < 30, "request timed out");
				System.Threading.Thread.Sleep(10);
			}
		}

		uint Entry()
		{
			// The value 1 stays only if the callback never runs, which a caller's check for 0 then
			// catches.
			uint error = 1;
			var req = new RequestData(RequestData.TYPE.ENTRY);
			req.SetCallback(new ReqEntry.CompCbFunc((e, res) => error = e));
			Send(req);
			return error;
		}

		/// <summary>
		/// The reply data is null and the error is 1 when the callback never fires; parameters are
		/// attached only when some are given.
		/// </summary>
		AuthData Auth(RequestData.TYPE type, out uint error, params object[] param)
		{
			uint err = 1;
			AuthData data = null;
			var req = new RequestData(type);
			if (param.Length > 0) req.SetParam(param);
			req.SetCallback(new ReqAuth.CompCbFunc((e, res) => { err = e; data = res; }));
			Send(req);
			error = err;
			return data;
		}

		// ENTRY, then a new account whose key the client keeps, as UserAuth does.
		AuthData SignUp()
		{
			Assert.Equal(0u, Entry());
			uint error;
			var auth = Auth(RequestData.TYPE.AUTH_CREATE, out error);
			Assert.Equal(0u, error);
			// The keys from the reply go into the global UserData before any COMMUNICATE batch is
			// built.
			global::UserData.SetPlusPass(auth.plus_pass);
			global::UserData.SetLoginKey(auth.login_key);
			return auth;
		}

		static uint CreateUser(string name)
		{
			uint error = 1;
			int id = CommunicateManager.StartCreateRequest();
			var param = new Dictionary<string, object> { { "name", name }, { "birthday_m", (byte)4 }, { "birthday_d", (byte)5 } };
			CommunicateManager.AddRequest(id, Communicate.CREATE_USER_DATA, param);
			CommunicateManager.SetCallback(id, new CommunicateManager.CreateUserDataCallback(e => error = e));
			// Unlike the other test file, this calls FinishCreateRequest with the id alone.
			Send(CommunicateManager.FinishCreateRequest(id));
			return error;
		}

		[Fact]
		public void A_batch_of_master_data_loads_is_parsed_by_the_client_handlers()
		{
			SignUp();
			Assert.Equal(0u, CreateUser("ab"));

			// Each error starts at 1, so a handler that is never called fails its check below.
			uint systemError = 1, recipeError = 1, furnitureError = 1;
			IxtaVel.SystemData system = null;
			RecipeInfoList recipes = null;
			FurnitureInfoList furniture = null;
			int id = CommunicateManager.StartCreateRequest();
			CommunicateManager.AddRequest(id, Communicate.GET_SYSTEM_DATA);
			CommunicateManager.AddRequest(id, Communicate.GET_RECIPE_LIST);
			CommunicateManager.AddRequest(id, Communicate.GET_FURNITURE_LIST);
			// Three callbacks are registered on one id, one for each request type in the batch.
			CommunicateManager.SetCallback(id, new CommunicateManager.GetSystemDataCallback((e, res) => { systemError = e; system = res; }));
			CommunicateManager.SetCallback(id, new CommunicateManager.GetRecipeListCallback((e, res) => { recipeError = e; recipes = res; }));
			CommunicateManager.SetCallback(id, new CommunicateManager.GetFurnitureListCallback((e, res) => { furnitureError = e; furniture = res; }));
			Send(CommunicateManager.FinishCreateRequest(id));

			Assert.Equal(0u, systemError);
			Assert.Equal(0u, recipeError);
			Assert.Equal(0u, furnitureError);
			Assert.True(system.recipe_num_max > 0);
			Assert.True(recipes.nums > 0);
			// The reported count must match the number of parsed entries.
			Assert.Equal(recipes.nums, recipes.infos.Length);
			// Every parsed recipe must be marked known and have a price above zero.
			Assert.True(recipes.infos.All(r => r.known && r.price > 0));
			Assert.True(furniture.nums > 0);
		}
	}
}
