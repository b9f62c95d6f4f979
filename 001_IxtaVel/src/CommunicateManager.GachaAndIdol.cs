/*
 * Turns server responses for the gacha list, gacha log, gacha draw reservation, security code and
 * birthday changes, and idol data into typed result objects, then hands each result to a callback
 * registered through the matching SetCallback overload. The parsing handlers follow the same path.
 * If the incoming error is the no-error code and the response table exists, the handler looks up
 * its command's entry, converts its keys to strings, and copies each field that is present. Any
 * exception swaps the error for the format error code and records it on m_request.Request. A null
 * table gives the response-body-empty code. The callback then receives the final error and the
 * result, so SetCallback must run before the response arrives, or the result is dropped.
 */
using System.Collections.Generic;
using System.Text;
using System;
using IxtaVel;

public partial class CommunicateManager
{
	private partial class CommunicateRequest
	{
		/// <summary>
		/// Builds a GachaInfoList from the GET_GACHA_LIST entry of the response table and passes
		/// it, with the final error code, to m_getGachaListCallback. The result object is created
		/// before any check. The callback therefore receives an empty list when the incoming error
		/// is not the no-error code or when the entry is absent, and a partly filled one when
		/// parsing throws partway.
		/// </summary>
		private void getGachaListHandler( uint error, ResCommunicateData res )
		{
			GachaInfoList GetGachaList = new GachaInfoList();

			// Only the no-error code leads to parsing. Any other code is forwarded unchanged
			// together with the empty result.
			if( error == (uint)Definition.Error.ERROR_CODE_NO_ERROR )
			{
				if( res.tbl != null )
				{
					object getGachaList = null;
					// If the table exists but lacks this command key, nothing is parsed and no
					// error is set, so the callback gets the no-error code with an empty list.
					if( res.tbl.TryGetValue( (uint)IxtaVel.Communicate.GET_GACHA_LIST, out getGachaList ) )
					{
						// Any exception thrown while reading fields, such as an index past the end
						// of an array or a failed conversion, lands in the catch below. Fields
						// filled before the throw keep their values.
						try
						{

							// The entry must be a map. The `as` cast yields null for any other
							// shape instead of throwing.
							Dictionary<object, object> workGetGachaList = getGachaList as Dictionary<object, object>;
							if( workGetGachaList == null )
							{
								DebugUtil.LogError( "CommunicateManager: getGachaListHandler GET_GACHA_LIST is null." );
								return;
							}
							// コンバート Integer型で返ってくるのでStringに
							workGetGachaList = convertDictionaryKeyToString( workGetGachaList );

							// ガチャ情報の個数取得
							GetGachaList.nums = 0;
							// obj is reused as the out slot for every lookup in this method, so
							// each read depends only on the TryGetValue just before it.
							object obj = null;
							if( workGetGachaList.TryGetValue( "nums", out obj ) )
							{
								// Convert.ToInt32 accepts any boxed numeric type the decoder
								// produces and throws OverflowException for values outside the int
								// range, which routes to the catch.
								GetGachaList.nums = Convert.ToInt32( obj );
							}
							// データ配列取得
							object infos = null;
							// The declared count, not the length of the sent array, decides how
							// many elements are read. With nums 3 and an infos array of 2
							// elements, the third read throws and the catch reports a format
							// error. A count of 0 or less leaves infos unset.
							if( GetGachaList.nums > 0 && workGetGachaList.TryGetValue( "infos", out infos ) )
							{
								// If infos is not an object array, workInfos is null and the first
								// index throws, which also ends in the catch.
								object[] workInfos = infos as object[];
								GetGachaList.infos = new GachaInfo[GetGachaList.nums];
								for( int i = 0; i < GetGachaList.nums; ++i )
								{
									// Elements that are not maps leave a null slot in infos, so
									// readers of the list must expect nulls at those positions.
									Dictionary<object, object> workGachaInfo = workInfos[i] as Dictionary<object, object>;
									if( workGachaInfo != null )
									{
										GetGachaList.infos[i] = new GachaInfo();

										if( workGachaInfo.TryGetValue( "id", out obj ) )
										{
											GetGachaList.infos[i].id = Convert.ToInt32( obj );
										}
										if( workGachaInfo.TryGetValue( "tab_id", out obj ) )
										{
											GetGachaList.infos[i].tab_id = Convert.ToInt32( obj );
										}
										// Text fields arrive as raw bytes and are decoded as
										// UTF-8. A value of any other type is skipped, and name
										// keeps the value GachaInfo gives it.
										if( workGachaInfo.TryGetValue( "name", out obj ) && obj is byte[] )
										{
											GetGachaList.infos[i].name = Encoding.UTF8.GetString( obj as byte[] );
										}
										if( workGachaInfo.TryGetValue( "use_jewel", out obj ) )
										{
											GetGachaList.infos[i].use_jewel = Convert.ToInt32( obj );
										}
										if( workGachaInfo.TryGetValue( "use_item", out obj ) )
										{
											GetGachaList.infos[i].use_item = Convert.ToInt32( obj );
										}
										if( workGachaInfo.TryGetValue( "have_item", out obj ) )
										{
											GetGachaList.infos[i].have_item = Convert.ToInt32( obj );
										}
										if( workGachaInfo.TryGetValue( "item_id", out obj ) )
										{
											GetGachaList.infos[i].item_id = Convert.ToInt32( obj );
										}
										if( workGachaInfo.TryGetValue( "tex_id", out obj ) )
										{
											GetGachaList.infos[i].tex_id = Convert.ToInt32( obj );
										}
										if( workGachaInfo.TryGetValue( "bg_tex_id", out obj ) )
										{
											GetGachaList.infos[i].bg_tex_id = Convert.ToInt32( obj );
										}
										if( workGachaInfo.TryGetValue( "remain_nums", out obj ) )
										{
											GetGachaList.infos[i].remain_nums = Convert.ToInt32( obj );
										}
										if( workGachaInfo.TryGetValue( "free", out obj ) )
										{
											// Only the exact value 1 sets free. The values 0, 2 or
											// -1 all give false, and an absent key leaves the
											// field as constructed.
											int value = Convert.ToInt32( obj );
											if( value == 1 )
											{
												GetGachaList.infos[i].free = true;
											}
											else
											{
												GetGachaList.infos[i].free = false;
											}
										}
									}
								}
							}
							// 備考
							if( workGetGachaList.TryGetValue( "comment", out obj ) && obj is byte[] )
							{
								// Decoded as UTF-8 like the other text fields. A non-byte value is
								// skipped.
								GetGachaList.comment = Encoding.UTF8.GetString( obj as byte[] );
							}
							// ジュエル（購入分）
							if( workGetGachaList.TryGetValue( "have_jewel", out obj ) )
							{
								GetGachaList.have_jewel = Convert.ToInt32( obj );
							}
							// ジュエル（無償分）
							if( workGetGachaList.TryGetValue( "have_jewel_free", out obj ) )
							{
								GetGachaList.have_jewel_free = Convert.ToInt32( obj );
							}
							// アタリ確率を表示するかどうか
							if( workGetGachaList.TryGetValue( "disp_odds_f", out obj ) )
							{
								// Follows the same rule as free: 1 gives true and any other number
								// gives false.
								int value = Convert.ToInt32( obj );
								if( value == 1 )
								{
									GetGachaList.disp_odds_f = true;
								}
								else
								{
									GetGachaList.disp_odds_f = false;
								}
							}
							// 所持ポイント
							if( workGetGachaList.TryGetValue( "yell_point", out obj ) )
							{
								GetGachaList.yell_point = Convert.ToInt32( obj );
							}
							// レイアウト情報の個数
							GetGachaList.layout_num = 0;
							// layout_num was reset to 0 just above, so a missing key means no
							// layouts are read and layout_infos stays unset.
							if( workGetGachaList.TryGetValue( "layout_num", out obj ) )
							{
								GetGachaList.layout_num = Convert.ToInt32( obj );
							}
							// レイアウト情報配列
							if( GetGachaList.layout_num > 0 && workGetGachaList.TryGetValue( "layout_infos", out obj ) )
							{
								object[] workLayouts = obj as object[];
								// The array length comes from layout_num. If fewer layouts are
								// sent, reading past the sent array throws into the catch.
								GetGachaList.layout_infos = new GachaLayoutInfo[GetGachaList.layout_num];
								for( int i = 0; i < GetGachaList.layout_num; ++i )
								{
									Dictionary<object, object> workLayout = workLayouts[i] as Dictionary<object, object>;
									if( workLayout != null )
									{
										GetGachaList.layout_infos[i] = new GachaLayoutInfo();

										if( workLayout.TryGetValue( "id", out obj ) )
										{
											GetGachaList.layout_infos[i].id = Convert.ToInt32( obj );
										}
										if( workLayout.TryGetValue( "type", out obj ) )
										{
											// The integer is cast to GACHA_LAYOUT_TYPE without a
											// range check, so an unknown number becomes an enum
											// value with no named member.
											GetGachaList.layout_infos[i].type = (GACHA_LAYOUT_TYPE)Convert.ToInt32( obj );
										}
										if( workLayout.TryGetValue( "pos_x", out obj ) )
										{
											GetGachaList.layout_infos[i].pos_x = Convert.ToInt32( obj );
										}
										if( workLayout.TryGetValue( "pos_y", out obj ) )
										{
											GetGachaList.layout_infos[i].pos_y = Convert.ToInt32( obj );
										}
										if( workLayout.TryGetValue( "width", out obj ) )
										{
											GetGachaList.layout_infos[i].width = Convert.ToInt32( obj );
										}
										if( workLayout.TryGetValue( "height", out obj ) )
										{
											GetGachaList.layout_infos[i].height = Convert.ToInt32( obj );
										}
										if( workLayout.TryGetValue( "size", out obj ) )
										{
											GetGachaList.layout_infos[i].size = Convert.ToInt32( obj );
										}
										if( workLayout.TryGetValue( "value", out obj ) )
										{
											GetGachaList.layout_infos[i].value = Convert.ToInt32( obj );
										}
										if( workLayout.TryGetValue( "col_r", out obj ) )
										{
											// Convert.ToByte throws OverflowException for values
											// outside 0 to 255. A col_r of 300, for example, sends
											// the whole response to the catch.
											GetGachaList.layout_infos[i].col_r = Convert.ToByte( obj );
										}
										if( workLayout.TryGetValue( "col_g", out obj ) )
										{
											GetGachaList.layout_infos[i].col_g = Convert.ToByte( obj );
										}
										if( workLayout.TryGetValue( "col_b", out obj ) )
										{
											GetGachaList.layout_infos[i].col_b = Convert.ToByte( obj );
										}
										if( workLayout.TryGetValue( "anchor", out obj ) )
										{
											// anchor is also stored as a byte, so the same 0 to
											// 255 limit applies.
											GetGachaList.layout_infos[i].anchor = Convert.ToByte( obj );
										}
									}
								}
							}
							// タブ数
							GetGachaList.tab_num = 0;
							// tab_num was reset to 0 just above, so without this key tab_infos is
							// never allocated.
							if( workGetGachaList.TryGetValue( "tab_num", out obj ) )
							{
								GetGachaList.tab_num = Convert.ToInt32( obj );
							}
							// タブ情報
							if( GetGachaList.tab_num > 0 && workGetGachaList.TryGetValue( "tab_infos", out obj ) )
							{
								object[] workTabs = obj as object[];
								// Sized by tab_num. Slots whose source element is not a map stay
								// null.
								GetGachaList.tab_infos = new GachaTabInfo[GetGachaList.tab_num];
								for( int i = 0; i < GetGachaList.tab_num; ++i )
								{
									Dictionary<object, object> workLayout = workTabs[i] as Dictionary<object, object>;
									if( workLayout != null )
									{
										// Each tab reads only three keys. Any other key in the
										// element is ignored, and absent keys leave the fields as
										// constructed.
										GetGachaList.tab_infos[i] = new GachaTabInfo();

										if( workLayout.TryGetValue( "tab_id", out obj ) )
										{
											GetGachaList.tab_infos[i].tab_id = Convert.ToInt32( obj );
										}
										if( workLayout.TryGetValue( "group_id", out obj ) )
										{
											GetGachaList.tab_infos[i].group_id = Convert.ToInt32( obj );
										}
										if( workLayout.TryGetValue( "tex_id", out obj ) )
										{
											GetGachaList.tab_infos[i].tex_id = Convert.ToInt32( obj );
										}
									}
								}
							}
							// タブ文字レイアウト情報の個数
							GetGachaList.tab_layout_num = 0;
							// The tab text layouts use the same field set and byte conversions as
							// layout_infos, but go into the separate tab_layout_infos array with
							// their own count.
							if( workGetGachaList.TryGetValue( "tab_layout_num", out obj ) )
							{
								GetGachaList.tab_layout_num = Convert.ToInt32( obj );
							}
							// タブ文字レイアウト情報配列
							if( GetGachaList.tab_layout_num > 0 && workGetGachaList.TryGetValue( "tab_layout_infos", out obj ) )
							{
								object[] workLayouts = obj as object[];
								// Allocated only for a positive tab_layout_num. Otherwise
								// tab_layout_infos keeps whatever the new GachaInfoList holds.
								GetGachaList.tab_layout_infos = new GachaLayoutInfo[GetGachaList.tab_layout_num];
								for( int i = 0; i < GetGachaList.tab_layout_num; ++i )
								{
									Dictionary<object, object> workLayout = workLayouts[i] as Dictionary<object, object>;
									if( workLayout != null )
									{
										GetGachaList.tab_layout_infos[i] = new GachaLayoutInfo();

										if( workLayout.TryGetValue( "id", out obj ) )
										{
											GetGachaList.tab_layout_infos[i].id = Convert.ToInt32( obj );
										}
										if( workLayout.TryGetValue( "type", out obj ) )
										{
											GetGachaList.tab_layout_infos[i].type = (GACHA_LAYOUT_TYPE)Convert.ToInt32( obj );
										}
										if( workLayout.TryGetValue( "pos_x", out obj ) )
										{
											GetGachaList.tab_layout_infos[i].pos_x = Convert.ToInt32( obj );
										}
										if( workLayout.TryGetValue( "pos_y", out obj ) )
										{
											GetGachaList.tab_layout_infos[i].pos_y = Convert.ToInt32( obj );
										}
										if( workLayout.TryGetValue( "width", out obj ) )
										{
											GetGachaList.tab_layout_infos[i].width = Convert.ToInt32( obj );
										}
										if( workLayout.TryGetValue( "height", out obj ) )
										{
											GetGachaList.tab_layout_infos[i].height = Convert.ToInt32( obj );
										}
										if( workLayout.TryGetValue( "size", out obj ) )
										{
											GetGachaList.tab_layout_infos[i].size = Convert.ToInt32( obj );
										}
										if( workLayout.TryGetValue( "value", out obj ) )
										{
											GetGachaList.tab_layout_infos[i].value = Convert.ToInt32( obj );
										}
										if( workLayout.TryGetValue( "col_r", out obj ) )
										{
											GetGachaList.tab_layout_infos[i].col_r = Convert.ToByte( obj );
										}
										if( workLayout.TryGetValue( "col_g", out obj ) )
										{
											GetGachaList.tab_layout_infos[i].col_g = Convert.ToByte( obj );
										}
										if( workLayout.TryGetValue( "col_b", out obj ) )
										{
											GetGachaList.tab_layout_infos[i].col_b = Convert.ToByte( obj );
										}
										if( workLayout.TryGetValue( "anchor", out obj ) )
										{
											GetGachaList.tab_layout_infos[i].anchor = Convert.ToByte( obj );
										}
									}
								}
							}
							// ガチャ情報無し時の文言
							GetGachaList.empty_comment = string.Empty;
							// empty_comment was set to string.Empty just above, so it is never
							// null after a successful parse, even when the key is missing.
							if( workGetGachaList.TryGetValue( "empty_comment", out obj ) && obj is byte[] )
							{
								GetGachaList.empty_comment = Encoding.UTF8.GetString( obj as byte[] );
							}
							// タブごとのアタリ表示の有無配列の要素数
							GetGachaList.disp_tab_odds_num = 0;
							// Cleared to null before the lookup, so a count of 0 or a missing
							// array leaves it null rather than an empty array.
							GetGachaList.disp_tab_odds_infos = null;
							if( workGetGachaList.TryGetValue( "disp_tab_odds_num", out obj ) )
							{
								GetGachaList.disp_tab_odds_num = Convert.ToInt32( obj );
							}
							// タブごとのアタリ表示の有無
							if( GetGachaList.disp_tab_odds_num > 0 && workGetGachaList.TryGetValue( "disp_tab_odds_infos", out obj ) )
							{
								object[] workDisps = obj as object[];
								GetGachaList.disp_tab_odds_infos = new bool[GetGachaList.disp_tab_odds_num];
								for( int i = 0; i < GetGachaList.disp_tab_odds_num; ++i )
								{
									// Each element is a bare number, not a map. For example, [1,
									// 0, 2] gives true, false, false.
									int value = Convert.ToInt32( workDisps[i] );
									if( value == 1 )
									{
										GetGachaList.disp_tab_odds_infos[i] = true;
									}
									else
									{
										GetGachaList.disp_tab_odds_infos[i] = false;
									}
								}
							}
						}
						catch( Exception ex )
						{
							// Logs the message and stack trace, then replaces the caller's error
							// with the format error code and stores it on the request, so the
							// request reflects the failure. The callback below still runs with
							// whatever was filled before the throw.
							DebugUtil.LogError( "error:" + ex.Message );
							DebugUtil.LogError( ex.StackTrace );
							error = (uint)Definition.Error.ERROR_CODE_FORMAT_NOT_JSON;
							m_request.Request.SetErrorCode( error );
						}
					}
				}
				else
				{
					DebugUtil.LogError( "response is 0!!" );
					// Reached only when the incoming code was no-error but the table is null. The
					// error becomes response-body-empty and is stored on the request.
					error = (uint)Definition.Error.ERROR_CODE_RESPONSE_BODY_EMPTY;
					m_request.Request.SetErrorCode( error );
				}
			}

			// The callback is invoked at most once per response. If none is registered, the parsed
			// result is discarded.
			if( m_getGachaListCallback != null )
			{
				m_getGachaListCallback( error, GetGachaList );
			}
		}

