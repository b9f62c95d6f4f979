/*
 * Caches item definitions, owned item counts and shop products in static dictionaries, and sends
 * the item-use and shop-exchange requests. The RequestLoad coroutines queue a request through
 * CommunicateManager and HttpRequestManager and wait until the manager is idle; on success their
 * callbacks rebuild the matching dictionary. Item use and shop exchange each take two calls, a
 * Reserve and then a Confirm. Each call clears the error state, sets Reserved or Comfirmed to
 * false and sends without waiting. Its callback sets the flag back to true and, when there was no
 * error, stores Message, plus FinitateItemEffects for item-use confirms. Getters create empty
 * dictionaries on demand, so they work before any load.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Item;
using ShopItem;


public static class ItemWork
{
	/// <summary>
	/// Keyed by item id and replaced by a new dictionary on each successful load.
	/// </summary>
	private static Dictionary<uint, Item.ItemInfo>		m_items;
	/// <summary>
	/// The view is bound to the dictionary current at call time; after a reload, an enumerable
	/// taken earlier still reads the old items.
	/// </summary>
	public static IEnumerable<Item.ItemInfo>			GetItemInfoList()																	{ if( null == m_items ){ m_items = new Dictionary<uint,Item.ItemInfo>(); }	return m_items.Values.Select( q  => q ); }
	/// <summary>
	/// A null predicate selects every item.
	/// </summary>
	public static IEnumerable<Item.ItemInfo>			GetItemInfoList( System.Predicate<Item.ItemInfo> pred ){ if( null == m_items ){ m_items = new Dictionary<uint,Item.ItemInfo>(); } if( null == pred ){ pred = ( Item.ItemInfo obj ) => { return true; }; }	return m_items.Values.Where( q  => pred( q ) ); }
	/// <summary>
	/// The int is cast to uint unchecked, so -1 becomes 4294967295 before the lookup.
	/// </summary>
	public static Item.ItemInfo							GetItemInfo( int item_id )															{ return GetItemInfo( (uint)item_id ); }
	/// <summary>
	/// A missing id is logged and returns null instead of throwing, so callers must check for null.
	/// </summary>
	public static Item.ItemInfo							GetItemInfo( uint item_id ){ if( null == m_items ){ m_items = new Dictionary<uint,Item.ItemInfo>(); } if( !m_items.ContainsKey( item_id ) ){ DebugUtil.LogError( "Not found item -> id:" + item_id ); return null; } return m_items[ item_id ]; }
	
	private static Dictionary<uint, uint>				m_possesion;
	/// <summary>
	/// Inserts a new id or overwrites the existing count.
	/// </summary>
	public static void									SetItemNum( uint item_id, uint num )												{ if( null == m_possesion ){ m_possesion = new Dictionary<uint,uint>(); } if( false == m_possesion.ContainsKey( item_id ) ){ m_possesion.Add( item_id, num ); } else { m_possesion[ item_id ] = num; } }
	/// <summary>
	/// Adds in int and casts back to uint; an unknown id starts from 0, so adding 3 gives 3, and a
	/// count of 5 plus -2 gives 3.
	/// </summary>
	public static void									AddItemNum( uint item_id, int add )													{ int _old_num = (int)GetItemNum( item_id ); SetItemNum( item_id, (uint)( _old_num + add ) ); }
	/// <summary>
	/// A missing id counts as 0 owned and is not logged, unlike the info lookups.
	/// </summary>
	public static uint									GetItemNum( uint item_id ){ if( null == m_possesion ){ m_possesion = new Dictionary<uint,uint>(); } if( !m_possesion.ContainsKey( item_id ) ){ return 0; } return m_possesion[ item_id ]; }
	
	private static Dictionary<uint, ShopItem.ItemInfo>	m_shopItems;
	public static IEnumerable<ShopItem.ItemInfo>		GetShopItemInfoList(){ if( null == m_shopItems ){ m_shopItems = new Dictionary<uint,ShopItem.ItemInfo>(); }	return m_shopItems.Values.Select( q => q ); }
	public static ShopItem.ItemInfo						GetShopItemInfo( uint shop_item_id ){ if( null == m_shopItems ){ m_shopItems = new Dictionary<uint,ShopItem.ItemInfo>(); } if( !m_shopItems.ContainsKey( shop_item_id ) ){ DebugUtil.LogError( "Not found shop item -> id:" + shop_item_id ); return null; }	return m_shopItems[ shop_item_id ]; }
	
	/// <summary>
	/// Each wait loop yields one frame per check. The request is retried until the manager accepts
	/// it, then the coroutine waits until it starts and until the manager is idle.
	/// </summary>
	public static IEnumerator											RequestLoadItemInfo()
	{
		int nIndex = CommunicateManager.StartCreateRequest();
		CommunicateManager.AddRequest( nIndex, IxtaVel.Communicate.GET_FINITE_ITEM_LIST );
		CommunicateManager.SetCallback( nIndex, ItemInfoListCbFunc );
		RequestData req = CommunicateManager.FinishCreateRequest( nIndex, false );
		while( !HttpRequestManager.AddRequest( req ) ){	yield return 0;	}
		while( !HttpRequestManager.IsStarted( req.ID ) ){	yield return 0;	}//開始まで待つ
		// IsBusy takes no request id, so this waits until the manager is idle overall, not just
		// until this request finishes.
		while( HttpRequestManager.IsBusy() ){	yield return 0;	}
		// Failures are only logged; the cache keeps its previous contents because the callback
		// stores data only when the error is 0.
		if( HttpRequestManager.IsError() ) { DebugUtil.LogWarning(  string.Format( "RequestLoadItemInfo -> ErrorCode: 0x{0:x8}", HttpRequestManager.GetErrorCode() ) ); }
		yield break;
	}
	
	/// <summary>
	/// Same queue-and-wait sequence, filling owned counts through ItemStockCbFunc.
	/// </summary>
	public static IEnumerator											RequestLoadItemNum()
	{
		int nIndex = CommunicateManager.StartCreateRequest();
		CommunicateManager.AddRequest( nIndex, IxtaVel.Communicate.GET_POSSESSION_FINITE_ITEM_LIST );
		CommunicateManager.SetCallback( nIndex, ItemStockCbFunc );
		RequestData req = CommunicateManager.FinishCreateRequest( nIndex, false );
		while( !HttpRequestManager.AddRequest( req ) ){	yield return 0;	}
		while( !HttpRequestManager.IsStarted( req.ID ) ){	yield return 0;	}//開始まで待つ
		while( HttpRequestManager.IsBusy() ){	yield return 0;	}
		if( HttpRequestManager.IsError() ) { DebugUtil.LogWarning(  string.Format( "RequestLoadItemInfo -> ErrorCode: 0x{0:x8}", HttpRequestManager.GetErrorCode() ) ); }
		yield break;
	}
	
	/// <summary>
	/// Two requests are run in sequence; the user-data request is sent only if the product list
	/// request reported no error.
	/// </summary>
	public static IEnumerator											RequestLoadShopItemList()
	{
		int nIndex = CommunicateManager.StartCreateRequest();
		CommunicateManager.AddRequest( nIndex, IxtaVel.Communicate.GET_ITEM_SHOP_PRODUCT_LIST );
		CommunicateManager.SetCallback( nIndex, ShopItemInfoListCbFunc );
		RequestData req = CommunicateManager.FinishCreateRequest( nIndex, false );
		while( !HttpRequestManager.AddRequest( req ) ){	yield return 0;	}
		while( !HttpRequestManager.IsStarted( req.ID ) ){	yield return 0;	}//開始まで待つ
		while( HttpRequestManager.IsBusy() ){	yield return 0;	}
		if( HttpRequestManager.IsError() ) { DebugUtil.LogWarning(  string.Format( "RequestLoadShopItemList -> ErrorCode: 0x{0:x8}", HttpRequestManager.GetErrorCode() ) ); yield break; }
		
		// Refreshes user data through the GET_SIMPLE_USER_DATA request.
		nIndex = CommunicateManager.StartCreateRequest();
		CommunicateManager.AddRequest( nIndex, IxtaVel.Communicate.GET_SIMPLE_USER_DATA );
		CommunicateManager.SetCallback( nIndex, GetUserDataCbFunc );
		RequestData req2 = CommunicateManager.FinishCreateRequest( nIndex, false );
		while( !HttpRequestManager.AddRequest( req2 ) ){	yield return 0;	}
		while( !HttpRequestManager.IsStarted( req2.ID ) ){	yield return 0;	}//開始まで待つ
		while( HttpRequestManager.IsBusy() ){	yield return 0;	}
		if( HttpRequestManager.IsError() ) { DebugUtil.LogWarning(  string.Format( "RequestLoadShopItemList -> UserData -> ErrorCode: 0x{0:x8}", HttpRequestManager.GetErrorCode() ) ); yield break; }
		
		yield break;
	}
	
	static void						GetUserDataCbFunc( uint error, IxtaVel.SimpleUserData res )
	{
		// An error of 0 means success; any other value leaves user data untouched.
		if( error == 0 )
		{
			UserData.UpdateUserDataWithoutAccountingForMoney( res ); // UserData情報の更新
		}
		return;
	}
	
	static void						ItemInfoListCbFunc( uint error, IxtaVel.FiniteItemList res )
	{
		if( error == 0 )
		{
			SetItemInfoList( res );
		}
		return;
	}
	
	static void						ItemStockCbFunc( uint error, IxtaVel.PossessionFiniteItemList res )
	{
		if( error == 0 )
		{
			SetItemStock( res );
		}
		return;
	}
	
	static void						ShopItemInfoListCbFunc( uint error, IxtaVel.ItemShopProductList res )
	{
		if( error == 0 )
		{
			SetShopItemInfoList( res );
		}
		return;
	}
	
	
	
	static void						SetItemInfoList( IxtaVel.FiniteItemList res )
	{
		// An empty response replaces the cache with an empty dictionary rather than keeping old
		// entries; total_num also sets the initial capacity.
		if( res.total_num <= 0 ){ m_items = new Dictionary<uint,global::Item.ItemInfo>(); return; }
		m_items = new Dictionary<uint,global::Item.ItemInfo>( (int)res.total_num );
		foreach( IxtaVel.FiniteItemData one in res.list )
		{
			// For a duplicate id, the first entry in the list is kept.
			if( !m_items.ContainsKey( one.item_id ) )
			{
				Item.ItemInfo item = new Item.ItemInfo();
				item.id = one.item_id;
				item.tex_id = one.tex_id;
				item.name = one.name;
				item.description = one.exp;
				item.tab = (Item.TAB)one.tab;
				item.category = (Item.CATEGORY)one.category;
				item.zero_disp_flag = (Item.DISPLAY)one.zero_disp_flag;
				item.use_flag = (Item.USE)one.use_flag;
				// The effect data is copied field by field into a new object, so the cached item
				// holds no reference to the response's effect object.
				item.m_effectData = new IxtaVel.FiniteItemEffectData();
				item.m_effectData.m_nParamA = one.m_effectData.m_nParamA;
				item.m_effectData.m_nParamB = one.m_effectData.m_nParamB;
				item.m_effectData.m_nParamC = one.m_effectData.m_nParamC;
				item.m_effectData.m_nParamD = one.m_effectData.m_nParamD;
				
				m_items.Add( item.id, item );
			}
		}
		
		return;
	}
	
	static void						SetItemStock( IxtaVel.PossessionFiniteItemList res )
	{
		if( res.total_num <= 0 ){ m_possesion = new Dictionary<uint,uint>(); return; }
		m_possesion = new Dictionary<uint,uint>( (int)res.total_num );
		// Empty responses clear all counts, and for duplicate ids the first stack value is kept.
		foreach( IxtaVel.PossessionFiniteItemData one in res.list ){ if( !m_possesion.ContainsKey( one.item_id ) ){ m_possesion.Add( one.item_id, one.stack ); } }
		
		return;
	}
	
	static void						SetShopItemInfoList( IxtaVel.ItemShopProductList res )
	{
		DebugUtil.Log( "SHOP ITEM LIST" );
		// Same rebuild rule as the item list: an empty response clears the cache.
		if( res.total_num <= 0 ){ m_shopItems = new Dictionary<uint,global::ShopItem.ItemInfo>(); return; }
		m_shopItems = new Dictionary<uint,global::ShopItem.ItemInfo>( (int)res.total_num );
		foreach( IxtaVel.ItemShopProductData one in res.list )
		{
			if( !m_shopItems.ContainsKey( one.id ) )
			{
				ShopItem.ItemInfo item = new ShopItem.ItemInfo();
				item.id = one.id;
				item.tex_id = one.tex_id;
				item.name = one.name;
				item.exp = one.exp;
				item.tab = (ShopItem.TAB)one.tab;
				item.type = (ShopItem.BUSINESS_TYPE)one.type;
				item.money = one.money;
				item.stats = (ShopItem.STATUS)one.stats;
				
				m_shopItems.Add( item.id, item );
			}
			// Logged for every entry, including duplicates that were skipped.
			DebugUtil.Log( "shop item id:" + one.id + " name:" + one.name );
		}
		
		return;
	}
	
	/// <summary>
	/// Holds the last result_article from a successful reserve or confirm callback; a failed
	/// request leaves the earlier text in place.
	/// </summary>
	public static string Message { get; set; }
	
	/// <summary>
	/// False while a reserve or exchange reserve is pending and true once its callback runs, even
	/// on error, so pollers check HttpRequestManager.IsError afterwards.
	/// </summary>
	public static bool Reserved { get; set; }
	
	/// <summary>
	/// Works like Reserved, but for the confirm calls.
	/// </summary>
	public static bool Comfirmed { get; set; }
	
	// アイテム効果
	public static IxtaVel.FinitateItemEffect[] FinitateItemEffects { get; set; }
	
	// 「スタミナティッシュ」で売上超過クエストの挑戦回数リセットに使用するフラグ
	public static bool ForResetStageQuestTryCount { get; set; }
	
	
	/// <summary>
	/// Returns immediately; completion is signalled only through Reserved.
	/// </summary>
	public static void UseFiniteItemReserve( uint item_id )
	{
		int nIndex = CommunicateManager.StartCreateRequest();
		Dictionary<string,object> param = new Dictionary<string,object>();
		param.Add( "item_id", item_id );
		CommunicateManager.AddRequest( nIndex, IxtaVel.Communicate.USE_FINITE_ITEM_RESERVE, param );
		CommunicateManager.SetCallback( nIndex, new CommunicateManager.UseFiniteItemReserveCallback(UseFiniteItemReserveCbFunc) );
		RequestData req = CommunicateManager.FinishCreateRequest( nIndex, false );
		HttpRequestManager.ClearError();
		// Cleared before AddRequest: the callback runs on the request's thread and may come first.
		Reserved = false;
		HttpRequestManager.AddRequest( req );
		
		return;
	}
	
	/// <summary>
	/// Success is judged by HttpRequestManager.IsError, not by the error argument.
	/// </summary>
	static void UseFiniteItemReserveCbFunc( uint error, IxtaVel.UseFiniteItemReserve res )
	{
		Reserved = true;
		if( !HttpRequestManager.IsError() )
		{
			Message = res.result_article;
		}
		
		return;
	}
	
	
	/// <summary>
	/// Uses a different command but the same Reserved and Message as the other reserve senders, so
	/// a poller cannot tell which request set them.
	/// </summary>
	public static void UseFiniteItemReserveForResetStageQuestTryCount( uint item_id )
	{
		int nIndex = CommunicateManager.StartCreateRequest();
		Dictionary<string,object> param = new Dictionary<string,object>();
		param.Add( "item_id", item_id );
		CommunicateManager.AddRequest( nIndex, IxtaVel.Communicate.USE_FINITE_ITEM_RESERVE_FOR_RESET_STAGE_QUEST_TRY_COUNT, param );
		CommunicateManager.SetCallback( nIndex, new CommunicateManager.UseFiniteItemReserveForResetStageQuestTryCountCallback(UseFiniteItemReserveForResetStageQuestTryCountCbFunc) );
		RequestData req = CommunicateManager.FinishCreateRequest( nIndex, false );
		HttpRequestManager.ClearError();
		Reserved = false;
		HttpRequestManager.AddRequest( req );
		
		return;
	}
	
	static void UseFiniteItemReserveForResetStageQuestTryCountCbFunc( uint error, IxtaVel.UseFiniteItemReserve res )
	{
		Reserved = true;
		if( !HttpRequestManager.IsError() )
		{
			Message = res.result_article;
		}
		
		return;
	}
	
	
	
	public static void UseFiniteItemConfirm()
	{
		// Cleared first so effects from an earlier confirm cannot be read as this one's result.
		FinitateItemEffects = null;
		
		int nIndex = CommunicateManager.StartCreateRequest();
		CommunicateManager.AddRequest( nIndex, IxtaVel.Communicate.USE_FINITE_ITEM_CONFIRM );
		CommunicateManager.SetCallback( nIndex, new CommunicateManager.UseFiniteItemConfirmCallback(UseFiniteItemConfirmCbFunc) );
		RequestData req = CommunicateManager.FinishCreateRequest( nIndex, false );
		HttpRequestManager.ClearError();
		Comfirmed = false;
		HttpRequestManager.AddRequest( req );
		
		return;
	}
	
	static void UseFiniteItemConfirmCbFunc( uint error, IxtaVel.UseFiniteItemConfirm res )
	{
		Comfirmed = true;
		if( !HttpRequestManager.IsError() )
		{
			Message = res.result_article;
			// Effects are stored only when no error was recorded.
			FinitateItemEffects = res.list;
		}
		
		return;
	}
	
	
	public static void UseFiniteItemConfirmForResetStageQuestTryCount()
	{
		FinitateItemEffects = null;
		
		int nIndex = CommunicateManager.StartCreateRequest();
		Dictionary<string,object> param = new Dictionary<string,object>();
		// The quest id is taken from Stage.Manager at send time.
		param.Add( "quest_id", Stage.Manager.Instance.ResetClearCountQuestID );
		CommunicateManager.AddRequest( nIndex, IxtaVel.Communicate.USE_FINITE_ITEM_CONFIRM_FOR_RESET_STAGE_QUEST_TRY_COUNT, param );
		CommunicateManager.SetCallback( nIndex, new CommunicateManager.UseFiniteItemConfirmForResetStageQuestTryCountCallback(UseFiniteItemConfirmForResetStageQuestTryCountCbFunc) );
		RequestData req = CommunicateManager.FinishCreateRequest( nIndex, false );
		HttpRequestManager.ClearError();
		Comfirmed = false;
		HttpRequestManager.AddRequest( req );
		
		return;
	}
	
	static void UseFiniteItemConfirmForResetStageQuestTryCountCbFunc( uint error, IxtaVel.UseFiniteItemConfirm res )
	{
		Comfirmed = true;
		if( !HttpRequestManager.IsError() )
		{
			// Zeroes the stored quest id only when the confirm succeeded.
			Stage.Manager.Instance.ResetClearCountQuestID = 0;
			Message = res.result_article;
			FinitateItemEffects = res.list;
		}
		
		return;
	}
	
	
	
	public static void ExchangeItemShopProductReserve( uint shop_item_id )
	{
		int nIndex = CommunicateManager.StartCreateRequest();
		Dictionary<string,object> param = new Dictionary<string,object>();
		// The shop product id is sent under the key "sku_id".
		param.Add( "sku_id", shop_item_id );
		CommunicateManager.AddRequest( nIndex, IxtaVel.Communicate.EXCHANGE_ITEM_SHOP_PRODUCT_RESERVE, param );
		CommunicateManager.SetCallback( nIndex, ExchangeItemShopProductReserveCbFunc );
		RequestData req = CommunicateManager.FinishCreateRequest( nIndex, false );
		HttpRequestManager.ClearError();
		Reserved = false;
		HttpRequestManager.AddRequest( req );
		
		return;
	}
	
	static void ExchangeItemShopProductReserveCbFunc( uint error, IxtaVel.ExchangeItemShopProductReserve res )
	{
		Reserved = true;
		if( !HttpRequestManager.IsError() )
		{
			Message = res.result_article;
		}
		
		return;
	}
	
	
	
	/// <summary>
	/// Confirms the pending exchange; unlike the item-use confirms it sets no effect list.
	/// </summary>
	public static void ExchangeItemShopProductConfirm()
	{
		int nIndex = CommunicateManager.StartCreateRequest();
		CommunicateManager.AddRequest( nIndex, IxtaVel.Communicate.EXCHANGE_ITEM_SHOP_PRODUCT_CONFIRM );
		CommunicateManager.SetCallback( nIndex, ExchangeItemShopProductConfirmCbFunc );
		RequestData req = CommunicateManager.FinishCreateRequest( nIndex, false );
		HttpRequestManager.ClearError();
		Comfirmed = false;
		HttpRequestManager.AddRequest( req );
		
		return;
	}
	
	static void ExchangeItemShopProductConfirmCbFunc( uint error, IxtaVel.ExchangeItemShopProductConfirm res )
	{
		// Sets only Comfirmed and Message; FinitateItemEffects is left unchanged.
		Comfirmed = true;
		if( !HttpRequestManager.IsError() )
		{
			Message = res.result_article;
		}
		
		return;
	}
	
	
	// フルレストアのみ買い置き可能かどうか
	public static bool IsFullRecoverPotion( Item.ItemInfo info ){ if( info.tab == Item.TAB.RECOVERY && info.m_effectData.m_nParamB == 100 ){ return true; } return false; }
}
