/*
 * Turns raw server responses into typed results for furniture entries, layout data with its action
 * lists, saved layout slots, save-slot unlock status and an idol support point notice. Each
 * handler gets an error code and a ResCommunicateData. When the error is 0 and the response table
 * is present, the handler looks up one fixed numeric key and casts the value to an array or a
 * dictionary. It passes that value through convertDictionaryKeyToString, copies the fields into a
 * new result object, and then hands the error and the result to a callback field. The matching
 * SetCallback overload fills that field, so it must be registered before the response arrives, or
 * the result is dropped. On failure the handlers also write the error code to m_request.Request,
 * which is shared by all of them.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using IxtaVel;

public partial class CommunicateManager
{
    private partial class CommunicateRequest
    {
        /// <summary>
        /// Fills a FurnitureInfoList from the array stored under key 4866 and passes it to
        /// m_getFurnitureListCallback together with the final error code. With a nonzero incoming
        /// error nothing is parsed, and the caller gets the empty list with that same code.
        /// </summary>
        private void getFurnitureListHandler( uint error, IxtaVel.ResCommunicateData res )
        {
            // The list is created before any check, so every path that reaches the callback passes
            // a non-null object; when nothing is parsed, nums and infos keep whatever the new list
            // starts with.
            IxtaVel.FurnitureInfoList furnitureInfoList = new IxtaVel.FurnitureInfoList();

            // Only a zero error leads to parsing; any other code goes through to the callback
            // unchanged, with no logging and no SetErrorCode call.
            if ( error == 0 )
            {
                // A null table takes the else branch below, which replaces the error with 57344
                // before the callback runs.
                if ( res.tbl != null )
                {
                    object tempObj = null;

                    // If key 4866 is absent, neither branch sets an error, so the callback gets 0
                    // and an untouched list, just as if the server had sent no entries.
                    if ( res.tbl.TryGetValue( 4866u, out tempObj ) )
                    {
                        // A failed cast or conversion anywhere in the loop jumps to the catch.
                        // Entries finished before the throw stay filled, while later slots of
                        // infos stay null.
                        try
                        {
                            object[] list = tempObj as object[];
                            // This return leaves the method before the callback at the bottom, so
                            // for a value that is not an object array the caller is never called
                            // back.
                            if( list == null )
                            {
                                DebugUtil.LogError("RestaurantWork: getFurnitureListHandler GET_FURNITURE_LIST is null.");
                                return;
                            }

                            // The lookups below use string keys such as "id", so they read from
                            // the array returned here rather than from the raw response entries.
                            list = convertDictionaryKeyToString(list);
                            // nums is the entry count of the converted array; with 0 entries the
                            // if below is skipped and infos is not allocated.
                            furnitureInfoList.nums = list.Length;

                            if( furnitureInfoList.nums > 0 ) {
                                furnitureInfoList.infos = new Restaurant.FurnitureInfo[furnitureInfoList.nums];

                                for( int i = 0; i < furnitureInfoList.nums; ++i )
                                {
                                    // Each slot gets a fresh FurnitureInfo before the type check,
                                    // so an entry that is not a dictionary still gives a default
                                    // object rather than a null slot.
                                    furnitureInfoList.infos[i] = new Restaurant.FurnitureInfo();

                                    Dictionary<object, object> furn = list[i] as Dictionary<object, object>;

                                    if( furn != null )
                                    {
                                        // Every key is optional. A missing key leaves that field
                                        // as the new FurnitureInfo holds it. The exceptions are
                                        // open_time, get_time and m_arnSupportParams, which are
                                        // set on both paths, and tex_id and model_id, which are
                                        // zeroed only when "data_id" is present.
                                        object val;

                                        // Convert.ToInt32 accepts any IConvertible value, so the
                                        // server may send the id as a smaller or larger integer
                                        // type, as long as it fits in 32 bits.
                                        if( furn.TryGetValue( "id", out val ) )
                                        {
                                            furnitureInfoList.infos[i].id = Convert.ToInt32( val );
                                        }
                                        if( furn.TryGetValue( "genre", out val ) )
                                        {
                                            // The integer is cast straight to the enum, and C#
                                            // keeps a number that has no named member as it is, so
                                            // the genre can hold values outside the declared list.
                                            furnitureInfoList.infos[i].genre = (Restaurant.FURNITURE_GENRE)(Convert.ToInt32( val ) );
                                        }
                                        if( furn.TryGetValue( "sub_genre", out val ) )
                                        {
                                            // Convert.ToByte throws OverflowException for values
                                            // outside 0 to 255, and that sends the whole list to
                                            // the catch block with error 20.
                                            furnitureInfoList.infos[i].sub_genre = Convert.ToByte( val );
                                        }
                                        if( furn.TryGetValue( "genre_param", out val ) )
                                        {
                                            furnitureInfoList.infos[i].genre_param = Convert.ToInt32( val );
                                        }
                                        // category is read here, before "lug" further down,
                                        // because the lug and cart_size branch compares against it
                                        // within the same entry.
                                        if( furn.TryGetValue( "category", out val ) )
                                        {
                                            furnitureInfoList.infos[i].category = (Restaurant.FURNITURE_CATEGORY)( Convert.ToInt32( val ) );
                                        }
                                        if( furn.TryGetValue( "sub_category", out val ) )
                                        {
                                            furnitureInfoList.infos[i].sub_category = Convert.ToByte( val );
                                        }
                                        if( furn.TryGetValue( "category_param", out val ) )
                                        {
                                            furnitureInfoList.infos[i].category_param = Convert.ToInt32( val );
                                        }
                                        // business uses the same unchecked enum cast as genre and
                                        // category.
                                        if( furn.TryGetValue( "business", out val ) )
                                        {
                                            furnitureInfoList.infos[i].business = (Restaurant.FURNITURE_BUSINESS_TYPE)( Convert.ToInt32( val ) );
                                        }
                                        if( furn.TryGetValue( "rich", out val ) )
                                        {
                                            furnitureInfoList.infos[i].rich = Convert.ToInt32( val );
                                        }
										if( furn.TryGetValue( "m_point", out val ) )
										{
											furnitureInfoList.infos[i].m_point = Convert.ToInt32( val );
										}
                                        // width, depth and height are bytes. For example, a depth
                                        // of 300 throws in Convert.ToByte instead of wrapping to
                                        // 44, and the response is then reported as error 20.
                                        if( furn.TryGetValue( "width", out val ) )
                                        {
                                            furnitureInfoList.infos[i].width = Convert.ToByte( val );
                                        }
                                        if( furn.TryGetValue( "depth", out val ) )
                                        {
                                            furnitureInfoList.infos[i].depth = Convert.ToByte( val );
                                        }
                                        if( furn.TryGetValue( "height", out val ) )
                                        {
                                            furnitureInfoList.infos[i].height = Convert.ToByte( val );
                                        }
                                        // Only an exact 1 counts as true: 1 gives true, while 0, 2
                                        // or -1 give false. overlap and new_flg below follow the
                                        // same rule.
                                        if( furn.TryGetValue( "rotate", out val ) )
                                        {
                                            int num = Convert.ToInt32( val );
                                            if( num == 1 )
                                            {
                                                furnitureInfoList.infos[i].rotate = true;
                                            }
                                            else
                                            {
                                                furnitureInfoList.infos[i].rotate = false;
                                            }
                                        }
                                        if( furn.TryGetValue( "overlap", out val ) )
                                        {
                                            int num = Convert.ToInt32( val );
                                            if( num == 1 )
                                            {
                                                furnitureInfoList.infos[i].overlap = true;
                                            }
                                            else
                                            {
                                                furnitureInfoList.infos[i].overlap = false;
                                            }
                                        }
                                        // One "lug" number feeds two fields, chosen by category.
                                        // The number 3 on a tapestry gives lug true and cart_size
                                        // 0. On a cart it gives lug false and cart_size 3. On any
                                        // other category it gives false and 0. A 0 on a tapestry
                                        // gives false.
                                        if( furn.TryGetValue( "lug", out val ) )
                                        {
                                            int num = Convert.ToInt32( val );
                                            if( num != 0
                                                && furnitureInfoList.infos[i].category == Restaurant.FURNITURE_CATEGORY.CATEGORY_TAPESTRY )
                                            {
                                                furnitureInfoList.infos[i].lug = true;
                                            }
                                            else
                                            {
                                                furnitureInfoList.infos[i].lug = false;
                                            }

                                            // cart_size is written only when "lug" is present;
                                            // without that key it keeps the default of the new
                                            // FurnitureInfo, whatever the category.
                                            if( furnitureInfoList.infos[i].category == Restaurant.FURNITURE_CATEGORY.CATEGORY_CART ) {
                                                furnitureInfoList.infos[i].cart_size = num;
                                            }
                                            else {
                                                furnitureInfoList.infos[i].cart_size = 0;
                                            }
                                        }
                                        if( furn.TryGetValue( "height_type", out val ) )
                                        {
                                            furnitureInfoList.infos[i].height_type = (Restaurant.FURNITURE_HEIGHT_TYPE)(Convert.ToInt32( val ) );
                                        }
                                        // display_type must be set before "data_id" is read,
                                        // because that branch picks its target field from it.
                                        if( furn.TryGetValue( "display_type", out val ) )
                                        {
                                            furnitureInfoList.infos[i].display_type = (Restaurant.FURNITURE_DISPLAY_TYPE)(Convert.ToInt32( val ) );
                                        }
                                        if( furn.TryGetValue( "shadow", out val ) )
                                        {
                                            furnitureInfoList.infos[i].shadow = Convert.ToByte( val );
                                        }
                                        // Both ids are zeroed first, and then at most one receives
                                        // the number. For example, 12 with a billboard display
                                        // gives tex_id 12 and model_id 0. With a model display it
                                        // gives model_id 12 and tex_id 0. With any other display
                                        // type both stay 0.
                                        if( furn.TryGetValue( "data_id", out val ) )
                                        {
                                            furnitureInfoList.infos[i].tex_id = 0;
                                            furnitureInfoList.infos[i].model_id = 0;
                                            int num = Convert.ToInt32( val );
                                            if( furnitureInfoList.infos[i].display_type == Restaurant.FURNITURE_DISPLAY_TYPE.DISPLAY_BILLBOARD )
                                            {
                                                furnitureInfoList.infos[i].tex_id = num;
                                            }
                                            else if( furnitureInfoList.infos[i].display_type == Restaurant.FURNITURE_DISPLAY_TYPE.DISPLAY_MODEL )
                                            {
                                                furnitureInfoList.infos[i].model_id = num;
                                            }

                                        }
                                        // limit_level and limit_quest are stored as plain
                                        // integers, with no range check here.
                                        if( furn.TryGetValue( "limit_level", out val ) )
                                        {
                                            furnitureInfoList.infos[i].limit_level = Convert.ToInt32( val );
                                        }
                                        if( furn.TryGetValue( "limit_quest", out val ) )
                                        {
                                            furnitureInfoList.infos[i].limit_quest = Convert.ToInt32( val );
                                        }
                                        if( furn.TryGetValue( "ui_tex_id", out val ) )
                                        {
                                            furnitureInfoList.infos[i].ui_tex_id = Convert.ToInt32( val );
                                        }
                                        // Unlike rotate, overlap and new_flg, only the lowest bit
                                        // matters here. For example, 5 (binary 101) gives true, 4
                                        // (100) gives false, and 3 gives true.
                                        if( furn.TryGetValue( "infinity", out val ) )
                                        {
                                            int num = Convert.ToInt32( val );
                                            if( (num & 0x01) > 0 )
                                            {
                                                furnitureInfoList.infos[i].infinity = true;
                                            }
                                            else
                                            {
                                                furnitureInfoList.infos[i].infinity = false;
                                            }
                                        }
                                        if( furn.TryGetValue( "new_flg", out val ) )
                                        {
                                            int num = Convert.ToInt32( val );
                                            if( num == 1 )
                                            {
                                                furnitureInfoList.infos[i].new_flg = true;
                                            }
                                            else
                                            {
                                                furnitureInfoList.infos[i].new_flg = false;
                                            }
                                        }
                                        // action_param is reset to null first, so an empty array
                                        // leaves it null rather than a zero-length array; each
                                        // element is cast to FURNITURE_ACTION_PARAM without
                                        // checking against the declared members.
                                        if( furn.TryGetValue( "action_param", out val ) )
                                        {
                                            furnitureInfoList.infos[i].action_param = null;
                                            object[] list2 = val as object[];
                                            if( list2.Length > 0 )
                                            {
                                                furnitureInfoList.infos[i].action_param = new Restaurant.FURNITURE_ACTION_PARAM[list2.Length];
                                                for( int h = 0; h < list2.Length; ++h )
                                                {
                                                    furnitureInfoList.infos[i].action_param[h] = (Restaurant.FURNITURE_ACTION_PARAM)Convert.ToInt32( list2[h] );
                                                }
                                            }
                                        }
                                        if( furn.TryGetValue( "action_kind", out val ) )
                                        {
                                            furnitureInfoList.infos[i].action_kind = (Restaurant.FURNITURE_ACTION_KIND)Convert.ToInt32( val );
                                        }
                                        if( furn.TryGetValue( "action_target_id", out val ) )
                                        {
                                            furnitureInfoList.infos[i].action_target_id = Convert.ToInt32( val );
                                        }
                                        // heroine_motion_num always equals the length of
                                        // heroine_motion_id. For an empty list both are 0 and
                                        // 0-length, not null.
                                        if( furn.TryGetValue( "heroine_motion_id", out val ) )
                                        {
                                            object[] list2 = val as object[];
                                            furnitureInfoList.infos[i].heroine_motion_num = list2.Length;
                                            furnitureInfoList.infos[i].heroine_motion_id = new int[furnitureInfoList.infos[i].heroine_motion_num];
                                            for( int h = 0; h < furnitureInfoList.infos[i].heroine_motion_num; ++h )
                                            {
                                                furnitureInfoList.infos[i].heroine_motion_id[h] = Convert.ToInt32( list2[h] );
                                            }
                                        }
                                        if( furn.TryGetValue( "exchange_type", out val ) )
                                        {
                                            furnitureInfoList.infos[i].exchange_type = (Restaurant.FURNITURE_EXCHANGE_TYPE)( Convert.ToInt32( val ) );
                                        }
                                        if( furn.TryGetValue( "exchange_rate", out val ) )
                                        {
                                            furnitureInfoList.infos[i].exchange_rate = Convert.ToInt32( val );
                                        }
                                        if( furn.TryGetValue( "idol_element", out val ) )
                                        {
                                            furnitureInfoList.infos[i].idol_element = Convert.ToInt32( val );
                                        }
                                        // A missing open_time or get_time is set to 0 explicitly,
                                        // so these two fields never keep a value from the default
                                        // object.
                                        if( furn.TryGetValue( "open_time", out val ) )
                                        {
                                            furnitureInfoList.infos[i].open_time = Convert.ToUInt32( val );
                                        }
                                        else
                                        {
                                            uint openTime = 0;
                                            furnitureInfoList.infos[i].open_time = openTime;
                                        }
                                        if( furn.TryGetValue( "get_time", out val ) )
                                        {
                                            furnitureInfoList.infos[i].get_time = Convert.ToUInt32( val );
                                        }
                                        else
                                        {
                                            uint getTime = 0;
                                            furnitureInfoList.infos[i].get_time = getTime;
                                        }
                                        // サポートパラメータを初期化
                                        furnitureInfoList.infos[i].m_arnSupportParams = new int[6];
                                        // The six-slot array is allocated above before this check,
                                        // so each loop runs six times. Only the first six entries
                                        // of "support_params" are read, and any extra entries are
                                        // ignored.
                                        if (furn.TryGetValue("support_params", out val))
                                        {
                                            object[] list2 = val as object[];
                                            // A "support_params" value that is not an object array
                                            // is handled like a missing key, and the slots end up
                                            // as six zeros.
                                            if (list2 != null)
                                            {
                                                for (int h = 0; h < furnitureInfoList.infos[i].m_arnSupportParams.Length; ++h)
                                                {
                                                    furnitureInfoList.infos[i].m_arnSupportParams[h] = Convert.ToInt32(list2[h]);
                                                }
                                            }
                                            else
                                            {
                                                for (int h = 0; h < furnitureInfoList.infos[i].m_arnSupportParams.Length; ++h)
                                                {
                                                    furnitureInfoList.infos[i].m_arnSupportParams[h] = 0;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            for (int h = 0; h < furnitureInfoList.infos[i].m_arnSupportParams.Length; ++h)
                                            {
                                                furnitureInfoList.infos[i].m_arnSupportParams[h] = 0;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch ( System.Exception e )
                        {
                            // The message and the stack trace are logged. The error then becomes
                            // 20 and is recorded on the request, and the callback below still runs
                            // with the partly filled list.
                            DebugUtil.LogError( "error:" + e.Message );
                            DebugUtil.LogError( e.StackTrace );
                            error = 20u;
                            m_request.Request.SetErrorCode(error);
                        }
                    }
                }
                else
                {
                    // 57344 is written both to the local error passed to the callback and to the
                    // request, so both see the same code.
                    DebugUtil.LogError( "response is 0!!" );
                    error = 57344u;
                    m_request.Request.SetErrorCode(error);
                }
            }

            // With no callback registered, the parsed list is discarded once the method returns.
            if( m_getFurnitureListCallback != null )
            {
                m_getFurnitureListCallback( error, furnitureInfoList );
            }
        }
        /// <summary>
        /// The SetCallback overloads are chosen by delegate type. This one stores the receiver used
        /// at the end of getLayoutDataHandler and replaces any earlier one.
        /// </summary>
        public void SetCallback( GetLayoutDataCallback callback )
        {
            m_getLayoutDataCallback = callback;
        }
        /// <summary>
        /// Parses the dictionary under key 4867 into a ResGetLayoutData. It holds the layout bytes
        /// cut to the declared size, a stage id, and action control data made of a data list and an
        /// info list.
        /// </summary>
        private void getLayoutDataHandler( uint error, IxtaVel.ResCommunicateData res )
        {
            // It is created before the checks, so even an error path passes a non-null
            // ResGetLayoutData.
            IxtaVel.ResGetLayoutData info = new IxtaVel.ResGetLayoutData();

            if( error == 0 )
            {
                if( res.tbl != null )
                {
                    object tempObj = null;

                    if( res.tbl.TryGetValue( 4867u, out tempObj ) )
                    {
                        try
                        {
                            Dictionary<object, object> data = tempObj as Dictionary<object, object>;
                            // A value that is not a dictionary ends the method here, before the
                            // callback, so the caller is not notified.
                            if( data == null )
                            {
                                DebugUtil.LogError("CommunicateManager: getLayoutDataHandler GET_LAYOUT_DATA is null.");
                                return;
                            }

                            // The keys read below are strings, so the lookups use the dictionary
                            // returned by this call.
                            data = convertDictionaryKeyToString(data);
                            object val;
                            // "size" is read before "layout" because it sets both the length of
                            // the new array and the number of bytes copied.
                            if( data.TryGetValue( "size", out val ) )
                            {
                                info.size = Convert.ToInt32( val );
                            }
                            // Exactly info.size bytes are copied from the received array. A size
                            // of 4 with a 10-byte array keeps the first 4 bytes. A size larger
                            // than the array makes Array.Copy throw, and the handler reports error
                            // 20.
                            if( data.TryGetValue( "layout", out val ) )
                            {
                                byte[] layout = val as byte[];
                                info.layout = new byte[info.size];
                                Array.Copy( layout, info.layout, info.size );
                            }
                            // Set to 0 before the lookup, so a missing "stage_id" reads as 0
                            // rather than any earlier value.
                            info.stage_id = 0;
                            if( data.TryGetValue( "stage_id", out val ) )
                            {
                                info.stage_id = Convert.ToUInt32( val );
                            }

                            // Once parsing gets here, action_data is never null: an absent or
                            // non-dictionary "action_data" leaves both lists as a new
                            // ActionCtrlData sets them up.
                            info.action_data = new Restaurant.ActionCtrlData();

                            object actionData;
                            if( data.TryGetValue( "action_data", out actionData ) )
                            {
                                Dictionary<object, object> ad = actionData as Dictionary<object, object>;
                                if( ad != null )
                                {
                                    object adVal;
                                    // Entries of "data_list" that are not dictionaries are
                                    // skipped. Each remaining entry becomes one ActionData, added
                                    // in the order received.
                                    if( ad.TryGetValue( "data_list", out adVal ) )
                                    {
                                        object[] dlVal = adVal as object[];
                                        foreach( object v in dlVal )
                                        {
                                            Dictionary<object, object> action = v as Dictionary<object, object>;
                                            if( action != null )
                                            {
                                                Restaurant.ActionData aData = new Restaurant.ActionData();
                                                if( action.TryGetValue( "action_id", out val ) )
                                                {
                                                    aData.action_id = Convert.ToInt32( val );
                                                }

                                                if( action.TryGetValue( "bin", out val ) )
                                                {
                                                    byte[] bin = val as byte[];
                                                    // A new array is allocated and filled with
                                                    // Array.Copy, so aData.bin holds its own copy of the
                                                    // bytes rather than the array held in the response
                                                    // table.
                                                    aData.bin = new byte[bin.Length];
                                                    Array.Copy( bin, aData.bin, bin.Length );
                                                }

                                                info.action_data.dataList.Add( aData );
                                            }
                                        }

                                    }
                                    // Each "info_list" entry is appended in received order, so
                                    // index k of infoList matches the k-th entry the server sent.
                                    if( ad.TryGetValue( "info_list", out adVal ) )
                                    {
                                        object[] dlVal = adVal as object[];
                                        foreach( object v in dlVal )
                                        {
                                            Dictionary<object, object> list = v as Dictionary<object, object>;
                                            Restaurant.ActionInfo aInfo = new Restaurant.ActionInfo();

                                            if( list.TryGetValue( "id", out val ) )
                                            {
                                                aInfo.id = Convert.ToInt32( val );
                                            }
                                            if( list.TryGetValue( "type", out val ) )
                                            {
                                                // The action type is cast to ACTION_TYPE without
                                                // checking that the number names a member.
                                                aInfo.type = (Restaurant.ACTION_TYPE)Convert.ToInt32( val );
                                            }
                                            if( list.TryGetValue( "target", out val ) )
                                            {
                                                aInfo.target = Convert.ToInt32( val );
                                            }
                                            if( list.TryGetValue( "priority", out val ) )
                                            {
                                                aInfo.priority = Convert.ToInt32( val );
                                            }
                                            if( list.TryGetValue( "action_id", out val ) )
                                            {
                                                aInfo.action_id = Convert.ToInt32( val );
                                            }
                                            // ctrl_flg and weight go through Convert.ToUInt32,
                                            // which throws OverflowException on a negative value
                                            // and so reports the response as error 20.
                                            if( list.TryGetValue( "ctrl_flg", out val ) )
                                            {
                                                aInfo.ctrl_flg = Convert.ToUInt32( val );
                                            }
                                            if( list.TryGetValue( "weight", out val ) )
                                            {
                                                aInfo.weight = Convert.ToUInt32( val );
                                            }
                                            if( list.TryGetValue( "core", out val ) )
                                            {
                                                aInfo.core = Convert.ToInt32( val );
                                            }

                                            // Fields whose keys are missing keep the ActionInfo
                                            // defaults, and the entry is added anyway.
                                            info.action_data.infoList.Add( aInfo );
                                        }
                                    }
                                }
                            }


                        }
                        catch( System.Exception e )
                        {
                            // Lists filled before the exception stay in info, so the callback can
                            // receive partial action data together with error 20.
                            DebugUtil.LogError( "error:" + e.Message );
                            DebugUtil.LogError( e.StackTrace );
                            error = 20u;
                            m_request.Request.SetErrorCode(error);
                        }
                    }
                }
                else
                {
                    // A null table becomes error 57344, as in the other handlers, and the layout
                    // result stays as it was created.
                    DebugUtil.LogError( "response is 0!!" );
                    error = 57344u;
                    m_request.Request.SetErrorCode(error);
                }
            }

            // The callback gets the same info object the handler filled; the handler keeps no
            // reference to it after returning.
            if( m_getLayoutDataCallback != null )
            {
                m_getLayoutDataCallback( error, info );
            }
        }
        /// <summary>
        /// This overload stores the receiver for putLayoutDataHandler; the next call with this
        /// delegate type replaces it.
        /// </summary>
        public void SetCallback( PutLayoutDataCallback callback )
        {
            m_putLayoutDataCallback = callback;
        }
        /// <summary>
        /// Reads the reply under key 4868. It copies only "action_data", with no size, layout or
        /// stage id, into a ResPutLayoutData and passes that object to the callback.
        /// </summary>
        private void putLayoutDataHandler( uint error, IxtaVel.ResCommunicateData res )
        {
            IxtaVel.ResPutLayoutData info = new IxtaVel.ResPutLayoutData();

            if( error == 0 )
            {
                if( res.tbl != null )
                {
                    object tempObj = null;

                    if( res.tbl.TryGetValue( 4868u, out tempObj ) )
                    {
                        try
                        {
                            Dictionary<object, object> data = tempObj as Dictionary<object, object>;
                            // This return skips the callback, as in the other handlers, when the
                            // entry is not a dictionary.
                            if( data == null )
                            {
                                DebugUtil.LogError("CommunicateManager: putLayoutDataHandler PUT_LAYOUT_DATA is null.");
                                return;
                            }

                            data = convertDictionaryKeyToString(data);
                            object val;
                            // Created before the "action_data" lookup, so a reply without action
                            // data still gives empty lists rather than null.
                            info.action_data = new Restaurant.ActionCtrlData();

                            object actionData;
                            if( data.TryGetValue( "action_data", out actionData ) )
                            {
                                Dictionary<object, object> ad = actionData as Dictionary<object, object>;
                                if( ad != null )
                                {
                                    object adVal;
                                    // "data_list" is read as in getLayoutDataHandler:
                                    // non-dictionary entries are dropped, and each "bin" is copied
                                    // into a new array.
                                    if( ad.TryGetValue( "data_list", out adVal ) )
                                    {
                                        object[] dlVal = adVal as object[];
                                        foreach( object v in dlVal )
                                        {
                                            Dictionary<object, object> action = v as Dictionary<object, object>;
                                            if( action != null )
                                            {
                                                Restaurant.ActionData aData = new Restaurant.ActionData();
                                                if( action.TryGetValue( "action_id", out val ) )
                                                {
                                                    aData.action_id = Convert.ToInt32( val );
                                                }

                                                if( action.TryGetValue( "bin", out val ) )
                                                {
                                                    byte[] bin = val as byte[];
                                                    aData.bin = new byte[bin.Length];
                                                    Array.Copy( bin, aData.bin, bin.Length );
                                                }

                                                info.action_data.dataList.Add( aData );
                                            }
                                        }
                                    }
                                    if( ad.TryGetValue( "info_list", out adVal ) )
                                    {
                                        object[] dlVal = adVal as object[];
                                        foreach( object v in dlVal )
                                        {
                                            Dictionary<object, object> list = v as Dictionary<object, object>;
                                            // In this handler an "info_list" entry that is not a
                                            // dictionary is skipped instead of being read.
                                            if( list != null )
                                            {
                                                Restaurant.ActionInfo aInfo = new Restaurant.ActionInfo();
                                                if( list.TryGetValue( "id", out val ) )
                                                {
                                                    aInfo.id = Convert.ToInt32( val );
                                                }
                                                if( list.TryGetValue( "type", out val ) )
                                                {
                                                    aInfo.type = (Restaurant.ACTION_TYPE)Convert.ToInt32( val );
                                                }
                                                if( list.TryGetValue( "target", out val ) )
                                                {
                                                    aInfo.target = Convert.ToInt32( val );
                                                }
                                                if( list.TryGetValue( "priority", out val ) )
                                                {
                                                    aInfo.priority = Convert.ToInt32( val );
                                                }
                                                if( list.TryGetValue( "action_id", out val ) )
                                                {
                                                    aInfo.action_id = Convert.ToInt32( val );
                                                }
                                                if( list.TryGetValue( "ctrl_flg", out val ) )
                                                {
                                                    aInfo.ctrl_flg = Convert.ToUInt32( val );
                                                }
                                                if( list.TryGetValue( "weight", out val ) )
                                                {
                                                    aInfo.weight = Convert.ToUInt32( val );
                                                }
                                                if( list.TryGetValue( "core", out val ) )
                                                {
                                                    aInfo.core = Convert.ToInt32( val );
                                                }

                                                info.action_data.infoList.Add( aInfo );
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch( System.Exception e )
                        {
                            DebugUtil.LogError( "error:" + e.Message );
                            DebugUtil.LogError( e.StackTrace );
                            // After an exception the error becomes 20 and is stored on the
                            // request, while the partly built action lists still go to the
                            // callback.
                            error = 20u;
                            m_request.Request.SetErrorCode(error);
                        }
                    }
                }
                else
                {
                    DebugUtil.LogError( "response is 0!!" );
                    error = 57344u;
                    m_request.Request.SetErrorCode(error);
                }
            }

            // The callback gets error 0 with empty lists when the table lacks key 4868.
            if( m_putLayoutDataCallback != null )
            {
                m_putLayoutDataCallback( error, info );
            }
        }
        /// <summary>
        /// Stores the receiver for the saved-layout list; the handler below calls it when it
        /// reaches its last step.
        /// </summary>
        public void SetCallback(GetLayoutDataSaveLoadCallback callback)
        {
            m_getLayoutDataSaveLoadCallback = callback;
        }
        /// <summary>
        /// Reads key 4870 into slot arrays that share one index: a presence flag, a name and a
        /// ResGetLayoutData per slot, plus the user's use count. Each array is
        /// COMMUNICATE_RING_BUFFER_SIZE long.
        /// </summary>
        private void getLayoutDataSaveLoadHandler(uint error, IxtaVel.ResCommunicateData res)
        {
            IxtaVel.ResGetLayoutDataSaveLoad info = new IxtaVel.ResGetLayoutDataSaveLoad();

            if (error == 0)
            {
                if (res.tbl != null)
                {
                    object tempObj = null;

                    if (res.tbl.TryGetValue(4870u, out tempObj))
                    {
                        try
                        {
                            Dictionary<object, object> data = tempObj as Dictionary<object, object>;
                            if (data == null)
                            {
                                DebugUtil.LogError("CommunicateManager: getLayoutDataHandler GET_LAYOUT_DATA_SAVE_LOAD is null.");
                                return;
                            }

                            data = convertDictionaryKeyToString(data);

                            // Slot i of "layout_data_list" fills isLayoutData[i], layoutName[i]
                            // and layoutData[i] together. Slots past the end of the received list
                            // keep false, null and null.
                            info.isLayoutData = new bool[COMMUNICATE_RING_BUFFER_SIZE];
                            info.layoutName = new string[COMMUNICATE_RING_BUFFER_SIZE];
                            info.layoutData = new IxtaVel.ResGetLayoutData[COMMUNICATE_RING_BUFFER_SIZE];

                            object val;

                            if (data.TryGetValue("layout_user_use_num", out val))
                            {
                                int temp = (int)Convert.ToInt32(val);
                                if (temp > COMMUNICATE_RING_BUFFER_SIZE)
                                {
                                    temp = COMMUNICATE_RING_BUFFER_SIZE;
                                }
                                if (temp < 0)
                                {
                                    temp = 0;
                                }
                                info.iLayoutUserUseNum = (int)Convert.ToInt32(val);
                            }

                            if (data.TryGetValue("layout_data_list", out val))
                            {
                                object[] layoutDataList = val as object[];
                                // Each received entry gets its ResGetLayoutData before its flag is
                                // checked, so even an empty slot has a non-null layoutData[i].
                                for (int i = 0; i < layoutDataList.Length; i++)
                                {
                                    info.layoutData[i] = new IxtaVel.ResGetLayoutData();

                                    Dictionary<object, object> layout = layoutDataList[i] as Dictionary<object, object>;

                                    // An "is_layout_data" of 0 marks the slot empty and skips the
                                    // rest of the entry. A missing key leaves the flag false but
                                    // still reads the name, size, layout and stage id. For
                                    // example, {is_layout_data:1, size:8} gives true and an 8-byte
                                    // layout, while {is_layout_data:0} gives false and nothing
                                    // else.
                                    if (layout.TryGetValue("is_layout_data", out val))
                                    {
                                        int num = (int)Convert.ToInt32(val);
                                        if (num == 0)
                                        {
                                            info.isLayoutData[i] = false;
                                            continue;    
                                        }
                                        info.isLayoutData[i] = true;
                                    }

                                    // The name arrives as bytes and is decoded as UTF-8; a value
                                    // that is not a byte array leaves layoutName[i] null.
                                    if (layout.TryGetValue("layout_name", out val))
                                    {
                                        byte[] temp = val as byte[];
                                        if (temp != null)
                                        {
                                            info.layoutName[i] = System.Text.Encoding.UTF8.GetString(temp);
                                        }
                                    }
                                    
                                    if (layout.TryGetValue("size", out val))
                                    {
                                        info.layoutData[i].size = Convert.ToInt32(val);
                                    }

                                    // This follows the same rule as getLayoutDataHandler: "size"
                                    // must come first, and only that many bytes are copied.
                                    if (layout.TryGetValue("layout", out val))
                                    {
                                        byte[] temp = val as byte[];
                                        info.layoutData[i].layout = new byte[info.layoutData[i].size];
                                        Array.Copy(temp, info.layoutData[i].layout, info.layoutData[i].size);
                                    }

                                    // Set to 0 before the lookup, so a missing "stage_id" reads as
                                    // 0.
                                    info.layoutData[i].stage_id = 0;
                                    if (layout.TryGetValue("stage_id", out val))
                                    {
                                        info.layoutData[i].stage_id = Convert.ToUInt32(val);
                                    }
                                }
                            }
                        }
                        catch (System.Exception e)
                        {
                            DebugUtil.LogError("error:" + e.Message);
                            DebugUtil.LogError(e.StackTrace);
                            // As elsewhere, a thrown exception turns into error 20. The slot
                            // arrays keep whatever was filled before the failure.
                            error = 20u;
                            m_request.Request.SetErrorCode(error);
                        }
                    }
                }
                else
                {
                    DebugUtil.LogError("response is 0!!");
                    error = 57344u;
                    m_request.Request.SetErrorCode(error);
                }
            }

            // The callback gets info even when parsing stopped early, so a receiver should check
            // error before trusting the slot arrays.
            if (m_getLayoutDataSaveLoadCallback != null)
            {
                m_getLayoutDataSaveLoadCallback(error, info);
            }
        }
        /// <summary>
        /// Stores the receiver for putLayoutDataSaveLoadHandler and replaces any earlier one.
        /// </summary>
        public void SetCallback(PutLayoutDataSaveLoadCallback callback)
        {
            m_putLayoutDataSaveLoadCallback = callback;
        }
        /// <summary>
        /// Reads key 4871 and fills a ResPutLayoutDataSaveLoad with the action data only, by the
        /// same rules as putLayoutDataHandler.
        /// </summary>
        private void putLayoutDataSaveLoadHandler(uint error, IxtaVel.ResCommunicateData res)
        {
            IxtaVel.ResPutLayoutDataSaveLoad info = new IxtaVel.ResPutLayoutDataSaveLoad();

            if (error == 0)
            {
                if (res.tbl != null)
                {
                    object tempObj = null;

                    if (res.tbl.TryGetValue(4871u, out tempObj))
                    {
                        try
                        {
                            Dictionary<object, object> data = tempObj as Dictionary<object, object>;
                            // A value that is not a dictionary returns here without invoking the
                            // callback.
                            if (data == null)
                            {
                                DebugUtil.LogError("CommunicateManager: putLayoutDataHandler PUT_LAYOUT_DATA is null.");
                                return;
                            }

                            data = convertDictionaryKeyToString(data);
                            object val;
                            // Created before the lookup, so an absent "action_data" gives empty
                            // lists rather than null.
                            info.action_data = new Restaurant.ActionCtrlData();

                            object actionData;
                            if (data.TryGetValue("action_data", out actionData))
                            {
                                Dictionary<object, object> ad = actionData as Dictionary<object, object>;
                                if (ad != null)
                                {
                                    object adVal;
                                    if (ad.TryGetValue("data_list", out adVal))
                                    {
                                        object[] dlVal = adVal as object[];
                                        // Non-dictionary "data_list" entries are skipped, and the
                                        // kept ones copy their "bin" bytes into new arrays.
                                        foreach (object v in dlVal)
                                        {
                                            Dictionary<object, object> action = v as Dictionary<object, object>;
                                            if (action != null)
                                            {
                                                Restaurant.ActionData aData = new Restaurant.ActionData();
                                                if (action.TryGetValue("action_id", out val))
                                                {
                                                    aData.action_id = Convert.ToInt32(val);
                                                }

                                                if (action.TryGetValue("bin", out val))
                                                {
                                                    byte[] bin = val as byte[];
                                                    aData.bin = new byte[bin.Length];
                                                    Array.Copy(bin, aData.bin, bin.Length);
                                                }

                                                info.action_data.dataList.Add(aData);
                                            }
                                        }
                                    }
                                    if (ad.TryGetValue("info_list", out adVal))
                                    {
                                        object[] dlVal = adVal as object[];
                                        foreach (object v in dlVal)
                                        {
                                            Dictionary<object, object> list = v as Dictionary<object, object>;
                                            // Non-dictionary "info_list" entries are skipped; the
                                            // others are appended in received order.
                                            if (list != null)
                                            {
                                                Restaurant.ActionInfo aInfo = new Restaurant.ActionInfo();
                                                if (list.TryGetValue("id", out val))
                                                {
                                                    aInfo.id = Convert.ToInt32(val);
                                                }
                                                if (list.TryGetValue("type", out val))
                                                {
                                                    aInfo.type = (Restaurant.ACTION_TYPE)Convert.ToInt32(val);
                                                }
                                                if (list.TryGetValue("target", out val))
                                                {
                                                    aInfo.target = Convert.ToInt32(val);
                                                }
                                                if (list.TryGetValue("priority", out val))
                                                {
                                                    aInfo.priority = Convert.ToInt32(val);
                                                }
                                                if (list.TryGetValue("action_id", out val))
                                                {
                                                    aInfo.action_id = Convert.ToInt32(val);
                                                }
                                                if (list.TryGetValue("ctrl_flg", out val))
                                                {
                                                    aInfo.ctrl_flg = Convert.ToUInt32(val);
                                                }
                                                if (list.TryGetValue("weight", out val))
                                                {
                                                    aInfo.weight = Convert.ToUInt32(val);
                                                }
                                                if (list.TryGetValue("core", out val))
                                                {
                                                    aInfo.core = Convert.ToInt32(val);
                                                }

                                                info.action_data.infoList.Add(aInfo);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch (System.Exception e)
                        {
                            DebugUtil.LogError("error:" + e.Message);
                            DebugUtil.LogError(e.StackTrace);
                            // After an exception the error becomes 20 and is written to the
                            // request before the callback runs.
                            error = 20u;
                            m_request.Request.SetErrorCode(error);
                        }
                    }
                }
                else
                {
                    DebugUtil.LogError("response is 0!!");
                    error = 57344u;
                    m_request.Request.SetErrorCode(error);
                }
            }

            // No callback means the parsed action data is discarded.
            if (m_putLayoutDataSaveLoadCallback != null)
            {
                m_putLayoutDataSaveLoadCallback(error, info);
            }
        }

        /// <summary>
        /// コールバックを設定.
        /// </summary>
        /// <param name="callback">コールバック.</param>
        public void SetCallback( ReserveUnlockLayoutSaveSlotCallback callback )
        {
            // The stored delegate is called at the end of reserveUnlockLayoutSaveSlotHandler;
            // setting it again replaces it.
            m_reserveUnlockLayoutSaveSlotCallback = callback;
        }

        /// <summary>
        /// 解放予約リクエストのハンドラ
        /// </summary>
        private void reserveUnlockLayoutSaveSlotHandler( uint error, IxtaVel.ResCommunicateData res )
        {
            // Created first, so every path that reaches the callback passes a non-null result,
            // even when the error is nonzero.
            Restaurant.LayoutEdit.ReserveUnlockLayoutSaveSlotResult result = new Restaurant.LayoutEdit.ReserveUnlockLayoutSaveSlotResult();

            if ( error == 0 )
            {
                if ( res.tbl != null )
                {
                    object tempObj = null;

                    // The reply sits under key 4872; if it is absent, the callback gets 0 and a
                    // result left as it was created.
                    if ( res.tbl.TryGetValue( 4872u, out tempObj ) )
                    {
                        try
                        {
                            Dictionary<object, object> data = tempObj as Dictionary<object, object>;
                            // This return skips the callback when the entry is not a dictionary.
                            if ( data == null )
                            {
                                DebugUtil.LogError( "CommunicateManager: reserveUnlockLayoutSaveSlotHandler RESERVE_UNLOCK_LAYOUT_SAVE_SLOT is null." );
                                return;
                            }

                            data = convertDictionaryKeyToString( data );
                            object val;

                            // The status number is cast to UnlockLayoutSaveSlotStatus without a
                            // range check; a missing key leaves m_eStats at its default.
                            if ( data.TryGetValue( "status", out val ) )
                            {
                                result.m_eStats = ( Restaurant.LayoutEdit.UnlockLayoutSaveSlotStatus )Convert.ToInt32( val );
                            }

                            // The article text arrives as bytes and is decoded as UTF-8; if it is
                            // not a byte array, m_article is left unset.
                            if ( data.TryGetValue( "article", out val ) )
                            {
                                byte[] temp = val as byte[];
                                if ( temp != null )
                                {
                                    result.m_article = System.Text.Encoding.UTF8.GetString( temp );
                                }
                            }
                        }
                        catch ( System.Exception e )
                        {
                            DebugUtil.LogError( "error:" + e.Message );
                            DebugUtil.LogError( e.StackTrace );
                            // After an exception the error becomes 20 and is recorded on the
                            // request; any status already read stays in the result.
                            error = 20u;
                            m_request.Request.SetErrorCode( error );
                        }
                    }
                }
                else
                {
                    DebugUtil.LogError( "response is 0!!" );
                    error = 57344u;
                    // A null table turns into error 57344 for both the callback and the request.
                    m_request.Request.SetErrorCode( error );
                }
            }

            if ( m_reserveUnlockLayoutSaveSlotCallback != null )
            {
                m_reserveUnlockLayoutSaveSlotCallback( error, result );
            }
        }

        /// <summary>
        /// コールバックを設定.
        /// </summary>
        /// <param name="callback">コールバック.</param>
        public void SetCallback( ConfirmUnlockLayoutSaveSlotCallback callback )
        {
            // Stores the receiver for confirmUnlockLayoutSaveSlotHandler and replaces any earlier
            // one.
            m_confirmUnlockLayoutSaveSlotCallback = callback;
        }

        /// <summary>
        /// 解放確認リクエストのハンドラ
        /// </summary>
        private void confirmUnlockLayoutSaveSlotHandler( uint error, IxtaVel.ResCommunicateData res )
        {
            // Parsed from key 4873 with the same steps as the reserve handler: a status cast to
            // UnlockLayoutSaveSlotStatus and an article decoded from UTF-8 bytes.
            Restaurant.LayoutEdit.ConfirmUnlockLayoutSaveSlotResult result = new Restaurant.LayoutEdit.ConfirmUnlockLayoutSaveSlotResult();
								
            if ( error == 0 )
            {
                if ( res.tbl != null )
                {
                    object tempObj = null;

                    if ( res.tbl.TryGetValue( 4873u, out tempObj ) )
                    {
                        try
                        {
                            Dictionary<object, object> data = tempObj as Dictionary<object, object>;
                            // A value that is not a dictionary returns before the callback, so the
                            // caller is not notified.
                            if ( data == null )
                            {
                                DebugUtil.LogError( "CommunicateManager: confirmUnlockLayoutSaveSlotHandler CONFIRM_UNLOCK_LAYOUT_SAVE_SLOT is null." );
                                return;
                            }

                            data = convertDictionaryKeyToString( data );
                            object val;

                            // A missing "status" leaves m_eStats as the new result holds it.
                            if ( data.TryGetValue( "status", out val ) )
                            {
                                result.m_eStats = ( Restaurant.LayoutEdit.UnlockLayoutSaveSlotStatus )Convert.ToInt32( val );
                            }

                            // The decoding uses UTF-8, matching the reserve handler and the layout
                            // names.
                            if ( data.TryGetValue( "article", out val ) )
                            {
                                byte[] temp = val as byte[];
                                if ( temp != null )
                                {
                                    result.m_article = System.Text.Encoding.UTF8.GetString( temp );
                                }
                            }
                        }
                        catch ( System.Exception e )
                        {
                            DebugUtil.LogError( "error:" + e.Message );
                            DebugUtil.LogError( e.StackTrace );
                            // The error becomes 20 on an exception, and the result still goes to
                            // the callback.
                            error = 20u;
                            m_request.Request.SetErrorCode( error );
                        }
                    }
                }
                else
                {
                    DebugUtil.LogError( "response is 0!!" );
					// 57344 is used when the table is null, as in every other handler here.
					error = 57344u;
					m_request.Request.SetErrorCode( error );
                }
            }

            // A callback that is not registered means the confirm result is dropped.
            if ( m_confirmUnlockLayoutSaveSlotCallback != null )
            {
                m_confirmUnlockLayoutSaveSlotCallback( error, result );
            }			
        }

        /// <summary>
        /// コールバックを設定.
        /// </summary>
        /// <param name="callback">コールバック.</param>
        public void SetCallback( NotifyIdolSupportPointCallback callback )
        {
			// Stores the receiver for notifyIdolSupportPointHandler; only one receiver is kept at
			// a time.
			m_notifyIdolSupportPointCallback = callback;
		}

        /// <summary>
        /// アイドルサポートポイント通知リクエストのハンドラ
        /// </summary>
        private void notifyIdolSupportPointHandler( uint error, IxtaVel.ResCommunicateData res )
        {
            // The handler does not read res, so no table check, error rewrite or SetErrorCode call
            // happens here; the callback gets the incoming error code unchanged.
            if ( m_notifyIdolSupportPointCallback != null )
            {
                m_notifyIdolSupportPointCallback( error );
            }
        }

        /// <summary>
        /// Stores the receiver for stage quest list results in m_getStageQuestListCallback and
        /// replaces any earlier one.
        /// </summary>
        public void SetCallback( GetStageQuestListCallback callback )
        {
            m_getStageQuestListCallback = callback;
        }
    }
}