		/// <summary>
		/// Stores the delegate that getGachaLogHandler invokes, replacing any earlier one. Passing
		/// null turns off delivery of gacha log results.
		/// </summary>
		public void SetCallback( GetGachaLogCallback callback )
		{
			m_getGachaLogCallback = callback;
		}

		/// <summary>
		/// Builds a GachaLogList from the GET_GACHA_LOG entry, with the same error flow as the
		/// gacha list: no parsing on an incoming error, a format error on any exception, and
		/// response-body-empty on a null table.
		/// </summary>
		private void getGachaLogHandler( uint error, ResCommunicateData res )
		{
			GachaLogList GetGachaLog = new GachaLogList();

			if( error == (uint)Definition.Error.ERROR_CODE_NO_ERROR )
			{
				if( res.tbl != null )
				{
					object getGachaLog = null;
					if( res.tbl.TryGetValue( (uint)IxtaVel.Communicate.GET_GACHA_LOG, out getGachaLog ) )
					{
						try
						{

							Dictionary<object, object> workGetGachaLog = getGachaLog as Dictionary<object, object>;
							if( workGetGachaLog == null )
							{
								DebugUtil.LogError( "CommunicateManager: getGachaLogHandler GET_GACHA_LOG is null." );
								return;
							}
							// コンバート Integer型で返ってくるのでStringに
							workGetGachaLog = convertDictionaryKeyToString( workGetGachaLog );

							// ガチャログ情報の個数取得
							object obj = null;
							// nums is not reset here. Without the key, it keeps the value the new
							// GachaLogList holds.
							if( workGetGachaLog.TryGetValue( "nums", out obj ) )
							{
								GetGachaLog.nums = Convert.ToInt32( obj );
							}
							// データ配列取得
							object logs = null;
							// The logs array is read whenever the key is present, with no
							// positive-count check. A nums of 0 yields an empty logs array rather
							// than leaving it unset.
							if( workGetGachaLog.TryGetValue( "logs", out logs ) )
							{
								object[] workGachaLogs = logs as object[];
								GetGachaLog.logs = new GachaLog[GetGachaLog.nums];
								for( int i = 0; i < GetGachaLog.nums; ++i )
								{
									Dictionary<object, object> workGachaLog = workGachaLogs[i] as Dictionary<object, object>;
									if( workGachaLog != null )
									{
										GetGachaLog.logs[i] = new GachaLog();

										// ガチャを引いた時の日時
										if( workGachaLog.TryGetValue( "time", out obj ) )
										{
											// time is converted to an unsigned 32-bit value. A
											// negative number throws OverflowException and ends in
											// the catch.
											GetGachaLog.logs[i].time = Convert.ToUInt32( obj );
										}
										// 抽選対象品ID
										if( workGachaLog.TryGetValue( "recipe_index", out obj ) )
										{
											GetGachaLog.logs[i].recipe_index = Convert.ToInt32( obj );
										}
										// 抽選対象品数
										if( workGachaLog.TryGetValue( "recipe_num", out obj ) )
										{
											GetGachaLog.logs[i].recipe_num = Convert.ToInt32( obj );
										}
										// 景品名
										if( workGachaLog.TryGetValue( "name", out obj ) && obj is byte[] )
										{
											GetGachaLog.logs[i].name = Encoding.UTF8.GetString( obj as byte[] );
										}
									}
								}
							}
							// 抽選対象品リスト数
							if( workGetGachaLog.TryGetValue( "recipe_list_num", out obj ) )
							{
								GetGachaLog.recipe_list_num = Convert.ToInt32( obj );
							}
							// 抽選対象品のIDリスト
							if( workGetGachaLog.TryGetValue( "recipe_list", out obj ) )
							{
								object[] work_Recipes = obj as object[];
								// Sized by recipe_list_num, which keeps the constructed value when
								// its key is absent. Each element is a bare number converted to
								// int.
								GetGachaLog.recipe_list = new int[GetGachaLog.recipe_list_num];
								for( int i = 0; i < GetGachaLog.recipe_list_num; ++i )
								{
									GetGachaLog.recipe_list[i] = Convert.ToInt32( work_Recipes[i] );
								}
							}
							// ガチャログ保持制限日数
							if( workGetGachaLog.TryGetValue( "max_days", out obj ) )
							{
								GetGachaLog.max_days = Convert.ToInt32( obj );
							}
							// 保持可能件数
							if( workGetGachaLog.TryGetValue( "max_num", out obj ) )
							{
								// The server key is max_num, while the field it fills is named
								// max_nums.
								GetGachaLog.max_nums = Convert.ToInt32( obj );
							}
							// 景品一覧ユーザリスト数
							if( workGetGachaLog.TryGetValue( "reward_list_num", out obj ) )
							{
								GetGachaLog.reward_list_num = Convert.ToInt32( obj );
							}
							// 景品一覧ユーザリスト
							if( GetGachaLog.reward_list_num > 0 && workGetGachaLog.TryGetValue( "reward_list", out obj ) )
							{	
								// Only read when reward_list_num is positive. Non-map elements
								// leave null slots in reward_list.
								object[] workRewards = obj as object[];
								GetGachaLog.reward_list = new GachaLogReward[GetGachaLog.reward_list_num];
								for( int i = 0; i < GetGachaLog.reward_list_num; ++i )
								{
									Dictionary<object, object> workGachaLogReward = workRewards[i] as Dictionary<object, object>;
									if( workGachaLogReward != null )
									{
										GetGachaLog.reward_list[i] = new GachaLogReward();

										// 種別
										if( workGachaLogReward.TryGetValue( "type", out obj ) )
										{
											GetGachaLog.reward_list[i].type = Convert.ToInt32( obj );
										}
										// ID
										if( workGachaLogReward.TryGetValue( "id", out obj ) )
										{
											GetGachaLog.reward_list[i].id = Convert.ToInt32( obj );
										}
										// 数量
										if( workGachaLogReward.TryGetValue( "num", out obj ) )
										{
											GetGachaLog.reward_list[i].num = Convert.ToInt32( obj );
										}
										// レアリティ
										if( workGachaLogReward.TryGetValue( "rare", out obj ) )
										{
											GetGachaLog.reward_list[i].rare = Convert.ToInt32( obj );
										}
									}
								}
							}
							// 返信可能なガチャログ情報
							GetGachaLog.dialog = null;
							// dialog is reset to null above, and a buffer is allocated only for a
							// positive dialog_size, so a size of 0 or a missing key both leave
							// dialog null.
							if( workGetGachaLog.TryGetValue( "dialog_size", out obj ) )
							{
								int size = Convert.ToInt32( obj );
								if ( size > 0 )
								{
									// The buffer is allocated before dialog is looked up. If the
									// dialog key is missing or not bytes, the result is a
									// zero-filled array of size bytes.
									GetGachaLog.dialog = new byte[size];
									if( workGetGachaLog.TryGetValue( "dialog", out obj ) && obj is byte[] )
									{
										byte[] dialog = obj as byte[];
										// Copies only the first size bytes. With size 4 and a
										// 10-byte source, 4 bytes are copied. A source shorter
										// than size makes Array.Copy throw, and the catch reports
										// a format error.
										Array.Copy( dialog, GetGachaLog.dialog, size );
									}
								}
							}
						}
						catch( Exception ex )
						{
							DebugUtil.LogError( "error:" + ex.Message );
							DebugUtil.LogError( ex.StackTrace );
							error = (uint)Definition.Error.ERROR_CODE_FORMAT_NOT_JSON;
							m_request.Request.SetErrorCode( error );
						}
					}
				}
				else
				{
					DebugUtil.LogError( "response is 0!!" );
					error = (uint)Definition.Error.ERROR_CODE_RESPONSE_BODY_EMPTY;
					m_request.Request.SetErrorCode( error );
				}
			}

			if( m_getGachaLogCallback != null )
			{
				m_getGachaLogCallback( error, GetGachaLog );
			}
		}

