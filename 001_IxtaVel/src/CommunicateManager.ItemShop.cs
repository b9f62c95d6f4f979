/*
 * Parses server responses for recommended items, telops, finite items, the item shop, expansion
 * levels and furniture exchange into typed result objects, then hands each result to a stored
 * callback. Every handler follows the same path. It creates an empty result, and when the incoming
 * error is 0 and the response table exists, it takes the entry keyed by the matching Communicate
 * value, converts its keys and copies each recognised field. A parse exception is logged and
 * becomes error 20, and a missing table becomes 0xE000; both codes are also written to
 * m_request.Request. The matching SetCallback overload must run before a response arrives, because
 * each handler reads its stored delegate only at the end and skips notification when it is null.
 */
using System;
using System.Collections.Generic;
using System.Text;

using IxtaVel;

public partial class CommunicateManager
{
	private partial class CommunicateRequest
	{
		/// <summary>
		/// Callbacks the geet recommend item list.
		/// </summary>
		/// <param name='error'>
		/// Error.
		/// </param>
		private void getRecommendItemListHandler(uint error, ResCommunicateData res)
		{
			// The result is created up front, so the callback still receives an object when the
			// error is nonzero, the table entry is absent, or parsing stops partway. Any fields
			// filled before a failure stay set.
			RecommendItemList list = new RecommendItemList();

			// A nonzero error from the transport skips all parsing and reaches the callback
			// unchanged, together with the empty list.
			if( error == 0 )
			{
				if( res.tbl != null )
				{
					object data = null;
					// The table is keyed by the uint value of the Communicate member. If that key
					// is missing, error stays 0 and the callback receives an empty list with nums
					// at its default.
					if( res.tbl.TryGetValue((uint)IxtaVel.Communicate.GET_RECOMMEND_ITEM_LIST, out data) == true )
					{
						try
						{
							// This payload is read as a bare array of entries, unlike the telop
							// and shop payloads, which are dictionaries holding their arrays under
							// a key.
							object[] recommend_item_infos = data as object[];
							if( recommend_item_infos == null )
							{
								DebugUtil.LogError("RestaurantWork: getRecommendItemListHandler GET_RECOMMEND_ITEM_LIST is null.");
								// Returning here also skips the callback at the end of the method,
								// so no notification is made for a payload of the wrong type.
								return ;
							}

							// The array is replaced by the returned value, and the lookups below
							// use string keys such as item_type, so they depend on what this call
							// returns.
							recommend_item_infos = convertDictionaryKeyToString(recommend_item_infos);
							
							// nums mirrors the array length. An empty array gives nums 0, and
							// infos is then never allocated.
							list.nums = recommend_item_infos.Length;
							if(list.nums > 0)
							{
								list.infos = new RecommendItem[list.nums];
								object tmp;
								for (int i = 0; i < list.nums; i++) {
									var _info = recommend_item_infos[i] as Dictionary<object, object>;
									
									// An entry that is not a dictionary leaves its slot in infos
									// null, so each element must be checked before use.
									if( _info == null )
									{
										continue ;
									}
									
									list.infos[i] = new RecommendItem();
									// Convert.ToInt32 accepts the boxed numeric types the decoder
									// may produce. A value it cannot convert throws into the catch
									// block, and the error becomes 20.
									if (_info.TryGetValue("item_type", out tmp))
										list.infos[i].item_type = Convert.ToInt32(tmp);
									
									if (_info.TryGetValue("item_id", out tmp))
										list.infos[i].item_id = Convert.ToInt32(tmp);
								}
							}
							
						}
						catch(System.Exception e)
						{
							DebugUtil.LogError("error:" + e.Message);
							DebugUtil.LogError(e.StackTrace);
							// Reassigning error means the parse failure is reported twice: to the
							// request object here and to the callback below.
							error = 20;
							m_request.Request.SetErrorCode(error);
						}
					}
				}
				else
				{
					DebugUtil.LogError("response is 0!!");
					// A success status with no table counts as a failure with its own code,
					// 0xE000, which stays distinct from the parse failure code 20.
					error = 0xE000;
					m_request.Request.SetErrorCode(error);
				}
			}
			
			if( m_getRecommendItemListCallback != null )
			{
				// This callback receives the result by ref, while every other handler in this
				// class passes its result by value.
				m_getRecommendItemListCallback(error, ref list);
			}
		}

		/// <summary>
		/// Sets the callback.
		/// </summary>
		/// <param name='callback'>
		/// Callback.
		/// </param>
		public void SetCallback( GetTelopListCallback callback )
		{
			// The compiler picks the SetCallback overload by delegate type. Each call replaces the
			// callback stored earlier, and passing null makes getTelopListHandler skip
			// notification.
			m_getTelopListCallback = callback;
		}

