/*
 * Downloads the asset name tables for textures, models, effects, sound effects and motions.
 * StartAsync posts a 20-byte login key, given directly or built from a string. CompCallback walks
 * the big-endian reply with one running offset and fills a single reused ResGetTextureTbl. Each
 * table is a 4-byte count followed by 36-byte records, and the effect, sound-effect and motion
 * tables are read only while bytes remain. The caller's callback receives the error code and that
 * object, which GetTextureTbl also returns.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;

namespace IxtaVel
{
	/// <summary>
	/// テクスチャ情報
	/// </summary>
	public class TextureInfo
	{
		/// <summary>
		/// Each info class is filled the same way: id from a 4-byte big-endian int, name from the
		/// next 32-byte UTF-8 field with trailing NULs removed.
		/// </summary>
		public int id;
		public string name;
	}

	/// <summary>
	/// モデル情報
	/// </summary>
	public class ModelInfo
	{
		public int id;
		public string name;
	}


	/// <summary>
	/// エフェクト情報
	/// </summary>
	public class EffectInfo
	{
		public int id;
		public string name;
	}
	/// <summary>
	/// SE情報
	/// </summary>
	public class SeInfo
	{
		public int id;
		public string name;
	}

	/// <summary>
	/// モーション情報
	/// </summary>
	public class MotionInfo
	{
		public int id;
		public string name;
	}

	/// <summary>
	/// texture/model 情報テーブルレスポンス
	/// </summary>
	public class ResGetTextureTbl
	{
		/// <summary>
		/// Each count is paired with its array: nums with infos, datas with models. An array is
		/// only reallocated when its count is positive, so a zero count leaves an earlier array in
		/// place.
		/// </summary>
		public int nums;
		public TextureInfo[] infos;
		public int datas;
		public ModelInfo[] models;

		/// <summary>
		/// eff_nums, se_nums and mot_nums are set to 0 on each successful parse before their
		/// optional blocks, so a reply without those tables reports zero even though their arrays
		/// keep earlier contents.
		/// </summary>
		public int eff_nums;
		public EffectInfo[] effects;

		public int se_nums;
		public SeInfo[] ses;

		public int mot_nums;
		public MotionInfo[] motions;


	}

	/// <summary>
	/// texture/model 情報テーブルを取得
	/// </summary>
	public class ReqGetTextureTbl : NetCore.HttpRequest
	{
		/// <summary>
		/// 完了通知コールバック
		/// </summary>
		/// <param name="error">エラーコード</param>
		/// <param name="res">取得した全テーブル情報</param>
		public delegate void CompCbFunc(uint error, ResGetTextureTbl res);

		private ReqGetTextureTbl.CompCbFunc m_comp_cb_func;

		private ResGetTextureTbl m_res = new ResGetTextureTbl();

		/// <summary>
		/// 非同期で開始
		/// </summary>
		/// <param name="loginkey"></param>
		/// <param name="crypt"></param>
		/// <param name="cb_func"></param>
		/// <returns></returns>
		public bool StartAsync(byte[] loginkey, bool crypt = false, ReqGetTextureTbl.CompCbFunc cb_func = null)
		{
			bool result = false;
			// While base.IsRun() is true, nothing is sent and false is returned.
			if (!base.IsRun())
			{
				NetCore.HttpQuery httpQuery = new NetCore.HttpQuery(1024u);
				httpQuery.Start(true);
				httpQuery.AddQueryParam("loginkey", loginkey, 20u);
				if (httpQuery.End())
				{
					this.m_comp_cb_func = cb_func;
					if (base.SetupPostRequest(ReqUrlTable.Ref(ReqUrlTable.URL_ID.GET_TEXTURE_TBL), httpQuery, crypt, new NetCore.HttpRequest.RequestCompCbFunc(this.CompCallback), 300000))
					{
						if (base.Run(null))
						{
							this.m_comp_cb_func = cb_func;
							result = true;
						}
					}
				}
			}
			return result;
		}

		public ResGetTextureTbl GetTextureTbl()
		{
			return this.m_res;
		}

		/// <summary>
		/// 非同期完了通知コールバック
		/// </summary>
		private void CompCallback()
		{
			try
			{
				if (this.m_nStatusCode == 200)
				{
					if (this.m_pResponce != null && this.m_pResponce.Length > 0)
					{
						int nPos = 0;
                        // Holds a single '\0' so TrimEnd removes the NUL padding of the 32-byte
                        // name fields.
                        char[] char1 = new char[1];

						this.m_nErrorCode = (uint)System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(this.m_pResponce, nPos));
						nPos += 4;

						if (this.m_nErrorCode == 0u)
						{
							m_res.nums = System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(this.m_pResponce, nPos));
							nPos += 4;

							if (m_res.nums > 0)
							{
								// Texture records are 36 bytes each, so with nums = 3 they occupy
								// offsets 8 to 115 and the model count is read at 116.
								this.m_res.infos = new TextureInfo[m_res.nums];
								for (int i = 0; i < m_res.nums; i++)
								{
									this.m_res.infos[i] = new TextureInfo();
									this.m_res.infos[i].id = System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(this.m_pResponce, nPos));
									nPos += 4;
                                    this.m_res.infos[i].name = Encoding.UTF8.GetString(this.m_pResponce, nPos, 32).TrimEnd(char1);
                                    nPos += 32;
								}
							}

							this.m_res.datas = System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(this.m_pResponce, nPos));
							nPos += 4;

							if (this.m_res.datas > 0)
							{
								// Model records use the same 36-byte layout and continue from the
								// offset where the texture table ended.
								this.m_res.models = new ModelInfo[m_res.datas];
								for (int i = 0; i < m_res.datas; i++)
								{
									this.m_res.models[i] = new ModelInfo();
									this.m_res.models[i].id = System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(this.m_pResponce, nPos));
									nPos += 4;
									this.m_res.models[i].name = Encoding.UTF8.GetString(this.m_pResponce, nPos, 32).TrimEnd(char1);
									nPos += 32;
								}
							}

							// The reset means a reply that ends right after the model table
							// reports zero effects. Fewer than 4 trailing bytes make BitConverter
							// throw, and the catch reports that as error code 20.
							m_res.eff_nums = 0;
							if (this.m_pResponce.Length > nPos)
							{
								this.m_res.eff_nums = System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(this.m_pResponce, nPos));
								nPos += 4;

								if (this.m_res.eff_nums > 0)
								{
									this.m_res.effects = new EffectInfo[m_res.eff_nums];
									for (int i = 0; i < m_res.eff_nums; i++)
									{
										this.m_res.effects[i] = new EffectInfo();
										this.m_res.effects[i].id = System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(this.m_pResponce, nPos));
										nPos += 4;
                                        this.m_res.effects[i].name = Encoding.UTF8.GetString(this.m_pResponce, nPos, 32).TrimEnd(char1);
                                        nPos += 32;
									}
								}
							}


							m_res.se_nums = 0;
							// The sound-effect count is read only if bytes remain after the effect
							// table, whose size depends on eff_nums.
							if (this.m_pResponce.Length > nPos)
							{
								this.m_res.se_nums = System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(this.m_pResponce, nPos));
								nPos += 4;

								if (this.m_res.se_nums > 0)
								{
									this.m_res.ses = new SeInfo[m_res.se_nums];
									for (int i = 0; i < m_res.se_nums; i++)
									{
										this.m_res.ses[i] = new SeInfo();
										this.m_res.ses[i].id = System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(this.m_pResponce, nPos));
										nPos += 4;
                                        this.m_res.ses[i].name = Encoding.UTF8.GetString(this.m_pResponce, nPos, 32).TrimEnd(char1);
                                        nPos += 32;
									}
								}
							}
						}

						// The motion table is read after the error-code block, also only on success,
						// and is optional like the effect and sound tables.
						m_res.mot_nums = 0;
						// nPos here is wherever the last table read ended, so the motion table has
						// to come after all the others in the reply.
						if (this.m_nErrorCode == 0u && this.m_pResponce.Length > nPos)
						{
							this.m_res.mot_nums = System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(this.m_pResponce, nPos));
							nPos += 4;

							if (this.m_res.mot_nums > 0)
							{
								this.m_res.motions = new MotionInfo[m_res.mot_nums];
								for (int i = 0; i < m_res.mot_nums; i++)
								{
									this.m_res.motions[i] = new MotionInfo();
									this.m_res.motions[i].id = System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(this.m_pResponce, nPos));
									nPos += 4;
									this.m_res.motions[i].name = Encoding.UTF8.GetString(this.m_pResponce, nPos, 32).TrimEnd(char1);
									nPos += 32;
								}
							}
						}

					}
					else
					{
						DebugUtil.LogError("response is 0!!");
						this.m_nErrorCode = 57344u;
					}
				}
			}
			catch (Exception ex)
			{
				// Any out-of-range read caused by a count larger than the data ends here, logged
				// and reported as a fixed code.
				DebugUtil.LogError("error:" + ex.Message);
				this.m_nErrorCode = 20u;
			}
			// Called on every path, including non-200 status, where this method leaves
			// m_nErrorCode untouched.
			if (this.m_comp_cb_func != null)
			{
				this.m_comp_cb_func(this.m_nErrorCode, this.m_res);
			}
		}

		/// <summary>
		/// 非同期で開始
		/// </summary>
		/// <param name="loginkey"></param>
		/// <param name="crypt"></param>
		/// <param name="cb_func"></param>
		/// <returns></returns>
		public bool StartAsync(string loginkey, bool crypt = false, ReqGetTextureTbl.CompCbFunc cb_func = null)
		{
			// Same 20-byte conversion as the telop request. ASCII bytes of up to 20 characters are
			// copied and the remaining bytes stay zero, so a 5-character key gives 5 key bytes and
			// 15 zeros. A null string throws at loginkey.Length.
			byte[] loginkey_byte = new byte[20];

			int nLogkey_length = loginkey.Length;
			if (nLogkey_length > 20)
			{
				nLogkey_length = 20;
			}
			Array.Copy(Encoding.GetEncoding("ascii").GetBytes(loginkey),
				0, loginkey_byte, 0, nLogkey_length);
			return StartAsync(loginkey_byte, crypt, cb_func);
		}
	}
}
