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
	/// The start path's network jobs through the client's own classes (RequestData,
	/// HttpRequestManager, ReqEntry, ReqAuth, CommunicateManager and its handlers, encrypted as the
	/// client sends), against the server stand-in (stubs/Server) started in-process on 127.0.0.1.
	/// </summary>
	[Collection("network")]
	public class ServerJobTests : IDisposable
	{
		readonly IxtaVelServer.Program m_server;

		public ServerJobTests()
		{
			m_server = LocalServer.Start();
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
			while (!HttpRequestManager.IsStarted(request.ID) || HttpRequestManager.IsBusy())
			{
				Assert.True(clock.Elapsed.TotalSeconds < 30, "request timed out");
				System.Threading.Thread.Sleep(10);
			}
		}

		uint Entry()
		{
			uint error = 1;
			var req = new RequestData(RequestData.TYPE.ENTRY);
			req.SetCallback(new ReqEntry.CompCbFunc((e, res) => error = e));
			Send(req);
			return error;
		}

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
			Send(CommunicateManager.FinishCreateRequest(id));
			return error;
		}

		static IxtaVel.UserData GetUser(out uint error)
		{
			uint err = 1;
			IxtaVel.UserData user = null;
			int id = CommunicateManager.StartCreateRequest();
			CommunicateManager.AddRequest(id, Communicate.GET_USER_DATA);
			CommunicateManager.SetCallback(id, new CommunicateManager.GetUserDataCallback((e, res) => { err = e; user = res; }));
			Send(CommunicateManager.FinishCreateRequest(id));
			error = err;
			return user;
		}

		static ResGetLayoutData GetLayout(uint uid, out uint error)
		{
			uint err = 1;
			ResGetLayoutData layout = null;
			int id = CommunicateManager.StartCreateRequest();
			CommunicateManager.AddRequest(id, Communicate.GET_LAYOUT_DATA, new Dictionary<string, object> { { "uid", (int)uid } });
			CommunicateManager.SetCallback(id, new CommunicateManager.GetLayoutDataCallback((e, res) => { err = e; layout = res; }));
			Send(CommunicateManager.FinishCreateRequest(id));
			error = err;
			return layout;
		}

		[Fact]
		public void Entry_points_every_url_at_the_server_and_a_new_account_gets_its_user_data()
		{
			var auth = SignUp();
			Assert.StartsWith("http://127.0.0.1:", ReqUrlTable.Ref(ReqUrlTable.URL_ID.COMMUNICATE));
			Assert.StartsWith("http://127.0.0.1:", ReqUrlTable.Ref(ReqUrlTable.URL_ID.NOTIFY_RESTAURANT_EVENT));
			Assert.Equal(20, auth.login_key.Length);
			Assert.False(string.IsNullOrEmpty(auth.plus_pass));

			// No user data before the profile is created: UserAuth goes back to the profile input.
			uint error;
			GetUser(out error);
			Assert.Equal((uint)NetCore.HTTP_ERROR.USER_DATA_NOT_FOUND, error);

			Assert.Equal(0u, CreateUser("ab"));
			var user = GetUser(out error);
			Assert.Equal(0u, error);
			Assert.Equal("ab", user.user_name);
			Assert.Equal(4, user.birthday_month);
			Assert.Equal(5, user.birthday_day);
			Assert.NotEqual(0u, user.uid);
		}

		[Fact]
		public void Sign_in_with_the_plus_pass_finds_the_account_and_an_unknown_pass_is_refused()
		{
			var created = SignUp();
			uint error;
			var again = Auth(RequestData.TYPE.AUTH_USE, out error, created.plus_pass, global::UserData.ConvertSecurityCode("0000"));
			Assert.Equal(0u, error);
			Assert.Equal(created.login_key, again.login_key);

			Auth(RequestData.TYPE.AUTH_CONTINUE, out error, "no-such-pass", "0000");
			Assert.Equal((uint)NetCore.HTTP_ERROR.PLUS_PASS_NOT_FOUND, error);	// UserAuth offers a new start then
			HttpRequestManager.ClearError();
		}

		uint ChangeSecurityCode(string code)
		{
			uint error = 1;
			var req = new RequestData(RequestData.TYPE.CHANGE_SECURITYCODE);
			req.SetParam(code);
			req.SetCallback(new ReqChangePPSecurityCode.CompCbFunc(e => error = e));
			Send(req);
			HttpRequestManager.ClearError();
			return error;
		}

		[Fact]
		public void A_changed_security_code_is_the_one_sign_in_takes_and_one_not_of_four_digits_is_refused()
		{
			var created = SignUp();
			Assert.Equal((uint)NetCore.HTTP_ERROR.ERROR_AUTH_UNUSABLE_PSWD, ChangeSecurityCode("12345"));
			Assert.Equal(0u, ChangeSecurityCode(global::UserData.ConvertSecurityCode("42")));
			uint error;
			Auth(RequestData.TYPE.AUTH_CONTINUE, out error, created.plus_pass, "0000");
			Assert.Equal((uint)NetCore.HTTP_ERROR.PLUS_PASS_NOT_FOUND, error);
			HttpRequestManager.ClearError();
			Auth(RequestData.TYPE.AUTH_CONTINUE, out error, created.plus_pass, "0042");
			Assert.Equal(0u, error);
		}

		[Fact]
		public void A_batch_of_master_data_loads_is_parsed_by_the_client_handlers()
		{
			SignUp();
			Assert.Equal(0u, CreateUser("ab"));

			uint systemError = 1, recipeError = 1, furnitureError = 1;
			IxtaVel.SystemData system = null;
			RecipeInfoList recipes = null;
			FurnitureInfoList furniture = null;
			int id = CommunicateManager.StartCreateRequest();
			CommunicateManager.AddRequest(id, Communicate.GET_SYSTEM_DATA);
			CommunicateManager.AddRequest(id, Communicate.GET_RECIPE_LIST);
			CommunicateManager.AddRequest(id, Communicate.GET_FURNITURE_LIST);
			CommunicateManager.SetCallback(id, new CommunicateManager.GetSystemDataCallback((e, res) => { systemError = e; system = res; }));
			CommunicateManager.SetCallback(id, new CommunicateManager.GetRecipeListCallback((e, res) => { recipeError = e; recipes = res; }));
			CommunicateManager.SetCallback(id, new CommunicateManager.GetFurnitureListCallback((e, res) => { furnitureError = e; furniture = res; }));
			Send(CommunicateManager.FinishCreateRequest(id));

			Assert.Equal(0u, systemError);
			Assert.Equal(0u, recipeError);
			Assert.Equal(0u, furnitureError);
			Assert.True(system.recipe_num_max > 0);
			Assert.True(recipes.nums > 0);
			Assert.Equal(recipes.nums, recipes.infos.Length);
			Assert.True(recipes.infos.All(r => r.known && r.price > 0));
			Assert.True(furniture.nums > 0);
		}

		static uint Rich()
		{
			uint rich = 0;
			int id = CommunicateManager.StartCreateRequest();
			CommunicateManager.AddRequest(id, Communicate.GET_SIMPLE_USER_DATA);
			CommunicateManager.SetCallback(id, new CommunicateManager.GetSimpleUserDataCallback((e, res) => rich = res.rich_now));
			Send(CommunicateManager.FinishCreateRequest(id));
			return rich;
		}

		static ResNotifyRestaurantEvent RestaurantEvent(RequestData.TYPE type, out uint error, params object[] param)
		{
			uint err = 1;
			ResNotifyRestaurantEvent result = null;
			var req = new RequestData(type);
			if (param.Length > 0) req.SetParam(param);
			req.SetCallback(new ReqNotifyRestaurantEvent.CompCbFunc((e, res) => { err = e; result = res; }));
			Send(req);
			error = err;
			return result;
		}

		[Fact]
		public void Restaurant_login_is_answered_and_cooking_costs_the_recipe_cost_per_dish()
		{
			SignUp();
			Assert.Equal(0u, CreateUser("ab"));
			uint error;
			var login = RestaurantEvent(RequestData.TYPE.RESTAURANT_LOGIN, out error);
			Assert.Equal(0u, error);
			Assert.Equal(RESTAURANT_EVENT_TYPE.EVENT_LOGIN, login.action);

			uint before = Rich();
			// recipe 1, unit 1, 2 dishes onto serving table 1, idol 0. The reply carries the new
			// money total (rich) and action point total (cost), as the client reads them.
			var cook = RestaurantEvent(RequestData.TYPE.RESTAURANT_COOK, out error, 1, 1, 2, 1, 0);
			Assert.Equal(0u, error);
			Assert.Equal(before - 2 * (uint)IxtaVelServer.State.Recipe(1).Cost, (uint)cook.rich);
			Assert.Equal((uint)cook.rich, Rich());
			Assert.Equal(login.cost, cook.cost);
			Assert.Equal(2, cook.food_nums[0]);
		}

		[Fact]
		public void Each_cooking_gives_its_recipe_exp_and_the_one_reaching_the_next_level_tells_the_old_and_new_level()
		{
			SignUp();
			Assert.Equal(0u, CreateUser("ab"));
			uint error;
			RestaurantEvent(RequestData.TYPE.RESTAURANT_LOGIN, out error);
			var cook = RestaurantEvent(RequestData.TYPE.RESTAURANT_COOK, out error, 1, 1, 1, 1, 0);
			Assert.Equal(0u, error);
			Assert.Equal(new[] { 1, 1, 1 }, new[] { cook.recipe_level, cook.recipe_level_old, cook.now_recipes_exp });
			int next = cook.next_recipes_exp;
			for (int i = 2; i < next; i++) {
				cook = RestaurantEvent(RequestData.TYPE.RESTAURANT_COOK, out error, 1, 1, 1, 1, 0);
			}
			Assert.Equal(new[] { 1, 1, next - 1 }, new[] { cook.recipe_level, cook.recipe_level_old, cook.now_recipes_exp });
			cook = RestaurantEvent(RequestData.TYPE.RESTAURANT_COOK, out error, 1, 1, 1, 1, 0);
			Assert.Equal(new[] { 2, 1, 0 }, new[] { cook.recipe_level, cook.recipe_level_old, cook.now_recipes_exp });
			Assert.True(cook.next_recipes_exp > next);
			// another recipe's cooking leaves it be
			cook = RestaurantEvent(RequestData.TYPE.RESTAURANT_COOK, out error, 2, 1, 1, 2, 0);
			Assert.Equal(new[] { 1, 1, 1 }, new[] { cook.recipe_level, cook.recipe_level_old, cook.now_recipes_exp });
		}

		[Fact]
		public void A_layout_put_is_returned_by_the_next_get_and_none_is_found_before()
		{
			SignUp();
			Assert.Equal(0u, CreateUser("ab"));
			uint error;
			uint uid = GetUser(out error).uid;

			GetLayout(uid, out error);
			Assert.Equal((uint)NetCore.HTTP_ERROR.ERROR_LAYOUT_NOT_FOUND, error);

			// Larger than 1 KB, so the request is also zlib-compressed before encryption.
			byte[] layout = Enumerable.Range(0, 3000).Select(i => (byte)(i * 7)).ToArray();
			uint putError = 1;
			int id = CommunicateManager.StartCreateRequest();
			CommunicateManager.AddRequest(id, Communicate.PUT_LAYOUT_DATA,
				new Dictionary<string, object> { { "layout", layout }, { "size", layout.Length }, { "chairs", 3 } });
			CommunicateManager.SetCallback(id, new CommunicateManager.PutLayoutDataCallback((e, res) => putError = e));
			Send(CommunicateManager.FinishCreateRequest(id));
			Assert.Equal(0u, putError);

			var got = GetLayout(uid, out error);
			Assert.Equal(0u, error);
			Assert.Equal(layout, got.layout);
		}
	}
}
