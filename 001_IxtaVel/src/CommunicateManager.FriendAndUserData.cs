/*
 * Turns server responses for footprint, candidate-user, owned-item, other-user, friend-of-friend,
 * eat-food and own user-data requests into typed result objects. Each result goes to the callback
 * registered through the matching SetCallback overload. Each parsing handler builds an empty
 * result and reads the response table only when the transport error equals Success. It then looks
 * up its own Communicate key, converts the inner dictionary's keys to strings and copies each
 * field the server sent. A null table or an exception rewrites the error to a NetworkUtil code,
 * which is stored on m_request.Request before the callback runs. The friend-request, blacklist and
 * user-creation handlers ignore the body and only forward the error code. Each handler reads its
 * callback field when the response arrives, so a callback must be set beforehand, and a null one
 * is skipped.
 */
using System;
using System.Text;
using System.Collections.Generic;
using IxtaVel;


//==============================================================

/// <summary>
/// 通信管理クラス
/// </summary>
public partial class CommunicateManager
{
	// リクエスト情報
	private partial class CommunicateRequest
	{
		/// <summary>
		/// 足跡データ バイナリ反映.
		/// </summary>
		/// <param name="error"></param>
		/// <param name="res"></param>
		private void getFootprintListHandler( uint error, ResCommunicateData res )
		{
			// The result is created before any check, so every callback call below receives a
			// non-null object, even when the transport failed or parsing stopped early; its list
			// is assigned only when entries are parsed.
			FootprintList cFootprintList = new FootprintList();

			// Any code other than Success skips parsing entirely and is passed unchanged to the
			// final callback together with the empty result.
			if( error == (uint)NetworkManager.Error.Success )
			{
				// ここでレスポンスデータを解析して返す
				if( res.tbl != null )
				{
					// 足跡データを取得.
					object objFootprintList = null;
					// If the table has no footprint entry, nothing is parsed and the callback
					// still receives Success with an empty result.
					if( res.tbl.TryGetValue( (uint)IxtaVel.Communicate.GET_FOOTPRINT_LIST, out objFootprintList ) )
					{
						try
						{
							// Dictionary<object, object>にキャストする
							Dictionary<object, object> dicFootprintList = objFootprintList as Dictionary<object, object>;
							// A value that is not a dictionary makes the handler return here
							// without setting an error code on the request and without calling
							// m_getFootprintListCallback for this response.
							if (dicFootprintList == null){
								DebugUtil.LogError("CommunicateManager: getFootprintListHandler GET_FOOTPRINT_LIST is null.");
								return;
							}

							//Dictionary<object,object> のキーを文字列に変換
							dicFootprintList = convertDictionaryKeyToString(dicFootprintList);

							// 足跡データ取得件数.
							cFootprintList.total_num = 0;
							object num;
							// The string-literal lookups here depend on the key conversion done
							// just above; a missing "total_num" leaves the count at 0, so no list
							// is read.
							if( dicFootprintList.TryGetValue( "total_num", out num ) )
							{
								// Convert.ToUInt32 throws OverflowException for a negative value
								// or one above uint.MaxValue, and FormatException for a
								// non-numeric string; either one goes to the catch block and
								// becomes EC_COMMUNICATE_ERROR.
								cFootprintList.total_num = Convert.ToUInt32( num );
							}

							// 不正な値が来ていないかチェック.
							if( cFootprintList.total_num > NetworkDefine.FOOTPRINT_MAX_NUM )
							{
								// responseに適当なエラーを入れる.
								error = NetworkUtil.EC_COMMUNICATE_OVERFLOW_MAX;
								// The overflow code is stored on the request and sent to the
								// callback with total_num still holding the rejected count and no
								// list; if FOOTPRINT_MAX_NUM were 50 and the server sent 51, the
								// callback would get EC_COMMUNICATE_OVERFLOW_MAX and total_num 51.
								m_request.Request.SetErrorCode(error);
								// The overflow error goes to the callback here, and parsing stops.
								if(m_getFootprintListCallback != null)
								{
									m_getFootprintListCallback(error, cFootprintList);
								}
								// Returning here stops the final callback at the end of the method
								// from firing a second time for the same response.
								return;
							}

							// 足跡データリスト取得.
							object objList;		// objectList.
							// With total_num 0, or with a positive total_num but no "list" key,
							// the list is never allocated, so code reading the result must accept
							// an unassigned list alongside the count.
							if( ( cFootprintList.total_num > 0 ) && ( dicFootprintList.TryGetValue( "list", out objList ) ) )
							{
								// The as-cast gives null when "list" is not an object array; the
								// first list[i] access in the loop then throws, and the catch
								// block reports EC_COMMUNICATE_ERROR.
								object[] list = objList as object[];	// objListをobject[]にキャスト.

								// 通信結果データの初期化
								cFootprintList.list = new FootprintData[cFootprintList.total_num];	//通信結果の各足跡データ数だけメモリ割当て.

								// The loop runs to total_num, not to the array's length: with
								// total_num 3 and a two-element list, index 2 throws, the catch
								// reports EC_COMMUNICATE_ERROR, and the callback still receives
								// the array with its first two slots filled.
								for( int i = 0; i < cFootprintList.total_num; i++ )
								{
									// Dictionary<object, object>にキャストする.
									Dictionary<object, object> data = list[i] as Dictionary<object, object>;
									// An entry that is not a dictionary leaves its slot null, so
									// the array can contain holes; a list of [dict, 5, dict]
									// yields [data, null, data].
									if( data != null )
									{
										// 格納データのオブジェクトを作成しておく.
										cFootprintList.list[i] = new FootprintData();

										// ユーザID.
										if( data.TryGetValue( "uid", out num ) )
										{ cFootprintList.list[i].uid = Convert.ToUInt32( num ); }

										// num and name are reused across fields, but each
										// assignment runs only after its own TryGetValue succeeds,
										// so a value left over from an earlier key is never copied
										// into a later field.
										object name;	// 文字列判定用.

										// ユーザ名.
										if( data.TryGetValue( "user_name", out name ) )
										{
											// A string field is filled only when the value is a
											// byte array, decoded as UTF-8; any other value type,
											// including a ready-made string, is ignored and the
											// field keeps its default.
											if( name is byte[] )
												cFootprintList.list[i].user_name = Encoding.UTF8.GetString( (byte[])name );
										}

										// 足跡を付けた時間.
										if( data.TryGetValue( "footprint_time", out num ) )
										{ cFootprintList.list[i].footprint_time = Convert.ToUInt32( num );	}
										
										// ひとこと内容.
										if( data.TryGetValue( "hello_comment", out name ) )
										{
											if( name is byte[] )
												cFootprintList.list[i].hello_comment = Encoding.UTF8.GetString( (byte[])name );
										}

										// 食べたひとこと内容.
										if( data.TryGetValue( "eat_comment", out name ) )
										{
											if( name is byte[] )
												cFootprintList.list[i].eat_comment = Encoding.UTF8.GetString( (byte[])name );
										}

										// 髪ID.
										if( data.TryGetValue( "hair_id", out num ) )
										{ cFootprintList.list[i].hair_id = Convert.ToUInt16(num); }

										// 頭ID.
										if( data.TryGetValue( "head_id", out num ) )
										{ cFootprintList.list[i].head_id = Convert.ToUInt16(num); }

										// 体ID.
										if( data.TryGetValue( "body_id", out num ) )
										{ cFootprintList.list[i].body_id = Convert.ToUInt16(num); }
									}
								}
							}
						}
						catch (Exception e)
						{
							// Every exception thrown inside the try, including cast, conversion
							// and index errors, is logged with its stack trace; fields already
							// filled before the throw stay in the result that is delivered.
							DebugUtil.LogError("error:" + e.Message);
							DebugUtil.LogError(e.StackTrace);
							// responseに適当なエラーを入れる.
							error = NetworkUtil.EC_COMMUNICATE_ERROR;
							// The rewritten code is both stored on m_request.Request and carried
							// in the local error that the final callback receives.
							m_request.Request.SetErrorCode(error);
						}
					}
				}
				// ここでresponse==0の場合の処理。
				else
				{
					// A successful transport with a null table counts as missing data: the error
					// becomes EC_USER_DATA_NOT_FOUND and the callback gets the empty result.
					DebugUtil.LogError("response is 0!!");

					// erroeCodeをセット
					error = NetworkUtil.EC_USER_DATA_NOT_FOUND;
					m_request.Request.SetErrorCode(error);
				}
			}
			// コールバックに通知
			if(m_getFootprintListCallback != null)
			{
				// The error passed here may have been rewritten above to EC_COMMUNICATE_ERROR or
				// EC_USER_DATA_NOT_FOUND. The wrong-type path returns before reaching this point,
				// and the overflow path calls back itself.
				m_getFootprintListCallback(error, cFootprintList);
			}
		}
		//--------------------------------------------------------------

