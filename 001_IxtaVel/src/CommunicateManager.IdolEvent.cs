/*
 * Turns server replies for idol-event, event-list, skinship and gacha requests into typed result
 * objects and passes them to callbacks held in per-request fields, most of which are set through
 * the SetCallback overloads. Except for the start_skinship handler, which only forwards the error,
 * each handler checks for ErrorCode.None and a non-null tbl. It then takes the value under its own
 * numeric key and passes dictionaries through convertDictionaryKeyToString before reading named
 * fields into a freshly created info object. An exception while reading becomes ErrorCode.System,
 * and a missing tbl becomes ErrorCode.UnpackError. Both are recorded on m_request.Request before
 * the callback, if any, receives the final error and the info. A handler reads its callback field
 * only when it runs, so the callback must be set before the reply arrives.
 */
using System;
using System.Text;
using System.Collections.Generic;
using MsgPack;

/// <summary>
/// 交流管理クラス
/// </summary>
public partial class CommunicateManager
{
	#region リクエスト情報
	/// <summary>
	/// リクエスト情報保持してするクラス
	/// </summary>
	private partial class CommunicateRequest
	{
		#region get_idol_event_all
		/// <summary>
		/// get_idol_event_allの返答
		/// </summary>
		/// <param name="error">エラー情報</param>
		/// <param name="res">返答</param>
		private void getIdolEventAllHandler(uint error, IxtaVel.ResCommunicateData res)
		{
			// The result starts as a new IdolEventInfoList, so on an error, a missing tbl key, or
			// absent "infos"/"auto_infos" keys the callback receives it with whatever defaults its
			// constructor sets.
			IxtaVel.IdolEventInfoList info = new IxtaVel.IdolEventInfoList();
			// Parsing runs only when the transport reported ErrorCode.None; any other code skips
			// straight to the callback with the original error and the unfilled info.
			if(error == (uint)ErrorCode.None)
			{
				if(res.tbl != null)
				{
					object val = null;
					// The payload sits under key 5120u; when that key is absent no error is raised
					// and the callback still gets ErrorCode.None with the unfilled info.
					if(res.tbl.TryGetValue(5120u, out val) == true)
					{
						try
						{
							// 値をObject型->Dictionary<object, object>にキャストする
							Dictionary<object, object> dict = val as Dictionary<object, object>;

							// A value that is not a Dictionary<object, object> returns here after
							// logging, so m_getIdolEventAllCallback is not invoked for this reply.
							if(dict == null)
							{
								DebugUtil.LogError("RestaurantWork: getIdolEventAllHandler GET_IDOL_EVENT_ALL is null.");
								return;
							}
							
							// The string-keyed lookups below ("infos", "auto_infos", "add_list")
							// run against the dictionary returned here, not the original one.
							dict = convertDictionaryKeyToString(dict);

							// infos
							object item;
							if(dict.TryGetValue("infos", out item) == true)
							{
								// If "infos" is present but not an object[], the as-cast yields
								// null and reading Length throws, which the catch turns into
								// ErrorCode.System.
								object[] infos = item as object[];
								info.nums = infos.Length;
								// An empty array leaves info.infos as the constructor left it
								// while nums is 0.
								if(info.nums > 0)
								{
									info.infos = new IxtaVel.IdolEventInfo[info.nums];

									for(int i = 0; i < info.nums; i++)
									{
										// Entries that are not dictionaries are skipped, leaving
										// that slot of info.infos null while nums still counts it;
										// for example 3 entries with one bad one give nums 3 and
										// one null element.
										Dictionary<object, object> for_dict = infos[i] as Dictionary<object, object>;
										if(for_dict != null)
										{
											info.infos[i] = new IxtaVel.IdolEventInfo();
											// Each field is optional and a missing key leaves the
											// field at its default; Convert.ToInt32 throws
											// OverflowException for a value such as 3000000000,
											// which ends the whole parse in the catch with
											// ErrorCode.System.
											if(for_dict.TryGetValue("id", out item) == true)
											{
												info.infos[i].id = Convert.ToInt32(item);
											}
											// Text arrives as raw bytes and is decoded as UTF-8; a
											// value of any other type is ignored rather than
											// converted.
											if(for_dict.TryGetValue("name", out item) == true && item is byte[])
											{
												info.infos[i].name = System.Text.Encoding.UTF8.GetString((byte[])item);
											}
											if(for_dict.TryGetValue("script", out item) == true && item is byte[])
											{
												info.infos[i].script = System.Text.Encoding.UTF8.GetString((byte[])item);
											}
											if(for_dict.TryGetValue("cid", out item) == true)
											{
												info.infos[i].cid = Convert.ToInt32(item);
											}
											if(for_dict.TryGetValue("timing", out item) == true)
											{
												info.infos[i].timing = Convert.ToInt32(item);
											}
											if(for_dict.TryGetValue("type", out item) == true)
											{
												info.infos[i].type = Convert.ToInt32(item);
											}
											if(for_dict.TryGetValue("count", out item) == true)
											{
												info.infos[i].count = Convert.ToInt32(item);
											}
										}
									}
								}
							}
							
							// auto_infos
							if(dict.TryGetValue("auto_infos", out item) == true)
							{
								// Same parsing as the "infos" block, but the count and array go to
								// auto_nums and auto_infos; a non-array value throws here in the
								// same way.
								object[] infos = item as object[];
								info.auto_nums = infos.Length;
								if(info.auto_nums > 0)
								{
									info.auto_infos = new IxtaVel.IdolEventInfo[info.auto_nums];

									for(int i = 0; i < info.auto_nums; i++)
									{
										Dictionary<object, object> for_dict = infos[i] as Dictionary<object, object>;
										if(for_dict != null)
										{
											info.auto_infos[i] = new IxtaVel.IdolEventInfo();
											if(for_dict.TryGetValue("id", out item) == true)
											{
												info.auto_infos[i].id = Convert.ToInt32(item);
											}
											if(for_dict.TryGetValue("name", out item) == true && item is byte[])
											{
												info.auto_infos[i].name = System.Text.Encoding.UTF8.GetString((byte[])item);
											}
											if(for_dict.TryGetValue("script", out item) == true && item is byte[])
											{
												info.auto_infos[i].script = System.Text.Encoding.UTF8.GetString((byte[])item);
											}
											if(for_dict.TryGetValue("cid", out item) == true)
											{
												info.auto_infos[i].cid = Convert.ToInt32(item);
											}
											if(for_dict.TryGetValue("timing", out item) == true)
											{
												info.auto_infos[i].timing = Convert.ToInt32(item);
											}
											if(for_dict.TryGetValue("type", out item) == true)
											{
												info.auto_infos[i].type = Convert.ToInt32(item);
											}
											if(for_dict.TryGetValue("count", out item) == true)
											{
												info.auto_infos[i].count = Convert.ToInt32(item);
											}
										}
									}
								}
							}

							// add_list
							info.addList.Clear();
							// addList was cleared just above, so after this block it holds only
							// the entries from this reply.
							if(dict.TryGetValue("add_list", out item))
							{
								// The foreach source is evaluated once before the loop, so reusing
								// item as an out variable inside the body does not disturb the
								// iteration; a non-array value makes the source null and the loop
								// throws into the catch.
								foreach (var comment in item as object[])
								{
									Dictionary<object, object> for_dict = comment as Dictionary<object, object>;
									// An entry without "idol" is skipped; the id is converted
									// before "work" is checked, so an unconvertible id throws even
									// when "work" is absent.
									if (for_dict != null && for_dict.TryGetValue("idol", out item))
									{
										var idolID = Convert.ToInt32(item);
										object work;
										// Only byte[] work values produce an IdolCommentData,
										// built from the idol id and those bytes.
										if (for_dict.TryGetValue("work", out work) && work is byte[])
										{
											byte[] workBytes = work as byte[];
											Restaurant.IdolCommentData data = new Restaurant.IdolCommentData(idolID, workBytes);
											info.addList.Add(data);
										}
									}
								}
							}
						}
						catch(Exception ex)
						{
							DebugUtil.LogError("error:" + ex.Message);
							DebugUtil.LogError(ex.StackTrace);
							// The code is both stored on the current request through SetErrorCode
							// and kept in the local variable so the callback sees the same value;
							// fields filled before the exception stay in info.
							error = (uint)ErrorCode.System;
							m_request.Request.SetErrorCode(error);
						}
					}
 				}
				else
				{
					// A successful error code with no tbl is treated as an unpack failure.
					DebugUtil.LogError("response is 0!!");
					error = (uint)ErrorCode.UnpackError;
					m_request.Request.SetErrorCode(error);
				}

			}
			
			if(m_getIdolEventAllCallback != null)
			{
				// info is passed by ref, so the callback may modify or replace the object this
				// handler built.
				m_getIdolEventAllCallback(error, ref info);
			}
		}
		
		
		#endregion
		
