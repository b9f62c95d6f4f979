using System;
using System.Linq;
using IxtaVelHost;
using Xunit;

namespace IxtaVel.Tests
{
	/// <summary>
	/// The recipe list, the gacha and the recipe power-up (fusion) as a player plays them from the
	/// Restaurant with the host's typed commands, against the server stand-in in-process.
	/// </summary>
	[Collection("Player")]
	public class RecipeGachaFusionTests : IDisposable
	{
		const string Kitchen = "touch 65 259";	// the kitchen's screen point, as dump Map prints it
		const string RecipeList = "MY_RECIPE(Clone)/AnchorTabMenu/m_prefabTabMenu(Clone)/root/SCROLL_LIST(Clone)/Mover";
		const string Banner = "Mover/m_prefabBannerItem(Clone)";	// #1 money gacha, #2 jewel gacha, #3 money gacha of three
		const string Money = "HUDCamera/Root/UIRoot/Header/Status/GameMoney";
		const string ActionPoints = "HUDCamera/Root/UIRoot/Header/Status/ActionPoint/GaugeActionPointCurrent";

		readonly Play m_play = new Play();

		public void Dispose()
		{
			m_play.Dispose();
		}

		IxtaVelServer.User User
		{
			get { return m_play.Server.State.Users[0]; }
		}

		/// The README's start and the news closed.
		void Start()
		{
			m_play.ToRestaurant();
			Play.Until(() => !RestaurantManager.IsPaused, "the restaurant running");
		}

		/// The player's money and the servings on the tables at their price: guests eating move
		/// the one into the other, so only what the player pays changes it.
		long Worth()
		{
			var u = User;
			return u.Rich + Enumerable.Range(0, u.Servings.Length)
				.Sum(i => IxtaVelServer.State.Recipe(u.ServedRecipe[i]) == null ? 0L : (long)IxtaVelServer.State.Recipe(u.ServedRecipe[i]).Price * u.Servings[i]);
		}

		static void Until(string path, string what)
		{
			Play.Until(() => Play.Shown(path), what);
		}

		/// The text ids shown by the objects named name under the path, in the list's order.
		static string[] Shown(string path, string name)
		{
			return Program.Dump(path).Where(l => l.Split(' ')[0].Split('/').Last().Split('#')[0] == name)
				.Select(l => l.Split('"')[1]).ToArray();
		}

		static string[] Names(params int[] recipes)
		{
			return recipes.Select(TextResource.GetRecipeName).ToArray();
		}

		static int Held()
		{
			return RestaurantWork.Instance.GetRecipeDictionary().Values.Sum(r => r.nums);
		}

		void Draw(string banner, string result)
		{
			Play.Type("tap " + banner);
			Until("DialogViewLyt/composer/root/ROOT/EBUTTON", "asked to confirm the draw");
			Play.Type("tap ROOT/EBUTTON");
			Until(result + "/BtnReturn", "shown the draw's result");
		}

		static void Sort(string item)
		{
			Play.TapWhenShown("MY_RECIPE(Clone)/BtnSort");
			Until("m_prefabSortItem(Clone)/" + item, "shown the sorts");
			Play.Type("tap m_prefabSortItem(Clone)/" + item);
		}

		[Fact]
		public void Touching_the_kitchen_lists_each_genre_s_recipes_in_the_sort_chosen_and_the_favourite_ones_and_cooking_one_costs_action_points()
		{
			Start();
			// the serving table's servings eaten up, and no guest eating: room for another recipe
			Play.Until(() => RestaurantManager.Instance.FloorLayout.GetFoodID(1) < 0
				&& Play.NoneEating(),
				"the servings eaten", () => Program.Tap("BtnLargeOK"));
			Play.Type(Kitchen);
			Until("MY_RECIPE(Clone)/BtnSort", "opened the recipe list");
			// the first tab: genre 1
			Sort("Base#7");	// by genre and id
			Play.Type("frames 30");
			Assert.Equal(Names(1, 4), Shown(RecipeList, "Name"));
			Sort("Base");	// dearest to cook first
			Play.Type("frames 30");
			Assert.Equal(Names(4, 1), Shown(RecipeList, "Name"));
			Play.Type("tap m_prefabItemFavoriteTab(Clone)/ToFavoriteBtn/Btn");

			Play.Type("tap MENU_TABS(Clone)/RECIPE_EUROPEAN");
			Play.Type("frames 30");
			Assert.Equal(Names(2), Shown(RecipeList, "Name"));
			Play.Type("tap MENU_TABS(Clone)/RECIPE_FAVORITE");
			Play.Type("frames 30");
			Assert.Equal(Names(4), Shown(RecipeList, "Name"));

			// cooked: the action points fall by the cost shown, the money stays, and the servings
			// eaten from the table before are paid at their own recipe's price
			long points = Play.Number(ActionPoints) + int.Parse(Shown(RecipeList, "CostNum").Single());
			long worth = Worth();
			Play.Type("tap m_prefabItemFavoriteTab(Clone)/Base");
			Play.Until(() => Play.Shows(ActionPoints).EndsWith("\"" + points + "\""), "taken the cooking's cost");
			Assert.Equal(points, User.Hp);
			Assert.Equal(worth + User.Servings[0] * IxtaVelServer.State.Recipe(4).Price, Worth());
		}