		/// <summary>
		/// Callbacks the geet telop list.
		/// </summary>
		/// <param name='error'>
		/// Error.
		/// </param>
		private void getTelopListHandler(uint error, ResCommunicateData res)
		{
			// A new ResGetTelopList is built on every response, so values from an earlier response
			// never carry over.
			ResGetTelopList list = new ResGetTelopList();

			if( error == 0 )
			{
				if( res.tbl != null )
				{
					object data = null;
					if( res.tbl.TryGetValue((uint)IxtaVel.Communicate.GET_TELOP_LIST, out data) == true )
					{
						try
						{
							// The telop payload is one dictionary. It holds the infos array, the
							// balloon array and a set of counters.
							Dictionary<object, object> Datas = data as Dictionary<object, object>;
							if( Datas == null )
							{
								DebugUtil.LogError("RestaurantWork: getTelopListHandler GET_TELOP_LIST is null.");
								return ;
							}

							Datas = convertDictionaryKeyToString(Datas);

							object tmp;
							
							// アイテムリスト取得
							if (Datas.TryGetValue("infos", out tmp)) {
								var telop_infos = tmp as object[];
								// If the value under infos is not an array, telop_infos is null,
								// so Length throws and the catch block reports error 20.
								list.nums = telop_infos.Length;
								
								if (list.nums > 0) {
									list.infos = new IxtaVel.TelopInfo[list.nums];
									
									for (int i = 0; i < list.nums; i++) {
										// Here the slot is filled before the type check, so a
										// non-dictionary entry yields a TelopInfo with default
										// fields instead of a null slot.
										list.infos[i] = new IxtaVel.TelopInfo();
										var _info = telop_infos[i] as Dictionary<object, object>;
										
										if( _info == null )
										{
											continue ;
										}
										
										if (_info.TryGetValue("id", out tmp))
											list.infos[i].id = Convert.ToInt32(tmp);
										
										// The number is cast to TELOP_TYPE without a range check,
										// so an unrecognised number becomes an undeclared enum
										// value.
										if (_info.TryGetValue("type", out tmp))
											list.infos[i].type = (TELOP_TYPE)Convert.ToInt32(tmp);
										
										// The message is read only when it arrives as raw bytes,
										// and it is decoded as UTF-8. A value of any other type
										// leaves message unset without raising an error.
										if (_info.TryGetValue("message", out tmp) && tmp is byte[]) {
											var value1 = tmp as byte[];
											list.infos[i].message = Encoding.UTF8.GetString(value1);
										}
										
										if (_info.TryGetValue("color", out tmp)) {
											var value1 = Convert.ToInt32(tmp);
											// Only exactly 1 sets color to true. A value of 0, 2
											// or any other number sets it to false, and a missing
											// key leaves the default.
											if( value1 == 1 )
											{
												list.infos[i].color = true;
											}
											else
											{
												list.infos[i].color = false;
											}
										}
										
										// Convert.ToByte throws OverflowException for values
										// outside 0 to 255, for example 300 or -1. That ends
										// parsing of the whole response with error 20, and the
										// telop entries already filled are kept.
										if (_info.TryGetValue("r", out tmp))
											list.infos[i].r = Convert.ToByte(tmp);
										
										if (_info.TryGetValue("g", out tmp))
											list.infos[i].g = Convert.ToByte(tmp);
										
										if (_info.TryGetValue("b", out tmp))
											list.infos[i].b = Convert.ToByte(tmp);
									}
								}
							}
							
							// 新着の情報
							if (Datas.TryGetValue("loop_time", out tmp)) {
								// Each counter below is read on its own. Any key that is absent
								// leaves its field at the default of the new ResGetTelopList.
								list.loop_time = Convert.ToInt32(tmp);
							}
							
							if (Datas.TryGetValue("update_time", out tmp)) {
								list.update_time = Convert.ToInt32(tmp);
							}
							
							if (Datas.TryGetValue("record_num", out tmp)) {
								list.record_num = Convert.ToInt32(tmp);
							}
							
							if (Datas.TryGetValue("friend_num", out tmp)) {
								list.friend_num = Convert.ToInt32(tmp);
							}
							
							if (Datas.TryGetValue("message_num", out tmp)) {
								list.message_num = Convert.ToInt32(tmp);
							}
							
							if (Datas.TryGetValue("event_num", out tmp)) {
								list.event_num = Convert.ToInt32(tmp);
							}
							
							if (Datas.TryGetValue("item_num", out tmp)) {
								list.item_num = Convert.ToInt32(tmp);
							}
							
							if (Datas.TryGetValue("new_record_num", out tmp)) {
								list.new_record_num = Convert.ToInt32(tmp);
							}
							
							if (Datas.TryGetValue("new_friend_num", out tmp)) {
								list.new_friend_num = Convert.ToInt32(tmp);
							}
							if (Datas.TryGetValue("new_message_num", out tmp)) {
								list.new_message_num = Convert.ToInt32(tmp);
							}
							
							if (Datas.TryGetValue("new_event_num", out tmp)) {
								list.new_event_num = Convert.ToInt32(tmp);
							}
							
							if (Datas.TryGetValue("new_item_num", out tmp)) {
								list.new_item_num = Convert.ToInt32(tmp);
							}
							// free_gacha_remain and free_gacha_total are copied as separate
							// values, and no check ties the remaining count to the total.
							if (Datas.TryGetValue("free_gacha_remain", out tmp)) {
								list.free_gacha_remain = Convert.ToInt32(tmp);
							}
							if (Datas.TryGetValue("free_gacha_total", out tmp)) {
								list.free_gacha_total = Convert.ToInt32(tmp);
							}
							
							if (Datas.TryGetValue("new_idoltv", out tmp)) {
								list.new_idoltv = Convert.ToInt32(tmp);
							}
							
							// Balloon entries follow the same field rules as telop entries, except
							// that type stays a plain int instead of being cast to an enum.
							if (Datas.TryGetValue("baloon_infos", out tmp)) {
								var baloon_infos = tmp as object[];
								// As with infos, a value here that is not an array throws on
								// Length and is reported as error 20.
								list.m_nBaloonNums = baloon_infos.Length;
								
								if (list.m_nBaloonNums > 0) {
									list.m_baloonInfos = new IxtaVel.BaloonInfo[list.m_nBaloonNums];
									
									for (int i = 0; i < list.m_nBaloonNums; i++) {
										// Each slot is created before the type check, so a
										// non-dictionary balloon entry leaves a BaloonInfo with
										// default fields.
										list.m_baloonInfos[i] = new IxtaVel.BaloonInfo();
										var _info = baloon_infos[i] as Dictionary<object, object>;
										
										if( _info == null )
										{
											continue ;
										}
										
										if (_info.TryGetValue("id", out tmp))
											list.m_baloonInfos[i].id = Convert.ToInt32(tmp);
										
										if (_info.TryGetValue("type", out tmp))
											list.m_baloonInfos[i].type = Convert.ToInt32(tmp);
										
										if (_info.TryGetValue("message", out tmp) && tmp is byte[]) {
											var value2 = tmp as byte[];
											list.m_baloonInfos[i].message = Encoding.UTF8.GetString(value2);
										}
										
										if (_info.TryGetValue("color", out tmp)) {
											var value2 = Convert.ToInt32(tmp);
											// Only exactly 1 turns color on; any other number
											// turns it off.
											if( value2 == 1 )
											{
												list.m_baloonInfos[i].color = true;
											}
											else
											{
												list.m_baloonInfos[i].color = false;
											}
										}
										
										// The same byte range rule applies: a channel value above
										// 255 throws and fails the whole response.
										if (_info.TryGetValue("r", out tmp))
											list.m_baloonInfos[i].r = Convert.ToByte(tmp);
										
										if (_info.TryGetValue("g", out tmp))
											list.m_baloonInfos[i].g = Convert.ToByte(tmp);
										
										if (_info.TryGetValue("b", out tmp))
											list.m_baloonInfos[i].b = Convert.ToByte(tmp);
									}
								}
							}
							
							if (Datas.TryGetValue("baloon_switch_interval_mills", out tmp)) {
								// Both balloon intervals are copied without validation, so zero or
								// negative numbers pass straight to the consumer.
								list.m_nBaloonSwitchIntervalMills = Convert.ToInt32(tmp); 
							}
							
							if (Datas.TryGetValue("baloon_appear_interval_mills", out tmp)) {
								list.m_nBallonAppearIntervalMills = Convert.ToInt32(tmp);
							}
						}
						catch(System.Exception e)
						{
							DebugUtil.LogError("error:" + e.Message);
							DebugUtil.LogError(e.StackTrace);
							error = 20;
							m_request.Request.SetErrorCode(error);
						}
					}
				}
				else
				{
					DebugUtil.LogError("response is 0!!");
					error = 0xE000;
					m_request.Request.SetErrorCode(error);
				}
			}
			
			if( m_getTelopListCallback != null )
			{
				// This delegate is invoked after a success, a nonzero transport error, a missing
				// table or a parse failure. It is not invoked after the early return for a
				// non-dictionary payload.
				m_getTelopListCallback(error, list);
			}
		}