		#region get_event_list
		/// <summary>
		/// コールバックを登録する
		/// (別のクエストから呼ばれる場合使用)
		/// </summary>
		/// <param name="callback">コールバック関数</param>
		public void SetCallback(GetEventListCallback callback)
		{
			// One callback is held per reply kind; a later call replaces the earlier one, and the
			// overload is chosen by the delegate type passed.
			m_getEventListCallback = callback;
		}
		
		/// <summary>
		/// get_event_listの返答
		/// </summary>
		/// <param name="error">エラー情報</param>
		/// <param name="res">返答</param>
		private void getEventListHandler(uint error, IxtaVel.ResCommunicateData res)
		{
			// Unlike the idol-event handler, the payload under 5121u must itself be an object[]
			// whose entries are the events.
			IxtaVel.EventInfoList info = new IxtaVel.EventInfoList();
			if(error == (uint)ErrorCode.None)
			{
				if(res.tbl != null)
				{
					object val = null;
					if(res.tbl.TryGetValue(5121u, out val) == true)
					{
						try
						{
							// A payload that is not an object[] logs and returns without calling
							// m_getEventListCallback.
							object[] eventList = val as object[];
							if (eventList == null)
							{
								DebugUtil.LogError("CommunicateManager: getEventListHandler GET_EVENT_LIST is null.");
								return;
							}

							// The array overload of convertDictionaryKeyToString is used, and its
							// result replaces the original array before counting.
							eventList = convertDictionaryKeyToString(eventList);
							info.nums = eventList.Length;
							if(info.nums > 0)
							{
								info.infos = new IxtaVel.EventInfo[info.nums];
								
								for(int i = 0; i < info.nums; i++)
								{
									// Fields are written straight into info.infos[i] without
									// creating an element first, and only id, name, script, cid
									// and count are read; timing and type are not read here.
									Dictionary<object, object> dict2 = eventList[i] as Dictionary<object, object>;
									if(dict2 != null)
									{
										object item;
										if(dict2.TryGetValue("id", out item) == true)
										{
											info.infos[i].id = Convert.ToInt32(item);
										}
										if(dict2.TryGetValue("name", out item) == true && item is byte[])
										{
											info.infos[i].name = System.Text.Encoding.UTF8.GetString((byte[])item);
										}
										if(dict2.TryGetValue("script", out item) == true && item is byte[])
										{
											info.infos[i].script = System.Text.Encoding.UTF8.GetString((byte[])item);
										}
										if(dict2.TryGetValue("cid", out item) == true)
										{
											info.infos[i].cid = Convert.ToInt32(item);
										}
										if(dict2.TryGetValue("count", out item) == true)
										{
											info.infos[i].count = Convert.ToInt32(item);
										}
									}
								}
							}
						}
						catch(Exception ex)
						{
							DebugUtil.LogError("error:" + ex.Message);
							DebugUtil.LogError(ex.StackTrace);
							error = (uint)ErrorCode.System;
							m_request.Request.SetErrorCode(error);
						}
					}
				}
				else
				{
					DebugUtil.LogError("response is 0!!");
					error = (uint)ErrorCode.UnpackError;
					m_request.Request.SetErrorCode(error);
				}
			}
			
			if(m_getEventListCallback != null)
			{
				m_getEventListCallback(error, ref info);
			}
		}
		
		
		#endregion
		
