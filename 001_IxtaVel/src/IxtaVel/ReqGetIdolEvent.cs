/*
 * Fetches one idol event for a cid over an HTTP POST and decodes the binary reply into a single
 * reused IdolEventInfo. StartAsync builds a loginkey and cid query and starts the request only
 * when none is running. The base class later calls CompCallback, which parses m_pResponce and
 * hands the error code and event to the stored callback. GetIdolEventInfo returns the same
 * m_event, so it reflects the most recent parse.
 */
using System;
using System.Net;
using System.Runtime.InteropServices;
using UnityEngine;

namespace IxtaVel
{
	public class ReqGetIdolEvent : NetCore.HttpRequest
	{
		public delegate void CompCbFunc( uint error, ref IdolEventInfo info );
				
		private ReqGetIdolEvent.CompCbFunc	m_comp_cb_func;
		
		private IdolEventInfo	m_event = new IdolEventInfo();
		
		public ReqGetIdolEvent()
		{
		}
		
		/// <summary>
		/// Returns false with nothing changed while a request is running. Otherwise it returns true
		/// only when the query closes, SetupPostRequest accepts it and Run starts. The callback is
		/// stored before setup and again after Run.
		/// </summary>
		public bool StartAsync( byte[] loginkey, uint cid, bool crypt = false, ReqGetIdolEvent.CompCbFunc cb_func = null  )
		{
            bool    ret = false;
            if( !IsRun() ){
                NetCore.HttpQuery    query = new NetCore.HttpQuery( 1024 );
                query.Start( true );
                query.AddQueryParam( "loginkey", loginkey, KeyData.LOGIN_KEY_SIZE );
                query.AddQueryParam( "cid", cid );
                if( query.End() ){
                    m_comp_cb_func = cb_func;
                    if( SetupPostRequest( ReqUrlTable.Ref( ReqUrlTable.URL_ID.GET_IDOL_EVENT ), query, crypt, CompCallback, 300000 ) ){
                        if( Run() ){
                            m_comp_cb_func = cb_func;
                            ret = true;
                        }
                    }
                }
            }
            return ret;
		}
		
        public IdolEventInfo GetIdolEventInfo()
        {
            return m_event;
        }
        
		/// <summary>
		/// After the big-endian 4-byte error code, the reply holds id (4), a NUL-padded name (128)
		/// and script (16), then cid, timing, type and count at one byte each. A successful reply
		/// is therefore 4 + 152 = 156 bytes. A short buffer throws inside the try, which sets code
		/// 20, and the callback still runs. A non-200 status skips parsing and leaves m_nErrorCode
		/// as it was.
		/// </summary>
		private void CompCallback()
	  	{
			try {			
				// 200のときだけ成功としたいけどこのAPIではそうはいかないので、200とそれ以外で分岐する
				if( m_nStatusCode == (int)HTTP_STATUS_CODE.OK ){
					if( m_pResponce != null && m_pResponce.Length > 0 ){
						// 受信した順に中身を解析する
						int     p = 0;
						
						char[]  charTrimTarget = new char[1] { '\0' };
			        	
			        	// エラーコード
			        	m_nErrorCode = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, p ) );
			        	p += Marshal.SizeOf( m_nErrorCode );
						// A nonzero server code leaves m_event untouched, and only the code is
						// reported.
						if( m_nErrorCode == 0 ){
				        	m_event.id = IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, p ) );
				        	p += Marshal.SizeOf( m_event.id );
				        	m_event.name = System.Text.Encoding.UTF8.GetString( m_pResponce, p, 128 ).TrimEnd( charTrimTarget );
				        	p += 128;
				        	m_event.script = System.Text.Encoding.UTF8.GetString( m_pResponce, p, 16 ).TrimEnd( charTrimTarget );
				        	p += 16;
				        	m_event.cid = m_pResponce[p];
				        	p += 1;
				        	m_event.timing = m_pResponce[p];
				        	p += 1;
				        	m_event.type = m_pResponce[p];
				        	p += 1;
				        	m_event.count = m_pResponce[p];
				        	p += 1;
						}
					} else {
						DebugUtil.LogError( "response is 0!!" );
						m_nErrorCode = 57344;
					}
				}
			} catch( Exception e ) {
				DebugUtil.LogError( "error:" + e.Message );
				m_nErrorCode = 20;
			}
			
	  		if( m_comp_cb_func != null ){
	  			m_comp_cb_func( m_nErrorCode, ref m_event );	
			}
		}
	}
}