		/// <summary>
		/// Stores the delegate that drawGachaReserveHandler invokes, replacing any earlier one.
		/// </summary>
		public void SetCallback( DrawGachaReserveCallback callback )
		{
			m_drawGachaReserveCallback = callback;
		}

		/// <summary>
		/// Builds a ResDrawGachaReserve from the DRAW_GACHA_RESERVE entry, with the same error flow
		/// as the other parsing handlers. The callback receives the result object even when nothing
		/// was parsed.
		/// </summary>
		private void drawGachaReserveHandler( uint error, ResCommunicateData res )
		{
			ResDrawGachaReserve resultInfo = new ResDrawGachaReserve();

			if( error == (uint)Definition.Error.ERROR_CODE_NO_ERROR )
			{
				if( res.tbl != null )
				{
					object drawGachaReserve = null;
					if( res.tbl.TryGetValue( (uint)IxtaVel.Communicate.DRAW_GACHA_RESERVE, out drawGachaReserve ) )
					{
						try
						{

							Dictionary<object, object> workDrawGachaReserve = drawGachaReserve as Dictionary<object, object>;
							if( workDrawGachaReserve == null )
							{
								DebugUtil.LogError( "CommunicateManager: drawGachaReserveHandler DRAW_GACHA_RESERVE is null." );
								return;
							}
							// コンバート Integer型で返ってくるのでStringに
							workDrawGachaReserve = convertDictionaryKeyToString( workDrawGachaReserve );

							// 抽選時の種別
							object obj = null;
							if( workDrawGachaReserve.TryGetValue( "type", out obj ) )
							{
								// The integer is cast to DRAW_GACHA_COST_TYPE without a range
								// check.
								resultInfo.type = (DRAW_GACHA_COST_TYPE)Convert.ToInt32( obj );
							}
							// ジュエル/ガチャチケット使用時のID
							if( workDrawGachaReserve.TryGetValue( "item_id", out obj ) )
							{
								resultInfo.item_id = Convert.ToInt32( obj );
							}
							// 複数武器表示時の個数
							if( workDrawGachaReserve.TryGetValue( "num", out obj ) )
							{
								resultInfo.num = Convert.ToInt32( obj );
							}
							// 当たりのガチャID
							if( workDrawGachaReserve.TryGetValue( "gacha_id", out obj ) )
							{
								resultInfo.gacha_id = Convert.ToInt32( obj );
							}
							// ダイアログ情報
							resultInfo.dialog = null;
							if( workDrawGachaReserve.TryGetValue( "dialog_size", out obj ) )
							{
								// Unlike the gacha log handler, there is no positive-size check
								// here. A dialog_size of 0 gives an empty, non-null array, and a
								// negative size throws OverflowException on allocation, which ends
								// in the catch.
								int size = Convert.ToInt32( obj );
								resultInfo.dialog = new byte[size];
								if( workDrawGachaReserve.TryGetValue( "dialog", out obj ) && obj is byte[] )
								{
									byte[] dialog = obj as byte[];
									// Same copy rule as the gacha log dialog: only size bytes are
									// taken, and a shorter source throws into the catch.
									Array.Copy( dialog, resultInfo.dialog, size );
								}
							}
							// URL情報
							resultInfo.url = null;
							// url stays raw bytes and is not decoded. It is null only when
							// url_size is absent, and zero-filled when url_size is present but url
							// is missing.
							if( workDrawGachaReserve.TryGetValue( "url_size", out obj ) )
							{
								int size = Convert.ToInt32( obj );
								resultInfo.url = new byte[size];
								if( workDrawGachaReserve.TryGetValue( "url", out obj ) && obj is byte[] )
								{
									byte[] url = obj as byte[];
									Array.Copy( url, resultInfo.url, size );
								}
							}
						}
						catch( Exception ex )
						{
							DebugUtil.LogError( "error:" + ex.Message );
							DebugUtil.LogError( ex.StackTrace );
							error = (uint)Definition.Error.ERROR_CODE_FORMAT_NOT_JSON;
							m_request.Request.SetErrorCode( error );
						}
					}
				}
				else
				{
					DebugUtil.LogError( "response is 0!!" );
					error = (uint)Definition.Error.ERROR_CODE_RESPONSE_BODY_EMPTY;
					m_request.Request.SetErrorCode( error );
				}
			}

			if( m_drawGachaReserveCallback != null )
			{
				m_drawGachaReserveCallback( error, resultInfo );
			}
		}

