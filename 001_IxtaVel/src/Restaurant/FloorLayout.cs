/*
 * Wraps an IsometricMap grid for the restaurant: it converts between world positions and grid
 * cells and builds a graph whose nodes are furniture-free cells. From that graph it works out
 * which chairs and cooking tables can be reached, the entrance cell, the chef's start cell and the
 * cooker counts. SetMap must come first, then UpdateMap. UpdateMap rebuilds the graph, then seats
 * and usable doors, then the entrance from the main door, then cookers and the chef cell, and
 * finally the popularity flags; each step reads what the step before it produced. Later path
 * queries run on m_graph, either on a temporary clone or by computing paths from a start cell.
 * Food stock calls are passed on to the map, and changes to what is served re-run CheckPopular,
 * which writes its results into RestaurantWork.Instance.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;


using MapSystem;
using Restaurant;


namespace Restaurant
{

/// <summary>
/// レストラン用のマップ（床、壁の情報）
/// </summary>
public class FloorLayout
{
    /// <summary>
    /// Unit steps in grid (x, y), indexed by rotation 0 to 3. Grid x maps to world z and grid y to
    /// world x, so entry r points the same way that ToWorldRot(r) turns world +z; for example,
    /// entry 1 is grid +y, world +x, a 90 degree turn about Y.
    /// </summary>
    private static readonly Vector2[] m_rotTbl = new Vector2[]{
        new Vector2( 1.0f,  0.0f),  // Forward
        new Vector2( 0.0f,  1.0f),  // Right
        new Vector2(-1.0f,  0.0f),  // Backward
        new Vector2( 0.0f, -1.0f),  // Left
    };

    /// <summary>
    /// Names for indices into m_rotTbl; Num equals the table length and is the loop bound wherever
    /// all four neighbours are examined.
    /// </summary>
    private enum DirKind {
        Forward = 0,
        Right,
        Backward,
        Left,
        Num,
    }

    private IsometricMap    m_map = null;                   // マップ情報

    /// <summary>
    /// Grid size copied from the map by UpdateMap; IsOutOfRange, ToIndex and the graph size all
    /// depend on these values, so they must be set before CreateGraph runs.
    /// </summary>
    private int     m_max_x = 0;                        // 最大グリッドX座標
    private int     m_max_y = 0;                        // 最大グリッドY座標
    /// <summary>
    /// Main door cell with any -1 wall coordinate clamped to 0, i.e. the first floor cell inside
    /// the door; it is the start for CheckPath and the fallback for the chef and butler positions.
    /// </summary>
    private int     m_entrance_x = 0;                   // 出入り口の座標X
    private int     m_entrance_y = 0;                   // 出入り口の座標Y
    /// <summary>
    /// Chef start cell chosen by UpdateFirstChefPos: a free cell beside a cooking table found near
    /// the grid centre, or the entrance when none is found.
    /// </summary>
    private int     m_chef_x = 0;                       // シェフが最初にいる座標X
    private int     m_chef_y = 0;                       // シェフが最初にいる座標Y
    /// <summary>
    /// Graph over m_max_x * m_max_y nodes indexed by ToIndex, with unit-weight links between
    /// adjacent furniture-free cells; rebuilt by CreateGraph and cleared by ResetMap.
    /// </summary>
    private Graph   m_graph = null;                     // 通路として使える床のグラフ

    private SeatInfo[]  m_availableSeats;               // 利用できる座席情報

    /// <summary>
    /// Doors that have a path to at least one kept seat, filled by UpdateAvailableSeats; MainDoor
    /// prefers these doors.
    /// </summary>
    private HashSet<MapSystem.Furniture> availableDoors; // 利用できるドア情報
    private CookerInfo[]    m_availableCookers;         // 利用できる料理器具情報
    /// <summary>
    /// Four slots: index 0 counts serving table cells and indices 1 to 3 count cooking table cells
    /// having bit 0, 1 or 2 of their cooking table type. The available array counts only cells the
    /// chef can reach; the placed array counts every cell.
    /// </summary>
    private int[]           m_availableCookerNums;      // 利用できる料理器具数
    private int[]           m_placedCookerNums;         // 及びその配置数
    /// <summary>
    /// Set when a chair that found a free table has no path from any door; such chairs are left out
    /// of m_availableSeats.
    /// </summary>
    private bool            m_unuseSeat;                // 使われていない（マップから到達できない）座席がある
    /// <summary>
    /// Set when a chair has no free dining table beside it, or when, after pairing, some dining
    /// table cell has no kept seat.
    /// </summary>
    private bool            m_notPairSeat;              // 個別に使用されるセットになっていない座席がある
    private bool            m_unuseCooker;              // 使われていない（マップから到達できない）料理器具がある

    /// <summary>
    /// World position of the main door cell itself, which lies outside the grid when the door sits
    /// in a wall row at coordinate -1.
    /// </summary>
    private Vector3 m_doorPos = new Vector3();          // ドアのワールド座標
    private float m_distToDoor = 1.0f;                  // ドアとナビメッシュとの距離

    /// <summary>
    /// Found by scene path in SetMap; ShowSmoke and EraseSmoke do nothing while it is null.
    /// </summary>
    private CookerEffect    m_cooker_effect = null;

    public int MaxX
    {
        get { return m_max_x; }
    }

    public int MaxY
    {
        get { return m_max_y; }
    }

    /// <summary>
    /// ワールド座標からグリッド座標に変換
    /// </summary>
    public static void ToCellPos(out int x, out int y, Vector3 world_pos)
    {
        // Grid x comes from world z and grid y from world x, reversing ToWorldPos; e.g. world
        // (3.5, 0, 2.5) gives z - 0.5 = 2 and x - 0.5 = 3, so cell (2, 3).
        x = MathUtil.FloatToNearestInt(world_pos.z - 0.5f);
        y = MathUtil.FloatToNearestInt(world_pos.x - 0.5f);
    }

    /// <summary>
    /// グリッド座標からワールド座標に変換
    /// </summary>
    public static Vector3 ToWorldPos(int x, int y)
    {
        // Cell centres sit at half-unit offsets with the axes swapped, so cell (2, 3) maps to
        // world (3.5, 0, 2.5) on the ground plane.
        return new Vector3(y + 0.5f, 0.0f, x + 0.5f);
    }

    public static UnityEngine.Quaternion ToWorldRot(int rot)
    {
        // Each rotation step is a quarter turn about the vertical axis, e.g. rot 2 gives 180
        // degrees.
        return Quaternion.Euler(0.0f, 90 * rot, 0.0f);
    }

    private static void GetNeighborFromRot(out int x, out int y, int rot, FloorLayout.DirKind kind)
    {
        // Combines a furniture rotation with a relative direction; with both in 0 to 3 the sum is
        // at most 6, so a single wrap of 4 keeps it in range. For example, rot 3 plus Backward (2)
        // is 5, wrapped to 1, giving offset (0, 1).
        rot += (int)kind;
        if (rot > 3)
        {
            rot -= 4;
        }
        x = (int)m_rotTbl[rot].x;
        y = (int)m_rotTbl[rot].y;
    }

    /// <summary>
    /// フロアサイズを取得する
    /// </summary>
    public void GetFloorSize(out int x, out int y)
    {
        x = m_max_x;
        y = m_max_y;
    }

    /// <summary>
    /// ドアの外側の座標を取得
    /// </summary>
    public Vector3 GetOutdoorPos()
    {
        return m_doorPos;
    }

    /// <summary>
    /// 方向キから方向ベクトルを返す
    /// </summary>
    public static Vector3 GetDir(int dirkind)
    {
        // Values outside 0 to 3 yield a zero vector instead of an index error.
        if (dirkind < 0 || dirkind > 3) { return Vector3.zero; }

        // Swaps the table's components into world axes, e.g. dirkind 0 (grid +x) gives world (0,
        // 0, 1).
        return new Vector3(m_rotTbl[dirkind].y, 0.0f, m_rotTbl[dirkind].x);
    }
    
    ///////////////////////////////////////////////////////////////////////////
    // 通常処理

    /// <summary>
    /// マップディレクターをセット
    /// </summary>
    public void SetMap(IsometricMap isoMap)
    {
        // Seat, door, cooker and graph data derived from the previous map are dropped before the
        // new map is attached; UpdateMap must run before they can be used again.
        ResetMap();

        m_map = isoMap;
        // The smoke effect component is looked up by its scene path each time a map is attached.
        m_cooker_effect = GameObject.Find("Map/CookerEffect").GetComponent<CookerEffect>();
    }

    public void ResetMap()
    {
        // Only the derived collections are cleared; the size, entrance, chef and flag fields keep
        // their old values until UpdateMap runs.
        m_availableSeats = null;
        availableDoors = null;
        m_availableCookers = null;
        m_availableCookerNums = null;
        m_placedCookerNums = null;

        m_graph = null;
    }

    public void ResetAnimationForAllFurniture()
    {
        m_map.ResetAnimationForAllFurniture();
    }

    /// <summary>
    /// 配置されているドアを取得する
    /// </summary>
    public IEnumerable<MapSystem.Furniture> Doors
    {
        // Filters the live furniture list on each enumeration, so the result reflects the map's
        // current contents.
        get { return m_map.Furnitures.Where(furniture => furniture.Data.Type == MapSystem.FurnitureType.Door); }
    }

    /// <summary>
    /// 出入り口として使うドア
    /// </summary>
    private MapSystem.Furniture MainDoor
    {
        get
        {
            // AvailableDoors is only assigned by UpdateAvailableSeats, so inside UpdateMap this
            // property is read after that step.
            IEnumerable<MapSystem.Furniture> doors = AvailableDoors;
            // When no door reaches any seat, every placed door becomes a candidate.
            if (!doors.Any())
            {
                doors = Doors;
            }
            // Doors in the y = -1 wall get odd keys 2X+1 and other doors get even keys 2Y, which
            // interleaves both walls by position along them. For example, a door at (2, -1) gets
            // key 5 and one at (-1, 3) gets key 6, so the first one wins. OrderBy is stable, so
            // ties keep enumeration order, and with no doors at all the result is null.
            return doors.OrderBy(door => door.Y < 0 ? 2 * door.X + 1 : 2 * door.Y).FirstOrDefault();
        }
    }

    /// <summary>
    /// マップ更新時処理
    /// </summary>
    public void UpdateMap()
    {
        // マップサイズを更新
        m_max_x = m_map.NumGridsX;
        m_max_y = m_map.NumGridsY;

        // グラフを更新
        CreateGraph();

        // 使う席を更新
        UpdateAvailableSeats();

        // 出入り口位置を更新
        MapSystem.Furniture mainDoor = MainDoor;
        // The door position keeps the raw coordinates: a wall door at (3, -1) gives world (-0.5,
        // 0, 3.5), outside the floor, while the entrance below becomes (3, 0).
        m_doorPos = ToWorldPos(mainDoor.X, mainDoor.Y);
        m_entrance_x = Mathf.Max(0, mainDoor.X);
        m_entrance_y = Mathf.Max(0, mainDoor.Y);

        // 料理器具配置を更新
        UpdateAvailableCookers();

        // 人気料理の判定を更新
        CheckPopular();

        // 人気家具の判定を更新
        CheckPopularFurniture();
    }

    #region リソースのロード

    public MapLoadResult LoadFoodResource(int recipe_id)
    {
        // Wraps the map's load result in a MapLoadResult for the caller.
        return new MapLoadResult( m_map.LoadFoodResource(recipe_id) );
    }

    #endregion

    #region Getter/Setter
    // 敷地情報に属する関数

    #region 座席
    /// <summary>
    /// 座席情報を取得する
    /// </summary>
    public SeatInfo[] GetAvailableSeats()
    {
        // Null until UpdateMap has run after SetMap or ResetMap.
        return m_availableSeats;
    }

    /// <summary>
    /// 利用できるドアを取得する
    /// </summary>
    public IEnumerable<MapSystem.Furniture> AvailableDoors
    {
        get { return availableDoors; }
    }

    /// <summary>
    /// 利用できるテーブルと椅子のセットの数を取得する
    /// </summary>
    public int GetAvailableSeatsCount()
    {
        // Counts the chair-table pairs kept by UpdateAvailableSeats, i.e. only pairs reachable
        // from a door.
        return m_availableSeats.Length;
    }

    /// <summary>
    /// テーブルに座れない椅子（=接客できない席）があるかどうか
    /// </summary>
    public bool GetUnuseSeat()
    {
        return m_unuseSeat;
    }

    /// <summary>
    /// 個別に使用されるセットになっていない席があるかどうか
    /// </summary>
    public bool GetNotPairSeat()
    {
        return m_notPairSeat;
    }
    #endregion

    #region 調理器具
    /// <summary>
    /// 利用できる料理器具の情報を取得
    /// </summary>
    public CookerInfo[] GetAvailableCookers()
    {
        return m_availableCookers;
    }

    /// <summary>
    /// 利用できる料理器具のタイプ毎の数を取得
    /// </summary>
    public int GetAvailableCookerNum(RECIPE_COOKWARE cookware)
    {
        // Returns 0 before the cooker scan has run; otherwise it indexes the four-slot array by
        // the enum's integer value.
        if (m_availableCookerNums == null) { return 0; }
        return m_availableCookerNums[(int)cookware];
    }

    /// <summary>
    /// 利用できる配膳台の数を取得
    /// </summary>
    public int GetAvailableServingTableNum()
    {
        if (m_availableCookerNums == null) { return 0; }
        // Slot 0 holds serving table cells, which are counted whether or not the chef can reach
        // them.
        return m_availableCookerNums[0];
    }

    /// <summary>
    /// マップから到達できない調理器具があるかどうか
    /// </summary>
    public bool GetUnuseCooker()
    {
        return m_unuseCooker;
    }

    /// <summary>
    /// 配置されている料理器具のタイプ毎の数を取得
    /// </summary>
    public int GetPlacedCookerNum(RECIPE_COOKWARE cookware)
    {
        if (m_placedCookerNums == null) { return 0; }
        // Unlike the available count, this count includes cooking table cells with no reachable
        // side.
        return m_placedCookerNums[(int)cookware];
    }
    #endregion

    /// <summary>
    /// 指定した座標が通行可能か（範囲内で家具が置かれていないか）
    /// </summary>
    public bool IsPassable(int x, int y)
    {
        // Out-of-range cells count as blocked, which keeps graph links and neighbour probes inside
        // the grid.
        if (IsOutOfRange(x, y)) { return false; }
        var cell = m_map.GetFurnitureCell(x, y);
        // Only furniture is considered here; nothing else occupying a cell affects the result.
        return cell == null;
    }

    /// <summary>
    /// 該当する座標が椅子か
    /// </summary>
    public bool IsSeat(int x, int y)
    {
        // Empty cells, cells with no parent furniture, and any furniture type other than Chair all
        // give false.
        if( IsOutOfRange(x, y) ) { return false; }

        // マップデータを獲得
        MapSystem.FurnitureCell cell = m_map.GetFurnitureCell(x, y);
        if (cell == null)
        {
            return false;
        }

        // 家具情報を参照する
        MapSystem.Furniture pFurniture = cell.Parent;
        if (pFurniture == null)
        {
            return false;
        }

        if (pFurniture.Data.Type == MapSystem.FurnitureType.Chair)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// 該当する座標がテーブルか
    /// </summary>
    public bool IsDiningTable(int x, int y)
    {
        if( IsOutOfRange(x, y) ) { return false; }

        // マップデータを獲得
        MapSystem.FurnitureCell cell = m_map.GetFurnitureCell(x, y);
        if (cell == null)
        {
            return false;
        }

        // 家具情報を参照する
        MapSystem.Furniture pFurniture = cell.Parent;

        return (pFurniture != null) && (pFurniture.Data.Type == MapSystem.FurnitureType.DiningTable);
    }

    /// <summary>
    /// 該当する座標が料理器具か
    /// </summary>
    public bool IsCooker(int x, int y, out MapSystem.FurnitureType type, out int cooking_table_type)
    {
        type = FurnitureType.None;
        cooking_table_type = 0;

        if (IsOutOfRange(x, y)) { return false; }

        // マップデータを獲得
        MapSystem.FurnitureCell cell = m_map.GetFurnitureCell(x, y);
        if (cell == null)
        {
            return false;
        }

        // 家具情報を参照する
        MapSystem.Furniture pFurniture = cell.Parent;
        if (pFurniture == null)
        {
            return false;
        }
        if (pFurniture.Data.Type == MapSystem.FurnitureType.CookingTable ||
            pFurniture.Data.Type == MapSystem.FurnitureType.ServingTable)
        {
            // Serving tables report their type but keep cooking_table_type at 0.
            type = pFurniture.Data.Type;
            if (pFurniture.Data.Type == MapSystem.FurnitureType.CookingTable)
            {
                // The raw CookingTableType is treated as a bit set; UpdateAvailableCookers maps
                // bit i to cookware slot i + 1.
                cooking_table_type = (int)pFurniture.Data.CookingTableType;

                const int shared_types = 0x03;

                // 下位２種類の調理器具は兼用可能
                if ((cooking_table_type & shared_types) != 0)
                {
                    // Having either of the two lowest bits grants both: type 1 or 2 becomes 3 and
                    // type 5 becomes 7, while type 4 stays 4.
                    cooking_table_type |= shared_types;
                }
                
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// タップされた座標から料理器具の情報を獲得
    /// </summary>
    public TableInfo GetTable(Vector2 screen_pos, FurnitureType furnitureType)
    {
        // Returns null until UpdateAvailableCookers has filled the cooker list.
        if (m_availableCookers == null) { return null; }

        MapSystem.FurnitureCell cell = m_map.PickFurniture(screen_pos, furnitureType);
        if (cell == null) { return null; }

        // 座標が一致するテーブルを探す
        FurnitureType type = cell.Parent.Data.Type;
        // Stays 0 when no reachable cooker matches, so a table the chef cannot reach still yields
        // a TableInfo, with path direction 0.
        int path_dir = 0;
        foreach( CookerInfo info in m_availableCookers )
        {
            if (info.Type != type) { continue; }

            // 家具のタイプが一致したので座標をチェック
            int x;
            int y;
            info.GetPos(out x, out y);
            MapSystem.IntVector2 pos = cell.Position;
            // A cooker matches only when both its type and its grid cell equal the picked cell's;
            // each cell of a multi-cell cooker has its own CookerInfo.
            if (pos.x != x || cell.Position.y != y) { continue; }

            path_dir = info.PathDir;
            break;
        }

        return new TableInfo(cell, path_dir);
    }
    /// <summary>
    /// 指定したスクリーン位置にある家具をタッチする
    /// </summary>
    public void TapFurniture(Vector2 screenPosition)
    {
        // Only furniture of the two OR-combined types can be picked, and the tap is passed to the
        // furniture that owns the hit cell.
        var cell = m_map.PickFurniture(screenPosition, FurnitureType.Etc | FurnitureType.WallDecoration);
        if (cell != null)
        {
            cell.Parent.OnTapped();
        }
    }

    /// <summary>
    /// 指定したスクリーン位置にあるドアかをチェックする
    /// </summary>
    public bool CheckDoor(Vector2 screen_pos)
    {
        // No type filter is passed here, so whatever cell is picked is then checked for a Door
        // parent.
        MapSystem.FurnitureCell cell = m_map.PickFurniture(screen_pos);
        if (cell == null) { return false; }

        MapSystem.Furniture parent = cell.Parent;
        if (parent == null || parent.Data.Type != MapSystem.FurnitureType.Door) { return false; }

        return true;
    }

    /// <summary>
    /// 指定した座標の家具セルを取得する
    /// </summary>
    public MapSystem.FurnitureCell GetFurnitureCell(int x, int y)
    {
        return m_map.GetFurnitureCell( x, y );
    }

    public void SetNextServingTable(MapSystem.Furniture servingTable)
    {
        m_map.SetNextServingTable(servingTable);
    }

    /// <summary>
    /// ダイニングテーブルに料理を置く
    /// </summary>
    public bool PutFoodOnTheTable(MapSystem.FurnitureCell diningTableCell, int recipe_id)
    {
        // Popularity depends on which recipes are on serving tables, so it is recomputed only when
        // placing the food succeeded.
        bool result = m_map.SetFoodOnDiningTable(diningTableCell, recipe_id);
        if (result)
        {
            CheckPopular();
        }
        return result;
    }

    /// <summary>
    /// サービングテーブルの料理を取り除く
    /// テーブルで料理を取った時に発生
    /// </summary>
    public void RemoveFoodOnServingTable(int food_id, int num)
    {
        // The removal needs a dining table cell to route food through, so with no kept seat
        // nothing is removed.
        if (m_availableSeats == null || m_availableSeats.Length < 1)
        {
            return;
        }

        // Each round places food on this table and then clears it, which takes one serving from
        // the matching serving table and leaves nothing on the dining table.
        MapSystem.FurnitureCell dummyDiningTable = m_availableSeats[0].TableCell;   // ダミーのテーブルに置いて片付けることで取り除く

        foreach (var recipeId in m_map.RecipeIDsOnServingTable)
        {
            MapSystem.IServingTable servingTable = m_map.GetServingTableByRecipeID(recipeId);
            
            // Matches by serving table ID rather than recipe ID; food_id is the same kind of ID
            // that GetFoodID returns.
            if (servingTable.ServingTableID == food_id)
            {
                // Repeats once per serving, e.g. num 3 takes three servings; only the first
                // matching table is drained.
                for (int ii = 0; ii < num; ++ii) 
                {
                    m_map.SetFoodOnDiningTable(dummyDiningTable, recipeId);
                    m_map.UnsetFoodOnDiningTable(dummyDiningTable);
                }
                break;
            }
        }
    }

    /// <summary>
    /// テーブルの料理をマップから削除する
    /// </summary>
    public void PutFoodAway(MapSystem.FurnitureCell diningTableCell)
    {
        m_map.UnsetFoodOnDiningTable(diningTableCell);
    }

    /// <summary>
    /// 食べた料理の出力用 お金
    /// </summary>
    public void CreateMoneyOnTable(MapSystem.FurnitureCell diningTableCell)
    {
        m_map.CreateMoneyOnTable(diningTableCell);
    }

    /// <summary>
    /// サービングテーブルに料理をインスタンス化する
    /// </summary>
    /// <returns>成功したか</returns>
    public bool AddFoodStock(int recipe_id, int num, int food_id)
    {
        // CheckPopular runs even when nothing was added; success means at least one serving was
        // placed.
        int added = m_map.AddFoods(recipe_id, num, food_id);
        
        CheckPopular();
        
        return (added > 0);
    }

    /// <summary>
    /// 配膳台の料理をすべて破棄する
    /// 破棄した料理のIDと数を返す
    /// </summary>
    public void ClearFoodStock(int x, int y, out int food_id, out int num)
    {
        MapSystem.FurnitureCell cell = m_map.GetFurnitureCell(x, y);
        if (cell == null)
        {
            DebugUtil.LogError("FurnitureCell == null");
        }

        // Clearing moves the table's food into the map's discard queue, which is expected to hold
        // exactly that one entry afterwards.
        m_map.ClearFoodsOnServingTable(cell);

        // A count other than one is only logged; a single entry is still dequeued below.
        if (m_map.DiscardedFoodsCount != 1)
        {
            DebugUtil.LogError("DiscardedFoodsCount != 1");
        }

        // Dequeuing reports the cleared table's ID and serving count and empties the queue for the
        // next clear.
        MapSystem.IServingTable discarded = m_map.DequeueDiscardedFood();
        food_id = discarded.ServingTableID;
        num = discarded.NumServings;

        CheckPopular();
    }

    /// <summary>
    /// レシピidが一致する料理のIDを探す。存在しなければ-1。
    /// </summary>
    public int GetFoodID(int recipe_id)
    {
        // -1 means no serving table currently holds this recipe.
        MapSystem.IServingTable servingTable = m_map.GetServingTableByRecipeID(recipe_id);
        if (servingTable == null)
        {
            return -1;
        }

        return servingTable.ServingTableID;
    }

    /// <summary>
    /// GetFoodIDと同じ。あわせて置ける残り数と上限数を求める。
    /// 該当する料理がなければ、空いている配膳台のIDを返す。
    /// </summary>
    public int GetFoodID(int recipe_id,out int rest_space,out int limit)
    {
        MapSystem.IServingTable servingTable = m_map.GetServingTableByRecipeID(recipe_id);
        if (servingTable != null)
        {
            limit = servingTable.FurnitureData.MaxServingsPerServingTableCell;
            // The free capacity is the limit minus the current servings, e.g. a limit of 10 with 7
            // servings leaves 3.
            rest_space = limit - servingTable.NumServings;
            return servingTable.ServingTableID;
        }

        // When no table holds the recipe, an empty serving table is offered with its full capacity
        // free; if there is none, the result is -1 with zero space and limit.
        servingTable = m_map.PeekUnservedServingTable();
        if (servingTable == null)
        {
            limit = 0;
            rest_space = 0;
            return -1;
        }

        limit = servingTable.FurnitureData.MaxServingsPerServingTableCell;
        rest_space = limit;
        return servingTable.ServingTableID; 
    }

    /// <summary>
    /// 家具配置ランキング
    /// </summary>
    public FurnitureGenreRankingInfo[] GetFurnitureRanking()
    {
        List<FurnitureGenreRankingInfo> infoList = new List<FurnitureGenreRankingInfo>();

        // The array is sized by the largest enum value plus one, so every genre value can index it
        // directly even if the values are not contiguous.
        Array genres = Enum.GetValues(typeof(FURNITURE_GENRE));
        int genreNum = 0;
        foreach (FURNITURE_GENRE genre in genres)
        {
            if ((int)genre > genreNum)
            {
                genreNum = (int) genre;
            }
        }
        genreNum += 1;
        
        int[] genreValue = new int[genreNum];

        MapSystem.FurnitureData mapData;
        FurnitureInfo info;
        // 床材　1マスあたり１ポイント、壁紙　1マスあたり２ポイント
        for (int ii = 0; ii < m_max_x; ++ii)
        {
            for (int jj = 0; jj < m_max_y; ++jj)
            {
                // Each floor cell scores 1 point for its genre.
                mapData = m_map.GetFloor(ii, jj);
                if (mapData != null)
                {
                    info = RestaurantWork.Instance.GetFurnitureInfo(mapData.FurnitureID);
                    ++genreValue[(int) info.genre];
                }

                // Walls along x = -1 are visited only during the first column pass, so each one
                // scores 2 points exactly once.
                if (ii == 0)
                {
                    mapData = m_map.GetWall(-1, jj);
                    if (mapData != null)
                    {
                        info = RestaurantWork.Instance.GetFurnitureInfo(mapData.FurnitureID);
                        genreValue[(int)info.genre] += 2;
                    }
                }
            }
            // Walls along y = -1 are scored once per x. For example, a 3 by 2 grid has 6 floor
            // cells and 2 + 3 wall cells, giving 6 + 10 = 16 points if all share one genre.
            mapData = m_map.GetWall(ii, -1);
            if (mapData != null)
            {
                info = RestaurantWork.Instance.GetFurnitureInfo(mapData.FurnitureID);
                genreValue[(int)info.genre] += 2;
            }
        }

        // 家具 １個あたり３ポイント
        foreach (var furniture in m_map.Furnitures)
        {
            info = RestaurantWork.Instance.GetFurnitureInfo(furniture.Data.FurnitureID);
            // Each placed furniture scores 3 points, however many cells it covers.
            genreValue[(int)info.genre] += 3;
        }
        
        // ポイントから、ランキング情報をつくる
        foreach (var genre in genres)
        {
            // Genre value 0 is scored but left out of the ranking.
            if ((int)genre != 0)
            {
                infoList.Add(new FurnitureGenreRankingInfo((FURNITURE_GENRE)genre, genreValue[(int)genre]));    
            }
        }
        
        // The order comes from FurnitureGenreRankingInfo's own comparison.
        infoList.Sort();

        return infoList.ToArray();
    }

    /// <summary>
    /// 配置されている家具を得る
    /// </summary>
    public IEnumerable<MapSystem.Furniture> Furnitures
    {
        get {return m_map.Furnitures;}
    }

    public MapSystem.FurnitureData GetFurnitureData(int id)
    {
        return m_map.GetFurnitureData(id);
    }

    public void ShowSmoke(TableInfo table)
    {
        MapSystem.Furniture furniture = table.GetFurniture();
        // Does nothing when SetMap found no effect component or the table has no furniture.
        if (m_cooker_effect != null && furniture != null)
        {
            m_cooker_effect.CreateSmoke(furniture);
        }

    }
    public void EraseSmoke(TableInfo table)
    {
        MapSystem.Furniture furniture = table.GetFurniture();
        if (m_cooker_effect != null && furniture != null) 
        {
            m_cooker_effect.Stop(furniture); 
        }
    }
    
    #region ステータスの確認
    /// <summary>
    /// 配膳台に並んでいる全ての料理の数を更新する
    /// </summary>
    /// <param name="foodCounts">servingTableIDの順に配置されていること</param>
    public void UpdateServingFoodNums(int[] foodCounts)
    {
        bool isDirty = false;

        List<MapSystem.ServingTableManager.ServingTable> discardList = new List<ServingTableManager.ServingTable>();
        
        foreach( MapSystem.IServingTable table in m_map.ServedServingTables)
        {
            // IDs are 1-based positions in foodCounts, so IDs of 0 or below, or past the end of
            // the array, are logged and skipped.
            if (table.ServingTableID <= 0 || foodCounts.Length < table.ServingTableID )
            {
                DebugUtil.LogError("invalid ServingTableID.");
                continue;
            }

            // For example, ServingTableID 3 reads foodCounts[2].
            int num = foodCounts[table.ServingTableID - 1];
            if (num == table.NumServings)
            {
                continue;
                // 料理の数が以前と一致していたら飛ばし
            }

            isDirty = true;

            DebugUtil.Log("ServingTableID:" + table.ServingTableID + " recipe:" + table.RecipeID + " num:" + table.NumServings + "->" + num);
            
            int max = table.FurnitureData.MaxServingsPerServingTableCell;
            // Servings beyond a table's capacity are added to the stored foods save data under the
            // serving table ID; e.g. capacity 10 and a count of 13 store 3 and keep 10 on the
            // table.
            int over = num - max;
            if (over > 0)
            {
                DebugUtil.LogWarning("Serving table overflowed. Regard as be eaten.");
                // あふれた分は食べられたことにして貯蔵分に加える
                Dictionary<int, int> dic = RestaurantWork.Instance.LocalSaveData.m_stored_foods;
                if (dic.ContainsKey(table.ServingTableID) == false)
                {
                    dic[table.ServingTableID] = over;
                }
                else
                {
                    dic[table.ServingTableID] += over;
                }
                num = max;
            }
            // An increase is only logged; the new count is still applied below.
            if (table.NumServings < num)
            {
                // 数が増えるのはおかしい
                DebugUtil.LogWarning("NumServings increased.");
            }

            // Writing NumServings needs the concrete ServingTable type, so every served table here
            // is expected to be of that type.
            ServingTableManager.ServingTable servingTable = (MapSystem.ServingTableManager.ServingTable)table;
            // Empty tables are cleared after the loop rather than inside it, so the served-table
            // sequence is not changed while it is being enumerated.
            if (num <= 0)
            {
                // 空になった配膳台は後でまとめて片付ける
                discardList.Add(servingTable);
            }
            else
            {
                servingTable.NumServings = num;
            }
        }

        // 空になった配膳台の料理を片付ける
        foreach (MapSystem.ServingTableManager.ServingTable servingTable in discardList)
        {
            if(m_map.DiscardedFoodsCount > 0)
            {
                DebugUtil.LogError("DiscardedFoodsCount > 0");
            }
            // Each clear pushes an entry into the discard queue and ClearDiscardedFoods empties it
            // again, so the queue should be empty before each table is cleared.
            m_map.ClearFoodsOnServingTable(servingTable.ServingTableCell);
            m_map.ClearDiscardedFoods();
        }
    }

    /// <summary>
    /// 料理の種類の数を返す。配膳台に料理がない場合は、０。
    /// </summary>
    public int GetServingFoodKindCount()
    {
        // Counts the recipe entries on serving tables; the result is 0 when nothing is served.
        return m_map.RecipeIDsOnServingTable.Count();
    }

    /// <summary>
    /// 現在の配膳台の料理の数を返す
    /// </summary>
    public int GetServingFoodCount()
    {
        int num = 0;
        foreach(MapSystem.Furniture furniture in m_map.Furnitures)
        {
            if (furniture.Data.Type != MapSystem.FurnitureType.ServingTable)
            {
                continue;
            }

            // Sums servings over every cell of every serving table; cells that are not
            // ServingTableCell are skipped.
            foreach(MapSystem.FurnitureCell cell in furniture.Cells)
            {
                MapSystem.ServingTableCell servingCell = cell as MapSystem.ServingTableCell;
                if (servingCell == null)
                {
                    continue;
                }

                num += servingCell.NumServings;
            }
        }

        return num;
    }

    /// <summary>
    /// 提供されている料理のIDを返す
    /// </summary>
    public IEnumerable<int> GetServingFoodsID()
    {
        return m_map.RecipeIDsOnServingTable;
    }


    /// <summary>
    /// 配膳台にある料理IDをランダム選択
    /// </summary>
    public int RandomServingFoodID()
    {
        // 0 is the "no food" result here and in the other random pickers below.
        var recipes = m_map.RecipeIDsOnServingTable;
        if (!recipes.Any())
        {
            return 0;
        }
        
        return RandomUtil.RandomElement(recipes);
    }

    /// <summary>
    /// 配膳台にある料理のうち人気料理IDをランダム選択
    /// </summary>
    public int RandomServingPopularFoodID()
    {
        // 現在配膳台に並んでいる料理
        var recipes = m_map.RecipeIDsOnServingTable;
        if (!recipes.Any())
        {
            return 0;
        }
        List<int> list = new List<int>();

        // 現在人気の料理
        int[] discoverd = RestaurantWork.Instance.PopularRecipes;
        // Without a popular recipe list nothing can be chosen, so the result is the same 0 as for
        // empty tables.
        if (discoverd == null)
        {
            return 0;
        }

        // 現在配膳台に並んでいる料理のうち、人気料理を集める
        int recipe_num = recipes.Count();
        // Keeps the popular list's order and multiplicity: a recipe repeated in PopularRecipes is
        // added once per repeat, which raises its chance of being picked.
        foreach (int n in discoverd)
        {
            for (int m = 0; m < recipe_num; m++)
            {
                if (recipes.ElementAt(m) == n)
                {
                    list.Add(n);
                    break;
                }
            }
        }
        if (list.Count <= 0)
        {
            return 0;
        }

        // Unity's integer Range excludes the upper bound, so the index always falls within the
        // list.
        int random = UnityEngine.Random.Range(0, list.Count);
        return list[random];
    }

    /// <summary>
    /// 配膳台にある料理のうち、指定したアイドルが「好きな料理」である料理をひとつランダムで選ぶ
    /// 注意：
    /// 配膳台のその料理はまだ確保しません。
    /// 呼び出して返って来た値を注文に利用した場合には、
    /// どこかの時点で同時に「IDが返ってきた料理を配膳台上で確保する」
    /// ような処理が必要です。
    /// </summary>
    /// <param name="idol_id">アイドルID</param>
    /// <returns>レシピID。</returns>
    public int RandomServingLikeFoodID(int idol_id)
    {
        // Both liked and favourite recipes count as a match.
        return RandomServingIdolSelectedFoodID(idol_id, info => info.IsLikedByIdol(idol_id) || info.IsFavoriteByIdol(idol_id));
    }

    /// <summary>
    /// 配膳台にある料理のうち、指定したアイドルが嫌いな料理である料理をひとつランダムで選ぶ
    /// 注意：
    /// 配膳台のその料理はまだ確保しません。
    /// 呼び出して返って来た値を注文に利用した場合には、
    /// どこかの時点で同時に「IDが返ってきた料理を配膳台上で確保する」
    /// ような処理が必要です。
    /// </summary>
    /// <param name="idol_id">アイドルID</param>
    /// <returns>レシピID。</returns>
    public int RandomServingDislikeFoodID(int idol_id)
    {
        // Both disliked and abhorred recipes count as a match.
        return RandomServingIdolSelectedFoodID(idol_id, info => info.IsDislikedByIdol(idol_id) || info.IsAbhorByIdol(idol_id));
    }

    /// <summary>
    /// 配膳台にある料理のうち、指定したアイドルが嫌いな料理ではない料理をひとつランダムで選ぶ
    /// 注意：
    /// 配膳台のその料理はまだ確保しません。
    /// 呼び出して返って来た値を注文に利用した場合には、
    /// どこかの時点で同時に「IDが返ってきた料理を配膳台上で確保する」
    /// ような処理が必要です。
    /// </summary>
    /// <param name="idol_id">アイドルID</param>
    /// <returns>レシピID。</returns>
    public int RandomServingNoDislikeFoodID(int idol_id)
    {
        // Excludes disliked and abhorred recipes, so unlike the other two pickers this also
        // matches recipes the idol has no opinion about.
        return RandomServingIdolSelectedFoodID(idol_id, info => !info.IsDislikedByIdol(idol_id) && !info.IsAbhorByIdol(idol_id));
    }

    public int[] GetRecipeIDs(Predicate<RecipeInfo> predicate)
    {
        var work = RestaurantWork.Instance;

        // Looks up each served recipe's RecipeInfo and keeps the IDs that pass the predicate, in
        // serving table order.
        return m_map.RecipeIDsOnServingTable.Where(id => predicate(work.GetRecipeInfo(id))).ToArray();
    }

    public IEnumerable<int> RecipeIDsOnServingTable
    {
        get { return m_map.RecipeIDsOnServingTable; }
    }

    public IEnumerable<RecipeInfo> RecipesOnServingTable
    {
        get { return RecipeIDsOnServingTable.Select(i => RestaurantWork.Instance.GetRecipeInfo(i)); }
    }

    /// <summary>
    /// 配膳台にある料理のうち、条件に合う料理をひとつランダムで選ぶ
    /// 注意：
    /// 配膳台のその料理はまだ確保しません。
    /// 呼び出して返って来た値を注文に利用した場合には、
    /// どこかの時点で同時に「IDが返ってきた料理を配膳台上で確保する」
    /// ような処理が必要です。
    /// </summary>
    /// <param name="idol_id">アイドルID</param>
    /// <param name="predicate">料理の選択条件</param>
    /// <returns>レシピID。</returns>
    private int RandomServingIdolSelectedFoodID(int idol_id, Predicate<RecipeInfo> predicate)
    {
        // Non-positive idol IDs return 0 before any filtering, the same value as "no match".
        if (idol_id <= 0) { return 0; }

        int[] ids = GetRecipeIDs(predicate);

        if (ids.Length == 0)
        {
            return 0;
        }
        else
        {
            // Every matching recipe is equally likely, since Unity's integer Range excludes the
            // upper bound.
            return ids[UnityEngine.Random.Range(0, ids.Length)];
        }
    }
    #endregion

    #endregion Getter/Setter

    #region 敷地情報の加工
    // 敷地情報を必要に応じて擬似的に変更する関数

    /// <summary>
    /// 使う席を更新
    /// </summary>
    private void UpdateAvailableSeats()
    {
        List<SeatInfo> seatList = new List<SeatInfo>();
        m_unuseSeat = false;
        m_notPairSeat = false;

        // During the tutorial, cell (0, 1) is cut out of the graph for this whole computation so
        // that no seat path uses it; it is linked again at the end.
        if (RestaurantManager.Instance.IsTutorial)
        {
            UnlinkSpecifyPos (0, 1);
        }

        // 椅子を探す
        foreach( MapSystem.Furniture furniture in m_map.Furnitures.Where(f => f.Data.Type == MapSystem.FurnitureType.Chair) )
        {
            // 椅子を取得
            foreach( MapSystem.FurnitureCell cell in furniture.Cells ) 
            {
                // Each chair cell claims at most one dining table cell; tables already claimed in
                // seatList are skipped, so two chairs cannot share a table cell.
                MapSystem.FurnitureCell tableCell = GetFreeTableInFrontOfChair(cell, seatList);
                if (tableCell == null)
                {
                    m_notPairSeat = true;
                    continue;
                }

                // 椅子のグリッドを取得
                int x = cell.Position.x;
                int y = cell.Position.y;

                // 椅子からドアまで行けるか確認しつつ、ドア情報を集める
                List<PathInfo> pathInfos = new List<PathInfo>();
                int connectNeighbor = 0x00;
                foreach( MapSystem.Furniture door in Doors )
                {
                    // Doors in a wall row have coordinate -1; clamping gives the floor cell just
                    // inside, e.g. (3, -1) becomes (3, 0).
                    int dx = Mathf.Max(0, door.X);
                    int dy = Mathf.Max(0, door.Y);
                    // The goal is the chair cell and the start is the door cell. The true flag
                    // temporarily links both to their free neighbours, because the chair cell
                    // holds furniture and gets no links from CreateGraph.
                    Vector3[] path = FindPath(x, y, dx, dy, true);
                    if (path == null) { continue; }

                    pathInfos.Add(
                        new PathInfo {
                            Door = door,
                            Path = path,
                        }
                    );

                    int doorIdx = ToIndex(dx, dy);
                    // 椅子を中心に周りを調べ、ドアとつながっているかどうか確認
                    for (int ii = 0; ii < (int)DirKind.Num; ++ii)
                    {
                        // A rotatable chair's facing side is where its table stands, so that side
                        // is not probed.
                        if ( furniture.Data.Rotatable && furniture.Rotation == ii) { continue; }
                        int nx = x + (int)m_rotTbl[ii].x;
                        int ny = y + (int)m_rotTbl[ii].y;

                        // 外なら無視
                        if (IsOutOfRange(nx, ny) || GetFurnitureCell(nx, ny) != null) { continue; }

                        // ドアのマスならつながっている
                        if (nx == dx && ny == dy)
                        {
                            // Bit ii marks that the chair's neighbour in direction ii is
                            // reachable, and bits accumulate over all doors; e.g. a chair at (2,
                            // 2) whose free cell (1, 2) connects to a door sets bit 2, value 0x04.
                            connectNeighbor |= (0x01 << (ii & 0x1f));
                            continue;
                        }

                        // ドアまで行けるか確認
                        int nodeIdx = ToIndex(nx, ny);
                        // Unlike FindPath, this queries m_graph without temporary links, so the
                        // neighbour must be reachable through free cells alone.
                        if ( null != m_graph.CalculatePath( doorIdx, nodeIdx ) )
                        {
                            connectNeighbor |= (0x01 << (ii & 0x1f));
                        }
                    }
                }

                // ドアまで行ける席だけを使うことにする
                if (pathInfos.Any())
                {
                    // A seat is kept when at least one door reaches it; its paths and neighbour
                    // bitmask cover every door that does.
                    seatList.Add(new SeatInfo(cell, tableCell, pathInfos, connectNeighbor));
                }
                else
                {
                    m_unuseSeat = true;
                }
            }
        }

        // Built from kept seats only, so a door that reaches no chair is left out.
        availableDoors = new HashSet<MapSystem.Furniture>();
        foreach (SeatInfo seat in seatList)
        {
            foreach (PathInfo pathInfo in seat.PathInfos)
            {
                availableDoors.Add(pathInfo.Door);
            }
        }

        m_availableSeats = seatList.ToArray();

        // 個別に使用されるセットになっているか確認
        if (m_notPairSeat == false)
        {
            // When every chair found a table, any dining table cell left unclaimed means a table
            // without a usable chair; tables beside chairs that no door reaches also count,
            // because those seats were not kept.
            for (int yy = 0; yy < m_max_y; ++yy)
            {
                for (int xx = 0; xx < m_max_x; ++xx)
                {
                    if( IsFreeTable( GetFurnitureCell(xx, yy), seatList )) {
                        m_notPairSeat = true;
                        // Forces the outer loop to end as well after the first hit.
                        yy = m_max_y;
                        break;
                    }
                }
            }
        }

        if (RestaurantManager.Instance.IsTutorial)
        {
            // Relinks (0, 1) only to neighbours that are currently passable.
            LinkSpecifyPos (0, 1);
        }
    }

    /// <summary>
    /// 使う席を更新するために使用する関数
    /// 椅子の前にあるテーブルを獲得する
    /// </summary>
    private MapSystem.FurnitureCell GetFreeTableInFrontOfChair(MapSystem.FurnitureCell chairCell, IEnumerable<SeatInfo> seats)
    {
        // A rotatable chair looks only at the table it faces; other chairs take the first free
        // table in direction order 0, 1, 2, 3.
        if (chairCell.Parent.Data.Rotatable)
        {
            return GetFreeTable(chairCell.Position, chairCell.Parent.Rotation, seats);
        }
        
        for (int i = 0; i < (int)DirKind.Num; ++i)
        {
            var tableCell = GetFreeTable(chairCell.Position, i, seats);
            if (tableCell != null)
            {
                return tableCell;
            }
        }

        return null;
    }

    /// <summary>
    /// 使う席を更新するために使用する関数
    ///  指定方向にあって、まだ使われていないテーブルのセルを取得する
    /// </summary>
    private MapSystem.FurnitureCell GetFreeTable(MapSystem.IntVector2 position, int direction, IEnumerable<SeatInfo> seats)
    {
        var nextX = position.x + (int)m_rotTbl[direction].x;
        var nextY = position.y + (int)m_rotTbl[direction].y;
        var nextCell = GetFurnitureCell(nextX, nextY);
        return IsFreeTable(nextCell, seats) ? nextCell : null;
    }

    /// <summary>
    /// 使う席を更新するために使用する関数
    /// テーブルがまだセットになっていないか
    /// </summary>
    private bool IsFreeTable(MapSystem.FurnitureCell cell, IEnumerable<SeatInfo> seats)
    {
        // A cell is free when it is a dining table cell and no seat in the list already holds it;
        // cells are compared by reference.
        return cell != null
            && cell.Parent.Data.Type == MapSystem.FurnitureType.DiningTable 
            && !seats.Any(seat => seat.TableCell == cell);
    }

    /// <summary>
    /// 料理器具配置を更新する
    /// </summary>
    private void UpdateAvailableCookers()
    {
        // シェフの座標を更新
        UpdateFirstChefPos();

        // 料理器具を探す
        List<CookerInfo> cookerList = new List<CookerInfo>();
        // Slot 0 is serving tables and slots 1 to 3 follow cooking table type bits 0 to 2; both
        // arrays are recreated, so counts never carry over from the previous map.
        m_availableCookerNums = new int[4];
        m_placedCookerNums = new int[4];       
        m_unuseCooker = false;
        // The chef cell must already be set, which UpdateFirstChefPos above has done.
        int chef_idx = ToIndex(m_chef_x, m_chef_y);
        for( int yy = 0; yy < m_max_y; yy++) 
        {
            for (int xx = 0; xx < m_max_x; xx++)
            {
                MapSystem.FurnitureType type;
                int cooking_table_type;
                if (!IsCooker(xx, yy, out type, out cooking_table_type))
                {
                    continue;
                }

                // つながっているかどうか確認
                int connect_neighbor = 0;
                // Every in-range neighbour except the entrance cell is tested: the chef's own cell
                // counts directly, and other cells need a graph path from the chef's cell.
                for (int ii = 0; ii < (int)DirKind.Num; ++ii)
                {
                    int nx = xx + (int)m_rotTbl[ii].x;
                    int ny = yy + (int)m_rotTbl[ii].y;

                    // 外なら無視
                    if (IsOutOfRange(nx, ny)) { continue; }

                    // 入り口は省く
                    if (nx == m_entrance_x && ny == m_entrance_y) { continue; }

                    // シェフと同じマスだった場合
                    if (nx == m_chef_x && ny == m_chef_y)
                    {
                        connect_neighbor |= (0x01 << (ii & 0x1f));
                        continue;
                    }

                    // たどり着けるかどうか確認
                    int node_idx = ToIndex(nx, ny);
                    if ( null == m_graph.CalculatePath(chef_idx, node_idx) )
                    {
                        continue;
                    }

                    // つながっているセルとして登録
                    connect_neighbor |= (0x01 << (ii & 0x1f));
                }
                // Only cells with at least one reachable side become CookerInfo entries; the side
                // bitmask is kept for the path direction.
                if (connect_neighbor > 0)
                {
                    cookerList.Add(new CookerInfo(xx, yy, type, cooking_table_type, connect_neighbor));
                }

                // 器具の数を更新
                if( type == MapSystem.FurnitureType.ServingTable ) 
                {
                    // Serving tables count as available even when no side is reachable.
                    m_availableCookerNums[0]++;
                    m_placedCookerNums[0]++;
                } 
                else 
                {
                    for( int ii = 0; ii < 3; ii++ ) 
                    {
                        // For example, a shared type 3 cell that is reachable adds one to slots 1
                        // and 2; if it is unreachable, it adds only to the placed counts and sets
                        // m_unuseCooker.
                        if ((cooking_table_type & (1 << ii)) != 0)
                        {
                            if (connect_neighbor > 0)
                            {
                                m_availableCookerNums[ii+1]++;
                            }
                            else
                            {
                                m_unuseCooker = true;
                            }
                            m_placedCookerNums[ii+1]++;
                        }
                    }
                }
            }
        }

        m_availableCookers = cookerList.ToArray();
    }

    /// <summary>
    /// 料理器具配置見直し
    /// シェフの初期位置を料理器具に隣接した座標に再定義（全部がふさがれていたら、玄関）
    /// </summary>
    private void UpdateFirstChefPos()
    {
        // The search starts at the grid centre, e.g. (4, 3) on an 8 by 6 grid.
        int x = m_max_x / 2;
        int y = m_max_y / 2;
        int rot;

        // 真ん中に料理器具がなかったら周りを探す
        int neighbor = CheckAvailableCooker(x, y);
        if (neighbor == 0)
        {
            // A random first direction varies which cell of each ring is tried first.
            rot = UnityEngine.Random.Range(0, (int)DirKind.Num);
            int linear = 0;
            int laps = 0;
            // The search runs until dist reaches twice the larger grid side; cells outside the
            // grid are simply rejected by IsCooker.
            int dist = 0;

            // 周りを調べていく
            while (dist < m_max_x * 2 || dist < m_max_y * 2)
            {
                // Starts a new ring: step one cell outward, turn, and then walk dist cells along
                // each of the four sides.
                if (laps == 0)
                {
                    x += (int)m_rotTbl[rot].x;
                    y += (int)m_rotTbl[rot].y;
                    ++rot;
                    rot &= 0x03;
                    linear = ++dist;
                    laps = 4;
                }
                neighbor = CheckAvailableCooker(x, y);
                if (neighbor != 0) { break; }

                // Moving diagonally by the current and next direction walks a diamond at the same
                // Manhattan distance. For example, with dist 1 and first direction 0, the checks
                // visit (cx+1, cy), (cx, cy+1), (cx-1, cy) and (cx, cy-1) around the centre (cx,
                // cy).
                x += (int)m_rotTbl[rot].x + (int)m_rotTbl[(rot + 1) & 0x03].x;
                y += (int)m_rotTbl[rot].y + (int)m_rotTbl[(rot + 1) & 0x03].y;

                if (--linear <= 0)
                {
                    if (--laps > 0)
                    {
                        ++rot;
                        rot &= 0x03;
                        linear = dist;
                    }
                }
            }
        }

        // 初期位置を決定
        m_chef_x = m_entrance_x;
        m_chef_y = m_entrance_y;
        // When no usable cooking table is found, the chef starts at the entrance.
        if( neighbor == 0 ) { return; }

        // Sides are tried in the order Right, Forward, Backward, Left, and the first free one
        // becomes the chef cell; since neighbor is nonzero here, one side always matches.
        int[] search = new int[4] { (int)DirKind.Right, (int)DirKind.Forward, (int)DirKind.Backward, (int)DirKind.Left };
        foreach (int dir in search)
        {
            int nx = x + (int)m_rotTbl[dir].x;
            int ny = y + (int)m_rotTbl[dir].y;

            if ((neighbor & (0x01 << (dir & 0x1f))) != 0)
            {
                m_chef_x = nx;
                m_chef_y = ny;
                break;
            }
        }
    }

    /// <summary>
    /// 指定したグリッドが調理台で、その周囲に通行可能なマスがあるかを調べる
    /// </summary>
    private int CheckAvailableCooker(int x, int y)
    {
        MapSystem.FurnitureType type;
        int cooking_table_type;

        if (!IsCooker(x, y, out type, out cooking_table_type) || type != MapSystem.FurnitureType.CookingTable)
        {
            return 0;
        }

        int neighbor = 0x00;
        // A bit only needs the neighbour to be inside the grid and free of furniture, not
        // reachable from anywhere.
        for (int dir = 0; dir < (int)DirKind.Num; ++dir)
        {
            int nx = x + (int)m_rotTbl[dir].x;
            int ny = y + (int)m_rotTbl[dir].y;

            // 外または家具があるマスは無視
            if ( IsPassable(nx, ny) ) // IsPassableは家具がある場所を弾く
            { 
                neighbor |= 0x01 << (dir & 0x1f);
            }
        }
        return neighbor;
    }

    /// <summary>
    /// 一致する料理器具の情報からその位置の通路情報を返す
    /// </summary>
    /// <param name="cooker_info">料理器具あたり判定情報</param>
    public TableInfo GetTableFromCookerInfo(CookerInfo cooker_info)
    {
        int tx, ty;
        cooker_info.GetPos(out tx, out ty);

        MapSystem.FurnitureCell cell = m_map.GetFurnitureCell(tx, ty);
        // The path direction comes from the cooker scan, so it reflects the sides that were
        // reachable from the chef at that time.
        return new TableInfo(cell, cooker_info.PathDir);
    }

    /// <summary>
    /// map 変更を受けてグラフを作成する
    /// </summary>
    private void CreateGraph()
    {
        // There is one node per cell, furniture cells included, so ToIndex values stay valid; only
        // free cells get links.
        m_graph = new Graph( m_max_x * m_max_y );

        // 通行可能なマス同士をグラフとしてリンクする
        for(int yy = 0; yy < m_max_y; yy++)
        {
            for( int xx = 0; xx < m_max_x; xx++ ) 
            {
                if( IsPassable(xx, yy) == false ) { continue; }
                
                // Linking each free cell only to its +x and +y neighbours visits every adjacent
                // pair of free cells once; LinkGraphNodes skips the link when the neighbour is
                // blocked or outside the grid.
                LinkGraphNodes(xx, yy, xx + 1, yy);
                LinkGraphNodes(xx, yy, xx, yy + 1);
            }
        }
    }


    private int ToIndex(int x, int y)
    {
        // Cells are numbered along y within each x, with stride m_max_y; e.g. with m_max_y 5, cell
        // (2, 3) is 13. Indices are distinct only for in-range cells.
        return x * m_max_y +  y;
    }

    private void FromIndex(int index, out int x, out int y)
    {
        // The reverse of ToIndex: 13 with m_max_y 5 gives x = 2, y = 3.
        x = index / m_max_y;
        y = index % m_max_y;
    }

    private void LinkGraphNodes(int start_x, int start_y, int end_x, int end_y)
    {
        // Only the end cell is tested, so a furniture cell can be the start; FindPath relies on
        // this to attach an occupied endpoint.
        if (!IsPassable(end_x, end_y)) { return; }

        int start_idx = ToIndex(start_x, start_y);
        int end_idx = ToIndex(end_x, end_y);
        m_graph.LinkNodes(start_idx, end_idx, 1);
    }

    private void UnlinkGraphNodes(int start_x, int start_y, int end_x, int end_y)
    {
        int start_idx = ToIndex(start_x, start_y);
        int end_idx = ToIndex(end_x, end_y);
        // Removes the link without checking passability or range.
        m_graph.UnlinkNodes(start_idx, end_idx);
    }

    private void LinkGraphNodesToAllSides(int x, int y)
    {
        LinkGraphNodes(x, y, x + 1, y);
        LinkGraphNodes(x, y, x - 1, y);
        LinkGraphNodes(x, y, x, y + 1);
        LinkGraphNodes(x, y, x, y - 1);
    }

    private void UnlinkGraphNodesToAllSides(int x, int y)
    {
        UnlinkGraphNodes(x, y, x + 1, y);
        UnlinkGraphNodes(x, y, x - 1, y);
        UnlinkGraphNodes(x, y, x, y + 1);
        UnlinkGraphNodes(x, y, x, y - 1);
    }

    /// <summary>
    /// 出入り口から指定した座標へ行く経路を算出する
    /// </summary>
    private Vector3[] FindPath(int x, int y)
    {
        // Starts at the entrance cell and takes the given cell as the goal, using temporary
        // endpoint links.
        return FindPath(x, y, m_entrance_x, m_entrance_y, true);
    }

    /// <summary>
    /// 指定した座標から指定した座標へ行く経路を算出する
    /// </summary>
    private Vector3[] FindPath(int x, int y, int start_x, int start_y, bool unlink_goal)
    {
        int goal = ToIndex(x, y);
        // The clone is restored below on both the success and the failure path, so temporary links
        // added here never outlive this call.
        Graph saved_graph = (Graph)m_graph.Clone();
        if (unlink_goal)
        {
            // Links both endpoints to their free neighbours, so a path can begin or end on a cell
            // that holds furniture.
            LinkGraphNodesToAllSides(x, y);
            LinkGraphNodesToAllSides(start_x, start_y);
        }

        int[] path;
        int start = ToIndex(start_x, start_y);

        if (start != goal)
        {
            path = m_graph.CalculatePath(start, goal);
            if ( path == null )
            {
                m_graph = saved_graph;
                return null;
            }
        }
        else
        {
            // When start and goal are the same cell, the path is a single point at that cell's
            // centre.
            path = new int[] { goal };
        }

        // The capacity is only a size hint; every node of the path is converted.
        List<Vector3> pathVec3 = new List<Vector3>(path.Length - 1);
        for (int i = 0; i < path.Length; ++i)
        {
            int x1, y1;
            FromIndex(path[i], out x1, out y1);
            // Each node becomes its cell-centre world position, in the order CalculatePath
            // returned.
            pathVec3.Add( ToWorldPos(x1, y1) );
        }
        m_graph = saved_graph;
        return pathVec3.ToArray();
    }

    /// <summary>
    /// 指定した座標から目標の座標まで行く経路を算出する
    /// </summary>
    public Vector3[] FindPath(Vector3 start, Vector3 goal, bool unlink_goal = true)
    {
        int start_x;
        int start_y;
        ToCellPos(out start_x, out start_y, start);

        int x, y;
        ToCellPos(out x, out y, goal);

        // The private overload takes the goal first and the start second.
        return FindPath(x, y, start_x, start_y, unlink_goal);
    }

    /// <summary>
    /// 指定した座標からアイドルの座標へ経路を算出する
    /// 目的地(アイドル)のマップ座標が他のキャラクターで埋まっていたとしても
    /// 経路探索する
    /// </summary>
    public Vector3[] FindPathToIdol(Vector3 start, Vector3 goal)
    {
        int start_x;
        int start_y;
        ToCellPos(out start_x, out start_y, start);

        int x, y;
        ToCellPos(out x, out y, goal);

        // Endpoints are temporarily linked only when the goal cell is blocked by furniture or lies
        // outside the grid; otherwise the graph is searched as it is.
        return FindPath(x, y, start_x, start_y, !IsPassable(x, y));
    }

    /// <summary>
    /// 指定した座標から家具の周囲のマスへいける経路を算出する
    /// 周囲のマスごとに経路が見つかるので、複数の経路を返す
    /// </summary>
    public List<Vector3[]> FindPathToFurniture(Vector3 start, Furniture to)
    {
        List<Vector3[]> pathList = new List<Vector3[]>();

        int start_x, start_y;
        ToCellPos(out start_x, out start_y, start);

        int start_idx = ToIndex(start_x, start_y);
        // CalculateAllPath must run before the GetPath calls below, which then read paths from
        // this start cell.
        m_graph.CalculateAllPath(start_idx);

        HashSet<int> hash = new HashSet<int>();

        // Collects each free orthogonal neighbour of the furniture. The set removes neighbours
        // shared by two of its cells, and the furniture's own cells are never added because they
        // hold furniture.
        Action<int, int> AddReachablePos = (int x, int y) => {
            if (IsPassable(x, y))
            {
                hash.Add(ToIndex(x, y));
            }
        };

        // Floors and walls are rejected with an error and an empty list; FindPathToFloorWall
        // covers them.
        if (to.Data.Type == FurnitureType.Floor || to.Data.Type == FurnitureType.Wall)
        {
            DebugUtil.LogError("RestaurantFloorLayout.FindPathToFurniture: furniture is floor or wall.");
            return pathList;
        }

        foreach (MapSystem.FurnitureCell cell in to.Cells)
        {
            int x, y;
            x = cell.Position.x;
            y = cell.Position.y;

            AddReachablePos(x + 1, y);
            AddReachablePos(x - 1, y);
            AddReachablePos(x, y - 1);
            AddReachablePos(x, y + 1);
        }

        // Yields one path per reachable side cell, in the set's enumeration order.
        foreach (int i in hash)
        {
            var path = m_graph.GetPath(i);
            if (path != null)
            {
                pathList.Add(ToWorldPath(path));
            }
        }

        return pathList;
    }

    #region マップ
    /// <summary>
    /// 指定した床または壁へ行ける経路のリストを取得
    /// </summary>
    /// <param name="furniture_id">経路を検証したい面のID</param>
    public List<Vector3[]> FindPathToFloorWall(Vector3 start, int furniture_id)
    {
        int start_x;
        int start_y;
        ToCellPos(out start_x, out start_y, start);

        int start_idx = ToIndex(start_x, start_y);
        // GetPath in check_path reads results from this single computation, so it must come first.
        m_graph.CalculateAllPath(start_idx);

        List<Vector3[]> path_list = new List<Vector3[]>();
        // 指定したマスの経路があるか探す
        Action<int, int, int> check_path = delegate(int x, int y, int id) {
            // Probe cells outside the grid are ignored.
            if (IsOutOfRange(x, y)) { return; }

            int[] path = m_graph.GetPath(ToIndex(x, y));
            if (path != null) {
                path_list.Add(ToWorldPath(path));
            }
        };

        MapSystem.FurnitureData data = m_map.GetFurnitureData(furniture_id);
        // For a floor, every grid cell carrying that floor ID is a target.
        if (data.Type == MapSystem.FurnitureType.Floor)
        {
            Action<int, int> probe = delegate(int x, int y) {
                MapCell cell = m_map.GetMapCell(x, y);
                if (cell.FloorWallData.FurnitureID != furniture_id) { return; }
                check_path(x, y, furniture_id);
            };
            foreach (var n in Enumerable.Range(0, m_map.NumGridsX))
            {
                foreach (var i in Enumerable.Range(0, m_map.NumGridsY))
                {
                    probe(n, i);
                }
            }
        }
        else if (data.Type == MapSystem.FurnitureType.Wall)
        {
            // 調査位置と、通行調査位置
            Action<int,int,int,int> probe = delegate(int x, int y, int fx, int fy) {
                // Walls sit at coordinate -1; the path is checked to the floor cell in front of
                // each wall, at coordinate 0.
                MapCell cell = m_map.GetMapCell(x, y);
                if (cell.FloorWallData.FurnitureID != furniture_id) { return; }
                check_path(fx, fy, furniture_id);
            };
            foreach (var n in Enumerable.Range(0, m_map.NumGridsX))
            {
                // Walls along y = -1 for each x; e.g. wall (4, -1) is approached at (4, 0).
                probe(n, -1, n, 0);
            }
            foreach (var n in Enumerable.Range(0, m_map.NumGridsY))
            {
                // Walls along x = -1 for each y, each approached from (0, y).
                probe(-1, n, 0, n);
            }
        }
        else
        {
            // エラー
            DebugUtil.LogError("Restaurant.FloorLayout.FindPathToFloorWall: furniture is not floor or wall.");
        }

        return path_list;
    }

    /// <summary>
    /// マップインデックス列をワールドのベクトル列へ
    /// </summary>
    private Vector3[] ToWorldPath(IEnumerable<int> path_idx)
    {
        // The capacity is only a size hint; every index is converted to its cell-centre position
        // in order.
        int count = path_idx.Count();
        List<Vector3> path_list = new List<Vector3>(count - 1);
        foreach (int idx in path_idx)
        {
            int x, y;
            FromIndex(idx, out x, out y);
            path_list.Add(ToWorldPos(x, y));
        }
        return path_list.ToArray();
    }

    /// <summary>
    /// 指定位置から到達可能な家具のIDをすべて列挙する
    /// </summary>
    public int[] GetReachableFurnitureIDs(Vector3 start)
    {
        HashSet<int> hash = new HashSet<int>();

        int start_x;
        int start_y;
        ToCellPos(out start_x, out start_y, start);

        int start_idx = ToIndex(start_x, start_y);
        m_graph.CalculateAllPath(start_idx);

        // 指定したマスの経路があるか探す
        Action<int, int, int> check_path = delegate(int x, int y, int id) {
            // Once an ID is in the set, later probes for it return immediately without a path
            // lookup.
            if (hash.Contains(id)) { return; }
            if (IsOutOfRange(x, y)) { return; }

            if (m_graph.GetPath(ToIndex(x, y)) != null) {
                hash.Add(id);
            }
        };

        Action<int, int> probe_floor = delegate(int x, int y) {
            MapCell cell = m_map.GetMapCell(x, y);
            int id = cell.FloorWallData.FurnitureID;  // 床のIDで経路を確かめる
            check_path(x, y, id);
        };

        Action<int, int, int, int> probe_wall = delegate(int x, int y, int fx, int fy) {
            MapCell cell = m_map.GetMapCell(x, y);
            int id = cell.FloorWallData.FurnitureID;  // 壁のIDで、手前のマスへの経路を確かめる
            check_path(fx, fy, id);
        };

        Action<MapSystem.Furniture> probe_furniture = delegate(MapSystem.Furniture furniture)
        {
            foreach (MapSystem.FurnitureCell cell in furniture.Cells)
            {
                int x, y;
                MapSystem.IntVector2 pos = cell.Position;
                x = pos.x;
                y = pos.y;

                // A furniture ID counts as reachable when any orthogonal neighbour of any of its
                // cells has a path from the start.
                check_path(x + 1, y, furniture.Data.FurnitureID);
                check_path(x - 1, y, furniture.Data.FurnitureID);
                check_path(x, y - 1, furniture.Data.FurnitureID);
                check_path(x, y + 1, furniture.Data.FurnitureID);
            }
        };

        foreach (var x in Enumerable.Range(0, m_map.NumGridsX))
        {
            foreach (var y in Enumerable.Range(0, m_map.NumGridsY))
            {
                probe_floor(x, y);
            }
        }

        foreach (var n in Enumerable.Range(0, m_map.NumGridsX))
        {
            probe_wall(n, -1, n, 0);
        }
        foreach (var n in Enumerable.Range(0, m_map.NumGridsY))
        {
            probe_wall(-1, n, 0, n);
        }

        foreach (MapSystem.Furniture f in m_map.Furnitures)
        {
            probe_furniture(f);
        }

        // The returned IDs are distinct, in the set's enumeration order.
        return hash.ToArray();
    }
    #endregion

    #endregion 敷地情報の加工

    #region 特殊な座標
    /// <summary>
    /// 自分の番が来たときにシェフが立ち位置に戻る座標
    /// </summary>
    public Vector3 GetFirstChefPos()
    {
        // Valid after UpdateMap has chosen the chef cell.
        return ToWorldPos(m_chef_x, m_chef_y);
    }

    /// <summary>
    /// 給仕が待機する場所を求める
    /// 玄関に程近く、人とかぶらないところがよい
    /// </summary>
	public Vector3 GetFirstButlerPos(params Vector3[] escape_pos)
	{
        // Searches outward from the entrance, starting with direction 1 and skipping cells that
        // hold any of the given positions; the entrance itself is only returned as the fallback.
        return GetAroundPassablePos(m_entrance_x, m_entrance_y, 1, escape_pos);
	}

    /// <summary>
    /// もう一人のシェフ用に、立ち位置を決める
    /// </summary>
    public Vector3 GetFirstOtherChefPos()
    {
        // For example, an 8 by 6 grid starts from (2, 3).
        int x = m_max_x/4;
        int y = m_max_y/2;

        Vector3 start = ToWorldPos(x, y);
        // CheckPath fails for the entrance cell and for unreachable cells; in that case a nearby
        // reachable cell is searched for with a random first direction.
        if(!CheckPath(x, y))
        {
            start = GetAroundPassablePos(x, y, UnityEngine.Random.Range(0,4),null);
        }
        // シェフの立ち位置まで行けない場所なら、シェフの立ち位置を使う
        if(FindPath(start,ToWorldPos(m_chef_x, m_chef_y),false) != null){
			// The false flag means no temporary links, so the path must run through free cells the
			// whole way between both points.
			return start;
		}
        // Used when the chosen start cannot reach the chef cell through free cells.
        return ToWorldPos(m_chef_x,m_chef_y);
    }

    /// <summary>
    /// 指定した座標の周りで通行可能な位置を取得
    /// </summary>
    /// <param name="first_dir">回転方向</param>
	private Vector3 GetAroundPassablePos(int x, int y, int first_dir, Vector3[] escape_pos)
    {
        // The centre cell is never tested, because the first step already moves one cell out; the
        // ring walk matches the one in UpdateFirstChefPos.
        int dir = first_dir;
        int linear = 0;
        int laps = 0;
        int dist = 0;

        // 均等に周囲を見ていく
        while (dist < m_max_x * 2 || dist < m_max_y * 2)
        {
            if (laps == 0)
            {
                // 回る回数がなくなったら、外側へ
                x += (int)m_rotTbl[dir].x;
                y += (int)m_rotTbl[dir].y;
                ++dir;
                dir &= 0x03;
                linear = ++dist;
                laps = 4;
            }
            // A candidate must be inside the grid and reachable from the entrance, which also
            // rules out the entrance cell.
            if (!IsOutOfRange(x, y) && CheckPath(x, y))
            {
                bool findFriend = false;
                if(escape_pos != null){
                    int escape_x, escape_y;
					foreach(Vector3 xyz in escape_pos){
	
						// Positions are compared as cells, so a position anywhere within a cell
						// blocks that cell.
						ToCellPos(out escape_x, out escape_y, xyz);
						if(x == escape_x && y == escape_y){
							findFriend = true;
							break;
						}
					}
				}
				if(!findFriend) {
                    return ToWorldPos(x, y);
                }
            }

            // 右ナナメに進む
            x += (int)m_rotTbl[dir].x + (int)m_rotTbl[(dir + 1) & 0x03].x;
            y += (int)m_rotTbl[dir].y + (int)m_rotTbl[(dir + 1) & 0x03].y;

            if (--linear <= 0)
            {
                if (--laps > 0)
                {
                    // 方向転換
                    ++dir;
                    dir &= 0x03;
                    linear = dist;
                }
            }
        }

        // Fallback when no ring within twice the larger grid side yields a cell.
        return ToWorldPos(m_entrance_x, m_entrance_y);
    }

    /// <summary>
    /// 指定位置を経路に含める
    /// </summary>
    public void LinkSpecifyPos(int x, int y)
    {
        // Links are added directly to m_graph and persist until the next CreateGraph; only free
        // neighbours are linked.
        LinkGraphNodes(x, y, x + 1, y);
        LinkGraphNodes(x, y, x - 1, y);
        LinkGraphNodes(x, y, x, y + 1);
        LinkGraphNodes(x, y, x, y - 1);
    }

    /// <summary>
    /// 指定位置を経路に含めないようにする
    /// </summary>
    public void UnlinkSpecifyPos(int x, int y)
    {
        // Cuts the cell off in m_graph directly, unlike FindPath's clone-and-restore, so it stays
        // cut until it is relinked or the graph is rebuilt.
        UnlinkGraphNodes(x, y, x + 1, y);
        UnlinkGraphNodes(x, y, x - 1, y);
        UnlinkGraphNodes(x, y, x, y + 1);
        UnlinkGraphNodes(x, y, x, y - 1);
    }

    /// <summary>
    /// 出入り口から指定位置に行けるかどうか
    /// </summary>
    private bool CheckPath(int x, int y)
    {
        int target = ToIndex(x, y);
        int start = ToIndex(m_entrance_x, m_entrance_y);
        if (start == target)
        {
            // The entrance counts as unreachable from itself, which keeps the butler and the
            // second chef from starting on it.
            return false;
        }
        return m_graph.CalculatePath(start, target) != null;
    }
    #endregion 特殊な座標

    #region 以下特殊な処理

    /// <summary>
    /// 指定座標の家具を獲得
    /// </summary>
    private MapSystem.Furniture GetFurniture(int x, int y)
    {
        if (IsOutOfRange(x, y)) { return null; }

        // マップデータを獲得
        MapSystem.FurnitureCell cell = m_map.GetFurnitureCell(x, y);
        return cell == null ? null : cell.Parent;
    }

    /// <summary>
    /// 指定した座標が範囲外か調べる
    /// </summary>
    private bool IsOutOfRange(int x, int y)
    {
        // Valid cells run from 0 to m_max_x - 1 and from 0 to m_max_y - 1; wall cells at -1 are
        // out of range.
        if( x < 0 || x >= m_max_x) { return true; }
        if( y < 0 || y >= m_max_y) { return true; }
        return false;
    }
 
    #endregion 以下特殊な処理

    #region 特殊なデータテーブル

    public enum Icon
    {
        Connecting = 0,
    }

    #endregion 特殊な定数テーブル

    #region 人気判定
    /// <summary>
    /// 配膳台のレシピのうち、お気に入りアイドルの好きな料理があるかをチェック
    /// </summary>
    /// <returns>存在したらtrue</returns>
    private static bool RecipeLikedByFavoriteIdolExists(IEnumerable<int> serving_recipes)
    {
        int idolId = RestaurantWork.Instance.FavoriteIdolID;
        // A non-positive favourite idol ID means no favourite is set.
        if (idolId <= 0) { return false; }

        // Both liked and favourite recipes count.
        return serving_recipes.Select(id => RestaurantWork.Instance.GetRecipeInfo(id)).Any(recipe => recipe.IsLikedByIdol(idolId)
                        || recipe.IsFavoriteByIdol(idolId));
    }

    /// <summary>
    /// 人気判定
    /// </summary>
    private bool CheckPopular()
    {
        // Results are written into RestaurantWork as well as returned; a null popular list clears
        // both flags.
        int[] discoveredIDs = RestaurantWork.Instance.PopularRecipes;
        if( discoveredIDs == null ) 
        {
            RestaurantWork.Instance.IsPopular = false;
            RestaurantWork.Instance.IsServingFavoriteIdolLikedFood = false;
            return false;
        }

        var servedIDs = m_map.RecipeIDsOnServingTable;
        // The restaurant is popular when at least one served recipe appears in the popular list.
        RestaurantWork.Instance.IsPopular = discoveredIDs.Intersect(servedIDs).Any();
        RestaurantWork.Instance.IsServingFavoriteIdolLikedFood = RecipeLikedByFavoriteIdolExists(servedIDs);
        return RestaurantWork.Instance.IsPopular;
    }

    /// <summary>
    /// 人気家具の判定
    /// </summary>
    private bool CheckPopularFurniture()
    {
        var furnitures = m_map.Furnitures;

        // A null popular list clears the flag.
        int[] furniture_ids = RestaurantWork.Instance.PopularFurnitures;
        if( furniture_ids == null ) {
            RestaurantWork.Instance.IsPopularFurniture = false;
            return false;
        }

        bool find = false;
        int furniture_num = furniture_ids.Length;
        // Stops at the first placed furniture whose ID is in the popular list.
        foreach (MapSystem.Furniture furniture in furnitures)
        {
            int id = furniture.Data.FurnitureID;
            for (int m = 0; m < furniture_num; m++)
            {
                if (furniture_ids[m] == id)
                {
                    find = true;
                    break;
                }
            }
            if (find) { break; }
        }
        RestaurantWork.Instance.IsPopularFurniture = find;
        return find;
    }
    #endregion
}


}
