/*
 * Sends a friend petition for peer_uid with the 20-byte login key and reports only the server's
 * result code. StartPetitionFriendEntryAsync builds and starts the POST when no request is
 * running. CompCallback reads the leading big-endian integer as the error code, using 57344 for an
 * empty body or 20 after an exception, then calls the delegate.
 */
using UnityEngine;
using System;
using System.Net;

namespace IxtaVel
{
	public class ReqPetitionFriendEntry : NetCore.HttpRequest
	{
		public delegate void CompCbFunc(uint error);

		private CompCbFunc						m_comp_cb_func = null;

		public ReqPetitionFriendEntry() : base()
		{
		}

		/// <summary>
		/// Returns false and changes nothing while a request is already running.
		/// </summary>
		public bool  StartPetitionFriendEntryAsync(byte[] loginkey, uint peer_uid, bool crypt = false, CompCbFunc cb_func = null)
		{
			bool ret = false;
			if(false == IsRun())
			{
				NetCore.HttpQuery query = new NetCore.HttpQuery(1024);
				query.Start(true);
				query.AddQueryParam("loginkey" , loginkey, 20);
				query.AddQueryParam("peer_uid",  peer_uid);
				if(true == query.End())
				{
					this.m_comp_cb_func = cb_func;
					if(SetupPostRequest(ReqUrlTable.Ref(ReqUrlTable.URL_ID.PETITION_FRIEND_ENTRY), query, crypt, CompCallback, 300000))
					{
						if(Run())
						{
							this.m_comp_cb_func = cb_func;
							ret = true;
						}
					}
				}
			}
			return ret;
		}

		private void CompCallback()
		{
			try
			{
				if(200 == m_nStatusCode)
				{
					if(null != m_pResponce && 0 < m_pResponce.Length)
					{
						int offset = 0;

						m_nErrorCode = ( uint )IPAddress.NetworkToHostOrder( BitConverter.ToInt32(m_pResponce, offset));
						offset += 4;
					}
					else
					{
						DebugUtil.LogError("response is 0!!");
						m_nErrorCode  = 57344;
					}
				}
			}
			catch ( Exception e ) 
			{
				DebugUtil.LogError("error:" + e.Message);
				m_nErrorCode = 20;
			}

			if( null != m_comp_cb_func )
			{
				m_comp_cb_func(m_nErrorCode);
			}
		}
	}
}