		#region read_event
		/// <summary>
		/// コールバックを登録する
		/// (別のクエストから呼ばれる場合使用)
		/// </summary>
		/// <param name="callback">コールバック関数</param>
		public void SetCallback(ReadEventCallback callback)
		{
			m_readEventCallback = callback;
		}
		
		/// <summary>
		/// read_eventの返答
		/// </summary>
		/// <param name="error">エラー情報</param>
		/// <param name="res">返答</param>
		private void readEventHandler(uint error, IxtaVel.ResCommunicateData res)
		{
			IxtaVel.ReadEventInfo info = new IxtaVel.ReadEventInfo();
			if(error == (uint)ErrorCode.None)
			{
				if(res.tbl != null)
				{
					object val = null;
					// The read_event payload is a dictionary under 5122u whose only field used
					// here is "text".
					if(res.tbl.TryGetValue(5122u, out val) == true)
					{
						try
						{
							// 値をObject型->Dictionary<object, object>にキャストする
							Dictionary<object, object> dict = val as Dictionary<object, object>;

							if(dict == null)
							{
								DebugUtil.LogError("CommunicateManager: readEventHandler READ_EVENT is null.");
								return;
							}
							
							dict = convertDictionaryKeyToString(dict);

							// text
							info.text = null;
							object item;
							// info.text was set to null just above, so a missing or non-byte
							// "text" reaches the callback as null.
							if(dict.TryGetValue("text", out item) == true && item is byte[])
							{
								info.text = System.Text.Encoding.UTF8.GetString((byte[])item);
							}
						}
						catch(Exception ex)
						{
							DebugUtil.LogError("error:" + ex.Message);
							DebugUtil.LogError(ex.StackTrace);
							error = (uint)ErrorCode.System;
							m_request.Request.SetErrorCode(error);
						}
					}
 				}
				else
				{
					DebugUtil.LogError("response is 0!!");
					error = (uint)ErrorCode.UnpackError;
					m_request.Request.SetErrorCode(error);
				}

			}
			
			if(m_readEventCallback != null)
			{
				m_readEventCallback(error, ref info);
			}
		}
		
		
		#endregion
		