		/// <summary>
		/// Sets the callback.
		/// </summary>
		/// <param name='callback'>
		/// Callback.
		/// </param>
		public void SetCallback( GetFiniteItemListCallback callback )
		{
			// This stores the delegate that getFiniteItemListHandler invokes, replacing any
			// earlier one.
			m_getFiniteItemListCallback = callback;
		}
		
		/// <summary>
		/// Callbacks the geet finite item list.
		/// </summary>
		/// <param name='error'>
		/// Error.
		/// </param>
		private void getFiniteItemListHandler(uint error, ResCommunicateData res)
		{
			// If parsing fails, this object is delivered with whatever fields were set before the
			// exception.
			FiniteItemList list = new FiniteItemList();

			if( error == 0 )
			{
				if( res.tbl != null )
				{
					object data = null;
					if( res.tbl.TryGetValue((uint)IxtaVel.Communicate.GET_FINITE_ITEM_LIST, out data) == true )
					{
						try
						{
							Dictionary<object, object> Datas = data as Dictionary<object, object>;
							if( Datas == null )
							{
								DebugUtil.LogError("CommunicateManager: getFiniteItemListHandler GET_FINITE_ITEM_LIST is null.");
								return ;
							}

							Datas = convertDictionaryKeyToString(Datas);

							object tmp;
							
							// アイテムリスト取得
							list.total_num = 0;
							// total_num is reset to 0 first, so a response without the key leaves
							// list unallocated.
							if (Datas.TryGetValue("total_num", out tmp)) {
								// Convert.ToUInt32 throws on a negative number, and the response
								// is then reported as error 20.
								list.total_num = Convert.ToUInt32(tmp);
							}
							if (list.total_num > 0) {
								if(Datas.TryGetValue("list", out tmp))
								{
									var items = tmp as object[];
									// The array is sized from total_num, not from the length of
									// list. For example, total_num 3 with a two-entry list fills
									// two slots, then items[2] throws, error 20 is reported, and
									// the callback receives both parsed entries. If list is
									// absent, this array is never created even though total_num is
									// above 0.
									list.list = new FiniteItemData[list.total_num];
									
									for (int i = 0; i < list.total_num; i++) {
										var item = items[i] as Dictionary<object, object>;
										// A non-dictionary entry leaves its slot null, unlike
										// telop entries, which get a default object.
										if( item == null )
										{
											continue ;
										}

										list.list[i] = new FiniteItemData();
										if (item.TryGetValue("item_id", out tmp))
											list.list[i].item_id = System.Convert.ToUInt32(tmp);
										
										if (item.TryGetValue("tex_id", out tmp))
											list.list[i].tex_id = System.Convert.ToUInt32(tmp);
										
										// name and exp are decoded as UTF-8 only when sent as
										// bytes. Otherwise they keep their defaults.
										if (item.TryGetValue("name", out tmp) && tmp is byte[]) {
											var value3 = tmp as byte[];
											list.list[i].name = Encoding.UTF8.GetString(value3);
										}
										
										if (item.TryGetValue("exp", out tmp) && tmp is byte[]) {
											var value3 = tmp as byte[];
											list.list[i].exp = Encoding.UTF8.GetString(value3);
										}

										// tab, category and zero_disp_flag are cast to their enums
										// without range checks.
										if (item.TryGetValue("tab", out tmp))
											list.list[i].tab = (FINITE_ITEM_TAB)Convert.ToInt32(tmp);

										if (item.TryGetValue("category", out tmp))
											list.list[i].category = (FINITE_ITEM_CATEGORY)Convert.ToInt32(tmp);

										if (item.TryGetValue("zero_disp_flag", out tmp))
											list.list[i].zero_disp_flag = (FINITE_ITEM_ZERO)Convert.ToInt32(tmp);
										
										// use_flag is set to AVAILABLE before the lookup, so an
										// entry without the key still carries AVAILABLE.
										list.list[i].use_flag = FINITE_ITEM_USE.AVAILABLE;
										if (item.TryGetValue("use_flag", out tmp))
											list.list[i].use_flag = (FINITE_ITEM_USE)Convert.ToInt32(tmp);
										
										// エフェクトデータの取得
										list.list[i].m_effectData = new FiniteItemEffectData();
										object tmpData;
										if(item.TryGetValue("effect_data", out tmpData))
										{
											// If effect_data is present but not a dictionary,
											// jsonData is null and the next lookup throws, which
											// reports error 20 and stops parsing the remaining
											// items.
											var jsonData = tmpData as Dictionary<object, object>;
											if(jsonData.TryGetValue("param_a", out tmp))
												list.list[i].m_effectData.m_nParamA = Convert.ToInt32(tmp);
											
											if(jsonData.TryGetValue("param_b", out tmp))
												list.list[i].m_effectData.m_nParamB = Convert.ToInt32(tmp);

											if(jsonData.TryGetValue("param_c", out tmp))
												list.list[i].m_effectData.m_nParamC = Convert.ToInt32(tmp);

											if(jsonData.TryGetValue("param_d", out tmp))
												list.list[i].m_effectData.m_nParamD = Convert.ToInt32(tmp);
										}
									}
								}
							}
						}
						catch(System.Exception e)
						{
							DebugUtil.LogError("error:" + e.Message);
							DebugUtil.LogError(e.StackTrace);
							error = 20;
							m_request.Request.SetErrorCode(error);
						}
					}
				}
				else
				{
					DebugUtil.LogError("response is 0!!");
					error = 0xE000;
					m_request.Request.SetErrorCode(error);
				}
			}

			if( m_getFiniteItemListCallback != null )
			{
				// As with the other handlers, the callback gets the reassigned error, so it sees
				// 20 or 0xE000 rather than the original 0 when parsing or the table failed.
				m_getFiniteItemListCallback(error, list);
			}
		}
		