		// 候補者ユーザリスト取得.
		public void SetCallback(GetActiveUserListCallback callback)
		{
			// Assigning replaces any callback registered earlier; assigning null turns
			// notification off, because the handler checks for null before invoking.
			m_getActiveUserListCallback = callback;
		}
		
		/// <summary>
		/// Follows the same flow as the footprint handler, with ACTIVE_USER_MAX_NUM as the limit,
		/// and each entry's timestamp read from the "time" key instead of "footprint_time".
		/// </summary>
		private void getActiveUserListHandler(uint error, ResCommunicateData res)
		{
			ActiveUserList cActiveUserList = new ActiveUserList();
			
			if( error == (uint)NetworkManager.Error.Success )
			{
				// ここでレスポンスデータを解析して返す
				if( res.tbl != null )
				{
					// 候補者ユーザデータを取得.
					object objActiveUserList = null;
					
					// Success without a GET_ACTIVE_USER_LIST entry skips parsing and delivers
					// Success with total_num 0 and no list.
					if( res.tbl.TryGetValue( (uint)IxtaVel.Communicate.GET_ACTIVE_USER_LIST, out objActiveUserList ) )
					{
						try
						{
							// Dictionary<object, object>にキャストする
							Dictionary<object, object> dicActiveUserList = objActiveUserList as Dictionary<object, object>;
							if (dicActiveUserList == null){
								DebugUtil.LogError("CommunicateManager: getActiveUserListHandler GET_ACTIVE_USER_LIST is null.");
								// No callback fires on this path, and the request's error code is
								// left unchanged.
								return;
							}

							//Dictionary<object,object> のキーを文字列に変換
							dicActiveUserList = convertDictionaryKeyToString(dicActiveUserList);
							
							// 候補者ユーザデータ取得件数.
							cActiveUserList.total_num = 0;
							object num;
							if( dicActiveUserList.TryGetValue( "total_num", out num ) )
							{
								// The count comes from the server's "total_num" value, not from
								// the array's length, and it later sizes the result array.
								cActiveUserList.total_num = Convert.ToUInt32( num );
							}

							// 不正な値が来ていないかチェック.
							if( cActiveUserList.total_num > NetworkDefine.ACTIVE_USER_MAX_NUM )
							{
								// responseに適当なエラーを入れる.
								error = NetworkUtil.EC_COMMUNICATE_OVERFLOW_MAX;
								// The count stays at the rejected value in the result passed to
								// the callback, and the list stays unassigned.
								m_request.Request.SetErrorCode(error);
								// The overflow error goes to the callback here, and parsing stops.
								if(m_getActiveUserListCallback != null)
								{
									m_getActiveUserListCallback(error, cActiveUserList);
								}
								// The early return keeps the callback at the end of the method
								// from running again.
								return;
							}

							// 候補者ユーザデータリスト取得.
							object objList;		// objectList.
							if( ( cActiveUserList.total_num > 0 ) && ( dicActiveUserList.TryGetValue( "list", out objList ) ) )
							{
								// A non-array "list" value leaves this null, and the first index
								// access in the loop throws into the catch block.
								object[] list = objList as object[];	// objListをobject[]にキャスト.
								
								// 通信結果データの初期化
								cActiveUserList.list = new ActiveUserData[cActiveUserList.total_num];	//通信結果の各候補者ユーザデータ数だけメモリ割当て.
								
								for( int i = 0; i < cActiveUserList.total_num; i++ )
								{
									// Dictionary<object, object>にキャストする.
									Dictionary<object, object> data = list[i] as Dictionary<object, object>;
									// An entry that is not a dictionary leaves a null slot in the
									// ActiveUserData array.
									if( data != null )
									{
										// 格納データのオブジェクトを作成しておく.
										cActiveUserList.list[i] = new ActiveUserData();
										
										// ユーザID.
										if( data.TryGetValue( "uid", out num ) )
										{ cActiveUserList.list[i].uid = Convert.ToUInt32( num ); }
										
										object name;	// 文字列判定用.
										
										// ユーザ名.
										if( data.TryGetValue( "user_name", out name ) )
										{
											// Only byte-array values are decoded as UTF-8 text;
											// other value types leave user_name at its default.
											if( name is byte[] )
												cActiveUserList.list[i].user_name = Encoding.UTF8.GetString( (byte[])name );
										}
										
										// 時間.
										if( data.TryGetValue( "time", out num ) )
										{ cActiveUserList.list[i].time = Convert.ToUInt32( num );	}
										
										// ひとこと内容.
										if( data.TryGetValue( "hello_comment", out name ) )
										{
											if( name is byte[] )
												cActiveUserList.list[i].hello_comment = Encoding.UTF8.GetString( (byte[])name );
										}
										
										// 食べたひとこと内容.
										if( data.TryGetValue( "eat_comment", out name ) )
										{
											if( name is byte[] )
												cActiveUserList.list[i].eat_comment = Encoding.UTF8.GetString( (byte[])name );
										}
										
										// 髪ID.
										if( data.TryGetValue( "hair_id", out num ) )
										{ cActiveUserList.list[i].hair_id = Convert.ToUInt16(num); }
										
										// 頭ID.
										if( data.TryGetValue( "head_id", out num ) )
										{ cActiveUserList.list[i].head_id = Convert.ToUInt16(num); }
										
										// 体ID.
										if( data.TryGetValue( "body_id", out num ) )
										{ cActiveUserList.list[i].body_id = Convert.ToUInt16(num); }
									}
								}
							}
						}
						catch (Exception e)
						{
							DebugUtil.LogError("error:" + e.Message);
							DebugUtil.LogError(e.StackTrace);
							// responseに適当なエラーを入れる.
							error = NetworkUtil.EC_COMMUNICATE_ERROR;
							// Entries parsed before the exception are still delivered, together
							// with EC_COMMUNICATE_ERROR.
							m_request.Request.SetErrorCode(error);
						}
					}
				}
				// ここでresponse==0の場合の処理。
				else
				{
					DebugUtil.LogError("response is 0!!");
					
					// erroeCodeをセット
					error = NetworkUtil.EC_USER_DATA_NOT_FOUND;
					m_request.Request.SetErrorCode(error);
				}
			}
			// コールバックに通知
			if(m_getActiveUserListCallback != null)
			{
				// Reached on every path except the wrong-type return and the overflow return
				// above.
				m_getActiveUserListCallback(error, cActiveUserList);
			}
		}
		//--------------------------------------------------------------

