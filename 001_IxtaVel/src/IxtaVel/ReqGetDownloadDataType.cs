/*
 * Requests the download manifest for the running platform, Unity version and given client and data
 * versions, and decodes a MessagePack map from the reply. The byte[] StartAsync sends these values
 * plus the v2dlfirst flag; the string overload packs the key and supplies fixed client and data
 * versions. CompCallback reads a 4-byte big-endian error code, unpacks the rest with BoxingPacker
 * and dispatches on each integer map key: VERSION_LIST fills a sorted version list, DATA fills
 * per-id lists of sha and crypt-key byte pairs, and DL_SIZE, HOST and VERSION_NAME fill their own
 * fields. The shared m_res goes to the optional delegate and is also returned by
 * GetDownloadDataType.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using MsgPack;

namespace IxtaVel {
	public class DownloadKeyPair
	{
		/// <summary>
		/// Both arrays are taken straight from the unpacked message as byte[] values.
		/// </summary>
		public byte[] sha;
		public byte[] crypt_key;
	}
	public class ResGetDownloadDataType {
		public List<int> ver_list;
		public Dictionary<int, List<DownloadKeyPair> > download_info;
        public Dictionary<int, string> ver_names;
		public uint dl_size;
		public string dl_url;
	}
	public class ReqGetDownloadDataType : NetCore.HttpRequest {

		/// <summary>
		/// Keys of the top-level MessagePack map; any other key is logged and skipped.
		/// </summary>
		public const uint VERSION_LIST		= 1;
		public const uint DATA				= 2;
		public const uint DL_SIZE			= 3;
		public const uint HOST				= 4;
        public const uint VERSION_NAME      = 5;

		// 完了コールバック
		public delegate void CompCbFunc(uint error, ResGetDownloadDataType res);
		private CompCbFunc m_comp_cb_func;

		private ResGetDownloadDataType m_res = new ResGetDownloadDataType();

		/// <summary>
		/// v2_dl_first is sent as bool.ToString, so the query carries "True" or "False", and is
		/// also logged as a warning.
		/// </summary>
		public bool StartAsync(byte[] loginkey, string client_ver, string data_ver, bool v2_dl_first, bool crypt = false, CompCbFunc cb_func = null)
		{
			bool bRes = false;
			if(!IsRun()) {
				NetCore.HttpQuery http_query = new NetCore.HttpQuery(1024);
				http_query.Start();
				http_query.AddQueryParam("loginkey", loginkey, 20);
				http_query.AddQueryParam("platform", DeviceType.Platform);
				http_query.AddQueryParam("uver", DeviceType.UnityVersion);
				http_query.AddQueryParam("cver", client_ver);
				http_query.AddQueryParam("dver", data_ver);

				http_query.AddQueryParam("v2dlfirst", v2_dl_first.ToString());
				DebugUtil.LogWarning("V2DLFirst = " + v2_dl_first.ToString());
				if(http_query.End()) {
					m_comp_cb_func = cb_func;
					if(SetupPostRequest(ReqUrlTable.Ref(ReqUrlTable.URL_ID.GET_DL_LIST), http_query, crypt, CompCallback, 300000)) {
						if(Run()) {
							m_comp_cb_func = cb_func;
							bRes = true;
						}
					}
				}
			}
			return bRes;
		}
		public ResGetDownloadDataType GetDownloadDataType()
		{
			return m_res;
		}

		// 通信終了コールバック関数
		private void CompCallback()
		{
			try {
				if(m_nStatusCode == 200) {	// HTTPは正常終了
					if(m_pResponce != null && m_pResponce.Length > 0) {
						int index = 0;
						// エラーコード
						char[] chars = new char[1];
						byte[] back_data;
						m_nErrorCode = (uint)System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, index));
						index += 4;
						// Unlike the other requests, the MessagePack body is unpacked whatever the
						// error code says; a response of exactly 4 bytes gives res_size 0 and only
						// the code is read.
						int res_size = m_pResponce.Length - 4;
						if(res_size > 0) {
							back_data = new byte[res_size];
							System.Array.Copy(m_pResponce, index, back_data, 0, res_size);
							// ここからmessagepack
							BoxingPacker packer = new BoxingPacker();

							// The top level must unpack to a map, and each key must be boxed as an
							// int for the cast below; otherwise the cast throws and the outer
							// catch reports error 20.
							Dictionary<object,object> obj  = (Dictionary<object,object>)packer.Unpack(back_data);
							back_data = null;
							foreach(var p in obj)
							{
								int key = (int)p.Key;
								
								switch((uint)key){
								case VERSION_LIST:
									// Only a non-empty array replaces ver_list; entries of zero or
									// less are dropped and the rest sorted, so [3, 0, 1] becomes
									// [1, 3].
									if(p.Value is object[])
									{
										object[] val = (object[])p.Value;
										if(val.Length > 0)
										{
											m_res.ver_list = new List<int>();
											foreach(object l in val) {
												int num = ObjectUtil.ToInt(l);
												if(num > 0) {
													m_res.ver_list.Add(num);
												}
											}
											m_res.ver_list.Sort();
										}
									}
									break;
								case DATA:
									// Each DATA entry needs an id above 0 and an array of pairs,
									// where a pair is an array with the sha at position 0 and the
									// crypt key at position 1.
									if(p.Value is Dictionary<object,object>)
									{
										m_res.download_info = new Dictionary<int, List<DownloadKeyPair>>();
										foreach (KeyValuePair<object, object> e in (Dictionary<object,object>)p.Value) {
											int data_id = ObjectUtil.ToInt(e.Key);
											if(data_id > 0 && e.Value is object[])
											{
												object[] val = (object[])e.Value;
												List<DownloadKeyPair>list = new List<DownloadKeyPair>();
												foreach(object data in val) {
													if(data is object[]) {
														DownloadKeyPair info = new DownloadKeyPair();
														int count = 0;

														foreach (object rc in (object[])data) {
															if(rc is byte[]) {
																switch (count) {
																case 0:
																	info.sha = (byte[])rc;
																	break;
																case 1:
																	info.crypt_key = (byte[])rc;
																	break;
																}
															}
															// count advances for non-byte[] elements too, so a
															// pair of [nil, key] leaves sha null and is dropped
															// below.
															count++;
														}
														// Pairs missing either part are discarded; an id
														// with no valid pairs still gets an empty list.
														if(info.sha != null && info.crypt_key != null) {
															list.Add(info);
														}
													}
												}
												// Dictionary.Add throws when two keys convert to the
												// same id; this local catch sets 0x12 and lets
												// parsing continue with the remaining entries.
												try {
													m_res.download_info.Add(data_id, list);
												} catch( Exception ex ) {
													DebugUtil.LogError(ex.Message);
													m_nErrorCode = 0x12;
												}
											}
										}
									}
									break;
								case DL_SIZE:
                                    {
                                        // A size of zero keeps the previous dl_size instead of
                                        // overwriting it.
                                        uint dl_size = ObjectUtil.ToUInt(p.Value);
                                        if (dl_size > 0)
                                        {
                                            m_res.dl_size = dl_size;
                                        }
                                    }
									break;
								case HOST:
									// The host is stored only when it arrives as raw bytes,
									// decoded as UTF-8.
									if(p.Value is byte[]) {
										m_res.dl_url = System.Text.Encoding.UTF8.GetString((byte[])p.Value);
									}
									break;
                                case VERSION_NAME:
                                    {
                                        // Names are kept only for ids above 0 with non-empty
                                        // byte[] values; a duplicate id makes Add throw into the
                                        // outer catch, giving error 20.
                                        if (p.Value is Dictionary<object, object>)
                                        {
                                            m_res.ver_names = new Dictionary<int, string>();
                                            foreach (KeyValuePair<object, object> e in (Dictionary<object, object>)p.Value)
                                            {
                                                int uver_id = ObjectUtil.ToInt(e.Key);
                                                string ver_name = string.Empty;
                                                if (e.Value is byte[])
                                                { // (string)()のキャストバグ
                                                    ver_name = System.Text.Encoding.UTF8.GetString((byte[])e.Value);
                                                }
                                                if (uver_id > 0 && !string.IsNullOrEmpty(ver_name))
                                                {
                                                    m_res.ver_names.Add(uver_id, ver_name);
                                                }
                                            }
                                        }
                                        break;
                                    }
								default:
									// Unknown keys are only logged, so new server fields do not
									// fail the request.
									DebugUtil.LogError("unknown key : " + (uint)key);
									break;
								}
							}
							index += res_size;
						}
					} else {
						DebugUtil.LogError("response is 0!!");
						m_nErrorCode = 0x12;		//サーバから受け取ったレスポンスのデータが不正
					}
				}
			} catch (Exception e) {
				DebugUtil.LogError("error:"+e.Message);
				// Any cast or unpack failure ends up here as error code 20, and m_res may then
				// hold partly updated fields.
				m_nErrorCode = 20;
			}
			if(m_comp_cb_func != null) {
				m_comp_cb_func(
					m_nErrorCode,
					m_res
					);
			}
		}

		/// <summary>
		/// Sends the fixed client version "2.2.2", data version "0" and v2_dl_first false, after
		/// packing the key into a zero-padded 20-byte ASCII buffer.
		/// </summary>
		public bool StartAsync(
			string loginkey,
			bool crypt = false,
			CompCbFunc cb_func = null)
		{
			byte[] key = new byte[20];
			int copylen = loginkey.Length;
			if(copylen > 20){
				copylen = 20;
			}
			System.Array.Copy(System.Text.Encoding.GetEncoding("ascii").GetBytes(loginkey), 0, key, 0, copylen);

			return StartAsync(
				key,
				"2.2.2",
				"0",
				false,
				crypt,
				cb_func
				);
		}
	}
}