		#region add_event
		
		/// <summary>
		/// コールバックを登録する
		/// (別のクエストから呼ばれる場合使用)
		/// </summary>
		/// <param name="callback">コールバック関数</param>
		public void SetCallback(AddEventCallback callback)
		{
			m_addEventCallback = callback;
		}
		
		/// <summary>
		/// add_eventの返答
		/// </summary>
		/// <param name="error">エラー情報</param>
		/// <param name="res">返答</param>
		private void addEventHandler(uint error, IxtaVel.ResCommunicateData res)
		{
			IxtaVel.EventUserInfo info = new IxtaVel.EventUserInfo();
			if(error == (uint)ErrorCode.None)
			{
				if(res.tbl != null)
				{
					object val = null;
					if(res.tbl.TryGetValue(5123u, out val) == true)
					{
						try
						{
							// 値をObject型->Dictionary<object, object>にキャストする
							Dictionary<object, object> dict = val as Dictionary<object, object>;

							if(dict == null)
							{
								DebugUtil.LogError("CommunicateManager: addEventHandler ADD_EVENT is null.");
								return;
							}
							
							dict = convertDictionaryKeyToString(dict);

							// friendship
							object item;
							// Each of the five integer fields below is optional and read
							// independently; a missing key keeps the default, while an
							// out-of-range value skips the remaining fields through the catch.
							if(dict.TryGetValue("friendship", out item) == true)
							{
								info.friendship = Convert.ToInt32(item);
							}
							
							// sk_param1
							if(dict.TryGetValue("sk_param1", out item) == true)
							{
								info.sk_param1 = Convert.ToInt32(item);
							}
							
							// sk_param2
							if(dict.TryGetValue("sk_param2", out item) == true)
							{
								info.sk_param2 = Convert.ToInt32(item);
							}
							
							// sk_param3
							if(dict.TryGetValue("sk_param3", out item) == true)
							{
								info.sk_param3 = Convert.ToInt32(item);
							}
							
							// sk_timer
							if(dict.TryGetValue("sk_timer", out item) == true)
							{
								info.sk_timer = Convert.ToInt32(item);
							}
						}
						catch(Exception ex)
						{
							DebugUtil.LogError("error:" + ex.Message);
							DebugUtil.LogError(ex.StackTrace);
							error = (uint)ErrorCode.System;
							m_request.Request.SetErrorCode(error);
						}
					}
 				}
				else
				{
					DebugUtil.LogError("response is 0!!");
					error = (uint)ErrorCode.UnpackError;
					m_request.Request.SetErrorCode(error);
				}

			}
			
			if(m_addEventCallback != null)
			{
				m_addEventCallback(error, ref info);
			}
		}
		
