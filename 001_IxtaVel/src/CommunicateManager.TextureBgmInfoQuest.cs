/*
 * Turns server responses into typed results for several request kinds and hands each result to the
 * callback set through the SetCallback overload of matching delegate type. Every handler gets an
 * error code and a ResCommunicateData. When the code is 0 and res.tbl is present, the parsing
 * handlers read the payload stored under a fixed numeric key, look fields up by string name and
 * convert them with Convert. The pass-through handlers forward res untouched. During parsing, an
 * exception becomes error 20 and a null res.tbl becomes error 57344; both are stored on m_request
 * before the callback runs, and a handler whose callback field is null drops its result.
 */
using System;
using System.Text;
using System.Collections.Generic;

/// <summary>
/// 通信を行います
/// </summary>
public partial class CommunicateManager {
	/// <summary>
	/// 通信要求
	/// </summary>
	private partial class CommunicateRequest {
	/// <summary>
	/// Exchanges the from furniture reserve handler.
	/// </summary>
	/// <param name="error">Error.</param>
	/// <param name="res">Res.</param>
	private void exchangeFromFurnitureReserveHandler(uint error, IxtaVel.ResCommunicateData res){
		// The result object is created up front, so paths that reach the callback hand over this
		// object, left empty when error is non-zero or the payload key is missing.
		IxtaVel.ExchangeFromFurnitureReserve info = new IxtaVel.ExchangeFromFurnitureReserve();
		// A non-zero incoming error skips all parsing; the callback then gets that same code
		// together with the empty result.
		if(error==0u){
			if(res.tbl != null){
				object response_data = null;
				// The payload sits under the numeric key 8200; when it is absent nothing is
				// parsed, error stays 0 and the callback gets an empty result.
				if(res.tbl.TryGetValue(8200u, out response_data)){
					// Each conversion below can throw on a wrong type, an overflow or an index
					// past the end of an array; the catch at the bottom turns any of them into
					// error 20.
					try {
						Dictionary<object,object> tbl_dic = response_data as Dictionary<object,object>;
						if(tbl_dic == null){
							DebugUtil.LogError("CommunicateManager: exchangeFromFurnitureReserveHandler EXCHANGE_FROM_FURNITURE_RESERVE is null.");
							return;
						}
						// The string-key lookups that follow use the table returned by
						// convertDictionaryKeyToString, not the raw response table.
						tbl_dic = convertDictionaryKeyToString(tbl_dic);
						object tmp;

						// A missing total keeps its default value; Convert.ToUInt32 throws on
						// negative or too-large numbers, which ends parsing through the catch.
						if(tbl_dic.TryGetValue ("total_rich", out tmp)){
							info.total_rich = Convert.ToUInt32 (tmp);			
						}
						if(tbl_dic.TryGetValue ("total_point", out tmp)){
							info.total_point = Convert.ToUInt32 (tmp);		
						}
						if(tbl_dic.TryGetValue ("total_num", out tmp)){
							info.total_num = Convert.ToUInt32 (tmp);		
						}

						object list;
						// The list is sized from total_num, not from the array length, so
						// total_num is trusted as the element count.
						if (info.total_num > 0) {
							if (tbl_dic.TryGetValue ("list", out list)) {
								// If list is not an object array, ingredient_list is null and the
								// first index throws; if it holds fewer than total_num entries,
								// the index past its end throws. Both land in the catch as error
								// 20. Example: total_num 3 with a two-element array fails at i =
								// 2.
								object[] ingredient_list = list as object[];
								info.list = new IxtaVel.ResExchangeFromFurnitureData[info.total_num];
								for (int i = 0; i < info.total_num; i++) {
									Dictionary<object, object> child_tbl = ingredient_list [i] as Dictionary<object, object>;
									// An entry that is not a dictionary leaves its slot null in
									// info.list, so consumers can meet a null element at that
									// index.
									if (child_tbl != null) {
										info.list [i] = new IxtaVel.ResExchangeFromFurnitureData ();
										if (child_tbl.TryGetValue ("furniture_id", out tmp)) {
											info.list [i].furniture_id = Convert.ToUInt16 (tmp);		
										}
										if (child_tbl.TryGetValue ("num", out tmp)) {
											info.list [i].num = Convert.ToUInt16 (tmp);		
										}
										if (child_tbl.TryGetValue ("point", out tmp)) {
											info.list [i].point = Convert.ToUInt32 (tmp);		
										}
										if (child_tbl.TryGetValue ("type", out tmp)) {
											// type is read as a 32-bit value and cast to byte
											// before the enum cast; in the default unchecked
											// context only the low 8 bits remain, so 258 becomes
											// 2.
											info.list [i].type = (IxtaVel.SHOP_SALE_TYPE)(byte)Convert.ToUInt32 (tmp);		
										}
									}
								}
							}
						}

						// Reset to 0 so that the id list is built only when the server sends a
						// positive count.
						info.layout_remove_furniture_num = 0;
						if (tbl_dic.TryGetValue ("layout_remove_furniture_num", out tmp)) {
							info.layout_remove_furniture_num = Convert.ToUInt32 (tmp);
						}

						// Same pattern as the furniture list: the count field sizes the ushort
						// array, and an entry that is not a dictionary or lacks
						// layout_remove_furniture_id leaves 0 in its slot. A non-array value or a
						// short array throws and becomes error 20.
						if (info.layout_remove_furniture_num > 0) {
							if (tbl_dic.TryGetValue ("layout_remove_furniture_id_list", out tmp)) {			
								object[] layout_remove_furniture_list = tmp as object[];
								info.layout_remove_furniture_id_list = new ushort[info.layout_remove_furniture_num];
								for (int i = 0; i < info.layout_remove_furniture_num; i++) {
									Dictionary<object, object> child_tbl = layout_remove_furniture_list [i] as Dictionary<object, object>;
									if (child_tbl != null) {
										if (child_tbl.TryGetValue ("layout_remove_furniture_id", out tmp)) {
											info.layout_remove_furniture_id_list [i] = Convert.ToUInt16 (tmp);
										}
									}
								}
							}
						}
					}
					catch(Exception e){
						DebugUtil.LogError("error:"+e.Message);
						DebugUtil.LogError(e.StackTrace);
						// Overwriting error makes the callback see 20 instead of 0, and
						// SetErrorCode stores the same code on the pending request through
						// m_request. Fields parsed before the exception stay filled in info.
						error = 20u;
						m_request.Request.SetErrorCode(error);
					}
				}
			}else{
				// A null res.tbl with no incoming error is reported as 57344 and stored on the
				// request before the callback runs.
				DebugUtil.LogError("response is 0!!");
				error = 57344u;
				m_request.Request.SetErrorCode(error);
			}
		}

		// The callback comes from the field set by the matching SetCallback overload; each call to
		// that setter replaces the previous callback, so only one subscriber receives the result.
		if (m_exchangeFromFurnitureReserveCallback != null) {
			m_exchangeFromFurnitureReserveCallback(error,info);
		}
	}
	/// <summary>
	/// Sets the callback.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void SetCallback(ExchangeFromFurnitureConfirmCallback callback){m_exchangeFromFurnitureConfirmCallback=callback;}
	/// <summary>
	/// Exchanges the from furniture confirm handler.
	/// </summary>
	/// <param name="error">Error.</param>
	/// <param name="res">Res.</param>
	private void exchangeFromFurnitureConfirmHandler(uint error, IxtaVel.ResCommunicateData res){
		// Same flow as the reserve handler but with payload key 8201; result_article is the only
		// field read.
		IxtaVel.ExchangeFromFurnitureConfirm info = new IxtaVel.ExchangeFromFurnitureConfirm();
		if(error==0u){
			if(res.tbl != null){
				object response_data = null;
				if(res.tbl.TryGetValue(8201u, out response_data)){
					try {
						Dictionary<object,object> tbl_dic = response_data as Dictionary<object,object>;
						if(tbl_dic == null){
							DebugUtil.LogError("CommunicateManager: exchangeFromFurnitureConfirmHandler EXCHANGE_FROM_FURNITURE_CONFIRM is null.");
							return;
						}
						tbl_dic = convertDictionaryKeyToString(tbl_dic);
						object tmp;

						// result_article is decoded as UTF-8 only when the server sent raw bytes;
						// any other type leaves the field at its default and raises no error.
						if(tbl_dic.TryGetValue ("result_article", out tmp) && (tmp is byte[])){
							info.result_article = System.Text.Encoding.UTF8.GetString((byte[])tmp);
						}
					}
					catch(Exception e){
						DebugUtil.LogError("error:"+e.Message);
						DebugUtil.LogError(e.StackTrace);
						// An exception from the lookup or from decoding becomes error 20, both for
						// the callback argument and on the request.
						error = 20u;
						m_request.Request.SetErrorCode(error);
					}
				}
			}else{
				DebugUtil.LogError("response is 0!!");
				error = 57344u;
				m_request.Request.SetErrorCode(error);
			}
		}
		// The callback receives the error as possibly rewritten above: 0, 20, 57344, or the
		// incoming non-zero code unchanged.
		if (m_exchangeFromFurnitureConfirmCallback != null) {
			m_exchangeFromFurnitureConfirmCallback(error,info);
		}
	}
	/// <summary>
	/// Sets the callback.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void SetCallback(GetTextureTblCallback callback){m_getTextureTblCallback=callback;}
	/// <summary>
	/// Gets the texture tbl handler.
	/// </summary>
	/// <param name="error">Error.</param>
	/// <param name="res">Res.</param>
	private void getTextureTblHandler(uint error, IxtaVel.ResCommunicateData res){
		// Parses five independent optional lists from the payload under key 4608: texture, model,
		// effect, se and motion. Each becomes its own count and array pair on ResGetTextureTbl.
		IxtaVel.ResGetTextureTbl info = new IxtaVel.ResGetTextureTbl();
		if(error==0u){
			if(res.tbl != null){
				object response_data = null;
				if(res.tbl.TryGetValue(4608u, out response_data)){
					try {
						Dictionary<object,object> tbl_dic = response_data as Dictionary<object,object>;
						if(tbl_dic == null){
							DebugUtil.LogError("CommunicateManager: getTextureTblHandler GET_TEXTURE_TBL is null.");
							return;
						}
						tbl_dic = convertDictionaryKeyToString(tbl_dic);
						object tmp;

						object texture_list;
						// Unlike the furniture handlers, the counts here come from the array
						// length, so no separate count field can disagree with the data.
						if(tbl_dic.TryGetValue ("texture_list", out texture_list)){
							// If texture_list is present but not an object array, the cast gives
							// null and .Length throws, which the catch reports as error 20.
							object[] arr_texture_list = texture_list as object[];
							info.nums = arr_texture_list.Length;
							// An empty array leaves nums at 0 and infos unassigned, so consumers
							// should check nums before touching infos.
							if(info.nums > 0){
								info.infos = new IxtaVel.TextureInfo[info.nums];
								for(int i=0;i<info.nums;i++){
									// Each slot gets a fresh TextureInfo before the type check, so
									// a non-dictionary entry yields a default-filled object rather
									// than a null slot.
									info.infos[i] = new IxtaVel.TextureInfo();
									Dictionary<object,object> child_tbl = arr_texture_list[i] as Dictionary<object,object>;
									if(child_tbl != null){
										if(child_tbl.TryGetValue ("id", out tmp)){
											info.infos[i].id = Convert.ToInt32 (tmp);	
										}
										// name is decoded as UTF-8 only when it arrives as a byte
										// array; other types leave it at its default.
										if(child_tbl.TryGetValue ("name", out tmp) && (tmp is byte[])){
											info.infos[i].name = System.Text.Encoding.UTF8.GetString((byte[])tmp);
										}
									}
								}
							}
						}
						// The model, effect, se and motion blocks repeat the texture block with
						// their own count and array fields. A failure in a later block leaves the
						// earlier lists filled when the callback runs with error 20.
						object model_list;
						if(tbl_dic.TryGetValue ("model_list", out model_list)){
							object[] arr_model_list = model_list as object[];
							// datas holds the model count, read from the array length as in the
							// texture block.
							info.datas = arr_model_list.Length;
							if(info.datas > 0){
								info.models = new IxtaVel.ModelInfo[info.datas];
								for(int i=0;i<info.datas;i++){
									info.models[i] = new IxtaVel.ModelInfo();
									Dictionary<object,object> child_tbl = arr_model_list[i] as Dictionary<object,object>;
									if(child_tbl != null){
										if(child_tbl.TryGetValue ("id", out tmp)){
											info.models[i].id = Convert.ToInt32 (tmp);	
										}
										if(child_tbl.TryGetValue ("name", out tmp) && (tmp is byte[])){
											info.models[i].name = System.Text.Encoding.UTF8.GetString((byte[])tmp);
										}
									}
								}
							}
						}
						object effect_list;
						if(tbl_dic.TryGetValue ("effect_list", out effect_list)){
							object[] arr_effect_list = effect_list as object[];
							// eff_nums holds the effect count and sizes effects; an empty array
							// leaves effects unassigned.
							info.eff_nums = arr_effect_list.Length;
							if(info.eff_nums > 0){
								info.effects = new IxtaVel.EffectInfo[info.eff_nums];
								for(int i=0;i<info.eff_nums;i++){
									info.effects[i] = new IxtaVel.EffectInfo();
									Dictionary<object,object> child_tbl = arr_effect_list[i] as Dictionary<object,object>;
									if(child_tbl != null){
										if(child_tbl.TryGetValue ("id", out tmp)){
											info.effects[i].id = Convert.ToInt32 (tmp);	
										}
										if(child_tbl.TryGetValue ("name", out tmp) && (tmp is byte[])){
											info.effects[i].name = System.Text.Encoding.UTF8.GetString((byte[])tmp);
										}
									}
								}
							}
						}
						object se_list;
						if(tbl_dic.TryGetValue ("se_list", out se_list)){
							object[] arr_se_list = se_list as object[];
							// se_nums sizes ses in the same way, and each slot gets a new SeInfo
							// even for non-dictionary entries.
							info.se_nums = arr_se_list.Length;
							if(info.se_nums > 0){
								info.ses = new IxtaVel.SeInfo[info.se_nums];
								for(int i=0;i<info.se_nums;i++){
									info.ses[i] = new IxtaVel.SeInfo();
									Dictionary<object,object> child_tbl = arr_se_list[i] as Dictionary<object,object>;
									if(child_tbl != null){
										if(child_tbl.TryGetValue ("id", out tmp)){
											info.ses[i].id = Convert.ToInt32 (tmp);	
										}
										if(child_tbl.TryGetValue ("name", out tmp) && (tmp is byte[])){
											info.ses[i].name = System.Text.Encoding.UTF8.GetString((byte[])tmp);
										}
									}
								}
							}
						}
						object motion_list;
						if(tbl_dic.TryGetValue ("motion_list", out motion_list)){
							object[] arr_motion_list = motion_list as object[];
							// mot_nums sizes motions; motion entries use the same id and
							// byte-array name fields as the other four lists.
							info.mot_nums = arr_motion_list.Length;
							if(info.mot_nums > 0){
								info.motions = new IxtaVel.MotionInfo[info.mot_nums];
								for(int i=0;i<info.mot_nums;i++){
									info.motions[i] = new IxtaVel.MotionInfo();
									Dictionary<object,object> child_tbl = arr_motion_list[i] as Dictionary<object,object>;
									if(child_tbl != null){
										if(child_tbl.TryGetValue ("id", out tmp)){
											info.motions[i].id = Convert.ToInt32 (tmp);	
										}
										if(child_tbl.TryGetValue ("name", out tmp) && (tmp is byte[])){
											info.motions[i].name = System.Text.Encoding.UTF8.GetString((byte[])tmp);
										}
									}
								}
							}
						}
					}
					catch(Exception e){
						DebugUtil.LogError("error:"+e.Message);
						DebugUtil.LogError(e.StackTrace);
						error = 20u;
						m_request.Request.SetErrorCode(error);
					}
				}
			}else{
				DebugUtil.LogError("response is 0!!");
				error = 57344u;
				m_request.Request.SetErrorCode(error);
			}
		}

		// The callback receives info even after error 20, so it may carry partially filled lists.
		if (m_getTextureTblCallback != null) {
			m_getTextureTblCallback(error,info);
		}
	}
	/// <summary>
	/// Sets the callback.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void SetCallback(GetBGMListCallback callback){m_getBGMListCallback=callback;}
	/// <summary>
	/// Gets the BGM list handler.
	/// </summary>
	/// <param name="error">Error.</param>
	/// <param name="res">Res.</param>
	private void getBGMListHandler(uint error, IxtaVel.ResCommunicateData res){
		// Unlike the handlers above, the payload under key 4609 is a bare array of entries, not a
		// dictionary with named fields.
		IxtaVel.ResGetBGMList info = new IxtaVel.ResGetBGMList();
		if(error==0u){
			if(res.tbl != null){
				object response_data = null;
				if(res.tbl.TryGetValue(4609u, out response_data)){
					try {
						object[] tbl_array = response_data as object[];
						if(tbl_array == null){
							DebugUtil.LogError("RestaurantWork: getBGMListHandler GET_BGM_LIST is null.");
							return;
						}
						// The array overload of convertDictionaryKeyToString is used here, and
						// entries of the array it returns are then looked up by string key.
						tbl_array = convertDictionaryKeyToString(tbl_array);
						// The count comes from the array length; an empty array leaves infos
						// unassigned.
						info.nums = tbl_array.Length;
						if(info.nums > 0){
							info.infos = new IxtaVel.BGMInfo[info.nums];
							for(int i=0;i<info.nums;i++){
								// A BGMInfo is created for each index before the entry is checked,
								// so non-dictionary entries still yield a default-filled object.
								info.infos[i] = new IxtaVel.BGMInfo();

								object tmp;
								Dictionary<object,object> child_tbl = tbl_array[i] as Dictionary<object,object>;
								if(child_tbl != null){
									if(child_tbl.TryGetValue ("id", out tmp)){
										info.infos[i].id = Convert.ToInt32 (tmp);
									}
									if(child_tbl.TryGetValue ("name", out tmp) && (tmp is byte[])){
										info.infos[i].name = System.Text.Encoding.UTF8.GetString((byte[])tmp);
									}
									// label, like name, is read only when sent as bytes and
									// decoded as UTF-8.
									if(child_tbl.TryGetValue ("label", out tmp) && (tmp is byte[])){
										info.infos[i].label = System.Text.Encoding.UTF8.GetString((byte[])tmp);
									}
									// group_id and idol_id go through Convert.ToInt32, so values
									// outside the int range throw and end parsing as error 20.
									if(child_tbl.TryGetValue ("group_id", out tmp)){
										info.infos[i].group_id = Convert.ToInt32 (tmp);	
									}
									if(child_tbl.TryGetValue ("idol_id", out tmp)){
										info.infos[i].idol_id = Convert.ToInt32 (tmp);	
									}
								}
							}
						}
					}
					catch(Exception e){
						DebugUtil.LogError("error:"+e.Message);
						DebugUtil.LogError(e.StackTrace);
						error = 20u;
						m_request.Request.SetErrorCode(error);
					}
				}
			}else{
				DebugUtil.LogError("response is 0!!");
				error = 57344u;
				m_request.Request.SetErrorCode(error);
			}
		}

		// Gets the error as possibly rewritten above, along with the BGM list parsed so far.
		if (m_getBGMListCallback != null) {
			m_getBGMListCallback(error,info);
		}
	}
	/// <summary>
	/// Sets the callback.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void SetCallback(LocalQuestListCallback callback){m_localQuestListCallback=callback;}
	/// <summary>
	/// Locals the quest list handler.
	/// </summary>
	/// <param name="error">Error.</param>
	/// <param name="res">Res.</param>
	private void localQuestListHandler(uint error, IxtaVel.ResCommunicateData res){
		// No parsing happens here: the error and the raw res are forwarded as received, so the
		// callback must read res.tbl itself, and this handler never produces the codes 20 or
		// 57344.
		if (m_localQuestListCallback != null) {
			m_localQuestListCallback(error,res);
		}
	}
	/// <summary>
	/// Sets the callback.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void SetCallback(InfoListCallback callback){m_infoListCallback=callback;}
	/// <summary>
	/// Liss the info handler.
	/// </summary>
	/// <param name="error">Error.</param>
	/// <param name="res">Res.</param>
	private void infoListHandler(uint error, IxtaVel.ResCommunicateData res){	
		// Forwards error and raw res unchanged, in the same way as the local quest list handler.
		if (m_infoListCallback != null) {
			m_infoListCallback(error,res);
		}
	}
	/// <summary>
	/// Sets the callback.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void SetCallback(InfoGetCallback callback){m_infoGetCallback=callback;}
	/// <summary>
	/// Gets the info handler.
	/// </summary>
	/// <param name="error">Error.</param>
	/// <param name="res">Res.</param>
	private void infoGetHandler(uint error, IxtaVel.ResCommunicateData res){
		// Pass-through as well; with no callback registered, the response is discarded.
		if (m_infoGetCallback != null) {
			m_infoGetCallback(error,res);
		}
	}
	/// <summary>
	/// Sets the callback.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void SetCallback(SystemInfoRareCallback callback){m_systemInfoRareCallback=callback;}
	/// <summary>
	/// Systems the info rare handler.
	/// </summary>
	/// <param name="error">Error.</param>
	/// <param name="res">Res.</param>
	private void systemInfoRareHandler(uint error, IxtaVel.ResCommunicateData res){
		// Raw res is forwarded, and a null res.tbl is left for the callback to handle.
		if (m_systemInfoRareCallback != null) {
			m_systemInfoRareCallback(error,res);
		}
	}
	/// <summary>
	/// Sets the callback.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void SetCallback(SystemInfoRateCallback callback){m_systemInfoRateCallback=callback;}
	/// <summary>
	/// Systems the info rate handler.
	/// </summary>
	/// <param name="error">Error.</param>
	/// <param name="res">Res.</param>
	private void systemInfoRateHandler(uint error, IxtaVel.ResCommunicateData res){
		// Pass-through: error and res reach the callback as received.
		if (m_systemInfoRateCallback != null) {
			m_systemInfoRateCallback(error,res);
		}
	}
	/// <summary>
	/// Sets the callback.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void SetCallback(SystemInfoTensionCallback callback){m_systemInfoTensionCallback=callback;}
	/// <summary>
	/// Systems the info tension handler.
	/// </summary>
	/// <param name="error">Error.</param>
	/// <param name="res">Res.</param>
	private void systemInfoTensionHandler(uint error, IxtaVel.ResCommunicateData res){
		// Pass-through with no error rewriting.
		if (m_systemInfoTensionCallback != null) {
			m_systemInfoTensionCallback(error,res);
		}
	}
	/// <summary>
	/// Sets the callback.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void SetCallback(SystemInfoEnterTextCallback callback){m_systemInfoEnterTextCallback=callback;}
	/// <summary>
	/// Systems the info enter text handler.
	/// </summary>
	/// <param name="error">Error.</param>
	/// <param name="res">Res.</param>
	private void systemInfoEnterTextHandler(uint error, IxtaVel.ResCommunicateData res){	
		// Forwards unchanged; nothing is recorded on m_request here.
		if (m_systemInfoEnterTextCallback != null) {
			m_systemInfoEnterTextCallback(error,res);
		}
	}
	/// <summary>
	/// Sets the callback.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void SetCallback(InfoDeleteCallback callback){m_infoDeleteCallback=callback;}
	/// <summary>
	/// Deletes the info handler.
	/// </summary>
	/// <param name="error">Error.</param>
	/// <param name="res">Res.</param>
	private void infoDeleteHandler(uint error, IxtaVel.ResCommunicateData res){		
		// Pass-through: the callback decides what res.tbl holds.
		if (m_infoDeleteCallback != null) {
			m_infoDeleteCallback(error,res);
		}
	}
	/// <summary>
	/// Sets the callback.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void SetCallback(InfoReadCallback callback){m_infoReadCallback=callback;}
	/// <summary>
	/// Reads the info handler.
	/// </summary>
	/// <param name="error">Error.</param>
	/// <param name="res">Res.</param>
	private void infoReadHandler(uint error, IxtaVel.ResCommunicateData res){
		// Forwards error and raw res as received.
		if (m_infoReadCallback != null) {
			m_infoReadCallback(error,res);
		}
	}
	/// <summary>
	/// Sets the callback.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void SetCallback(LocalQuestCompletionCallback callback){m_localQuestCompletionCallback=callback;}
	/// <summary>
	/// Locals the quest completion handler.
	/// </summary>
	/// <param name="error">Error.</param>
	/// <param name="res">Res.</param>
	private void localQuestCompletionHandler(uint error, IxtaVel.ResCommunicateData res){
		// Pass-through, as for the local quest list.
		if (m_localQuestCompletionCallback != null) {
			m_localQuestCompletionCallback(error,res);
		}
	}
	/// <summary>
	/// Sets the callback.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void SetCallback(ScriptGetCallback callback){m_scriptGetCallback=callback;}
	/// <summary>
	/// Scripts the get handler.
	/// </summary>
	/// <param name="error">Error.</param>
	/// <param name="res">Res.</param>
	private void scriptGetHandler(uint error, IxtaVel.ResCommunicateData res){
		// Raw res is forwarded without parsing.
		if (m_scriptGetCallback != null) {
			m_scriptGetCallback(error,res);
		}
	}
	/// <summary>
	/// Sets the callback.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void SetCallback(MicroStorageLoadCallback callback){m_microStorageLoadCallback=callback;}
	/// <summary>
	/// Microstorages the load handler.
	/// </summary>
	/// <param name="error">Error.</param>
	/// <param name="res">Res.</param>
	private void microStorageLoadHandler(uint error, IxtaVel.ResCommunicateData res){
		// Pass-through; a non-zero error is passed on untouched.
		if (m_microStorageLoadCallback != null) {
			m_microStorageLoadCallback(error,res);
		}
	}
	/// <summary>
	/// Sets the callback.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void SetCallback(ScriptSetCallback callback){m_scriptSetCallback=callback;}
	/// <summary>
	/// Scripts the set handler.
	/// </summary>
	/// <param name="error">Error.</param>
	/// <param name="res">Res.</param>
	private void scriptSetHandler(uint error, IxtaVel.ResCommunicateData res){
		// Forwards error and res as received.
		if (m_scriptSetCallback != null) {
			m_scriptSetCallback(error,res);
		}
	}
	/// <summary>
	/// Sets the callback.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void SetCallback(MicroStorageSaveCallback callback){m_microStorageSaveCallback=callback;}
	/// <summary>
	/// Microstorages the save handler.
	/// </summary>
	/// <param name="error">Error.</param>
	/// <param name="res">Res.</param>
	private void microStorageSaveHandler(uint error, IxtaVel.ResCommunicateData res){
		// Pass-through with no error rewriting.
		if (m_microStorageSaveCallback != null) {
			m_microStorageSaveCallback(error,res);
		}
	}
	/// <summary>
	/// Sets the callback.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void SetCallback(SetAPNSDeviceTokenCallback callback){m_setAPNSDeviceTokenCallback=callback;}
	/// <summary>
	/// Sets the APNS device token handler.
	/// </summary>
	/// <param name="error">Error.</param>
	/// <param name="res">Res.</param>
	private void setAPNSDeviceTokenHandler(uint error, IxtaVel.ResCommunicateData res){
		// Forwards the raw response; no field is read here.
		if (m_setAPNSDeviceTokenCallback != null) {
			m_setAPNSDeviceTokenCallback(error,res);
		}
	}
	/// <summary>
	/// Sets the callback.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void SetCallback(SetGCMRegistrationIDCallback callback){m_setGCMRegistrationIDCallback=callback;}
	/// <summary>
	/// Sets the GCM registration ID handler.
	/// </summary>
	/// <param name="error">Error.</param>
	/// <param name="res">Res.</param>
	private void setGCMRegistrationIDHandler(uint error, IxtaVel.ResCommunicateData res){
		// Pass-through, same as the token handler above.
		if (m_setGCMRegistrationIDCallback != null) {
			m_setGCMRegistrationIDCallback(error,res);
		}
	}
	/// <summary>
	/// Sets the callback.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void SetCallback(SetPushNotificationFlagsCallback callback){m_setPushNotificationFlagsCallback=callback;}
	/// <summary>
	/// Sets the push notification flags handler.
	/// </summary>
	/// <param name="error">Error.</param>
	/// <param name="res">Res.</param>
	private void setPushNotificationFlagsHandler(uint error, IxtaVel.ResCommunicateData res){
		// Forwards error and res unchanged.
		if (m_setPushNotificationFlagsCallback != null) {
			m_setPushNotificationFlagsCallback(error,res);
		}
	}
	/// <summary>
	/// Sets the callback.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void SetCallback(GetQuestListCallback callback){m_getQuestListCallback=callback;}
	/// <summary>
	/// Gets the quest list handler.
	/// </summary>
	/// <param name="error">Error.</param>
	/// <param name="res">Res.</param>
	private void getQuestListHandler(uint error, IxtaVel.ResCommunicateData res){
		// Parses the array under key 4352 into a QuestInfoList and passes it to the callback by
		// ref.
		IxtaVel.QuestInfoList info = new IxtaVel.QuestInfoList ();
		if(error==0u){
			if(res.tbl != null){
				object response_data = null;
				if(res.tbl.TryGetValue(4352u, out response_data)){
					try {
						object[] tbl_array = response_data as object[];
						if(tbl_array == null){
							DebugUtil.LogError("QuestWork: getQuestListHandler GET_QUEST_LIST is null.");
							return;
						}
						// Entries of the array returned by convertDictionaryKeyToString are looked
						// up by string key below.
						tbl_array = convertDictionaryKeyToString(tbl_array);
						info.nums = tbl_array.Length;
						if(info.nums > 0){
							info.infos = new IxtaVel.QuestInfo[info.nums];
							for(int i=0;i<info.nums;i++){
								object tmp;
								Dictionary<object,object> child_tbl = tbl_array[i] as Dictionary<object,object>;
								if(child_tbl != null){
									if(child_tbl.TryGetValue ("qid", out tmp)){
										info.infos[i].qid = Convert.ToInt32 (tmp);
									}
									if(child_tbl.TryGetValue ("type", out tmp)){
										info.infos[i].type = Convert.ToInt32(tmp);	
									}
									if(child_tbl.TryGetValue ("limit", out tmp)){
										info.infos[i].limit = Convert.ToInt32(tmp);	
									}
									if(child_tbl.TryGetValue ("status", out tmp)){
										info.infos[i].status = Convert.ToInt32(tmp);	
									}
									// reward is an array of dictionaries with type and reward
									// fields, copied into reward_list in order.
									if(child_tbl.TryGetValue ("reward", out tmp)){
										{
											// A reward value that is not an object array makes
											// arr_reward null, and .Length then throws, ending
											// parsing as error 20.
											object[] arr_reward = tmp as object[];
											info.infos[i].reward_num = arr_reward.Length;
											if(info.infos[i].reward_num > 0){
												info.infos[i].reward_list = new IxtaVel.QuestReward[info.infos[i].reward_num];
												for (int rewardIndex = 0; rewardIndex < info.infos[i].reward_num; rewardIndex++) {
													Dictionary<object, object> reward = arr_reward[rewardIndex] as Dictionary<object, object>;
													if (reward != null) {
														object temp;
														if (reward.TryGetValue("type", out temp)) {
															info.infos[i].reward_list[rewardIndex].reward_type = Convert.ToInt32(temp);
														}

														if (reward.TryGetValue("reward", out temp)) {
															info.infos[i].reward_list[rewardIndex].reward = Convert.ToInt32(temp);
														}
													}
												}
												// The first reward is copied into the quest's own
												// reward_type and reward fields. Example: rewards
												// [{type 2, reward 100}, {type 3, reward 5}] give
												// reward_type 2 and reward 100. This runs only when
												// reward_num is above 0, so index 0 exists.
												info.infos[i].reward_type = info.infos[i].reward_list[0].reward_type;
												info.infos[i].reward = info.infos[i].reward_list[0].reward;
											}
										}
									}
									if(child_tbl.TryGetValue ("progress_now", out tmp)){
										info.infos[i].progress_now = Convert.ToInt32(tmp);	
									}
									if(child_tbl.TryGetValue ("progress_end", out tmp)){
										info.infos[i].progress_end = Convert.ToInt32(tmp);	
									}
									if(child_tbl.TryGetValue ("texture_id", out tmp)){
										// The server's texture_id field is stored in icon.
										info.infos[i].icon = Convert.ToInt32(tmp);	
									}
									if(child_tbl.TryGetValue ("tab", out tmp)){
										info.infos[i].tab = Convert.ToInt32(tmp);	
									}
									if(child_tbl.TryGetValue ("all_num", out tmp)){
										// all_num and local_num are narrowed to 16 bits with
										// Convert.ToInt16, which throws above 32767 or below
										// -32768.
										info.infos[i].all_num = Convert.ToInt16(tmp);
									}
									if(child_tbl.TryGetValue ("local_num", out tmp)){
										info.infos[i].local_num = Convert.ToInt16(tmp);
									}
									// recipe_data is created for each dictionary entry, whether or
									// not the server sent require_recipe.
									info.infos[i].recipe_data = new IxtaVel.QuestRecipeData();
									if(child_tbl.TryGetValue ("require_recipe", out tmp)){
										info.infos[i].recipe_data.requireCook = Convert.ToBoolean (tmp);
										// Progress is read only when require_recipe converts to
										// true and recipe_progress is present; otherwise this code
										// does not assign recipeProgress.
										if (info.infos[i].recipe_data.requireCook && child_tbl.TryGetValue ("recipe_progress", out tmp)) {
											// If recipe_progress is not an object array,
											// arr_reward is null and the foreach throws, which is
											// caught as error 20.
											object[] arr_reward = tmp as object[];
											info.infos[i].recipe_data.recipeProgress = new Dictionary<int, int>();
											foreach(object progressKeyValue in arr_reward) {
												Dictionary<object, object> progress = progressKeyValue as Dictionary<object, object>;
												if (progress != null) {
													// An entry missing recipe_id or progress uses 0 for
													// that value, so several entries without an id share
													// key 0.
													int recipeId = 0;
													int value = 0;
													object temp;
													if (progress.TryGetValue("recipe_id", out temp)) {
														recipeId = Convert.ToInt32(temp);
													}

													if (progress.TryGetValue("progress", out temp)) {
														value = Convert.ToInt32(temp);
													}

													// For a repeated recipe id the smallest progress is
													// kept. Example: entries (7, 4) then (7, 2) leave 2,
													// and (7, 2) then (7, 4) also leave 2.
													if (info.infos[i].recipe_data.recipeProgress.ContainsKey(recipeId)) {
														if (info.infos[i].recipe_data.recipeProgress[recipeId] > value) {
															info.infos[i].recipe_data.recipeProgress[recipeId] = value;
														}
													}
													else {
														info.infos[i].recipe_data.recipeProgress.Add(recipeId, value);
													}
												}
											}
										}
									}
								}
							}
						}
					}
					catch(Exception e){
						DebugUtil.LogError("error:"+e.Message);
						DebugUtil.LogError(e.StackTrace);
						error = 20u;
						m_request.Request.SetErrorCode(error);
					}
				}
			}else{
				DebugUtil.LogError("response is 0!!");
				error = 57344u;
				m_request.Request.SetErrorCode(error);
			}
		}
		// The callback takes info by ref; the handler does not read info after the call.
		if (m_getQuestListCallback != null) {
			m_getQuestListCallback(error,ref info);
		}
	}
	/// <summary>
	/// Sets the callback.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void SetCallback(GetQuestProgressCallback callback){m_getQuestProgressCallback=callback;}
	/// <summary>
	/// Gets the quest progress handler.
	/// </summary>
	/// <param name="error">Error.</param>
	/// <param name="res">Res.</param>
	private void getQuestProgressHandler(uint error, IxtaVel.ResCommunicateData res){
		// Reads a smaller quest record from the array under key 4353 (qid, progress, counts and
		// recipe progress), using the same conversions as the quest list handler.
		IxtaVel.QuestProgressList info = new IxtaVel.QuestProgressList ();
		if(error==0u){
			if(res.tbl != null){
				object response_data = null;
				if(res.tbl.TryGetValue(4353u, out response_data)){
					try {
						object[] tbl_array = response_data as object[];
						if(tbl_array == null){
							DebugUtil.LogError("QuestWork: getQuestListHandler GET_QUEST_LIST is null.");
							return;
						}
						tbl_array = convertDictionaryKeyToString(tbl_array);
						// The count comes from the array length; an empty array leaves infos
						// unassigned.
						info.nums = tbl_array.Length;
						if(info.nums > 0){
							info.infos = new IxtaVel.QuestProgress[info.nums];
							for(int i=0;i<info.nums;i++){
								object tmp;
								Dictionary<object,object> child_tbl = tbl_array[i] as Dictionary<object,object>;
								if(child_tbl != null){
									if(child_tbl.TryGetValue ("qid", out tmp)){
										info.infos[i].qid = Convert.ToInt32 (tmp);
									}
									if(child_tbl.TryGetValue ("progress_now", out tmp)){
										info.infos[i].progress_now = Convert.ToInt32(tmp);	
									}
									if(child_tbl.TryGetValue ("progress_end", out tmp)){
										info.infos[i].progress_end = Convert.ToInt32(tmp);	
									}
									if(child_tbl.TryGetValue ("all_num", out tmp)){
										info.infos[i].all_num = Convert.ToInt16(tmp);
									}
									if(child_tbl.TryGetValue ("local_num", out tmp)){
										info.infos[i].local_num = Convert.ToInt16(tmp);
									}
									// As in the quest list, recipe_data is created for each entry,
									// and recipeProgress is filled only when require_recipe is
									// true and recipe_progress exists.
									info.infos[i].recipe_data = new IxtaVel.QuestRecipeData();
									if(child_tbl.TryGetValue ("require_recipe", out tmp)){
										info.infos[i].recipe_data.requireCook = Convert.ToBoolean (tmp);
										if (info.infos[i].recipe_data.requireCook && child_tbl.TryGetValue ("recipe_progress", out tmp)) {
											object[] arr_reward = tmp as object[];
											info.infos[i].recipe_data.recipeProgress = new Dictionary<int, int>();
											foreach(object progressKeyValue in arr_reward) {
												Dictionary<object, object> progress = progressKeyValue as Dictionary<object, object>;
												if (progress != null) {
													int recipeId = 0;
													int value = 0;
													object temp;
													if (progress.TryGetValue("recipe_id", out temp)) {
														recipeId = Convert.ToInt32(temp);
													}

													if (progress.TryGetValue("progress", out temp)) {
														value = Convert.ToInt32(temp);
													}

													// Same rule for repeated recipe ids as in the quest
													// list: the smaller progress value wins.
													if (info.infos[i].recipe_data.recipeProgress.ContainsKey(recipeId)) {
														if (info.infos[i].recipe_data.recipeProgress[recipeId] > value) {
															info.infos[i].recipe_data.recipeProgress[recipeId] = value;
														}
													}
													else {
														info.infos[i].recipe_data.recipeProgress.Add(recipeId, value);
													}
												}
											}
										}
									}
								}
							}
						}
					}
					catch(Exception e){
						DebugUtil.LogError("error:"+e.Message);
						DebugUtil.LogError(e.StackTrace);
						error = 20u;
						m_request.Request.SetErrorCode(error);
					}
				}
			}else{
				DebugUtil.LogError("response is 0!!");
				error = 57344u;
				m_request.Request.SetErrorCode(error);
			}
		}
		// Passed by ref, like the quest list result, together with the error as possibly rewritten
		// above.
		if (m_getQuestProgressCallback != null) {
			m_getQuestProgressCallback(error,ref info);
		}
	}
	/// <summary>
	/// Sets the callback.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void SetCallback(CheckQuestCallback callback){m_checkQuestCallback=callback;}
	}
}