		public void SetCallback( ChangePPSecurityCodeCallback callback )
		{
			// Stores the delegate that changePPSecurityCodeHandler invokes.
			m_changePPSecurityCodeCallback = callback;
		}

		/// <summary>
		/// Reads nothing from the response body and forwards only the error code, so a success
		/// carries no data.
		/// </summary>
		private void changePPSecurityCodeHandler( uint error, ResCommunicateData res )
		{
			if( m_changePPSecurityCodeCallback != null )
			{
				m_changePPSecurityCodeCallback( error );
			}
		}

		public void SetCallback( SetPPRealBirthdayCallback callback )
		{
			// Stores the delegate that setPPRealBirthdayHandler invokes.
			m_setPPRealBirthdayCallback = callback;
		}

		/// <summary>
		/// Like the security code handler, this only forwards the error code. No body parsing takes
		/// place, so neither error replacement applies.
		/// </summary>
		private void setPPRealBirthdayHandler( uint error, ResCommunicateData res )
		{
			if ( m_setPPRealBirthdayCallback != null )
			{
				m_setPPRealBirthdayCallback( error );
			}
		}

		public void SetCallback( GetIdolListCallback callback )
		{
			// Stores the delegate that getIdolListHandler invokes.
			m_getIdolListCallback = callback;
		}

