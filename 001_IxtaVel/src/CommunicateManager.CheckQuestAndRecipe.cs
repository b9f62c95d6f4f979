/*
 * Turns decoded server replies into quest, outing-ranking, NPC-parameter and recipe structures,
 * with one handler per reply kind, and hands each result to a callback stored earlier through a
 * SetCallback overload. Every handler takes the same path. When the incoming error is zero and
 * res.tbl is non-null, it looks up its own numeric section and re-keys that map with
 * convertDictionaryKeyToString. It then copies fields by string name into a freshly made result
 * object, skipping any key that is absent. Any exception during parsing is logged and becomes
 * error 20, and a null table becomes error 57344; both are also stored on m_request.Request
 * through SetErrorCode. The callback then gets the error and whatever was filled in, unless the
 * section is present but not a map, where the handler returns first.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Restaurant;
using Stage;
using IxtaVel;


/// <summary>
/// 通信に関する処理全般
/// </summary>
public partial class CommunicateManager
{
	/// <summary>
	/// サーバ通信を行うクラス
	/// </summary>
	private partial class CommunicateRequest 	
	{
		/// <summary>
		/// Parses the quest check reply into four groups: success_list, failure_list, open_list and
		/// the positional stage_quest array. The filled CheckQuestList goes to m_checkQuestCallback
		/// by ref.
		/// </summary>
		void checkQuestHandler( uint error, IxtaVel.ResCommunicateData res )
		{
			// The list is created before any check, so error paths that reach the callback still
			// hand it a non-null, default list.
			IxtaVel.CheckQuestList list = new IxtaVel.CheckQuestList();
			
			// A non-zero error from the transport skips parsing and reaches the callback
			// unchanged.
			if( error == 0 )
			{
				// A missing section key 4354 is not an error: the list stays empty and error stays
				// 0. Only a null table sets 57344.
				if( res.tbl != null )
				{
					object objV;
					
					if( res.tbl.TryGetValue( 4354u, out objV ) )
					{
						// Everything below relies on this catch. A missing array (an `as` cast
						// gives null and .Length throws), a value Convert cannot turn into a
						// number, or a too-short positional array ends up here as error 20.
						try
						{
							
							
							Dictionary<object,object> objDic =  objV as Dictionary<object,object>;
							if( objDic == null )
							{
								// This return sits inside the try, so neither the catch nor the
								// callback at the end runs. Error stays 0 and nothing is set on
								// the request.
								DebugUtil.LogError( "QuestWork: checkQuestHandler CHECK_QUEST is null." );                            
								return;
							}
							// The result replaces objDic, and every later lookup uses string keys
							// such as "success_list" against it.
							objDic = convertDictionaryKeyToString( objDic );
							
							object val;
							if(objDic.TryGetValue("success_list",out val))
							{
								// If success_list is present but not an object array, objValArray
								// is null and the next line throws, which is caught as error 20.
								object[] objValArray = val as object[];
								
								// The count comes from the reply array's length. With zero entries
								// the success array is never allocated and keeps whatever default
								// CheckQuestList gives it.
								list.success_nums = objValArray.Length;
								
								if(list.success_nums > 0)
								{
									// Elements are written in place through list.success[i]
									// without being constructed here.
									list.success = new SuccessQuest[list.success_nums];
									
									for(int i=0;i<list.success_nums;i++)
									{
										// An entry that is not a map is skipped, but it is still
										// counted in success_nums and its slot keeps default
										// values.
										Dictionary<object,object> objData = objValArray[i] as Dictionary<object,object>;
										if(objData != null)
										{
											
											if(objData.TryGetValue("qid",out val))
											{
												// Convert.ToInt32 accepts any numeric MessagePack
												// type. A value outside the int range throws and
												// turns the whole reply into error 20.
												list.success[i].qid = System.Convert.ToInt32(val);
											}
											
											if(objData.TryGetValue("reward_name",out val))
											{
												// Strings arrive as raw UTF-8 bytes. A value of any
												// other type, even a string, leaves reward_name
												// unset.
												if (val is System.Byte[])
													list.success[i].reward_name = Encoding.UTF8.GetString((byte[])val);
											}
											
											// Rewards are a nested list of maps with "type" and
											// "reward". reward_num is its length, and reward_list
											// is allocated only when it is positive.
											if(objData.TryGetValue("reward",out val))
											{
												object[] objValReward = val as object[];
												
												list.success[i].reward_num = objValReward.Length;
												
												if(list.success[i].reward_num > 0)
												{
													list.success[i].reward_list = new QuestReward[list.success[i].reward_num];
													
													for(int j=0;j<list.success[i].reward_num;j++)
													{
														// As with the outer list, a non-map reward entry
														// keeps default values but is still counted in
														// reward_num.
														Dictionary<object,object> objDatar = objValReward[j] as Dictionary<object,object>;
														
														if(objDatar != null)
														{
															
															
															if(objDatar.TryGetValue("type",out val))
															{
																list.success[i].reward_list[j].reward_type = System.Convert.ToInt32(val);
															}
															
															if(objDatar.TryGetValue("reward",out val))
															{
																list.success[i].reward_list[j].reward = System.Convert.ToInt32(val);
															}
															
														}
													}
													
												}
											}
											
											// The quest's own "type" is read after its rewards.
											// The key is looked up in objData, not in the reward
											// maps, so there is no clash with the reward "type".
											if(objData.TryGetValue("type",out val))
											{
												list.success[i].type = System.Convert.ToInt32(val);
											}
											
										}
									}
									
								}
							}
							
							
							
							
							
							// failure_list carries only qid, type and a byte-array name. It
							// follows the same count, allocate-if-positive and skip-non-map rules
							// as success_list.
							if(objDic.TryGetValue("failure_list",out val))
							{
								object[] objValArray = val as object[];
								
								list.failure_nums = objValArray.Length;
								
								if(list.failure_nums > 0)
								{
									// failure stays unallocated when the list is empty, so readers
									// must check failure_nums before indexing.
									list.failure = new FailureQuest[list.failure_nums];
									
									for(int i=0;i<list.failure_nums;i++)
									{
										Dictionary<object,object> objData = objValArray[i] as Dictionary<object,object>;
										if(objData != null)
										{
											
											
											if(objData.TryGetValue("qid",out val))
											{
												list.failure[i].qid = System.Convert.ToInt32(val);
											}
											
											
											
											if(objData.TryGetValue("type",out val))
											{
												list.failure[i].type = System.Convert.ToInt32(val);
											}
											
											
											
											// The name is taken only when it is a byte array, as
											// in the other string fields.
											if(objData.TryGetValue("name",out val))
											{
												if (val is System.Byte[])
													list.failure[i].name = Encoding.UTF8.GetString((byte[])val);
											}
											
										}
									}
									
								}
							}
							
							
							
							// open_list holds the quests currently running, with text, rewards,
							// progress counters, limits and the recipe requirement block.
							if(objDic.TryGetValue("open_list",out val))
							{
								object[] objValArray = val as object[];
								
								list.open_nums = objValArray.Length;
								
								if(list.open_nums > 0)
								{
									// As with the other lists, open is allocated only for a
									// positive count, and its elements are filled in place.
									list.open = new OpenQuest[list.open_nums];
									
									for(int i=0;i<list.open_nums;i++)
									{
										Dictionary<object,object> objData = objValArray[i] as Dictionary<object,object>;
										if(objData != null)
										{
											
											
											if(objData.TryGetValue("qid",out val))
											{
												list.open[i].qid = System.Convert.ToInt32(val);
											}
											
											
											// name, comment and reward_name share one rule: each
											// is decoded from UTF-8 bytes and is left unset for
											// any other value type.
											if(objData.TryGetValue("name",out val))
											{
												if (val is System.Byte[])
													list.open[i].name = Encoding.UTF8.GetString((byte[])val);
											}
											
											
											if(objData.TryGetValue("comment",out val))
											{
												if (val is System.Byte[])
													list.open[i].comment = Encoding.UTF8.GetString((byte[])val);
											}
											
											
											if(objData.TryGetValue("reward_name",out val))
											{
												if (val is System.Byte[])
													list.open[i].reward_name = Encoding.UTF8.GetString((byte[])val);
											}
											
											
											// Same reward layout and counting as in success_list,
											// written into this open quest's reward_list.
											if(objData.TryGetValue("reward",out val))
											{
												object[] objValReward = val as object[];
												
												list.open[i].reward_num = objValReward.Length;
												
												if(list.open[i].reward_num > 0)
												{
													list.open[i].reward_list = new QuestReward[list.open[i].reward_num];
													
													for(int j=0;j<list.open[i].reward_num;j++)
													{
														Dictionary<object,object> objDatar = objValReward[j] as Dictionary<object,object>;
														
														if(objDatar != null)
														{
															
															
															if(objDatar.TryGetValue("type",out val))
															{
																list.open[i].reward_list[j].reward_type = System.Convert.ToInt32(val);
															}
															
															if(objDatar.TryGetValue("reward",out val))
															{
																list.open[i].reward_list[j].reward = System.Convert.ToInt32(val);
															}
															
														}
													}
													
												}
											}
											
											if(objData.TryGetValue("type",out val))
											{
												list.open[i].type = System.Convert.ToInt32(val);
											}
											
											if(objData.TryGetValue("progress_now",out val))
											{
												list.open[i].progress_now = System.Convert.ToInt32(val);
											}
											if(objData.TryGetValue("progress_end",out val))
											{
												list.open[i].progress_end = System.Convert.ToInt32(val);
											}
											// all_num and local_num use ToInt16. A value such as
											// 40000 exceeds 32767 and throws OverflowException,
											// which fails the whole reply with error 20.
											if(objData.TryGetValue("all_num", out val))
											{
												list.open[i].all_num = System.Convert.ToInt16(val);
											}
											if(objData.TryGetValue("local_num", out val))
											{
												list.open[i].local_num = System.Convert.ToInt16(val);
											}
                                            
											// The plain Convert here is the same System.Convert
											// the other lines name in full.
											if(objData.TryGetValue("limit",out val))
											{
												list.open[i].limit = Convert.ToInt32(val);
											}
											
											
											// The reply's texture_id is stored in the icon field.
											if(objData.TryGetValue("texture_id",out val))
											{
												list.open[i].icon = System.Convert.ToInt32(val);
											}
											
											
											// tab is the last plain field. The recipe block below
											// is handled separately because it depends on
											// require_recipe.
											if(objData.TryGetValue("tab",out val))
											{
												list.open[i].tab = System.Convert.ToInt32(val);
											}

                                            //
                                            // レシピ系クエスト情報取得
                                            //

                                            //クエスト情報初期化
                                            list.open[i].recipe_data = new QuestRecipeData();

                                            //料理要求する
											if(objData.TryGetValue("require_recipe",out val))
                                            {
                                                // recipe_data has just been replaced with a new
                                                // QuestRecipeData for this quest, so nothing carries
                                                // over between quests. ToBoolean turns any non-zero
                                                // number into true.
                                                list.open[i].recipe_data.requireCook = System.Convert.ToBoolean(val);

                                                // recipe_progress is read only when the quest asks
                                                // for cooking. Otherwise recipeProgress is never
                                                // assigned by this handler.
                                                if( list.open[i].recipe_data.requireCook )
                                                {
                                                    object recipeProgress;

                                                    //料理要求するのであれば、進捗情報を取得する
    											    if( objData.TryGetValue("recipe_progress",out recipeProgress))
                                                    {
                                                        // recipeProgress is reused below as the out variable
                                                        // for each entry's fields. The foreach has already
                                                        // captured valArray, so overwriting the variable
                                                        // does not disturb the loop.
                                                        object[] valArray = recipeProgress as object[];
                                                        // A missing recipe_progress key leaves the
                                                        // dictionary unassigned here even when requireCook
                                                        // is true.
                                                        list.open[i].recipe_data.recipeProgress = new Dictionary<int, int>();

                                                        // A recipe_progress value that is not an array makes
                                                        // valArray null, and the foreach throws, which is
                                                        // caught as error 20.
                                                        foreach( object valIndex in valArray )
                                                        {
                                                            Dictionary<object,object> dicProgress = valIndex as Dictionary<object, object>;

                                                            if( dicProgress != null )
                                                            {
                                                                // A missing recipe_id or progress key counts as 0,
                                                                // so an entry without recipe_id is stored under
                                                                // recipe id 0.
                                                                int reicepeId = 0;
                                                                int progress = 0;
                                                                
                                                                if ( dicProgress.TryGetValue( "recipe_id", out recipeProgress ) )
                                                                    reicepeId = System.Convert.ToInt32( recipeProgress );
                                                                
                                                                if ( dicProgress.TryGetValue( "progress", out recipeProgress ) )
                                                                    progress = System.Convert.ToInt32( recipeProgress );
                                                           

                                                                //同じレシピIdが複数含まれている場合は、進捗率の低い方を採用する
                                                                if( list.open[i].recipe_data.recipeProgress.ContainsKey(reicepeId))
                                                                {
                                                                    // The lower progress wins for a repeated id. For
                                                                    // example, entries (7, 50) then (7, 30) store 30,
                                                                    // and a later (7, 80) leaves it at 30.
                                                                    if( list.open[i].recipe_data.recipeProgress[reicepeId] > progress )
                                                                        list.open[i].recipe_data.recipeProgress[reicepeId] = progress;
                                                                }
                                                                else
                                                                {
                                                                    // First sight of an id; Add is safe because
                                                                    // ContainsKey was just checked.
                                                                    list.open[i].recipe_data.recipeProgress.Add(reicepeId, progress);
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
							
							// These two are reset before the lookup, so they read 0 when
							// stage_quest is absent. time_limit and remain_time are written only
							// when it is present.
							list.stage_quest.happen_nums = 0;
							list.stage_quest.end_quest_id = 0;
							
							// The loop body runs exactly once and contains no break, so it only
							// groups the stage quest parsing.
							do
							{
							if(objDic.TryGetValue("stage_quest",out val))
							{
								// stage_quest is positional rather than keyed: [0] is the list of
								// started quests, [1] the end quest id, [2] a time limit and [3]
								// the remaining time.
								object[] objValArray = val as object[];
								
								// new_quest_id and quest_info are only initialised here. Neither
								// is filled from the reply in this handler.
								list.stage_quest.new_quest_id = 0;
								
								list.stage_quest.quest_info = new Stage.StageQuestInfo();
								list.stage_quest.quest_info.quest_id = 0;
								
								// Each entry of objDataArray is itself a positional array. Indexes
								// 0–4, 6 and 7 are scalars, 8 and 9 are reward lists, and index 5
								// is not read.
								object[] objDataArray = objValArray[0] as object[];
								
								// happen_nums is a uint count. The int loop index below is
								// compared against it and stays within range for any real array
								// length.
								list.stage_quest.happen_nums = System.Convert.ToUInt32(objDataArray.Length);
								
								if(list.stage_quest.happen_nums > 0)
								{
									list.stage_quest.happen_info = new Stage.StageQuestInfo[list.stage_quest.happen_nums];
									
									for(int i=0;i<list.stage_quest.happen_nums;i++)
									{
										
										// A non-array entry makes objData null, and the next index
										// throws, so one malformed entry fails the whole reply
										// with error 20.
										object[] objData = objDataArray[i] as object[];
										list.stage_quest.happen_info[i] = new Stage.StageQuestInfo();
										
										// The casts to STAGE_GENRE and STAGE_QUEST_TAB_TYPE accept
										// any int the server sends, whether or not it names an
										// enum member.
										list.stage_quest.happen_info[i].quest_id = System.Convert.ToUInt32(objData[0]);
										list.stage_quest.happen_info[i].genre = (Stage.STAGE_GENRE)System.Convert.ToInt32(objData[1]);
										list.stage_quest.happen_info[i].level = System.Convert.ToUInt32(objData[2]);
										list.stage_quest.happen_info[i].stage_id = System.Convert.ToUInt32(objData[3]);
										list.stage_quest.happen_info[i].tab_type = (Stage.STAGE_QUEST_TAB_TYPE)System.Convert.ToInt32(objData[4]);
										list.stage_quest.happen_info[i].icon_id = System.Convert.ToUInt32(objData[6]);
										
										// Counters, flags and retry_wait do not come from the
										// reply. Each newly reported quest starts cleared.
										list.stage_quest.happen_info[i].order_cnt = 0;
										list.stage_quest.happen_info[i].clear_cnt = 0;
										
										list.stage_quest.happen_info[i].exec_flg = false;
										list.stage_quest.happen_info[i].order_flg = false;
										list.stage_quest.happen_info[i].clear_flg = false;
										
										list.stage_quest.happen_info[i].retry_wait = 0;
										// time_limit is the only timing value read per quest.
										// ToUInt32 throws on a negative value, ending in error 20.
										list.stage_quest.happen_info[i].time_limit = System.Convert.ToUInt32(objData[7]);
										
										// Rewards are [kind, id, num] triples. Unlike the keyed
										// lists above, the reward array is allocated even when
										// empty, so a quest with no first rewards gets a
										// zero-length array rather than none.
										object[] objDataF = objData[8] as object[];
										list.stage_quest.happen_info[i].first_reward_num = System.Convert.ToUInt32(objDataF.Length);
										// The array is sized by first_reward_num, which must equal
										// objDataF's length for the loop below to stay in bounds.
										list.stage_quest.happen_info[i].first_reward_data = new Stage.StageQuestRewardData[list.stage_quest.happen_info[i].first_reward_num];
										
										for(int j=0;j<list.stage_quest.happen_info[i].first_reward_num;j++)
										{
											object[] objDatar = objDataF[j] as object[];
											list.stage_quest.happen_info[i].first_reward_data[j] = new Stage.StageQuestRewardData();
											
											list.stage_quest.happen_info[i].first_reward_data[j].reward = (Stage.STAGE_QUEST_REWARD)System.Convert.ToInt32(objDatar[0]);
											list.stage_quest.happen_info[i].first_reward_data[j].id = System.Convert.ToUInt32(objDatar[1]);
											list.stage_quest.happen_info[i].first_reward_data[j].num = System.Convert.ToUInt32(objDatar[2]);
										}
										
										// objDataF is reused for index 9, the second reward list,
										// which follows the same triple layout and empty-array
										// rule.
										objDataF = objData[9] as object[];
										list.stage_quest.happen_info[i].second_reward_num = System.Convert.ToUInt32(objDataF.Length);
										list.stage_quest.happen_info[i].second_reward_data = new Stage.StageQuestRewardData[list.stage_quest.happen_info[i].second_reward_num];
										
										for(int j=0;j<list.stage_quest.happen_info[i].second_reward_num;j++)
										{
											object[] objDatar = objDataF[j] as object[];
											list.stage_quest.happen_info[i].second_reward_data[j] = new Stage.StageQuestRewardData();
											
											list.stage_quest.happen_info[i].second_reward_data[j].reward = (Stage.STAGE_QUEST_REWARD)System.Convert.ToInt32(objDatar[0]);
											list.stage_quest.happen_info[i].second_reward_data[j].id = System.Convert.ToUInt32(objDatar[1]);
											list.stage_quest.happen_info[i].second_reward_data[j].num = System.Convert.ToUInt32(objDatar[2]);
										}
									}
								}
								
								// These reads come after the happen list is filled. If the outer
								// array has fewer than four elements, the throw leaves happen_info
								// filled but these three fields stale.
								list.stage_quest.end_quest_id = System.Convert.ToUInt32(objValArray[1]);
								list.stage_quest.time_limit = System.Convert.ToUInt32(objValArray[2]);
								list.stage_quest.remain_time = System.Convert.ToUInt32(objValArray[3]);
							}
							}while(false);
						}
                        catch (System.Exception e)
                        {                      
							// The callback still runs after this catch and receives the partly
							// filled list along with error 20.
							DebugUtil.LogError("error:" + e.Message);                          
                            DebugUtil.LogError(e.StackTrace);
                            
							// The error is both stored on the request and kept in the local
							// variable that the callback receives.
							error = 20u;
							m_request.Request.SetErrorCode(error);
						}
					}
				}
				else
				{                   
                    DebugUtil.LogError("response is 0!!");                    
					// This is reached only for a zero incoming error with a null table, and it
					// sets the same code on the request as the local one.
					error = 57344u;
					m_request.Request.SetErrorCode(error);
				}
				
			}
			
			// Without a registered callback the parsed list is simply dropped. The list is passed
			// by ref, so the callback may replace it.
			if (m_checkQuestCallback != null)
			{
				m_checkQuestCallback(error, ref list);
			}
			
		}
		
		/// <summary>
		/// The SetCallback overloads differ only by delegate type, and each stores into the field
		/// its own handler invokes. Registering a second callback of the same type replaces the
		/// first.
		/// </summary>
		public void SetCallback (GetRankingForOutingListCallback callback)
		{
			m_getRankingForOutingListCallback = callback;
		}
		
		
	
		/// <summary>
		/// Parses the outing ranking reply and passes it to m_getRankingForOutingListCallback. As
		/// in the quest handler, the early return below skips the callback.
		/// </summary>
		void getRankingForOutingListHandler( uint error, IxtaVel.ResCommunicateData res )
		{
			// A fresh list per reply, so the callback never sees entries from an earlier request.
			IxtaVel.RankingForOutingList list = new IxtaVel.RankingForOutingList();
			
			if( error == 0 )
			{
				if( res.tbl != null )
				{
					object objV;
					
					// As in the quest handler, a missing section key leaves the list empty with
					// error 0.
					if( res.tbl.TryGetValue( 6400u, out objV ) )
					{
						try
						{
							
							
							// The reply must be a map. Anything else logs and takes the early
							// return described above, with error left at 0.
							Dictionary<object,object> objDic =  objV as Dictionary<object,object>;
							if( objDic == null )
							{
								DebugUtil.LogError( "CommunicateManager: getRankingForOutingListHandler GET_RANKING_FOR_OUTING_LIST is null." );                            
								return;
							}
							objDic = convertDictionaryKeyToString( objDic );
							
							// total_num is forced to 0 first, so a missing key means no entries
							// are parsed.
							list.total_num = 0;
							object val;
							
							// total_num drives the allocation below, not the length of the list
							// array.
							if( objDic.TryGetValue("total_num", out val ) )
							{
								list.total_num = System.Convert.ToUInt32( val );
							}
							
							// More than 100 entries is treated as invalid: error 256 is set on the
							// request, the list is left unparsed and the callback gets the error.
							if( list.total_num > 100 )
							{
								error = 256u;
								m_request.Request.SetErrorCode (error);
							}
							else if( list.total_num > 0 )
							{
								// When total_num is positive but "list" is absent, list.list stays
								// unassigned while total_num reports entries.
								if(objDic.TryGetValue("list",out val))
								{
									// A non-array value makes objValArray null, and indexing it
									// below throws, which is caught as error 20.
									object[] objValArray = val as object[];
									
									// The array is sized from total_num. With total_num 3 and only
									// two entries, i = 2 indexes past the end and the reply fails
									// as error 20; extra entries beyond total_num are ignored.
									list.list = new RankingForOutingData[list.total_num];
									
									for(int i = 0 ; i < list.total_num ; i++)
									{
										// A non-map entry leaves list.list[i] at its array default
										// and is not constructed.
										Dictionary<object,object> objData = objValArray[i] as Dictionary<object,object>;
										
										if(objData != null)
										{													
											// Entries are constructed here before their fields are
											// set, unlike the quest entries, which are filled in
											// place.
											list.list[i] = new RankingForOutingData();
											
											if(objData.TryGetValue("uid",out val))
											{
												list.list[i].uid = System.Convert.ToUInt32(val);
											}
											if(objData.TryGetValue("user_name",out val))
											{
												// user_name is kept only when sent as UTF-8 bytes.
												if (val is System.Byte[])
													list.list[i].user_name = Encoding.UTF8.GetString((byte[])val);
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
							
							// Any exception during parsing fails the whole ranking reply with
							// error 20, and the callback gets the partly parsed list.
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
			
			// The list is passed by value here, unlike the quest callback, which takes it by ref.
			if (m_getRankingForOutingListCallback != null)
			{
				m_getRankingForOutingListCallback(error, list);
			}			
		}		
    
		/// <summary>
		/// This stores the delegate that getNPCParamsHandler invokes with the parsed NPCParams.
		/// </summary>
		public void SetCallback(GetNPCParamsCallback callback)
		{
			m_getNPCParamsCallback = callback;
		}
		
		/// <summary>
		/// Fills the fixed-size arrays of a new NPCParams from four keyed lists: param_bias,
		/// param_rate, param_cost and param_simple. Each list is copied only when its length
		/// matches the target array exactly.
		/// </summary>
		void getNPCParamsHandler(uint error, IxtaVel.ResCommunicateData res)
		{	
			// The arrays' sizes come from NPCParams itself. Any section that is skipped keeps the
			// defaults set by its constructor.
			IxtaVel.NPCParams NPCParams = new IxtaVel.NPCParams();
			
			if( error == 0 )
			{
				if( res.tbl != null )
				{
					object objV;
                    
					// As in the other handlers, a missing section key leaves NPCParams at its
					// defaults with error 0.
					if( res.tbl.TryGetValue( 4864u, out objV ) )
					{
						try
						{
							// A section that is not a map logs and returns without calling
							// m_getNPCParamsCallback.
							Dictionary<object,object> objDic =  objV as Dictionary<object,object>;
							if( objDic == null )
							{
								DebugUtil.LogError( "CommunicateManager: getNPCParamsHandler GET_NPC_PARAMS is null." );                            
								return;
							}
							objDic = convertDictionaryKeyToString( objDic );
							
							object objVal;
							// objVal is reused as the out variable inside the loop. The next
							// section lookup reassigns it, so the reuse does not leak between
							// sections.
							if(objDic.TryGetValue("param_bias",out objVal))
							{
								object[] objValArray = objVal as object[];
								
								// data is two-dimensional, with one row per entry. GetLength(0) is
								// its row count, so a reply one entry short or long skips the
								// whole section silently, without an error.
								if(objValArray.Length == NPCParams.data.GetLength(0))
								{
									for(int i = 0 ; i < objValArray.Length ; i++)
									{
										Dictionary<object,object> objData = objValArray[i] as Dictionary<object,object>;
										
										if(objData != null)
										{													
											if(objData.TryGetValue("value",out objVal))
											{
												// Column 0 holds "value" and column 1 holds "bias".
												// A missing key leaves that cell at its default.
												NPCParams.data[i, 0] = System.Convert.ToInt32(objVal);
											}
											if(objData.TryGetValue("bias",out objVal))
											{
												NPCParams.data[i, 1] = System.Convert.ToInt32(objVal);
											}
										}
									}
								}
							}
							
							// rate, cost and param are one-dimensional, so their Length is the
							// entry count the reply must match.
							if(objDic.TryGetValue("param_rate",out objVal))
							{
								object[] objValArray = objVal as object[];
								
								// A length mismatch here skips only the rate section. The sections
								// are independent of each other.
								if(objValArray.Length == NPCParams.rate.Length)
								{
									for(int i = 0 ; i < objValArray.Length ; i++)
									{
										Dictionary<object,object> objData = objValArray[i] as Dictionary<object,object>;
										
										if(objData != null)
										{													
											if(objData.TryGetValue("value",out objVal))
											{
												NPCParams.rate[i] = System.Convert.ToInt32(objVal);
											}										
										}
									}
								}
							}
							
							// Same rule as param_rate: an exact length match, then one "value" per
							// entry.
							if(objDic.TryGetValue("param_cost",out objVal))
							{
								object[] objValArray = objVal as object[];
								
								if(objValArray.Length == NPCParams.cost.Length)
								{
									for(int i = 0 ; i < objValArray.Length ; i++)
									{
										Dictionary<object,object> objData = objValArray[i] as Dictionary<object,object>;
										
										if(objData != null)
										{													
											if(objData.TryGetValue("value",out objVal))
											{
												NPCParams.cost[i] = System.Convert.ToInt32(objVal);
											}										
										}
									}
								}
							}
							
							// param_simple is the last section. A non-map entry leaves its slot
							// unchanged.
							if(objDic.TryGetValue("param_simple",out objVal))
							{
								object[] objValArray = objVal as object[];
								
								// On a length mismatch, param keeps its defaults, and the callback
								// still gets error 0.
								if(objValArray.Length == NPCParams.param.Length)
								{
									for(int i = 0 ; i < objValArray.Length ; i++)
									{
										Dictionary<object,object> objData = objValArray[i] as Dictionary<object,object>;
										
										if(objData != null)
										{													
											if(objData.TryGetValue("value",out objVal))
											{
												NPCParams.param[i] = System.Convert.ToInt32(objVal);
											}										
										}
									}
								}
							}
							
							
						}
						catch (System.Exception e)
						{                      
							// The arrays may be partly written when the exception occurs. The
							// callback receives them in that state with error 20.
							DebugUtil.LogError("error:" + e.Message);                          
							DebugUtil.LogError(e.StackTrace);
							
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
			
			// NPCParams is passed by value to the callback, like the ranking list.
			if (m_getNPCParamsCallback != null)
			{
				m_getNPCParamsCallback(error, NPCParams);
			}
			
		}
        
        /// <summary>
        /// This stores the delegate that getRecipeListHandler invokes with the parsed
        /// RecipeInfoList.
        /// </summary>
        public void SetCallback(GetRecipeListCallback callback)
        {
            m_getRecipeListCallback = callback;
        }
		
		/// <summary>
		/// Builds a RecipeInfoList from three keyed lists: "info" (one entry per recipe), "level"
		/// (per-level rates) and "rare" (per-rarity values). Each list's count comes from the reply
		/// array's length.
		/// </summary>
		void getRecipeListHandler(uint error, IxtaVel.ResCommunicateData res)
		{
			// nums, level_nums and rarelity_nums stay at their defaults when the matching key is
			// absent.
			IxtaVel.RecipeInfoList recipeList = new IxtaVel.RecipeInfoList();
			
			if( error == 0 )
			{
				if( res.tbl != null )
				{
					object objV;
					
					// A missing section key leaves the list empty and error at 0.
					if( res.tbl.TryGetValue( 4865u, out objV ) )
					{
						try
						{
							
							Dictionary<object,object> objDic =  objV as Dictionary<object,object>;
							if( objDic == null )
							{
								DebugUtil.LogError( "RestaurantWork: getRecipeHandler GET_RECIPE_LIST is null." );                            
								return;
							}
							objDic = convertDictionaryKeyToString( objDic );
							
							object objVal;
							// A present but non-array "info" makes objValArray null, and the next
							// line throws into the catch.
							if(objDic.TryGetValue("info",out objVal))
							{
								object[] objValArray = objVal as object[];
								
								// Arrays are allocated only for a positive count, so an empty info
								// list leaves infos unassigned.
								recipeList.nums = objValArray.Length;
								
								if(recipeList.nums > 0)
								{
									recipeList.infos = new RecipeInfo[recipeList.nums];
									
									for(int i = 0 ; i < recipeList.nums ; i++)
									{
                                        // Each slot is constructed before the map check, so a
                                        // non-map entry still yields a default RecipeInfo instead
                                        // of an empty slot.
                                        recipeList.infos[i] = new Restaurant.RecipeInfo();
										
										// This only reads objData. Every field below is optional
										// and keeps its constructed default when its key is
										// absent.
										Dictionary<object,object> objData = objValArray[i] as Dictionary<object,object>;									   
										
										if(objData != null)
										{													
											if(objData.TryGetValue("id",out objVal))
											{
												recipeList.infos[i].id = System.Convert.ToInt32(objVal);
											}
											
											if(objData.TryGetValue("genre",out objVal))
											{
												recipeList.infos[i].genre = (RECIPE_GENRE)System.Convert.ToInt32(objVal);
											}
											
											if(objData.TryGetValue("sub_genre",out objVal))
											{
												recipeList.infos[i].sub_genre = System.Convert.ToInt32(objVal);
											}                                                  
											
											if(objData.TryGetValue("level",out objVal))
											{
												recipeList.infos[i].level = System.Convert.ToInt32(objVal);
											}
                                            
											// This check runs after "level" is read. A level equal
											// to ILLEGAL_RECIPE_LEVEL marks the recipe unknown and
											// stores level 0; any other level marks it known.
											if(recipeList.infos[i].level == ILLEGAL_RECIPE_LEVEL)
											{
												recipeList.infos[i].known = false;
												recipeList.infos[i].level = 0;
											}
											else
											{
												recipeList.infos[i].known = true;
											}
                                            
                                        
											// The enum casts for cookware, cookaction and genre
											// accept any int from the reply.
											if(objData.TryGetValue("cookware",out objVal))
											{
												recipeList.infos[i].cookware = (RECIPE_COOKWARE)System.Convert.ToInt32(objVal);
											}
											
											if(objData.TryGetValue("cookaction",out objVal))
											{
												recipeList.infos[i].cookaction = (RECIPE_COOKACTION)System.Convert.ToInt32(objVal);
											}
											
											if(objData.TryGetValue("price",out objVal))
											{
												recipeList.infos[i].price = System.Convert.ToInt32(objVal);
											}
											
											if(objData.TryGetValue("cost",out objVal))
											{
												recipeList.infos[i].cost = System.Convert.ToInt32(objVal);
											}
											
											if(objData.TryGetValue("revive",out objVal))
											{
												recipeList.infos[i].revive = System.Convert.ToInt32(objVal);
											}
											
											if(objData.TryGetValue("unit",out objVal))
											{
												recipeList.infos[i].unit = System.Convert.ToInt32(objVal);
											}
											
											if(objData.TryGetValue("eat_rate",out objVal))
											{
												recipeList.infos[i].eat_rate = System.Convert.ToInt32(objVal);
											}
											
											if(objData.TryGetValue("limit_level",out objVal))
											{
												recipeList.infos[i].limit_level = System.Convert.ToInt32(objVal);
											}
											
											if(objData.TryGetValue("limit_quest",out objVal))
											{
												recipeList.infos[i].limit_quest = System.Convert.ToInt32(objVal);
											}
											
											if(objData.TryGetValue("limit_rich",out objVal))
											{
												recipeList.infos[i].limit_rich = System.Convert.ToInt32(objVal);
											}
											
											if(objData.TryGetValue("like_flg",out objVal))
											{
												recipeList.infos[i].like_flg = System.Convert.ToInt32(objVal);
											}
											
											if(objData.TryGetValue("dislike_flg",out objVal))
											{
												recipeList.infos[i].dislike_flg = System.Convert.ToInt32(objVal);
											}
                                            
                                            
											// new_flg depends on known, which is why it is read
											// after the level check.
											if(objData.TryGetValue("new_flg",out objVal))
											{
												int new_flg = System.Convert.ToInt32(objVal);
												
												// Traced: a received 0 sets new_flg to true for a
												// known recipe and false for an unknown one. Any
												// non-zero value sets false, and a missing key
												// leaves new_flg unchanged.
												if(new_flg == 0)
												{
													//getNewsFlgは絶対0で返ってくる・・・orz
													if(recipeList.infos[i].known)
													{
														recipeList.infos[i].new_flg = true;
													}
													else
													{
														recipeList.infos[i].new_flg = false;
													}
												}
												else
												{
													recipeList.infos[i].new_flg = false;
												}
											}
											
											// Texture ids, dates and experience values are plain
											// ints. A value outside the int range throws and fails
											// the whole reply with error 20.
											if(objData.TryGetValue("tex_id",out objVal))
											{
												recipeList.infos[i].tex_id = System.Convert.ToInt32(objVal);
											}
											
											if(objData.TryGetValue("ui_tex_id",out objVal))
											{
												recipeList.infos[i].ui_tex_id = System.Convert.ToInt32(objVal);
											}
											
											if(objData.TryGetValue("get_date",out objVal))
											{
												recipeList.infos[i].get_date = System.Convert.ToInt32(objVal);
											}
											
											if(objData.TryGetValue("gain_exp",out objVal))
											{
												recipeList.infos[i].gain_exp = System.Convert.ToInt32(objVal);
											}
											
											if(objData.TryGetValue("now_exp",out objVal))
											{
												recipeList.infos[i].now_exp = System.Convert.ToInt32(objVal);
											}
											
											if(objData.TryGetValue("next_exp",out objVal))
											{
												recipeList.infos[i].next_exp = System.Convert.ToInt32(objVal);
											}
											
											if(objData.TryGetValue("favorite_flg",out objVal))
											{
												recipeList.infos[i].favorite_flg = System.Convert.ToInt32(objVal);
											}
											
											
											if(objData.TryGetValue("abhor_flg",out objVal))
											{
												recipeList.infos[i].abhor_flg = System.Convert.ToInt32(objVal);
											}
                                            
											if(objData.TryGetValue("rarelity",out objVal))
											{
												recipeList.infos[i].rarelity = (RECIPE_RARELITY)System.Convert.ToInt32(objVal);
											}
                                            
											// composition_bonus, icon_tex_id, nums and delicious
											// are optional ints like the fields above. level_type
											// and level_cap use ToUInt32, which throws on
											// negatives.
											if(objData.TryGetValue("composition_bonus",out objVal))
											{
												recipeList.infos[i].composition_bonus = System.Convert.ToInt32(objVal);
											}
                
											if(objData.TryGetValue("icon_tex_id",out objVal))
											{
												recipeList.infos[i].icon_tex_id = System.Convert.ToInt32(objVal);
											}
                                            
											if(objData.TryGetValue("nums",out objVal))
											{
												recipeList.infos[i].nums = System.Convert.ToInt32(objVal);
											}                                            
                                            
											if(objData.TryGetValue("delicious",out objVal))
											{
												recipeList.infos[i].delicious = System.Convert.ToInt32(objVal);
											}
                                            
											if(objData.TryGetValue("level_type",out objVal))
											{
												recipeList.infos[i].level_type = System.Convert.ToUInt32(objVal);
											}
                                            
											if(objData.TryGetValue("level_cap",out objVal))
											{
												recipeList.infos[i].level_cap = System.Convert.ToUInt32(objVal);
											}
                                            
											// element_flgs must be an array of at least four
											// numbers. A shorter one throws
											// IndexOutOfRangeException and fails the whole reply
											// with error 20; elements beyond four are ignored.
											if(objData.TryGetValue("element_flgs",out objVal))
											{
												object[] objValArr = objVal as object[];
                                                
												// Writes into element_flgs and element.flgs in
												// place, so both arrays must already have at least
												// four slots on a new RecipeInfo.
												for(int j = 0 ; j < 4 ; j++)
												{										
													recipeList.infos[i].element_flgs[j] = System.Convert.ToUInt32(objValArr[j]);
													// The same four flags are kept in two places, and
													// each is assigned from the other only right after
													// it is parsed.
													recipeList.infos[i].element.flgs[j] = recipeList.infos[i].element_flgs[j];
												}
											}
                                            
											if(objData.TryGetValue("sp_made_flg",out objVal))
											{
												recipeList.infos[i].sp_made_flg = System.Convert.ToUInt32(objVal);
											}
										
										}
									}
								}
							}
							
							// Level entries are built even when not a map, like the info entries.
							// level_type and level are both kept, so a reader can find an entry by
							// level.
							if(objDic.TryGetValue("level",out objVal))
							{
								object[] objValArray = objVal as object[];
								
								recipeList.level_nums = objValArray.Length;
								
								if(recipeList.level_nums > 0)
								{
									recipeList.level_info = new RecipeLevelInfo[recipeList.level_nums];
									
									for(int i = 0 ; i < recipeList.level_nums ; i++)
									{
										// Constructed before the map check, so a malformed entry
										// still counts toward level_nums with default rates.
										recipeList.level_info[i] = new Restaurant.RecipeLevelInfo();
										Dictionary<object,object> objData = objValArray[i] as Dictionary<object,object>;
										
										if(objData != null)
										{													
											if(objData.TryGetValue("level_type",out objVal))
											{
												recipeList.level_info[i].level_type = System.Convert.ToUInt32(objVal);
											}
											
											if(objData.TryGetValue("level",out objVal))
											{
												recipeList.level_info[i].level = System.Convert.ToInt32(objVal);
											}
                                            
											if(objData.TryGetValue("rich_rate",out objVal))
											{
												recipeList.level_info[i].rich_rate = System.Convert.ToInt32(objVal);
											}
                                            
											if(objData.TryGetValue("cost_rate",out objVal))
											{
												recipeList.level_info[i].cost_rate = System.Convert.ToInt32(objVal);
											}
                                            
											if(objData.TryGetValue("delicious_rate",out objVal))
											{
												recipeList.level_info[i].delicious_rate = System.Convert.ToInt32(objVal);
											}
										}
									}
								}
							}
                            
							// Rarity entries follow the same rules: count from the array length,
							// construction before the map check, and optional keys.
							if(objDic.TryGetValue("rare",out objVal))
							{
								object[] objValArray = objVal as object[];
								
								recipeList.rarelity_nums = objValArray.Length;
								
								if(recipeList.rarelity_nums > 0)
								{
									recipeList.rarelity_info = new RecipeRarelityInfo[recipeList.rarelity_nums];
									
									for(int i = 0 ; i < recipeList.rarelity_nums ; i++)
									{
										// The rarity value is cast to RECIPE_RARELITY with no
										// range check.
										recipeList.rarelity_info[i] = new Restaurant.RecipeRarelityInfo();
										Dictionary<object,object> objData = objValArray[i] as Dictionary<object,object>;									   
										
										if(objData != null)
										{													
											if(objData.TryGetValue("rarelity",out objVal))
											{
												recipeList.rarelity_info[i].rarelity = (Restaurant.RECIPE_RARELITY)System.Convert.ToInt32(objVal);
											}
											
											if(objData.TryGetValue("rare_value",out objVal))
											{
												recipeList.rarelity_info[i].rare_value = System.Convert.ToInt32(objVal);
											}
											
											if(objData.TryGetValue("rare_param",out objVal))
											{
												recipeList.rarelity_info[i].rare_param = System.Convert.ToInt32(objVal);
											}
											
											if(objData.TryGetValue("texture_id",out objVal))
											{
												recipeList.rarelity_info[i].texture_id = System.Convert.ToInt32(objVal);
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
							
							// Any exception in the three recipe sections discards nothing already
							// parsed. The callback gets the partial list with error 20.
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
			
			// recipeList is passed by value. With no callback registered, the parsed data is
			// dropped.
			if (m_getRecipeListCallback != null)
			{
				m_getRecipeListCallback(error, recipeList);
			}
		}
        
        /// <summary>
        /// This stores the delegate for the furniture list reply, in its own field like the other
        /// overloads.
        /// </summary>
        public void SetCallback(GetFurnitureListCallback callback)
        {
            m_getFurnitureListCallback = callback;
        }
	}
}