		/// <summary>
		/// Sets the callback.
		/// </summary>
		/// <param name='callback'>
		/// Callback.
		/// </param>
		public void SetCallback( GetItemShopProductListCallback callback )
		{
			// This stores the delegate for item shop product responses, replacing any earlier one.
			m_getItemShopProductListCallback = callback;
		}

		/// <summary>
		/// Callbacks the geet item shop product list.
		/// </summary>
		/// <param name='error'>
		/// Error.
		/// </param>
		private void getItemShopProductListHandler(uint error, ResCommunicateData res)
		{
			// This handler uses the same count-then-list shape as the finite item handler, with
			// product fields in place of item fields.
			ItemShopProductList list = new ItemShopProductList();

			if( error == 0 )
			{
				if( res.tbl != null )
				{
					object data = null;
					if( res.tbl.TryGetValue((uint)IxtaVel.Communicate.GET_ITEM_SHOP_PRODUCT_LIST, out data) == true )
					{
						try
						{
							Dictionary<object, object> Datas = data as Dictionary<object, object>;
							if( Datas == null )
							{
								DebugUtil.LogError("CommunicateManager: getItemShopProductListHandler GET_ITEM_SHOP_PRODUCT_LIST is null.");
								return ;
							}

							Datas = convertDictionaryKeyToString(Datas);

							object tmp;
							
							// アイテムリスト取得
							list.total_num = 0;
							if (Datas.TryGetValue("total_num", out tmp)) {
								// A negative or non-numeric total_num throws here, before any
								// product is read.
								list.total_num = System.Convert.ToUInt32(tmp);
							}
							if (list.total_num > 0) {
								if(Datas.TryGetValue("list", out tmp))
								{
									var items = tmp as object[];
									// Sizing follows total_num, so a list shorter than the count
									// throws partway, and the callback receives the products
									// parsed up to that point.
									list.list = new ItemShopProductData[list.total_num];
									
									for (int i = 0; i < list.total_num; i++) {
										var item = items[i] as Dictionary<object, object>;
										// Non-dictionary entries leave null slots in list.
										if( item == null )
										{
											continue ;
										}

										list.list[i] = new ItemShopProductData();
										if (item.TryGetValue("id", out tmp))
											list.list[i].id = System.Convert.ToUInt32(tmp);
										
										if (item.TryGetValue("tex_id", out tmp))
											list.list[i].tex_id = System.Convert.ToUInt32(tmp);
										
										// Text fields are taken only from byte arrays and decoded
										// as UTF-8.
										if (item.TryGetValue("name", out tmp) && tmp is byte[]) {
											var value4 = tmp as byte[];
											list.list[i].name = Encoding.UTF8.GetString(value4);
										}

										if (item.TryGetValue("exp", out tmp) && tmp is byte[]) {
											var value4 = tmp as byte[];
											list.list[i].exp = Encoding.UTF8.GetString(value4);
										}


										if (item.TryGetValue("tab", out tmp))
											list.list[i].tab = (ITEM_SHOP_PRODUCT_TAB)Convert.ToInt32(tmp);

										// type is read as SHOP_BUY_TYPE, the same enum used by the
										// furniture reserve entries further down.
										if (item.TryGetValue("type", out tmp))
											list.list[i].type = (SHOP_BUY_TYPE)Convert.ToInt32(tmp);
										
										// money is unsigned, so a negative amount throws
										// OverflowException and is reported as error 20.
										if (item.TryGetValue("money", out tmp))
											list.list[i].money = Convert.ToUInt32(tmp);

										// stats is cast to SHOP_ITEM_STATS without checking that
										// the number is declared in the enum.
										if (item.TryGetValue("stats", out tmp))
											list.list[i].stats = (SHOP_ITEM_STATS)Convert.ToInt32(tmp);
									}
								}
							}
						}
						catch(System.Exception e)
						{
							DebugUtil.LogError("error:" + e.Message);
							DebugUtil.LogError(e.StackTrace);
							error = 20;
							m_request.Request.SetErrorCode(error);
						}
					}
				}
				else
				{
					DebugUtil.LogError("response is 0!!");
					error = 0xE000;
					m_request.Request.SetErrorCode(error);
				}
			}
			
			if( m_getItemShopProductListCallback != null )
			{
				m_getItemShopProductListCallback(error, list);
			}
		}