		/// <summary>
		/// Builds an IdolInfoList from the GET_IDOL_LIST entry. Here the entry is an array at the
		/// top level, not a map, so the key conversion is called with the array.
		/// </summary>
		private void getIdolListHandler( uint error, ResCommunicateData res )
		{
			IdolInfoList info = new IdolInfoList();
			if ( error == (uint)Definition.Error.ERROR_CODE_NO_ERROR )
			{
				if( res.tbl != null )
				{
					object obj = null;
					if( res.tbl.TryGetValue( (uint)IxtaVel.Communicate.GET_IDOL_LIST, out obj ) )
					{
						try
						{
							object[] workIdolList = obj as object[];
							if( workIdolList == null )
							{
								DebugUtil.LogError( "CommunicateManager: getIdolListHandler GET_IDOL_LIST is null." );
								return;
							}
							// コンバート Integer型で返ってくるのでStringに
							workIdolList = convertDictionaryKeyToString( workIdolList );

							// The count comes from the actual array length rather than a separate
							// nums key, so the loop never indexes past the array. For example, 5
							// elements give an infos array of length 5.
							info.nums = workIdolList.Length;
							// An empty array leaves infos unallocated, holding whatever the new
							// IdolInfoList sets.
							if ( info.nums > 0 )
							{
								info.infos = new IdolInfo[info.nums];
								for ( int i = 0; i < info.nums; ++i )
								{
									object child = null;
									Dictionary<object, object> workChild = workIdolList[i] as Dictionary<object, object>;
									// Elements that are not maps are skipped, and their slots keep
									// the values the array allocation gave them.
									if ( workChild != null )
									{
										// マスタID
										if ( workChild.TryGetValue( "cid", out child ) )
										{
											info.infos[i].cid = Convert.ToInt32( child );
										}
										// グループID
										if ( workChild.TryGetValue( "gid", out child ) )
										{
											info.infos[i].gid = Convert.ToInt32( child );
										}
										// ステータス
										if ( workChild.TryGetValue( "status", out child ) )
										{
											info.infos[i].status = Convert.ToInt32( child );
										}
										// 制服 赤
										if ( workChild.TryGetValue( "red", out child ) )
										{
											info.infos[i].red = Convert.ToInt32( child );
										}
										// 制服 緑
										if ( workChild.TryGetValue( "green", out child ) )
										{
											info.infos[i].green = Convert.ToInt32( child );
										}
										// 制服 青
										if ( workChild.TryGetValue( "blue", out child ) )
										{
											info.infos[i].blue = Convert.ToInt32( child );
										}
										// ボーナス
										if ( workChild.TryGetValue( "bonus", out child ) )
										{
											info.infos[i].bonus = Convert.ToInt32( child );
										}
										// 姓
										if ( workChild.TryGetValue( "family_name", out child ) && child is byte[] )
										{
											// The name fields, family_name, first_name and
											// nickname, are decoded as UTF-8 only when sent as
											// bytes. Otherwise they are skipped.
											info.infos[i].family_name = Encoding.UTF8.GetString( child as byte[] );
										}
										// 名
										if ( workChild.TryGetValue( "first_name", out child ) && child is byte[] )
										{
											info.infos[i].first_name = Encoding.UTF8.GetString( child as byte[] );
										}
										// ニックネーム
										if ( workChild.TryGetValue( "nickname", out child ) && child is byte[] )
										{
											info.infos[i].nickname = Encoding.UTF8.GetString( child as byte[] );
										}
										// 親密度
										if ( workChild.TryGetValue( "friendship", out child ) )
										{
											info.infos[i].friendship = Convert.ToInt32( child );
										}
										// 要望・好き嫌い
										if ( workChild.TryGetValue( "food", out child ) )
										{
											info.infos[i].food = Convert.ToInt32( child );
										}
										// サポートポイント解放状況
										if ( workChild.TryGetValue( "sk_param", out child ) )
										{
											info.infos[i].sk_param = Convert.ToInt32( child );
										}
										// サポートポイント解放状況：タイマー
										if ( workChild.TryGetValue( "sk_timer", out child ) )
										{
											info.infos[i].sk_timer = Convert.ToInt32( child );
										}
									}
								}
							}
						}
						catch( Exception ex )
						{
							DebugUtil.LogError( "error:" + ex.Message );
							DebugUtil.LogError( ex.StackTrace );
							error = (uint)Definition.Error.ERROR_CODE_FORMAT_NOT_JSON;
							m_request.Request.SetErrorCode( error );
						}
					}
				}
				else
				{
					DebugUtil.LogError( "response is 0!!" );
					error = (uint)Definition.Error.ERROR_CODE_RESPONSE_BODY_EMPTY;
					m_request.Request.SetErrorCode( error );
				}
			}
			if ( m_getIdolListCallback != null )
			{
				// info is passed by reference, so the callback may replace the whole list object,
				// not just change its fields.
				m_getIdolListCallback( error, ref info );
			}
		}