		#endregion
		
		#region get_idol_event
		/// <summary>
		/// コールバックを登録する
		/// (別のクエストから呼ばれる場合使用)
		/// </summary>
		/// <param name="callback">コールバック関数</param>
		public void SetCallback(GetIdolEventCallback callback)
		{
			// Replaces any earlier callback; getIdolEventHandler reads the field only when a reply
			// arrives.
			m_getIdolEventCallback = callback;
		}
		
		/// <summary>
		/// get_idol_eventの返答
		/// </summary>
		/// <param name="error">エラー情報</param>
		/// <param name="res">返答</param>
		private void getIdolEventHandler(uint error, IxtaVel.ResCommunicateData res)
		{
			// Same fields as one element of get_idol_event_all, but the reply under 5124u holds a
			// single event dictionary rather than an array.
			IxtaVel.IdolEventInfo info = new IxtaVel.IdolEventInfo();
			if(error == (uint)ErrorCode.None)
			{
				if(res.tbl != null)
				{
					object val = null;
					if(res.tbl.TryGetValue(5124u, out val) == true)
					{
						try
						{
							// 値をObject型->Dictionary<object, object>にキャストする
							Dictionary<object, object> dict = val as Dictionary<object, object>;

							if(dict == null)
							{
								DebugUtil.LogError("CommunicateManager: getIdolEventHandler GET_IDOL_EVENT is null.");
								return;
							}
							
							dict = convertDictionaryKeyToString(dict);
							
							object item;
							if(dict.TryGetValue("id", out item) == true)
							{
								info.id = Convert.ToInt32(item);
							}
							if(dict.TryGetValue("name", out item) == true && item is byte[])
							{
								info.name = System.Text.Encoding.UTF8.GetString((byte[])item);
							}
							if(dict.TryGetValue("script", out item) == true && item is byte[])
							{
								info.script = System.Text.Encoding.UTF8.GetString((byte[])item);
							}
							if(dict.TryGetValue("cid", out item) == true)
							{
								info.cid = Convert.ToInt32(item);
							}
							if(dict.TryGetValue("timing", out item) == true)
							{
								info.timing = Convert.ToInt32(item);
							}
							if(dict.TryGetValue("type", out item) == true)
							{
								info.type = Convert.ToInt32(item);
							}
							if(dict.TryGetValue("count", out item) == true)
							{
								info.count = Convert.ToInt32(item);
							}
						}
						catch(Exception ex)
						{
							DebugUtil.LogError("error:" + ex.Message);
							DebugUtil.LogError(ex.StackTrace);
							error = (uint)ErrorCode.System;
							m_request.Request.SetErrorCode(error);
						}
					}
 				}
				else
				{
					DebugUtil.LogError("response is 0!!");
					error = (uint)ErrorCode.UnpackError;
					m_request.Request.SetErrorCode(error);
				}

			}
			
			if(m_getIdolEventCallback != null)
			{
				m_getIdolEventCallback(error, ref info);
			}
		}
		#endregion
		
		#region StartSkinship
		/// <summary>
		/// コールバックを登録する
		/// (別のクエストから呼ばれる場合使用)
		/// </summary>
		/// <param name="callback">コールバック関数</param>
		public void SetCallback(StartSkinshipCallback callback)
		{
			m_startSkinshipCallback = callback;
		}
		
		/// <summary>
		/// start_skinshipの返答
		/// </summary>
		/// <param name="error">エラー情報</param>
		/// <param name="res">返答</param>
		private void startSkinshipHandler(uint error, IxtaVel.ResCommunicateData res)
		{
			// The reply body is not read: only the error code is forwarded, so a null tbl is not
			// turned into ErrorCode.UnpackError and nothing is recorded on m_request here.
			if(m_startSkinshipCallback != null)
			{
				m_startSkinshipCallback(error);
			}
		}
		#endregion
		