		public void SetCallback( ExchangeItemShopProductConfirmCallback callback )
		{
			// A later call with the same delegate type overwrites this field.
			m_exchangeItemShopPruductConfirmCallback = callback;
		}

		private void exchangeItemShopProductConfirmHandler(uint error, ResCommunicateData res)
		{
			// The confirm, reserve, expansion check and expansion purchase handlers share one
			// shape. The only field read is result_article.
			ExchangeItemShopProductConfirm list = new ExchangeItemShopProductConfirm();

			if( error == 0 )
			{
				if( res.tbl != null )
				{
					object data = null;
					if( res.tbl.TryGetValue((uint)IxtaVel.Communicate.EXCHANGE_ITEM_SHOP_PRODUCT_CONFIRM, out data) == true )
					{
						try
						{
							Dictionary<object, object> Datas = data as Dictionary<object, object>;
							if( Datas == null )
							{
								DebugUtil.LogError("CommunicateManager: exchangeItemShopProductConfirmHandler EXCHANGE_ITEM_SHOP_PRODUCT_CONFIRM is null.");
								return ;
							}

							Datas = convertDictionaryKeyToString(Datas);

							// If result_article is missing or not a byte array, it keeps its
							// default and error stays 0, so the callback cannot tell it apart from
							// an empty article.
							object tmp;
							
							// アイテムリスト取得
							if (Datas.TryGetValue("result_article", out tmp) && tmp is byte[]) {
								var value5 = tmp as byte[];
								list.result_article = Encoding.UTF8.GetString(value5);
							}
						}
						catch(System.Exception e)
						{
							DebugUtil.LogError("error:" + e.Message);
							DebugUtil.LogError(e.StackTrace);
							error = 20;
							m_request.Request.SetErrorCode(error);
						}
					}
				}
				else
				{
					DebugUtil.LogError("response is 0!!");
					error = 0xE000;
					m_request.Request.SetErrorCode(error);
				}
			}
			
			if( m_exchangeItemShopPruductConfirmCallback != null )
			{
				m_exchangeItemShopPruductConfirmCallback(error, list);
			}
		}