		// 持ち有限アイテムリスト取得.
		public void SetCallback(GetPossessionFiniteItemListCallback callback)
		{
			// Replaces any previously stored callback for the owned finite-item list.
			m_getPossessionFiniteItemListCallback = callback;
		}

		/// <summary>
		/// Parses the owned finite-item list in the same shape as the other list handlers, but
		/// without a maximum check on total_num; the array is sized straight from the count the
		/// server sends.
		/// </summary>
		private void getPossessionFiniteItemListHandler(uint error, ResCommunicateData res)
		{
			PossessionFiniteItemList cPossessionFiniteItem = new PossessionFiniteItemList();
			
			if (error == (uint)NetworkManager.Error.Success)
			{
				// ここでレスポンスデータを解析して返す
				if (res.tbl != null)
				{
					// 受信データを取得
					object objPossessionFiniteItemList = null;
					
					// A table without the GET_POSSESSION_FINITE_ITEM_LIST entry gives Success and
					// an empty result.
					if (res.tbl.TryGetValue((uint)IxtaVel.Communicate.GET_POSSESSION_FINITE_ITEM_LIST, out objPossessionFiniteItemList))
					{
						try
						{
							// Dictionary<object, object>にキャストする
							Dictionary<object, object> dicPossessionFiniteItemList = objPossessionFiniteItemList as Dictionary<object, object>;
							if (dicPossessionFiniteItemList == null){
								DebugUtil.LogError("CommunicateManager: getFiniteItemListHandler GET_FINITE_ITEM_LIST is null.");
								// Returns without a callback and without setting an error code, as
								// the other handlers do when the value is not a dictionary.
								return;
							}

							//Dictionary<object,object> のキーを文字列に変換
							dicPossessionFiniteItemList = convertDictionaryKeyToString(dicPossessionFiniteItemList);
							
							// 持ち有限アイテムデータリスト取得件数.
							cPossessionFiniteItem.total_num = 0;
							object num;
							if (dicPossessionFiniteItemList.TryGetValue("total_num", out num))
							{
								// A missing "total_num" keeps the count at 0, which skips the list
								// below.
								cPossessionFiniteItem.total_num = Convert.ToUInt32(num);
							}
							
							// 持ち有限アイテムデータリスト取得.
							object objList; // objectList.
							if ((cPossessionFiniteItem.total_num > 0) && (dicPossessionFiniteItemList.TryGetValue("list", out objList)))
							{
								// A non-array value here leads to an exception at the first
								// list[i] access, reported as EC_COMMUNICATE_ERROR.
								object[] list = objList as object[];        // objListをobject[]にキャスト.
								
								// 通信結果データの初期化.
								cPossessionFiniteItem.list = new PossessionFiniteItemData[cPossessionFiniteItem.total_num];       //通信結果の各アイテムデータ数だけメモリ割当て.
								
								// With total_num 2 and a list of [{item_id 10, stack 3}, {item_id
								// 11}], the result holds two entries, and the second keeps stack
								// at its default because the key is absent.
								for (int i = 0; i < cPossessionFiniteItem.total_num; i++)
								{
									// Dictionary<object, object>にキャストする.
									Dictionary<object, object> data = list[i] as Dictionary<object, object>;
									if (data != null)
									{
										// 格納データのオブジェクトを作成しておく.
										cPossessionFiniteItem.list[i] = new PossessionFiniteItemData();
										
										// アイテムID.
										if (data.TryGetValue("item_id", out num))
										{
											// An item_id above uint.MaxValue or below zero throws
											// OverflowException and ends parsing in the catch
											// block.
											cPossessionFiniteItem.list[i].item_id = Convert.ToUInt32(num);
										}
										
										// スタック数.
										if (data.TryGetValue("stack", out num))
										{
											cPossessionFiniteItem.list[i].stack = Convert.ToUInt32(num);
										}
									}
								}
							}
						}
						catch (Exception e)
						{
							DebugUtil.LogError("error:" + e.Message);
							DebugUtil.LogError(e.StackTrace);
							// responseに適当なエラーを入れる.
							error = NetworkUtil.EC_COMMUNICATE_ERROR;
							// Items parsed before the exception remain in the delivered result.
							m_request.Request.SetErrorCode(error);
						}
					}
				}
				// ここでresponse==0の場合の処理。
				else
				{
					DebugUtil.LogError("response is 0!!");
					
					// erroeCodeをセット
					error = NetworkUtil.EC_USER_DATA_NOT_FOUND;
					// A null table is reported as EC_USER_DATA_NOT_FOUND with no items.
					m_request.Request.SetErrorCode(error);
				}
			}
			// コールバックに通知
			if (m_getPossessionFiniteItemListCallback != null)
			{
				m_getPossessionFiniteItemListCallback(error, cPossessionFiniteItem);
			}
		}
		//--------------------------------------------------------------


		// 他人のユーザ情報.
		public void SetCallback(GetOthersUserDataCallback callback)
		{
			// Stores the callback for the other-user profile, replacing any earlier one.
			m_getOthersUserDataCallback = callback;
		}