		[Fact]
		public void A_cooking_that_costs_more_than_the_action_points_asks_the_butler_first_and_No_sends_nothing()
		{
			Start();
			// the player has spent the action points (the server's data): the guests' payments bring them
			User.Hp = 1;
			Play.Until(() => RestaurantManager.Instance.FloorLayout.GetFoodID(1) < 0
				&& Play.NoneEating() && Play.Shows(ActionPoints).EndsWith("\"1\""),
				"the servings eaten and paid", () => Program.Tap("BtnLargeOK"));
			Play.Type(Kitchen);
			Play.TapWhenShown("m_prefabItemFavoriteTab(Clone)/Base");
			Play.Until(() => Play.Dumped("CustomDialogView").Contains("\"2162692\""), "told the action points are short");
			Play.Tap("BtnNo");
			Play.Until(() => !RestaurantManager.Instance.FloorMaster.IsCooking(), "ended the cooking");
			Play.Type("frames 300");
			Assert.Equal("Restaurant", UnityEngine.Application.loadedLevelName);
			Assert.EndsWith("\"1\"", Play.Shows(ActionPoints));
			Assert.Equal(1, User.Hp);
		}

		[Fact]
		public void A_cooking_ordered_as_the_heroine_s_walk_ends_reaches_the_kitchen_serves_and_the_recipes_open_again()
		{
			Start();
			var master = RestaurantManager.Instance.FloorMaster;
			var layout = RestaurantManager.Instance.FloorLayout;
			int rest = 0, limit;
			Play.Until(() => layout.GetFoodID(1, out rest, out limit) > 0 && rest > 0 && !RestaurantManager.IsPaused && !master.IsCooking(),
				"a serving of recipe 1 eaten", () => Program.Tap("BtnLargeOK"));
			Func<int> servings = () => {
				var table = RestaurantManager.Instance.IsoMap.GetServingTableByRecipeID(1);
				return table == null ? 0 : table.NumServings;
			};
			int last = servings();

			// A frame and a half of her walk (1.43 a second) onto the cell (2, 1), away from the kitchen:
			// it ends in the second frame, in which the cooking starts (the first takes the order from the queue).
			var end = Restaurant.FloorLayout.ToWorldPos(2, 1);
			master.HeroineGO.GetComponent<ChefRandomWalkBehaviour>().WalkPath(new[] { end - new UnityEngine.Vector3(0.07f, 0f, 0f), end }, UnityEngine.Vector3.forward);
			master.Order(1, layout.GetTableFromCookerInfo(layout.GetAvailableCookers()[0]), null);
			// guests only take servings away: served is more than the fewest seen
			Play.Until(() => (last = Math.Min(last, servings())) < servings(), "served the food");
			Play.Until(() => !master.IsCooking(), "ended the cooking");
			Play.Until(() => Play.Shown("MY_RECIPE(Clone)/BtnSort"), "opened the recipe list again", () => Program.Command(Kitchen));
		}

		[Fact]
		public void Draws_cost_their_price_and_give_what_the_result_shows()
		{
			Start();
			Play.Type("tap MainButton/BtnGacha");
			Until(Banner + "#3", "listed the server's gachas");
			long worth = Worth();
			int held = Held();

			Draw(Banner, "GACHA_RESULT_SINGLE(Clone)");
			var drawn = RestaurantWork.Instance.GetRecipeDictionary().Values.Single(r => r.nums == 2);
			Assert.Equal(Names(drawn.id), Shown("GACHA_RESULT_SINGLE(Clone)", "m_recipe_name").Take(1));
			Assert.Equal(worth - 100, Worth());
			Assert.EndsWith("\"" + User.Rich + "\"", Play.Shows(Money));	// the money shown is the server's at once
			Play.Type("tap GACHA_RESULT_SINGLE(Clone)/BtnReturn");
			Until(Banner + "#3", "back at the gacha list");
			Draw(Banner, "GACHA_RESULT_SINGLE(Clone)");
			Assert.Equal(worth - 200, Worth());
			Play.Type("tap GACHA_RESULT_SINGLE(Clone)/BtnReturn");
			Until(Banner + "#3", "back at the gacha list");

			Draw(Banner + "#3", "GACHA_RESULT_MANY(Clone)");
			Play.Until(() => Program.Dump("GACHA_RESULT_MANY(Clone)").Count(l => l.Contains("RecipeIconButton(Clone)") && l.Contains("[UIButton]")) == 3, "shown the three recipes");
			Assert.Equal(worth - 500, Worth());
			Play.Until(() => Held() == held + 5, "counted the five drawn");
			Play.Type("tap GACHA_RESULT_MANY(Clone)/BtnReturn");
			Until(Banner + "#3", "back at the gacha list");
		}

