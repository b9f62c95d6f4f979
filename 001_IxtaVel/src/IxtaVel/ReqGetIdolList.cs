/*
 * Fetches the idol list for a cid and decodes the reply into a reused IdolInfoList of fixed-size
 * records. StartAsync posts loginkey and cid when no request is running. CompCallback then walks
 * m_pResponce from its start, fills m_list, and reports the error code and list through the stored
 * callback. GetIdolList returns that same list object.
 */
using System;
using System.Net;
using System.Runtime.InteropServices;
using UnityEngine;

namespace IxtaVel
{
	public class ReqGetIdolList : NetCore.HttpRequest
	{
		public delegate void CompCbFunc( uint error, ref IdolInfoList list );
				
		private ReqGetIdolList.CompCbFunc	m_comp_cb_func;
		
		private IdolInfoList	m_list = new IdolInfoList();
		
		public ReqGetIdolList()
		{
		}
		
		/// <summary>
		/// Returns true only if the query closes, SetupPostRequest accepts it and Run starts. A
		/// busy instance returns false and keeps its previous callback.
		/// </summary>
		public bool StartAsync( byte[] loginkey, uint cid, bool crypt = false, ReqGetIdolList.CompCbFunc cb_func = null  )
		{
            bool    ret = false;
            if( !IsRun() ){
                NetCore.HttpQuery    query = new NetCore.HttpQuery( 1024 );
                query.Start( true );
                query.AddQueryParam( "loginkey", loginkey, KeyData.LOGIN_KEY_SIZE );
                query.AddQueryParam( "cid", cid );
                if( query.End() ){
                    m_comp_cb_func = cb_func;
                    if( SetupPostRequest( ReqUrlTable.Ref( ReqUrlTable.URL_ID.GET_IDOL_LIST ), query, crypt, CompCallback, 300000 ) ){
                        if( Run() ){
                            m_comp_cb_func = cb_func;
                            ret = true;
                        }
                    }
                }
            }
            return ret;
		}
		
        public IdolInfoList GetIdolList()
        {
            return m_list;
        }
        
		/// <summary>
		/// The reply is a big-endian error code (4) and count (4), then count records of 84 bytes
		/// each. Each record holds seven single bytes (cid through bonus), family_name 16,
		/// first_name 16, nickname 32, friendship 4, food 1, sk_param 4 and sk_timer 4. Three idols
		/// therefore need 8 + 252 = 260 bytes. String fields are fixed width and lose their
		/// trailing NUL padding.
		/// </summary>
		private void CompCallback()
	  	{
			try {			
				// 200のときだけ成功としたいけどこのAPIではそうはいかないので、200とそれ以外で分岐する
				if( m_nStatusCode == (int)HTTP_STATUS_CODE.OK ){
					if( m_pResponce != null && m_pResponce.Length > 0 ){
						// 受信した順に中身を解析する
						int     p = 0, i;
						
						char[]  charTrimTarget = new char[1] { '\0' };
			        	
			        	// エラーコード
			        	m_nErrorCode = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, p ) );
			        	p += Marshal.SizeOf( m_nErrorCode );
						if( m_nErrorCode == 0 ){
							m_list.nums = IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, p ) );
							p += Marshal.SizeOf( m_list.nums );
							// The array is replaced only for a positive count. With zero or a
							// negative count, nums is stored but infos keeps its previous value.
							if( m_list.nums > 0 ){
								m_list.infos = new IdolInfo[ m_list.nums ];
								
								for( i = 0; i < m_list.nums; i++ ){
						        	m_list.infos[i].cid = m_pResponce[p];
						        	p += 1;
						        	m_list.infos[i].gid = m_pResponce[p];
						        	p += 1;
						       		m_list.infos[i].status = m_pResponce[p];
						        	p += 1;
						        	m_list.infos[i].red = m_pResponce[p];
						        	p += 1;
						        	m_list.infos[i].green = m_pResponce[p];
						        	p += 1;
						        	m_list.infos[i].blue = m_pResponce[p];
						        	p += 1;
						        	m_list.infos[i].bonus = m_pResponce[p];
						        	p += 1;
						        	m_list.infos[i].family_name = System.Text.Encoding.UTF8.GetString( m_pResponce, p, 16 ).TrimEnd( charTrimTarget );
						        	p += 16;
						        	m_list.infos[i].first_name = System.Text.Encoding.UTF8.GetString( m_pResponce, p, 16 ).TrimEnd( charTrimTarget );
						        	p += 16;
						        	m_list.infos[i].nickname = System.Text.Encoding.UTF8.GetString( m_pResponce, p, 32 ).TrimEnd( charTrimTarget );
						        	p += 32;
						        	m_list.infos[i].friendship = IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, p ) );
						        	p += Marshal.SizeOf( m_list.infos[i].friendship );
						        	// food sits between two 4-byte fields, so the integers after
						        	// it are unaligned; BitConverter reads at any offset.
						        	m_list.infos[i].food = m_pResponce[p];
						        	p += 1;
						        	m_list.infos[i].sk_param = IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, p ) );
						        	p += Marshal.SizeOf( m_list.infos[i].sk_param );
						        	m_list.infos[i].sk_timer = IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, p ) );
						        	p += Marshal.SizeOf( m_list.infos[i].sk_timer );
								}
							}
						}
					} else {
						DebugUtil.LogError( "response is 0!!" );
						m_nErrorCode = 57344;
					}
				}
			} catch( Exception e ) {
				// Short or malformed replies throw during parsing and end here. The callback below
				// still fires with code 20 and a partly filled list.
				DebugUtil.LogError( "error:" + e.Message );
				m_nErrorCode = 20;
			}
			
	  		if( m_comp_cb_func != null ){
	  			m_comp_cb_func( m_nErrorCode, ref m_list );	
			}
		}
	}
}