		public void SetCallback( ExchangeItemShopProductReserveCallback callback )
		{
			m_exchangeItemShopPruductReserveCallback = callback;
		}

		private void exchangeItemShopProductReserveHandler(uint error, ResCommunicateData res)
		{
			// The reserve result uses the same single-field parsing as the confirm result above.
			ExchangeItemShopProductReserve list = new ExchangeItemShopProductReserve();

			if( error == 0 )
			{
				if( res.tbl != null )
				{
					object data = null;
					if( res.tbl.TryGetValue((uint)IxtaVel.Communicate.EXCHANGE_ITEM_SHOP_PRODUCT_RESERVE, out data) == true )
					{
						try
						{
							Dictionary<object, object> Datas = data as Dictionary<object, object>;
							if( Datas == null )
							{
								DebugUtil.LogError("CommunicateManager: exchangeItemShopProductReserveHandler EXCHANGE_ITEM_SHOP_PRODUCT_RESERVE is null.");
								return ;
							}

							Datas = convertDictionaryKeyToString(Datas);

							object tmp;
							
							// アイテムリスト取得
							if (Datas.TryGetValue("result_article", out tmp) && tmp is byte[]) {
								var value6 = tmp as byte[];
								list.result_article = Encoding.UTF8.GetString(value6);
							}
						}
						catch(System.Exception e)
						{
							DebugUtil.LogError("error:" + e.Message);
							DebugUtil.LogError(e.StackTrace);
							error = 20;
							m_request.Request.SetErrorCode(error);
						}
					}
				}
				else
				{
					DebugUtil.LogError("response is 0!!");
					error = 0xE000;
					m_request.Request.SetErrorCode(error);
				}
			}
			
			if( m_exchangeItemShopPruductReserveCallback != null )
			{
				m_exchangeItemShopPruductReserveCallback(error, list);
			}
		}

		public void SetCallback( CheckSpecifiedExpansionLevelCallback callback )
		{
			m_checkSpecifiedExpansionLevelCallback = callback;
		}

