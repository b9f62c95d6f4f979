/*
 * Turns the server's batched reply into typed results for friend, record, present, finite-item and
 * furniture calls, and builds that batched request. AddRequest records a handler and its
 * parameters for each call, keyed by the call's numeric id. FinishCreateRequest packs all
 * parameters with MsgPack into one RequestData and registers communicateCallback. When the reply
 * arrives, communicateCallback runs every recorded handler in the order they were added, all
 * against the same error and reply table. Each handler reads only the section stored under its own
 * id, maps it into a result object and hands it to the callback stored by the matching SetCallback
 * overload. Handlers record parse failures on m_request, so FinishCreateRequest must have run
 * before any reply is handled.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using IxtaVel;

public partial class CommunicateManager
{
    private partial class CommunicateRequest
    {
        /// <summary>
        /// Forwards only the error code; the reply table is not read, so any data in this call's
        /// section has no effect.
        /// </summary>
        private void changeProfileDataHandler(uint error, ResCommunicateData res)
        {
            if(m_changeProfileDataCallback != null)
            {
                m_changeProfileDataCallback(error);
            }
        }

        /// <summary>
        /// Each SetCallback overload stores one callback for one call type. A later call replaces
        /// the earlier callback, and a null callback makes the matching handler skip notification.
        /// </summary>
        public void SetCallback(GetFriendEntryListCallback callback)
        {
            m_getFriendEntryListCallback = callback;
        }
        /// <summary>
        /// Reads the GET_FRIEND_ENTRY_LIST section into a FriendEntryList. The callback always
        /// fires, except when the section is not a map. In that case the method returns early
        /// and the caller is never notified.
        /// </summary>
        private void getFriendEntryListHandler(uint error, ResCommunicateData res)
        {
            // Created before any check, so whenever the callback fires it gets a non-null result.
            // That result is empty when the incoming error is nonzero or the section is absent.
            FriendEntryList ret = new FriendEntryList();
            // A nonzero incoming error skips all parsing and is forwarded unchanged to the
            // callback at the end.
            if(error == 0)
            {
                if(res.tbl != null)
                {
                    object obj = null;
                    // If the reply table holds no entry under this call's id, nothing is parsed
                    // and no error is set. The callback then receives error 0 with the empty
                    // result.
                    if(res.tbl.TryGetValue((uint)Communicate.GET_FRIEND_ENTRY_LIST, out obj))
                    {
                        try
                        {
                            Dictionary<object, object> data = obj as Dictionary<object, object>;
                            if(data == null)
                            {
                                DebugUtil.LogError("CommunicateManager: getFriendEntryListHandler GET_FRIEND_ENTRY_LIST is null.");
                                return;
                            }
                            // The lookups below use string keys, so they run on the converted map
                            // rather than on the original.
                            data = convertDictionaryKeyToString(data);
                            ret.total_num = 0;
                            object value;
                            if(data.TryGetValue("total_num", out value))
                            {
                                // Convert.ToUInt32 throws for a negative or too-large value, and
                                // the catch below turns that into DATA_ERROR_LOCAL.
                                ret.total_num = System.Convert.ToUInt32(value);
                            }
							// More than 100 entries is treated as a bad parameter and rejected.
							// The error goes onto the request and is passed to the callback
							// before the method returns.
							if( ret.total_num > 100 ){
								// With total_num 101, the callback receives
								// INVALID_CLIENT_PARAMETER_ERROR and a result whose total_num is
								// 101 and whose list was never allocated.
								error = (uint)ResultCode.INVALID_CLIENT_PARAMETER_ERROR;
								m_request.Request.SetErrorCode(error);
								if(m_getFriendEntryListCallback != null)
								{
									m_getFriendEntryListCallback(error, ret);
								}
								return;
							}
                            object value2;
                            // The list is read only when total_num is positive and a list key
                            // exists; otherwise ret.list stays unset even though total_num may be
                            // nonzero.
                            if(ret.total_num > 0 && data.TryGetValue("list", out value2))
                            {
                                // A list value that is not an object array makes array null, so
                                // array[0] throws and the catch reports DATA_ERROR_LOCAL.
                                object[] array = value2 as object[];
                                // The result array is sized by total_num, not by the received
                                // list. With total_num 3 and a two-item list, array[2] throws, the
                                // catch sets DATA_ERROR_LOCAL, and the callback still gets ret
                                // with slots 0 and 1 filled.
                                ret.list = new FriendEntryData[ret.total_num];
                                for(int i = 0; i < ret.total_num; i++)
                                {
									Dictionary<object, object> dataFriendEntryData = array[i] as Dictionary<object, object>;
                                    // An item that is not a map leaves its slot null in ret.list
                                    // instead of failing the whole list.
                                    if(dataFriendEntryData != null )
                                    {
                                        ret.list[i] = new FriendEntryData();
                                        if(dataFriendEntryData.TryGetValue("uid", out value))
                                        {
                                            ret.list[i].uid = System.Convert.ToUInt32(value);
                                        }
                                        // Names arrive as raw bytes and are decoded as UTF-8. Any
                                        // other value type leaves user_name unset without raising
                                        // an error.
                                        if(dataFriendEntryData.TryGetValue("user_name", out value) && value is byte[])
                                        {
                                            ret.list[i].user_name = System.Text.Encoding.UTF8.GetString((byte[])value);
                                        }
                                    }
                                }
                            }
                        }
                        catch(Exception ex)
                        {
                            DebugUtil.LogError("error:" + ex.Message);
                            DebugUtil.LogError(ex.StackTrace);
                            // Any exception while parsing maps to DATA_ERROR_LOCAL and is recorded
                            // on the request. Control then falls through to the final callback
                            // with whatever ret holds so far.
                            error = (uint)ResultCode.DATA_ERROR_LOCAL;
                            m_request.Request.SetErrorCode(error);
                        }
                    }
                }
                else
                {
                    DebugUtil.LogError("response is 0!!");
                    // A zero error code with no reply table is treated as a server failure and
                    // reported as INTERNAL_SERVER_ERROR.
                    error = (uint)ResultCode.INTERNAL_SERVER_ERROR;
                    m_request.Request.SetErrorCode(error);
                }
            }
            // This is the shared notification point for the zero-error, parse-failure and
            // missing-table paths; only the early returns above bypass it.
            if(m_getFriendEntryListCallback != null)
            {
                m_getFriendEntryListCallback(error, ret);
            }
        }

        public void SetCallback(GetFriendPendingListCallback callback)
        {
            m_getFriendPendingListCallback = callback;
        }
        /// <summary>
        /// Follows the same flow as the friend entry list handler, reading the
        /// GET_FRIEND_PENDING_LIST section into FriendPendingData entries. A section that is not a
        /// map returns without notifying the callback.
        /// </summary>
        private void getFriendPendingListHandler(uint error, ResCommunicateData res)
        {
            FriendPendingList ret = new FriendPendingList();
            if (error == 0)
            {
                if (res.tbl != null)
                {
                    object obj = null;
                    if (res.tbl.TryGetValue((uint)Communicate.GET_FRIEND_PENDING_LIST, out obj))
                    {
                        try
                        {
                            Dictionary<object, object> data = obj as Dictionary<object, object>;
                            if (data == null)
                            {
                                DebugUtil.LogError("CommunicateManager: getFriendPendingListHandler GET_FRIEND_PENDING_LIST is null.");
                                return;
                            }
                            data = convertDictionaryKeyToString(data);
                            ret.total_num = 0;
                            object value;
                            if (data.TryGetValue("total_num", out value))
                            {
                                ret.total_num = System.Convert.ToUInt32(value);
                            }
							// Pending lists are capped at 10. A larger count sets
							// INVALID_CLIENT_PARAMETER_ERROR, reports it to the callback and
							// returns.
							if( ret.total_num > 10 ){
								// With total_num 11, the callback receives
								// INVALID_CLIENT_PARAMETER_ERROR and a result with total_num 11
								// and no list.
								error = (uint)ResultCode.INVALID_CLIENT_PARAMETER_ERROR;
								m_request.Request.SetErrorCode(error);
								if (m_getFriendPendingListCallback != null)
								{
									m_getFriendPendingListCallback(error, ret);
								}
								return;
							}
                            object value2;
                            if (ret.total_num > 0 && data.TryGetValue("list", out value2))
                            {
                                object[] array = value2 as object[];
                                // With total_num 10, the highest count accepted, ten slots are
                                // allocated and list items 0 to 9 are read.
                                ret.list = new FriendPendingData[ret.total_num];
                                for (int i = 0; i < ret.total_num; i++)
                                {
                                    Dictionary<object, object> dataFriendPendingData = array[i] as Dictionary<object, object>;
                                    if (dataFriendPendingData != null)
                                    {
                                        ret.list[i] = new FriendPendingData();
                                        if (dataFriendPendingData.TryGetValue("uid", out value))
                                        {
                                            ret.list[i].uid = System.Convert.ToUInt32(value);
                                        }
                                        if (dataFriendPendingData.TryGetValue("user_name", out value) && value is byte[])
                                        {
                                            ret.list[i].user_name = System.Text.Encoding.UTF8.GetString((byte[])value);
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            DebugUtil.LogError("error:" + ex.Message);
                            DebugUtil.LogError(ex.StackTrace);
                            error = (uint)ResultCode.DATA_ERROR_LOCAL;
                            m_request.Request.SetErrorCode(error);
                        }
                    }
                }
                else
                {
                    DebugUtil.LogError("response is 0!!");
                    error = (uint)ResultCode.INTERNAL_SERVER_ERROR;
                    m_request.Request.SetErrorCode(error);
                }
            }
            if (m_getFriendPendingListCallback != null)
            {
                m_getFriendPendingListCallback(error, ret);
            }
        }

        public void SetCallback(GetRecordListCallback callback)
        {
            m_getRecordListCallback = callback;
        }
        /// <summary>
        /// Reads nums and infos from the GET_RECORD_LIST section. nums is signed and has no upper
        /// limit here, so a negative count skips the list instead of throwing.
        /// </summary>
        private void getRecordListHandler(uint error, ResCommunicateData res)
        {
            ResGetRecordList ret = new ResGetRecordList();
            if (error == 0)
            {
                if (res.tbl != null)
                {
                    object obj = null;
                    if (res.tbl.TryGetValue((uint)Communicate.GET_RECORD_LIST, out obj))
                    {
                        try
                        {
                            Dictionary<object, object> data = obj as Dictionary<object, object>;
                            if (data == null)
                            {
                                DebugUtil.LogError("CommunicateManager: getRecordListHandler GET_RECORD_LIST is null.");
                                // This early return skips the callback entirely, so the caller
                                // gets no notification for a section that is not a map.
                                return;
                            }
                            data = convertDictionaryKeyToString(data);
							object value;
                            if (data.TryGetValue("nums", out value))
                            {
                                ret.nums = System.Convert.ToInt32(value);
                            }
                            object value2;
                            if (ret.nums > 0 && data.TryGetValue("infos", out value2))
                            {
								object[] array = value2 as object[];
								// Sized by nums: with nums 4, the loop reads infos items 0 to 3,
								// and a shorter infos list throws into the catch.
								ret.infos = new RecordInfo[ret.nums];
                                for (int i = 0; i < ret.nums; i++)
                                {
                                    Dictionary<object, object> dataRecordInfo = array[i] as Dictionary<object, object>;
                                    if (dataRecordInfo != null)
                                    {
                                        ret.infos[i] = new RecordInfo();
                                        if (dataRecordInfo.TryGetValue("id", out value))
                                        {
                                            ret.infos[i].id = System.Convert.ToInt32(value);
                                        }
										if (dataRecordInfo.TryGetValue("new_flg", out value))
                                        {
											// A flag of 0 yields new_flg true, and any other
											// value, such as 1, yields false. Without a new_flg
											// key, the field keeps its default.
											int flag = System.Convert.ToInt32(value);
											if(flag == 0)
											{
                                            	ret.infos[i].new_flg = true;
											}
											else
											{
												ret.infos[i].new_flg = false;
											}
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            DebugUtil.LogError("error:" + ex.Message);
                            DebugUtil.LogError(ex.StackTrace);
                            error = (uint)ResultCode.DATA_ERROR_LOCAL;
                            m_request.Request.SetErrorCode(error);
                        }
                    }
                }
                else
                {
                    DebugUtil.LogError("response is 0!!");
                    error = (uint)ResultCode.INTERNAL_SERVER_ERROR;
                    m_request.Request.SetErrorCode(error);
                }
            }
            if (m_getRecordListCallback != null)
            {
                m_getRecordListCallback(error, ret);
            }
        }

        public void SetCallback(GetUserPresentListCallback callback)
        {
            m_getUserPresentListCallback = callback;
        }
        /// <summary>
        /// Reads nums and infos, then box_max from the top-level map independently of the list. The
        /// callback takes the result by ref, so it may change ret before this handler returns.
        /// </summary>
        private void getUserPresentListHandler(uint error, ResCommunicateData res)
        {
            PresentInfoList ret = new PresentInfoList();
            if (error == 0)
            {
                if (res.tbl != null)
                {
                    object obj = null;
                    if (res.tbl.TryGetValue((uint)Communicate.GET_USER_PRESENT_LIST, out obj))
                    {
                        try
                        {
                            Dictionary<object, object> data = obj as Dictionary<object, object>;
                            if (data == null)
                            {
                                DebugUtil.LogError("CommunicateManager: getUserPresentListHandler GET_USER_PRESENT_LIST is null.");
                                // Returns without calling the callback, as in the other handlers
                                // when the section is not a map.
                                return;
                            }
                            data = convertDictionaryKeyToString(data);
                            object value;
                            // Reset explicitly so that a missing nums key means an empty list
                            // rather than depending on the default.
                            ret.nums = 0;
                            if (data.TryGetValue("nums", out value))
                            {
                                ret.nums = System.Convert.ToInt32(value);
                            }
                            object value2;
                            if (ret.nums > 0 && data.TryGetValue("infos", out value2))
                            {
                                object[] array = value2 as object[];
                                ret.infos = new PresentInfo[ret.nums];
                                for (int i = 0; i < ret.nums; i++)
                                {
                                    // Each present item is written field by field into its
                                    // existing array slot; no element is constructed here, unlike
                                    // the friend and record handlers.
                                    Dictionary<object, object> dataPresentInfo = array[i] as Dictionary<object, object>;
                                    if (dataPresentInfo != null)
                                    {
                                        if (dataPresentInfo.TryGetValue("present_id", out value))
                                        {
											ret.infos[i].present_id = System.Convert.ToInt32(value);
                                        }
                                        // title, message and time are all taken as UTF-8 byte
                                        // strings. time stays a string and is not parsed into a
                                        // date.
                                        if (dataPresentInfo.TryGetValue("title", out value) && value is byte[])
                                        {
											ret.infos[i].title = System.Text.Encoding.UTF8.GetString((byte[])value);
                                        }
                                        if (dataPresentInfo.TryGetValue("message", out value) && value is byte[])
                                        {
											ret.infos[i].message = System.Text.Encoding.UTF8.GetString((byte[])value);
                                        }
                                        if (dataPresentInfo.TryGetValue("time", out value) && value is byte[])
                                        {
											ret.infos[i].time = System.Text.Encoding.UTF8.GetString((byte[])value);
                                        }
                                        if (dataPresentInfo.TryGetValue("icon_id", out value))
                                        {
                                            ret.infos[i].icon_id = System.Convert.ToInt32(value);
                                        }
                                        if (dataPresentInfo.TryGetValue("item_id", out value))
                                        {
                                            ret.infos[i].item_id = System.Convert.ToInt32(value);
                                        }
                                        if (dataPresentInfo.TryGetValue("item_type", out value))
                                        {
                                            ret.infos[i].item_type = System.Convert.ToInt32(value);
                                        }
                                        if (dataPresentInfo.TryGetValue("item_num", out value))
                                        {
                                            ret.infos[i].item_num = System.Convert.ToInt32(value);
                                        }
                                    }
                                }
                            }
							// box_max is read after the list, so an exception while reading infos
							// leaves it unset, even though the key may exist.
							if (data.TryGetValue("box_max", out value))
							{
								ret.box_max = System.Convert.ToInt32(value);
							}
                        }
                        catch (Exception ex)
                        {
                            DebugUtil.LogError("error:" + ex.Message);
                            DebugUtil.LogError(ex.StackTrace);
                            error = (uint)ResultCode.DATA_ERROR_LOCAL;
                            m_request.Request.SetErrorCode(error);
                        }
                    }
                }
                else
                {
                    DebugUtil.LogError("response is 0!!");
                    error = (uint)ResultCode.INTERNAL_SERVER_ERROR;
                    m_request.Request.SetErrorCode(error);
                }
            }
            if (m_getUserPresentListCallback != null)
            {
                m_getUserPresentListCallback(error, ref ret);
            }
        }

        public void SetCallback(ReceiveUserPresentCallback callback)
        {
            m_receiveUserPresentCallback = callback;
        }
        /// <summary>
        /// Passes only the error to its callback; no section of the reply is read for this call.
        /// </summary>
        private void receiveUserPresentHandler(uint error, ResCommunicateData res)
        {
            if( m_receiveUserPresentCallback != null )
            {
                m_receiveUserPresentCallback(error);
            }
        }

        public void SetCallback(UseFiniteItemConfirmCallback callback)
        {
            m_useFiniteItemConfirmCallback = callback;
        }
        /// <summary>
        /// Reads result_article, total_num and an effect list of id and num pairs. total_num has no
        /// upper bound here, unlike the friend lists.
        /// </summary>
        private void useFiniteItemConfirmHandler(uint error, ResCommunicateData res)
        {
            UseFiniteItemConfirm ret = new UseFiniteItemConfirm();
            if(error == 0)
            {
                if(res.tbl != null)
                {
                    object obj = null;
                    if(res.tbl.TryGetValue((uint)Communicate.USE_FINITE_ITEM_CONFIRM, out obj))
                    {
                        try
                        {
                            Dictionary<object, object> data = obj as Dictionary<object, object>;
                            if(data == null)
                            {
                                DebugUtil.LogError("CommunicateManager: useFiniteItemConfirmHandler USE_FINITE_ITEM_CONFIRM is null.");
                                return;
                            }
                            data = convertDictionaryKeyToString(data);
                            object value;
                            if(data.TryGetValue("result_article", out value) && value is byte[])
                            {
                                ret.result_article = System.Text.Encoding.UTF8.GetString((byte[])value);
                            }
                            ret.total_num = 0;
                            if(data.TryGetValue("total_num", out value))
                            {
                                ret.total_num = System.Convert.ToUInt32(value);
                            }
                            object value2;
                            if(ret.total_num > 0 && data.TryGetValue("list", out value2))
                            {
                                // If the list key is absent, nothing is read. If its value is not
                                // an object array, array is null and the first index throws into
                                // the catch.
                                object[] array = value2 as object[];
                                ret.list = new FinitateItemEffect[ret.total_num];
                                for(int i = 0; i < ret.total_num; i++)
                                {
                                    Dictionary<object, object> dataList = array[i] as Dictionary<object, object>;
                                    if(dataList != null)
                                    {
                                        ret.list[i] = new FinitateItemEffect();
                                        if(dataList.TryGetValue("id", out value))
                                        {
                                            // The enum cast accepts any integer, so an id with no
                                            // matching FINITE_ITEM_EFFECT_ID member is stored as
                                            // its raw value.
                                            ret.list[i].id = (FINITE_ITEM_EFFECT_ID)System.Convert.ToInt32(value);
                                        }
                                        if(dataList.TryGetValue("num", out value))
                                        {
                                            ret.list[i].num = System.Convert.ToUInt32(value);
                                        }
                                    }
                                }
                            }
                        }
                        catch(Exception ex)
                        {
                            DebugUtil.LogError("error:" + ex.Message);
                            DebugUtil.LogError(ex.StackTrace);
                            error = (uint)ResultCode.DATA_ERROR_LOCAL;
                            m_request.Request.SetErrorCode(error);
                        }
                    }
                }
                else
                {
                    DebugUtil.LogError("response is 0!!");
                    error = (uint)ResultCode.INTERNAL_SERVER_ERROR;
                    m_request.Request.SetErrorCode(error);
                }
            }
            if(m_useFiniteItemConfirmCallback != null)
            {
                m_useFiniteItemConfirmCallback(error, ret);
            }
        }

		public void SetCallback(UseFiniteItemReserveCallback callback)
		{
			m_useFiniteItemReserveCallback = callback;
		}
		/// <summary>
		/// Only result_article is read from this section; a missing or non-byte value leaves it
		/// unset while the callback still gets error 0.
		/// </summary>
		private void useFiniteItemReserveHandler(uint error, ResCommunicateData res)
		{
			UseFiniteItemReserve ret = new UseFiniteItemReserve();
			if (error == 0)
			{
				if (res.tbl != null)
				{
					object obj = null;
					if (res.tbl.TryGetValue((uint)Communicate.USE_FINITE_ITEM_RESERVE, out obj))
					{
						try
						{
							Dictionary<object, object> data = obj as Dictionary<object, object>;
							if (data == null)
							{
								DebugUtil.LogError("CommunicateManager: useFiniteItemReserveHandler USE_FINITE_ITEM_RESERVE is null.");
								return;
							}
							data = convertDictionaryKeyToString(data);
							object value;
							if (data.TryGetValue("result_article", out value) && value is byte[])
							{
								ret.result_article = System.Text.Encoding.UTF8.GetString((byte[])value);
							}
						}
						catch (Exception ex)
						{
							DebugUtil.LogError("error:" + ex.Message);
							DebugUtil.LogError(ex.StackTrace);
							error = (uint)ResultCode.DATA_ERROR_LOCAL;
							m_request.Request.SetErrorCode(error);
						}
					}
				}
				else
				{
					DebugUtil.LogError("response is 0!!");
					error = (uint)ResultCode.INTERNAL_SERVER_ERROR;
					m_request.Request.SetErrorCode(error);
				}
			}
			if (m_useFiniteItemReserveCallback != null)
			{
				m_useFiniteItemReserveCallback(error, ret);
			}
		}

		public void SetCallback(GetPossessionFurnitureListCallback callback)
		{
			m_getPossessionFurnitureListCallback = callback;
		}
		/// <summary>
		/// Builds the furniture list from total_num and list. Each entry carries item_id, stack,
		/// buy_flag and the get time.
		/// </summary>
		private void getPossessionFurnitureListHandler(uint error, ResCommunicateData res)
		{
			PossessionFurnitureList ret = new PossessionFurnitureList();
			if(error == 0)
			{
				if(res.tbl != null)
				{
					object obj = null;
					if(res.tbl.TryGetValue((uint)Communicate.GET_POSSESSION_FURNITURE_LIST, out obj))
					{
						try
						{
							Dictionary<object, object> data = obj as Dictionary<object, object>;
							if(data == null)
							{
								DebugUtil.LogError("CommunicateManager: getPossessionFurnitureListHandler GET_POSSESSION_FURNITURE_LIST is null.");
								return;
							}
							data = convertDictionaryKeyToString(data);
							ret.total_num = 0;
							object value;
							if(data.TryGetValue("total_num", out value))
							{
								ret.total_num = System.Convert.ToUInt32(value);
							}
							object value2;
							if(ret.total_num > 0 && data.TryGetValue("list", out value2))
							{
								object[] array = value2 as object[];
								ret.list = new PossessionFurnitureData[ret.total_num];
								for(int i = 0; i < ret.total_num; i++)
								{
									Dictionary<object, object> dataList = array[i] as Dictionary<object, object>;
									if(dataList != null)
									{
										ret.list[i] = new PossessionFurnitureData();
										if(dataList.TryGetValue("item_id", out value))
										{
											// item_id and stack use ToUInt16, and buy_flag uses
											// ToByte. A value such as 70000 for item_id or 300 for
											// buy_flag throws, so the whole call ends in
											// DATA_ERROR_LOCAL.
											ret.list[i].item_id = System.Convert.ToUInt16(value);
										}
										if(dataList.TryGetValue("stack", out value))
										{
											ret.list[i].stack = System.Convert.ToUInt16(value);
										}
										if(dataList.TryGetValue("buy_flag", out value))
										{
											ret.list[i].buy_flag = System.Convert.ToByte(value);
										}
                                        if(dataList.TryGetValue("get_time", out value))
                                        {
                                            // The get time is kept as an unsigned integer in
                                            // m_uGetTime and is not converted to a date here.
                                            ret.list[i].m_uGetTime = System.Convert.ToUInt32(value);
                                        }
                                    }
								}
							}
						}
						catch(Exception ex)
						{
							DebugUtil.LogError("error:" + ex.Message);
							DebugUtil.LogError(ex.StackTrace);
							error = (uint)ResultCode.DATA_ERROR_LOCAL;
							m_request.Request.SetErrorCode(error);
						}
					}
				}
				else
				{
					DebugUtil.LogError("response is 0!!");
					error = (uint)ResultCode.INTERNAL_SERVER_ERROR;
					m_request.Request.SetErrorCode(error);
				}
			}
			if(m_getPossessionFurnitureListCallback != null)
			{
				m_getPossessionFurnitureListCallback(error, ret);
			}
		}

		public void SetCallback(ReserveUserPresentAllCallback callback)
		{
			m_reserveUserPresentAllCallback = callback;
		}
		/// <summary>
		/// Reads only the text field, decoded from UTF-8 bytes. The result goes to the callback by
		/// ref, as in the present list handler.
		/// </summary>
		private void reserveUserPresentAllHandler(uint error, ResCommunicateData res)
		{
			ReservePresentInfo ret = new ReservePresentInfo();
			if (error == 0)
			{
				if (res.tbl != null)
				{
					object obj = null;
					if (res.tbl.TryGetValue((uint)Communicate.RESERVE_USER_PRESENT_ALL, out obj))
					{
						try
						{
							Dictionary<object, object> data = obj as Dictionary<object, object>;
							if (data == null)
							{
								DebugUtil.LogError("CommunicateManager: reserveUserPresentAllHandler RESERVE_USER_PRESENT_ALL is null.");
								return;
							}
							data = convertDictionaryKeyToString(data);
							object value;
							if(data.TryGetValue("text", out value) && value is byte[])
							{
								ret.text = System.Text.Encoding.UTF8.GetString((byte[])value);
							}
						}
						catch(Exception ex)
						{
							DebugUtil.LogError("error:" + ex.Message);
							DebugUtil.LogError(ex.StackTrace);
							error = (uint)ResultCode.DATA_ERROR_LOCAL;
							m_request.Request.SetErrorCode(error);
						}
					}
				}
				else
				{
					DebugUtil.LogError("response is 0!!");
					error = (uint)ResultCode.INTERNAL_SERVER_ERROR;
					m_request.Request.SetErrorCode(error);
				}
			}
			if (m_reserveUserPresentAllCallback != null)
			{
				m_reserveUserPresentAllCallback(error, ref ret);
			}
		}

		public void SetCallback(ReceiveUserPresentAllCallback callback)
		{
			m_receiveUserPresentAllCallback = callback;
		}
		/// <summary>
		/// Reads exec_num, nums, an infos list holding only item_id, item_type and item_num, and a
		/// closing text field. The result is delivered by ref.
		/// </summary>
		private void receiveUserPresentAllHandler(uint error, ResCommunicateData res)
		{
			ReceivePresentList ret = new ReceivePresentList();
			if (error == 0)
			{
				if (res.tbl != null)
				{
					object obj = null;
					if (res.tbl.TryGetValue((uint)Communicate.RECEIVE_USER_PRESENT_ALL, out obj))
					{
						try
						{
							Dictionary<object, object> data = obj as Dictionary<object, object>;
							if (data == null)
							{
								DebugUtil.LogError("CommunicateManager: receiveUserPresentAllHandler RECEIVE_USER_PRESENT_ALL is null.");
								return;
							}
							data = convertDictionaryKeyToString(data);
							object value;
							if(data.TryGetValue("exec_num", out value))
							{
								// exec_num is read on its own and does not limit how many infos
								// entries are read; that count comes from nums alone.
								ret.exec_num = System.Convert.ToInt32(value);
							}
							if(data.TryGetValue("nums", out value))
							{
								ret.nums = System.Convert.ToInt32(value);
							}
							object value2;
							if(ret.nums > 0 && data.TryGetValue("infos", out value2))
							{
								object[] array = value2 as object[];
								// With nums 2, two PresentInfo slots are allocated and only their
								// item fields are filled; title, message and the other present
								// fields stay at their defaults.
								ret.infos = new PresentInfo[ret.nums];
								for(int i = 0; i < ret.nums; i++)
								{
									Dictionary<object, object> dataInfo = array[i] as Dictionary<object, object>;
									if(dataInfo != null)
									{
										if(dataInfo.TryGetValue("item_id", out value))
										{
											ret.infos[i].item_id = System.Convert.ToInt32(value);
										}
										if(dataInfo.TryGetValue("item_type", out value))
										{
											ret.infos[i].item_type = System.Convert.ToInt32(value);
										}
										if(dataInfo.TryGetValue("item_num", out value))
										{
											ret.infos[i].item_num = System.Convert.ToInt32(value);
										}
									}
								}
							}
							// text is read after the list, so an exception inside the infos loop
							// leaves text unset.
							if(data.TryGetValue("text", out value) && value is byte[])
							{
								ret.text = System.Text.Encoding.UTF8.GetString((byte[])value);
							}
						}
						catch(Exception ex)
						{
							DebugUtil.LogError("error:" + ex.Message);
							DebugUtil.LogError(ex.StackTrace);
							error = (uint)ResultCode.DATA_ERROR_LOCAL;
							m_request.Request.SetErrorCode(error);
						}
					}
				}
				else
				{
					DebugUtil.LogError("response is 0!!");
					error = (uint)ResultCode.INTERNAL_SERVER_ERROR;
					m_request.Request.SetErrorCode(error);
				}
			}
			if (m_receiveUserPresentAllCallback != null)
			{
				m_receiveUserPresentAllCallback(error, ref ret);
			}
		}

        public void SetCallback(UseFiniteItemConfirmForResetStageQuestTryCountCallback callback)
        {
            m_useFiniteItemConfirmForResetStageQuestTryCountCallback = callback;
        }
        /// <summary>
        /// Parses exactly as useFiniteItemConfirmHandler does, into the same UseFiniteItemConfirm
        /// type. It reads the section stored under
        /// USE_FINITE_ITEM_CONFIRM_FOR_RESET_STAGE_QUEST_TRY_COUNT and reports to its own callback.
        /// </summary>
        private void useFiniteItemConfirmForResetStageQuestTryCountHandler(uint error, ResCommunicateData res)
        {
            UseFiniteItemConfirm ret = new UseFiniteItemConfirm();
            if(error == 0)
            {
                if(res.tbl != null)
                {
                    object obj = null;
                    if(res.tbl.TryGetValue((uint)Communicate.USE_FINITE_ITEM_CONFIRM_FOR_RESET_STAGE_QUEST_TRY_COUNT, out obj))
                    {
                        try
                        {
                            Dictionary<object, object> data = obj as Dictionary<object, object>;
                            if(data == null)
                            {
                                DebugUtil.LogError("CommunicateManager: useFiniteItemConfirmHandler USE_FINITE_ITEM_CONFIRM is null.");
                                return;
                            }
                            data = convertDictionaryKeyToString(data);
                            object value;
                            if(data.TryGetValue("result_article", out value) && value is byte[])
                            {
                                ret.result_article = System.Text.Encoding.UTF8.GetString((byte[])value);
                            }
                            ret.total_num = 0;
                            if(data.TryGetValue("total_num", out value))
                            {
                                ret.total_num = System.Convert.ToUInt32(value);
                            }
                            object value2;
                            if(ret.total_num > 0 && data.TryGetValue("list", out value2))
                            {
                                object[] array = value2 as object[];
                                ret.list = new FinitateItemEffect[ret.total_num];
                                for(int i = 0; i < ret.total_num; i++)
                                {
                                    Dictionary<object, object> dataList = array[i] as Dictionary<object, object>;
                                    if(dataList != null)
                                    {
                                        ret.list[i] = new FinitateItemEffect();
                                        if(dataList.TryGetValue("id", out value))
                                        {
                                            ret.list[i].id = (FINITE_ITEM_EFFECT_ID)System.Convert.ToInt32(value);
                                        }
                                        if(dataList.TryGetValue("num", out value))
                                        {
                                            ret.list[i].num = System.Convert.ToUInt32(value);
                                        }
                                    }
                                }
                            }
                        }
                        catch(Exception ex)
                        {
                            DebugUtil.LogError("error:" + ex.Message);
                            DebugUtil.LogError(ex.StackTrace);
                            error = (uint)ResultCode.DATA_ERROR_LOCAL;
                            m_request.Request.SetErrorCode(error);
                        }
                    }
                }
                else
                {
                    DebugUtil.LogError("response is 0!!");
                    error = (uint)ResultCode.INTERNAL_SERVER_ERROR;
                    m_request.Request.SetErrorCode(error);
                }
            }
            if(m_useFiniteItemConfirmForResetStageQuestTryCountCallback != null)
            {
                m_useFiniteItemConfirmForResetStageQuestTryCountCallback(error, ret);
            }
        }

        public void SetCallback(UseFiniteItemReserveForResetStageQuestTryCountCallback callback)
        {
            m_useFiniteItemReserveForResetStageQuestTryCountCallback = callback;
        }
        /// <summary>
        /// Mirrors useFiniteItemReserveHandler but reads the
        /// USE_FINITE_ITEM_RESERVE_FOR_RESET_STAGE_QUEST_TRY_COUNT section. Only result_article is
        /// taken, and it goes to this call's own callback.
        /// </summary>
        private void useFiniteItemReserveForResetStageQuestTryCountHandler(uint error, ResCommunicateData res)
        {
            UseFiniteItemReserve ret = new UseFiniteItemReserve();
            if(error == 0)
            {
                if(res.tbl != null)
                {
                    object obj = null;
                    if(res.tbl.TryGetValue((uint)Communicate.USE_FINITE_ITEM_RESERVE_FOR_RESET_STAGE_QUEST_TRY_COUNT, out obj))
                    {
                        try
                        {
                            Dictionary<object, object> data = obj as Dictionary<object, object>;
                            if(data == null)
                            {
                                DebugUtil.LogError("CommunicateManager: useFiniteItemReserveHandler USE_FINITE_ITEM_RESERVE is null.");
                                return;
                            }
                            data = convertDictionaryKeyToString(data);
                            object value;
                            if(data.TryGetValue("result_article", out value) && value is byte[])
                            {
                                ret.result_article = System.Text.Encoding.UTF8.GetString((byte[])value);
                            }
                        }
                        catch(Exception ex)
                        {
                            DebugUtil.LogError("error:" + ex.Message);
                            DebugUtil.LogError(ex.StackTrace);
                            error = (uint)ResultCode.DATA_ERROR_LOCAL;
                            m_request.Request.SetErrorCode(error);
                        }
                    }
                }
                else
                {
                    DebugUtil.LogError("response is 0!!");
                    error = (uint)ResultCode.INTERNAL_SERVER_ERROR;
                    m_request.Request.SetErrorCode(error);
                }
            }
            if(m_useFiniteItemReserveForResetStageQuestTryCountCallback != null)
            {
                m_useFiniteItemReserveForResetStageQuestTryCountCallback(error, ret);
            }
        }

        /// <summary>
        /// Identifies this request to m_finishCallback once every handler has run.
        /// </summary>
        public int ID
        {
            get { return m_nID; }
            set { m_nID = value; }
        }
        /// <summary>
        /// Each overload appends the handler for the call and stores param under the call's numeric
        /// id. That same id later keys the reply section the handler reads, and handlers run in the
        /// order they were added.
        /// </summary>
        public void AddRequest(Communicate communicate, Dictionary<string, object> param)
        {
            CommunicateHandler handler = new CommunicateHandler();
            // getCommunicateHandler picks the parse method for this call; it ends up in the list
            // that communicateCallback walks.
            handler.communicateHandler = getCommunicateHandler(communicate);
            m_handlerList.Add(handler);

            m_communicateOrderedDictionay.Add((uint)communicate, param);
        }

        /// <summary>
        /// Same as the string-keyed overload; only the parameter shape differs, and it is stored as
        /// given for packing.
        /// </summary>
        public void AddRequest(Communicate communicate, Dictionary<uint, int> param)
        {
            CommunicateHandler handler = new CommunicateHandler();
            handler.communicateHandler = getCommunicateHandler(communicate);
            m_handlerList.Add(handler);

            m_communicateOrderedDictionay.Add((uint)communicate, param);
        }

        public void AddRequest(Communicate communicate, uint[] param)
        {
            CommunicateHandler handler = new CommunicateHandler();
            handler.communicateHandler = getCommunicateHandler(communicate);
            m_handlerList.Add(handler);

            m_communicateOrderedDictionay.Add((uint)communicate, param);
        }

        public void AddRequest(Communicate communicate, string[] param)
        {
            CommunicateHandler handler = new CommunicateHandler();
            handler.communicateHandler = getCommunicateHandler(communicate);
            m_handlerList.Add(handler);

            m_communicateOrderedDictionay.Add((uint)communicate, param);
        }

        public void AddRequest(Communicate communicate, Dictionary<string, object[]> param)
        {
            CommunicateHandler handler = new CommunicateHandler();
            handler.communicateHandler = getCommunicateHandler(communicate);
            m_handlerList.Add(handler);

            m_communicateOrderedDictionay.Add((uint)communicate, param);
        }

        public RequestData FinishCreateRequest(bool isReboot)
        {
            MsgPack.BoxingPacker packer = new MsgPack.BoxingPacker();
            // All added requests go into one MsgPack payload, so every AddRequest call must come
            // before this one.
            byte[] bytes = packer.Pack(m_communicateOrderedDictionay);

            // m_request is replaced here. It is the object that every handler later marks with
            // SetErrorCode.
            m_request = new RequestData(RequestData.TYPE.COMMUNICATE);
            // The request carries the packed bytes together with their length as its two
            // parameters.
            m_request.SetParam(new object[] { bytes, bytes.Length });
            m_request.SetCallback(new ReqCommunicate.CompCbFunc(communicateCallback));
            // Reboot is set only when true; a false argument leaves the request's own default in
            // place.
            if (isReboot)
            {
                m_request.Reboot = isReboot;
            }
            return m_request;
        }

        /// <summary>
        /// Registered by FinishCreateRequest as the request's completion callback. It receives one
        /// error and one reply for the whole batch.
        /// </summary>
        public void communicateCallback(uint error, ResCommunicateData res)
        {
            //コールバックを発行
            foreach (var handler in m_handlerList)
            {
                // Handlers run one after another, so a callback fired by an earlier handler runs
                // before later sections are parsed. m_finishCallback is reached only after the
                // last handler returns.
                handler.communicateHandler(error, res);
            }
            
            //自分は削除される
            m_finishCallback(m_nID);
        }
    }
}