		#region EndSkinship
		/// <summary>
		/// コールバックを登録する
		/// (別のクエストから呼ばれる場合使用)
		/// </summary>
		/// <param name="callback">コールバック関数</param>
		public void SetCallback(EndSkinshipCallback callback)
		{
			m_endSkinshipCallback = callback;
		}
		
		/// <summary>
		/// end_skinshipの返答
		/// </summary>
		/// <param name="error">エラー情報</param>
		/// <param name="res">返答</param>
		private void endSkinshipHandler(uint error, IxtaVel.ResCommunicateData res)
		{
			// Only "text" is read from the dictionary under 5126u; it stays at its default when
			// missing or not bytes.
			IxtaVel.EndSkinshipInfo info = new IxtaVel.EndSkinshipInfo();
			if(error == (uint)ErrorCode.None)
			{
				if(res.tbl != null)
				{
					object val = null;
					if(res.tbl.TryGetValue(5126u, out val) == true)
					{
						try
						{
							// 値をObject型->Dictionary<object, object>にキャストする
							Dictionary<object, object> dict = val as Dictionary<object, object>;

							if(dict == null)
							{
								DebugUtil.LogError("CommunicateManager: exchangeFurnitureReserveHandler EXCHANGE_FURNITURE_RESERVE is null.");
								return;
							}
							
							dict = convertDictionaryKeyToString(dict);
							
							// text
							object item;
							if(dict.TryGetValue("text", out item) == true && item is byte[])
							{
								info.text = System.Text.Encoding.UTF8.GetString((byte[])item);
							}
						}
						catch(Exception ex)
						{
							DebugUtil.LogError("error:" + ex.Message);
							DebugUtil.LogError(ex.StackTrace);
							error = (uint)ErrorCode.System;
							m_request.Request.SetErrorCode(error);
						}
					}
 				}
				else
				{
					DebugUtil.LogError("response is 0!!");
					error = (uint)ErrorCode.UnpackError;
					m_request.Request.SetErrorCode(error);
				}

			}
			
			if(m_endSkinshipCallback != null)
			{
				m_endSkinshipCallback(error, ref info);
			}
		}
		#endregion
		
		#region get_event_list_v2

		/// <summary>
		/// Registers the callback that getEventListV2Handler invokes, replacing any earlier one.
		/// </summary>
		public void SetCallback(GetEventListV2Callback callback)
		{
		    m_getEventListV2Callback = callback;
		}

	    private void getEventListV2Handler(uint error, IxtaVel.ResCommunicateData res)
		{
			// Same parsing as get_event_list but under key 5127u, plus two boolean flags per
			// entry.
			IxtaVel.EventInfoList info = new IxtaVel.EventInfoList();
			if(error == (uint)ErrorCode.None)
			{
				if(res.tbl != null)
				{
					object val = null;
					if(res.tbl.TryGetValue(5127u, out val) == true)
					{
						try
						{
							object[] eventList = val as object[];
							if (eventList == null)
							{
								DebugUtil.LogError("CommunicateManager: getEventListHandler GET_EVENT_LIST_V2 is null.");
								return;
							}

							eventList = convertDictionaryKeyToString(eventList);
							info.nums = eventList.Length;
							if(info.nums > 0)
							{
								info.infos = new IxtaVel.EventInfo[info.nums];
								
								for(int i = 0; i < info.nums; i++)
								{
									Dictionary<object, object> dict2 = eventList[i] as Dictionary<object, object>;
									if(dict2 != null)
									{
										object item;
										if(dict2.TryGetValue("id", out item) == true)
										{
											info.infos[i].id = Convert.ToInt32(item);
										}
										if(dict2.TryGetValue("name", out item) == true && item is byte[])
										{
											info.infos[i].name = System.Text.Encoding.UTF8.GetString((byte[])item);
										}
										if(dict2.TryGetValue("script", out item) == true && item is byte[])
										{
											info.infos[i].script = System.Text.Encoding.UTF8.GetString((byte[])item);
										}
										if(dict2.TryGetValue("cid", out item) == true)
										{
											info.infos[i].cid = Convert.ToInt32(item);
										}
										if(dict2.TryGetValue("count", out item) == true)
										{
											info.infos[i].count = Convert.ToInt32(item);
										}
                                        // The reply key is spelled "isOpend" and its value is
                                        // stored in isOpened; Convert.ToBoolean maps numeric 0 to
                                        // false and any other number to true, and throws for
                                        // values it cannot convert, which lands in the catch.
                                        if (dict2.TryGetValue("isOpend", out item) == true)
                                        {
                                            info.infos[i].isOpened = Convert.ToBoolean(item);
                                        }
                                        if (dict2.TryGetValue("isLimited", out item) == true)
                                        {
                                            info.infos[i].isLimited = Convert.ToBoolean(item);
                                        }
									}
								}
							}
						}
						catch(Exception ex)
						{
							DebugUtil.LogError("error:" + ex.Message);
							DebugUtil.LogError(ex.StackTrace);
							error = (uint)ErrorCode.System;
							m_request.Request.SetErrorCode(error);
						}
					}
				}
				else
				{
					DebugUtil.LogError("response is 0!!");
					error = (uint)ErrorCode.UnpackError;
					m_request.Request.SetErrorCode(error);
				}
			}
			
			if(m_getEventListV2Callback != null)
			{
				m_getEventListV2Callback(error, ref info);
			}
		}
		#endregion
		