		[Fact]
		public void A_copy_won_from_a_draw_powers_up_a_recipe_for_the_server_s_price_and_no_material_sends_nothing()
		{
			Start();
			// three and one recipes of four: some recipe is held twice
			Play.Type("tap MainButton/BtnGacha");
			Until(Banner + "#3", "listed the server's gachas");
			Draw(Banner + "#3", "GACHA_RESULT_MANY(Clone)");
			Play.Type("tap GACHA_RESULT_MANY(Clone)/BtnReturn");
			Until(Banner + "#3", "back at the gacha list");
			Draw(Banner, "GACHA_RESULT_SINGLE(Clone)");
			Play.Type("tap GACHA_RESULT_SINGLE(Clone)/BtnReturn");
			Until(Banner + "#3", "back at the gacha list");
			Play.Type("tap GACHA_SELECT(Clone)/BtnClose");

			Play.Type(Kitchen);
			Until("MY_RECIPE(Clone)/BtnComposition", "opened the recipe list");
			Play.TapWhenShown("MY_RECIPE(Clone)/BtnComposition");
			Until("COMPOSITION_PW_SELECTBASE(Clone)/AnchorTabMenu/m_prefabTabMenu(Clone)/root/SCROLL_LIST(Clone)/Mover/m_prefabItem(Clone)/Base", "listed the bases");
			Play.Type("tap m_prefabItem(Clone)/Base");
			Until("COMPOSITION_PW_SELECTADD(Clone)/RecipeAdd/BtnStart", "asked for the materials");
			string name = Shown("COMPOSITION_PW_SELECTADD(Clone)/RecipeBase", "FIT_TEXT(Clone)").Single();
			int base_id = RestaurantWork.Instance.GetRecipeDictionary().Keys.Single(id => TextResource.GetRecipeName(id) == name);
			long worth = Worth();

			// nothing chosen: nothing is sent
			Play.Type("tap RecipeAdd/BtnStart");
			Play.Type("frames 60");
			Assert.Equal(worth, Worth());
			Assert.Equal(0, User.RecipeExp(base_id));

			foreach (string tab in new[] { "BtnTabJp", "BtnTabEu", "BtnTabCh", "BtnTabEtc" })
			{
				Play.Type("tap " + tab);
				Play.Type("frames 10");
				if (Play.Shown("item/m_prefabRecipeIcon(Clone)")) break;
			}
			Play.Type("tap item/m_prefabRecipeIcon(Clone)");
			Play.Type("tap RecipeAdd/BtnStart");
			Play.Until(() => Play.Shown("COMPOSITION_PW_ANIMATION(Clone)"), "shown the fusion's animation");
			// its view's Hide, run again after the animation, stops at the animation it destroyed
			// (MissingReferenceException, as in Unity): frames without Until's check of exceptions
			Program.Frames(300);
			Assert.Contains("\"2\"", Play.Shows("COMPOSITION_PW_RESULT(Clone)/Root/ResultBase/AnchorRecipeInfo/RECIPE_INFO(Clone)/m_anchor_status_up/m_prefabStatusUp(Clone)/Level"));
			Play.Tap("COMPOSITION_PW_RESULT(Clone)/BtnClose");
			Program.Frames(30);
			Assert.False(Play.Shown("COMPOSITION_PW_RESULT(Clone)"));
			Assert.Equal(2, RestaurantWork.Instance.GetRecipeInfo(base_id).level);
			Assert.Equal(2, User.RecipeLevel(base_id));
			Assert.Equal(worth - 100, Worth());

			// back to the recipe list (frames without Until's check, as above): one tab menu, whose tabs list their genre
			Play.Tap("COMPOSITION_PW_SELECTADD(Clone)/BtnClose");
			Program.Frames(30);
			Play.Tap("COMPOSITION_PW_SELECTBASE(Clone)/AnchorTabMenu/m_prefabTabMenu(Clone)/root/MENU_BUTTON(Clone)/BtnReturn");
			for (int i = 0; i < 9000 && !Play.Shown("MY_RECIPE(Clone)/BtnComposition"); i++) Program.Frames(1);
			Assert.False(Play.Shown("MY_RECIPE(Clone)/AnchorTabMenu/m_prefabTabMenu(Clone)#2"));
			Play.Tap("MENU_TABS(Clone)/RECIPE_EUROPEAN");
			Program.Frames(30);
			Assert.Equal(Names(2), Shown(RecipeList, "Name"));
		}
	}
}