		private void checkSpecifiedExpansionLevelHandler(uint error, ResCommunicateData res)
		{
			// Only result_article is extracted; any other keys in the payload are ignored.
			CheckSpecifiedExpansionLevel list = new CheckSpecifiedExpansionLevel();

			if( error == 0 )
			{
				if( res.tbl != null )
				{
					object data = null;
					if( res.tbl.TryGetValue((uint)IxtaVel.Communicate.CHECK_SPECIFIED_EXPANSION_LEVEL, out data) == true )
					{
						try
						{
							Dictionary<object, object> Datas = data as Dictionary<object, object>;
							if( Datas == null )
							{
								DebugUtil.LogError("CommunicateManager: checkSpecifiedExpansionLevelHandler CHECK_SPECIFIED_EXPANSION_LEVEL is null.");
								return ;
							}

							Datas = convertDictionaryKeyToString(Datas);

							object tmp;
							
							// アイテムリスト取得
							if (Datas.TryGetValue("result_article", out tmp) && tmp is byte[]) {
								var value7 = tmp as byte[];
								list.result_article = Encoding.UTF8.GetString(value7);
							}
						}
						catch(System.Exception e)
						{
							DebugUtil.LogError("error:" + e.Message);
							DebugUtil.LogError(e.StackTrace);
							error = 20;
							m_request.Request.SetErrorCode(error);
						}
					}
				}
				else
				{
					DebugUtil.LogError("response is 0!!");
					error = 0xE000;
					m_request.Request.SetErrorCode(error);
				}
			}
			
			if( m_checkSpecifiedExpansionLevelCallback != null )
			{
				m_checkSpecifiedExpansionLevelCallback(error, list);
			}
		}

		public void SetCallback( PurchaseSpecifiedExpansionLevelCallback callback )
		{
			m_purchaseSpecifiedExpansionLevelCallback = callback;
		}

		private void purchaseSpecifiedExpansionLevelHandler(uint error, ResCommunicateData res)
		{
			// The purchase response is parsed exactly like the expansion check response, with the
			// result written to its own type.
			PurchaseSpecifiedExpansionLevel list = new PurchaseSpecifiedExpansionLevel();

			if( error == 0 )
			{
				if( res.tbl != null )
				{
					object data = null;
					if( res.tbl.TryGetValue((uint)IxtaVel.Communicate.PURCHASE_SPECIFIED_EXPANSION_LEVEL, out data) == true )
					{
						try
						{
							Dictionary<object, object> Datas = data as Dictionary<object, object>;
							if( Datas == null )
							{
								DebugUtil.LogError("CommunicateManager: purchaseSpecifiedExpansionLevelHandler PURCHASE_SPECIFIED_EXPANSION_LEVEL is null.");
								return ;
							}

							Datas = convertDictionaryKeyToString(Datas);

							object tmp;
							
							// アイテムリスト取得
							if (Datas.TryGetValue("result_article", out tmp) && tmp is byte[]) {
								var value8 = tmp as byte[];
								list.result_article = Encoding.UTF8.GetString(value8);
							}
						}
						catch(System.Exception e)
						{
							DebugUtil.LogError("error:" + e.Message);
							DebugUtil.LogError(e.StackTrace);
							error = 20;
							m_request.Request.SetErrorCode(error);
						}
					}
				}
				else
				{
					DebugUtil.LogError("response is 0!!");
					error = 0xE000;
					m_request.Request.SetErrorCode(error);
				}
			}
			
			if( m_purchaseSpecifiedExpansionLevelCallback != null )
			{
				m_purchaseSpecifiedExpansionLevelCallback(error, list);
			}
		}

		public void SetCallback( ExchangeFurnitureConfirmCallback callback )
		{
			m_exchangeFurnitureConfirmCallback = callback;
		}

		private void exchangeFurnitureConfirmHandler(uint error, ResCommunicateData res)
		{
			// Furniture confirm reads only result_article, while furniture reserve below also
			// reads totals and an item list.
			ExchangeFurnitureConfirm list = new ExchangeFurnitureConfirm();

			if( error == 0 )
			{
				if( res.tbl != null )
				{
					object data = null;
					if( res.tbl.TryGetValue((uint)IxtaVel.Communicate.EXCHANGE_FURNITURE_CONFIRM, out data) == true )
					{
						try
						{
							Dictionary<object, object> Datas = data as Dictionary<object, object>;
							if( Datas == null )
							{
								DebugUtil.LogError("CommunicateManager: exchangeFurnitureConfirmHandler EXCHANGE_FURNITURE_CONFIRM is null.");
								return ;
							}

							Datas = convertDictionaryKeyToString(Datas);

							object tmp;
							
							// アイテムリスト取得
							if (Datas.TryGetValue("result_article", out tmp) && tmp is byte[]) {
								var value9 = tmp as byte[];
								list.result_article = Encoding.UTF8.GetString(value9);
							}
						}
						catch(System.Exception e)
						{
							DebugUtil.LogError("error:" + e.Message);
							DebugUtil.LogError(e.StackTrace);
							error = 20;
							m_request.Request.SetErrorCode(error);
						}
					}
				}
				else
				{
					DebugUtil.LogError("response is 0!!");
					error = 0xE000;
					m_request.Request.SetErrorCode(error);
				}
			}
			
			if( m_exchangeFurnitureConfirmCallback != null )
			{
				m_exchangeFurnitureConfirmCallback(error, list);
			}
		}

