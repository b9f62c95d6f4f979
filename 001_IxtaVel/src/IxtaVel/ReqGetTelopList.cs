/*
 * Fetches the ticker (telop) list and a set of counters. StartAsync takes a 20-byte login key, or
 * a string it truncates or zero-pads into one, and posts it as loginkey. CompCallback then walks
 * the big-endian binary reply with a single running offset and fills one reused ResGetTelopList.
 * That object goes to the caller's callback together with the error code, and GetTelopList returns
 * it too.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;

namespace IxtaVel
{
	/// <summary>
	/// テロップ情報
	/// </summary>
	public class TelopInfo
	{
		public int id;
		public TELOP_TYPE type;
		public string message;
		/// <summary>
		/// True only when the reply's flag byte is exactly 1; r, g and b are read whether or not
		/// the flag is set.
		/// </summary>
		public bool color;
		public byte r;
		public byte g;
		public byte b;
	}

	public class BaloonInfo
	{
		public int id;
		public int type;
		public string message;
		public bool color;
		public byte r;
		public byte g;
		public byte b;
	}

	public class ResGetTelopList
	{
		/// <summary>
		/// Number of TelopInfo records in the reply; infos is only replaced when this is positive,
		/// so a zero count leaves any earlier array in place.
		/// </summary>
		public int nums;
		public TelopInfo[] infos;
		public int loop_time;
		public int update_time;
		public int record_num; /// <記録中+全体人数
		public int friend_num; /// <友達+全体人数
		public int message_num; /// <未読メッセージ+全体人数
		public int event_num; /// <進行中イベント+全体人数
		public int item_num; /// <運営報酬配布+全体人数
		public int new_record_num; /// <記録中個別人数
		public int new_friend_num; /// <友達個別人数
		public int new_message_num; /// <未読メッセージ個別人数
		public int new_event_num; /// <進行中イベント個別人数
		public int new_item_num; /// <運営報酬配布個別人数
		public int free_gacha_remain; /// 0ならマイルガチャ無しで 1以上ならマイルガチャ可能
		public int free_gacha_total; /// ステージ１以上で０ならマイルガチャまだ引いたことない
		public int new_idoltv; /// 0より大きい値ならアイドルTV新規アイコン有

		// ふきだし
		public int m_nBaloonNums;
		public BaloonInfo[] m_baloonInfos;
		public int m_nBaloonSwitchIntervalMills;
		public int m_nBallonAppearIntervalMills;

	}

	/// <summary>
	/// テロップ一覧を取得
	/// </summary>
	public class ReqGetTelopList : NetCore.HttpRequest
	{
		/// <summary>
		/// 完了通知コールバック
		/// </summary>
		/// <param name="error">エラーコード</param>
		/// <param name="res">取得したテロップ情報</param>
		public delegate void CompCbFunc(uint error, ResGetTelopList res);

		private ReqGetTelopList.CompCbFunc m_comp_cb_func;

		private ResGetTelopList m_res = new ResGetTelopList();

		/// <summary>
		/// 非同期で開始
		/// </summary>
		/// <param name="loginkey"></param>
		/// <param name="crypt"></param>
		/// <param name="cb_func"></param>
		/// <returns></returns>
		public bool StartAsync(byte[] loginkey, bool crypt = false, ReqGetTelopList.CompCbFunc cb_func = null)
		{
			bool result = false;
			// While base.IsRun() is true, nothing is sent and false is returned.
			if (!base.IsRun())
			{
				NetCore.HttpQuery httpQuery = new NetCore.HttpQuery(1024u);
				httpQuery.Start(true);
				// The key is written with a fixed length of 20 bytes, the same size the string
				// overload builds.
				httpQuery.AddQueryParam("loginkey", loginkey, 20u);
				if (httpQuery.End())
				{
					this.m_comp_cb_func = cb_func;
					if (base.SetupPostRequest(ReqUrlTable.Ref(ReqUrlTable.URL_ID.GET_TELOP_LIST), httpQuery, crypt, new NetCore.HttpRequest.RequestCompCbFunc(this.CompCallback), 300000))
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

		public ResGetTelopList GetTelopList()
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
				if (this.m_nStatusCode == 200)//HTTPレスポンスのステータスコードを見る。OKは200
				{
					if (this.m_pResponce != null && this.m_pResponce.Length > 0)
					{
						int num = 0;
						int colorFlag = 0;
						// A one-element char array holds '\0', so TrimEnd strips the NUL padding
						// from fixed-width text fields.
						char[] array = new char[1];
						this.m_nErrorCode = (uint)System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(this.m_pResponce, num));
						num += 4;
						if (this.m_nErrorCode == 0u)
						{
							this.m_res.nums = System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(this.m_pResponce, num));
							num += 4;
							//telopinfo構造体を作る（文字の表示処理用）
							if (this.m_res.nums > 0)
							{
								// Each record is 201 bytes: 4-byte id, 1-byte type, 192-byte UTF-8
								// message, 1-byte colour flag, then 1 byte each for r, g and b.
								// With nums = 2 the records span offsets 8 to 409, and loop_time
								// is read at 410.
								this.m_res.infos = new TelopInfo[m_res.nums];
								for (int i = 0; i < m_res.nums; i++)
								{
									this.m_res.infos[i] = new TelopInfo();
									this.m_res.infos[i].id = System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(this.m_pResponce, num));
									num += 4;
									this.m_res.infos[i].type = (TELOP_TYPE)this.m_pResponce[num++];//テロップ種別
									// All 192 bytes are decoded; a UTF-8 sequence cut at the field
									// boundary becomes a replacement character rather than an
									// exception.
									this.m_res.infos[i].message = System.Text.Encoding.UTF8.GetString(this.m_pResponce, num, 192).TrimEnd(array);
									num += 192;
									colorFlag = this.m_pResponce[num++];
									if (colorFlag == 1)
									{
										this.m_res.infos[i].color = true;
									}
									else
									{
										this.m_res.infos[i].color = false;
									}
									this.m_res.infos[i].r = m_pResponce[num++];
									this.m_res.infos[i].g = m_pResponce[num++];
									this.m_res.infos[i].b = m_pResponce[num++];
								}
							}
							// Twelve 4-byte counters follow in fixed order, 48 bytes in total,
							// from loop_time through new_item_num.
							this.m_res.loop_time = System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(this.m_pResponce, num));
							num += 4;
							this.m_res.update_time = System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(this.m_pResponce, num));
							num += 4;
							this.m_res.record_num = System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(this.m_pResponce, num));
							num += 4;
							this.m_res.friend_num = System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(this.m_pResponce, num));
							num += 4;
							this.m_res.message_num = System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(this.m_pResponce, num));
							num += 4;
							this.m_res.event_num = System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(this.m_pResponce, num));
							num += 4;
							this.m_res.item_num = System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(this.m_pResponce, num));
							num += 4;
							this.m_res.new_record_num = System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(this.m_pResponce, num));
							num += 4;
							this.m_res.new_friend_num = System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(this.m_pResponce, num));
							num += 4;
							this.m_res.new_message_num = System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(this.m_pResponce, num));
							num += 4;
							this.m_res.new_event_num = System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(this.m_pResponce, num));
							num += 4;
							this.m_res.new_item_num = System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(this.m_pResponce, num));
							num += 4;

							//追加データ。サーバーから情報が無い場合は読み飛ばす。
							if (this.m_pResponce.Length > num)
							{
								this.m_res.free_gacha_remain = System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(this.m_pResponce, num));
								num += 4;
								this.m_res.free_gacha_total = System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(this.m_pResponce, num));
								num += 4;
							}

							//アイドルTV情報
							if (this.m_pResponce.Length > num)
							{
								this.m_res.new_idoltv = System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(this.m_pResponce, num));
								num += 4;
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
				// Any read past the buffer end, such as from a count larger than the data, lands
				// here and is reported with a fixed code after logging.
				DebugUtil.LogError("error:" + ex.Message);
				this.m_nErrorCode = 20u;
			}
			// Called on every path, including non-200 status, so callers must check the error code
			// before trusting res.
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
		public bool StartAsync(string loginkey, bool crypt = false, ReqGetTelopList.CompCbFunc cb_func = null)
		{
			// Builds exactly 20 bytes. ASCII encoding gives one byte per character, with non-ASCII
			// characters becoming '?'. Up to 20 characters are copied and the rest of the buffer
			// stays zero, so a 3-character key yields 3 key bytes and 17 zero bytes. A null key
			// throws at loginkey.Length.
			byte[] loginkey_byte = new byte[20];
			int nLogkey_length = loginkey.Length;
			if (nLogkey_length > 20)
			{
				nLogkey_length = 20;
			}
			Array.Copy(Encoding.GetEncoding("ascii").GetBytes(loginkey),0, loginkey_byte,0, nLogkey_length);
			return StartAsync(loginkey_byte, crypt, cb_func);
		}
	}
}