		public void SetCallback( GetIdolSupportPointDefsCallback callback )
		{
			// Stores the delegate that getIdolSupportPointDefsHandler invokes.
			m_getIdolSupportPointDefsCallback = callback;
		}

		/// <summary>
		/// Builds a list of support point definitions from the GET_IDOL_SUPPORT_POINT_DEFS array,
		/// one element per entry. The list is sorted by rank before it is passed on.
		/// </summary>
		private void getIdolSupportPointDefsHandler( uint error, ResCommunicateData res )
		{
			// Starts empty, so every error path delivers an empty list, or a partly filled one if
			// parsing threw partway.
			List<Idol.SupportPointDef> info = new List<Idol.SupportPointDef>();
			if ( error == (uint)Definition.Error.ERROR_CODE_NO_ERROR )
			{
				if( res.tbl != null )
				{
					object obj = null;
					if( res.tbl.TryGetValue( (uint)IxtaVel.Communicate.GET_IDOL_SUPPORT_POINT_DEFS, out obj ) )
					{
						try
						{
							object[] workSupportPointDefs = obj as object[];
							if( workSupportPointDefs == null )
							{
								DebugUtil.LogError( "CommunicateManager: getIdolSupportPointDefsHandler GET_IDOL_SUPPORT_POINT_DEFS is null." );
								return;
							}
							// コンバート Integer型で返ってくるのでStringに
							workSupportPointDefs = convertDictionaryKeyToString( workSupportPointDefs );

							object child = null;
							// Entries are appended in the order they arrive. The sort after the
							// loop fixes their final order.
							for ( int i = 0; i < workSupportPointDefs.Length; ++i )
							{
								Idol.SupportPointDef element = new Idol.SupportPointDef();
								Dictionary<object, object> workChild = workSupportPointDefs[i] as Dictionary<object, object>;
								// ランク
								if ( workChild.TryGetValue( "rank", out child ) )
								{
									element.m_nRank = Convert.ToInt32( child );
								}
								// 必要サポートポイント
								if ( workChild.TryGetValue( "need_point", out child ) )
								{
									element.m_nNeedPoint = Convert.ToInt32( child );
								}
								// 前ランクより強い声になる確率
								if ( workChild.TryGetValue( "text_change_prob", out child ) )
								{
									element.m_nTextChangeProb = Convert.ToInt32( child );
								}
								info.Add( element );
							}
							// ランク昇順で並び替え
							info.Sort( ( Idol.SupportPointDef a, Idol.SupportPointDef b ) => 
							{
								return ( a.m_nRank - b.m_nRank );
							} );
						}
						catch( Exception ex )
						{
							DebugUtil.LogError( "error:" + ex.Message );
							DebugUtil.LogError( ex.StackTrace );
							error = (uint)Definition.Error.ERROR_CODE_FORMAT_NOT_JSON;
							m_request.Request.SetErrorCode( error );
						}
					}
				}
				else
				{
					DebugUtil.LogError( "response is 0!!" );
					error = (uint)Definition.Error.ERROR_CODE_RESPONSE_BODY_EMPTY;
					m_request.Request.SetErrorCode( error );
				}
			}
			if ( m_getIdolSupportPointDefsCallback != null )
			{
				// Passed by reference, as with the idol list.
				m_getIdolSupportPointDefsCallback( error, ref info );
			}
		}

