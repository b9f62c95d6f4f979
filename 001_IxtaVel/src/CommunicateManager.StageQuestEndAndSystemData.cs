/*
 * Decodes three server replies inside CommunicateRequest (the stage quest end notice, the stage
 * quest start reservation and the system data) into typed result objects, and stores the callbacks
 * that receive them. Each handler builds an empty result first. It fills the result only when the
 * incoming error is NETWORK_ERROR_NONE and the response table holds an entry under that handler's
 * command key, whose keys are converted to strings before any field is read. An exception while
 * reading changes the error to NETWORK_ERROR_FAILED_JSON_DECODE, and a null table changes it to
 * NETWORK_ERROR_UNKNOWN_ERROR; both are recorded on m_request.Request. The handler then passes the
 * error and the result to the callback that a SetCallback overload stored, if one is set.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;
using IxtaVel;
using Stage;
using Restaurant;

public partial class CommunicateManager {
	private partial class CommunicateRequest
	{
		// ステージクエスト終了通知
		private void notifyStageQuestEndHandler(uint error, ResCommunicateData res)
		{
			// Created before any check so the callback at the end still receives an object on a
			// transport error, a missing table or a missing command key; in those cases it carries
			// only its default field values.
			ResNotifyStageQuestEnd	resNotifyStageQuestEnd = new ResNotifyStageQuestEnd();

			// Any other incoming error skips decoding and is forwarded unchanged to the callback;
			// it is not written to the request here.
			if (error == IxtaVel.MessageConstant.NETWORK_ERROR_NONE)
			{
				if(res.tbl != null)
				{
					object obj_value=null;

					// The reply is keyed by the command id cast to uint. If that key is absent,
					// nothing is decoded and no error is set, so the callback gets
					// NETWORK_ERROR_NONE with the empty result.
					if( res.tbl.TryGetValue( (uint)IxtaVel.Communicate.NOTIFY_STAGE_QUEST_END, out obj_value ) ){

						try{
							Dictionary<object, object> dic_value2 = obj_value as Dictionary<object, object>;
							if(dic_value2==null)
							{
								DebugUtil.LogError("CommunicateManager: notifyStageQuestEndHandler NOTIFY_STAGE_QUEST_END is null.");
								// This return leaves the method before the callback at the end, so
								// on a payload that is not a dictionary the caller is not called
								// back and the error code is left unchanged.
								return;
							}

							// Every lookup below uses string keys and runs against the dictionary
							// returned here, not against the raw payload.
							dic_value2 = convertDictionaryKeyToString(dic_value2);

							object obj;
							// objCookingRate holds the nested tables and lists (genre rates, boss,
							// NPC, taste, reward and retry items), so that obj can keep being
							// reused for scalar fields inside the loops that walk them.
							object	objCookingRate;

							//-応答情報-----------------------------------------------------------------------------
							if(dic_value2.TryGetValue("stage",out obj))
							{
								Dictionary<object, object> dic_value = obj as Dictionary<object, object>;
								if(dic_value!=null)
								{
									//ステージ情報
									resNotifyStageQuestEnd.stage = new Stage.StageData();
									//ステージID
									if(dic_value.TryGetValue("stage_id",out obj))
										resNotifyStageQuestEnd.stage.stage_id = Convert.ToUInt32(obj);
									//ジャンル
									if(dic_value.TryGetValue("genre",out obj))
										resNotifyStageQuestEnd.stage.genre = (STAGE_GENRE)Convert.ToUInt32(obj);
									//レベル
									if(dic_value.TryGetValue("level",out obj))
										resNotifyStageQuestEnd.stage.level = Convert.ToUInt32(obj);
									//アイコンID
									if(dic_value.TryGetValue("icon_id",out obj))
										resNotifyStageQuestEnd.stage.icon_id = Convert.ToUInt32(obj);
									//背景ID
									if(dic_value.TryGetValue("wall_id",out obj))
										resNotifyStageQuestEnd.stage.wall_id = Convert.ToUInt32(obj);
									//炎包丁ID
									if(dic_value.TryGetValue("flame_id",out obj))
										resNotifyStageQuestEnd.stage.flame_id = Convert.ToUInt32(obj);
									//ジャンル配分率
									if(dic_value.TryGetValue("genre_rate",out objCookingRate))
									{
										Dictionary<object, object> dic_value_genre = objCookingRate as Dictionary<object, object>;
										if(dic_value_genre!=null)
										{
											// Seven slots are allocated but only six genre keys
											// are read, and any slot without a key in the reply
											// stays 0. The slot indices come from RECIPE_GENRE, so
											// an index of 7 or more would throw and become a
											// decode error.
											resNotifyStageQuestEnd.stage.genre_rate=new uint[7];
											//和食
											if(dic_value_genre.TryGetValue("japanese",out obj))
												resNotifyStageQuestEnd.stage.genre_rate[(int)RECIPE_GENRE.GENRE_JAPANESE]= Convert.ToUInt32(obj);
											//洋食
											if(dic_value_genre.TryGetValue("european",out obj))
												resNotifyStageQuestEnd.stage.genre_rate[(int)RECIPE_GENRE.GENRE_EUROPEAN]= Convert.ToUInt32(obj);
											//中華
											if(dic_value_genre.TryGetValue("china",out obj))
												resNotifyStageQuestEnd.stage.genre_rate[(int)RECIPE_GENRE.GENRE_CHINA ]= Convert.ToUInt32(obj);
											//その他
											if(dic_value_genre.TryGetValue("other",out obj))
												resNotifyStageQuestEnd.stage.genre_rate[(int)RECIPE_GENRE.GENRE_OTHER]= Convert.ToUInt32(obj);
											//ドリンク
											if(dic_value_genre.TryGetValue("drink",out obj))
												resNotifyStageQuestEnd.stage.genre_rate[(int)RECIPE_GENRE.GENRE_DRINK]= Convert.ToUInt32(obj);
											//素材
											if(dic_value_genre.TryGetValue("material",out obj))
												resNotifyStageQuestEnd.stage.genre_rate[(int)RECIPE_GENRE.GENRE_MATERIAL]= Convert.ToUInt32(obj);
										}
									}
									//満足度マックス
									if(dic_value.TryGetValue("satisfy_max",out obj))
										resNotifyStageQuestEnd.stage.satisfy_max= Convert.ToUInt32(obj);
									//満足度やや低い
									if(dic_value.TryGetValue("satisfy_low",out obj))
										resNotifyStageQuestEnd.stage.satisfy_low= Convert.ToUInt32(obj);
									//満足度やや高い
									if(dic_value.TryGetValue("satisfy_hight",out obj))
										resNotifyStageQuestEnd.stage.satisfy_hight= Convert.ToUInt32(obj);
									//炎包丁発動確率関係
									if(dic_value.TryGetValue("power_rate",out obj))
										resNotifyStageQuestEnd.stage.power_rate= Convert.ToUInt32(obj);
									if(dic_value.TryGetValue("power_start",out obj))
										resNotifyStageQuestEnd.stage.power_start= Convert.ToUInt32(obj);
									if(dic_value.TryGetValue("power_num",out obj))
										resNotifyStageQuestEnd.stage.power_num= Convert.ToUInt32(obj);
									//NPC情報
									//NPC人数
									if(dic_value.TryGetValue("npc_num",out obj))
										resNotifyStageQuestEnd.stage.npc_num= Convert.ToUInt32(obj);
									//NPC出現(固定)確立
									if(dic_value.TryGetValue("npc_rate",out obj))
										resNotifyStageQuestEnd.stage.npc_rate= Convert.ToUInt32(obj);
									//ボス情報
									if(dic_value.TryGetValue("boss_info_num",out obj))
										resNotifyStageQuestEnd.stage.boss_info_num= Convert.ToUInt32(obj);
									// The array is sized from the declared count, not from the
									// list length. With boss_info_num 3 the loop reads list[0..2],
									// so a list of 2 throws IndexOutOfRangeException, and a value
									// that is not an array makes list null and throws
									// NullReferenceException; both end in the decode-error path. A
									// count of 0 or a missing list means boss_info is not
									// allocated here.
									if((resNotifyStageQuestEnd.stage.boss_info_num>0)&&dic_value.TryGetValue("boss_info",out objCookingRate))
									{
										object[] list = objCookingRate as object[];
										resNotifyStageQuestEnd.stage.boss_info = new Stage.StageBossAppearInfo[resNotifyStageQuestEnd.stage.boss_info_num];
										for(int i=0 ;i<resNotifyStageQuestEnd.stage.boss_info_num ;i++)
										{
											// Entries that are not dictionaries leave a null slot
											// in the array, so readers of boss_info must allow
											// null elements.
											Dictionary<object, object> dic_value_boss = list[i] as Dictionary<object, object>;
											if(dic_value_boss!=null)
											{
												resNotifyStageQuestEnd.stage.boss_info[i] = new Stage.StageBossAppearInfo();
												//出現ボスのID
												if(dic_value_boss.TryGetValue("boss_id",out obj))
													resNotifyStageQuestEnd.stage.boss_info[i].boss_id= Convert.ToUInt32(obj);
												//制限回数
												if(dic_value_boss.TryGetValue("appear_cnt",out obj))
													resNotifyStageQuestEnd.stage.boss_info[i].appear_cnt= Convert.ToUInt32(obj);
											}
										}
									}
									//NPC性別比率
									if(dic_value.TryGetValue("npc_male_rate",out obj))
										resNotifyStageQuestEnd.stage.npc_male_rate= Convert.ToUInt32(obj);
									//NPC情報テーブル
									if(dic_value.TryGetValue("npc_data_num",out obj))
										resNotifyStageQuestEnd.stage.npc_data_num= Convert.ToUInt32(obj);
									// Same count-driven pattern as boss_info: npc_data_num fixes
									// both the array size and how many list entries are read.
									if((resNotifyStageQuestEnd.stage.npc_data_num>0)&&dic_value.TryGetValue("npc_data",out objCookingRate))
									{
										object[] list = objCookingRate as object[];
										resNotifyStageQuestEnd.stage.npc_data = new Stage.StageNPCData[resNotifyStageQuestEnd.stage.npc_data_num];
										for(int i=0 ;i<resNotifyStageQuestEnd.stage.npc_data_num ;i++)
										{
											Dictionary<object, object> dic_value_npc = list[i] as Dictionary<object, object>;
											if(dic_value_npc!=null)
											{
												resNotifyStageQuestEnd.stage.npc_data[i]=new Stage.StageNPCData();
												//性別
												if(dic_value_npc.TryGetValue("sex",out obj))
													resNotifyStageQuestEnd.stage.npc_data[i].sex= (Stage.NPC_SEX)Convert.ToUInt32(obj);
												//髪
												if(dic_value_npc.TryGetValue("hair_id",out obj))
													resNotifyStageQuestEnd.stage.npc_data[i].hair_id= Convert.ToUInt32(obj);
												//顔
												if(dic_value_npc.TryGetValue("face_id",out obj))
													resNotifyStageQuestEnd.stage.npc_data[i].face_id= Convert.ToUInt32(obj);
												//体
												if(dic_value_npc.TryGetValue("body_id",out obj))
													resNotifyStageQuestEnd.stage.npc_data[i].body_id= Convert.ToUInt32(obj);
											}
										}
									}
									//テイストデータ
									if(dic_value.TryGetValue("taste_data",out objCookingRate))
									{
										object objElementFlgs;

										// There is no count field here: exactly four entries are
										// read, so the list needs at least four items. taste_data
										// and each element_flgs array are written into without
										// being created here, so they must already exist on a new
										// StageData; otherwise the write throws and the whole
										// reply becomes a decode error.
										object[] new_list = objCookingRate as object[];
										for(int i=0;i<4;i++)
										{
											Dictionary<object, object> dic_value_tasete = new_list[i] as Dictionary<object, object>;
											if(dic_value_tasete!=null)
											{
												//テイストパラメータ
												if(dic_value_tasete.TryGetValue("taste_param",out obj))
													resNotifyStageQuestEnd.stage.taste_data[i].taste_param= Convert.ToUInt32(obj);
												//レシピID
												if(dic_value_tasete.TryGetValue("recipe_id",out obj))
													resNotifyStageQuestEnd.stage.taste_data[i].recipe_id= Convert.ToUInt32(obj);
												//必要な料理エレメント
												if(dic_value_tasete.TryGetValue("element_flgs",out objElementFlgs))
												{
													object[] list = objElementFlgs as object[];
													for(int j=0;j<4;j++)
													{
														// The bounds check lets element_flgs be shorter than
														// four. With a list of 2, flags 0 and 1 are set and
														// flags 2 and 3 keep their previous values.
														if(list!=null && j<list.Length)
															resNotifyStageQuestEnd.stage.taste_data[i].element_flgs[j]= Convert.ToUInt32(list[j]);
													}
												}
											}
										}
									}
								}
							}
							//アイテムボックスに配置するかどうか
							resNotifyStageQuestEnd.use_item_box = false;

							//リザルト情報
							if(dic_value2.TryGetValue("reward_nums",out obj))
								resNotifyStageQuestEnd.reward_nums= Convert.ToUInt32(obj);
							// reward_nums is read from the top level of the reply, not from the
							// stage table. The reward array follows the same count-driven rules,
							// and without a reward_nums key the count stays at its default, so no
							// array is made.
							if((resNotifyStageQuestEnd.reward_nums>0)&&dic_value2.TryGetValue("reward_data",out objCookingRate))
							{
								object[] list = objCookingRate as object[];
								resNotifyStageQuestEnd.reward_data = new Stage.StageQuestRewardData[resNotifyStageQuestEnd.reward_nums];
								for(int i=0 ;i<resNotifyStageQuestEnd.reward_nums ;i++)
								{
									Dictionary<object, object> dic_value_npc = list[i] as Dictionary<object, object>;
									if(dic_value_npc!=null)
									{
										resNotifyStageQuestEnd.reward_data[i]=new Stage.StageQuestRewardData();
										//報酬の種類
										if(dic_value_npc.TryGetValue("reward",out obj))
											resNotifyStageQuestEnd.reward_data[i].reward= (Stage.STAGE_QUEST_REWARD)Convert.ToUInt32(obj);
										//ID
										if(dic_value_npc.TryGetValue("id",out obj))
											resNotifyStageQuestEnd.reward_data[i].id= Convert.ToUInt32(obj);
										//件数
										if(dic_value_npc.TryGetValue("num",out obj))
											resNotifyStageQuestEnd.reward_data[i].num= Convert.ToUInt32(obj);
									}
								}
							}

							//リトライ情報
							if(dic_value2.TryGetValue("retry_data",out obj))
							{
								Dictionary<object, object> dic_value = obj as Dictionary<object, object>;
								if(dic_value!=null)
								{
									// retry_data is only created when the reply holds a retry_data
									// table; otherwise the field keeps whatever a new
									// ResNotifyStageQuestEnd holds.
									resNotifyStageQuestEnd.retry_data=new IxtaVel.StageQuestRetryData();
									//宝玉
									if(dic_value.TryGetValue("jewel",out obj))
										resNotifyStageQuestEnd.retry_data.jewel= Convert.ToUInt32(obj);
									if(dic_value.TryGetValue("item_nums",out obj))
										resNotifyStageQuestEnd.retry_data.item_nums= Convert.ToUInt32(obj);
									// item_datas is sized from item_nums, which has to be read
									// first; a retry table with item_nums 0 yields no item array
									// even when item_datas is present.
									if((resNotifyStageQuestEnd.retry_data.item_nums>0)&&dic_value.TryGetValue("item_datas",out objCookingRate))
									{
										object[] list = objCookingRate as object[];
										resNotifyStageQuestEnd.retry_data.item_datas= new IxtaVel.StageQuestRetryItem[resNotifyStageQuestEnd.retry_data.item_nums];
										for(int i=0 ;i<resNotifyStageQuestEnd.retry_data.item_nums ;i++)
										{
											Dictionary<object, object> dic_value_npc = list[i] as Dictionary<object, object>;
											if(dic_value_npc!=null)
											{
												resNotifyStageQuestEnd.retry_data.item_datas[i]=new IxtaVel.StageQuestRetryItem();
												//ID
												if(dic_value_npc.TryGetValue("id",out obj))
													resNotifyStageQuestEnd.retry_data.item_datas[i].id= Convert.ToUInt32(obj);
												//件数
												if(dic_value_npc.TryGetValue("num",out obj))
													resNotifyStageQuestEnd.retry_data.item_datas[i].num= Convert.ToUInt32(obj);
											}
										}
									}
									//リトライまでの待ち時間
									if(dic_value.TryGetValue("retry_wait",out obj))
										resNotifyStageQuestEnd.retry_data.retry_wait= Convert.ToUInt32(obj);
								}
							}
							// use_item_box was set to false before the rewards were read, so a
							// missing key means false. Any nonzero integer, for example 2, becomes
							// true.
							if(dic_value2.TryGetValue("use_item_box",out obj))
							{
								int value = Convert.ToInt32(obj);
								if(value!=0){
									resNotifyStageQuestEnd.use_item_box = true;
								}else{
									resNotifyStageQuestEnd.use_item_box = false;
								}
							}
						}catch(Exception e){
							DebugUtil.LogError("error:" +e.Message );		// エラー出力
							DebugUtil.LogError(e.StackTrace);
							// Any exception from a cast, an index or Convert lands here, including
							// a negative number passed to ToUInt32, which overflows. Fields
							// decoded before the failure stay in the result that the callback
							// still receives.
							error = MessageConstant.NETWORK_ERROR_FAILED_JSON_DECODE;
							m_request.Request.SetErrorCode(error);
						}
					}
				}
				else
				{
					//本来、正常の場合はなにかがTableになって帰ってくる。
					DebugUtil.LogError("response is 0!!");
					// A successful transport that returns no table is reported as an unknown
					// error, not as a decode error.
					error = MessageConstant.NETWORK_ERROR_UNKNOWN_ERROR;
					m_request.Request.SetErrorCode(error);
				}
			}

			//コールバック
			if(m_notifyStageQuestEndCallback != null)
			{
				// The callback sees the local error, which may have been replaced above, together
				// with a result that may be only partly filled.
				m_notifyStageQuestEndCallback(error,resNotifyStageQuestEnd);
			}
		}

		//ステージクエストスキップチケット使用 初期化処理
		public void SetCallback(ReserveStageQuestStartCallback callback)
		{
			// Chosen by overload resolution on the delegate type; reserveStageQuestStartHandler
			// invokes this callback, and calling this again replaces the stored one.
			m_reserveStageQuestStartCallback = callback;
		}

		/// <summary>
		/// Decodes the reservation reply into four counts and the used item id, with the same error
		/// flow as the quest end handler; any absent key leaves its field at its default.
		/// </summary>
		private void reserveStageQuestStartHandler(uint error, ResCommunicateData res)
		{
			ResReserveStageQuestStart	ResReserveStageQuestStart = new ResReserveStageQuestStart();

			if (error == IxtaVel.MessageConstant.NETWORK_ERROR_NONE)
			{
				if(res.tbl != null)
				{
					object obj_value=null;

					if( res.tbl.TryGetValue( (uint)IxtaVel.Communicate.RESERVE_STAGE_QUEST_START, out obj_value ) ){

						try{
							Dictionary<object, object> dic_value2 = obj_value as Dictionary<object, object>;
							if(dic_value2==null)
							{
								DebugUtil.LogError("CommunicateManager: reserveStageQuestStartHandler RESERVE_STAGE_QUEST_START is null.");
								// As in the quest end handler, this return skips the callback and
								// leaves the error unchanged.
								return;
							}

							dic_value2 = convertDictionaryKeyToString(dic_value2);

							object obj;

							//-応答情報-----------------------------------------------------------------------------
							//予約前のアイテム数
							if(dic_value2.TryGetValue("item_init",out obj))
								ResReserveStageQuestStart.item_init= Convert.ToUInt32(obj);
							//消費したアイテム数
							if(dic_value2.TryGetValue("item_result",out obj))
								ResReserveStageQuestStart.item_result= Convert.ToUInt32(obj);
							//予約前の宝珠数
							if(dic_value2.TryGetValue("jewel_init",out obj))
								ResReserveStageQuestStart.jewel_init= Convert.ToUInt32(obj);
							//消費した宝珠数
							if(dic_value2.TryGetValue("jewel_result",out obj))
								ResReserveStageQuestStart.jewel_result= Convert.ToUInt32(obj);
							//使用したアイテムID
							if(dic_value2.TryGetValue("item_id",out obj))
								ResReserveStageQuestStart.item_id= Convert.ToUInt32(obj);
						}catch(Exception e){
							DebugUtil.LogError("error:" +e.Message );		// エラー出力
							DebugUtil.LogError(e.StackTrace);
							// Fields read before the failing one remain set in the result that is
							// passed to the callback.
							error = MessageConstant.NETWORK_ERROR_FAILED_JSON_DECODE;
							m_request.Request.SetErrorCode(error);
						}
					}
				}
				else
				{
					//本来、正常の場合はなにかがTableになって帰ってくる。
					DebugUtil.LogError("response is 0!!");
					error = MessageConstant.NETWORK_ERROR_UNKNOWN_ERROR;
					m_request.Request.SetErrorCode(error);
				}
			}

			//コールバック
			if(m_reserveStageQuestStartCallback != null)
			{
				m_reserveStageQuestStartCallback(error,ResReserveStageQuestStart);
			}
		}


		//システム情報通知 初期化処理
		public void SetCallback(GetSystemDataCallback callback)
		{
			// Stores the delegate that getSystemDataHandler calls at its end; a later call
			// replaces it.
			m_getSystemDataCallback = callback;
		}


		//システム情報通知
		private void getSystemDataHandler(uint error, ResCommunicateData res)
		{
			// login_bonus, shop_level_data and action_data are created inside the decode block, so
			// they are non-null in the result once decoding reaches them, even if the reply omits
			// those tables.
			SystemData			SystemData = new SystemData();

			if (error == IxtaVel.MessageConstant.NETWORK_ERROR_NONE)
			{
				if(res.tbl != null)
				{
					object obj_value=null;

					if( res.tbl.TryGetValue( (uint)IxtaVel.Communicate.GET_SYSTEM_DATA, out obj_value ) ){

						try{
							Dictionary<object, object> dic_value2 = obj_value as Dictionary<object, object>;
							if(dic_value2==null)
							{
								DebugUtil.LogError("CommunicateManager: getSystemDataHandler GET_SYSTEM_DATA is null.");
								return;
							}

							dic_value2 = convertDictionaryKeyToString(dic_value2);

							// obj is reused as the out slot for every scalar lookup.
							// ex_level_limit is converted with ToUInt16, so a value above 65535
							// overflows and ends in the decode error.
							object obj;

							//-応答情報-----------------------------------------------------------------------------
							if(dic_value2.TryGetValue("ex_level_limit",out obj))
								SystemData.ex_level_limit=Convert.ToUInt16(obj);

							//ログインボーナスデータ
							SystemData.login_bonus = new LoginBonusData();
							// Counts start at 0, so a reply without login_bonus, or without its
							// count keys, leaves history and sheet unallocated.
							SystemData.login_bonus.history_num=0;
							SystemData.login_bonus.sheet_num=0;

							// obj2 carries the nested tables and lists, so obj can keep being
							// reused for scalar fields while they are walked.
							object obj2;
							if(dic_value2.TryGetValue("login_bonus",out obj2))
							{
								Dictionary<object, object> dic_value = obj2 as Dictionary<object, object>;
								if(dic_value!=null)
								{
									if(dic_value.TryGetValue("history_num",out obj))
										SystemData.login_bonus.history_num=Convert.ToUInt32(obj);
									if(dic_value.TryGetValue("sheet_num",out obj))
										SystemData.login_bonus.sheet_num=Convert.ToUInt32(obj);

									if((SystemData.login_bonus.history_num>0)&&dic_value.TryGetValue("history",out obj2))
									{
										// history_num decides how many entries are read. A shorter
										// list or a value that is not an array throws and becomes
										// a decode error, and entries that are not dictionaries
										// leave null slots.
										object[] list = obj2 as object[];
										SystemData.login_bonus.history = new LoginBonusHistory[SystemData.login_bonus.history_num];
										for(int i=0 ;i<SystemData.login_bonus.history_num ;i++)
										{
											Dictionary<object, object> dic_value_hist = list[i] as Dictionary<object, object>;
											if(dic_value_hist!=null)
											{
												SystemData.login_bonus.history[i]=new LoginBonusHistory();
												//履歴ID
												if(dic_value_hist.TryGetValue("history_id",out obj))
													SystemData.login_bonus.history[i].history_id=Convert.ToUInt32(obj);
												//ログインボーナスシートID
												if(dic_value_hist.TryGetValue("sheet_id",out obj))
													SystemData.login_bonus.history[i].sheet_id=Convert.ToUInt32(obj);
												//獲得済み期間開始グリッド
												if(dic_value_hist.TryGetValue("start_grid",out obj))
													SystemData.login_bonus.history[i].start_grid=Convert.ToUInt32(obj);
												//獲得済み期間終了グリッド
												if(dic_value_hist.TryGetValue("end_grid",out obj))
													SystemData.login_bonus.history[i].end_grid=Convert.ToUInt32(obj);
												//次のログインボーナスシートID
												if(dic_value_hist.TryGetValue("next_history",out obj))
													SystemData.login_bonus.history[i].next_history=Convert.ToUInt32(obj);
												//グリッド未獲得時表示フラグ
												if(dic_value_hist.TryGetValue("visible",out obj))
												{
													// Any nonzero value, for example 1 or 5, means
													// visible; a missing key leaves visible at its
													// default.
													uint value=Convert.ToUInt32(obj);
													if(value==0)
													{
														SystemData.login_bonus.history[i].visible=false;
													}else{
														SystemData.login_bonus.history[i].visible=true;
													}
												}
											}
										}
									}
									if((SystemData.login_bonus.sheet_num>0)&&dic_value.TryGetValue("sheet",out obj2))
									{
										object[] list = obj2 as object[];
										SystemData.login_bonus.sheet = new LoginBonusSheet[SystemData.login_bonus.sheet_num];
										for(int i=0 ;i<SystemData.login_bonus.sheet_num ;i++)
										{
											Dictionary<object, object> dic_value_sheet = list[i] as Dictionary<object, object>;
											if(dic_value_sheet!=null)
											{
												SystemData.login_bonus.sheet[i]=new LoginBonusSheet();
												//ログインボーナスシートID
												if(dic_value_sheet.TryGetValue("sheet_id",out obj))
													SystemData.login_bonus.sheet[i].sheet_id=Convert.ToUInt32(obj);
												//グリッド数
												if(dic_value_sheet.TryGetValue("grid_num",out obj))
													SystemData.login_bonus.sheet[i].grid_num=Convert.ToUInt32(obj);
												//背景テクスチャID
												if(dic_value_sheet.TryGetValue("sheet_tex_id",out obj))
													SystemData.login_bonus.sheet[i].sheet_tex_id=Convert.ToUInt32(obj);
												//対応グリッド情報数
												SystemData.login_bonus.sheet[i].grid_info_num = 0;
												// Reset to 0 before the lookup, so a sheet without
												// grid_info_num gets no grid array.
												if(dic_value_sheet.TryGetValue("grid_info_num",out obj))
													SystemData.login_bonus.sheet[i].grid_info_num=Convert.ToUInt32(obj);

												if(SystemData.login_bonus.sheet[i].grid_info_num>0)
												{
													// The grid array is created whenever grid_info_num
													// is positive, even when the reply has no grid list;
													// in that case every slot stays null.
													SystemData.login_bonus.sheet[i].grid = new LoginBonusGrid[SystemData.login_bonus.sheet[i].grid_info_num];
													if(dic_value_sheet.TryGetValue("grid",out obj))
													{
														object[] grid_list = obj as object[];
														for(int y=0 ;y<SystemData.login_bonus.sheet[i].grid_info_num ;y++)
														{
															Dictionary<object, object> dic_value_grid = grid_list[y] as Dictionary<object, object>;
															if(dic_value_grid!=null)
															{
																SystemData.login_bonus.sheet[i].grid[y]=new LoginBonusGrid();
																//グリッド番号
																if(dic_value_grid.TryGetValue("grid_number",out obj))
																	SystemData.login_bonus.sheet[i].grid[y].grid_number=Convert.ToUInt32(obj);
																//グリッドUVアニメテクスチャID
																if(dic_value_grid.TryGetValue("grid_tex_id",out obj))
																	SystemData.login_bonus.sheet[i].grid[y].grid_tex_id=Convert.ToUInt32(obj);
																// アイテム数
																if(dic_value_grid.TryGetValue("item_num",out obj))
																	SystemData.login_bonus.sheet[i].grid[y].item_num=Convert.ToUInt32(obj);

																// Items nest one level deeper with the same rule:
																// item_num sizes the array and fixes how many
																// entries are read. With item_num 2, a list holding
																// one item throws and the whole reply becomes a
																// decode error.
																if(SystemData.login_bonus.sheet[i].grid[y].item_num>0)
																{
																	SystemData.login_bonus.sheet[i].grid[y].item = new LoginBonusItem[SystemData.login_bonus.sheet[i].grid[y].item_num];
																	if(dic_value_grid.TryGetValue("item",out obj))
																	{
																		object[] item_list = obj as object[];
																		for(int x=0 ;x<SystemData.login_bonus.sheet[i].grid[y].item_num ;x++)
																		{
																			Dictionary<object, object> dic_value_item = item_list[x] as Dictionary<object, object>;
																			if(dic_value_item!=null)
																			{
																				// bonus_name is set only when its value is a byte
																				// array, decoded as UTF-8. Any other type is skipped
																				// without error, and the name keeps its default.
																				SystemData.login_bonus.sheet[i].grid[y].item[x]=new LoginBonusItem();
																				//ボーナス種別
																				if(dic_value_item.TryGetValue("bonus_type",out obj))
																					SystemData.login_bonus.sheet[i].grid[y].item[x].bonus_type=(LOGIN_BONUS_TYPE)Convert.ToUInt32(obj);
																				//ボーナスID
																				if(dic_value_item.TryGetValue("bonus_id",out obj))
																					SystemData.login_bonus.sheet[i].grid[y].item[x].bonus_id=Convert.ToUInt32(obj);
																				//ボーナス個数
																				if(dic_value_item.TryGetValue("bonus_num",out obj))
																					SystemData.login_bonus.sheet[i].grid[y].item[x].bonus_num=Convert.ToUInt32(obj);
																				//アイコンID
																				if(dic_value_item.TryGetValue("icon_id",out obj))
																					SystemData.login_bonus.sheet[i].grid[y].item[x].icon_id=Convert.ToUInt32(obj);
																				//MST参照不要な場合はボーナス名
																				if(dic_value_item.TryGetValue("bonus_name",out obj))
																					if(obj is byte[])
																						SystemData.login_bonus.sheet[i].grid[y].item[x].bonus_name = System.Text.Encoding.UTF8.GetString((byte[])obj);
																			}
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
							// Always created; num, price and area are filled only when the reply
							// holds a shop_level_data table.
							SystemData.shop_level_data = new ShopLevelData();

							if(dic_value2.TryGetValue("shop_level_data",out obj2))
							{
								Dictionary<object, object> dic_value = obj2 as Dictionary<object, object>;
								if(dic_value!=null)
								{
									SystemData.shop_level_data.num=0;
									if(dic_value.TryGetValue("num",out obj))
										SystemData.shop_level_data.num=Convert.ToUInt32(obj);

									// price and area are each allocated with num entries before
									// their lists are looked up, so a missing list gives an array
									// of zeros. Both lists are read by index up to num, so a
									// shorter list throws and a value that is not an array gives a
									// null list that throws.
									if(SystemData.shop_level_data.num>0)
									{
										SystemData.shop_level_data.price = new uint[SystemData.shop_level_data.num];
										if(dic_value.TryGetValue("price",out obj2))
										{
											object[] list = obj2 as object[];
											for(int i=0 ;i<SystemData.shop_level_data.num ;i++)
											{
												SystemData.shop_level_data.price[i]=Convert.ToUInt32(list[i]);
											}
										}
										SystemData.shop_level_data.area = new uint[SystemData.shop_level_data.num];
										if(dic_value.TryGetValue("area",out obj2))
										{
											object[] list = obj2 as object[];
											for(int i=0 ;i<SystemData.shop_level_data.num ;i++)
											{
												SystemData.shop_level_data.area[i]=Convert.ToUInt32(list[i]);
											}
										}
									}
								}
							}
							// Each scalar setting below is assigned in both branches, so the
							// result does not depend on the field's initial value; absent keys
							// give 0 unless stated otherwise.
							if (dic_value2.TryGetValue("recipe_num_max", out obj))
							{
								SystemData.recipe_num_max = Convert.ToUInt32(obj);
							}
							else
							{
								SystemData.recipe_num_max = 0;
							}

							if (dic_value2.TryGetValue("retry_ticket_cost", out obj))
							{
								SystemData.retry_ticket_cost = Convert.ToUInt32(obj);
							}
							else
							{
								SystemData.retry_ticket_cost = 0;
							}
							if (dic_value2.TryGetValue("rapid_order_ticket_cost", out obj))
							{
								SystemData.rapid_order_ticket_cost = Convert.ToUInt32(obj);
							}
							else
							{
								SystemData.rapid_order_ticket_cost = 0;
							}
							if (dic_value2.TryGetValue("retry_jewel_cost", out obj))
							{
								SystemData.retry_jewel_cost = Convert.ToUInt32(obj);
							}
							else
							{
								SystemData.retry_jewel_cost = 0;
							}
							if (dic_value2.TryGetValue("rapid_order_jewel_cost", out obj))
							{
								SystemData.rapid_order_jewel_cost = Convert.ToUInt32(obj);
							}
							else
							{
								SystemData.rapid_order_jewel_cost = 0;
							}
							if (dic_value2.TryGetValue("master_tap_interval", out obj))
							{
								SystemData.master_tap_interval = Convert.ToUInt32(obj);
							}
							else
							{
								// master_tap_interval is the only setting in this run whose absent
								// value is not 0: a reply without it yields 300.
								SystemData.master_tap_interval = 300;
							}
							if (dic_value2.TryGetValue("door_movable_flag", out obj))
							{
								SystemData.door_movable_flag = Convert.ToUInt32(obj);
							}
							else
							{
								SystemData.door_movable_flag = 0;
							}
							if (dic_value2.TryGetValue("enable_invite", out obj))
							{
								SystemData.enable_invite = Convert.ToUInt32(obj);
							}
							else
							{
								SystemData.enable_invite = 0;
							}
							if (dic_value2.TryGetValue("update_date_interval", out obj))
							{
								SystemData.update_date_interval = Convert.ToUInt32(obj);
							}
							else
							{
								SystemData.update_date_interval = 0;
							}
							if (dic_value2.TryGetValue("remitting_permission_flag", out obj))
							{
								SystemData.remitting_permission_flag = Convert.ToUInt32(obj);
							}
							else
							{
								SystemData.remitting_permission_flag = 0;
							}
							if (dic_value2.TryGetValue("idol_meal_normal_point", out obj))
							{
								SystemData.idol_meal_normal_point = Convert.ToUInt32(obj);
							}
							else
							{
								SystemData.idol_meal_normal_point = 0;
							}
							if (dic_value2.TryGetValue("idol_meal_like_point", out obj))
							{
								SystemData.idol_meal_like_point = Convert.ToUInt32(obj);
							}
							else
							{
								SystemData.idol_meal_like_point = 0;
							}
							if (dic_value2.TryGetValue("idol_meal_favorite_point", out obj))
							{
								SystemData.idol_meal_favorite_point = Convert.ToUInt32(obj);
							}
							else
							{
								SystemData.idol_meal_favorite_point = 0;
							}
							if (dic_value2.TryGetValue("idol_meal_recommend_point", out obj))
							{
								SystemData.idol_meal_recommend_point = Convert.ToUInt32(obj);
							}
							else
							{
								SystemData.idol_meal_recommend_point = 0;
							}
							// アクション制御データ.
							SystemData.action_data = new Restaurant.ActionCtrlData();
							// action_data is created before the reply is checked, and entries are
							// added with Add, so dataList and infoList must already exist on a new
							// ActionCtrlData.
							if (dic_value2.TryGetValue("action_data", out obj2))
							{
								Dictionary<object, object> dic_value = obj2 as Dictionary<object, object>;
								if (dic_value != null)
								{
									// アクションデータ.
									if (dic_value.TryGetValue("data_list", out obj))
									{
										// The foreach evaluates obj as object[] once before
										// looping, so reusing obj as the out slot inside the loop
										// does not disturb the enumeration. A value that is not an
										// array makes the cast null, the foreach throws, and the
										// reply becomes a decode error.
										foreach (object data in obj as object[])
										{
											// Unlike the fixed-size arrays above, entries that are
											// not dictionaries are skipped rather than stored as
											// null. dataList therefore holds only valid entries,
											// and its positions shift against the reply's indices
											// when any are skipped.
											Dictionary<object, object> dic = data as Dictionary<object, object>;
											if (dic != null)
											{
												Restaurant.ActionData act_data = new Restaurant.ActionData();

												if(dic.TryGetValue("action_id",out obj))
													act_data.action_id = Convert.ToInt32(obj);

												// バイナリ.
												if (dic.TryGetValue("bin", out obj))
												{
													// The bytes are copied into a new array owned by
													// act_data. A bin value that is not a byte array
													// makes bin_data null, so the Length access throws
													// and the whole reply fails as a decode error.
													byte[] bin_data = obj as byte[];
													act_data.bin = new byte[bin_data.Length];
													Array.Copy(bin_data, act_data.bin, bin_data.Length);
												}
												// Appended even when action_id or bin is missing;
												// those fields then keep their defaults.
												SystemData.action_data.dataList.Add(act_data);
											}
										}
									}
									// アクション情報.
									if (dic_value.TryGetValue("info_list", out obj))
									{
										// Same single evaluation and skipping rules as data_list;
										// info entries are appended in the order of the reply.
										foreach (object info in obj as object[])
										{
											Dictionary<object, object> dic = info as Dictionary<object, object>;
											if (dic != null)
											{
												// type is cast from a signed integer, so a value
												// matching no named ACTION_TYPE member is kept as a
												// raw number without error.
												Restaurant.ActionInfo act_info = new Restaurant.ActionInfo();

												// ID.
												if(dic.TryGetValue("id",out obj))
													act_info.id = Convert.ToInt32(obj);

												// タイプ.
												if(dic.TryGetValue("type", out obj))
													act_info.type = (Restaurant.ACTION_TYPE)Convert.ToInt32(obj);

												// ターゲット.
												if(dic.TryGetValue("target", out obj))
													act_info.target = Convert.ToInt32(obj);

												// 優先順位.
												if(dic.TryGetValue("priority", out obj))
													act_info.priority = Convert.ToInt32(obj);

												// アクションID.
												if(dic.TryGetValue("action_id", out obj))
													act_info.action_id = Convert.ToInt32(obj);

												// 制御フラグ.
												if(dic.TryGetValue("ctrl_flg", out obj))
													act_info.ctrl_flg = Convert.ToUInt32(obj);

												// ウェイト.
												if(dic.TryGetValue("weight", out obj))
													act_info.weight = Convert.ToUInt32(obj);

												// コアターゲット.
												if (dic.TryGetValue("core", out obj))
													act_info.core = Convert.ToInt32(obj);
												
												SystemData.action_data.infoList.Add(act_info);
											}
										}
									}
								}
							}
						}catch(Exception e){
							DebugUtil.LogError("error:" +e.Message );		// エラー出力
							DebugUtil.LogError(e.StackTrace);
							// Anything decoded before the exception, such as the login bonus data
							// or the shop level data, is still passed to the callback.
							error = MessageConstant.NETWORK_ERROR_FAILED_JSON_DECODE;
							m_request.Request.SetErrorCode(error);
						}
					}
				}
				else
				{
					//本来、正常の場合はなにかがTableになって帰ってくる。
					DebugUtil.LogError("response is 0!!");
					error = MessageConstant.NETWORK_ERROR_UNKNOWN_ERROR;
					m_request.Request.SetErrorCode(error);
				}
			}

			//コールバック
			if(m_getSystemDataCallback != null)
			{
				m_getSystemDataCallback(error,SystemData);
			}
		}

		//テーマ調理設定情報通知 初期化処理
		public void SetCallback(GetThemeCookingSettingDataCallback callback)
		{
			// Only stores the delegate; a later call with the same delegate type replaces it.
			m_getThemeCookingSettingDataCallback = callback;
		}
	}
}