		/// <summary>
		/// Parses one profile rather than a list, so there is no count and no overflow check; each
		/// field is copied only when its key is present.
		/// </summary>
		private void getOthersUserDataHandler(uint error, ResCommunicateData res)
		{
			OthersUserData cOthersUserData = new OthersUserData();
			
			if( error == (uint)NetworkManager.Error.Success )
			{
				// ここでレスポンスデータを解析して返す
				if( res.tbl != null )
				{
					// 他人のユーザ情報を取得.
					object objOthersUserData = null;
					if( res.tbl.TryGetValue( (uint)IxtaVel.Communicate.GET_OTHERS_USER_DATA, out objOthersUserData ) )
					{
						try
						{
							// Dictionary<object, object>にキャストする
							Dictionary<object, object> dicOthersUserData = objOthersUserData as Dictionary<object, object>;
							if (dicOthersUserData == null){
								DebugUtil.LogError("CommunicateManager: getOthersUserDataHandler GET_OTHERS_USER_DATA is null.");
								return;
							}

							//Dictionary<object,object> のキーを文字列に変換
							dicOthersUserData = convertDictionaryKeyToString(dicOthersUserData);
							
							// temp_obj is reused for every field, and each assignment is guarded
							// by its own TryGetValue, so an absent key never copies a stale value.
							object     temp_obj;   // 変換用

							// ユーザID.
							if( dicOthersUserData.TryGetValue( "uid", out temp_obj ) )
							{
								// A uid that does not fit a uint throws and sends the handler to
								// the catch block with the profile still empty.
								cOthersUserData.uid = Convert.ToUInt32( temp_obj );
							}
							
							// ユーザ名.
							if( dicOthersUserData.TryGetValue( "user_name", out temp_obj ) )
							{
								// A user_name that is not a byte array is ignored, leaving the
								// field at its default.
								if( temp_obj is byte[] )
									cOthersUserData.user_name = Encoding.UTF8.GetString( (byte[])temp_obj );
							}
							
							// ショップ名.
							if( dicOthersUserData.TryGetValue( "shop_name", out temp_obj ) )
							{
								if( temp_obj is byte[] )
									cOthersUserData.shop_name = Encoding.UTF8.GetString( (byte[])temp_obj );
							}
							
							// 開店日.
							if( dicOthersUserData.TryGetValue( "open_date", out temp_obj ) )
							{ 
								cOthersUserData.open_date = Convert.ToUInt32( temp_obj );
							}
							
							// レベル.
							if( dicOthersUserData.TryGetValue( "level", out temp_obj ) )
							{
								// Convert.ToUInt16 throws OverflowException above 65535; a level
								// of 70000 ends parsing with EC_COMMUNICATE_ERROR and a profile
								// filled only up to uid, user_name, shop_name and open_date.
								cOthersUserData.level = Convert.ToUInt16( temp_obj );
							}
							
							// 現在の友達数.
							if( dicOthersUserData.TryGetValue( "friend_now", out temp_obj ) )
							{
								cOthersUserData.friend_now = Convert.ToUInt16( temp_obj );
							}
							
							// 友達マックス数.
							if( dicOthersUserData.TryGetValue( "friend_max", out temp_obj ) )
							{
								cOthersUserData.friend_max = Convert.ToUInt16( temp_obj );
							}
							
							// 最終食事回数.
							if( dicOthersUserData.TryGetValue( "last_eat_count", out temp_obj ) )
							{
								cOthersUserData.last_eat_count = Convert.ToUInt16( temp_obj );
							}
							
							// 一番好きな料理レシピID.
							if( dicOthersUserData.TryGetValue( "favorite_recipe_id", out temp_obj ) )
							{
								cOthersUserData.favorite_recipe_id = Convert.ToUInt16( temp_obj );
							}
							
							// アイドルID.
							if( dicOthersUserData.TryGetValue( "last_idol_id", out temp_obj ) )
							{
								// Convert.ToByte limits last_idol_id to 0 through 255; a larger
								// value throws and is reported as EC_COMMUNICATE_ERROR.
								cOthersUserData.last_idol_id = Convert.ToByte( temp_obj );
							}
							
							// おみくじタグ.
							if( dicOthersUserData.TryGetValue( "comment_a", out temp_obj ) )
							{
								if( temp_obj is byte[] )
								{
									cOthersUserData.comment_a = Encoding.UTF8.GetString( (byte[])temp_obj );
								}
							}
							
							// 食べた時のタグ.
							if( dicOthersUserData.TryGetValue( "comment_c", out temp_obj ) )
							{
								if( temp_obj is byte[] )
								{
									cOthersUserData.comment_c = Encoding.UTF8.GetString( (byte[])temp_obj );
								}
							}
							
							// 食べた時のおみくじテキスト.
							if( dicOthersUserData.TryGetValue( "comment_d", out temp_obj ) )
							{
								if( temp_obj is byte[] )
								{
									cOthersUserData.comment_d = Encoding.UTF8.GetString( (byte[])temp_obj );
								}
							}
							
							// 足跡ページの電圧ランク文字列.
							if (dicOthersUserData.TryGetValue("voltage_rank", out temp_obj))
							{
								if (temp_obj is byte[])
								{
									// Decoded only when the value arrives as a byte array, like
									// the comment fields above it.
									cOthersUserData.voltage_rank = Encoding.UTF8.GetString((byte[])temp_obj);
								}
							}
							
							// 最後に食べた料理レシピID.
							if (dicOthersUserData.TryGetValue("last_recipe_id", out temp_obj))
							{
								// last_recipe_id is read before the appearance IDs, so a
								// conversion failure here leaves all three IDs unset.
								cOthersUserData.last_recipe_id = Convert.ToUInt16(temp_obj);
							}
							
							
							
							// 髪ID.
							if( dicOthersUserData.TryGetValue( "hair_id", out temp_obj ) )
							{
								// The appearance IDs are read last, so an overflow in any earlier
								// field leaves them at their defaults in the delivered profile.
								cOthersUserData.hair_id = Convert.ToUInt16(temp_obj);
							}
							
							// 頭ID.
							if( dicOthersUserData.TryGetValue( "head_id", out temp_obj ) )
							{
								cOthersUserData.head_id = Convert.ToUInt16(temp_obj);
							}
							
							// 体ID.
							if( dicOthersUserData.TryGetValue( "body_id", out temp_obj ) )
							{
								cOthersUserData.body_id = Convert.ToUInt16(temp_obj);
							}
						}
						catch (Exception e)
						{
							DebugUtil.LogError("error:" + e.Message);
							DebugUtil.LogError(e.StackTrace);
							// responseに適当なエラーを入れる.
							error = NetworkUtil.EC_COMMUNICATE_ERROR;
							// The partially filled profile is still passed to the callback, with
							// EC_COMMUNICATE_ERROR.
							m_request.Request.SetErrorCode(error);
						}
					}
				}
				// ここでresponse==0の場合の処理。
				else
				{
					DebugUtil.LogError("response is 0!!");
					
					// erroeCodeをセット
					error = NetworkUtil.EC_USER_DATA_NOT_FOUND;
					m_request.Request.SetErrorCode(error);
				}
			}
			// コールバックに通知
			if(m_getOthersUserDataCallback != null)
			{
				// Reached on every path except the wrong-type return above.
				m_getOthersUserDataCallback(error, cOthersUserData);
			}

		}

		//--------------------------------------------------------------

		// 友達の友達リスト.
		public void SetCallback(GetFriendOfFriendListCallback callback)
		{
			// Replaces any stored friend-of-friend callback.
			m_getFriendOfFriendListCallback = callback;
		}

