/*
 * Posts only the login key to EXCHANGE_FROM_FURNITURE_CONFIRM and stores the returned article text
 * in one ExchangeFromFurnitureConfirm object, which GetData returns.
 * StartExchangeFromFurnitureConfirmAsync starts the request only when none is running.
 * CompCallback decodes the reply, sets m_nErrorCode and then calls the caller's callback.
 */
namespace IxtaVel
{
	public class ExchangeFromFurnitureConfirm
	{
		public string result_article;
	}
	
	
	public class ReqExchangeFromFurnitureConfirm : NetCore.HttpRequest
	{
		public delegate void CompCbFunc(uint error, ExchangeFromFurnitureConfirm res );

		private CompCbFunc		m_comp_cb_func;
		private ExchangeFromFurnitureConfirm m_data;

				
	// Public Methods.
		
		public				ReqExchangeFromFurnitureConfirm()						{ m_data = new ExchangeFromFurnitureConfirm(); }


		public bool			StartExchangeFromFurnitureConfirmAsync( byte[] loginkey, bool crypt=false, CompCbFunc cb_func=null )
		{
			bool ret = false;
			if (!this.IsRun())
			{
				var	id_cp = ReqUrlTable.URL_ID.EXCHANGE_FROM_FURNITURE_CONFIRM; 
				var	query = new NetCore.HttpQuery((uint)(1*1024));

				query.Start(true);
				query.AddQueryParam( "loginkey", loginkey, (uint)20 );
				if (query.End())
				{
					m_comp_cb_func = cb_func;

					if (this.SetupPostRequest( ReqUrlTable.Ref(id_cp), query, crypt, CompCallback, (int)(5*60*1000) ) && 
						this.Run(null)
					)
					{
						m_comp_cb_func = cb_func;
						ret = true;
					}
				}
			}
			
			return ret;
		}


		public ExchangeFromFurnitureConfirm GetData()							{ return m_data; }


		private void		CompCallback()
		{
		    try 
		    {
				if (m_nStatusCode == 200)
				{
					if (m_pResponce != null && m_pResponce.Length > 0)
					{
						int	pt = 0;
						char[]	trim_chars_rep = new char[1];

						// The reply begins with a 4-byte big-endian error code; on zero, a fixed
						// 768-byte UTF-8 article follows, and TrimEnd removes its NUL padding. A
						// reply shorter than 772 bytes makes GetString throw, which the catch maps
						// to 20.
						m_nErrorCode = (uint)System.Net.IPAddress.NetworkToHostOrder((int)System.BitConverter.ToInt32( m_pResponce, pt ));											pt += sizeof(int);
						
						if (m_nErrorCode == 0)
						{
							m_data.result_article	= System.Text.Encoding.UTF8.GetString( m_pResponce, pt, 768 ).TrimEnd(trim_chars_rep);
							pt += 768;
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
			
			// result_article keeps its previous text when the code is nonzero.
			if (m_comp_cb_func != null) m_comp_cb_func( m_nErrorCode, m_data );
		}
	};
}
