/*
 * Fetches every idol event for the login key in one POST and decodes it into a reused
 * IdolEventInfoList. The list holds an event array, an auto-event array and a list of comment
 * entries. StartAsync sends only the loginkey. CompCallback parses three sections in order, each
 * prefixed by a big-endian count, then passes the error code and list to the stored callback.
 * GetIdolEventInfoList returns the same list object, so callers see whatever the last parse wrote.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.InteropServices;
using UnityEngine;

namespace IxtaVel
{
	/// <summary>
	/// nums and auto_nums hold the counts as read from the reply. The arrays are reallocated only
	/// when a count is positive, so loops bounded by the counts stay correct when a count is zero.
	/// </summary>
	public class IdolEventInfoList
	{
        public int              nums;
        public IdolEventInfo[]  infos;
        public int              auto_nums;
        public IdolEventInfo[]  auto_infos;
        public List< Restaurant.IdolCommentData >   addList;
        
        public IdolEventInfoList()
        {
            // addList is the only member created up front; the arrays stay null until a reply with
            // a positive count arrives.
            addList = new List< Restaurant.IdolCommentData >();
        }
	}
	
	public class ReqGetIdolEventAll : NetCore.HttpRequest
	{
		public delegate void CompCbFunc( uint error, ref IdolEventInfoList info );
				
		private ReqGetIdolEventAll.CompCbFunc	m_comp_cb_func;
		
		private IdolEventInfoList	m_list = new IdolEventInfoList();
		
		public ReqGetIdolEventAll()
		{
		}
		
		/// <summary>
		/// Unlike the single-event request, this sends no cid, and it stores the callback only
		/// after Run succeeds. A busy instance returns false.
		/// </summary>
		public bool StartAsync( byte[] loginkey, bool crypt = false, ReqGetIdolEventAll.CompCbFunc cb_func = null  )
		{
            bool    ret = false;
            if( !IsRun() ){
                NetCore.HttpQuery    query = new NetCore.HttpQuery( 1024 );
                query.Start( true );
                query.AddQueryParam( "loginkey", loginkey, KeyData.LOGIN_KEY_SIZE );
                if( query.End() ){
                    if( SetupPostRequest( ReqUrlTable.Ref( ReqUrlTable.URL_ID.GET_IDOL_EVENT_ALL ), query, crypt, CompCallback, 300000 ) ){
                        if( Run() ){
                            m_comp_cb_func = cb_func;
                            ret = true;
                        }
                    }
                }
            }
            return ret;
		}
		
        public IdolEventInfoList GetIdolEventInfoList()
        {
            return m_list;
        }
        
		/// <summary>
		/// Each event record is 152 bytes: id 4, name 128, script 16 and four single bytes. A reply
		/// with 2 events and 1 auto event takes 4 + 4 + 304 + 4 + 152 = 468 bytes before the
		/// optional comment section. Any out-of-range read throws and is caught, which sets code
		/// 20, and the callback still runs.
		/// </summary>
		private void CompCallback()
	  	{
			try {			
				// 200のときだけ成功としたいけどこのAPIではそうはいかないので、200とそれ以外で分岐する
				if( m_nStatusCode == (int)HTTP_STATUS_CODE.OK ){
					if( m_pResponce != null && m_pResponce.Length > 0 ){
						// 受信した順に中身を解析する
						int     p = 0, i, j;
						
						char[]  charTrimTarget = new char[1] { '\0' };
			        	
			        	// エラーコード
			        	m_nErrorCode = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, p ) );
			        	p += Marshal.SizeOf( m_nErrorCode );
						if( m_nErrorCode == 0 ){
							int     nums;
							
							// キャラ情報
							nums = IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, p ) );
							m_list.nums = nums;
							p += Marshal.SizeOf( m_list.nums );
							// A zero or negative count skips allocation, but the count is still
							// stored as read.
							if( nums > 0 ){
								m_list.infos = new IdolEventInfo[ nums ];
								
								for( i = 0; i < nums; i++ ){
						        	m_list.infos[i].id = IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, p ) );
						        	p += Marshal.SizeOf( m_list.infos[i].id );
						        	m_list.infos[i].name = System.Text.Encoding.UTF8.GetString( m_pResponce, p, 128 ).TrimEnd( charTrimTarget );
						        	p += 128;
						        	m_list.infos[i].script = System.Text.Encoding.UTF8.GetString( m_pResponce, p, 16 ).TrimEnd( charTrimTarget );
						        	p += 16;
						        	m_list.infos[i].cid = m_pResponce[p];
						        	p += 1;
						        	m_list.infos[i].timing = m_pResponce[p];
						        	p += 1;
						        	m_list.infos[i].type = m_pResponce[p];
						        	p += 1;
						        	m_list.infos[i].count = m_pResponce[p];
						        	p += 1;
								}
							}
							
							// オートイベント情報
							nums = IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, p ) );
							m_list.auto_nums = nums;
							p += Marshal.SizeOf( m_list.auto_nums );
							if( nums > 0 ){
								m_list.auto_infos = new IdolEventInfo[ nums ];
								
								for( i = 0; i < nums; i++ ){
						        	m_list.auto_infos[i].id = IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, p ) );
						        	p += Marshal.SizeOf( m_list.auto_infos[i].id );
						        	m_list.auto_infos[i].name = System.Text.Encoding.UTF8.GetString( m_pResponce, p, 128 ).TrimEnd( charTrimTarget );
						        	p += 128;
						        	m_list.auto_infos[i].script = System.Text.Encoding.UTF8.GetString( m_pResponce, p, 16 ).TrimEnd( charTrimTarget );
						        	p += 16;
						        	m_list.auto_infos[i].cid = m_pResponce[p];
						        	p += 1;
						        	m_list.auto_infos[i].timing = m_pResponce[p];
						        	p += 1;
						        	m_list.auto_infos[i].type = m_pResponce[p];
						        	p += 1;
						        	m_list.auto_infos[i].count = m_pResponce[p];
						        	p += 1;
								}
							}
							
							// 画面にいないアイドルのコメント
							m_list.addList.Clear();
							// The comment section is optional. It is read only when bytes remain
							// after the auto events, so a reply that ends exactly there yields an
							// empty addList.
							if( m_pResponce.Length > p ){
						     	nums = IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, p ) );
						        p += Marshal.SizeOf( nums );
		
								if( nums > 0 ){
									int     size;
									byte[]  comment;
						       		// Each entry is a target id (4), a byte length (4), then that
						       		// many raw bytes. For example, target 7 with a 3-byte comment
						       		// consumes 11 bytes. The bytes are copied into a fresh array
						       		// handed to IdolCommentData.
						       		for( i = 0; i < nums; i++ ){
							       		// コメントが適用される対象id
							       		j = IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, p ) );
							       		p += Marshal.SizeOf( j );
							       		// サイズ
							       		size = IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, p ) );
							       		p += Marshal.SizeOf( size );
							       		// コメント
							     		comment = new byte[ size ];
							    		// A size that runs past the buffer end makes Array.Copy
							    		// throw, which lands in the catch with code 20.
							    		System.Array.Copy( m_pResponce, p, comment, 0, size );
							    		
							    		Restaurant.IdolCommentData  cdata = new Restaurant.IdolCommentData( j, comment );
							    		m_list.addList.Add( cdata );
							    		
							    		p += size;
						        	}
						        }
							}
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
	  			m_comp_cb_func( m_nErrorCode, ref m_list );	
			}
		}
	}
}
