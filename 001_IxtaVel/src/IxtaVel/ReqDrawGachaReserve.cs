/*
 * Posts a login key and gacha id to the DRAW_GACHA_RESERVE address and decodes the binary reply
 * into one ResDrawGachaReserve, which GetData returns. StartAsync builds the query and starts the
 * request only when none is running on this object. CompCallback then reads big-endian fields from
 * m_pResponce, sets m_nErrorCode and calls the caller's callback. The same m_data instance is
 * refilled by every reply.
 */
namespace IxtaVel
{
	public class ReqDrawGachaReserve : NetCore.HttpRequest
	{
		public delegate void CompCbFunc(uint error, ResDrawGachaReserve data);

		private CompCbFunc		m_comp_cb_func;
		private ResDrawGachaReserve	m_data;
		
		public				ReqDrawGachaReserve()							{ m_data = new ResDrawGachaReserve(); }

		/// <summary>
		/// Returns false while a request is already running, or when building the query or starting
		/// the request fails.
		/// </summary>
		public bool			StartAsync( byte[] loginkey, uint gacha_id, bool crypt=false, CompCbFunc cb_func=null )
		{
			bool	ret = false;
			if (!this.IsRun())
			{
				var	id_cp = ReqUrlTable.URL_ID.DRAW_GACHA_RESERVE; 
				var	query = new NetCore.HttpQuery((uint)(1*1024));

				query.Start(true);
				query.AddQueryParam( "loginkey", loginkey, (uint)20 );
				query.AddQueryParam( "gacha_id", gacha_id );
				if (query.End())
				{
					m_comp_cb_func = cb_func;
	
					if (this.SetupPostRequest( ReqUrlTable.Ref(id_cp), query, crypt, CompCallback, (int)(5*60*1000) ) && 
						this.Run(null))
					{
						m_comp_cb_func = cb_func;
						ret = true;
					}
				}
			}

			return ret;
		}

		public ResDrawGachaReserve GetData()
		{ 
			return m_data; 
		}

		private void			CompCallback()
		{
		    try 
		    {
				if (m_nStatusCode == 200)
				{
					if (m_pResponce != null && m_pResponce.Length > 0)
					{
						int	pt = 0;
						
						// Every integer in the reply is 4 bytes in network order, so bytes 00 00
						// 00 05 read as 5; a nonzero code skips the whole payload.
						m_nErrorCode = (uint)System.Net.IPAddress.NetworkToHostOrder((int)System.BitConverter.ToInt32( m_pResponce, pt ));
						pt += sizeof(int);
						if (m_nErrorCode == 0)
						{
							m_data.type  = (DRAW_GACHA_COST_TYPE)System.Net.IPAddress.NetworkToHostOrder((int)System.BitConverter.ToInt32( m_pResponce, pt ));	pt+=sizeof(int);
							m_data.item_id = System.Net.IPAddress.NetworkToHostOrder((int)System.BitConverter.ToInt32( m_pResponce, pt ));						pt+=sizeof(int);
							m_data.num = System.Net.IPAddress.NetworkToHostOrder((int)System.BitConverter.ToInt32( m_pResponce, pt ));							pt+=sizeof(int);
							m_data.gacha_id = System.Net.IPAddress.NetworkToHostOrder((int)System.BitConverter.ToInt32( m_pResponce, pt ));						pt+=sizeof(int);

							m_data.dialog = null;
							// The dialog block is optional: any bytes after the four fixed fields
							// begin with a 4-byte length, so a length of 3 copies the next 3
							// bytes. A short buffer or a negative length throws, and the catch
							// turns that into 20.
							if(m_pResponce.Length>pt)
							{//残りバッファがあるので何か入っている
								int len = (int)System.Net.IPAddress.NetworkToHostOrder((int)System.BitConverter.ToInt32( m_pResponce, pt ));				pt+=sizeof(int);
								m_data.dialog = new byte[len];
								for (int i=0; i<len; i++)
								{
									m_data.dialog[i] = m_pResponce[pt];
									pt++;
								}
							}
						}
					}
					else
					{
						DebugUtil.LogError("response is 0!!");
						m_nErrorCode = 57344u;
					}
				}
		    }
		    catch (System.Exception e)
		    {
		        DebugUtil.LogError("error:" + e.Message);
		        m_nErrorCode = 20u;
		    }
			
			// The callback runs after every completion, including a non-200 status, for which
			// m_nErrorCode is not set here.
			if (m_comp_cb_func != null) m_comp_cb_func( m_nErrorCode, m_data );
		}
	}
}