		#region GachaList
		/// <summary>
		/// Stores the callback that drawGachaHandler invokes, replacing any earlier one.
		/// </summary>
		public void SetCallback(DrawGachaCallback callback)
		{
		    m_drawGachaCallback = callback;
        }

		private void drawGachaHandler(uint error, IxtaVel.ResCommunicateData res)
		{
			// In the gacha reply, "data" holds bytes that are themselves a packed table, unpacked
			// below into info.tbl.
			IxtaVel.ResDrawGacha info = new IxtaVel.ResDrawGacha();
			if(error == (uint)ErrorCode.None)
			{
				if(res.tbl != null)
				{
					object val = null;
					if(res.tbl.TryGetValue(8960u, out val) == true)
					{
						try
						{
							// 値をObject型->Dictionary<object, object>にキャストする
							Dictionary<object, object> dict = val as Dictionary<object, object>;

							// A non-dictionary payload returns here after logging, so
							// m_drawGachaCallback is not called.
							if(dict == null)
							{
								DebugUtil.LogError("CommunicateManager: drawGachaHandler DRAW_GACHA is null.");
								return;
							}
							
							dict = convertDictionaryKeyToString(dict);

							// data
							object item;
							if (dict.TryGetValue("data", out item) == true && item is byte[])
							{
								byte[] tmp = item as byte[];
								// The bytes are copied into a new array so info.data does not
								// share storage with the decoded reply.
								info.data = new byte[tmp.Length];
								System.Array.Copy(tmp,info.data, tmp.Length);
								
								// 汎用アンパック
								CustomBoxingPacker unpacker = new CustomBoxingPacker();
								// The unpacked result must be a Dictionary<object, object>;
								// anything else makes the direct cast throw InvalidCastException,
								// and the catch reports ErrorCode.System with info.data already
								// filled.
								info.tbl = (Dictionary<object, object>)unpacker.Unpack(info.data);
							}
						}
						catch(Exception ex)
						{
							DebugUtil.LogError("error:" + ex.Message);
							DebugUtil.LogError(ex.StackTrace);
							error = (uint)ErrorCode.System;
							m_request.Request.SetErrorCode(error);
						}
					}
 				}
				else
				{
					DebugUtil.LogError("response is 0!!");
					error = (uint)ErrorCode.UnpackError;
					m_request.Request.SetErrorCode(error);
				}
			}
			
			if(m_drawGachaCallback != null)
			{
				// Unlike the other handlers, info is passed here without ref.
				m_drawGachaCallback(error, info);
			}
		}

		/// <summary>
		/// Stores the gacha-list callback, replacing any earlier one.
		/// </summary>
		public void SetCallback(GetGachaListCallback callback)
		{
		    m_getGachaListCallback = callback;
        }
        #endregion
	}
	#endregion
}
