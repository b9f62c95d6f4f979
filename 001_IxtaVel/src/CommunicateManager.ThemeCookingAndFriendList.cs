/*
 * Turns decoded server responses for theme cooking events, the simple user profile, and the friend
 * and black lists into typed objects and hands each one to a registered callback. Each handler
 * does its parsing only when the incoming error is SUCCESS. It then looks up its own command id in
 * res.tbl, converts that entry's keys to strings and reads the known fields with Convert, leaving
 * absent fields at their defaults. A null table becomes RESPONSE_EMPTY and an exception during
 * parsing becomes JSON_ERROR, and both codes are also recorded on m_request.Request. At the end of
 * a handler the callback stored by the matching SetCallback overload receives the final code and
 * whatever was filled in, so the receiver must check the code before trusting the object.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Linq;
using IxtaVel;

public partial class CommunicateManager {
    private partial class CommunicateRequest {
		/// <summary>
		/// Builds a ThemeCookingSettingData from the GET_THEME_COOKING_SETTING_DATA entry: genre,
		/// sub-genre and specific-recipe bonuses sorted by magnification, boss definitions, per-key
		/// idol point thresholds and the event point cap.
		/// </summary>
		private void getThemeCookingSettingDataHandler(uint error, ResCommunicateData res) {
			ThemeCooking.ThemeCookingSettingData setting_data = new ThemeCooking.ThemeCookingSettingData();
			// With any other incoming code nothing is parsed, and the callback gets the freshly
			// constructed setting_data together with that code unchanged.
			if(error == (uint)Defines.ErrorCode.SUCCESS) {
				if(res.tbl != null) {
					object o;
					// If the response carries no entry for this command id, no error is set and
					// the callback receives SUCCESS with a default setting_data.
					if(res.tbl.TryGetValue((uint)IxtaVel.Communicate.GET_THEME_COOKING_SETTING_DATA, out o)) {
						try {
							Dictionary<object, object> t = o as Dictionary<object, object>;
							if(t == null) {
								DebugUtil.LogError("CommunicateManager: getThemeCookingSettingDataHandler GET_THEME_COOKING_SETTING_DATA is null.");
								return;
							}

							// ディクショナリのキーをnumberからstringに変換
							t = convertDictionaryKeyToString(t);

							// os is reused as the out target for every lookup, including those
							// inside the loops below. This is harmless for iteration because each
							// foreach evaluates its `os as Array` source once, before the body
							// overwrites os.
							object os;

							if(t.TryGetValue("genre", out os)) {
								// The int is cast to the enum without a range check, so a number
								// with no matching enum member is stored as-is.
								setting_data.m_eGenre = (Restaurant.RECIPE_GENRE)Convert.ToInt32(os);
							}

							List<ThemeCooking.SubGenreInfo> sub_genre_infos = new List<ThemeCooking.SubGenreInfo>();
							if(t.TryGetValue("sub_genre_infos", out os)) {
								// A value that is not an array makes `os as Array` null, and the
								// foreach then throws, which the catch reports as JSON_ERROR.
								// Entries that are not dictionaries are skipped and not added.
								foreach(var osi in (os as Array)) {
									Dictionary<object, object> s = osi as Dictionary<object, object>;
									ThemeCooking.SubGenreInfo subGenreInfo = new ThemeCooking.SubGenreInfo();
									if(s != null) {

										if(s.TryGetValue("sub_genre", out os)) {
											subGenreInfo.SubGenre = Convert.ToInt32(os);
										}

										if(s.TryGetValue("magnification", out os)) {
											subGenreInfo.m_nMagnification = Convert.ToInt32(os);
										}
										sub_genre_infos.Add(subGenreInfo);
									}
								}
							}
							// OrderByDescending is a stable sort. For example, magnifications [2,
							// 5, 2] become [5, 2, 2], and the two 2s keep their server order.
							setting_data.m_arSubGenreInfos = sub_genre_infos.OrderByDescending(i => i.m_nMagnification).ToList();

							List<ThemeCooking.SpecificRecipeInfo> specific_recipe_infos = new List<ThemeCooking.SpecificRecipeInfo>();
							if(t.TryGetValue("specific_recipe_infos", out os)) {
								// Same rules as the sub-genre loop: a non-array value throws into
								// the catch, and non-dictionary entries are dropped.
								foreach(var osi in (os as Array)) {
									Dictionary<object, object> s = osi as Dictionary<object, object>;
									ThemeCooking.SpecificRecipeInfo specificRecipeInfo = new ThemeCooking.SpecificRecipeInfo();
									if(s != null) {

										if(s.TryGetValue("recipe_id", out os)) {
											specificRecipeInfo.m_nRecipeId = Convert.ToInt32(os);
										}

										if(s.TryGetValue("magnification", out os)) {
											specificRecipeInfo.m_nMagnification = Convert.ToInt32(os);
										}
										specific_recipe_infos.Add(specificRecipeInfo);
									}
								}
							}
							// Highest magnification first, with ties left in server order.
							setting_data.m_arSpecificRecipeInfos = specific_recipe_infos.OrderByDescending(i => i.m_nMagnification).ToList();

							// The list is created before the lookup, so the callback sees an empty
							// list, not null, when boss_infos is absent.
							setting_data.m_arBossInfos = new List<ThemeCooking.BossInfo>();
							
							if(t.TryGetValue("boss_infos", out os)) {
								foreach(var osi in (os as Array)) {
									Dictionary<object, object> s = osi as Dictionary<object, object>;
									ThemeCooking.BossInfo bossInfo = new ThemeCooking.BossInfo();
									// Each boss gets its own StageBossData. The BossInfo is only
									// added to the list when its entry is a dictionary.
									bossInfo.m_bossData = new Stage.StageBossData();
									if(s != null) {

										if(s.TryGetValue("boss_id", out os)) {
											bossInfo.m_bossData.boss_id = Convert.ToUInt32(os);
											// m_uBossId mirrors m_bossData.boss_id. When boss_id
											// is absent, both keep the values their constructors
											// gave them.
											bossInfo.m_uBossId = bossInfo.m_bossData.boss_id;
										}

										object ogr;
										// A separate out variable ogr holds the nested dictionary
										// so that os is free for the field reads inside it. A
										// non-dictionary genre_rate leaves m_bossData.genre_rate
										// untouched.
										if(s.TryGetValue("genre_rate", out ogr)) {
											Dictionary<object, object> gr = ogr as Dictionary<object, object>;
											if(gr != null) {
												// Slot 0 is never written and stays 0. The keys fill
												// slots 1 to 6 in this order: japanese, european,
												// china, other, drink, material. A missing key
												// leaves its slot at 0.
												bossInfo.m_bossData.genre_rate = new uint[7]; // ……謎のパディングがついてる
												if(gr.TryGetValue("japanese", out os)) {
													bossInfo.m_bossData.genre_rate[1] = Convert.ToUInt32(os);
												}
												if(gr.TryGetValue("european", out os)) {
													bossInfo.m_bossData.genre_rate[2] = Convert.ToUInt32(os);
												}
												if(gr.TryGetValue("china", out os)) {
													bossInfo.m_bossData.genre_rate[3] = Convert.ToUInt32(os);
												}
												if(gr.TryGetValue("other", out os)) {
													bossInfo.m_bossData.genre_rate[4] = Convert.ToUInt32(os);
												}
												if(gr.TryGetValue("drink", out os)) {
													bossInfo.m_bossData.genre_rate[5] = Convert.ToUInt32(os);
												}
												if(gr.TryGetValue("material", out os)) {
													bossInfo.m_bossData.genre_rate[6] = Convert.ToUInt32(os);
												}
											}
										}

										if(s.TryGetValue("satisfy_max", out os)) {
											bossInfo.m_bossData.satisfy_max = Convert.ToUInt32(os);
										}

										if(s.TryGetValue("satisfy_low", out os)) {
											bossInfo.m_bossData.satisfy_low = Convert.ToUInt32(os);
										}

										if(s.TryGetValue("satisfy_hight", out os)) {
											bossInfo.m_bossData.satisfy_hight = Convert.ToUInt32(os);
										}

										if(s.TryGetValue("eat_count", out os)) {
											bossInfo.m_bossData.eat_count = Convert.ToUInt32(os);
										}

										if(s.TryGetValue("idol_id", out os)) {
											bossInfo.m_bossData.idol_id = Convert.ToUInt32(os);
										}

										if(s.TryGetValue("hair_id", out os)) {
											bossInfo.m_bossData.hair_id = Convert.ToUInt32(os);
										}

										if(s.TryGetValue("face_id", out os)) {
											bossInfo.m_bossData.face_id = Convert.ToUInt32(os);
										}

										if(s.TryGetValue("body_id", out os)) {
											bossInfo.m_bossData.body_id = Convert.ToUInt32(os);
										}

										if(s.TryGetValue("sex", out os)) {
											// Same unchecked cast as genre: any uint is accepted
											// as an NPC_SEX value.
											bossInfo.m_bossData.sex = (Stage.NPC_SEX)Convert.ToUInt32(os);
										}

										if(s.TryGetValue("message_id", out os)) {
											bossInfo.m_bossData.message_id = Convert.ToUInt32(os);
										}

										if(s.TryGetValue("boredom_rate", out os)) {
											bossInfo.m_bossData.boredom_rate = Convert.ToUInt32(os);
										}

										// Exactly four taste entries are read into the taste_data
										// array that StageBossData already holds. An array shorter
										// than four throws IndexOutOfRangeException and becomes
										// JSON_ERROR, entries past the fourth are ignored, and a
										// non-dictionary entry leaves that slot as it was.
										if(s.TryGetValue("taste_data", out os)) {
											Object[] otd = os as Object[];
											for(int i = 0; i < 4; i++) {
												Dictionary<object, object> td = otd[i] as Dictionary<object, object>;
												if(td != null) {
													if(td.TryGetValue("taste_param", out os)) {
														bossInfo.m_bossData.taste_data[i].taste_param = Convert.ToUInt32(os);
													}

													if(td.TryGetValue("recipe_id", out os)) {
														bossInfo.m_bossData.taste_data[i].recipe_id = Convert.ToUInt32(os);
													}

													object oef;
													if(td.TryGetValue("element_flgs", out oef)) {
														Object[] ef = oef as Object[];
														// Each taste entry carries four element flags, read
														// by position. A shorter array throws into the
														// catch.
														for(int j = 0; j < 4; j++) {
															bossInfo.m_bossData.taste_data[i].element_flgs[j] = Convert.ToUInt32(ef[j]);
														}
													}
												}
											}
										}

										// The appear rate is stored on BossInfo itself, not on the
										// StageBossData that the other boss fields go to.
										if(s.TryGetValue("appear_rate", out os)) {
											bossInfo.m_nAppearRate = Convert.ToInt32(os);
										}

										setting_data.m_arBossInfos.Add(bossInfo);
									}
								}
							}

							// Created before the lookup so the callback gets an empty dictionary
							// when idol_point_settings is absent.
							setting_data.m_dicIdolPointSettings = new Dictionary<uint, List<uint>>();
							
							if(t.TryGetValue("idol_point_settings", out os)) {
								Dictionary<object, object> Idol_point_settings = os as Dictionary<object, object>;
								// Each key is converted to uint and its value array to a list of
								// uint. Two server keys that convert to the same uint make
								// Dictionary.Add throw ArgumentException, which is reported as
								// JSON_ERROR.
								foreach(var ips in Idol_point_settings) {
									List<uint> arPointSetting = new List<uint>();
									Object[] oarPointSetting = ips.Value as Object[];
									for(int i = 0; i < oarPointSetting.Length; i++) {
										arPointSetting.Add(Convert.ToUInt32(oarPointSetting[i]));
									}
									// Thresholds are stored ascending. For example, [30, 10, 20]
									// becomes [10, 20, 30].
									arPointSetting.Sort();
									setting_data.m_dicIdolPointSettings.Add(Convert.ToUInt32(ips.Key), arPointSetting);
								}
							}

							// Without a max_event_point the cap falls back to the fixed value
							// below.
							if(t.TryGetValue("max_event_point", out os)) {
								setting_data.m_uMaxEventPoint = Convert.ToUInt32(os);
							} else {
								setting_data.m_uMaxEventPoint = 999999999; //上限とかあったら、サーバーから来る
							}
						} catch(Exception e) {
							// Fields parsed before the exception stay in setting_data. Both the
							// local code and the request are set to JSON_ERROR, so the callback
							// still receives the partly filled object but with an error code.
							DebugUtil.LogError("error:" + e.Message);
							DebugUtil.LogError(e.StackTrace);
							error = (uint)(Defines.ErrorCode.JSON_ERROR);
							m_request.Request.SetErrorCode(error);
						}
					}
				} else {
					// A success code with no table is turned into RESPONSE_EMPTY on both the local
					// code and the request.
					DebugUtil.LogError("response is 0!!");
					error = (uint)(Defines.ErrorCode.RESPONSE_EMPTY);
					m_request.Request.SetErrorCode(error);
				}
			}
			// The result is passed by ref, so the callback can replace it. The local copy is not
			// used afterwards.
			if(m_getThemeCookingSettingDataCallback != null) {
				m_getThemeCookingSettingDataCallback(error, ref setting_data);
			}
		}

		/// <summary>
		/// Assignment replaces any earlier callback of this type; only one receiver is kept. The
		/// overload is chosen by the delegate type passed.
		/// </summary>
		public void SetCallback(GetThemeCookingEventInfoCallback callback) {
			m_getThemeCookingEventInfoCallback = callback;
		}

		/// <summary>
		/// Reads the GET_THEME_COOKING_EVENT_INFO entry into a ThemeCookingEventInfo holding a raw
		/// byte chunk and a bonus-time flag. The error handling is the same as in the setting
		/// handler.
		/// </summary>
		private void getThemeCookingEventInfoHandler(uint error, ResCommunicateData res) {
			ThemeCooking.ThemeCookingEventInfo event_info = new ThemeCooking.ThemeCookingEventInfo();
			if(error == (uint)Defines.ErrorCode.SUCCESS) {
				if(res.tbl != null) {
					object o;
					if(res.tbl.TryGetValue((uint)IxtaVel.Communicate.GET_THEME_COOKING_EVENT_INFO, out o)) {
						try {
							Dictionary<object, object> t = o as Dictionary<object, object>;
							if(t == null) {
								DebugUtil.LogError("CommunicateManager: getThemeCookingEventInfoHandler GET_THEME_COOKING_EVENT_INFO is null.");
								return;
							}

							// ディクショナリのキーをnumberからstringに変換
							t = convertDictionaryKeyToString(t);

							object os;

							if(t.TryGetValue("event_info_chunk", out os)) {
								// This is a direct cast, not an `is` check: a value that is not a
								// byte[] throws InvalidCastException and the whole response
								// becomes JSON_ERROR.
								event_info.m_arbChunk = (byte[])os;
							}

							if(t.TryGetValue("is_bonus_time", out os)) {
								// Convert.ToBoolean maps a nonzero number to true and zero to
								// false.
								event_info.m_isBonusTime = Convert.ToBoolean(os);
							}
						} catch(Exception e) {
							DebugUtil.LogError("error:" + e.Message);
							DebugUtil.LogError(e.StackTrace);
							error = (uint)(Defines.ErrorCode.JSON_ERROR);
							m_request.Request.SetErrorCode(error);
						}
					}
				} else {
					DebugUtil.LogError("response is 0!!");
					error = (uint)(Defines.ErrorCode.RESPONSE_EMPTY);
					m_request.Request.SetErrorCode(error);
				}
			}
			if(m_getThemeCookingEventInfoCallback != null) {
				m_getThemeCookingEventInfoCallback(error, ref event_info);
			}
		}

		public void SetCallback(NotifyThemeCookingBossDefeatCallback callback) {
			m_notifyThemeCookingBossDefeatCallback = callback;
		}

		/// <summary>
		/// Reads the NOTIFY_THEME_COOKING_BOSS_DEFEAT entry: the defeated boss id, the bonus-time
		/// flag and a list of rewards, each with a type, an id and a count.
		/// </summary>
		private void notifyThemeCookingBossDefeatHandler(uint error, ResCommunicateData res) {
			ThemeCooking.ResNotifyThemeCookingBossDefeat resNotifyThemeCookingBossDefeat = new ThemeCooking.ResNotifyThemeCookingBossDefeat();
			if(error == (uint)Defines.ErrorCode.SUCCESS) {
				if(res.tbl != null) {
					object o;
					if(res.tbl.TryGetValue((uint)IxtaVel.Communicate.NOTIFY_THEME_COOKING_BOSS_DEFEAT, out o)) {
						try {
							Dictionary<object, object> t = o as Dictionary<object, object>;
							if(t == null) {
								DebugUtil.LogError("CommunicateManager: notifyThemeCookingBossDefeatHandler NOTIFY_THEME_COOKING_BOSS_DEFEAT is null.");
								return;
							}

							// ディクショナリのキーをnumberからstringに変換
							t = convertDictionaryKeyToString(t);

							object os;

							if(t.TryGetValue("boss_id", out os)) {
								resNotifyThemeCookingBossDefeat.m_uBossId = Convert.ToUInt32(os);
							}

							if(t.TryGetValue("is_bonus_time", out os)) {
								resNotifyThemeCookingBossDefeat.m_isBonusTime = Convert.ToBoolean(os);
							}

							if(t.TryGetValue("reward_datas", out os)) {
								Object[] oreward_datas = os as Object[];
								// A reward_datas value that is not an object array makes
								// oreward_datas null, and reading Length throws into the catch.
								for(int i = 0; i < oreward_datas.Length; i++) {
									ThemeCooking.ThemeCookingBossDefeatRewardData rewardData = new ThemeCooking.ThemeCookingBossDefeatRewardData();
									Dictionary<object, object> t1 = oreward_datas[i] as Dictionary<object, object>;
									// Unlike the setting lists, entries are not filtered. A
									// non-dictionary entry leaves t1 null, the lookup throws, and
									// the whole response is reported as JSON_ERROR.
									if(t1.TryGetValue("reward_type", out os)) {
										// As with the other enum fields, the int is cast without
										// checking that it names a defined reward type.
										rewardData.m_eRewardType = (ThemeCooking.THEME_COOKING_REWARD_TYPE)Convert.ToInt32(os);
									}
									if(t1.TryGetValue("id", out os)) {
										rewardData.m_uId = Convert.ToUInt32(os);
									}
									if(t1.TryGetValue("num", out os)) {
										rewardData.m_uNum = Convert.ToUInt32(os);
									}
									resNotifyThemeCookingBossDefeat.m_listRewardDatas.Add(rewardData);
								}
							}
						} catch(Exception e) {
							DebugUtil.LogError("error:" + e.Message);
							DebugUtil.LogError(e.StackTrace);
							error = (uint)(Defines.ErrorCode.JSON_ERROR);
							m_request.Request.SetErrorCode(error);
						}
					}
				} else {
					DebugUtil.LogError("response is 0!!");
					error = (uint)(Defines.ErrorCode.RESPONSE_EMPTY);
					m_request.Request.SetErrorCode(error);
				}
			}
			if(m_notifyThemeCookingBossDefeatCallback != null) {
				m_notifyThemeCookingBossDefeatCallback(error, ref resNotifyThemeCookingBossDefeat);
			}
		}

		public void SetCallback(NotifyThemeCookingBossEnterCallback callback) {
			m_notifyThemeCookingBossEnterCallback = callback;
		}

		/// <summary>
		/// Reads the NOTIFY_THEME_COOKING_BOSS_ENTER entry, which here supplies only the bonus-time
		/// flag. The error paths and the by-ref callback match the other theme cooking handlers.
		/// </summary>
		private void notifyThemeCookingBossEnterHandler(uint error, ResCommunicateData res) {
			ThemeCooking.ResNotifyThemeCookingBossEnter resNotifyThemeCookingBossEnter = new ThemeCooking.ResNotifyThemeCookingBossEnter();
			if(error == (uint)Defines.ErrorCode.SUCCESS) {
				if(res.tbl != null) {
					object o;
					if(res.tbl.TryGetValue((uint)IxtaVel.Communicate.NOTIFY_THEME_COOKING_BOSS_ENTER, out o)) {
						try {
							Dictionary<object, object> t = o as Dictionary<object, object>;
							if(t == null) {
								DebugUtil.LogError("CommunicateManager: notifyThemeCookingBossDefeatHandler NOTIFY_THEME_COOKING_BOSS_ENTER is null.");
								return;
							}

							// ディクショナリのキーをnumberからstringに変換
							t = convertDictionaryKeyToString(t);

							object os;

							if(t.TryGetValue("is_bonus_time", out os)) {
								resNotifyThemeCookingBossEnter.m_isBonusTime = Convert.ToBoolean(os);
							}
						} catch(Exception e) {
							DebugUtil.LogError("error:" + e.Message);
							DebugUtil.LogError(e.StackTrace);
							error = (uint)(Defines.ErrorCode.JSON_ERROR);
							m_request.Request.SetErrorCode(error);
						}
					}
				} else {
					DebugUtil.LogError("response is 0!!");
					error = (uint)(Defines.ErrorCode.RESPONSE_EMPTY);
					m_request.Request.SetErrorCode(error);
				}
			}
			if(m_notifyThemeCookingBossEnterCallback != null) {
				m_notifyThemeCookingBossEnterCallback(error, ref resNotifyThemeCookingBossEnter);
			}
		}

        public void SetCallback(GetSimpleUserDataCallback callback) {
            m_getSimpleUserDataCallback = callback;
        }

        /// <summary>
        /// Fills a SimpleUserData with profile, stamina, currency, friend count, appearance and
        /// theme cooking progress from the GET_SIMPLE_USER_DATA entry. Fields missing from the
        /// response keep the defaults of new SimpleUserData().
        /// </summary>
        private void getSimpleUserDataHandler(uint error, ResCommunicateData res) {
            SimpleUserData user_data = new SimpleUserData();
            if(error == (uint)Defines.ErrorCode.SUCCESS) {
                if(res.tbl != null) {
                    object o;
                    if(res.tbl.TryGetValue((uint)IxtaVel.Communicate.GET_SIMPLE_USER_DATA, out o)) {
                        try {
                            Dictionary<object, object> t = o as Dictionary<object, object>;
							if(t == null) {
                                DebugUtil.LogError("CommunicateManager: getSimpleUserDataHandler GET_SIMPLE_USER_DATA is null.");
                                return;
							}

                            // ディクショナリのキーをnumberからstringに変換
                            t = convertDictionaryKeyToString(t);

							object os;
							
							if(t.TryGetValue("uid", out os)) {
								user_data.uid = Convert.ToUInt32(os);
							}

							if(t.TryGetValue("level", out os)) {
								// ToUInt16 throws OverflowException for values outside 0 to 65535.
								// For example, a level of 70000 sends the whole response to the
								// catch as JSON_ERROR.
								user_data.level = Convert.ToUInt16(os);
							}

							if(t.TryGetValue("exp", out os)) {
								user_data.exp = Convert.ToUInt32(os);
							}

							if(t.TryGetValue("next_level_exp", out os)) {
								user_data.next_level_exp = Convert.ToUInt32(os);
							}

							if(t.TryGetValue("hp_max", out os)) {
								user_data.hp_max = Convert.ToUInt16(os);
							}

							if(t.TryGetValue("hp_now", out os)) {
								user_data.hp_now = Convert.ToUInt16(os);
							}

							if(t.TryGetValue("rich_now", out os)) {
								user_data.rich_now = Convert.ToUInt32(os);
							}

							if(t.TryGetValue("jewel_now", out os)) {
								user_data.jewel_now = Convert.ToUInt32(os);
							}

							if(t.TryGetValue("jewel_free_now", out os)) {
								user_data.jewel_free_now = Convert.ToUInt32(os);
							}

							if(t.TryGetValue("real_birthday", out os)) {
								user_data.real_birthday = Convert.ToUInt32(os);
							}

							if(t.TryGetValue("money_be_purchased", out os)) {
								user_data.money_be_purchased = Convert.ToUInt32(os);
							}

							if(t.TryGetValue("wallet_type", out os)) {
								user_data.wallet_type = Convert.ToUInt32(os);
							}
							
							if(t.TryGetValue("friend_now", out os)) {
								user_data.friend_now = Convert.ToUInt16(os);
							}
							
							if(t.TryGetValue("friend_max", out os)) {
								user_data.friend_max = Convert.ToUInt16(os);
							}
							
							if(t.TryGetValue("expansion_level", out os)) {
								user_data.expansion_level = Convert.ToUInt16(os);
							}
							
							if(t.TryGetValue("fever_count", out os)) {
								user_data.fever_count = Convert.ToUInt32(os);
							}

							if(t.TryGetValue("employee_idol_id", out os)) {
								// ToByte accepts only 0 to 255, so an id of 256 overflows into
								// JSON_ERROR.
								user_data.employee_idol_id = Convert.ToByte(os);
							}
							
							if(t.TryGetValue("employee_timer", out os)) {
								user_data.employee_timer = Convert.ToUInt32(os);
							}

							if(t.TryGetValue("hp_auto_recovery_point", out os)) {
								user_data.hp_auto_recovery_point = Convert.ToUInt16(os);
							}

							if(t.TryGetValue("next_auto_recovery_sec", out os)) {
								user_data.next_auto_recovery_sec = Convert.ToUInt32(os);
							}

							if(t.TryGetValue("auto_recovery_interval_sec", out os)) {
								user_data.auto_recovery_interval_sec = Convert.ToUInt32(os);
							}

							if(t.TryGetValue("last_eat_count", out os)) {
								user_data.last_eat_count = Convert.ToUInt16(os);
							}
                            
                            if(t.TryGetValue("voltage_rank", out os)) {
                                // Strings arrive as UTF-8 byte arrays. A value of any other type
                                // is ignored and leaves voltage_rank unset, without an error.
                                if(os is byte[]) {
                                    user_data.voltage_rank = Encoding.UTF8.GetString((byte[])os);
                                }
                            }

                            if(t.TryGetValue("favorite_recipe_id", out os)) {
                                user_data.favorite_recipe_id = Convert.ToUInt16(os);
                            }

                            if(t.TryGetValue("total_recipe_num", out os)) {
                                user_data.total_recipe_num = Convert.ToUInt16(os);
                            }

							if(t.TryGetValue("chara_hair_id", out os)) {
								user_data.chara_hair_id = Convert.ToUInt16(os);
							}

							if(t.TryGetValue("chara_head_id", out os)) {
								user_data.chara_head_id = Convert.ToUInt16(os);
							}

							if(t.TryGetValue("chara_body_id", out os)) {
								user_data.chara_body_id = Convert.ToUInt16(os);
							}

							if(t.TryGetValue("trans_timer", out os)) {
								user_data.trans_timer = Convert.ToUInt32(os);
							}

							if(t.TryGetValue("trans_hair_id", out os)) {
								user_data.trans_hair_id = Convert.ToUInt16(os);
							}

							if(t.TryGetValue("trans_head_id", out os)) {
								user_data.trans_head_id = Convert.ToUInt16(os);
							}

							if(t.TryGetValue("trans_body_id", out os)) {
								user_data.trans_body_id = Convert.ToUInt16(os);
							}

							if(t.TryGetValue("dl_level", out os)) {
								user_data.dl_level = Convert.ToByte(os);
							}

							if(t.TryGetValue("is_entry_theme_cooking", out os)) {
								// Both theme cooking flags are forced to false when their keys are
								// missing, instead of keeping the constructor defaults.
								user_data.m_isEntryThemeCooking = Convert.ToBoolean(os);
							} else {
								user_data.m_isEntryThemeCooking = false;
							}

							if(t.TryGetValue("is_bonus_time_on_theme_cooking", out os)) {
								user_data.m_isBonusTimeOnThemeCooking = Convert.ToBoolean(os);
							} else {
								user_data.m_isBonusTimeOnThemeCooking = false;
							}
							
							// A new ThemeCookingUserData is assigned before the lookup, so the
							// callback never sees the value SimpleUserData started with here, even
							// when the key is absent.
							user_data.m_themeCookingUserData = new ThemeCooking.ThemeCookingUserData();
							if(t.TryGetValue("theme_cooking_user_data", out os)) {
								object o1;
								// A value that is not a dictionary leaves t1 null, and the next
								// lookup throws into the catch as JSON_ERROR.
								Dictionary<object, object> t1 = os as Dictionary<object, object>;

								if(t1.TryGetValue("event_point", out o1)) {
									user_data.m_themeCookingUserData.m_uEventPoint = Convert.ToUInt32(o1);
								}
								if(t1.TryGetValue("idol_point", out o1)) {
									object[] arIdolPoint = o1 as Object[];
									// Points are copied only when the server array has exactly as
									// many entries as the m_arusIdolPoints array that
									// ThemeCookingUserData created. For example, 5 entries against
									// a length of 6 copies nothing and leaves every slot
									// unchanged.
									if(arIdolPoint != null && user_data.m_themeCookingUserData.m_arusIdolPoints.Length == arIdolPoint.Length) {
										for(int i = 0; i < user_data.m_themeCookingUserData.m_arusIdolPoints.Length; i++) {
											// Each point must fit in a ushort. A larger value
											// throws, but the slots already copied keep their new
											// values.
											user_data.m_themeCookingUserData.m_arusIdolPoints[i] = Convert.ToUInt16(arIdolPoint[i]);
										}
									}
								}
							}

                        } catch(Exception e) {
                            DebugUtil.LogError("error:" + e.Message);
                            DebugUtil.LogError(e.StackTrace);
                            error = (uint)(Defines.ErrorCode.JSON_ERROR);
                            m_request.Request.SetErrorCode(error);
                        }
                    }
                } else {
                    DebugUtil.LogError("response is 0!!");
                    error = (uint)(Defines.ErrorCode.RESPONSE_EMPTY);
                    m_request.Request.SetErrorCode(error);
                }
            }
            if(m_getSimpleUserDataCallback != null) {
                // Unlike the theme cooking callbacks, user_data is passed without ref.
                m_getSimpleUserDataCallback(error, user_data);
            }
        }

		public void SetCallback(GetFriendListCallback callback) {
			m_getFriendListCallback = callback;
		}

		/// <summary>
		/// Builds a FriendList from GET_FRIEND_LIST: capacity, the friend entries and the uids
		/// listed under ate_uid_list. Counts above 100 end the handler early with code 256.
		/// </summary>
		private void getFriendListHandler(uint error, ResCommunicateData res) {
			FriendList friendList = new FriendList();
			if(error == (uint)Defines.ErrorCode.SUCCESS) {
				if(res.tbl != null) {
					object o;
					if(res.tbl.TryGetValue((uint)IxtaVel.Communicate.GET_FRIEND_LIST, out o)) {
						try {
							Dictionary<object, object> t = o as Dictionary<object, object>;
							if(t == null) {
								DebugUtil.LogError("CommunicateManager: getFriendListHandler GET_FRIEND_LIST is null.");
								return;
							}

							// ディクショナリのキーをnumberからstringに変換
							t = convertDictionaryKeyToString(t);

							object os;

							if(t.TryGetValue("max_num", out os)) {
								friendList.max_num = Convert.ToUInt32(os);
							}

							// Reset to 0 before the lookup so a missing total_num reads as an
							// empty list.
							friendList.total_num = 0;
							if(t.TryGetValue("total_num", out os)) {
								friendList.total_num = Convert.ToUInt32(os);
							}
							// More than 100 friends sets error code 256 on the request, stops
							// parsing at this point and passes the error to the callback.
							if(friendList.total_num > 100) {
								error = 256u;
								m_request.Request.SetErrorCode(error);
								if(m_getFriendListCallback != null) {
									m_getFriendListCallback(error, friendList);
								}
								// The return skips the callback at the end of the method, so the
								// callback runs once for this path.
								return;
							}

							// The array is sized by total_num, not by the length of the server
							// list. With total_num 0 or no list key, friendList.list keeps its
							// constructor value.
							if(friendList.total_num > 0 && t.TryGetValue("list", out os)) {
								object[] olist = os as object[];
								friendList.list = new FriendData[friendList.total_num];
								for(int i = 0; i < friendList.total_num; i++) {
									// Indexing runs to total_num. For example, total_num 3 against
									// 5 server entries reads the first 3, while 3 against 2 throws
									// IndexOutOfRangeException into the catch. Non-dictionary
									// entries leave their slot null.
									Dictionary<object, object> t1 = olist[i] as Dictionary<object, object>;
									if(t1 != null) {
										friendList.list[i] = new FriendData();
										if(t1.TryGetValue("uid", out os)) {
											friendList.list[i].uid = Convert.ToUInt32(os);
										}

										if(t1.TryGetValue("user_name", out os)) {
											if(os is byte[]) {
												// Names are decoded from UTF-8 bytes, and a
												// non-byte[] name is skipped.
												friendList.list[i].user_name = Encoding.UTF8.GetString((byte[])os);
											}
										}

										if(t1.TryGetValue("hair_id", out os)) {
											friendList.list[i].hair_id = Convert.ToUInt16(os);
										}

										if(t1.TryGetValue("head_id", out os)) {
											friendList.list[i].head_id = Convert.ToUInt16(os);
										}

										if(t1.TryGetValue("body_id", out os)) {
											friendList.list[i].body_id = Convert.ToUInt16(os);
										}
									}
								}
							}

							// Reset to 0 so a missing ate_num means no uid list is built.
							friendList.ate_num = 0;
							if(t.TryGetValue("ate_num", out os)) {
								friendList.ate_num = Convert.ToUInt32(os);
							}

							// Sized by ate_num in the same way. For example, ate_num 2 reads only
							// the first two uids, and a shorter server array throws into the
							// catch.
							if(friendList.ate_num > 0 && t.TryGetValue("ate_uid_list", out os)) {
								Object[] oate_uid_list = os as Object[];
								friendList.ate_uid_list = new UInt32[friendList.ate_num];
								for(int i = 0; i < friendList.ate_num; i++) {
									friendList.ate_uid_list[i] = Convert.ToUInt32(oate_uid_list[i]);
								}
							}
						} catch(Exception e) {
							DebugUtil.LogError("error:" + e.Message);
							DebugUtil.LogError(e.StackTrace);
							error = (uint)(Defines.ErrorCode.JSON_ERROR);
							m_request.Request.SetErrorCode(error);
						}
					}
				} else {
					DebugUtil.LogError("response is 0!!");
					error = (uint)(Defines.ErrorCode.RESPONSE_EMPTY);
					m_request.Request.SetErrorCode(error);
				}
			}
			if(m_getFriendListCallback != null) {
				m_getFriendListCallback(error, friendList);
			}
		}

		public void SetCallback(GetBlackListCallback callback) {
			m_getBlackListCallback = callback;
		}
		
		/// <summary>
		/// Builds a BlackList from GET_BLACK_LIST with capacity and uid/name entries. The 100-entry
		/// limit and the indexing rules are the same as in the friend list.
		/// </summary>
		private void getBlackListHandler(uint error, ResCommunicateData res) {
			BlackList blackList = new BlackList();
			if(error == (uint)Defines.ErrorCode.SUCCESS) {
				if(res.tbl != null) {
					object o;
					if(res.tbl.TryGetValue((uint)IxtaVel.Communicate.GET_BLACK_LIST, out o)) {
						try {
							Dictionary<object, object> t = o as Dictionary<object, object>;
							if(t == null) {
								DebugUtil.LogError("CommunicateManager: getBlackListHandler GET_BLACK_LIST is null.");
								return;
							}

							// ディクショナリのキーをnumberからstringに変換
							t = convertDictionaryKeyToString(t);

							object os;

							if(t.TryGetValue("max_num", out os)) {
								blackList.max_num = Convert.ToUInt32(os);
							}

							// Unlike the friend list, total_num is not reset first. When the key
							// is missing it keeps whatever value new BlackList() gave it, and that
							// value drives the checks below.
							if(t.TryGetValue("total_num", out os)) {
								blackList.total_num = Convert.ToUInt32(os);
							}
							// Same cap as the friend list: over 100 entries sets error code 256 on
							// the request, stops parsing and passes the error to the callback.
							if(blackList.total_num > 100) {
								error = 256u;
								m_request.Request.SetErrorCode(error);
								if(m_getBlackListCallback != null) {
									m_getBlackListCallback(error, blackList);
								}
								// Returning here keeps the callback at the end of the method from
								// being called a second time.
								return;
							}

							if(blackList.total_num > 0 && t.TryGetValue("list", out os)) {
								object[] olist = os as object[];
								// Sized by total_num. Server entries beyond it are ignored, and
								// too few entries throw into the catch as JSON_ERROR.
								blackList.list = new BlackData[blackList.total_num];
								for(int i = 0; i < blackList.total_num; i++) {
									Dictionary<object, object> t1 = olist[i] as Dictionary<object, object>;
									if(t1 != null) {
										blackList.list[i] = new BlackData();
										if(t1.TryGetValue("uid", out os)) {
											blackList.list[i].uid = Convert.ToUInt32(os);
										}

										if(t1.TryGetValue("user_name", out os)) {
											if(os is byte[]) {
												blackList.list[i].user_name = Encoding.UTF8.GetString((byte[])os);
											}
										}
									}
								}
							}
						} catch(Exception e) {
							DebugUtil.LogError("error:" + e.Message);
							DebugUtil.LogError(e.StackTrace);
							error = (uint)(Defines.ErrorCode.JSON_ERROR);
							m_request.Request.SetErrorCode(error);
						}
					}
				} else {
					DebugUtil.LogError("response is 0!!");
					error = (uint)(Defines.ErrorCode.RESPONSE_EMPTY);
					m_request.Request.SetErrorCode(error);
				}
			}
			if(m_getBlackListCallback != null) {
				m_getBlackListCallback(error, blackList);
			}
		}

		/// <summary>
		/// Stores the footprint list callback, replacing any earlier one of the same delegate type.
		/// </summary>
		public void SetCallback(GetFootprintListCallback callback) {
			m_getFootprintListCallback = callback;
		}
    }
}
