/*
 * Requests the nicknames tied to a cid and decodes them into a reused IdolNicknameList. StartAsync
 * posts loginkey and cid. CompCallback parses the reply into m_list and forwards the error code
 * and list to the stored callback. GetIdolNickname hands out the same object.
 */
using System;
using System.Net;
using System.Runtime.InteropServices;
using UnityEngine;

namespace IxtaVel
{
	public class ReqGetIdolNickname : NetCore.HttpRequest
	{
		public delegate void CompCbFunc( uint error, ref IdolNicknameList list );
				
		private ReqGetIdolNickname.CompCbFunc	m_comp_cb_func;
		
		private IdolNicknameList	m_list = new IdolNicknameList();
		
		public ReqGetIdolNickname()
		{
		}
		
		public bool StartAsync( byte[] loginkey, uint cid, bool crypt = false, ReqGetIdolNickname.CompCbFunc cb_func = null  )
		{
            bool    ret = false;
            if( !IsRun() ){
                NetCore.HttpQuery    query = new NetCore.HttpQuery( 1024 );
                query.Start( true );
                query.AddQueryParam( "loginkey", loginkey, KeyData.LOGIN_KEY_SIZE );
                query.AddQueryParam( "cid", cid );
                if( query.End() ){
                    m_comp_cb_func = cb_func;
                    if( SetupPostRequest( ReqUrlTable.Ref( ReqUrlTable.URL_ID.GET_IDOL_NICKNAME ), query, crypt, CompCallback, 300000 ) ){
                        if( Run() ){
                            m_comp_cb_func = cb_func;
                            ret = true;
                        }
                    }
                }
            }
            return ret;
		}
		
        public IdolNicknameList GetIdolNickname()
        {
            return m_list;
        }
        
		/// <summary>
		/// After the 4-byte error code and 4-byte count, each record is 35 bytes: a usable flag,
		/// call_id and cid at one byte each, then a 32-byte NUL-padded nickname. Two records need 8
		/// + 70 = 78 bytes.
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
							// A zero or negative count leaves infos as it was.
							if( m_list.nums > 0 ){
								m_list.infos = new IdolNickname[ m_list.nums ];
								
								for( i = 0; i < m_list.nums; i++ ){
						        	// Any nonzero byte counts as usable, not only 1.
						        	m_list.infos[i].usable = (m_pResponce[p] == 0 ) ? false : true;
						        	p += 1;
						        	m_list.infos[i].call_id = m_pResponce[p];
						        	p += 1;
						        	m_list.infos[i].cid = m_pResponce[p];
						        	p += 1;
						        	m_list.infos[i].nickname = System.Text.Encoding.UTF8.GetString( m_pResponce, p, 32 ).TrimEnd( charTrimTarget );
						        	p += 32;
								}
							}
						}
					} else {
						DebugUtil.LogError( "response is 0!!" );
						m_nErrorCode = 57344;
					}
				}
			} catch( Exception e ) {
				// Out-of-range reads throw and are mapped to error code 20 before the callback
				// runs.
				DebugUtil.LogError( "error:" + e.Message );
				m_nErrorCode = 20;
			}
			
	  		if( m_comp_cb_func != null ){
	  			m_comp_cb_func( m_nErrorCode, ref m_list );	
			}
		}
	}
}