		/// <summary>
		/// Same flow as the footprint handler, checked against FRIEND_OF_FRIEND_MAX_NUM, with each
		/// entry carrying only uid, user_name and the three appearance IDs.
		/// </summary>
		private void getFriendOfFriendListHandler(uint error, ResCommunicateData res)
		{
			FriendOfFriendList cFriendOfFriendList = new FriendOfFriendList();
			
			if( error == (uint)NetworkManager.Error.Success )
			{
				// ここでレスポンスデータを解析して返す
				if( res.tbl != null )
				{
					// 友達の友達データを取得.
					object objFriendOfFriendList = null;
					// An absent GET_FRIEND_OF_FRIEND_LIST entry yields Success with an empty
					// result.
					if( res.tbl.TryGetValue( (uint)IxtaVel.Communicate.GET_FRIEND_OF_FRIEND_LIST, out objFriendOfFriendList ) )
					{
						try
						{
							// Dictionary<object, object>にキャストする
							Dictionary<object, object> dicFriendOfFriendList = objFriendOfFriendList as Dictionary<object, object>;
							if (dicFriendOfFriendList == null){
								DebugUtil.LogError("CommunicateManager: getFriendOfFriendListHandler GET_FRIEND_OF_FRIEND_LIST is null.");
								// Returns without a callback and without an error code on the
								// request.
								return;
							}

							//Dictionary<object,object> のキーを文字列に変換
							dicFriendOfFriendList = convertDictionaryKeyToString(dicFriendOfFriendList);
							
							object num;

							// 友達の友達データ取得件数.
							if( dicFriendOfFriendList.TryGetValue( "total_num", out num ) )
							{
								// A missing "total_num" leaves the field at whatever value the new
								// FriendOfFriendList holds, since the count is not reset to 0 here
								// before the lookup.
								cFriendOfFriendList.total_num = Convert.ToUInt32( num );
							}

							// 不正な値が来ていないかチェック.
							if( cFriendOfFriendList.total_num > NetworkDefine.FRIEND_OF_FRIEND_MAX_NUM )
							{
								// responseに適当なエラーを入れて終了.
								error = NetworkUtil.EC_COMMUNICATE_OVERFLOW_MAX;
								// The result sent with the overflow code keeps the rejected count
								// and has no list.
								m_request.Request.SetErrorCode(error);
								// The overflow error goes to the callback here, and parsing stops.
								if(m_getFriendOfFriendListCallback != null)
								{
									m_getFriendOfFriendListCallback(error, cFriendOfFriendList);
								}
								// Stops the final callback from running again for this response.
								return;
							}

							// 友達の友達データリスト取得.
							object objList;			// objectList.
							// A positive count without a "list" key leaves the list unassigned.
							if( ( cFriendOfFriendList.total_num > 0 ) && ( dicFriendOfFriendList.TryGetValue( "list", out objList ) ) )
							{
								object[] list = objList as object[];	// objListをobject[]にキャスト.
								
								// 通信結果データの初期化
								cFriendOfFriendList.list = new FriendOfFriendData[cFriendOfFriendList.total_num];	//通信結果の友達の友達データ数だけメモリ割当て.
								
								// The count, not the array's length, bounds the loop; a list
								// shorter than total_num throws at the first missing index and
								// ends in the catch block.
								for( int i = 0; i < cFriendOfFriendList.total_num; i++ )
								{
									// Dictionary<object, object>にキャストする.
									Dictionary<object, object> data = list[i] as Dictionary<object, object>;
									// A non-dictionary entry leaves its slot null.
									if( data != null )
									{
										// 格納データのオブジェクトを作成しておく.
										cFriendOfFriendList.list[i] = new FriendOfFriendData();
										
										// ユーザID.
										if( data.TryGetValue( "uid", out num ) )
										{
											cFriendOfFriendList.list[i].uid = Convert.ToUInt32( num );
										}
										
										// ユーザ名.
										object name;	// 文字列判定用.
										if( data.TryGetValue( "user_name", out name ) )
										{
											// Only byte-array names are decoded as UTF-8.
											if( name is byte[] )
												cFriendOfFriendList.list[i].user_name = Encoding.UTF8.GetString( (byte[])name );
										}
										
										// 髪ID.
										if( data.TryGetValue( "hair_id", out num ) )
										{ cFriendOfFriendList.list[i].hair_id = Convert.ToUInt16(num); }
										
										// 頭ID.
										if( data.TryGetValue( "head_id", out num ) )
										{ cFriendOfFriendList.list[i].head_id = Convert.ToUInt16(num); }
										
										// 体ID.
										if( data.TryGetValue( "body_id", out num ) )
										{ cFriendOfFriendList.list[i].body_id = Convert.ToUInt16(num); }
										
									}
								}
							}
						}
						catch (Exception e)
						{
							DebugUtil.LogError("error:" + e.Message);
							DebugUtil.LogError(e.StackTrace);
							// responseに適当なエラーを入れる.
							error = NetworkUtil.EC_COMMUNICATE_ERROR;
							// Entries filled before the exception are kept in the delivered
							// result.
							m_request.Request.SetErrorCode(error);
						}
					}
				}
				// ここでresponse==0の場合の処理。
				else
				{
					DebugUtil.LogError("response is 0!!");
					
					// erroeCodeをセット
					error = NetworkUtil.EC_USER_DATA_NOT_FOUND;
					m_request.Request.SetErrorCode(error);
				}
			}
			// コールバックに通知
			if(m_getFriendOfFriendListCallback != null)
			{
				// Reached on every path except the wrong-type and overflow returns above.
				m_getFriendOfFriendListCallback(error, cFriendOfFriendList);
			}
		}
				
		//--------------------------------------------------------------

		// 料理を食べたことを通知.
		public void SetCallback(NotifyEatFoodCallback callback)
		{
			// Replaces any stored eat-food callback.
			m_notifyEatFoodCallback = callback;
		}

		/// <summary>
		/// Reads three signed counts from the NOTIFY_EAT_FOOD entry; there is no list and no range
		/// check, and each missing key leaves its field at its default.
		/// </summary>
		private void notifyEatFoodHandler(uint error, ResCommunicateData res)
		{
			ResNotifyEatFood cNotifyEatFood = new ResNotifyEatFood();
			
			if( error == (uint)NetworkManager.Error.Success )
			{
				// ここでレスポンスデータを解析して返す
				if( res.tbl != null )
				{
					// 通信結果の食事回数を取得.
					object objNotifyEatFood = null;
					// A table without NOTIFY_EAT_FOOD gives Success and a result with default
					// counts.
					if( res.tbl.TryGetValue( (uint)IxtaVel.Communicate.NOTIFY_EAT_FOOD, out objNotifyEatFood ) )
					{
						try
						{
							// Dictionary<object, object>にキャストする
							Dictionary<object, object> dicNotifyEatFood = objNotifyEatFood as Dictionary<object, object>;
							if (dicNotifyEatFood == null){
								DebugUtil.LogError("CommunicateManager: notifyEatFoodHandler NOTIFY_EAT_FOOD is null.");
								// Returns without a callback and without an error code on the
								// request.
								return;
							}

							//Dictionary<object,object> のキーを文字列に変換
							dicNotifyEatFood = convertDictionaryKeyToString(dicNotifyEatFood);
							
							// 食事回数と復活食事回数を取得.

							object num;

							// 食事回数.
							if( dicNotifyEatFood.TryGetValue( "cost", out num ) )
							{ cNotifyEatFood.cost = Convert.ToInt32( num ); }
							
							// 復活食事回数.
							if( dicNotifyEatFood.TryGetValue( "revive", out num ) )
							{ cNotifyEatFood.revive = Convert.ToInt32( num );	}
							
							// 次回復活までの残り食事回数.
							if( dicNotifyEatFood.TryGetValue( "next_revive", out num ) )
							{ cNotifyEatFood.next_revive = Convert.ToInt32( num );	}
						}
						catch (Exception e)
						{
							DebugUtil.LogError("error:" + e.Message);
							DebugUtil.LogError(e.StackTrace);
							// responseに適当なエラーを入れる.
							error = NetworkUtil.EC_COMMUNICATE_ERROR;
							// Counts converted before the exception stay in the result the
							// callback receives; a value outside the int range is one way to get
							// here.
							m_request.Request.SetErrorCode(error);
						}
					}
				}
				// ここでresponse==0の場合の処理。
				else
				{
					DebugUtil.LogError("response is 0!!");
					
					// erroeCodeをセット
					error = NetworkUtil.EC_USER_DATA_NOT_FOUND;
					m_request.Request.SetErrorCode(error);
				}
			}
			// コールバックに通知
			if(m_notifyEatFoodCallback != null)
			{
				// Called with the rewritten error on the null-table and exception paths, and with
				// the original error otherwise.
				m_notifyEatFoodCallback(error, cNotifyEatFood);
			}
		}
		
		//--------------------------------------------------------------

		// フレンドリスト開放.
		public void SetCallback( ReleaseFriendListCallback callback)
		{
			// Replaces any stored callback for releasing a friend.
			m_releaseFriendListCallback = callback;
		}

		/// <summary>
		/// The response body is never read; the transport error code is forwarded as received, and
		/// no code is stored on the request.
		/// </summary>
		private void releaseFriendListHandler(uint error, ResCommunicateData res)
		{
			if(m_releaseFriendListCallback != null)
			{
				// A null callback means the response is dropped without any notification.
				m_releaseFriendListCallback(error);
			}
		}

		//--------------------------------------------------------------

		// フレンド申請を承認.
		public void SetCallback( ApprovalFriendPendingCallback callback)
		{
			m_approvalFriendPendingCallback = callback;
		}

		/// <summary>
		/// Like the other request-only handlers, this one ignores res and forwards the error code
		/// unchanged.
		/// </summary>
		private void approvalFriendPendingHandler(uint error, ResCommunicateData res)
		{
			// コールバックに通知.
			if(m_approvalFriendPendingCallback != null)
			{
				m_approvalFriendPendingCallback(error);
			}
		}
		
		//--------------------------------------------------------------

		// フレンド申請を拒否.
		public void SetCallback( RejectionFriendPendingCallback callback)
		{
			m_rejectionFriendPendingCallback = callback;
		}
		