		public void SetCallback( ExchangeFurnitureReserveCallback callback )
		{
			m_exchangeFurnitureReserveCallback = callback;
		}
		
		private void exchangeFurnitureReserveHandler(uint error, ResCommunicateData res)
		{
			// This is the only furniture handler here that builds a list of entries.
			ExchangeFurnitureReserve list = new ExchangeFurnitureReserve();

			if( error == 0 )
			{
				if( res.tbl != null )
				{
					object data = null;
					if( res.tbl.TryGetValue((uint)IxtaVel.Communicate.EXCHANGE_FURNITURE_RESERVE, out data) == true )
					{
						try
						{
							Dictionary<object, object> Datas = data as Dictionary<object, object>;
							if( Datas == null )
							{
								DebugUtil.LogError("CommunicateManager: exchangeFurnitureReserveHandler EXCHANGE_FURNITURE_RESERVE is null.");
								return ;
							}

							Datas = convertDictionaryKeyToString(Datas);

							// total_rich and total_jewel are read before the list, so they stay
							// set even if a later list entry throws.
							object tmp;
							
							// 合計金額取得
							if( Datas.TryGetValue("total_rich", out tmp) )
							{
								list.total_rich = Convert.ToUInt32(tmp);
							}

							// 合計宝石取得
							if( Datas.TryGetValue("total_jewel", out tmp) )
							{
								list.total_jewel = Convert.ToUInt32(tmp);
							}

							// アイテムリスト取得
							list.total_num = 0;
							// A missing total_num leaves the count at 0, and the list is then
							// skipped entirely.
							if (Datas.TryGetValue("total_num", out tmp)) {
								list.total_num = Convert.ToUInt32(tmp);
							}
							if (list.total_num > 0) {
								if( Datas.TryGetValue("list", out tmp) )
								{
									var items = tmp as object[];
									// As in the shop handlers, the array length comes from
									// total_num, and each index up to it must exist in items.
									list.list = new ResExchangeFurnitureData[list.total_num];
									
									for (int i = 0; i < list.total_num; i++) {
										// A non-dictionary entry leaves its slot null.
										var item = items[i] as Dictionary<object, object>;
										if( item == null )
										{
											continue ;
										}

										list.list[i] = new ResExchangeFurnitureData();
										// furniture_id and num use Convert.ToUInt16, so values
										// below 0 or above 65535 throw. For example, a num of
										// 70000 ends parsing with error 20.
										if (item.TryGetValue("furniture_id", out tmp))
											list.list[i].furniture_id = Convert.ToUInt16(tmp);
										
										if (item.TryGetValue("num", out tmp))
											list.list[i].num = Convert.ToUInt16(tmp);
										
										// price is unsigned 32-bit, so negative prices throw.
										if (item.TryGetValue("price", out tmp))
											list.list[i].price = Convert.ToUInt32(tmp);

										if (item.TryGetValue("type", out tmp))
											list.list[i].type = (SHOP_BUY_TYPE)Convert.ToInt32(tmp);
									}
								}
							}
						}
						catch(System.Exception e)
						{
							DebugUtil.LogError("error:" + e.Message);
							DebugUtil.LogError(e.StackTrace);
							error = 20;
							m_request.Request.SetErrorCode(error);
						}
					}
				}
				else
				{
					DebugUtil.LogError("response is 0!!");
					error = 0xE000;
					m_request.Request.SetErrorCode(error);
				}
			}
			
			if( m_exchangeFurnitureReserveCallback != null )
			{
				// The callback receives the totals and any parsed entries together with the final
				// error value.
				m_exchangeFurnitureReserveCallback(error, list);
			}
		}

		/// <summary>
		/// This stores the callback for the exchange-from-furniture reserve response. As with the
		/// other overloads, a later call replaces it.
		/// </summary>
		public void SetCallback( ExchangeFromFurnitureReserveCallback callback )
		{
			m_exchangeFromFurnitureReserveCallback = callback;
		}
	}
}
