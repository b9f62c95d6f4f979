/*
 * Acts as the MonoBehaviour front for a MapSystem.Map: Initialize builds the map and subscribes to
 * its change events, and most public members simply forward to it. A MapState machine, with
 * per-state enter and exit hooks, gates which editing calls are allowed. Furniture placement is
 * done by creating or moving an IItemToPlace, dragging it, and then ending it with
 * EndFurniturePlacement or StoreFurniture. While that happens, a per-ID count of furniture in hand
 * keeps the cached six-unit support point totals (floor, wall, furniture and their sum)
 * consistent. Those totals are recalculated lazily when a dirty flag set by map events or
 * placement calls is read.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
public class IsometricMap : MonoBehaviour
{
	public bool numServingsVisible = false;
    #region public

    // ###########################<Internal Class>###########################
    private class StateBase
    {
        /// <summary>
        /// Both hooks do nothing by default, so states that do not override them (ExpandingRoom,
        /// MovingFurnitures, RecoveringStoredFurnitures) switch with no side effects.
        /// </summary>
        public virtual void OnEnter(IsometricMap isometricMap)
        {
        }

        public virtual void OnExit(IsometricMap isometricMap)
        {
        }
    }

    private class GameState : StateBase
    {
        /// <summary>
        /// Shows every BlindfoldAroundDoor renderer under this object when play resumes, undoing
        /// what OnExit hid.
        /// </summary>
        public override void OnEnter(IsometricMap isometricMap)
        {
            foreach (var renderer
                in isometricMap.GetComponentsInChildren<BlindfoldAroundDoor>())
            {
                renderer.renderer.enabled = true;
            }
        }

        /// <summary>
        /// Runs whenever the map leaves Game for an editing state. It removes food from all dining
        /// tables and resets furniture animation before hiding the BlindfoldAroundDoor renderers.
        /// </summary>
        public override void OnExit(IsometricMap isometricMap)
        {
            isometricMap.map.UnsetFoodsForAllDiningTables();
            // StateがGame出ないときはAnimationを止める。
            isometricMap.ResetAnimationForAllFurniture();

            foreach (var renderer
                in isometricMap.GetComponentsInChildren<BlindfoldAroundDoor>())
            {
                renderer.renderer.enabled = false;
            }
        }
    }

    private class ExpandingRoomState : StateBase
    {
    }

    private class MovingFurnituresState : StateBase
    {
    }

    private class RecoveringStoredFurnituresState : StateBase
    {
    }
    // ###########################</Internal Class>###########################

    /// <summary>状態を表す列挙体</summary>
    public enum State
    {
        Game,
        ExpandingRoom,
        MovingFurnitures,
        RecoveringStoredFurnitures,
    };

	/// <summary>
	/// Stays null until Initialize runs, so every forwarding member below needs Initialize to be
	/// called first.
	/// </summary>
	private MapSystem.Map map = null;

    /// <summary>状態</summary>
    private State state = State.Game;
    /// <summary>
    /// Switching states calls OnExit on the old state before OnEnter on the new one, looking both
    /// up in concreteStates (filled in Awake). Assigning the current value again does nothing, so
    /// no hooks run twice.
    /// </summary>
    public State MapState 
    {
        get
        {
            return state;
        }
        set
        {
            if( state != value )
            {
                concreteStates[state].OnExit(this);
                state = value;
                concreteStates[state].OnEnter(this);
            }
        }
    }

    /// <summary>SEを鳴らすことを当該クラス呼び出し元に委譲するため。</summary>
    public System.Action<string> SePlayer
    {
        // Write-only: the one callback is stored into two static hooks, so it affects every
        // Furniture and FurnitureSePlayer, not just this map.
        set
        {
            MapSystem.Furniture.SePlayer = value;
            FurnitureSePlayer.SePlayer = value;
        }
    }

	public int MaxServingTableCells
	{
		get
		{
			return MapSystem.ServingTableManager.MaxServingTableCells;
		}
	}

	public int NumGridsX
	{
		get
		{
			return map.NumGridsX;
		}
	}

	public int NumGridsY
	{
		get
		{
			return map.NumGridsY;
		}
	}

	public MapSystem.MapCell GetMapCell( int x, int y )
	{
		return map.GetMapCell( x, y );
	}
	
	public MapSystem.FurnitureCell GetFurnitureCell( int x, int y )
	{
		return map.GetFurnitureCell( x, y );
	}

	public MapSystem.FurnitureCell GetFurnitureCell(
	    Vector2 screenPoint, out int mapX, out int mapY )
	{
		return map.GetFurnitureCell( screenPoint, out mapX, out mapY );
	}

	public MapSystem.FurnitureCell GetFurnitureCell( Vector2 screenPoint )
	{
		return map.GetFurnitureCell( screenPoint );
	}

	public void FillFloor( int furnitureID )
	{
		map.FillFloor( furnitureID );
	}

	public void FillWall( int furnitureID )
	{
		map.FillWall( furnitureID );
	}

	public MapSystem.FurnitureData GetFloor( int x, int y )
	{
		return map.GetFloor( x, y );
	}

	public MapSystem.FurnitureData GetWall( int x, int y )
	{
		return map.GetWall( x, y );
	}

	public MapSystem.FurnitureData GetWallFromScreen( Vector2 screenPoint )
	{
		return map.GetWallFromScreen( screenPoint );
	}

	public MapSystem.FurnitureData GetWallDecorationFromScreen( Vector2 screenPoint )
	{
		return map.GetWallDecorationFromScreen( screenPoint );
	}

	public void SetFloor( int x, int y, int furnitureID )
	{
		map.SetFloor( x, y, furnitureID );
	}

	public void SetWall( int x, int y, int furnitureID )
	{
		map.SetWall( x, y, furnitureID );
	}

	public MapSystem.FurnitureCell PickFurniture( Vector2 screenPoint )
	{
		return map.PickFurniture( screenPoint );
	}

	public MapSystem.FurnitureCell PickFurniture(
	    Vector2 screenPoint, MapSystem.FurnitureType furnitureType )
	{
		return map.PickFurniture( screenPoint, furnitureType );
	}

	public MapSystem.ILoadResult LoadFoodResource( int recipeID )
	{
		return map.LoadFoodResource( recipeID );
	}

	/// <summary>
	/// Passes serving table ID 0, so callers that need a specific table must use the three-argument
	/// overload.
	/// </summary>
	public int AddFoods( int recipeID, int numServings )
	{
		// 料理が増えると調理台でテーブルを選択するケースが増えるため
		// defaultは0
		return AddFoods( recipeID, numServings, 0 );
	}

	public int AddFoods( int recipeID, int numServings, int servingTableID )
	{
		return map.AddFoods( recipeID, numServings, servingTableID );
	}

	public bool ClearFoodsOnServingTable(
	    MapSystem.FurnitureCell furnitureCell )
	{
		return map.ClearFoodsOnServingTable( furnitureCell );
	}

	public MapSystem.IServingTable GetServingTable(
	    MapSystem.FurnitureCell furnitureCell )
	{
		return map.GetServingTable( furnitureCell );
	}
	
	public MapSystem.IServingTable GetServingTableByRecipeID( int recipeID )
	{
		return map.GetServingTableByRecipeID( recipeID );
	}

	public MapSystem.IServingTable PeekUnservedServingTable()
	{
		return map.PeekUnservedServingTable();
	}

	public void SetNextServingTable( MapSystem.Furniture servingTable )
	{
		map.SetNextServingTable( servingTable );
	}

	public IEnumerable<int> RecipeIDsOnServingTable
	{
		get
		{
			return map.RecipeIDsOnServingTable;
		}
	}

	public IEnumerable<MapSystem.IServingTable> ServedServingTables
	{
		get
		{
			return map.ServedServingTables;
		}
	}

	public bool SetFoodOnDiningTable(
	    MapSystem.FurnitureCell diningTableCell, int recipeID )
	{
		return map.SetFoodOnDiningTable( diningTableCell, recipeID );
	}

	public void UnsetFoodOnDiningTable(
	    MapSystem.FurnitureCell diningTableCell )
	{
		map.UnsetFoodOnDiningTable( diningTableCell );
	}

	public void UnsetFoodsForAllDiningTables()
	{
		map.UnsetFoodsForAllDiningTables();
	}

	public void CreateMoneyOnTable( MapSystem.FurnitureCell diningTableCell )
	{
		map.CreateMoneyOnTable( diningTableCell );
	}	    

	public IEnumerable<MapSystem.Furniture> Furnitures
	{
		get
		{
			return map.Furnitures;
		}
	}

	public int GetNumFurnitures( int furnitureID )
	{
		return map.GetNumFurnitures( furnitureID );
	}

	public int[] GetFurnitureIDs( MapSystem.FurnitureType furnitureType )
	{
		return map.GetFurnitureIDs( furnitureType );
	}

	public MapSystem.TextureDictionary TextureDictionary
	{
		get
		{
			return map.TextureDictionary;
		}
	}

	public MapSystem.TextureDictionary FloorTextureDictionary
	{
		get
		{
			return map.FloorTextureDictionary;
		}
	}

	public MapSystem.TextureDictionary WallTextureDictionary
	{
		get
		{
			return map.WallTextureDictionary;
		}
	}

	/// <summary>
	/// Reads the map's furniture dictionary through its indexer; InitializeFurniturePlacement below
	/// relies on the same lookup and checks the result for null.
	/// </summary>
	public MapSystem.FurnitureData GetFurnitureData( int id )
	{
		return map.FurnitureDictionary[id];
	}

	[Obsolete]
	public bool DetectCollision(
	    MapSystem.FurnitureData furnitureData, int x, int y, int rotation )
	{
		return map.OverlapTestMapFurniture( furnitureData, x, y, rotation );
	}

	[Obsolete]
	public void AddFurniture( MapSystem.Furniture furniture )
	{
		map.AddFurniture( furniture );
	}

	/// <summary>
	/// An unknown ID yields the enum's default value, not an error, so callers cannot tell an
	/// unknown ID apart from a real furniture type equal to that default.
	/// </summary>
	public MapSystem.FurnitureType FurnitureIDToFurnitureType( int furnitureID )
	{
		MapSystem.FurnitureInfo info
			= map.FurnitureDictionary.GetFurnitureData( furnitureID );
		return info == null ? default( MapSystem.FurnitureType ) : info.Category;
	}

	public bool IsFurnitureAddable( int furnitureID )
	{
		return map.IsFurnitureAddable( furnitureID );
	}

	#region Expand and Contract

	public bool Contractable( int component )
	{
		return map.Contractable( component );
	}

	/// <summary>
	/// Expansion and contraction are refused unless MapState is ExpandingRoom; in any other state
	/// the call only logs and leaves the map unchanged.
	/// </summary>
	public void ExpandMap( int component )
	{
		if( state != State.ExpandingRoom )
		{
			MapSystem.DebugUtility.LogError( "state != ExpandingRoom" );
			return;
		}
		
		map.ExpandMap( component );
	}

	public void ContractMap( int component )
	{
		if( state != State.ExpandingRoom )
		{
			MapSystem.DebugUtility.LogError( "state != ExpandingRoom" );
			return;
		}
		
		map.ContractMap( component );
	}

	#endregion

	#region ClearMap and StoreAllFurniture

	/// <summary>
	/// marketにあるStoreAllFurnituresとは別で
	/// Furnitureの保存は一切行わない
	/// </summary>
	public void StoreAllFurnitures()
	{
		map.StoreAllFurnitures();
	}

	/// <summary>
	/// The flag defaults to true, so by default clearing the map also clears the discarded-food
	/// queue.
	/// </summary>
	public void ClearMap( bool isCrearDiscardedFoods = true )
	{
		map.ClearMap( isCrearDiscardedFoods );
	}

	#endregion

	#region Discarded Foods

	public MapSystem.IServingTable DequeueDiscardedFood()
	{
		return map.DequeueDiscardedFood();		
	}

	public MapSystem.IServingTable PeekDiscardedFood()
	{
		return map.PeekDiscardedFood();		
	}

	public int DiscardedFoodsCount
	{
		get
		{
			return map.DiscardedFoodsCount;
		}
	}

	public void ClearDiscardedFoods()
	{
		map.ClearDiscardedFoods();
	}

	#endregion
	
    public void ResetAnimationForAllFurniture()
    {
        map.ResetAnimationForAllFurniture();
    }

	public MapSystem.FurnitureInfo DebugFurnitureIDToIFurnitureData( int id )
	{
		return map.FurnitureDictionary.FurnitureIDToIFurnitureData(id);
	}

	#region FoodData

	public void ClearFoodData()
	{
		map.FoodDictionary.ClearFoodData();
	}
	
	public void AddFoodData( int recipeID, int textureID )
	{
		map.FoodDictionary.AddFoodData( recipeID, textureID );
	}

	#endregion

	#region Furnitures

	public void ClearFurnitureData()
	{
		map.FurnitureDictionary.ClearFurnitureData();
	}

	public void AddFurnitureInfo( Restaurant.FurnitureInfo furnitureInfo )
	{
		map.FurnitureDictionary.AddFurnitureInfo( furnitureInfo );
	}
	
	public void AddFurnitureData( MapSystem.FurnitureInfo furnitureData )
	{
		map.FurnitureDictionary.AddFurnitureData(
		    furnitureData.ID,
		    furnitureData );
	}

	public IEnumerable<int> FurnitureIDs
	{
		get
		{
			return map.FurnitureDictionary.FurnitureIDs;
		}
	}

	#endregion

	#region Serialization

	/// <summary>
	/// LoadFoodResourceよりも前に
	/// ClearFoodData, AddFoodDataを適切に呼んで
	/// Dictionary情報を与えておかないと
	/// Layout情報とのLinkが切れて動作を保障できない
	/// </summary>
	public IEnumerable<int> RecipeIDs
	{
		get
		{
			return map.FoodDictionary.RecipeIDs;
		}
	}

	/// <summary>上のメソッドが発行したResourceのLoadが終わったら次を呼ぼう</summary>
	public MapSystem.ILoadResult LoadResources( MapSystem.LayoutData layoutData )
	{
		// Returns a load result that the caller is expected to poll before calling Deserialize.
		return map.LoadResources( layoutData );
	}

	// <summary>
	// この関数を呼ぶ前に上の二つのメソッドを適切に呼んでおいて下さい
	// </summary>
	public void Deserialize(
	    MapSystem.LayoutData layoutData, bool isClearDiscardedFoods = true )
	{
		// Like ClearMap, this clears discarded foods unless false is passed.
		map.Deserialize( layoutData, isClearDiscardedFoods );
	}

	public MapSystem.LayoutData Serialize()
	{
		return map.Serialize();
	}

	#endregion

	#region Undo and Redo

	public bool Undoable
	{
		get
		{
			return map.Undoable;
		}
	}

	public bool Redoable
	{
		get
		{
			return map.Redoable;
		}
	}

	public void ClearUndo()
	{
		map.ClearUndo();
	}
	
	/// <summary>
	/// IsUndoRedo is raised for the whole loop so the map can tell these changes apart from user
	/// edits. map.Undo is called again for as long as it returns true, so one Undo call can revert
	/// several recorded steps.
	/// </summary>
	public void Undo()
	{
		map.IsUndoRedo = true;
		
		do 
		{
		}
		while( map.Undo() );
		
		map.IsUndoRedo = false;
	}
	
	/// <summary>
	/// Mirrors Undo: repeats map.Redo while it returns true, with IsUndoRedo set for the duration.
	/// </summary>
	public void Redo()
	{
		map.IsUndoRedo = true;

		do 
		{
		}
		while( map.Redo() );

		map.IsUndoRedo = false;
	}

	#endregion

	#region Furniture Placement

	#region Begin and Finalize

	/// <summary>
	/// Both objects exist only while FurnitureTransparentEnabled is true; the setter creates and
	/// destroys them.
	/// </summary>
	private GameObject transparentFloorMeshRenderer = null;
	private GameObject transparentWallMeshRenderer = null;

	bool furnitureTransparentEnabled = false;
    /// <summary>
    /// Toggles the see-through floor and wall overlay used while floors or walls are being placed.
    /// Assigning the current value returns early, so EndFurniturePlacement can turn it off even
    /// when it was never turned on.
    /// </summary>
    bool FurnitureTransparentEnabled
    {
        get
        {
            return furnitureTransparentEnabled;
        }
        set
        {
            if( furnitureTransparentEnabled == value )
            {
                return;
            }
            
            furnitureTransparentEnabled = value;
            
            // When enabling, both overlay objects are expected to be null; a leftover one is only
            // logged and then replaced.
            if( value )
            {
                if( transparentFloorMeshRenderer != null )
                {
                    MapSystem.DebugUtility.LogError(
                        "transparentFloorMeshRenderer != null" );
                }

                if( transparentWallMeshRenderer != null )
                {
                    MapSystem.DebugUtility.LogError(
                        "transparentWallMeshRenderer != null" );
                }

                transparentFloorMeshRenderer =
                    TransparentFloorMeshRenderer.Create(
                        GetComponentInChildren<FloorMeshRenderer>( ).renderer );
                transparentWallMeshRenderer =
                    TransparentFloorMeshRenderer.Create(
                        GetComponentInChildren<WallMeshRenderer>( ).renderer );
                
                // The wall renderer's doors are hidden for as long as the overlay is on, and
                // restored by the else branch.
                GetComponentInChildren<WallMeshRenderer>( ).DoorEnabled = false;
            }
            else
            {
                if( transparentFloorMeshRenderer == null )
                {
                    MapSystem.DebugUtility.LogError(
                        "transparentFloorMeshRenderer == null" );
                }

                if( transparentWallMeshRenderer == null )
                {
                    MapSystem.DebugUtility.LogError(
                        "transparentWallMeshRenderer == null" );
                }

                GetComponentInChildren<WallMeshRenderer>( ).DoorEnabled = true;
                Destroy( transparentFloorMeshRenderer );
                transparentFloorMeshRenderer = null;

                Destroy( transparentWallMeshRenderer );
                transparentWallMeshRenderer = null;
            }
        }
    }

	/// <summary>
	/// Set by InitializeFurniturePlacement and cleared by FinalizeFurniturePlacement;
	/// BeginFurniturePlacement refuses to run while it is null.
	/// </summary>
	private MapSystem.FurnitureData furnitureDataToPlace = null;	

	/// <summary>
	/// First step of placing a new item. The call order is: this method, then wait for IsCompleted
	/// on the returned result, then BeginFurniturePlacement one or more times, then
	/// EndFurniturePlacement or StoreFurniture for each item, then FinalizeFurniturePlacement. An
	/// unknown ID logs and returns null.
	/// </summary>
	public MapSystem.ILoadResult InitializeFurniturePlacement( int furnitureID )
	{
		// Calling this twice without finalizing only logs; the new ID then overwrites the previous
		// selection.
		if( furnitureDataToPlace != null )
		{
			MapSystem.DebugUtility.LogError( "finalize first." );
		}

		furnitureDataToPlace = map.FurnitureDictionary[furnitureID];
		
		if( furnitureDataToPlace == null )
		{
			MapSystem.DebugUtility.LogError( "invalid furniture ID." );
			return null;
		}
		
		// The result reports completion from the furniture dictionary's LoadFinished flag, checked
		// each time IsCompleted is read.
		return new FurniturePlacementLoadResult( map.FurnitureDictionary );
	}

	public void FinalizeFurniturePlacement()
	{
		if( furnitureDataToPlace == null )
		{
			MapSystem.DebugUtility.LogError( "initialize first." );
		}

		furnitureDataToPlace = null;
	}

	/// <summary>
	/// Creates the draggable preview for the item chosen in InitializeFurniturePlacement. It is
	/// only allowed in the RecoveringStoredFurnitures state, and returns null when that or the
	/// initialization is missing.
	/// </summary>
	public MapSystem.IItemToPlace BeginFurniturePlacement(Vector2 screenPoint)
	{
		if( furnitureDataToPlace == null )
		{
			MapSystem.DebugUtility.LogError( "initialize first." );
			return null;
		}
		
		if( state != State.RecoveringStoredFurnitures )
		{
			MapSystem.DebugUtility.LogError(
			    "state != RecoveringStoredFurnitures" );
			return null;
		}

        
        // 家具透過表示版
        if( MapSystem.Utility.HasAnyFlag( furnitureDataToPlace.Type, 
                                          MapSystem.FurnitureType.Door
                                          | MapSystem.FurnitureType.Wall 
                                          | MapSystem.FurnitureType.WallDecoration ) )
        {
            GetComponentInChildren<WallMeshRenderer>().ZWriteEnabled = false;
        }

        // Floor and wall placement turns on the see-through overlay; EndFurniturePlacement turns
        // it off again.
        if( MapSystem.Utility.HasAnyFlag( furnitureDataToPlace.Type, 
                                          MapSystem.FurnitureType.Floor
                                          | MapSystem.FurnitureType.Wall ) )
		{
			FurnitureTransparentEnabled = true;
		}

		// The switch matches the Type value exactly, so a type not listed here falls through to
		// the error log and returns null.
		switch( furnitureDataToPlace.Type )
		{
			case MapSystem.FurnitureType.DiningTable:
			case MapSystem.FurnitureType.Chair:
			case MapSystem.FurnitureType.ServingTable:
			case MapSystem.FurnitureType.CookingTable:
			case MapSystem.FurnitureType.Etc:
			{
				MapSystem.Furniture furniture =
				    MapSystem.Furniture.Create( furnitureDataToPlace );

				if( furniture == null )
				{
					DebugUtil.LogError( "Furniture.Create is null" );
					return null;
				}

				// The new furniture starts hidden, and for as long as it is in hand the
				// moving-furniture count below stands in for it in the support point totals.
				furniture.Visibility = false;

				// Counts one more item of this furniture ID in hand. For example, two chairs with
				// the same ID being dragged give a count of 2, and CalcFurnitureSupportPoint adds
				// that chair's params twice.
				if( m_dicMovingFurnitures.ContainsKey( furniture.Data.FurnitureID ) )
				{
					m_dicMovingFurnitures[furniture.Data.FurnitureID]++;
				}
				else
				{
					m_dicMovingFurnitures.Add( furniture.Data.FurnitureID, 1 );
				}
				m_isNeedRecalcFurnitureSupportPoint = true;
				m_isNeedRecalcIdolSupportPoint = true;

				// Both flags are false here, whereas BeginMovingFurniture passes true as the first
				// flag for furniture that already sat on the map.
				return MapSystem.FurnitureToPlace.Create(
				    furniture,
				    screenPoint,
				    map,
				    false,
				    false );
			}
			// Floors and walls get grid-sized painters backed by their texture dictionaries and
			// are not added to the moving count, so only the floor and wall totals change once
			// they are placed.
			case MapSystem.FurnitureType.Floor:
			{
				return MapSystem.FloorToPlace.Create(
				    furnitureDataToPlace, screenPoint,
				    new MapSystem.IntVector2( NumGridsX, NumGridsY ),
				    map.FloorTextureDictionary );
			}
			case MapSystem.FurnitureType.Wall:
			{
				return MapSystem.WallToPlace.Create(
				    furnitureDataToPlace, screenPoint,
				    new MapSystem.IntVector2( NumGridsX, NumGridsY ),
				    map.WallTextureDictionary );
			}
			case MapSystem.FurnitureType.Door:
			case MapSystem.FurnitureType.WallDecoration:
			{
				MapSystem.Furniture furniture =
				    MapSystem.Furniture.Create(furnitureDataToPlace);
				
				if( furniture == null )
				{
					DebugUtil.LogError( "Furniture.Create is null" );
					return null;
				}
				
				furniture.Visibility = false;
				
				if( m_dicMovingFurnitures.ContainsKey( furniture.Data.FurnitureID ) )
				{
					m_dicMovingFurnitures[furniture.Data.FurnitureID]++;
				}
				else
				{
					m_dicMovingFurnitures.Add( furniture.Data.FurnitureID, 1 );
				}
				m_isNeedRecalcFurnitureSupportPoint = true;
				m_isNeedRecalcIdolSupportPoint = true;

				return MapSystem.WallDecorationToPlace.Create(
				    furniture, screenPoint, map,
				    false );
			}
		}
		
		MapSystem.DebugUtility.LogError( "shouldn't be here." );
		return null;
	}

	/// <summary>
	/// The getter is private, so outside code can only set this flag; it decides whether
	/// MovableFurnitureType includes doors.
	/// </summary>
	public static bool IsDoorMovable { private get; set; }
	/// <summary>
	/// Reads true only if doors are movable and multiple doors were enabled; setting this alone
	/// does not make it true.
	/// </summary>
	public static bool MultipleDoorsEnabled
	{
        get
        {
            return IsDoorMovable && multipleDoorsEnabled;
        }
        set
        {
            multipleDoorsEnabled = value;
        }
	}	

	/// <summary>
	/// The flag mask checked by BeginMovingFurniture: normal and decorative furniture always, with
	/// Door added only when IsDoorMovable is set.
	/// </summary>
	public static MapSystem.FurnitureType MovableFurnitureType
	{
		get
		{
			return IsDoorMovable
			    ? MapSystem.FurnitureType.NormalFurnitures
				    | MapSystem.FurnitureType.DecorativeFurnitures
				    | MapSystem.FurnitureType.Door
			    : MapSystem.FurnitureType.NormalFurnitures
				    | MapSystem.FurnitureType.DecorativeFurnitures;
		}
	}

	/// <summary>
	/// Lifts an already placed item off the map so it can be dragged, which is only allowed in the
	/// MovingFurnitures state and for types in MovableFurnitureType. IsNotCorrect is passed on only
	/// for table-like furniture, not for doors or wall decorations.
	/// </summary>
	public MapSystem.IItemToPlace BeginMovingFurniture(
	    MapSystem.Furniture furniture, Vector2 screenPoint , bool IsNotCorrect = false)
	{
		if( state != State.MovingFurnitures )
		{
			MapSystem.DebugUtility.LogError( "state != MovingFurnitures" );
			return null;
		}

		if( !MapSystem.Utility.HasAnyFlag(
		        furniture.Data.Type, MovableFurnitureType ) )
		{
			MapSystem.DebugUtility.LogError( "not movable." );
			return null;
		}
		
		MapSystem.Map.ServingTableData servingTableData = null;
		MapSystem.FoodData servingFoodData = null;
		
		// A serving table's food is snapshotted and force-cleared before the table is removed, and
		// the snapshot travels with the returned FurnitureToPlace. A table with no food leaves
		// both snapshot fields null.
		if( furniture.Data.Type == MapSystem.FurnitureType.ServingTable )
		{
			// Treats the first cell of a serving table as its ServingTableCell, which is where the
			// table's serving state is kept.
			MapSystem.ServingTableCell servingTableCell
			    = (MapSystem.ServingTableCell)furniture.Cells[0];
			MapSystem.ServingTableManager.ServingTable servingTable
			    = servingTableCell.ServingTable;

			if( servingTable.Food != null )
			{
	            servingFoodData = servingTable.Food.Data;
				servingTableData = new MapSystem.Map.ServingTableData(
					servingTable.ServingTableID,
                    servingTable.RecipeID,
					servingTable.NumServings );
				
				map.ForceClearFoods( servingTable );
			}
		}


        // 家具透過表示版
        if( MapSystem.Utility.HasAnyFlag( furniture.Data.Type, 
                                          MapSystem.FurnitureType.Door
                                          | MapSystem.FurnitureType.WallDecoration ) )
        {
            GetComponentInChildren<WallMeshRenderer>().ZWriteEnabled = false;
        }


		// Removing the item from the map drops it from the placed-furniture sum, and the count
		// increment below adds it back, so the totals stay the same while it is in hand.
		map.RemoveFurniture( furniture );
		furniture.Visibility = false;

		switch( furniture.Data.Type )
		{
			case MapSystem.FurnitureType.DiningTable:
			case MapSystem.FurnitureType.Chair:
			case MapSystem.FurnitureType.ServingTable:
			case MapSystem.FurnitureType.CookingTable:
			case MapSystem.FurnitureType.Etc:
			{
				if( m_dicMovingFurnitures.ContainsKey( furniture.Data.FurnitureID ) )
				{
					m_dicMovingFurnitures[furniture.Data.FurnitureID]++;
				}
				else
				{
					m_dicMovingFurnitures.Add( furniture.Data.FurnitureID, 1 );
				}
				m_isNeedRecalcFurnitureSupportPoint = true;
				m_isNeedRecalcIdolSupportPoint = true;

				MapSystem.IItemToPlace itemToPlace =
				    MapSystem.FurnitureToPlace.Create(
				        furniture, screenPoint, map, true, IsNotCorrect );

				// The cast is valid because this branch just created the item with
				// FurnitureToPlace.Create.
				if( furniture.Data.Type
				    == MapSystem.FurnitureType.ServingTable )
				{
					MapSystem.FurnitureToPlace furnitureToPlace
					    = (MapSystem.FurnitureToPlace)itemToPlace;
					
					furnitureToPlace.ServingTableData = servingTableData;
					furnitureToPlace.ServingFoodData = servingFoodData;
				}
				
				return itemToPlace;
			}
			case MapSystem.FurnitureType.Door:
			case MapSystem.FurnitureType.WallDecoration:
			{
				if( m_dicMovingFurnitures.ContainsKey( furniture.Data.FurnitureID ) )
				{
					m_dicMovingFurnitures[furniture.Data.FurnitureID]++;
				}
				else
				{
					m_dicMovingFurnitures.Add( furniture.Data.FurnitureID, 1 );
				}
				m_isNeedRecalcFurnitureSupportPoint = true;
				m_isNeedRecalcIdolSupportPoint = true;

				MapSystem.IItemToPlace itemToPlace =
				    MapSystem.WallDecorationToPlace.Create(
				        furniture, screenPoint, map, true );

				return itemToPlace;
			}
		}

		MapSystem.DebugUtility.LogError( "shouldn't be here." );
		return null;
	}

	/// <summary>
	/// Re-creates a selection at the furniture's current grid cell, which is captured before
	/// BeginMovingFurniture removes it from the map. Moving begins with IsNotCorrect set to true,
	/// then the item is dragged to the screen point and dropped back at the captured cell. It
	/// returns null when moving is refused.
	/// </summary>
	public MapSystem.IItemToPlace CreateSelectedFurniture(MapSystem.Furniture furniture, Vector2 screenPoint)
    {
		var cell = new MapSystem.IntVector2(furniture.X, furniture.Y);
		MapSystem.IItemToPlace itemToPlace = BeginMovingFurniture(furniture, screenPoint, true);

		if (itemToPlace != null)
		{
			itemToPlace.Drag(screenPoint);	//MapGridCollisionPresenterの位置補正を適応させるため
			itemToPlace.DropWithPosition(cell);
		}

		return itemToPlace;
    }

	/// <summary>
	/// Reports the servings taken from a moved serving table. Items that are not FurnitureToPlace,
	/// and tables that had no food, give 0.
	/// </summary>
	public int getNumFoodServings(MapSystem.IItemToPlace itemToPlacePublic)
	{
        MapSystem.FurnitureToPlace plc = itemToPlacePublic as MapSystem.FurnitureToPlace;

        if ( null == plc )
        {
            return 0;
        }

		MapSystem.Map.ServingTableData serv = plc.ServingTableData;
		if (null == serv)
		{
			return 0;
		}
		return serv.NumServings;
	}

	/// <summary>
	/// An empty table can always be moved. Otherwise the map is asked whether some unserved serving
	/// table can take that many servings, e.g. 3 servings need a servable table able to hold 3. The
	/// argument is cast directly, so it must be a FurnitureToPlace.
	/// </summary>
	public bool IsFoodOnServingTableMovable( MapSystem.IItemToPlace itemToPlacePublic )
	{
		MapSystem.FurnitureToPlace itemToPlace =
		    (MapSystem.FurnitureToPlace)itemToPlacePublic;
		

		MapSystem.Map.ServingTableData servingTableData
		    = itemToPlace.ServingTableData;

		if( servingTableData == null )
		{
			MapSystem.DebugUtility.LogError( "servingTableData == null" );
			return false;
		}
		
		if( servingTableData.NumServings == 0 )
		{
			return true;
		}
		
		return map.ServableUnservedServingTableExists(
		    servingTableData.NumServings );
	}

	/// <summary>
	/// Puts the item in hand into storage instead of onto the map. It lowers that ID's moving count
	/// and removes the key at zero so CalcFurnitureSupportPoint stops adding it, then marks all
	/// four totals for recalculation.
	/// </summary>
	public void StoreFurniture( MapSystem.IItemToPlace itemToPlacePublic )
	{
		if( itemToPlacePublic is MapSystem.FurnitureToPlace )
		{
			MapSystem.FurnitureToPlace furnitureToPlace
				= itemToPlacePublic as MapSystem.FurnitureToPlace;
			if( m_dicMovingFurnitures.ContainsKey( furnitureToPlace.FurnitureID ) )
			{
				m_dicMovingFurnitures[furnitureToPlace.FurnitureID]--;
				if( m_dicMovingFurnitures[furnitureToPlace.FurnitureID] <= 0 )
				{
					m_dicMovingFurnitures.Remove( furnitureToPlace.FurnitureID );
				}
			}
			else
			{
				DebugUtil.LogWarning("furniture id["+furnitureToPlace.FurnitureID+"] is arleady removed)");
			}
		}
		else if( itemToPlacePublic is MapSystem.WallDecorationToPlace )
		{
			MapSystem.WallDecorationToPlace furnitureToPlace
				= itemToPlacePublic as MapSystem.WallDecorationToPlace;
			if( m_dicMovingFurnitures.ContainsKey( furnitureToPlace.FurnitureID ) )
			{
				m_dicMovingFurnitures[furnitureToPlace.FurnitureID]--;
				if( m_dicMovingFurnitures[furnitureToPlace.FurnitureID] <= 0 )
				{
					m_dicMovingFurnitures.Remove( furnitureToPlace.FurnitureID );
				}
			}
			else
			{
				DebugUtil.LogWarning("furniture id["+furnitureToPlace.FurnitureID+"] is arleady removed)");
			}
		}
		m_isNeedRecalcFurnitureSupportPoint = true;
		m_isNeedRecalcIdolSupportPoint = true;
		m_isNeedRecalcFloorSupportPoint = true;
		m_isNeedRecalcWallSupportPoint = true;

		// The public item is also expected to implement IItemToPlaceInternal, which exposes Store,
		// Place and Destroy.
		MapSystem.IItemToPlaceInternal itemToPlace =
		    (MapSystem.IItemToPlaceInternal)itemToPlacePublic;

		itemToPlace.Store( map );
		itemToPlace.Destroy();

		// Only furniture-style items are pushed; floors and walls being painted reach neither
		// branch.
		if( itemToPlacePublic is MapSystem.FurnitureToPlace )
		{
		    map.PushStoreFurniture( itemToPlacePublic.Furniture );
		}
		else if( itemToPlacePublic is MapSystem.WallDecorationToPlace )
		{
		    map.PushStoreFurniture( itemToPlacePublic.Furniture );
		}
	}

	/// <summary>
	/// Finishes a drag: the moving count is released and all totals are marked dirty. The item is
	/// then placed where it was dropped, restored to its previous spot if that is not placeable, or
	/// stored when it cannot be restored.
	/// </summary>
	public void EndFurniturePlacement( MapSystem.IItemToPlace itemToPlacePublic )
	{
		if( itemToPlacePublic is MapSystem.FurnitureToPlace )
		{
			MapSystem.FurnitureToPlace furnitureToPlace
				= itemToPlacePublic as MapSystem.FurnitureToPlace;
			if( m_dicMovingFurnitures.ContainsKey( furnitureToPlace.FurnitureID ) )
			{
				m_dicMovingFurnitures[furnitureToPlace.FurnitureID]--;
				if( m_dicMovingFurnitures[furnitureToPlace.FurnitureID] <= 0 )
				{
					m_dicMovingFurnitures.Remove( furnitureToPlace.FurnitureID );
				}
			}
			else
			{
				DebugUtil.LogWarning("furniture id["+furnitureToPlace.FurnitureID+"] is arleady removed)");
			}
		}
		else if( itemToPlacePublic is MapSystem.WallDecorationToPlace )
		{
			MapSystem.WallDecorationToPlace furnitureToPlace
				= itemToPlacePublic as MapSystem.WallDecorationToPlace;
			if( m_dicMovingFurnitures.ContainsKey( furnitureToPlace.FurnitureID ) )
			{
				m_dicMovingFurnitures[furnitureToPlace.FurnitureID]--;
				if( m_dicMovingFurnitures[furnitureToPlace.FurnitureID] <= 0 )
				{
					m_dicMovingFurnitures.Remove( furnitureToPlace.FurnitureID );
				}
			}
			else
			{
				DebugUtil.LogWarning("furniture id["+furnitureToPlace.FurnitureID+"] is arleady removed)");
			}
		}
		m_isNeedRecalcFurnitureSupportPoint = true;
		m_isNeedRecalcIdolSupportPoint = true;
		m_isNeedRecalcFloorSupportPoint = true;
		m_isNeedRecalcWallSupportPoint = true;

		// An item still being dragged is left alive, and the caller must drop it and call again.
		if( itemToPlacePublic.State
		    == MapSystem.ItemToPlaceState.Dragging )
		{
			MapSystem.DebugUtility.LogError( "drop first." );
			return;
		}

		MapSystem.IItemToPlaceInternal itemToPlace =
		    (MapSystem.IItemToPlaceInternal)itemToPlacePublic;

		if( !itemToPlace.Placeable )
		{
			// An item that cannot be placed and has nowhere to return to, such as a new item
			// dropped on an invalid spot, is sent to storage instead.
			if( !itemToPlace.Restorable )
			{
				StoreFurniture( itemToPlacePublic );
				FurnitureTransparentEnabled = false;
				return;
			}

			// After Restore, Place is expected to put the item back at its original position.
			itemToPlace.Restore();
		}

		itemToPlace.Place( map );
		itemToPlace.Destroy();
		
		// Clears any floor or wall overlay; the setter ignores this when it was never enabled.
		FurnitureTransparentEnabled = false;
	}

	#endregion

	#endregion

	#region Multi Operation

	/// <summary>
	/// Brackets a group of edits. EndMultiOperation clears the flag and then advances CommandId, so
	/// edits made afterwards get a new ID.
	/// </summary>
	public void StartMultiOperation()
	{
		map.IsMultiOperation = true;
	}

	public void EndMultiOperation()
	{
		map.IsMultiOperation = false;
		++map.CommandId;
	}

	#endregion

	/// <summary>
	/// Each array holds six per-unit totals, filled in Awake and replaced by the Calc methods.
	/// </summary>
	protected int [] m_arnFloorSupportPoint;
	protected int [] m_arnWallSupportPoint;
	protected int [] m_arnFurnitureSupportPoint;
	protected int [] m_arnIdolSupportPoint;
	/// <summary>
	/// Maps a furniture ID to how many items with that ID are in hand: counts go up when a drag
	/// begins and down in StoreFurniture and EndFurniturePlacement.
	/// </summary>
	protected Dictionary<int, int> m_dicMovingFurnitures;

	// 家具透過表示版
	private static bool multipleDoorsEnabled;

	public bool ReadyToUse
	{
		get
		{
			// False before Initialize; a map with zero columns or rows also counts as not ready.
			if( map == null )
			{
				return false;
			}

			// ステージに配置する時に
			//	NumGridsXとNumGridsYを使用しているので、
			//	無い場合は配置不能
			if( NumGridsX == 0 || NumGridsY == 0 )
			{
				return false;
			}

			return true;
		}
	}

	/// <summary>
	/// These flags start false, so right after Awake the support point getters return the six zeros
	/// that Awake allocated until some change sets a flag.
	/// </summary>
	protected bool m_isNeedRecalcFloorSupportPoint;
	protected bool m_isNeedRecalcWallSupportPoint;
	protected bool m_isNeedRecalcFurnitureSupportPoint;
	protected bool m_isNeedRecalcIdolSupportPoint;

	/// <summary>
	/// 床の支持ポイントを配列に格納した結果を返します。
	/// </summary>
	public int [] FloorSupportPoints
	{
		get
		{
			// Lazy cache: the getter recalculates only when the flag is set and then clears the
			// flag, so repeated reads cost nothing until the next change.
			if( m_isNeedRecalcFloorSupportPoint == true )
			{
				m_arnFloorSupportPoint = CalcFloorSupportPoint();
				m_isNeedRecalcFloorSupportPoint = false;
			}
			return m_arnFloorSupportPoint;
		}
	}

	/// <summary>
	/// 壁、ドア、壁紙の支持ポイントを配列に格納した結果を返します。
	/// </summary>
	public int [] WallSupportPoints
	{
		get
		{
			if( m_isNeedRecalcWallSupportPoint == true )
			{
				m_arnWallSupportPoint = CalcWallSupportPoint();
				m_isNeedRecalcWallSupportPoint = false;
			}
			return m_arnWallSupportPoint;
		}
	}

	/// <summary>
	/// 家具の支持ポイントを配列に格納した結果を返します。
	/// </summary>
	public int [] FurnitureSupportPoints
	{
		get
		{
			if( m_isNeedRecalcFurnitureSupportPoint == true )
			{
				m_arnFurnitureSupportPoint = CalcFurnitureSupportPoint();
				m_isNeedRecalcFurnitureSupportPoint = false;
			}
			return m_arnFurnitureSupportPoint;
		}
	}

	/// <summary>
	/// 支持ポイントを配列に格納した結果を返します。
	/// </summary>
	public int [] IdolSupportPoint
	{
		get
		{
			// Reading the three component getters first brings each of them up to date, which may
			// run their Calc methods as well.
			if( m_isNeedRecalcIdolSupportPoint == true )
			{
				int [] arnFloor = this.FloorSupportPoints;
				int [] arnWall = this.WallSupportPoints;
				int [] arnFurniture = this.FurnitureSupportPoints;
				
				for( int nUnitIndex = 0;
				     nUnitIndex < 6;
				     ++nUnitIndex )
				{
					// Adds the three component totals per unit; for example floor 2, wall 1 and
					// furniture 4 at index 0 give 7. The result is written into the same array
					// each time, so callers holding the returned reference see later updates.
					m_arnIdolSupportPoint[nUnitIndex]
						= ( ( arnFloor[nUnitIndex] )
						 +  ( arnWall[nUnitIndex] )
						 +  ( arnFurniture[nUnitIndex] ) );
				}
				m_isNeedRecalcIdolSupportPoint = false;
			}
			return m_arnIdolSupportPoint;
		}
	}

	/// <summary>
	/// 支持ポイントをDictionaryに格納した結果を返します。
	/// </summary>
	public Dictionary<int,int> IdolSupportPointByIdolId
	{
		get
		{
			// A new dictionary is built on every read.
			Dictionary<int,int> arnIdolSupportPointByIdolId = new Dictionary<int,int>();
			int [] arnIdol = this.IdolSupportPoint;

			for( int nUnitIndex = 0;
				 nUnitIndex < arnIdol.Length;
				 ++nUnitIndex )
			{
				// Keys are one-based, so array index 0 becomes key 1 and the six units map to keys
				// 1 through 6.
				arnIdolSupportPointByIdolId.Add( nUnitIndex+1, arnIdol[nUnitIndex] );
			}
			return arnIdolSupportPointByIdolId;
		}
	}

	/// <summary>
	/// 床の支持ポイントを配列に格納した結果を返します。
	/// </summary>
	protected int [] CalcFloorSupportPoint()
	{
		// Starts from six zeros and adds each floor entry's six support params from
		// RestaurantWork, so every furniture info must carry at least six params.
		int [] arnFloorSupportPoint = new int [6];
		for( int nUnitIndex = 0;
			 nUnitIndex < 6;
			 ++nUnitIndex )
		{
			arnFloorSupportPoint[nUnitIndex] = 0;
		}

		// Each entry yielded by GetAllFloorData adds once, so the same floor ID yielded several
		// times counts each time.
		foreach( MapSystem.FurnitureData floorData
		    in map.GetAllFloorData() )
		{
			for (int nUnitIndex = 0; nUnitIndex < 6; ++nUnitIndex)
			{
				arnFloorSupportPoint[nUnitIndex]
					+= ( RestaurantWork.Instance.GetFurnitureInfo( floorData.FurnitureID ).m_arnSupportParams[nUnitIndex] );
			}
		}

		return arnFloorSupportPoint;
	}

	/// <summary>
	/// 壁、ドア、壁紙の支持ポイントを配列に格納した結果を返します。
	/// </summary>
	protected int [] CalcWallSupportPoint()
	{
		int [] arnWallSupportPoint = new int [6];
		for( int nUnitIndex = 0;
			 nUnitIndex < 6;
			 ++nUnitIndex )
		{
			arnWallSupportPoint[nUnitIndex] = 0;
		}

		foreach( MapSystem.FurnitureData wallData
		    in map.GetAllWallData() )
		{
			for (int nUnitIndex = 0; nUnitIndex < 6; ++nUnitIndex)
			{
				arnWallSupportPoint[nUnitIndex]
					+= ( RestaurantWork.Instance.GetFurnitureInfo( wallData.FurnitureID ).m_arnSupportParams[nUnitIndex] );
			}
		}

		return arnWallSupportPoint;
	}

	/// <summary>
	/// 家具の支持ポイントを配列に格納した結果を返します。
	/// </summary>
	protected int [] CalcFurnitureSupportPoint()
	{
		// Sums the params of every furniture on the map plus every item in hand, so the total does
		// not drop while an item is lifted off the map.
		int [] arnFurnitureSupportPoint = new int [6];
		for( int nUnitIndex = 0;
			 nUnitIndex < 6;
			 ++nUnitIndex )
		{
			arnFurnitureSupportPoint[nUnitIndex] = 0;
		}

		foreach( MapSystem.Furniture furniture
		    in map.Furnitures )
		{
			for (int nUnitIndex = 0; nUnitIndex < 6; ++nUnitIndex)
			{
				arnFurnitureSupportPoint[nUnitIndex]
					+= RestaurantWork.Instance.GetFurnitureInfo
					(
						furniture.Data.FurnitureID
					).m_arnSupportParams[nUnitIndex];
			}
		}

		foreach( KeyValuePair< int, int > kvpMovingFurniture in m_dicMovingFurnitures )
		{
			for (int nUnitIndex = 0; nUnitIndex < 6; ++nUnitIndex)
			{
				// An item in hand adds its params multiplied by the count; for example ID 12 with
				// count 2 and param 5 adds 10 to that unit.
				arnFurnitureSupportPoint[nUnitIndex]
					+= ( RestaurantWork.Instance.GetFurnitureInfo( kvpMovingFurniture.Key  ).m_arnSupportParams[nUnitIndex] ) * kvpMovingFurniture.Value;
			}
		}

		return arnFurnitureSupportPoint;
	}

	#region DeleagetRegister

	/// <summary>
	/// Subscribed in Initialize; a floor change dirties the floor total and the combined idol total
	/// that includes it.
	/// </summary>
	protected void OnFloorChanged()
	{
		m_isNeedRecalcFloorSupportPoint = true;
		m_isNeedRecalcIdolSupportPoint = true;
	}

	protected void OnWallChanged()
	{
		m_isNeedRecalcWallSupportPoint = true;
		m_isNeedRecalcIdolSupportPoint = true;
	}

	/// <summary>
	/// Any general map change dirties only the furniture total and the idol total.
	/// </summary>
	protected void OnMapChanged()
	{
		m_isNeedRecalcFurnitureSupportPoint = true;
		m_isNeedRecalcIdolSupportPoint = true;
	}

	#endregion

    /// <summary>
    /// Must run once before any forwarding member is used; a second call logs and returns.
    /// </summary>
    public void Initialize( MapSystem.ResourceDictionary.ILoader loader )
    {
        if( initialized )
        {
            MapSystem.DebugUtility.LogError( "already initialized." );
			return;
        }

        map = new MapSystem.Map( loader );
		
		// Children receive the new map via OnMapCreated before the change handlers are attached
		// below.
		BroadcastMessage( "OnMapCreated", map );

        map.OnFloorChange += OnFloorChanged;
        map.OnWallChange += OnWallChanged;
        map.OnMapChange += OnMapChanged;

        initialized = true;
    }
    #endregion

    #region private
    private bool initialized = false;
    #endregion

    #region MonoBehaviour
    /// <summary>
    /// Allocates the four six-element arrays, the moving-furniture counter and one state object per
    /// State value. MapState needs these before it is first set.
    /// </summary>
    private void Awake()
    {
        m_arnFloorSupportPoint =
            new int [6];
        m_arnWallSupportPoint =
            new int [6];
        m_arnFurnitureSupportPoint =
            new int [6];
        m_arnIdolSupportPoint =
            new int [6];
        m_dicMovingFurnitures =
            new Dictionary< int, int >();
        
        // Every State value needs an entry, or the MapState setter would fail when looking it up.
        concreteStates = new Dictionary<State, StateBase>
        {
            { State.Game, new GameState() },
            { State.ExpandingRoom, new ExpandingRoomState() },
            { State.MovingFurnitures, new MovingFurnituresState() },
            { State.RecoveringStoredFurnitures, new RecoveringStoredFurnituresState() },
        };

        state = State.Game;
    }
    private void Start()
    { 

    }

    /// <summary>
    /// Hands cleanup of the map over to FinalizeMap when this component is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        map.FinalizeMap();
    }
    #endregion

    private Dictionary<State, StateBase> concreteStates;

    /// <summary>
    /// Load result returned by InitializeFurniturePlacement; it holds a reference to the dictionary
    /// rather than a snapshot.
    /// </summary>
    private class FurniturePlacementLoadResult : MapSystem.ILoadResult
    {
        private MapSystem.FurnitureDictionary furnitureDictionary;

        public FurniturePlacementLoadResult(
            MapSystem.FurnitureDictionary furnitureDictionary )
        {
            this.furnitureDictionary = furnitureDictionary;
        }

        public bool IsCompleted
        {
            get
            {
                return furnitureDictionary.LoadFinished;
            }
        }
    }
}
