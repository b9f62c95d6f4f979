/*
 * Performs the entry handshake: posts the client version, platform, Unity version and an optional
 * pluspass, then reads a reply that fills the shared ReqUrlTable and the EntryData kept in
 * m_entry. StartEntryAsync only forwards to the private StartAsync, which refuses to start while a
 * request is running. CompCallback decodes the big-endian reply and stores each URL through
 * ReqUrlTable.Update, where the other requests look them up with ReqUrlTable.Ref. It calls the
 * caller's callback with m_entry even on failure.
 */
namespace IxtaVel
{
	public class EntryData
	{
		public uint			agreement_version;	/// 受け入れて欲しい同意書のバージョン
		public uint			enable_invite;
		public uint			flags;
		public uint			openurl_version;	/// お知らせ用URLのバージョン
		/// <summary>
		/// Filled only when the error code is nonzero; it holds every reply byte after the code.
		/// </summary>
		public byte[]		announce;
	}


	public class ReqEntry : NetCore.HttpRequest
	{
		public delegate void CompCbFunc(uint error, EntryData res );

		private CompCbFunc		m_comp_cb_func;
		private EntryData		m_entry = new EntryData();

				
	// Public Methods.
		
		public				ReqEntry()										{ }

		public bool			StartEntryAsync( string client_ver, bool crypt=false, CompCbFunc cb_func=null )
		{
			return StartAsync( client_ver, crypt, cb_func );
		}


		private bool		StartAsync( string client_ver, bool crypt=false, CompCbFunc cb_func=null )
		{
			bool ret = false;
			if (!this.IsRun())
			{
				// The entry URL cannot come from the URL table, which this reply fills. The setting
				// IXTAVEL_ENTRY_URL points it elsewhere (the server stand-in); it defaults to the
				// built-in URL.
				string	url = System.Environment.GetEnvironmentVariable("IXTAVEL_ENTRY_URL");
				if (string.IsNullOrEmpty(url))	url = "https://login.service.example/app/https/entry.php";
				var	query = new NetCore.HttpQuery((uint)(1*1024));

				query.Start(false);
				query.AddQueryParam("cver", client_ver);				
				query.AddQueryParam("platform", DeviceType.Platform);				
				query.AddQueryParam("unity", DeviceType.UnityVersion);				
				string pluspass = global::UserData.GetPlusPass();
				// pluspass is sent only when UserData returns a non-empty value.
				if (!string.IsNullOrEmpty(pluspass))	query.AddQueryParam("pluspass", pluspass);
				DebugUtil.LogWarning(client_ver + "," + DeviceType.Platform + "," + DeviceType.UnityVersion);
				if (query.End())
				{
					m_comp_cb_func = cb_func;

					if (this.SetupPostRequest( url, query, crypt, CompCallback, (int)(5*60*1000) ) && 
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


		public EntryData	GetEntryData()										{ return m_entry; }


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
						m_nErrorCode = (uint)System.Net.IPAddress.NetworkToHostOrder((int)System.BitConverter.ToInt32( m_pResponce, pt ));	pt += (sizeof(int));
						if (m_nErrorCode == 0)
						{
							// Each URL record is a 4-byte id plus a 128-byte UTF-8 field padded
							// with NUL, which TrimEnd strips. Two records take 2*(4+128)=264
							// bytes, so agreement_version starts at offset 272.
							uint url_info_cnt = (uint)System.Net.IPAddress.NetworkToHostOrder((int)System.BitConverter.ToInt32( m_pResponce, pt ));						pt += sizeof(int);
							if (url_info_cnt > 0)
							{
								for (uint i = 0; i < url_info_cnt; ++i)
								{
									uint url_id = (uint)System.Net.IPAddress.NetworkToHostOrder((int)System.BitConverter.ToInt32( m_pResponce, pt ));	    pt += sizeof(int);
									string url_data = System.Text.Encoding.UTF8.GetString( m_pResponce, pt, 128 ).TrimEnd(trim_chars_rep);						pt += (128);
									ReqUrlTable.Update((ReqUrlTable.URL_ID)url_id, url_data);
									DebugUtil.Log( url_id + ":" + url_data + "\n" );
								}
							}
							m_entry.agreement_version = (uint)System.Net.IPAddress.NetworkToHostOrder((int)System.BitConverter.ToInt32( m_pResponce, pt ));		pt += sizeof(int);
							m_entry.enable_invite = (uint)System.Net.IPAddress.NetworkToHostOrder((int)System.BitConverter.ToInt32( m_pResponce, pt ));			pt += sizeof(int);
							// flags and openurl_version are optional trailing fields, each read
							// only when at least 4 bytes (Marshal.SizeOf of a uint) remain; a
							// field that is absent keeps its current value.
							if(m_pResponce.Length - pt >= System.Runtime.InteropServices.Marshal.SizeOf(m_entry.flags))
							{
								m_entry.flags = (uint)System.Net.IPAddress.NetworkToHostOrder((int)System.BitConverter.ToInt32( m_pResponce, pt ));				pt += sizeof(int);
							}
							if(m_pResponce.Length - pt >= System.Runtime.InteropServices.Marshal.SizeOf(m_entry.openurl_version))
							{
								m_entry.openurl_version = (uint)System.Net.IPAddress.NetworkToHostOrder((int)System.BitConverter.ToInt32( m_pResponce, pt ));     pt += sizeof(int);
							}

						}
						else if((m_pResponce.Length - pt) > 0)
						{
							m_entry.announce = new byte[m_pResponce.Length - pt];
							System.Array.Copy(m_pResponce, pt, m_entry.announce, 0, (m_pResponce.Length - pt));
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
			
			// Called even when the status is not 200 or decoding threw.
			if (m_comp_cb_func != null) m_comp_cb_func( m_nErrorCode, m_entry );
		}
	};
}