		/// <summary>
		/// Ignores the response table and only forwards the transport error code.
		/// </summary>
		private void rejectionFriendPendingHandler(uint error, ResCommunicateData res)
		{
			// コールバックに通知
			if(m_rejectionFriendPendingCallback != null)
			{
				m_rejectionFriendPendingCallback(error);
			}
		}
		
		//--------------------------------------------------------------

		// フレンド申請を取消.
		public void SetCallback( CancelFriendEntryCallback callback)
		{
			m_cancelFriendEntryCallback = callback;
		}

		/// <summary>
		/// Ignores the response table and only forwards the transport error code.
		/// </summary>
		private void cancelFriendEntryHandler(uint error, ResCommunicateData res)
		{
			// コールバックに通知
			if(m_cancelFriendEntryCallback != null)
			{
				m_cancelFriendEntryCallback(error);
			}
		}
		
		//--------------------------------------------------------------

		// フレンド申請.
		public void SetCallback( PetitionFriendEntryCallback callback)
		{
			m_petitionFriendEntryCallback = callback;
		}

		/// <summary>
		/// Ignores the response table and only forwards the transport error code.
		/// </summary>
		private void petitionFriendEntryHandler(uint error, ResCommunicateData res)
		{
			// コールバックに通知
			if(m_petitionFriendEntryCallback != null)
			{
				m_petitionFriendEntryCallback(error);
			}
		}
		
		//--------------------------------------------------------------

		// ブラックリスト登録.
		public void SetCallback( AddBlackListCallback callback)
		{
			m_addBlackListCallback = callback;
		}

		/// <summary>
		/// Ignores the response table and only forwards the transport error code.
		/// </summary>
		private void addBlackListHandler(uint error, ResCommunicateData res)
		{
			// コールバックに通知
			if(m_addBlackListCallback != null)
			{
				m_addBlackListCallback(error);
			}
		}
		
		//--------------------------------------------------------------

		// ブラックリスト開放.
		public void SetCallback( ReleaseBlackListCallback callback)
		{
			m_releaseBlackListCallback = callback;
		}

		/// <summary>
		/// Ignores the response table and only forwards the transport error code.
		/// </summary>
		private void releaseBlackListHandler(uint error, ResCommunicateData res)
		{
			// コールバックに通知
			if(m_releaseBlackListCallback != null)
			{
				m_releaseBlackListCallback(error);
			}
		}

		//--------------------------------------------------------------

		// ユーザデータ取得.
		public void SetCallback(GetUserDataCallback callback)
		{
			// Replaces any stored user-data callback.
			m_getUserDataCallback = callback;
		}

