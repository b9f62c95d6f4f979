/*
 * Holds gacha state as static fields that are filled from server responses. Each Request coroutine
 * builds a request through CommunicateManager and registers one of the private callbacks. It then
 * polls HttpRequestManager each frame until the request is queued, started and no longer busy. The
 * callbacks clear their fields before checking the error code, so a failed response leaves them
 * null or empty. The public properties and getters read those fields. A draw result stays held
 * until UpdateGameWorkByResult applies it to RestaurantWork and clears it, and every draw request
 * marks the history cache stale.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using IxtaVel;

public static class GachaWork
{
	///====================================================================================
	public static string InfomationText { get; private set; }
	public static string EmptyText { get; private set; }
	/// <summary>
	/// Built on each read from the last reservation response and the matching entry of the current
	/// gacha list. It is empty when there is no reservation or the gacha id is not in the list. The
	/// text resource is chosen by cost type, and a cost type not listed below also gives an empty
	/// string.
	/// </summary>
	public static string ReserveText
	{
		get
		{
			if( s_gacha_reserve_res == null ){
				return string.Empty;
			}
			Gacha.Info info = GetGachaInfo(s_gacha_reserve_res.gacha_id);
			if( info == null ){
				return string.Empty;
			}
			string message = string.Empty;
			switch( s_gacha_reserve_res.type ){
			case DRAW_GACHA_COST_TYPE.ITEM:{
				string format = TextResource.GetText(720910);
				string name = null;
				// If the ticket item is unknown, name stays null, and string.Format renders a null
				// argument as an empty string.
				Item.ItemInfo itemInfo = ItemWork.GetItemInfo(info.ticket_id);
				if (itemInfo != null) {
					name = itemInfo.name;
				}
				message = string.Format(format, name, s_gacha_reserve_res.num, info.name);
			}break;
			case DRAW_GACHA_COST_TYPE.JEWEL:
			case DRAW_GACHA_COST_TYPE.RICH:
			case DRAW_GACHA_COST_TYPE.YP:
			case DRAW_GACHA_COST_TYPE.MEDAL:{
				string format = TextResource.GetText(720908);
				message = string.Format(format, s_gacha_reserve_res.num, info.name);
			}break;
			case DRAW_GACHA_COST_TYPE.FREE:
				{
					string format = TextResource.GetText(720909);
					message = string.Format(format, info.name);
				}break;
			}
			return message;
		}
	}
	/// <summary>
	/// Unlike ReserveText, these read the reservation with no null check, so they need a successful
	/// RequestReserveGacha first.
	/// </summary>
	public static byte[] ReserveDialog{ get { return s_gacha_reserve_res.dialog; } }
	public static byte[] ReserveUrl{ get { return s_gacha_reserve_res.url; } }
	public static string HistoryMessage { get; private set; }
	/// <summary>
	/// Needs s_gacha_log_list, which GachaLogCbFunc sets on any non-error response, even one with
	/// no logs.
	/// </summary>
	public static byte[] LogDialog{ get { return s_gacha_log_list.dialog; } }
	public static bool IsVisibleAssortment { get; private set; }
	/// <summary>
	/// Falls back to the global flag when the per-tab array is missing or too short. For example,
	/// with an array of length 2 and tab_id 3 this returns IsVisibleAssortment. Otherwise both
	/// flags must be true.
	/// </summary>
	public static bool IsVisibleTabAssortment( int tab_id )
	{
		if (s_disp_tab_odds_infos == null || tab_id >= s_disp_tab_odds_infos.Length) { return IsVisibleAssortment; }
		return IsVisibleAssortment && s_disp_tab_odds_infos[tab_id];
	}

	///====================================================================================
	public static int[] GachaIDs{ get { return s_gacha_ids; } }
	public static Gacha.Result Result{ get { return s_gacha_result; } }
	
	public static Gacha.Info GetGachaInfo( int id )
	{
		if (s_gacha_infos == null || s_gacha_infos.ContainsKey(id) == false) { return null; }
		return s_gacha_infos[id];
	}

	/// <summary>
	/// Counts entries whose type is FREE, and returns 0 before a gacha list has been loaded.
	/// </summary>
	public static int CountFreeGacha()
	{
		if( s_gacha_infos == null ){return 0;}
		int nNum = 0;
		foreach( KeyValuePair<int, Gacha.Info> info in s_gacha_infos ){
			if( info.Value.type == Gacha.TYPE.FREE ){ nNum++; }
		}
		return nNum;
	}

	/// <summary>
	/// s_gacha_tabs is keyed by the tab's group_id, so tab_id here is a group id. Each call returns
	/// a new array.
	/// </summary>
	public static Gacha.Layout[] GetTabInfo(int tab_id)
	{
		if (s_gacha_tabs == null || s_gacha_tabs.ContainsKey(tab_id) == false) { return null; }
		return s_gacha_tabs[tab_id].ToArray();
	}

	///====================================================================================
	public static void UpdateGameWorkByResult()
	{
		// The result is cleared at the end of this method, so a second call, or a call after a
		// failed draw, only logs an error.
		if( s_gacha_result == null ){
			DebugUtil.LogError("GachaWork.UpdateGameWorkByResult: " + "not completed gacha or already updated work.");
			return;
		}
		if( s_gacha_result.recipe_ids != null ){
			foreach( Gacha.Reward reward in s_gacha_result.recipe_ids ){
				// Reward types other than recipe and furniture are skipped, and the giftbox
				// rewards in recipe_ids_in_giftbox are not applied here.
				switch( reward.type ){
				case GACHA_PACK_REWARD_TYPE.RECIPE:
					{ RestaurantWork.Instance.AddRecipe(reward.id, 1); }break;
				case GACHA_PACK_REWARD_TYPE.FURNITURE:
					{ RestaurantWork.Instance.AddFurniture(reward.id, 1); }break;
				}
			}
		}

		///.. reset result data.
		s_gacha_result = null;
	}
	
	///====================================================================================
	public static IEnumerator RequestLoadInfos()
	{
		// All four coroutines share this pattern. The add is retried each frame until it is
		// accepted, then the loop waits for the start and for the manager to finish. An error is
		// only logged, and the callback has already left the fields cleared.
		int nIndex = CommunicateManager.StartCreateRequest();
		CommunicateManager.AddRequest(nIndex, Communicate.GET_GACHA_LIST);
		CommunicateManager.SetCallback(nIndex, new CommunicateManager.GetGachaListCallback(GachaListCbFunc));
		RequestData request = CommunicateManager.FinishCreateRequest(nIndex, false);
		while ( HttpRequestManager.AddRequest(request) == false ){ yield return 0; }
		while( HttpRequestManager.IsStarted(request.ID) == false ){ yield return 0; }
		while( HttpRequestManager.IsBusy() ){ yield return 0; }
		if( HttpRequestManager.IsError() ){
			DebugUtil.LogWarning(string.Format("GachaWork.RequestLoadInfos: " + "ErrorCode: 0x{0:x8}", HttpRequestManager.GetErrorCode()));
		}
		yield break;
	}
	public static IEnumerator RequestReserveGacha(int gacha_id)
	{
		int nIndex = CommunicateManager.StartCreateRequest();
		Dictionary<string, object> dicParam = new Dictionary<string, object>();
		// The server parameter is sent as an unsigned value, so the id is cast to uint.
		dicParam.Add("gacha_id", (uint)gacha_id);
		CommunicateManager.AddRequest(
			nIndex, Communicate.DRAW_GACHA_RESERVE, dicParam);
		CommunicateManager.SetCallback(nIndex, new CommunicateManager.DrawGachaReserveCallback(ReserveGachaCbFunc));
		RequestData request = CommunicateManager.FinishCreateRequest(nIndex, false);
		while ( HttpRequestManager.AddRequest(request) == false ){ yield return 0; }
		while( HttpRequestManager.IsStarted(request.ID) == false ){ yield return 0; }
		while( HttpRequestManager.IsBusy() ){ yield return 0; }
		if( HttpRequestManager.IsError() ){
			DebugUtil.LogWarning(string.Format("GachaWork.RequestReserveGacha: " + "ErrorCode: 0x{0:x8}", HttpRequestManager.GetErrorCode()));
		}
		yield break;
	}
	public static IEnumerator RequestDrawGacha(int gacha_id)
	{
		int nIndex = CommunicateManager.StartCreateRequest();
		CommunicateManager.AddRequest(nIndex, Communicate.DRAW_GACHA);
		CommunicateManager.SetCallback(nIndex, new CommunicateManager.DrawGachaCallback(DrawGachaCbFunc));
		RequestData request = CommunicateManager.FinishCreateRequest(nIndex, true);
		while ( HttpRequestManager.AddRequest(request) == false ){ yield return 0; }
		while( HttpRequestManager.IsStarted(request.ID) == false ){ yield return 0; }
		while( HttpRequestManager.IsBusy() ){ yield return 0; }
		if( HttpRequestManager.IsError() ){
			DebugUtil.LogWarning(string.Format("GachaWork.RequestLoadInfos: " + "ErrorCode: 0x{0:x8}", HttpRequestManager.GetErrorCode()));
		}

		// This runs whether the draw succeeded or not, so the next RequestLoadHistory always
		// fetches again.
		s_is_loaded_history = false;

		yield break;
	}
	public static IEnumerator RequestLoadHistory(int group)
	{
		// History is cached for the last loaded group until a draw resets the flag; the flag is set
		// only on success, so a failed load is retried next time.
		if (s_is_loaded_history && s_loaded_history_group == group) { yield break; }
		int nIndex = CommunicateManager.StartCreateRequest();
		Dictionary<string, object> dicParam = new Dictionary<string, object>();
		dicParam.Add("group", (uint)group);
		CommunicateManager.AddRequest(nIndex, Communicate.GET_GACHA_LOG, dicParam);
		CommunicateManager.SetCallback(nIndex, new CommunicateManager.GetGachaLogCallback(GachaLogCbFunc));
		RequestData request = CommunicateManager.FinishCreateRequest(nIndex, false);
		while ( HttpRequestManager.AddRequest(request) == false ){ yield return 0; }
		while( HttpRequestManager.IsStarted(request.ID) == false ){ yield return 0; }
		while( HttpRequestManager.IsBusy() ){ yield return 0; }
		if( HttpRequestManager.IsError() ){
			DebugUtil.LogWarning(string.Format("GachaWork.RequestLoadGachaHistory: " + "ErrorCode: 0x{0:x8}", HttpRequestManager.GetErrorCode()));
		}
		else {
			s_is_loaded_history = true;
			s_loaded_history_group = group;
		}
		yield break;
	}

	///====================================================================================
	private static Dictionary<int, Gacha.Info>			s_gacha_infos;
	private static int[]								s_gacha_ids;
	private static Gacha.Result							s_gacha_result;
	private static bool									s_is_loaded_history;
	private static int									s_loaded_history_group;
	private static Gacha.Log[]							s_gacha_logs;
	private static IxtaVel.ResDrawGachaReserve			s_gacha_reserve_res;
	/// <summary>
	/// Keyed by group id, with one Layout per tab in server order.
	/// </summary>
	private static Dictionary<int, List<Gacha.Layout>>	s_gacha_tabs;
	/// <summary>
	/// Indexed by tab id and read by IsVisibleTabAssortment.
	/// </summary>
	private static bool[]								s_disp_tab_odds_infos;

	private static IxtaVel.GachaLogList					s_gacha_log_list;

	//----------------------------------------------------------------------
	private static void GachaListCbFunc( uint error, GachaInfoList list )
	{
		///.. reset data.
		s_gacha_ids = null;
		// Derived state is cleared before the error check, so after a failed load GetGachaInfo
		// returns null and the texts are empty.
		s_gacha_infos = null;
		InfomationText = string.Empty;
		EmptyText = string.Empty;
		IsVisibleAssortment = false;
		s_gacha_tabs = null;

		if( error != 0 ){ return; }
		///.. text data.
		InfomationText = list.comment; if( list.comment == null ){ InfomationText = string.Empty; }
		EmptyText = list.empty_comment; if (list.empty_comment == null) { EmptyText = string.Empty; }

		IsVisibleAssortment = list.disp_odds_f;
		s_disp_tab_odds_infos = list.disp_tab_odds_infos;

		// Returning here skips the infos, the layouts, the jewel update and the tabs, so GachaIDs
		// stays null.
		if( list.nums <= 0 ){
			DebugUtil.LogWarning("GachaWork.GachaListCbFunc: " + "available gacha not found.");
			return;
		}

		///.. infos.
		List<int> ids = new List<int>(list.nums);
		// Ids come from list.infos, with nums used only as capacity. A duplicate id in infos would
		// make Dictionary.Add throw.
		s_gacha_infos = new Dictionary<int, Gacha.Info>(list.nums);
		foreach( GachaInfo info_s in list.infos ){
			ids.Add(info_s.id);
			s_gacha_infos.Add(info_s.id, ConvertServerData(info_s));
		}
		s_gacha_ids = ids.ToArray();

		///.. layout.
		Dictionary<int, List<Gacha.Layout.Obj>> layout_data = new Dictionary<int, List<Gacha.Layout.Obj>>();
		// Layout rows are grouped by their id, which is matched against gacha ids in the loop
		// below.
		if (list.layout_infos != null)
		{
			foreach (GachaLayoutInfo info in list.layout_infos)
			{
				if (layout_data.ContainsKey(info.id) == false)
				{
					layout_data.Add(info.id, new List<Gacha.Layout.Obj>());
				}
				var obj = new Gacha.Layout.Obj();
				obj.type = (Gacha.Layout.Obj.TYPE)info.type;
				obj.x = info.pos_x;
				obj.y = info.pos_y;
				obj.w = info.width;
				obj.h = info.height;
				obj.size = info.size;
				obj.val = info.value;
				obj.col_r = info.col_r;
				obj.col_g = info.col_g;
				obj.col_b = info.col_b;
				obj.anchor = (UINumber.Anchor)info.anchor;
				layout_data[info.id].Add(obj);
			}
		}
		foreach (KeyValuePair<int, Gacha.Info> pair in s_gacha_infos) {

			///.. もしデータが取れなかった場合にダミーを作成しておく.
			if (pair.Value.layout == null) {
				pair.Value.layout = new Gacha.Layout();
				pair.Value.layout.banner = pair.Value.banner_tex_id;
			}

			// A gacha with no layout rows keeps the dummy layout, whose banner is banner_tex_id.
			// Otherwise its objects replace the layout objects, and every BASE object's val
			// overwrites the banner, so the last one wins. For example, BASE vals 10 then 12 give
			// banner 12.
			if (layout_data.ContainsKey(pair.Key) == false) { continue; }
			pair.Value.layout.objs = layout_data[pair.Key].ToArray();
			foreach (Gacha.Layout.Obj obj in pair.Value.layout.objs) {
				if (obj.type == Gacha.Layout.Obj.TYPE.BASE) {
					pair.Value.layout.banner = obj.val;
				}
			}
		}

		///.. have data.
		UserData.SetJewel((uint)list.have_jewel, 0);
		UserData.SetJewel((uint)list.have_jewel_free, 2);

		///.. tab infos.
		Dictionary<int, List<Gacha.Layout.Obj>> tab_layout_data = new Dictionary<int, List<Gacha.Layout.Obj>>();
		if (list.tab_layout_infos != null)
		{
			foreach (GachaLayoutInfo info in list.tab_layout_infos)
			{
				if (tab_layout_data.ContainsKey(info.id) == false)
				{
					tab_layout_data.Add(info.id, new List<Gacha.Layout.Obj>());
				}
				var obj = new Gacha.Layout.Obj();
				obj.type = (Gacha.Layout.Obj.TYPE)info.type;
				obj.x = info.pos_x;
				obj.y = info.pos_y;
				obj.w = info.width;
				obj.h = info.height;
				obj.size = info.size;
				obj.val = info.value;
				obj.col_r = info.col_r;
				obj.col_g = info.col_g;
				obj.col_b = info.col_b;
				obj.anchor = (UINumber.Anchor)info.anchor;
				tab_layout_data[info.id].Add(obj);
			}
		}
		// Each tab becomes a Layout with its own texture as banner and is appended to the list for
		// its group_id. Two tabs with group 1 therefore give GetTabInfo(1) an array of two
		// layouts.
		s_gacha_tabs = new Dictionary<int, List<Gacha.Layout>>();
		foreach (GachaTabInfo info in list.tab_infos) {
			var layout = new Gacha.Layout();
			layout.banner = info.tex_id;
			if( tab_layout_data.ContainsKey(info.tab_id) ){
				layout.objs = tab_layout_data[info.tab_id].ToArray();
			}
			if (s_gacha_tabs.ContainsKey(info.group_id)) {
				s_gacha_tabs[info.group_id].Add(layout);
			} else {
				s_gacha_tabs[info.group_id] = new List<Gacha.Layout>() { layout };
			}
		}
		///.. debug.
		string debugmessage = string.Empty;
		// Logging only. It reads s_gacha_infos through s_gacha_ids, which were filled together
		// above.
		debugmessage += "Gacha Infos\n";
		debugmessage += "" + InfomationText + "\n";
		debugmessage += "jewel num:" + list.have_jewel + "\n";
		debugmessage += "free jewel num:" + list.have_jewel_free + "\n";
		debugmessage += "gacha num:" + list.nums + "\n";
		foreach( int id in s_gacha_ids ){
			Gacha.Info info = s_gacha_infos[id];
			debugmessage += "----------\n";
			debugmessage += "id: " + info.id + "\n";
			debugmessage += "type: " + info.type + "\n";
			debugmessage += "jewel: " + info.use_jewel + "\n";
			debugmessage += "ticket: " + info.use_ticket + "\n";
			debugmessage += "remains: " + info.remain_nums + "\n";
			debugmessage += "banner_tex_id: " + info.banner_tex_id + "\n";
		}
		foreach (GachaTabInfo info in list.tab_infos) {
			debugmessage += "tab_id: " + info.tab_id + "\n";
			debugmessage += "tab_tex: " + info.tex_id + "\n";
		}
		DebugUtil.Log(debugmessage);
		///-----
	}

	//----------------------------------------------------------------------
	private static void ReserveGachaCbFunc( uint error, ResDrawGachaReserve res )
	{
		///.. reset data.
		s_gacha_reserve_res = null;
		// Cleared first so that ReserveText becomes empty after a failed reservation.
		if( error != 0 ){ return; }

		s_gacha_reserve_res = res;
	}

	//----------------------------------------------------------------------
	private static void DrawGachaCbFunc( uint error, ResDrawGacha res )
	{
		///.. reset data.
		s_gacha_result = null;
		// An error leaves the result null, so UpdateGameWorkByResult then logs instead of applying
		// anything.
		if( error != 0 ){ return; }

		///.. parse data.
		Gacha.Result result = new Gacha.Result();
		System.Func<object[], int[]> convert_lambda = (arg) =>
		{
			var values = new List<int>();
			if (arg != null) {
				foreach (var tmp in arg) {
					values.Add((int)tmp);
				}
			}
			return values.ToArray();
		};

		var encoding = System.Text.Encoding.UTF8;
		// res.tbl maps keys to values. Key 2 holds effect data read by position: 0 is the base
		// effect, 1 and 2 are extra effects, 3 is the last effect, 4 is the SE table and 5 is the
		// heroine effect. It is indexed without a null check.
		object[] eft_result = GetValue<object[]>(res.tbl, 2);

		///.. エフェクトと遷移ＳＥに関する情報.
		result.eft_base_id = (int)eft_result[0];
		result.eft_last_id = (int)eft_result[3];
		result.eft_add_ids = new int[] { (int)eft_result[1], (int)eft_result[2] };

		///.. reward list.
		var rewards = new List<Gacha.Reward>();
		// Key 0 holds the directly granted rewards. Each row is [type, id, num, rarity, new flag,
		// effect id]. A missing key gives an empty array, not null.
		object[] recipe_result_lists = GetValue<object[]>(res.tbl, 0);
		if( recipe_result_lists != null ){
			foreach( object data in recipe_result_lists ){
				object[] reward_data = (data as object[]);
				var reward = new Gacha.Reward();
				reward.type = (GACHA_PACK_REWARD_TYPE)(int)reward_data[0];
				reward.id = (int)reward_data[1];
				reward.num = (int)reward_data[2];
				reward.rare = (Restaurant.RECIPE_RARELITY)(int)reward_data[3];
				reward.new_flag = (int)reward_data[4];
				reward.effect_id = (int)reward_data[5];
				rewards.Add(reward);
			}
		}
		result.recipe_ids = rewards.ToArray();

		///.. reward list in giftbox.
		var giftboxRewards = new List<Gacha.Reward>();
		// Key 1 uses the same six-value rows for rewards that go to the giftbox.
		object[] recipe_in_giftbox = GetValue<object[]>(res.tbl, 1);
		if (recipe_in_giftbox != null)
		{
			foreach (object data in recipe_in_giftbox)
			{
				object[] reward_data = (data as object[]);
				var reward = new Gacha.Reward();
				reward.type = (GACHA_PACK_REWARD_TYPE)(int)reward_data[0];
				reward.id = (int)reward_data[1];
				reward.num = (int)reward_data[2];
				reward.rare = (Restaurant.RECIPE_RARELITY)(int)reward_data[3];
				reward.new_flag = (int)reward_data[4];
				reward.effect_id = (int)reward_data[5];
				giftboxRewards.Add(reward);
			}
		}
		result.recipe_ids_in_giftbox = giftboxRewards.ToArray();
		result.se_tbl_id = (int)eft_result[4];
		result.eft_heroine_id = (int)eft_result[5];

		///.. dialogs.
		var dialogs = new List<Gacha.Result.Dialog>();
		// Key 3 holds rows of [texture, number, title bytes, message bytes]. The strings are
		// decoded as UTF-8, and a null byte array leaves the field at its default.
		object[] dialog_lists = GetValue<object[]>(res.tbl, 3);
		if (dialog_lists != null) {
			foreach (object data in dialog_lists) {
				object[] dialog_data = (data as object[]);
				var dialog = new Gacha.Result.Dialog();
				dialog.tex = (int)dialog_data[0];
				dialog.num = (int)dialog_data[1];
				byte[] title = (byte[])dialog_data[2];
				byte[] message = (byte[])dialog_data[3];
				if (title != null) {
					dialog.title = encoding.GetString(title);
				}
				if (message != null) {
					dialog.message = encoding.GetString(message);
				}
				dialogs.Add(dialog);
			}
		}
		result.dialogs = dialogs.ToArray();
		
		///.. chunk dialog.
		var chunkdialogs = new List<Gacha.Result.ChunkDialog>();
		// Key 4 entries are raw byte arrays kept as they are, without decoding.
		object[] chunk_dialog_lists = GetValue<object[]>(res.tbl, 4);
		if (chunk_dialog_lists != null) {
			foreach (object data in chunk_dialog_lists) {
				var dialog = new Gacha.Result.ChunkDialog();
				dialog.chunk = (byte[])data;
				chunkdialogs.Add(dialog);
			}
		}
		result.chunkdialog = chunkdialogs.ToArray();

		// Assigned only after every cast has succeeded, so an exception while parsing leaves the
		// result null from the reset above.
		s_gacha_result = result;
	}

	//----------------------------------------------------------------------
	private static void GachaLogCbFunc( uint error, GachaLogList list )
	{
		///.. reset data.
		s_gacha_log_list = null;
		// On error all three stay null. Otherwise the raw list is kept even when it holds no logs,
		// so LogDialog can be read while HistoryMessage stays null.
		s_gacha_logs = null;
		HistoryMessage = null;
		if( error != 0 ){ return; }
		s_gacha_log_list = list;

		if( list.nums <= 0 ){
			DebugUtil.Log("GachaWork.GachaLogCbFunc: " + "got no log.");
			return;
		}

		///.. logs.
		List<Gacha.Log> logs = new List<Gacha.Log>(list.nums);
		foreach( GachaLog log in list.logs ){
			logs.Add( ConvertServerLog(log, list) );
		}
		s_gacha_logs = logs.ToArray();

		///.. make message.
		string message = string.Format(TextResource.GetText(720911), list.max_days, list.max_nums);
		message += "\n\n";
		string format_date = TextResource.GetText(720900);
		string format_menu = TextResource.GetText(720901);
		foreach( Gacha.Log log in s_gacha_logs ){
			// Month, day, hour and minute are padded to two digits (month 3 gives "03"), while the
			// year is passed unpadded.
			message += string.Format(format_date, log.date.Year, log.date.Month.ToString("00"), 
				log.date.Day.ToString("00"), log.date.Hour.ToString("00"), log.date.Minute.ToString("00"));
			message += "\n";
			message += log.name;
			message += "\n";
			// Rewards exist only when the server sent a reward list. Otherwise every recipe id is
			// shown as a recipe, with its rarity looked up in RestaurantWork.
			if (log.rewards != null) {
				foreach (var reward in log.rewards) {
					string name = string.Empty;
					switch (reward.type) {
					// Other reward types leave the name empty.
					case GACHA_PACK_REWARD_TYPE.RECIPE: { name = TextResource.GetRecipeName(reward.id); }break;
					case GACHA_PACK_REWARD_TYPE.FURNITURE: { name = TextResource.GetFurnitureName(reward.id); }break;
					}
					string rarelity = string.Empty;
					// Each rarity and its PLUS variant share one label, and a rarity not listed
					// leaves the label empty.
					switch (reward.rare) {
						case Restaurant.RECIPE_RARELITY.RARELITY_NORMAL: 
						case Restaurant.RECIPE_RARELITY.RARELITY_NORMAL_PLUS: 
							{ rarelity = TextResource.GetText(720906); }break;
						case Restaurant.RECIPE_RARELITY.RARELITY_RARE:
						case Restaurant.RECIPE_RARELITY.RARELITY_RARE_PLUS:
							{ rarelity = TextResource.GetText(720905); }break;
						case Restaurant.RECIPE_RARELITY.RARELITY_S_RARE:
						case Restaurant.RECIPE_RARELITY.RARELITY_S_RARE_PLUS:
							{ rarelity = TextResource.GetText(720904); }break;
						case Restaurant.RECIPE_RARELITY.RARELITY_SS_RARE:
						case Restaurant.RECIPE_RARELITY.RARELITY_SS_RARE_PLUS:
							{ rarelity = TextResource.GetText(720903); }break;
						case Restaurant.RECIPE_RARELITY.RARELITY_SSS_RARE:
						case Restaurant.RECIPE_RARELITY.RARELITY_SSS_RARE_PLUS:
							{ rarelity = TextResource.GetText(720902); }break;
					}
					message += string.Format(format_menu, name, rarelity);
					message += "\n";
				}
			} else {
				foreach (int id in log.recipe_ids) {
					Restaurant.RecipeInfo info = RestaurantWork.Instance.GetRecipeInfo(id);
					string rarelity = string.Empty;
					switch (info.rarelity) {
					case Restaurant.RECIPE_RARELITY.RARELITY_NORMAL:
					case Restaurant.RECIPE_RARELITY.RARELITY_NORMAL_PLUS:
						{ rarelity = TextResource.GetText(720906); }break;
					case Restaurant.RECIPE_RARELITY.RARELITY_RARE:
					case Restaurant.RECIPE_RARELITY.RARELITY_RARE_PLUS:
						{ rarelity = TextResource.GetText(720905); }break;
					case Restaurant.RECIPE_RARELITY.RARELITY_S_RARE:
					case Restaurant.RECIPE_RARELITY.RARELITY_S_RARE_PLUS:
						{ rarelity = TextResource.GetText(720904); }break;
					case Restaurant.RECIPE_RARELITY.RARELITY_SS_RARE:
					case Restaurant.RECIPE_RARELITY.RARELITY_SS_RARE_PLUS:
						{ rarelity = TextResource.GetText(720903); }break;
					case Restaurant.RECIPE_RARELITY.RARELITY_SSS_RARE:
					case Restaurant.RECIPE_RARELITY.RARELITY_SSS_RARE_PLUS:
						{ rarelity = TextResource.GetText(720902); }break;
					}
					message += string.Format(format_menu, TextResource.GetRecipeName(id), rarelity);
					message += "\n";
				}
			}
			message += "\n";
		}
		HistoryMessage = message;
	}

	//----------------------------------------------------------------------
	private static Gacha.Info ConvertServerData( GachaInfo info_s )
	{
		// The layout is left unset here and is filled in by GachaListCbFunc. Only the free flag
		// decides between FREE and PAY.
		var info = new Gacha.Info();
		info.id = info_s.id;
		info.tab_id = info_s.tab_id;
		info.name = info_s.name;
		info.use_jewel = info_s.use_jewel;
		info.use_ticket = info_s.use_item;
		info.has_ticket = info_s.have_item;
		info.ticket_id = info_s.item_id;
		info.banner_tex_id = info_s.bg_tex_id;
		info.remain_nums = info_s.remain_nums;
		info.type = (info_s.free ? Gacha.TYPE.FREE : Gacha.TYPE.PAY);
		return info;
	}
	/// <summary>
	/// Each log points into flat arrays shared by the whole list: recipe_index is the start and
	/// recipe_num is the count. For example, index 4 with count 3 copies elements 4, 5 and 6. The
	/// reward list uses the same slice when it is present.
	/// </summary>
	private static Gacha.Log ConvertServerLog( GachaLog log_s, GachaLogList list_s )
	{
		var log = new Gacha.Log();
		log.name = log_s.name;
		// The server time is converted to local time before being used in the history dates.
		log.date = TimeUtil.ToLocalTime(log_s.time);
		log.recipe_ids = new int[log_s.recipe_num];
		System.Array.Copy(list_s.recipe_list, log_s.recipe_index, log.recipe_ids, 0, log_s.recipe_num);

		if (list_s.reward_list_num > 0) {
			log.rewards = new Gacha.Reward[log_s.recipe_num];
			for (int cnt=0; cnt<log_s.recipe_num; ++cnt) {
				var server_reward = list_s.reward_list[log_s.recipe_index + cnt];
				log.rewards[cnt] = new Gacha.Reward();
				log.rewards[cnt].type = (GACHA_PACK_REWARD_TYPE)server_reward.type;
				log.rewards[cnt].id = server_reward.id;
				log.rewards[cnt].num = server_reward.num;
				log.rewards[cnt].rare = (Restaurant.RECIPE_RARELITY)server_reward.rare;
			}
		} else {
			log.rewards = null;
		}
		return log;
	}

	//----------------------------------------------------------------------
	private static Type GetValue<Type> (Dictionary<object, object> tbl, object key)
	{
		object value;
		// Gives default(Type), which is null for the arrays used above, when the key is missing or
		// holds null. A value of a different type makes the cast throw.
		if (tbl.TryGetValue(key, out value) && value != null) { return (Type)(value); }
		return default(Type);
	}
}
