/*
 * Fetches the finite item list for a login key and decodes fixed-size item records plus optional
 * use flags. StartGetFiniteItemListAsync posts the query through the HttpRequest base with
 * CompCallback as its completion. CompCallback fills m_data, which GetData also returns, and then
 * hands the error code and m_data to the caller's callback.
 */
using System;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using NetCore;

namespace IxtaVel
{
	/// <summary>
	/// 割り切りアイテム
	/// </summary>
	public class FiniteItemData
	{
		public uint item_id;
		public uint tex_id;
		public string name;
		public string exp;
		public FINITE_ITEM_TAB tab;
		public FINITE_ITEM_CATEGORY category;
		public FINITE_ITEM_ZERO zero_disp_flag;
		/// <summary>
		/// Read from an optional byte block after all records; set to AVAILABLE when the reply ends
		/// first.
		/// </summary>
		public FINITE_ITEM_USE use_flag;
		public FiniteItemEffectData m_effectData;
	}

	/// <summary>
	/// 割り切りアイテムの追加効果
	/// </summary>
	public class FiniteItemEffectData
	{
		public Int32 m_nParamA;
		public Int32 m_nParamB;
		public Int32 m_nParamC;
		public Int32 m_nParamD;
	}

	public class FiniteItemList
	{
		public uint total_num;
		public FiniteItemData[] list;
	}

public class ReqGetFiniteItemList : HttpRequest
{
	public delegate void CompCbFunc(uint error, FiniteItemList res);

	private CompCbFunc m_comp_cb_func = null;
	private FiniteItemList m_data = new FiniteItemList();
	
	public bool StartGetFiniteItemListAsync(Byte[] loginkey, bool crypt = false, CompCbFunc cb_func = null)
	{
		var isSucess = false;

		if (!IsRun())
		{
			var query = new HttpQuery(1024);
			query.Start(true);
			
			query.AddQueryParam("loginkey", loginkey, 20);

			if (query.End())
			{
				m_comp_cb_func = cb_func;

				if(SetupPostRequest(ReqUrlTable.Ref(ReqUrlTable.URL_ID.GET_FINITE_ITEM_LIST), query, crypt, CompCallback, 300000) && Run())
				{
					m_comp_cb_func = cb_func;
					
					isSucess = true;
				}
			}
		}

		return isSucess;
	}

	public FiniteItemList GetData()
	{
		return m_data;
	}

	/// <summary>
	/// Reply layout: a 4-byte error code; on 0, a 4-byte total_num, then total_num records of 263
	/// bytes (two 4-byte ids, 48-byte name, 204-byte exp, three 1-byte enums), then optionally one
	/// use_flag byte per item.
	/// </summary>
	void CompCallback()
	{
		try
		{
			if (m_nStatusCode == (int) System.Net.HttpStatusCode.OK)
			{
				if (m_pResponce != null && m_pResponce.Length > 0)
				{
					int p = 0;

					char[] del = new char[] {'\0'};

					m_nErrorCode = (uint) IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
					p += sizeof(int);

					if (m_nErrorCode == 0)
					{
						m_data.total_num = (uint) IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
						p += Marshal.SizeOf(m_data.total_num);

						// A 534-byte reply has 526 bytes after p = 8, and 526 / 263 = 2, so a
						// total_num of 3 throws and the catch reports INVALID_DATA_RECVED. The
						// trailing use_flag bytes count toward this space.
						if (m_data.total_num > (m_pResponce.Length - p) / (sizeof(int) + sizeof(int) + 48 + 204 + 1 + 1 + 1))
						{
							throw new ArgumentOutOfRangeException("total_num");
						}

						if (m_data.total_num > 0)
						{
							m_data.list = new FiniteItemData[m_data.total_num];

							for (int i = 0; i < m_data.total_num; ++i)
							{
								m_data.list[i] = new FiniteItemData();

								m_data.list[i].item_id = (uint) IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
								p += Marshal.SizeOf(m_data.list[i].item_id);

								m_data.list[i].tex_id = (uint) IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
								p += Marshal.SizeOf(m_data.list[i].tex_id);

								m_data.list[i].name = Encoding.UTF8.GetString(m_pResponce, p, 48);
								m_data.list[i].name = m_data.list[i].name.TrimEnd(del);
								p += 48;

								m_data.list[i].exp = Encoding.UTF8.GetString(m_pResponce, p, 204);
								m_data.list[i].exp = m_data.list[i].exp.TrimEnd(del);
								p += 204;

								m_data.list[i].tab = (FINITE_ITEM_TAB) m_pResponce[p];
								p += 1;

								m_data.list[i].category = (FINITE_ITEM_CATEGORY) m_pResponce[p];
								p += 1;

								m_data.list[i].zero_disp_flag = (FINITE_ITEM_ZERO) m_pResponce[p];
								p += 1;
							}

							// Runs after all records, so the use_flag bytes form one block at the
							// end. The length test is made for each item, so a reply carrying only
							// some of these bytes gives AVAILABLE to the remaining items.
							for (int i = 0; i < m_data.total_num; ++i)
							{
								// 後方互換性のための処理
								if(m_pResponce.Length > p)
								{
									m_data.list[i].use_flag = (FINITE_ITEM_USE) m_pResponce[p];
									p += 1;
								}
								else
								{
									m_data.list[i].use_flag = FINITE_ITEM_USE.AVAILABLE;
								}
							}
						}
					}
				}
				else
				{
					DebugUtil.LogError("response is 0!!");
					m_nErrorCode = (uint)SERVER_ERR.DIRECT_STRING_COUNT_SHORT;
				}
			}
		}
		catch (Exception e)
		{
			DebugUtil.LogError("error:" + e.Message);
			// Any exception during parsing becomes this code, and the list may be only partly
			// filled.
			m_nErrorCode = (uint)SERVER_ERR.INVALID_DATA_RECVED;
		}

		// Called on every path, also when the status is not OK, in which case m_nErrorCode is not
		// set here.
		if (m_comp_cb_func != null)
		{
			m_comp_cb_func(m_nErrorCode, m_data);
		}
	}
}
}