		/// <summary>
		/// Parses the player's own user data: a flat set of fields, plus nested system flags and
		/// cook-off data, with NetworkDefine defaults for several optional keys.
		/// </summary>
		private void getUserDataHandler(uint error, ResCommunicateData res)
		{
			// The UserData is created before any check, so the callback receives an object even on
			// a transport error or a null table.
			IxtaVel.UserData cUserData = new IxtaVel.UserData();
						
			if( error == (uint)NetworkManager.Error.Success )
			{
				// ここでレスポンスデータを解析して返す
				if( res.tbl != null )
				{
					// m_SystemValidFlags is assigned here only when the table is present, so on a
					// transport error or a null table the delivered UserData gets no new flags
					// object from this method.
					cUserData.m_SystemValidFlags = new SystemValidFlags();

					// ユーザデータを取得.
					object objUserData = null;

					// A table without GET_USER_DATA gives Success and a UserData holding only the
					// new flags object.
					if( res.tbl.TryGetValue((uint)IxtaVel.Communicate.GET_USER_DATA, out objUserData) )
					{
						try
						{
							// Dictionary<object, object>にキャストする
							Dictionary<object, object> dicUserData = objUserData as Dictionary<object, object>;
							if (dicUserData == null){
								DebugUtil.LogError("CommunicateManager: getUserDataHandler GET_USER_DATA is null.");
								// Returns without a callback and without an error code on the
								// request.
								return;
							}

							//Dictionary<object,object> のキーを文字列に変換
							dicUserData = convertDictionaryKeyToString(dicUserData);
							
							object         temp_obj;    // 変換用

							// ユーザID.
							if( dicUserData.TryGetValue( "uid", out temp_obj ) )
							{
								// Every field below follows the same rule: it is copied only when
								// its key is present and its value converts; otherwise it keeps
								// its default.
								cUserData.uid = Convert.ToUInt32( temp_obj );
							}
							
							// ユーザ名.
							if( dicUserData.TryGetValue( "user_name", out temp_obj ) )
							{
								if( temp_obj is byte[] )
									cUserData.user_name = Encoding.UTF8.GetString( (byte[])temp_obj );
							}
							
							// ショップ名.
							if( dicUserData.TryGetValue( "shop_name", out temp_obj ) )
							{
								if( temp_obj is byte[] )
									cUserData.shop_name = Encoding.UTF8.GetString( (byte[])temp_obj );
							}
							
							// 誕生日(月).
							if( dicUserData.TryGetValue( "birthday_month", out temp_obj ) )
							{ cUserData.birthday_month = Convert.ToByte( temp_obj ); }
							
							// 誕生日(日).
							if( dicUserData.TryGetValue( "birthday_day", out temp_obj ) )
							{ cUserData.birthday_day = Convert.ToByte( temp_obj );	}
							
							// 開店日.
							if( dicUserData.TryGetValue( "open_date", out temp_obj ) )
							{ cUserData.open_date = Convert.ToUInt32( temp_obj );	}
							
							// 称号.
							if( dicUserData.TryGetValue( "title", out temp_obj ) )
							{ cUserData.title = Convert.ToUInt32( temp_obj );	}
							
							// 髪ID.
							if( dicUserData.TryGetValue( "chara_hair_id", out temp_obj ) )
							{ cUserData.chara_hair_id = Convert.ToUInt16(temp_obj); }
							
							// 頭ID.
							if( dicUserData.TryGetValue( "chara_head_id", out temp_obj ) )
							{ cUserData.chara_head_id = Convert.ToUInt16(temp_obj); }
							
							// 体ID.
							if( dicUserData.TryGetValue( "chara_body_id", out temp_obj ) )
							{ cUserData.chara_body_id = Convert.ToUInt16(temp_obj); }
							
							// レベル.
							if( dicUserData.TryGetValue( "level", out temp_obj ) )
							{
								// A level above 65535 throws OverflowException, which stops
								// parsing and leaves every later field, including the
								// NetworkDefine fallbacks, unset.
								cUserData.level = Convert.ToUInt16( temp_obj );
							}

							// 経験値.
							if( dicUserData.TryGetValue( "exp", out temp_obj ) )
							{
								cUserData.exp = Convert.ToUInt32( temp_obj );
							}
							
							// 次のレベルに経験値.
							if( dicUserData.TryGetValue( "next_level_exp", out temp_obj ) )
							{
								cUserData.next_level_exp = Convert.ToUInt32( temp_obj );
							}
							
							// HP最大値.
							if( dicUserData.TryGetValue( "hp_max", out temp_obj ) )
							{
								cUserData.hp_max = Convert.ToUInt16( temp_obj );
							}
							
							// HP現在の残量(満タンが最大).
							if( dicUserData.TryGetValue( "hp_now", out temp_obj ) )
							{
								cUserData.hp_now = Convert.ToUInt16( temp_obj );
							}
							
							// 残金.
							if( dicUserData.TryGetValue( "rich_now", out temp_obj ) )
							{
								// rich_now is read as an unsigned 32-bit value, so a negative
								// amount from the server throws and ends parsing.
								cUserData.rich_now = Convert.ToUInt32( temp_obj );
							}
							
							// 現在の友達数.
							if( dicUserData.TryGetValue( "friend_now", out temp_obj ) )
							{
								cUserData.friend_now = Convert.ToUInt16( temp_obj );
							}
							
							// 友達マックス数.
							if( dicUserData.TryGetValue( "friend_max", out temp_obj ) )
							{
								cUserData.friend_max = Convert.ToUInt16( temp_obj );
							}
							
							// 最終食事回数.
							if( dicUserData.TryGetValue( "last_eat_count", out temp_obj ) )
							{
								cUserData.last_eat_count = Convert.ToUInt16( temp_obj );
							}
							
							// 一番好きな料理レシピID.
							if( dicUserData.TryGetValue( "favorite_recipe_id", out temp_obj ) )
							{
								cUserData.favorite_recipe_id = Convert.ToUInt16( temp_obj );
							}
							
							// 料理の確認済みの総数.
							if( dicUserData.TryGetValue( "total_recipe_num", out temp_obj ) )
							{
								cUserData.total_recipe_num = Convert.ToUInt16( temp_obj );
							}
							
							// 最後に食べた料理レシピID.
							if( dicUserData.TryGetValue( "last_recipe_id", out temp_obj ) )
							{
								cUserData.last_recipe_id = Convert.ToUInt16( temp_obj );
							}
							
							// 最後に設置した家具ID.
							if( dicUserData.TryGetValue( "last_furniture_id", out temp_obj ) )
							{
								cUserData.last_furniture_id = Convert.ToUInt16( temp_obj );
							}
							
							// アイドルID.
							if( dicUserData.TryGetValue( "last_idol_id", out temp_obj ) )
							{
								cUserData.last_idol_id = Convert.ToByte( temp_obj );
							}
							
							// おみくじタグ.
							if( dicUserData.TryGetValue( "comment_a", out temp_obj ) )
							{
								if( temp_obj is byte[] )
								{
									cUserData.comment_a = Encoding.UTF8.GetString( (byte[])temp_obj );
								}
							}
							// フレンド申請タグ.
							if( dicUserData.TryGetValue( "comment_b", out temp_obj ) )
							{
								if( temp_obj is byte[] )
								{
									cUserData.comment_b = Encoding.UTF8.GetString( (byte[])temp_obj );
								}
							}
							
							// 食べた時のタグ.
							if( dicUserData.TryGetValue( "comment_c", out temp_obj ) )
							{
								if( temp_obj is byte[] )
								{
									cUserData.comment_c = Encoding.UTF8.GetString( (byte[])temp_obj );
								}
							}
							
							// 食べた時のおみくじテキスト.
							if( dicUserData.TryGetValue( "comment_d", out temp_obj ) )
							{
								if( temp_obj is byte[] )
								{
									cUserData.comment_d = Encoding.UTF8.GetString( (byte[])temp_obj );
								}
							}
							
							// 足跡ページの電圧ランク文字列.
							if( dicUserData.TryGetValue( "voltage_rank", out temp_obj ) )
							{
								if( temp_obj is byte[] )
								{
									cUserData.voltage_rank = Encoding.UTF8.GetString( (byte[])temp_obj );
								}
							}
							
							// 増設レベル.
							if( dicUserData.TryGetValue( "expansion_level", out temp_obj ) )
							{
								cUserData.expansion_level = Convert.ToUInt16( temp_obj );
							}
							
							// フィーバー回数.
							if( dicUserData.TryGetValue( "fever_count", out temp_obj ) )
							{
								cUserData.fever_count = Convert.ToUInt32( temp_obj );
							}
							
							// 料理人の社員のアイドルID.
							if( dicUserData.TryGetValue( "employee_idol_id", out temp_obj ) )
							{
								// employee_idol_id must fit 0 through 255, like last_idol_id.
								cUserData.employee_idol_id = Convert.ToByte( temp_obj );
							}
							
							// 料理人の社員の残時間.
							if( dicUserData.TryGetValue( "employee_timer", out temp_obj ) )
							{
								cUserData.employee_timer = Convert.ToUInt32( temp_obj );
							}
							
							// ジュエル所持数.
							if( dicUserData.TryGetValue( "jewel_now", out temp_obj ) )
							{
								// jewel_now and jewel_free_now are separate unsigned counts, each
								// copied only when present.
								cUserData.jewel_now = Convert.ToUInt32( temp_obj );
							}
							
							// 無料ジュエル所持数.
							if( dicUserData.TryGetValue( "jewel_free_now", out temp_obj ) )
							{
								cUserData.jewel_free_now = Convert.ToUInt32( temp_obj );
							}
							
							// HP自動回復量.
							if( dicUserData.TryGetValue( "hp_auto_recovery_point", out temp_obj ) )
							{
								cUserData.hp_auto_recovery_point = Convert.ToUInt16( temp_obj );
							}
							
							// HP自動回復が行われる残り時間[s].
							if( dicUserData.TryGetValue( "next_auto_recovery_sec", out temp_obj ) )
							{
								cUserData.next_auto_recovery_sec = Convert.ToUInt32( temp_obj );
							}
							
							// HP自動回復が行われる時間間隔[s].
							if( dicUserData.TryGetValue( "auto_recovery_interval_sec", out temp_obj ) )
							{
								cUserData.auto_recovery_interval_sec = Convert.ToUInt32( temp_obj );
							}
							
							// 本人の実際の誕生日.
							if( dicUserData.TryGetValue( "real_birthday", out temp_obj ) )
							{
								cUserData.real_birthday = Convert.ToUInt32( temp_obj );
							}
							
							// 購入した課金の累計金額.
							if( dicUserData.TryGetValue( "money_be_purchased", out temp_obj ) )
							{
								cUserData.money_be_purchased = Convert.ToUInt32( temp_obj );
							}
							
							// 所持しているジュエルの属性.
							if( dicUserData.TryGetValue( "wallet_type", out temp_obj ) )
							{
								cUserData.wallet_type = Convert.ToUInt32( temp_obj );
							}
							
							// トランスタイマー.
							if( dicUserData.TryGetValue( "trans_timer", out temp_obj ) )
							{
								cUserData.trans_timer = Convert.ToUInt32( temp_obj );
							}
							
							// 変身時のときの髪ID.
							if( dicUserData.TryGetValue( "trans_hair_id", out temp_obj ) )
							{
								cUserData.trans_hair_id = Convert.ToUInt16(temp_obj);
							}
							
							// 変身時のときの頭ID.
							if( dicUserData.TryGetValue( "trans_head_id", out temp_obj ) )
							{
								cUserData.trans_head_id = Convert.ToUInt16(temp_obj);
							}
							
							// 変身時のときの体ID.
							if( dicUserData.TryGetValue( "trans_body_id", out temp_obj ) )
							{
								cUserData.trans_body_id = Convert.ToUInt16(temp_obj);
							}

							// ダウンロードレベルフラグ.
							if( dicUserData.TryGetValue( "dl_level", out temp_obj ) )
							{
								// dl_level is converted to a byte, so only 0 through 255 are
								// accepted.
								cUserData.dl_level = Convert.ToByte( temp_obj );
							}

							// PUSH通知状態.
							if( dicUserData.TryGetValue( "push_notification_flags", out temp_obj ) )
							{
								// The push flags are kept as a signed int, so the server's full
								// bit pattern is copied unchanged.
								cUserData.m_nPushNotificationFlags = Convert.ToInt32( temp_obj );
							}
							
							// システム有効フラグ.
							object systemValidFlags;
							if( dicUserData.TryGetValue( "system_valid_flags", out systemValidFlags ) )
							{
								// A value that is not a dictionary makes this cast return null,
								// the next lookup then throws, and the catch block reports
								// EC_COMMUNICATE_ERROR with every later field unset.
								Dictionary<object, object> dicSystemValidFlags = systemValidFlags as Dictionary<object, object>;
								// スロットレイアウトを使ったデータの保存・ロードの対応有無.
								if( dicSystemValidFlags.TryGetValue( "layout_save_load_flag", out temp_obj ) )
								{
									// Convert.ToBoolean turns a nonzero number into true, so 0 and
									// 1 from the server become false and true.
									cUserData.m_SystemValidFlags.m_isLayoutSaveLoadFlagValid = Convert.ToBoolean( temp_obj );
								}
								
								// クエスト画面からのウェブページ遷移を行えるか否か.
								if( dicSystemValidFlags.TryGetValue( "quest_web_link_flag", out temp_obj ) )
								{
									// Left at the flag object's default when the key is absent.
									cUserData.m_SystemValidFlags.m_isQuestWebLinkFlagValid = Convert.ToBoolean( temp_obj );
								}
							}

							// アイドルが登場してくる確率.
							if( dicUserData.TryGetValue( "idol_come_as_boss_rate", out temp_obj ) )
							{
								// From here on, an absent key falls back to a NetworkDefine
								// default, so each of these fields has a defined value after a
								// successful parse, unlike the fields above.
								cUserData.m_nIdolComeAsBossRate = Convert.ToInt32( temp_obj );
							}
							else
							{
								// 未初期化の場合デフォルト値を設定する.
								cUserData.m_nIdolComeAsBossRate = NetworkDefine.DEFAULT_IDOL_COME_AS_BOSS_RATE;
							}

							// サーバーからクックオフのエントリー状態を取得.
							if( dicUserData.TryGetValue( "is_entry_theme_cooking", out temp_obj ) )
							{
								// A missing key uses DEFAULT_IS_ENTRY_THEME_COOKING; a nonzero
								// number from the server means true.
								cUserData.m_isEntryThemeCooking = Convert.ToBoolean( temp_obj );
							}
							else
							{
								// 未初期化の場合デフォルト値を設定する.
								cUserData.m_isEntryThemeCooking = NetworkDefine.DEFAULT_IS_ENTRY_THEME_COOKING;
							}

							// サーバーからクックオフのボーナスタイムのステータスを取得.
							if( dicUserData.TryGetValue( "is_bonus_time_on_theme_cooking", out temp_obj ) )
							{
								// A missing key uses DEFAULT_IS_BONUS_TIME_ON_THEME_COOKING.
								cUserData.m_isBonusTimeOnThemeCooking = Convert.ToBoolean( temp_obj );
							}
							else
							{
								// 未初期化の場合デフォルト値を設定する.
								cUserData.m_isBonusTimeOnThemeCooking = NetworkDefine.DEFAULT_IS_BONUS_TIME_ON_THEME_COOKING;
							}

							// クックオフのユーザーデータ.
							cUserData.m_themeCookingUserData = new ThemeCooking.ThemeCookingUserData();
							// The cook-off data is replaced with a fresh instance before the
							// optional key is checked, so it is non-null on every parse that gets
							// this far, even when the server omits it.
							object tcUserData;
							if( dicUserData.TryGetValue( "theme_cooking_user_data", out tcUserData ) )
							{
								// The nested value is cast the same way as system_valid_flags; a
								// non-dictionary value throws at the next lookup and ends in the
								// catch block.
								Dictionary<object, object> dicTCUserData = tcUserData as Dictionary<object, object>;
								// イベントポイント.
								if( dicTCUserData.TryGetValue( "event_point", out temp_obj ) )
								{
									cUserData.m_themeCookingUserData.m_uEventPoint = Convert.ToUInt32( temp_obj );
								}

								// 所持しているアイドルのポイント.
								object idolPoints;
								if( dicTCUserData.TryGetValue( "idol_point", out idolPoints ) )
								{
									// A non-array idol_point value is skipped without an error,
									// leaving the idol points unchanged.
									object[] idols = idolPoints as object[];
									if( idols != null)
									{
										// Points are copied only when the server's array length
										// equals the length of the existing m_arusIdolPoints; with
										// 4 slots and 5 server values nothing is copied and every
										// slot keeps its initial value.
										if(	cUserData.m_themeCookingUserData.m_arusIdolPoints.Length == idols.Length )
										{
											for( int k = 0; k < cUserData.m_themeCookingUserData.m_arusIdolPoints.Length; k++ )
											{
												// アイドルポイント.
												cUserData.m_themeCookingUserData.m_arusIdolPoints[k] = Convert.ToUInt16( idols[k] );
											}
										}
									}
								}
							}

							// サーバーから通常の調理速度割合を取得.
							if( dicUserData.TryGetValue( "default_cook_speed_ratio", out temp_obj ) )
							{
								// Convert.ToSingle accepts integer or floating values, so 1 and
								// 1.0 from the server both give 1.0f.
								cUserData.m_fDefaultCookSpeedRatio = Convert.ToSingle( temp_obj );
							}
							else
							{
								// 未初期化の場合デフォルト値を設定する.
								cUserData.m_fDefaultCookSpeedRatio = NetworkDefine.DEFAULT_COOK_SPEED_RATIO;
							}

							// サーバーから変身時の調理速度割合を取得.
							if( dicUserData.TryGetValue( "trans_cook_speed_ratio", out temp_obj ) )
							{
								// The transform ratio falls back to the same
								// DEFAULT_COOK_SPEED_RATIO as the normal ratio when absent.
								cUserData.m_fTransCookSpeedRatio = Convert.ToSingle( temp_obj );
							}
							else
							{
								// 未初期化の場合デフォルト値を設定する.
								cUserData.m_fTransCookSpeedRatio = NetworkDefine.DEFAULT_COOK_SPEED_RATIO;
							}
						}
						catch (Exception e)
						{
							DebugUtil.LogError("error:" + e.Message);
							DebugUtil.LogError(e.StackTrace);
							// responseに適当なエラーを入れる.
							error = NetworkUtil.EC_COMMUNICATE_ERROR;
							// The partially filled UserData is still delivered, with
							// EC_COMMUNICATE_ERROR.
							m_request.Request.SetErrorCode(error);
						}
					}
				}
				// ここでresponse==0の場合の処理。
				else{
					DebugUtil.LogError("response is 0!!");
					
					// erroeCodeをセット
					error = NetworkUtil.EC_USER_DATA_NOT_FOUND;
					// On this path the UserData holds only its constructor defaults.
					m_request.Request.SetErrorCode(error);
				}
			}
			// コールバックに通知
			if(m_getUserDataCallback != null)
			{
				// Reached on every path except the wrong-type return above.
				m_getUserDataCallback(error, cUserData);
			}
		}
		
		//--------------------------------------------------------------

		// ユーザ作成.
		public void SetCallback(CreateUserDataCallback callback)
		{
			// Replaces any stored user-creation callback.
			m_createUserDataCallback = callback;
		}

		/// <summary>
		/// Does not read the response table; only the transport error code reaches the callback.
		/// </summary>
		private void createUserDataHandler(uint error, ResCommunicateData res)
		{
			if( m_createUserDataCallback != null )
			{
				m_createUserDataCallback(error);
			}
		}

		//--------------------------------------------------------------

		// プロフィールデータ変更.
		public void SetCallback(ChangeProfileDataCallback callback)
		{
			// Only stores the delegate for profile changes, replacing any callback registered
			// before.
			m_changeProfileDataCallback = callback;
		}
	}
}
