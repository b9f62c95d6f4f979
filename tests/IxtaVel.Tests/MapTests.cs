/*
 * Builds a 6 x 6 restaurant floor in a live IsometricMap from a LayoutData. It then checks the
 * floor's round trip through Serialize, moving and turning a piece with undo and redo, collision
 * refusals, food going from the cart to a table, customer paths on a Graph, a stage quest driven
 * through Stage.Manager, and local quest conditions in ConditionWork. Every map test starts from
 * LoadRestaurant, which sets a camera straight above the floor so ScreenAt can turn cells into
 * screen points for drags. The quest tests share the Stage.Manager and SharedData singletons, so
 * each ends with AbortBattle. Belonging to the Player collection, these tests never run alongside
 * the other tests in that collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MapSystem;
using Restaurant;
using UnityEngine;
using Xunit;

namespace IxtaVel.Tests
{
	/// <summary>
	/// The restaurant floor (IsometricMap over MapSystem.Map): a layout loaded onto it, pieces moved,
	/// turned and refused, the layout written back; the customers' paths (Graph); a stage quest
	/// (Stage.Manager, Boss and its clear conditions); the local quest conditions (ConditionWork).
	/// </summary>
	[Collection("Player")]
	public class MapTests
	{
		/// <summary>
		/// Furniture ids registered by LoadRestaurant and placed by its layout; Info also uses each
		/// one as that piece's texture and model id.
		/// </summary>
		const int FloorID = 1, WallID = 2, DoorID = 3, TableID = 10, ChairID = 11, ShelfID = 12, CartID = 13;

		/// <summary>
		/// Loads at once what is asked: a blank texture, or a model with a renderer.
		/// </summary>
		class Loader : ResourceDictionary.ILoader
		{
			/// <summary>
			/// Builds the asset synchronously for any crc: a model when a GameObject is asked for,
			/// a 64 x 96 texture for anything else. Finished is not set here but by Update.
			/// </summary>
			public ResourceDictionary.Resource Load(uint crc, Type type)
			{
				var resource = new ResourceDictionary.Resource(crc);
				if (type == typeof(GameObject))
				{
					// Every model, door or not, gets the same mesh components, a Diffuse material
					// and the two clips named open and close.
					var model = new GameObject("Model");
					model.AddComponent<MeshFilter>();
					model.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse"));
					var animation = model.AddComponent<Animation>();
					animation.AddClip(new AnimationClip(), "open");
					animation.AddClip(new AnimationClip(), "close");
					resource.Asset = model;
				}
				else
				{
					resource.Asset = new Texture2D(64, 96);
				}
				return resource;
			}

			/// <summary>
			/// Unloading does nothing, so assets made here are never released by this loader.
			/// </summary>
			public void Unload(uint crc, UnityEngine.Object asset) { }

			/// <summary>
			/// Marks each resource done on its first update; LoadRestaurant then expects the whole
			/// load to be complete straight away.
			/// </summary>
			public void Update(ResourceDictionary.Resource resource) { resource.Finished = true; }
		}

		/// <summary>
		/// Fills every field FurnitureInfo needs with fixed values, varying only the id, category,
		/// display type, footprint and whether the piece may turn. Width and depth are cast to
		/// byte, so they must stay below 256.
		/// </summary>
		static Restaurant.FurnitureInfo Info(int id, FURNITURE_CATEGORY category, FURNITURE_DISPLAY_TYPE display, int width, int depth, bool rotate)
		{
			return new Restaurant.FurnitureInfo
			{
				id = id, category = category, display_type = display, width = (byte)width, depth = (byte)depth,
				height = 10, rotate = rotate, height_type = FURNITURE_HEIGHT_TYPE.HEIGHT_MIDDLE, tex_id = id, model_id = id,
				cart_size = 10, shadow = 0x63,
			};
		}

		/// <summary>
		/// A 6 x 6 room seen from above, its door on the wall x = -1, a table with a chair facing it,
		/// a shelf two cells wide and a serving table.
		/// </summary>
		static IsometricMap LoadRestaurant()
		{
			Player.Reset();
			// An orthographic camera, turned 90 degrees about x to look straight down from x 3, z
			// 3 at height 10. Camera.main finds it by its MainCamera tag, which is how ScreenAt
			// projects cells.
			var camera = new GameObject("Main Camera");
			camera.tag = "MainCamera";
			var cam = camera.AddComponent<Camera>();
			cam.orthographic = true;
			cam.orthographicSize = 5f;
			camera.transform.position = new Vector3(3f, 10f, 3f);
			camera.transform.rotation = Quaternion.Euler(90f, 0f, 0f);

			var mapObject = new GameObject("Map");
			new GameObject("Floor").AddComponent<FloorMeshRenderer>().transform.parent = mapObject.transform;
			new GameObject("Wall").AddComponent<WallMeshRenderer>().transform.parent = mapObject.transform;
			var isoMap = mapObject.AddComponent<IsometricMap>();
			isoMap.Initialize(new Loader());

			// Furniture kinds are cleared and registered before any layout is loaded. Only the
			// chair and the shelf may turn, and only the shelf is two cells long.
			isoMap.ClearFurnitureData();
			isoMap.AddFurnitureInfo(Info(FloorID, FURNITURE_CATEGORY.CATEGORY_FLOOR, FURNITURE_DISPLAY_TYPE.DISPLAY_BILLBOARD, 1, 1, false));
			isoMap.AddFurnitureInfo(Info(WallID, FURNITURE_CATEGORY.CATEGORY_WALL, FURNITURE_DISPLAY_TYPE.DISPLAY_BILLBOARD, 1, 1, false));
			isoMap.AddFurnitureInfo(Info(DoorID, FURNITURE_CATEGORY.CATEGORY_DOOR, FURNITURE_DISPLAY_TYPE.DISPLAY_MODEL, 1, 1, false));
			isoMap.AddFurnitureInfo(Info(TableID, FURNITURE_CATEGORY.CATEGORY_TABLE, FURNITURE_DISPLAY_TYPE.DISPLAY_MODEL, 1, 1, false));
			isoMap.AddFurnitureInfo(Info(ChairID, FURNITURE_CATEGORY.CATEGORY_CHAIR, FURNITURE_DISPLAY_TYPE.DISPLAY_MODEL, 1, 1, true));
			isoMap.AddFurnitureInfo(Info(ShelfID, FURNITURE_CATEGORY.CATEGORY_FLOOR_ITEM, FURNITURE_DISPLAY_TYPE.DISPLAY_MODEL, 2, 1, true));
			isoMap.AddFurnitureInfo(Info(CartID, FURNITURE_CATEGORY.CATEGORY_CART, FURNITURE_DISPLAY_TYPE.DISPLAY_MODEL, 1, 1, false));

			var layout = new LayoutData(6, 6);
			layout.FillFloor(FloorID);
			layout.FillWall(WallID);
			// The door is on the wall column x = -1 at y 2, and the chair at (2, 1) has rotation 1
			// beside the table at (2, 2). The shelf starts at (4, 0) and, with rotation 0, also
			// covers (4, 1).
			layout.Furnitures.Add(new LayoutData.Furniture(DoorID, -1, 2, 0));
			layout.Furnitures.Add(new LayoutData.Furniture(TableID, 2, 2, 0));
			layout.Furnitures.Add(new LayoutData.Furniture(ChairID, 2, 1, 1));
			layout.Furnitures.Add(new LayoutData.Furniture(ShelfID, 4, 0, 0));
			// The cart fills the first serving table slot at (0, 5); once the layout is loaded the
			// map gives it serving table id 1, as the first test checks.
			layout.ServingTables[0] = new LayoutData.ServingTable(CartID, 0, 5, 0, 0, 0);

			// Resources are loaded before Deserialize places the pieces; the load must already be
			// complete because Loader never makes anything wait.
			var load = isoMap.LoadResources(layout);
			Assert.True(load.IsCompleted);
			isoMap.Deserialize(layout);
			return isoMap;
		}

		/// <summary>
		/// Projects the world position of cell (x, y) through the main camera and drops the depth,
		/// so drags in the tests aim at that cell.
		/// </summary>
		static Vector2 ScreenAt(int x, int y)
		{
			var p = Camera.main.WorldToScreenPoint(FloorLayout.ToWorldPos(x, y));
			return new Vector2(p.x, p.y);
		}

		/// <summary>
		/// Returns the piece covering a cell, or null when the cell holds no furniture cell; every
		/// cell of a multi-cell piece gives the same parent.
		/// </summary>
		static MapSystem.Furniture PieceAt(IsometricMap isoMap, int x, int y)
		{
			var cell = isoMap.GetFurnitureCell(x, y);
			return cell == null ? null : cell.Parent;
		}

		[Fact]
		public void LayoutLoadsOntoTheMapAndIsWrittenBackUnchanged()
		{
			// Every piece and floor id placed by LoadRestaurant is read back from the map, then
			// Serialize must return the same layout.
			var isoMap = LoadRestaurant();

			Assert.Equal(6, isoMap.NumGridsX);
			Assert.Equal(FloorID, isoMap.GetFloor(5, 5).FurnitureID);
			Assert.Equal(WallID, isoMap.GetWall(-1, 3).FurnitureID);
			Assert.Equal(FurnitureType.Door, PieceAt(isoMap, -1, 2).Data.Type);
			Assert.Equal(FurnitureType.DiningTable, PieceAt(isoMap, 2, 2).Data.Type);
			// the shelf is two cells wide along y
			Assert.Same(PieceAt(isoMap, 4, 0), PieceAt(isoMap, 4, 1));
			var cart = (ServingTableCell)isoMap.GetFurnitureCell(0, 5);
			Assert.Equal(1, cart.ServingTableID);

			var written = isoMap.Serialize();
			// Four pieces: the door, table, chair and shelf. The cart is written to ServingTables,
			// not to Furnitures.
			Assert.Equal(4, written.Furnitures.Count);
			Assert.Contains(written.Furnitures, f => f.FurnitureID == ChairID && f.X == 2 && f.Y == 1 && f.Rotation == 1);
			Assert.Equal(CartID, written.ServingTables[0].FurnitureID);
			Assert.Equal(WallID, written.FloorFurnitureID[0, 3]);
			Assert.Equal(FloorID, written.FloorFurnitureID[6, 6]);
		}

		[Fact]
		public void FurnitureIsMovedAndTurnedAndTheLayoutHoldsIt()
		{
			var isoMap = LoadRestaurant();
			// Moving needs MapState set to MovingFurnitures first. BeginMovingFurniture lifts the
			// piece off the map, Drag and Drop aim it by screen point, and EndFurniturePlacement
			// puts it down as one undoable edit.
			isoMap.MapState = IsometricMap.State.MovingFurnitures;
			var shelf = PieceAt(isoMap, 4, 0);

			var item = isoMap.BeginMovingFurniture(shelf, ScreenAt(4, 0));
			// While the shelf is carried its old cell is empty.
			Assert.Null(isoMap.GetFurnitureCell(4, 0));
			item.Drag(ScreenAt(1, 4));
			item.Drop();
			isoMap.EndFurniturePlacement(item);
			// Its first cell lands at (1, 4) and, still unturned, the shelf runs along +y to (1,
			// 5).
			Assert.Same(shelf, PieceAt(isoMap, 1, 4));
			Assert.Same(shelf, PieceAt(isoMap, 1, 5));

			// Picked up again and given a quarter turn with no drag, the shelf stays anchored at
			// its first cell (1, 4).
			item = isoMap.BeginMovingFurniture(shelf, ScreenAt(1, 4));
			item.Rotation += 1;
			item.Drop();
			isoMap.EndFurniturePlacement(item);
			// a quarter turn about its first cell: along -x now
			Assert.Same(shelf, PieceAt(isoMap, 0, 4));
			Assert.Null(isoMap.GetFurnitureCell(1, 5));

			var written = isoMap.Serialize();
			// Serialize writes the first cell and the rotation, not the cells covered: X 1, Y 4,
			// Rotation 1.
			Assert.Contains(written.Furnitures, f => f.FurnitureID == ShelfID && f.X == 1 && f.Y == 4 && f.Rotation == 1);
			Assert.DoesNotContain(written.Furnitures, f => f.FurnitureID == ShelfID && f.X == 4);

			// undo goes back one edit at a time, redo forward again
			isoMap.Undo();
			// The first undo takes back the turn, so the shelf again runs along +y from (1, 4).
			Assert.Same(shelf, PieceAt(isoMap, 1, 5));
			isoMap.Undo();
			// The second undo returns the shelf to where it was loaded, (4, 0) to (4, 1), and no
			// edit is left to undo.
			Assert.Same(shelf, PieceAt(isoMap, 4, 1));
			Assert.False(isoMap.Undoable);
			// Two redos replay the move and then the turn.
			isoMap.Redo();
			isoMap.Redo();
			Assert.Same(shelf, PieceAt(isoMap, 0, 4));
		}

		[Fact]
		public void FurnitureIsRefusedWhereItCollides()
		{
			var isoMap = LoadRestaurant();
			var shelfData = isoMap.GetFurnitureData(ShelfID);
#pragma warning disable 612
			Assert.True(isoMap.DetectCollision(shelfData, 2, 1, 0));	// onto the chair
			Assert.True(isoMap.DetectCollision(shelfData, 5, 5, 0));	// half off the floor
			// At (5, 3) with rotation 0 the shelf covers (5, 3) and (5, 4), both free and on the
			// floor.
			Assert.False(isoMap.DetectCollision(shelfData, 5, 3, 0));
#pragma warning restore 612

			// dropped on the chair, the shelf goes back where it came from
			isoMap.MapState = IsometricMap.State.MovingFurnitures;
			var shelf = PieceAt(isoMap, 4, 0);
			var item = isoMap.BeginMovingFurniture(shelf, ScreenAt(4, 0));
			item.Drag(ScreenAt(2, 1));
			item.Drop();
			// Over the chair the item is not placeable, so ending the placement puts the shelf
			// back at (4, 0) and leaves the chair where it was.
			Assert.False(((IItemToPlaceInternal)item).Placeable);
			isoMap.EndFurniturePlacement(item);
			Assert.Same(shelf, PieceAt(isoMap, 4, 0));
			Assert.Equal(FurnitureType.Chair, PieceAt(isoMap, 2, 1).Data.Type);

			// a new one from the storage dropped on the table goes back to the storage
			isoMap.MapState = IsometricMap.State.RecoveringStoredFurnitures;
			Assert.NotNull(isoMap.InitializeFurniturePlacement(ShelfID));
			var added = isoMap.BeginFurniturePlacement(ScreenAt(2, 2));
			added.Drop();
			isoMap.EndFurniturePlacement(added);
			isoMap.FinalizeFurniturePlacement();
			// There is still one shelf on the map, because the new one dropped over the table was
			// not placed.
			Assert.Equal(1, isoMap.GetNumFurnitures(ShelfID));
		}

		[Fact]
		public void ServedFoodGoesFromTheServingTableToTheDiningTable()
		{
			var isoMap = LoadRestaurant();
			// Recipe 500 is registered before any food is added to a cart.
			isoMap.AddFoodData(500, 77);
			// Of the 12 servings asked for, AddFoods reports 10 taken, the cart_size Info gives
			// every kind.
			Assert.Equal(10, isoMap.AddFoods(500, 12));		// a cart holds 10
			var table = isoMap.GetFurnitureCell(2, 2);
			Assert.True(isoMap.SetFoodOnDiningTable(table, 500));
			Assert.NotNull(table.Food);
			// Serving one to the table leaves 9 of the 10 on the cart found by its recipe.
			Assert.Equal(9, isoMap.GetServingTableByRecipeID(500).NumServings);
			Assert.False(isoMap.SetFoodOnDiningTable(table, 501));	// nothing of that recipe

			// Clearing the cart queues what was on it as discarded, serving table 1 with its 9
			// servings, and leaves no recipe on any cart.
			Assert.True(isoMap.ClearFoodsOnServingTable(isoMap.GetFurnitureCell(0, 5)));
			var discarded = isoMap.DequeueDiscardedFood();
			Assert.Equal(1, discarded.ServingTableID);
			Assert.Equal(9, discarded.NumServings);
			Assert.Empty(isoMap.RecipeIDsOnServingTable);
		}

		/// <summary>
		/// The floor as FloorLayout.CreateGraph makes it: a node per cell, linked to the free cells
		/// beside it; the seat and the entrance are linked for the search (FindPath).
		/// </summary>
		static Graph WalkableGraph(IsometricMap isoMap, params IntVector2[] linked)
		{
			// Cell (x, y) is node x * ny + y, so on the 6 x 6 floor cell (2, 1) is node 13.
			int nx = isoMap.NumGridsX, ny = isoMap.NumGridsY;
			// A cell is passable when it lies on the floor and has no furniture cell, so the wall
			// and door column at x = -1 is never passable.
			Func<int, int, bool> passable = (x, y) => x >= 0 && y >= 0 && x < nx && y < ny && isoMap.GetFurnitureCell(x, y) == null;
			var graph = new Graph(nx * ny);
			for (int x = 0; x < nx; x++)
			{
				for (int y = 0; y < ny; y++)
				{
					// Links are made only toward passable cells. Each listed cell, though
					// occupied, also links out to its free neighbours; links work both ways, so
					// this is the only way a path can end on the seat.
					bool link = passable(x, y) || linked.Contains(new IntVector2(x, y));
					foreach (var d in new[] { new IntVector2(1, 0), new IntVector2(0, 1), new IntVector2(-1, 0), new IntVector2(0, -1) })
					{
						var n = new IntVector2(x, y) + d;
						if (link && passable(n.x, n.y))
						{
							// Each step costs 1, so the cheapest path is the one through the
							// fewest cells.
							graph.LinkNodes(x * ny + y, n.x * ny + n.y, 1);
						}
					}
				}
			}
			return graph;
		}

		[Fact]
		public void CustomersPathFromTheDoorReachesItsSeat()
		{
			var isoMap = LoadRestaurant();
			var door = PieceAt(isoMap, -1, 2);
			// The door stands at x = -1, off the floor, so its cell is clamped onto the floor:
			// (-1, 2) becomes (0, 2), node 2.
			var entrance = new IntVector2(Mathf.Max(0, door.X), Mathf.Max(0, door.Y));
			var seat = new IntVector2(2, 1);
			int ny = isoMap.NumGridsY;

			var path = WalkableGraph(isoMap, entrance, seat).CalculatePath(entrance.x * ny + entrance.y, seat.x * ny + seat.y);

			Assert.NotNull(path);
			Assert.Equal(entrance.x * ny + entrance.y, path.First());
			Assert.Equal(seat.x * ny + seat.y, path.Last());
			// shortest: (0,2) (0,1) (1,1) (2,1)
			Assert.Equal(4, path.Length);
			// Each step must move to a side neighbour, at distance 1, and every cell passed except
			// the seat must be free.
			for (int i = 1; i < path.Length; i++)
			{
				// A node decodes as x = n / ny and y = n % ny; for example, 13 gives (2, 1).
				int ax = path[i - 1] / ny, ay = path[i - 1] % ny, bx = path[i] / ny, by = path[i] % ny;
				Assert.Equal(1, Math.Abs(ax - bx) + Math.Abs(ay - by));
				Assert.True(i == path.Length - 1 || isoMap.GetFurnitureCell(bx, by) == null);
			}
		}

		[Fact]
		public void GraphFindsTheCheapestWayAndNoneAcrossAWall()
		{
			// There are two ways from 0 to 3: through 1 at cost 2, or through 2 at cost 10. The
			// cheaper one wins, and the reverse search shows links are walked in both directions.
			var graph = new Graph(4);
			graph.LinkNodes(0, 1, 1);
			graph.LinkNodes(1, 3, 1);
			graph.LinkNodes(0, 2, 5);
			graph.LinkNodes(2, 3, 5);
			Assert.Equal(new[] { 0, 1, 3 }, graph.CalculatePath(0, 3));
			Assert.Equal(new[] { 3, 1, 0 }, graph.CalculatePath(3, 0));

			// Unlinking nodes in the graph afterwards leaves this clone unchanged, as its own
			// CalculatePath shows further down.
			var saved = (Graph)graph.Clone();
			graph.UnlinkNodes(1, 3);
			Assert.Equal(new[] { 0, 2, 3 }, graph.CalculatePath(0, 3));
			graph.UnlinkNodes(2, 3);
			// With both links into 3 removed there is no path, and null is returned.
			Assert.Null(graph.CalculatePath(0, 3));
			Assert.Equal(new[] { 0, 1, 3 }, saved.CalculatePath(0, 3));

			// CalculateAllPath searches once from node 0; GetPath then reads the path to any node,
			// or null where the node cannot be reached.
			graph.CalculateAllPath(0);
			Assert.Equal(new[] { 0, 2 }, graph.GetPath(2));
			Assert.Null(graph.GetPath(3));
			graph.LinkNodes(0, 7, 1);	// outside the graph: ignored
			Assert.Null(graph.CalculatePath(0, 7));
		}

		static IxtaVel.ResNotifyStageQuestStart QuestWithBoss(uint bossId, uint satisfaction)
		{
			return new IxtaVel.ResNotifyStageQuestStart
			{
				stage = new Stage.StageData { stage_id = 3 },
				boss_nums = 1,
				boss_data = new[] { new Stage.StageBossData { boss_id = bossId, eat_count = 2 } },
				cond_nums = 1,
				cond_data = new[] {
					new Stage.StageQuestClearCond {
						condition = Stage.SRAGE_QUEST_CONDITION.SQ_COND_BOSS_SATISFY,
						param00 = bossId, param01 = satisfaction, validate_flg = 1,	// its own bit: the goal
					},
				},
			};
		}

		/// <summary>
		/// The quest id stored in SharedData and the boss id the condition names; the tests check
		/// that both come back from the manager.
		/// </summary>
		const uint QuestID = 5, BossID = 100;

		/// <summary>
		/// The quest the server accepted (its reply in SharedData), started by the stage manager: the
		/// boss comes and eats.
		/// </summary>
		static CustomerInfo StartQuestUntilTheBossEats()
		{
			// no battle in the saved game
			var empty = new System.IO.MemoryStream(new byte[16]);
			Stage.Boss.Deserialize(new System.IO.BinaryReader(empty), 2);
			var shared = Stage.Manager.SharedData.Instance;
			// The quest data are cleared, then the quest id and the accepted reply are stored, all
			// before the manager wakes.
			shared.TermQuestData();
			shared.QuestId = QuestID;
			shared.AssignQuestData(QuestWithBoss(BossID, 3));
			var manager = Stage.Manager.Instance;

			bool accepted = false;
			// Awake hands over a callback that starts the quest. Calling onComplete at once lets
			// the start finish within this same call, and the flag proves that a new quest was
			// started.
			manager.Awake(onComplete => { accepted = true; onComplete(); });
			Assert.True(accepted);
			Assert.True(manager.IsBattleMode);

			manager.Update();	// the condition asks for its boss
			Assert.Equal(BossID, manager.Boss_GetNextBossId());
			// A second request returns 0 while the first boss is still on the floor.
			Assert.Equal(0u, manager.Boss_GetNextBossId());	// one boss at a time
			Assert.True(shared.BossExistsOnFloor);

			var boss = new CustomerInfo { type = CUSTOMER_TYPE.BOSS, bossId = BossID };
			// SetParamToCustomerInfo ties the boss to the current quest id.
			manager.SetParamToCustomerInfo(boss);
			Assert.Equal(QuestID, boss.challengeQuestId);
			manager.SetEatInfo(boss, new RecipeInfo { id = 1 }, 0.5f);
			// The progress reported follows the value given to SetEatInfo, here half.
			Assert.Equal(0.5f, manager.GetProgressPercent());
			return boss;
		}

		/// <summary>
		/// ... and leaves with its satisfaction.
		/// </summary>
		static List<Stage.Manager.CondBase> PlayQuest(uint satisfaction)
		{
			var manager = Stage.Manager.Instance;
			var boss = StartQuestUntilTheBossEats();
			// The satisfaction is reported twice, with the meal and as the boss's result, before
			// the boss leaves. GetAllConds then holds the settled condition.
			manager.SetEatResult(boss, new List<RecipeInfo> { new RecipeInfo { id = 1 } }, satisfaction);
			manager.SetBossResult(boss, satisfaction);
			manager.Boss_OnLeaveBoss(boss);
			return manager.GetAllConds();
		}

		[Fact]
		public void StageQuestIsWonWhenTheBossIsSatisfied()
		{
			// A satisfaction of 4 meets the goal of 3, so the condition clears and counts as the
			// goal. Progress reaches 1 and the boss is off the floor.
			var conds = PlayQuest(4);
			Assert.Equal(Stage.Manager.CondBase.STATE.CLEAR, conds.Single().State);
			Assert.True(conds.Single().Goal);
			Assert.Equal(1f, Stage.Manager.Instance.GetProgressPercent());
			Assert.False(Stage.Manager.SharedData.Instance.BossExistsOnFloor);
			// AbortBattle ends the quest, so the shared manager starts clean in the next test.
			Stage.Manager.Instance.AbortBattle();
		}

		[Fact]
		public void StageQuestInProgressIsKeptInTheSavedGame()
		{
			var manager = Stage.Manager.Instance;
			var boss = StartQuestUntilTheBossEats();
			// The manager is saved while the boss is still eating, then the quest is aborted and
			// the shared data cleared. Anything seen after Deserialize must therefore come from
			// the stream.
			var saved = new System.IO.MemoryStream();
			manager.Serialize(saved);
			manager.AbortBattle();
			Stage.Manager.SharedData.Instance.TermQuestData();

			manager.Deserialize(new System.IO.BinaryReader(new System.IO.MemoryStream(saved.ToArray())));
			bool accepted = false;
			// This callback never runs: a restored quest is resumed, so Awake does not ask for a
			// new start.
			manager.Awake(onComplete => accepted = true);
			Assert.False(accepted);		// resumed, not started again
			Assert.Equal(QuestID, manager.CurrentQuestId);
			Assert.True(Stage.Manager.SharedData.Instance.BossExistsOnFloor);
			var cond = manager.GetAllConds().Single();
			Assert.Equal(Stage.Manager.CondBase.STATE.ACTIVE, cond.State);

			manager.SetEatResult(boss, new List<RecipeInfo> { new RecipeInfo { id = 1 } }, 3);
			manager.SetBossResult(boss, 3);
			// A satisfaction of exactly 3 is enough to clear the condition.
			Assert.Equal(Stage.Manager.CondBase.STATE.CLEAR, cond.State);
			manager.AbortBattle();
		}

		[Fact]
		public void StageQuestIsLostWhenTheBossLeavesUnsatisfied()
		{
			// A satisfaction of 2 is below the goal of 3, so the boss leaves unsatisfied, the
			// condition fails, and no valid goal condition is left.
			var conds = PlayQuest(2);
			Assert.Equal(Stage.Manager.CondBase.STATE.FAIL, conds.Single().State);
			Assert.False(Stage.Manager.CondBase.ValidGoalCondExists(conds));
			Stage.Manager.Instance.AbortBattle();
		}

		[Fact]
		public void LocalConditionCompletesWhenAllItsParametersAreReached()
		{
			var work = ConditionWork.Instance;
			// Init empties the singleton before the condition list is given.
			work.Init();
			work.InitializeData(new Condition.DataList
			{
				num = 1,
				list = new[] {
					new Condition.Data {
						// Key 9 belongs to quest 4 and has 2 parameters, both of which must be
						// reached before the key completes.
						key = 9, quest_id = 4, num = 2,
						parameter = new[] {
							new Condition.Parameter { cid = 262, param1 = 500, param2 = 3 },	// recipe 500, 3 at once
							new Condition.Parameter { cid = 258, param2 = 1000 },				// earn 1000
						},
					},
				},
			});

			// ConditionCheck(cid, param1, param2) counts only when the cid and param1 match and
			// param2 reaches the target, so recipe 501, and recipe 500 with 2, leave the progress
			// at 0.
			work.ConditionCheck(262, 501, 5);	// another recipe
			work.ConditionCheck(262, 500, 2);	// too few
			Assert.Equal(0f, work.QuestProgress(4));
			work.ConditionCheck(262, 500, 3);
			// One of the two parameters reached gives a progress of 0.5.
			Assert.Equal(0.5f, work.QuestProgress(4));
			Assert.False(work.IsComp());
			// While no key is complete, the dictionary is null rather than empty.
			Assert.Null(work.GetCompleteKeyDictionary());

			// The 1200 earned reaches 1000, so with both parameters reached key 9 completes and
			// maps to quest 4.
			work.ConditionCheck(258, 0, 1200);
			Assert.True(work.IsComp());
			Assert.Equal(4, work.GetCompleteKeyDictionary()[9]);
			// A quest with no condition gives a progress of -1.
			Assert.Equal(-1f, work.QuestProgress(7));

			// Once the key is removed nothing is complete and nothing is left to check.
			work.RemoveCondition(9);
			Assert.False(work.IsComp());
			Assert.Empty(work.GetCheckKeyList());
		}
	}
}
