/*
 * Fetches the friend list for a login key. The reply holds a max_num value, friend records with
 * uid, name and three part ids, and an optional trailing uid block that is read into ate_uid_list.
 * StartGetFriendListAsync posts the query through the HttpRequest base with CompCallback as its
 * completion. CompCallback fills the shared m_data, which GetData also returns, and passes the
 * error code and m_data to the caller's callback.
 */
using System;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using NetCore;

namespace IxtaVel
{
    /// <summary>
    /// フレンド情報
    /// </summary>
	public class FriendData
	{
		public UInt32 uid;							// UID
		public string user_name;					// ユーザー名
		public UInt16 hair_id;						// RID
		public UInt16 head_id;						// HID
		public UInt16 body_id;						// BID
	}

	public class FriendList
	{
		public uint max_num;
		public uint total_num;
		public FriendData[] list;
		/// <summary>
		/// Zero when the reply ends after the friend records.
		/// </summary>
		public uint ate_num;
		public uint[] ate_uid_list;
	}

public class ReqGetFriendList : HttpRequest
{
	public delegate void CompCbFunc(uint error, FriendList res);

	private CompCbFunc m_comp_cb_func = null;
	private FriendList m_data = new FriendList();
	
	public bool StartGetFriendListAsync(Byte[] loginkey, bool crypt = false, CompCbFunc cb_func = null)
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

				if(SetupPostRequest(ReqUrlTable.Ref(ReqUrlTable.URL_ID.GET_FRIEND_LIST), query, crypt, CompCallback, 300000) && Run())
				{
					m_comp_cb_func = cb_func;
					
					isSucess = true;
				}
			}
		}

		return isSucess;
	}

	public FriendList GetData()
	{
		return m_data;
	}

	/// <summary>
	/// Reply layout: a 4-byte error code; on 0, a 4-byte max_num and total_num, total_num records
	/// of 42 bytes (4-byte uid, 32-byte name, three 2-byte ids), then optionally a 4-byte ate_num
	/// and that many 4-byte uids, all big-endian.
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
						m_data.max_num = (uint) IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
						p += Marshal.SizeOf(m_data.max_num);

						m_data.total_num = (uint) IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
						p += Marshal.SizeOf(m_data.total_num);

						// Over 100 friends is rejected and the callback reports the error.
						if (m_data.total_num > 100)
						{
							// This branch calls the callback itself and returns, so the shared
							// call at the end is not reached; ate_num and list keep their earlier
							// values.
							m_nErrorCode = (uint)SERVER_ERR.UNKNOWN_COMMAND;
							if (m_comp_cb_func != null)
							{
								m_comp_cb_func(m_nErrorCode, m_data);
							}
							return;
						}

						if (m_data.total_num > 0)
						{
							m_data.list = new FriendData[m_data.total_num];

							// A reply too short for total_num records throws here and is reported
							// as INVALID_DATA_RECVED.
							for (int i = 0; i < m_data.total_num; ++i)
							{
								m_data.list[i] = new FriendData();

								m_data.list[i].uid = (uint) IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
								p += Marshal.SizeOf(m_data.list[i].uid);

								m_data.list[i].user_name = Encoding.UTF8.GetString(m_pResponce, p, 32);
								m_data.list[i].user_name = m_data.list[i].user_name.TrimEnd(del);
								p += 32;

								m_data.list[i].hair_id = (ushort) IPAddress.NetworkToHostOrder(BitConverter.ToInt16(m_pResponce, p));
								p += Marshal.SizeOf(m_data.list[i].hair_id);

								m_data.list[i].head_id = (ushort) IPAddress.NetworkToHostOrder(BitConverter.ToInt16(m_pResponce, p));
								p += Marshal.SizeOf(m_data.list[i].head_id);

								m_data.list[i].body_id = (ushort) IPAddress.NetworkToHostOrder(BitConverter.ToInt16(m_pResponce, p));
								p += Marshal.SizeOf(m_data.list[i].body_id);
							}
						}

						// Reset first so that a reply without the trailing block reports no ate
						// entries; ate_uid_list itself is not cleared.
						m_data.ate_num = 0;

						if (m_pResponce.Length > p)
						{
							m_data.ate_num = (uint) IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
							p += Marshal.SizeOf(m_data.ate_num);

							// If 12 bytes are left after ate_num, 12 / 4 = 3, so an ate_num of 4
							// throws and is reported as INVALID_DATA_RECVED.
							if (m_data.ate_num > (m_pResponce.Length - p) / sizeof(int))
							{
								throw new ArgumentOutOfRangeException("ate_num");
							}

							if (m_data.ate_num > 0)
							{
								m_data.ate_uid_list = new uint[m_data.ate_num];

								for (int i=0; i<m_data.ate_num; ++i)
								{
									m_data.ate_uid_list[i] = 0;
									m_data.ate_uid_list[i] = (uint) IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
									p += Marshal.SizeOf(m_data.ate_uid_list[i]);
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
			m_nErrorCode = (uint)SERVER_ERR.INVALID_DATA_RECVED;
		}

		// Runs on every path except the over-100 branch, which has already called back; a non-OK
		// status leaves m_nErrorCode unchanged here.
		if (m_comp_cb_func != null)
		{
			m_comp_cb_func(m_nErrorCode, m_data);
		}
	}
}
}