		public void SetCallback( GetIdolTextSettingBySupportPointCallback callback )
		{
			// Stores the delegate that getIdolTextSettingBySupportPointHandler invokes.
			m_getIdolTextSettingBySupportPointCallback = callback;
		}

		/// <summary>
		/// Builds a list of per-rank text settings from the GET_IDOL_TEXT_SETTING_BY_SUPPORT_POINT
		/// array. Unlike the support point definitions, this list is not sorted, so entries keep
		/// the order the server sent.
		/// </summary>
		private void getIdolTextSettingBySupportPointHandler( uint error, ResCommunicateData res )
		{
			List<Idol.IdolTextSettingBySupportPoint> info = new List<Idol.IdolTextSettingBySupportPoint>();
			if ( error == (uint)Definition.Error.ERROR_CODE_NO_ERROR )
			{
				if( res.tbl != null )
				{
					object obj = null;
					if( res.tbl.TryGetValue( (uint)IxtaVel.Communicate.GET_IDOL_TEXT_SETTING_BY_SUPPORT_POINT, out obj ) )
					{
						try
						{
							object[] workIdolTextSettingBySupportPoints = obj as object[];
							if( workIdolTextSettingBySupportPoints == null )
							{
								DebugUtil.LogError( "CommunicateManager: getIdolTextSettingBySupportPointHandler GET_IDOL_TEXT_SETTING_BY_SUPPORT_POINT is null." );
								return;
							}
							// コンバート Integer型で返ってくるのでStringに
							workIdolTextSettingBySupportPoints = convertDictionaryKeyToString( workIdolTextSettingBySupportPoints );

							object child = null;
							for ( int i = 0; i < workIdolTextSettingBySupportPoints.Length; ++i )
							{
								Idol.IdolTextSettingBySupportPoint element = new Idol.IdolTextSettingBySupportPoint();
								Dictionary<object, object> workChild = workIdolTextSettingBySupportPoints[i] as Dictionary<object, object>;
								// アイドルID
								if ( workChild.TryGetValue( "cid", out child ) )
								{
									element.m_nCid = Convert.ToInt32( child );
								}
								// ランク
								if ( workChild.TryGetValue( "rank", out child ) )
								{
									element.m_nRank = Convert.ToInt32( child );
								}
								// テキストタイプ
								if ( workChild.TryGetValue( "type", out child ) )
								{
									// The type number is cast to IDOL_TEXT_TYPE_BY_SUPPORT_POINT
									// without a range check.
									element.m_eTextType = (Idol.IDOL_TEXT_TYPE_BY_SUPPORT_POINT)Convert.ToInt32( child );
								}
								// テキスト
								if ( workChild.TryGetValue( "text", out child ) && child is byte[] )
								{
									// The text is decoded as UTF-8 only when sent as bytes.
									// Otherwise m_strText keeps its constructed value.
									element.m_strText = Encoding.UTF8.GetString( child as byte[] );
								}
								info.Add( element );
							}
						}
						catch( Exception ex )
						{
							DebugUtil.LogError( "error:" + ex.Message );
							DebugUtil.LogError( ex.StackTrace );
							error = (uint)Definition.Error.ERROR_CODE_FORMAT_NOT_JSON;
							m_request.Request.SetErrorCode( error );
						}
					}
				}
				else
				{
					DebugUtil.LogError( "response is 0!!" );
					error = (uint)Definition.Error.ERROR_CODE_RESPONSE_BODY_EMPTY;
					m_request.Request.SetErrorCode( error );
				}
			}
			if ( m_getIdolTextSettingBySupportPointCallback != null )
			{
				m_getIdolTextSettingBySupportPointCallback( error, ref info );
			}
		}

