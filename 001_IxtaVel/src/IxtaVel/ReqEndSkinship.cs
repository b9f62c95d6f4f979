/*
 * Sends a login key, cid and sk_result to END_SKINSHIP and reads back a fixed-size text message
 * into m_info, which is handed to the callback by reference. StartAsync starts the request only if
 * none is running. CompCallback decodes the reply, sets m_nErrorCode and then notifies the caller.
 */
namespace IxtaVel
{
	public class ReqEndSkinship : NetCore.HttpRequest
	{
		public delegate void CompCbFunc(uint error, ref EndSkinshipInfo info);

		private CompCbFunc		m_comp_cb_func;
		private EndSkinshipInfo m_info = new EndSkinshipInfo();

		public			ReqEndSkinship()									{ }

		public bool		StartAsync(
			byte[] loginkey,
			uint cid,
			uint sk_result,
			bool crypt=false,
			CompCbFunc cb_func=null
		)
		{
			bool ret = false;
			if (!this.IsRun())
			{
				ReqUrlTable.URL_ID	id_cp = ReqUrlTable.URL_ID.END_SKINSHIP;
				var	query = new NetCore.HttpQuery((uint)(1*1024));
				query.Start(true);
				query.AddQueryParam("loginkey", loginkey, (uint)20 );
				query.AddQueryParam("cid", cid);
				query.AddQueryParam("sk_result", sk_result);
				if (query.End())
				{
					m_comp_cb_func = cb_func;
					if (
						this.SetupPostRequest( ReqUrlTable.Ref(id_cp), query, crypt, CompCallback, (int)(5*60*1000) ) &&
						this.Run( null )
					)
					{
						m_comp_cb_func = cb_func;
						ret = true;
					}
				}
			}
			return ret;
		}

		private void	CompCallback()
		{
		    try 
		    {
				if (m_nStatusCode == 200)
				{
					if (m_pResponce != null && m_pResponce.Length > 0)
					{
						int	pt = 0;
						char[]	trim_chars_rep = new char[1];
						
						// The first 4 bytes are a big-endian error code. Only a zero code is
						// followed by the 256-byte UTF-8 message, and TrimEnd strips its trailing
						// NUL padding because trim_chars_rep holds a single '\0'.
						this.m_nErrorCode = (uint)System.Net.IPAddress.NetworkToHostOrder((int)System.BitConverter.ToInt32( this.m_pResponce, pt ));
						pt += sizeof(int);

						if (m_nErrorCode == 0)
						{
							this.m_info.text = System.Text.Encoding.UTF8.GetString( this.m_pResponce, pt, 256 ).TrimEnd(trim_chars_rep); // メッセージ（256byte固定）
							pt += (256);
						}
					}
					else
					{
						DebugUtil.LogError("response is 0!!");
						// An empty or missing body reports 18 here, while the other requests in
						// this set use 57344.
						this.m_nErrorCode = 18u;
					}
				}
		    }
		    catch (System.Exception e)
		    {
		        DebugUtil.LogError("error:" + e.Message);
		        this.m_nErrorCode = 20u;
		    }
			
			// m_info is passed by ref, so the callback can replace the stored instance.
			if (this.m_comp_cb_func != null) this.m_comp_cb_func(m_nErrorCode, ref m_info );
		}
	}
}
