/*
 * Turns three stage-related server replies into typed results for their callbacks. Each handler
 * creates its result object first. Only when the incoming error is 0 and the reply has a table
 * does it read the payload under its own numeric key, convert that dictionary's keys to strings
 * and copy each known field with Convert. An exception anywhere in that parsing is logged and
 * becomes error 20, and a missing table becomes 57344; both codes also go to
 * m_request.Request.SetErrorCode. Whatever happened, the handler then calls its stored callback,
 * if one is set, with the final error and the result.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using IxtaVel;

public partial class CommunicateManager
{
    /// <summary> 
    /// リクエストデータ
    /// </summary>
    private partial class CommunicateRequest
    {
        #region GET_STAGE_QUEST_LIST
        /// <summary>
		/// ステージクエスト一覧取得通信のハンドラー
        /// </summary>
		private void getStageQuestListHandler( uint error, ResCommunicateData res )
        {
			// resData is created before any checks, so the callback always receives a non-null
			// object, even on error.
			ResStageQuestList resData = new ResStageQuestList();
            // A nonzero error from the exchange skips all parsing and reaches the callback
            // unchanged, together with the freshly constructed resData.
            if (error == 0)
            {
                // Only res.tbl is tested, so when error is 0 the res object itself must not be
                // null.
                if (res.tbl != null)//レスポンスの保持変数がnullじゃない
                {
                    // If the table lacks key 8448, nothing is parsed and the callback gets error 0
                    // with an unfilled result, which the error code alone cannot tell apart from a
                    // list of zero quests.
                    object obj = null;
                    //辞書データから、指定されたキーに関連付けられている値を取得し、その値を指定したobjにセット
                    if (res.tbl.TryGetValue(8448u, out obj))
                    {
                        // One try covers the whole payload, so the first failing conversion
                        // abandons every later field and entry, while the values already written
                        // stay in resData.
                        try
                        {
                            // The as-cast gives null rather than throwing for any other type,
                            // which is why an explicit null check follows it.
                            Dictionary<object, object> data = obj as Dictionary<object, object>;//その値をDictionary型に型変換してるっぽい
                            if( null == data ) {
                                // When the value under the key is not a dictionary, this logs and
                                // throws, so the reply ends as error 20 and the callback still runs.
                                DebugUtil.LogError( "CommunicateManager: getStageQuestListHandler GET_STAGE_QUEST_LIST is null." );
                                throw new InvalidCastException( "GET_STAGE_QUEST_LIST is not a dictionary." );
                            }

                            // Later lookups use string keys, so the keys must be converted first.
                            // Without this, TryGetValue with "nums" would miss the object-typed
                            // keys.
                            data = convertDictionaryKeyToString( data );

                            // subobj is shared by every lookup in this method, nested reward loops
                            // included; each value is used right after its own TryGetValue, before
                            // the next lookup overwrites it.
                            object subobj;

                            // nums is read before the entries because it both decides whether any
                            // are read and sizes the array; without the key, nums keeps its
                            // default and no entries are read.
                            if( data.TryGetValue( "nums", out subobj ) ) {
                                // Convert.ToInt32 accepts any boxed numeric type or numeric string
                                // and rounds a double to the nearest integer, ties to even. A null
                                // value gives 0, and a value outside int range throws, ending as
                                // error 20.
                                resData.nums = Convert.ToInt32( subobj );
                            }

                            // Entries are read only when the count is positive. A missing or zero
                            // "nums" leaves resData.data null rather than an empty array.
                            if ( resData.nums > 0 ) {
                                // With a positive nums but no "data" key, data stays null even
                                // though nums reports quests, so readers should check data itself
                                // before indexing.
                                if ( data.TryGetValue( "data", out subobj ) ) {
                                    object[] array = subobj as object[];

                                    // The array size comes from "nums", not from the length of the
                                    // server array. If "data" holds fewer items, array[i] throws
                                    // and the parse ends as error 20. If the array is missing or
                                    // not an object[], array is null and the first access throws.
                                    resData.data = new Stage.StageQuestInfo[ resData.nums ];

                                    // Only nums entries are read, in the server's order. With nums
                                    // 2 and a three-item array, array[0] and array[1] fill data[0]
                                    // and data[1], and the third item is ignored.
                                    for( int i = 0; i < resData.nums; i++ ) {
                                        // An entry that is not a dictionary leaves a null slot in
                                        // resData.data, so consumers must allow for null elements.
                                        Dictionary<object, object> subdata = array[ i ] as Dictionary<object, object>;
                                        // For example, entries {dictionary, 5, dictionary} give
                                        // data[0] and data[2] new objects and leave data[1] null.
                                        if( null != subdata ) {
                                            // Each quest field below is set only when its key
                                            // exists; an absent key leaves the value a new
                                            // StageQuestInfo already holds.
                                            resData.data[ i ] = new Stage.StageQuestInfo();

                                            if( subdata.TryGetValue( "quest_id", out subobj ) ) {
                                                // ToUInt32 rejects negatives, so a quest_id of -1
                                                // throws OverflowException and the reply becomes
                                                // error 20 instead of the value wrapping to a large
                                                // number.
                                                resData.data[ i ].quest_id = Convert.ToUInt32( subobj );
                                            }

                                            if (subdata.TryGetValue( "genre", out subobj ) ) {
                                                // The integer is cast straight to Stage.STAGE_GENRE,
                                                // so a number with no matching member is stored as
                                                // it is rather than refused.
                                                resData.data[ i ].genre = (Stage.STAGE_GENRE)Convert.ToInt32( subobj );
                                            }
                                            if (subdata.TryGetValue( "level", out subobj ) ) {
                                                resData.data[ i ].level = Convert.ToUInt32( subobj );
                                            }
                                            if (subdata.TryGetValue( "order_cnt", out subobj ) ) {
                                                resData.data[ i ].order_cnt = Convert.ToUInt32( subobj );
                                            }
                                            if (subdata.TryGetValue( "clear_cnt", out subobj ) ) {
                                                resData.data[ i ].clear_cnt = Convert.ToUInt32( subobj );
                                            }
                                            if (subdata.TryGetValue( "exec_flg", out subobj ) ) {
                                                // Any nonzero value counts as true, so 2 and -1 both
                                                // set the flag.
                                                var flg = Convert.ToInt32( subobj );
                                                if( 0 == flg ) {
                                                    resData.data[ i ].exec_flg = false;
                                                } else {
                                                    resData.data[ i ].exec_flg = true;
                                                }
                                            }
                                            // order_flg and clear_flg below use the same
                                            // zero-or-nonzero rule; the value still passes through
                                            // ToInt32 first, so anything beyond int range throws
                                            // before the test.
                                            if (subdata.TryGetValue( "order_flg", out subobj ) ) {
                                                var flg = Convert.ToInt32( subobj );
                                                if( 0 == flg ) {
                                                    resData.data[ i ].order_flg = false;
                                                } else {
                                                    resData.data[ i ].order_flg = true;
                                                }
                                            }
                                            if (subdata.TryGetValue("stage_id", out subobj ) ) {
                                                resData.data[ i ].stage_id = Convert.ToUInt32( subobj );
                                            }
                                            if (subdata.TryGetValue("clear_flg", out subobj ) ) {
                                                var flg = Convert.ToInt32( subobj );
                                                if( 0 == flg ) {
                                                    resData.data[ i ].clear_flg = false;
                                                } else {
                                                    resData.data[ i ].clear_flg = true;
                                                }
                                            }
                                            // retry_wait and the other unsigned fields around it
                                            // are copied as raw numbers, with no scaling or unit
                                            // conversion.
                                            if (subdata.TryGetValue( "retry_wait", out subobj ) ) {
                                                resData.data[ i ].retry_wait = Convert.ToUInt32( subobj );
                                            }
                                            if (subdata.TryGetValue( "tab_type", out subobj ) ) {
                                                // tab_type gets the same unchecked enum cast as
                                                // genre.
                                                resData.data[ i ].tab_type = (Stage.STAGE_QUEST_TAB_TYPE)Convert.ToInt32( subobj );
                                            }
                                            if (subdata.TryGetValue( "icon_id", out subobj ) ) {
                                                resData.data[ i ].icon_id = Convert.ToUInt32( subobj );
                                            }
                                            if (subdata.TryGetValue( "time_limit", out subobj ) ) {
                                                resData.data[ i ].time_limit = Convert.ToUInt32( subobj );
                                            }
                                            if (subdata.TryGetValue( "first_reward_num", out subobj ) ) {
                                                resData.data[ i ].first_reward_num = Convert.ToUInt32( subobj );
                                            }
                                            // Rewards are read only after first_reward_num has
                                            // been set above. The reward array is sized by that
                                            // count, so the count key must precede the data in
                                            // this order.
                                            if ( resData.data[i].first_reward_num > 0 ) {
                                                // The reward array is held in a separate tmpobj
                                                // because subobj is overwritten by every reward
                                                // field lookup inside the loop.
                                                object tmpobj;
                                                // A positive first_reward_num with no
                                                // first_reward_data key leaves first_reward_data
                                                // null, the same as a count of 0.
                                                if( subdata.TryGetValue( "first_reward_data", out tmpobj ) ) {
                                                    // If first_reward_data is not an object[], array2 is
                                                    // null and the first array2[j] throws, so the whole
                                                    // reply ends as error 20.
                                                    object[] array2 = tmpobj as object[];
                                                    // The array length is first_reward_num. A
                                                    // "first_reward_data" array shorter than that throws
                                                    // at array2[j] and the whole reply becomes error 20.
                                                    resData.data[ i ].first_reward_data = new Stage.StageQuestRewardData[ resData.data[i].first_reward_num ];
                                                    // j is a uint to match the unsigned count, and C#
                                                    // accepts a uint as an array index.
                                                    for( uint j = 0; j < resData.data[ i ].first_reward_num; j++ ) {
                                                        Dictionary<object, object> subdata2 = array2[ j ] as Dictionary<object, object>;
                                                        // A reward entry that is not a dictionary leaves a
                                                        // null slot, and the rewards after it are still
                                                        // read.
                                                        if( null != subdata2 ) {
                                                            resData.data[ i ].first_reward_data[ j ] = new Stage.StageQuestRewardData();
                                                            if( subdata2.TryGetValue( "reward", out subobj ) ) {
                                                                // The reward kind goes through ToInt32 and an
                                                                // unchecked cast to Stage.STAGE_QUEST_REWARD, while
                                                                // id and num go through ToUInt32 and reject
                                                                // negatives.
                                                                resData.data[ i ].first_reward_data[ j ].reward = (Stage.STAGE_QUEST_REWARD)Convert.ToInt32( subobj );
                                                            }
                                                            if (subdata2.TryGetValue( "id", out subobj ) ) {
                                                                resData.data[ i ].first_reward_data[ j ].id = Convert.ToUInt32( subobj );
                                                            }
                                                            if (subdata2.TryGetValue( "num", out subobj ) ) {
                                                                resData.data[ i ].first_reward_data[ j ].num = Convert.ToUInt32( subobj );
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            if (subdata.TryGetValue( "second_reward_num", out subobj ) ) {
                                                // second_reward_num is read only after the first
                                                // reward block finishes, so an exception among the
                                                // first rewards also leaves the second count and
                                                // rewards unset.
                                                resData.data[ i ].second_reward_num = Convert.ToUInt32( subobj );
                                            }
                                            // This works the same as the first rewards: it is
                                            // sized by second_reward_num and read only when that
                                            // count is positive.
                                            if ( resData.data[i].second_reward_num > 0 ) {
                                                object tmpobj;
                                                // As with the first rewards, a missing
                                                // second_reward_data key leaves the array null
                                                // despite a positive count.
                                                if( subdata.TryGetValue( "second_reward_data", out tmpobj ) ) {
                                                    object[] array2 = tmpobj as object[];
                                                    // Extra server entries are ignored: a
                                                    // second_reward_num of 2 with three entries reads
                                                    // only array2[0] and array2[1].
                                                    resData.data[ i ].second_reward_data = new Stage.StageQuestRewardData[ resData.data[i].second_reward_num ];
                                                    for( uint j = 0; j < resData.data[ i ].second_reward_num; j++ ) {
                                                        Dictionary<object, object> subdata2 = array2[ j ] as Dictionary<object, object>;
                                                        if( null != subdata2 ) {
                                                            resData.data[ i ].second_reward_data[ j ] = new Stage.StageQuestRewardData();
                                                            if( subdata2.TryGetValue( "reward", out subobj ) ) {
                                                                resData.data[ i ].second_reward_data[ j ].reward = (Stage.STAGE_QUEST_REWARD)Convert.ToInt32( subobj );
                                                            }
                                                            if (subdata2.TryGetValue( "id", out subobj ) ) {
                                                                resData.data[ i ].second_reward_data[ j ].id = Convert.ToUInt32( subobj );
                                                            }
                                                            if (subdata2.TryGetValue( "num", out subobj ) ) {
                                                                resData.data[ i ].second_reward_data[ j ].num = Convert.ToUInt32( subobj );
                                                            }
                                                        }
                                                    }
                                                }
                                            }

                                            // These three are read as signed ints, unlike the
                                            // unsigned counts above.
                                            if(subdata.TryGetValue("today_clear_count", out subobj)) {
                                                // Because these three use ToInt32, a value above
                                                // int.MaxValue throws here, while the unsigned
                                                // fields above accept values up to uint.MaxValue.
                                                resData.data[i].m_nTodayClearCount = Convert.ToInt32(subobj);
                                            }
                                            if(subdata.TryGetValue("clear_limit_per_day", out subobj)) {
                                                resData.data[i].m_nClearLimitPerDay = Convert.ToInt32(subobj);
                                            }
                                            if(subdata.TryGetValue("today_clear_idols", out subobj)) {
                                                // These are the last fields read for each quest, so
                                                // an exception earlier in the same entry leaves them
                                                // at their defaults and ends the whole parse.
                                                resData.data[i].m_nTodayClearIdols = Convert.ToInt32(subobj);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch (System.Exception ex)
                        {
                            DebugUtil.LogError("error:" + ex.Message);
                            DebugUtil.LogError(ex.StackTrace);

                            // Any exception in parsing becomes error 20, including a conversion
                            // failure or an index past the end of a server array. The callback
                            // still receives resData, which holds whatever was filled in before
                            // the throw.
                            error = 20;
                            m_request.Request.SetErrorCode(error);
                        }
                    }
                }else
                {
                    DebugUtil.LogError("response is 0!!");
                    // A successful status with no table is reported as error 57344. It is recorded
                    // on the pending request as well as passed to the callback.
                    error = 57344;
                    m_request.Request.SetErrorCode(error);//通信したリクエストのデータ保持クラスにエラーコードを格納
                }
            }//ここまで通信エラーチェック

            //エラーがあってもなくてもコールバック
            if (m_getStageQuestListCallback != null) {
                // The callback is called outside the try, so an exception thrown inside it
                // propagates out of the handler instead of becoming error 20. It runs
                // synchronously, after parsing has finished.
                m_getStageQuestListCallback(error, resData);
            }
        }
        #endregion

        /// <summary>
        /// This overload stores the callback used by getStageDataHandler. The others are chosen by
        /// delegate type, so each callback type has its own slot.
        /// </summary>
        public void SetCallback( GetStageDataCallback callback ) {
            // Each call replaces the stored callback, so only the latest one registered is
            // notified, and passing null means the handler calls nothing.
            m_getStageDataCallback = callback;
        }

        #region GET_STAGE_DATA
        /// <summary>
        /// ステージ情報取得通信のハンドラー
        /// </summary>
        private void getStageDataHandler( uint error, ResCommunicateData res ) {
            // resData is created up front, so the callback gets a non-null object, with data null
            // on error or a missing key.
            ResGetStageData resData = new ResGetStageData();

            if( error == 0 ) {
                if( res.tbl != null ) {
                    object obj = null;
                    // The payload is looked up under key 8449. If the key is absent, the callback
                    // receives error 0 with resData.data still unset.
                    if( res.tbl.TryGetValue( 8449u, out obj ) ) {
                        try {
                            Dictionary<object, object> data = obj as Dictionary<object, object>;
                            if( null == data ) {
                                // Throws so that a wrong payload type ends as error 20 and the
                                // stage data callback still runs.
                                DebugUtil.LogError( "CommunicateManager: getStageDataHandler GET_STAGE_DATA is null." );
                                throw new InvalidCastException( "GET_STAGE_DATA is not a dictionary." );
                            }
                            data = convertDictionaryKeyToString( data );

                            // StageData is created before any field is read, so an exception
                            // midway still passes a partly filled object to the callback.
                            resData.data = new Stage.StageData();

                            object subobj;

                            // Every scalar below is copied only when its key exists, so a sparse
                            // reply leaves the rest of the new StageData at its defaults; a key
                            // that holds null converts to 0.
                            if( data.TryGetValue( "stage_id", out subobj ) ) {
                                resData.data.stage_id = Convert.ToUInt32( subobj );
                            }
                            if( data.TryGetValue( "genre", out subobj ) ) {
                                // genre is read as a signed int and cast to Stage.STAGE_GENRE
                                // without checking that the number names a member.
                                resData.data.genre = (Stage.STAGE_GENRE)Convert.ToInt32(subobj) ;
                            }
                            if( data.TryGetValue( "level", out subobj ) ) {
                                resData.data.level = Convert.ToUInt32( subobj );
                            }
                            if( data.TryGetValue( "icon_id", out subobj ) ) {
                                resData.data.icon_id = Convert.ToUInt32( subobj );
                            }
                            if( data.TryGetValue( "wall_id", out subobj ) ) {
                                resData.data.wall_id = Convert.ToUInt32( subobj );
                            }
                            if( data.TryGetValue( "flame_id", out subobj ) ) {
                                resData.data.flame_id = Convert.ToUInt32( subobj );
                            }

                            // genre_rate is always allocated here, even when the key is absent.
                            // Slot 0 is never written, and the named genres fill slots 1 to 6. For
                            // example, "japanese": 30 gives genre_rate[1] = 30 while genre_rate[0]
                            // stays 0.
                            resData.data.genre_rate = new uint[ 7 ];

                            // If genre_rate exists but is not a dictionary, it is skipped without
                            // error and all seven slots stay 0.
                            if (data.TryGetValue( "genre_rate", out subobj ) ) {
                                Dictionary<object, object> data2 = subobj as Dictionary<object, object>;
                                if( null != data2 ) {
                                    if( data2.TryGetValue( "japanese", out subobj ) ) {
                                        // Genres the server omits stay 0: a reply with only
                                        // "drink": 10 yields {0, 0, 0, 0, 0, 10, 0}.
                                        resData.data.genre_rate[ 1 ] = Convert.ToUInt32( subobj );
                                    }
                                    if( data2.TryGetValue( "european", out subobj ) ) {
                                        resData.data.genre_rate[ 2 ] = Convert.ToUInt32( subobj );
                                    }
                                    if( data2.TryGetValue( "china", out subobj ) ) {
                                        resData.data.genre_rate[ 3 ] = Convert.ToUInt32( subobj );
                                    }
                                    if( data2.TryGetValue( "other", out subobj ) ) {
                                        resData.data.genre_rate[ 4 ] = Convert.ToUInt32( subobj );
                                    }
                                    if( data2.TryGetValue( "drink", out subobj ) ) {
                                        resData.data.genre_rate[ 5 ] = Convert.ToUInt32( subobj );
                                    }
                                    if( data2.TryGetValue( "material", out subobj ) ) {
                                        resData.data.genre_rate[ 6 ] = Convert.ToUInt32( subobj );
                                    }
                                }
                            }
                            if( data.TryGetValue( "satisfy_max", out subobj ) ) {
                                resData.data.satisfy_max = Convert.ToUInt32( subobj );
                            }
                            if( data.TryGetValue( "satisfy_low", out subobj ) ) {
                                resData.data.satisfy_low = Convert.ToUInt32( subobj );
                            }
                            if( data.TryGetValue( "satisfy_hight", out subobj ) ) {
                                resData.data.satisfy_hight = Convert.ToUInt32( subobj );
                            }
                            if( data.TryGetValue( "power_rate", out subobj ) ) {
                                resData.data.power_rate = Convert.ToUInt32( subobj );
                            }
                            if( data.TryGetValue( "power_start", out subobj ) ) {
                                resData.data.power_start = Convert.ToUInt32( subobj );
                            }
                            if( data.TryGetValue( "power_num", out subobj ) ) {
                                resData.data.power_num = Convert.ToUInt32( subobj );
                            }
                            if( data.TryGetValue( "npc_num", out subobj ) ) {
                                resData.data.npc_num = Convert.ToUInt32( subobj );
                            }
                            if( data.TryGetValue( "npc_rate", out subobj ) ) {
                                resData.data.npc_rate = Convert.ToUInt32( subobj );
                            }
                            if( data.TryGetValue( "boss_info_num", out subobj ) ) {
                                // boss_info_num is read before the block below because it both
                                // decides whether boss_info is read and sizes the array.
                                resData.data.boss_info_num = Convert.ToUInt32( subobj );
                            }
                            // With a count of 0 or no count, boss_info stays null even if a
                            // "boss_info" array was sent.
                            if ( resData.data.boss_info_num > 0 ) {
                                if( data.TryGetValue( "boss_info", out subobj ) ) {
                                    object[] array = subobj as object[];
                                    // The array is sized by boss_info_num. A shorter "boss_info"
                                    // array throws and turns the reply into error 20.
                                    resData.data.boss_info = new Stage.StageBossAppearInfo[ resData.data.boss_info_num ];
                                    // i is an int and boss_info_num a uint, so the comparison is
                                    // done in long and cannot wrap; a count of 3 reads array[0]
                                    // through array[2].
                                    for( int i = 0; i < resData.data.boss_info_num; i++ ) {
                                        Dictionary<object, object> subdata = array[i] as Dictionary<object, object>;
                                        // A boss entry that is not a dictionary leaves a null slot
                                        // in boss_info, and later entries are still read.
                                        if( null != subdata ) {
                                            resData.data.boss_info[ i ] = new Stage.StageBossAppearInfo();
                                            if( subdata.TryGetValue( "boss_id", out subobj ) ) {
                                                resData.data.boss_info[ i ].boss_id = Convert.ToUInt32( subobj );
                                            }
                                            if( subdata.TryGetValue( "appear_cnt", out subobj ) ) {
                                                resData.data.boss_info[ i ].appear_cnt = Convert.ToUInt32( subobj );
                                            }
                                        }
                                    }
                                }
                            }
                            // npc_male_rate is read between the boss and NPC blocks, so an
                            // exception while reading boss_info leaves it and every later field
                            // unset.
                            if( data.TryGetValue( "npc_male_rate", out subobj ) ) {
                                resData.data.npc_male_rate = Convert.ToUInt32( subobj );
                            }
                            if( data.TryGetValue( "npc_data_num", out subobj ) ) {
                                resData.data.npc_data_num = Convert.ToUInt32( subobj );
                            }
                            // npc_data follows the same rule: a zero or missing npc_data_num
                            // leaves it null, and so does a positive count with no "npc_data" key.
                            if ( resData.data.npc_data_num > 0 ) {
                                if( data.TryGetValue( "npc_data", out subobj ) ) {
                                    object[] array = subobj as object[];
                                    // The array is sized by npc_data_num. A shorter "npc_data"
                                    // array throws and turns the reply into error 20.
                                    resData.data.npc_data = new Stage.StageNPCData[ resData.data.npc_data_num ];
                                    // A count of 2 reads only array[0] and array[1]; NPC entries
                                    // beyond npc_data_num are ignored.
                                    for( int i = 0; i < resData.data.npc_data_num; i++ ) {
                                        Dictionary<object, object> subdata = array[i] as Dictionary<object, object>;
                                        if( null != subdata ) {
                                            resData.data.npc_data[ i ] = new Stage.StageNPCData();
                                            if( subdata.TryGetValue( "sex", out subobj ) ) {
                                                resData.data.npc_data[ i ].sex = (Stage.NPC_SEX)Convert.ToInt32( subobj );
                                            }
                                            if( subdata.TryGetValue( "hair_id", out subobj ) ) {
                                                resData.data.npc_data[ i ].hair_id = Convert.ToUInt32( subobj );
                                            }
                                            if( subdata.TryGetValue( "face_id", out subobj ) ) {
                                                resData.data.npc_data[ i ].face_id = Convert.ToUInt32( subobj );
                                            }
                                            if( subdata.TryGetValue( "body_id", out subobj ) ) {
                                                resData.data.npc_data[ i ].body_id = Convert.ToUInt32( subobj );
                                            }
                                        }
                                    }
                                }
                            }
                            if( data.TryGetValue( "taste_data", out subobj ) ) {
                                // If taste_data is not an object[], array is null and reading its
                                // Length throws, so the reply becomes error 20.
                                object[] array = subobj as object[];
                                // At most four taste entries are taken. A longer array is skipped
                                // entirely, not truncated, so taste_data keeps its previous
                                // contents.
                                if ( array.Length <= 4) {
                                    // Entries fill taste_data from index 0: two entries update
                                    // slots 0 and 1 and leave slots 2 and 3 untouched.
                                    for( int i = 0; i < array.Length; i++ ) {
                                        Dictionary<object, object> subdata = array[ i ] as Dictionary<object, object>;
                                        // A non-dictionary entry is skipped but still uses up its
                                        // index, so the next entry goes to the following slot.
                                        if ( null != subdata) {
                                            if( subdata.TryGetValue( "taste_param", out subobj ) ) {
                                                // This writes into the existing taste_data[i]
                                                // without allocating it, so taste_data and its
                                                // element_flgs must already exist at least four
                                                // long.
                                                resData.data.taste_data[ i ].taste_param = Convert.ToUInt32( subobj );
                                            }
                                            if( subdata.TryGetValue( "recipe_id", out subobj ) ) {
                                                resData.data.taste_data[ i ].recipe_id = Convert.ToUInt32( subobj );
                                            }
                                            if( subdata.TryGetValue( "element_flgs", out subobj ) ) {
                                                // A non-array element_flgs value makes element_flgs
                                                // null, and its Length access throws.
                                                object[] element_flgs = subobj as object[];
                                                // The same limit of four applies to element flags.
                                                // More than four skips all of them for this taste
                                                // entry.
                                                if( element_flgs.Length <= 4 ) {
                                                    for( int j = 0; j < element_flgs.Length; j++ ) {
                                                        // Flag j is written to element_flgs[j], so a taste
                                                        // that sends two flags changes only the first two.
                                                        resData.data.taste_data[ i ].element_flgs[ j ] = Convert.ToUInt32( element_flgs[ j ] );
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }catch( System.Exception ex ) {
                            DebugUtil.LogError( "error:" + ex.Message );
                            DebugUtil.LogError( ex.StackTrace );

                            // Any parsing exception becomes error 20. resData is still passed on,
                            // partly filled up to the point of failure.
                            error = 20;
                            m_request.Request.SetErrorCode( error );
                        }
                    }
                }else {
                    DebugUtil.LogError( "response is 0!!" );
                    // A successful status with no table is reported as error 57344, the same as
                    // the other handlers.
                    error = 57344;
                    m_request.Request.SetErrorCode( error );
                }
            }//ここまで通信エラーチェック

            //エラーがあってもなくてもコールバック
            if ( m_getStageDataCallback != null ) {
                // As in the quest list handler, the callback is invoked after the try, so an
                // exception from the callback itself is not mapped to error 20.
                m_getStageDataCallback( error, resData );
            }
        }
        #endregion

        /// <summary>
        /// This stores the callback invoked at the end of notifyStageQuestStartHandler.
        /// </summary>
        public void SetCallback( NotifyStageQuestStartCallback callback ) {
            // A later call replaces the stored start callback, and null turns notification off.
            m_notifyStageQuestStartCallback = callback;
        }

        #region NOTIFY_STAGE_QUEST_START
        /// <summary>
        /// Reads one quest start reply from the dictionary under key 8450: the nested stage
        /// definition, the boss list with a separate per-boss taste array, and the clear
        /// conditions.
        /// </summary>
        private void notifyStageQuestStartHandler( uint error, ResCommunicateData res ) {
            // resData is created up front. stage, boss_data and cond_data stay null unless their
            // keys are present.
            ResNotifyStageQuestStart resData = new ResNotifyStageQuestStart();

            if( error == 0 ) {
                if( res.tbl != null ) {
                    object obj = null;
                    // The payload is looked up under key 8450. If the key is absent, the callback
                    // receives error 0 and an empty result.
                    if( res.tbl.TryGetValue( 8450u, out obj ) ) {
                        // One try spans the stage, boss and condition blocks. An exception in the
                        // stage's taste loop therefore stops the parse before boss_nums and
                        // cond_nums are read, leaving boss_data and cond_data null.
                        try {
                            Dictionary<object, object> data = obj as Dictionary<object, object>;
                            if( null == data ) {
                                // Throws so that a wrong payload type ends as error 20 and the
                                // quest start callback still runs.
                                DebugUtil.LogError( "CommunicateManager: notifyStageQuestStartHandler NOTIFY_STAGE_QUEST_START is null." );
                                throw new InvalidCastException( "NOTIFY_STAGE_QUEST_START is not a dictionary." );
                            }
                            object subobj;
                            data = convertDictionaryKeyToString( data );

                            // The stage block copies the same fields as getStageDataHandler, but
                            // from the nested "stage" dictionary instead of the payload root.
                            if( data.TryGetValue( "stage", out subobj ) ) {
                                Dictionary<object, object> subdata = subobj as Dictionary<object, object>;
                                if( null != subdata ) {
                                    // stage is created only when "stage" is a dictionary, so it is
                                    // null when that key is absent or has the wrong type.
                                    resData.stage = new Stage.StageData();

                                    if( subdata.TryGetValue( "stage_id", out subobj ) ) {
                                        // As elsewhere, each field is set only if its key exists,
                                        // and a key that holds null converts to 0.
                                        resData.stage.stage_id = Convert.ToUInt32( subobj );
                                    }
                                    if( subdata.TryGetValue( "genre", out subobj ) ) {
                                        resData.stage.genre = (Stage.STAGE_GENRE)Convert.ToInt32( subobj );
                                    }
                                    if( subdata.TryGetValue( "level", out subobj ) ) {
                                        resData.stage.level = Convert.ToUInt32( subobj );
                                    }
                                    if( subdata.TryGetValue( "icon_id", out subobj ) ) {
                                        resData.stage.icon_id = Convert.ToUInt32( subobj );
                                    }
                                    if( subdata.TryGetValue( "wall_id", out subobj ) ) {
                                        resData.stage.wall_id = Convert.ToUInt32( subobj );
                                    }
                                    if( subdata.TryGetValue( "flame_id", out subobj ) ) {
                                        resData.stage.flame_id = Convert.ToUInt32( subobj );
                                    }
                                    if( subdata.TryGetValue( "genre_rate", out subobj ) ) {
                                        Dictionary<object, object> data2 = subobj as Dictionary<object, object>;
                                        if( null != data2 ) {
                                            // Here genre_rate is allocated only when the
                                            // "genre_rate" dictionary exists, so it stays null
                                            // otherwise. This is unlike getStageDataHandler, which
                                            // always allocates it.
                                            resData.stage.genre_rate = new uint[ 7 ];

                                            if( data2.TryGetValue( "japanese", out subobj ) ) {
                                                // Slot 0 stays 0, and each named genre has a fixed
                                                // slot: japanese 1, european 2, china 3, other 4,
                                                // drink 5, material 6.
                                                resData.stage.genre_rate[ 1 ] = Convert.ToUInt32( subobj );
                                            }
                                            if( data2.TryGetValue( "european", out subobj ) ) {
                                                resData.stage.genre_rate[ 2 ] = Convert.ToUInt32( subobj );
                                            }
                                            if( data2.TryGetValue( "china", out subobj ) ) {
                                                resData.stage.genre_rate[ 3 ] = Convert.ToUInt32( subobj );
                                            }
                                            if( data2.TryGetValue( "other", out subobj ) ) {
                                                resData.stage.genre_rate[ 4 ] = Convert.ToUInt32( subobj );
                                            }
                                            if( data2.TryGetValue( "drink", out subobj ) ) {
                                                resData.stage.genre_rate[ 5 ] = Convert.ToUInt32( subobj );
                                            }
                                            if( data2.TryGetValue( "material", out subobj ) ) {
                                                resData.stage.genre_rate[ 6 ] = Convert.ToUInt32( subobj );
                                            }
                                        }
                                    }
                                    if( subdata.TryGetValue( "satisfy_max", out subobj ) ) {
                                        resData.stage.satisfy_max = Convert.ToUInt32( subobj );
                                    }
                                    if( subdata.TryGetValue( "satisfy_low", out subobj ) ) {
                                        resData.stage.satisfy_low = Convert.ToUInt32( subobj );
                                    }
                                    if( subdata.TryGetValue( "satisfy_hight", out subobj ) ) {
                                        resData.stage.satisfy_hight = Convert.ToUInt32( subobj );
                                    }
                                    if( subdata.TryGetValue( "power_rate", out subobj ) ) {
                                        resData.stage.power_rate = Convert.ToUInt32( subobj );
                                    }
                                    if( subdata.TryGetValue( "power_start", out subobj ) ) {
                                        resData.stage.power_start = Convert.ToUInt32( subobj );
                                    }
                                    if( subdata.TryGetValue( "power_num", out subobj ) ) {
                                        resData.stage.power_num= Convert.ToUInt32( subobj );
                                    }
                                    if( subdata.TryGetValue( "npc_num", out subobj ) ) {
                                        resData.stage.npc_num = Convert.ToUInt32( subobj );
                                    }
                                    if( subdata.TryGetValue( "npc_rate", out subobj ) ) {
                                        resData.stage.npc_rate = Convert.ToUInt32( subobj );
                                    }
                                    if( subdata.TryGetValue( "boss_info_num", out subobj ) ) {
                                        resData.stage.boss_info_num= Convert.ToUInt32( subobj );
                                    }
                                    // boss_info stays null unless the count is positive and
                                    // "boss_info" exists; a count of 3 allocates three slots and
                                    // reads array[0] to array[2].
                                    if(resData.stage.boss_info_num > 0) {
                                        if( subdata.TryGetValue( "boss_info", out subobj ) ) {
                                            // A non-array "boss_info" gives a null array, so
                                            // array[0] throws and the reply ends as error 20.
                                            object[] array = subobj as object[];
                                            resData.stage.boss_info = new Stage.StageBossAppearInfo[ resData.stage.boss_info_num ];
                                            for( int i = 0; i < resData.stage.boss_info_num; i++ ) {
                                                // Boss entries that are not dictionaries leave null
                                                // slots, and the loop moves on to the next one.
                                                Dictionary<object, object> subdata2 = array[ i ] as Dictionary<object, object>;
                                                if( null != subdata2 ) {
                                                    resData.stage.boss_info[ i ] = new Stage.StageBossAppearInfo();
                                                    if( subdata2.TryGetValue( "boss_id", out subobj ) ) {
                                                        resData.stage.boss_info[ i ].boss_id = Convert.ToUInt32( subobj );
                                                    }
                                                    if( subdata2.TryGetValue( "appear_cnt", out subobj ) ) {
                                                        resData.stage.boss_info[ i ].appear_cnt = Convert.ToUInt32( subobj );
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    if( subdata.TryGetValue( "npc_male_rate", out subobj ) ) {
                                        resData.stage.npc_male_rate= Convert.ToUInt32( subobj );
                                    }
                                    if( subdata.TryGetValue( "npc_data_num", out subobj ) ) {
                                        resData.stage.npc_data_num= Convert.ToUInt32( subobj );
                                    }
                                    // npc_data uses the same rule: it is null for a zero or
                                    // missing count, or when the "npc_data" key is missing.
                                    if ( resData.stage.npc_data_num > 0 ) {
                                        if( subdata.TryGetValue( "npc_data", out subobj ) ) {
                                            object[] array = subobj as object[];
                                            resData.stage.npc_data= new Stage.StageNPCData[ resData.stage.npc_data_num ];
                                            for( int i = 0; i < resData.stage.npc_data_num; i++ ) {
                                                // The loop runs npc_data_num times, so a count of 2
                                                // reads only array[0] and array[1] whatever the
                                                // array's length.
                                                Dictionary<object, object> subdata2 = array[ i ] as Dictionary<object, object>;
                                                if( null != subdata2 ) {
                                                    resData.stage.npc_data[ i ] = new Stage.StageNPCData();
                                                    if( subdata2.TryGetValue( "sex", out subobj ) ) {
                                                        // sex is converted with ToUInt32 here, but with
                                                        // ToInt32 in getStageDataHandler. Both are cast to
                                                        // the same enum.
                                                        resData.stage.npc_data[ i ].sex = (Stage.NPC_SEX)Convert.ToUInt32( subobj );
                                                    }
                                                    if( subdata2.TryGetValue( "hair_id", out subobj ) ) {
                                                        resData.stage.npc_data[ i ].hair_id = Convert.ToUInt32( subobj );
                                                    }
                                                    if( subdata2.TryGetValue( "face_id", out subobj ) ) {
                                                        resData.stage.npc_data[ i ].face_id = Convert.ToUInt32( subobj );
                                                    }
                                                    if( subdata2.TryGetValue( "body_id", out subobj ) ) {
                                                        resData.stage.npc_data[ i ].body_id = Convert.ToUInt32( subobj );
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    if( subdata.TryGetValue( "taste_data", out subobj ) ) {
                                        // A non-array "taste_data" leaves array null, so array[0]
                                        // throws at once.
                                        object[] array =subobj as object[];
                                        // This always reads exactly four tastes, with no length
                                        // check. A shorter array throws and becomes error 20,
                                        // unlike the bounded loop in getStageDataHandler.
                                        for( int i = 0; i < 4; i++ ) {
                                            // A taste entry that is not a dictionary is skipped,
                                            // so that slot of taste_data keeps its earlier values.
                                            Dictionary<object, object> subdata2 = array[ i ] as Dictionary<object, object>;
                                            if( null != subdata2 ) {
                                                if( subdata2.TryGetValue( "taste_param", out subobj ) ) {
                                                    resData.stage.taste_data[ i ].taste_param = Convert.ToUInt32( subobj );
                                                }
                                                if( subdata2.TryGetValue( "recipe_id", out subobj ) ) {
                                                    resData.stage.taste_data[ i ].recipe_id = Convert.ToUInt32( subobj );
                                                }
                                                if( subdata2.TryGetValue( "element_flgs", out subobj ) ) {
                                                    // If element_flgs is not an object[], array2 is null
                                                    // and the first array2[j] throws.
                                                    object[] array2 = subobj as object[];
                                                    // Exactly four flags are read for each taste. Fewer
                                                    // than four throws and the reply becomes error 20.
                                                    for( int j = 0; j < 4; j++ ) {
                                                        resData.stage.taste_data[ i ].element_flgs[ j ] = Convert.ToUInt32( array2[ j ] );
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            if( data.TryGetValue( "boss_nums", out subobj ) ) {
                                resData.boss_nums = Convert.ToUInt32( subobj );
                            }
                            // Boss data and boss tastes are read only when boss_nums is positive.
                            // Both use boss_nums as their length.
                            if ( resData.boss_nums > 0 ) {
                                if( data.TryGetValue( "boss_data", out subobj ) ) {
                                    // A non-array "boss_data" gives a null array, and array[0]
                                    // throws before any boss is stored.
                                    object[] array = subobj as object[];
                                    // Each boss entry that is not a dictionary leaves a null slot.
                                    // The boss taste loop below then indexes that slot, so it
                                    // throws and the reply becomes error 20.
                                    resData.boss_data = new Stage.StageBossData[ resData.boss_nums ];
                                    for( int i = 0; i < resData.boss_nums; i++ ) {
                                        // Entry i of "boss_data" becomes boss_data[i], the same
                                        // index the taste loop below uses for its entry i.
                                        Dictionary<object, object> subdata = array[ i ] as Dictionary<object, object>;
                                        if( null != subdata ) {
                                            resData.boss_data[ i ] = new Stage.StageBossData();
                                            // Every boss field below is optional, and missing keys
                                            // keep the defaults of a new StageBossData.
                                            if( subdata.TryGetValue( "boss_id", out subobj ) ) {
                                                resData.boss_data[ i ].boss_id = Convert.ToUInt32( subobj );
                                            }
                                            if( subdata.TryGetValue( "genre_rate", out subobj ) ) {
                                                Dictionary<object, object> data2 = subobj as Dictionary<object, object>;
                                                if( null != data2 ) {
                                                    // Each boss gets its own seven-slot table, with slot
                                                    // 0 unused and genres in slots 1 to 6. The table
                                                    // stays null when the boss has no genre_rate
                                                    // dictionary.
                                                    resData.boss_data[ i ].genre_rate = new uint[ 7 ];

                                                    if( data2.TryGetValue( "japanese", out subobj ) ) {
                                                        resData.boss_data[ i ].genre_rate[ 1 ] = Convert.ToUInt32( subobj );
                                                    }
                                                    if( data2.TryGetValue( "european", out subobj ) ) {
                                                        resData.boss_data[ i ].genre_rate[ 2 ] = Convert.ToUInt32( subobj );
                                                    }
                                                    if( data2.TryGetValue( "china", out subobj ) ) {
                                                        resData.boss_data[ i ].genre_rate[ 3 ] = Convert.ToUInt32( subobj );
                                                    }
                                                    if( data2.TryGetValue( "other", out subobj ) ) {
                                                        resData.boss_data[ i ].genre_rate[ 4 ] = Convert.ToUInt32( subobj );
                                                    }
                                                    if( data2.TryGetValue( "drink", out subobj ) ) {
                                                        resData.boss_data[ i ].genre_rate[ 5 ] = Convert.ToUInt32( subobj );
                                                    }
                                                    if( data2.TryGetValue( "material", out subobj ) ) {
                                                        resData.boss_data[ i ].genre_rate[ 6 ] = Convert.ToUInt32( subobj );
                                                    }
                                                }
                                            }
                                            if( subdata.TryGetValue( "satisfy_max", out subobj ) ) {
                                                resData.boss_data[ i ].satisfy_max = Convert.ToUInt32( subobj );
                                            }
                                            if( subdata.TryGetValue( "satisfy_low", out subobj ) ) {
                                                resData.boss_data[ i ].satisfy_low = Convert.ToUInt32( subobj );
                                            }
                                            if( subdata.TryGetValue( "satisfy_hight", out subobj ) ) {
                                                resData.boss_data[ i ].satisfy_hight = Convert.ToUInt32( subobj );
                                            }
                                            if( subdata.TryGetValue( "eat_count", out subobj ) ) {
                                                resData.boss_data[ i ].eat_count = Convert.ToUInt32( subobj );
                                            }
                                            if( subdata.TryGetValue( "idol_id", out subobj ) ) {
                                                resData.boss_data[ i ].idol_id = Convert.ToUInt32( subobj );
                                            }
                                            if( subdata.TryGetValue( "hair_id", out subobj ) ) {
                                                resData.boss_data[ i ].hair_id = Convert.ToUInt32( subobj );
                                            }
                                            if( subdata.TryGetValue( "face_id", out subobj ) ) {
                                                resData.boss_data[ i ].face_id = Convert.ToUInt32( subobj );
                                            }
                                            if( subdata.TryGetValue( "body_id", out subobj ) ) {
                                                resData.boss_data[ i ].body_id = Convert.ToUInt32( subobj );
                                            }
                                            if( subdata.TryGetValue( "sex", out subobj ) ) {
                                                // sex goes through ToUInt32 here, so a negative
                                                // value throws instead of reaching the NPC_SEX cast.
                                                resData.boss_data[ i ].sex = (Stage.NPC_SEX)Convert.ToUInt32( subobj );
                                            }
                                            if( subdata.TryGetValue( "message_id", out subobj ) ) {
                                                resData.boss_data[ i ].message_id = Convert.ToUInt32( subobj );
                                            }
                                            if( subdata.TryGetValue( "boredom_rate", out subobj ) ) {
                                                resData.boss_data[ i ].boredom_rate = Convert.ToUInt32( subobj );
                                            }
                                        }
                                    }
                                }
                                // Tastes are sent as a separate array of per-boss arrays, indexed
                                // in parallel with boss_data. Entry i holds four taste
                                // dictionaries for boss i. This runs after boss_data is built,
                                // because it writes into boss_data[i].
                                if( data.TryGetValue( "boss_taste_data", out subobj ) ) {
                                    // A non-array "boss_taste_data" makes array null, so array[0]
                                    // throws on the first boss.
                                    object[] array = subobj as object[];
                                    // The loop length is boss_nums, not the length of the taste
                                    // array. If "boss_data" was absent, boss_data is null and this
                                    // throws.
                                    for( int i = 0; i < resData.boss_nums; i++ ) {
                                        // Each per-boss item must itself be an object[]; anything
                                        // else gives null and throws at array2[0].
                                        object[] array2 = array[ i ] as object[];
                                        // Exactly four tastes are read for each boss. With
                                        // boss_nums 2, array[0] and array[1] must each hold at
                                        // least four entries, and taste j goes to
                                        // boss_data[i].taste_data[j].
                                        for( int j = 0; j < 4; j++ ) {
                                            Dictionary<object, object> subdata2 = array2[ j ] as Dictionary<object, object>;
                                            // A taste entry that is not a dictionary is skipped,
                                            // so that taste keeps its previous values.
                                            if( null != subdata2 ) {
                                                if( subdata2.TryGetValue( "taste_param", out subobj ) ) {
                                                    // The pairing is by position only: boss i's tastes
                                                    // come from array[i], so the two server arrays must
                                                    // list bosses in the same order.
                                                    resData.boss_data[ i ].taste_data[ j ].taste_param = Convert.ToUInt32( subobj );
                                                }
                                                if( subdata2.TryGetValue( "recipe_id", out subobj ) ) {
                                                    resData.boss_data[ i ].taste_data[ j ].recipe_id = Convert.ToUInt32( subobj );
                                                }
                                                if( subdata2.TryGetValue( "element_flgs", out subobj ) ) {
                                                    object[] array3 = subobj as object[];
                                                    // If element_flgs is not an object[], array3 is null
                                                    // and array3[0] throws; when more than four flags
                                                    // are sent, only the first four are read.
                                                    for( int k = 0; k < 4; k++ ) {
                                                        // The loop reads exactly four flags into the
                                                        // existing element_flgs array. Fewer sent flags
                                                        // throw and end the parse as error 20.
                                                        resData.boss_data[ i ].taste_data[ j ].element_flgs[ k ] = Convert.ToUInt32( array3[ k ] );
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            if( data.TryGetValue( "cond_nums", out subobj ) ) {
                                // cond_nums is read after the whole boss block, so any exception
                                // among the bosses leaves the count and cond_data unset.
                                resData.cond_nums = Convert.ToUInt32( subobj );
                            }
                            // cond_data stays null for a zero or missing cond_nums, or when the
                            // "cond_data" key is absent.
                            if ( resData.cond_nums > 0 ) {
                                if( data.TryGetValue( "cond_data", out subobj ) ) {
                                    // A non-array "cond_data" makes array null, and array[0]
                                    // throws.
                                    object[] array = subobj as object[];
                                    // The array is sized by cond_nums. A shorter "cond_data" array
                                    // throws, and non-dictionary entries leave null slots.
                                    resData.cond_data = new Stage.StageQuestClearCond[ resData.cond_nums ];
                                    for( int i = 0; i < resData.cond_nums; i++ ) {
                                        Dictionary<object, object> subdata = array[ i ] as Dictionary<object, object>;
                                        if ( null != subdata ) {
                                            resData.cond_data[ i ] = new Stage.StageQuestClearCond();
                                            // Each condition's fields are optional, and absent
                                            // keys keep the defaults of a new StageQuestClearCond.
                                            if( subdata.TryGetValue( "condition", out subobj ) ) {
                                                // The enum is named SRAGE_QUEST_CONDITION as it
                                                // stands. The value is converted as unsigned before
                                                // the cast.
                                                resData.cond_data[ i ].condition = (Stage.SRAGE_QUEST_CONDITION)Convert.ToUInt32( subobj );
                                            }

                                            if( subdata.TryGetValue( "param00", out subobj ) ) {
                                                // param00 to param02 are copied as raw unsigned
                                                // numbers; what each means is left to the code that
                                                // reads the condition.
                                                resData.cond_data[ i ].param00 = Convert.ToUInt32( subobj );
                                            }
                                            if( subdata.TryGetValue( "param01", out subobj ) ) {
                                                resData.cond_data[ i ].param01 = Convert.ToUInt32( subobj );
                                            }
                                            if( subdata.TryGetValue( "param02", out subobj ) ) {
                                                resData.cond_data[ i ].param02 = Convert.ToUInt32( subobj );
                                            }
                                            if( subdata.TryGetValue( "validate_flg", out subobj ) ) {
                                                // validate_flg is kept as the raw unsigned number
                                                // and not reduced to a bool, unlike exec_flg in the
                                                // quest list.
                                                resData.cond_data[ i ].validate_flg = Convert.ToUInt32( subobj );
                                            }
                                        }
                                    }
                                }
                            }
                        }catch( System.Exception ex ) {
                            DebugUtil.LogError( "error:" + ex.Message );
                            DebugUtil.LogError( ex.StackTrace );

                            // Any parsing exception becomes error 20. resData is still passed on,
                            // partly filled, so boss or condition data may be missing.
                            error = 20;
                            m_request.Request.SetErrorCode( error );
                        }
                    }
                }else {
                    DebugUtil.LogError( "response is 0!!" );
                    // A successful status with no table is reported as error 57344, the same as
                    // the other handlers.
                    error = 57344;
                    m_request.Request.SetErrorCode( error );
                }
            }	//ここまで通信エラーチェック

			//コールバック(エラーがあってもなくても)
            if ( m_notifyStageQuestStartCallback != null ) {
                // The callback runs the same way whether parsing succeeded, threw or found no
                // table; only the error value it receives differs.
                m_notifyStageQuestStartCallback( error, resData );
            }
        }
        #endregion

        /// <summary>
        /// This stores the end-of-quest callback. Its handler is not in this section.
        /// </summary>
        public void SetCallback( NotifyStageQuestEndCallback callback ) {
            // Replaces any stored end callback, so only the most recent registration is called,
            // and null clears it.
            m_notifyStageQuestEndCallback = callback;
        }
    }
}