		public void SetCallback( GetIdolComingBoostSettingBySupportPointCallback callback )
		{
			// Stores the delegate that getIdolComingBoostSettingBySupportPointHandler invokes.
			m_getIdolComingBoostSettingBySupportPointCallback = callback;
		}

		/// <summary>
		/// Builds a list of boost settings from the GET_IDOL_COMING_BOOST_SETTING_BY_SUPPORT_POINT
		/// array, in the order received and without sorting.
		/// </summary>
		private void getIdolComingBoostSettingBySupportPointHandler( uint error, ResCommunicateData res )
		{
			List<Idol.IdolComingBoostSettingBySupportPoint> info = new List<Idol.IdolComingBoostSettingBySupportPoint>();
			if ( error == (uint)Definition.Error.ERROR_CODE_NO_ERROR )
			{
				if( res.tbl != null )
				{
					object obj = null;
					if( res.tbl.TryGetValue( (uint)IxtaVel.Communicate.GET_IDOL_COMING_BOOST_SETTING_BY_SUPPORT_POINT, out obj ) )
					{
						try
						{
							object[] workIdolTextSettingBySupportPoints = obj as object[];
							if( workIdolTextSettingBySupportPoints == null )
							{
								DebugUtil.LogError( "CommunicateManager: getIdolComingBoostSettingBySupportPointHandler GET_IDOL_COMING_BOOST_SETTING_BY_SUPPORT_POINT is null." );
								return;
							}
							// コンバート Integer型で返ってくるのでStringに
							workIdolTextSettingBySupportPoints = convertDictionaryKeyToString( workIdolTextSettingBySupportPoints );

							object child = null;
							for ( int i = 0; i < workIdolTextSettingBySupportPoints.Length; ++i )
							{
								Idol.IdolComingBoostSettingBySupportPoint element = new Idol.IdolComingBoostSettingBySupportPoint();
								Dictionary<object, object> workChild = workIdolTextSettingBySupportPoints[i] as Dictionary<object, object>;
								// ランク
								if ( workChild.TryGetValue( "rank", out child ) )
								{
									element.m_nRank = Convert.ToInt32( child );
								}
								// 出現比
								if ( workChild.TryGetValue( "weight", out child ) )
								{
									// Convert.ToSingle accepts integer or floating values, so a
									// weight sent as 2 becomes 2.0f.
									element.m_fWeight = Convert.ToSingle( child );
								}
								// ブースト率
								if ( workChild.TryGetValue( "boost_rate", out child ) )
								{
									// boost_rate goes through the same float conversion. A
									// non-numeric value throws and ends in the catch.
									element.m_fBoostRate = Convert.ToSingle( child );
								}
								info.Add( element );
							}
						}
						catch( Exception ex )
						{
							DebugUtil.LogError( "error:" + ex.Message );
							DebugUtil.LogError( ex.StackTrace );
							error = (uint)Definition.Error.ERROR_CODE_FORMAT_NOT_JSON;
							m_request.Request.SetErrorCode( error );
						}
					}
				}
				else
				{
					DebugUtil.LogError( "response is 0!!" );
					error = (uint)Definition.Error.ERROR_CODE_RESPONSE_BODY_EMPTY;
					m_request.Request.SetErrorCode( error );
				}
			}
			if ( m_getIdolComingBoostSettingBySupportPointCallback != null )
			{
				// Passed by reference, like the other idol list results.
				m_getIdolComingBoostSettingBySupportPointCallback( error, ref info );
			}
		}

		public void SetCallback( GetRecommendItemListCallback callback )
		{
			// Stores the delegate for the recommended item list response, replacing any earlier
			// one.
			m_getRecommendItemListCallback = callback;
		}
	}
}
