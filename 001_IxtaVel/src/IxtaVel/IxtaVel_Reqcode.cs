/*
 * Sends POST requests carrying a 20-byte login key and decodes the binary replies into result
 * objects. For ReqNotifyEatFood the request also carries a user id and a recipe id. Each request
 * class checks that it is idle with IsRun, builds an HttpQuery, hands its private CompCallback to
 * SetupPostRequest and then calls Run; its start method returns true only when every step
 * succeeds. CompCallback reads a big-endian error code first and, only when that code is zero,
 * walks the rest of the body with a running offset, reading fixed-width NUL-padded UTF-8 strings
 * and big-endian integers. The caller's delegate then receives m_nErrorCode and the same result
 * instance that the getter returns, so each completion overwrites the fields of the previous one.
 */
using System;
using System.Net;
using System.Text;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace IxtaVel
{
	// ユーザーデータ取得要求
	public class ReqGetUserData : NetCore.HttpRequest
	{
		// 応答データを受け取るコールバック関数
		public delegate void CompCbFunc( uint error , UserData res );

		/// <summary>
		/// May be null, in which case a completion only updates m_data.
		/// </summary>
		private CompCbFunc		m_comp_cb_func;
		/// <summary>
		/// One instance is reused for every request and returned by GetData without copying, so a
		/// caller that keeps it sees later responses overwrite its fields.
		/// </summary>
		private UserData		m_data = new UserData();

		public ReqGetUserData(){}
		/// <summary>
		/// Returns false with nothing sent when a request is already running, when the query cannot
		/// be closed, or when setup or Run fails. The do/while(false) lets each failed check break
		/// out to the shared return of false.
		/// </summary>
		public bool StartGetUserDataAsync( byte[] loginkey , bool crypt = false , CompCbFunc cb_func = null )
		{
			bool ret = false;
			do
			{
				// 通信中は失敗
				if( IsRun() == true ){ break; }

				// クエリ作成
				NetCore.HttpQuery query = new NetCore.HttpQuery( 1024 );
				query.Start( true );
				query.AddQueryParam( "loginkey" , loginkey , 20u );
				// queryに不備があると、エラーコードが設定される
				if( query.End() == false ){ break; }

				m_comp_cb_func = cb_func;
				// URL作成
				// リクエスト作成
				if( SetupPostRequest( ReqUrlTable.Ref(ReqUrlTable.URL_ID.GET_USER_DATA) , query , crypt , CompCallback , 300000 ) == false ){ break; }
				// 実行
				if( Run() == false ){ break; }

				// コールバック関数
				m_comp_cb_func = cb_func;

				ret = true;

			}while( false );

			return ret;
		}

		public UserData GetData()
		{
			return m_data;
		}

		/// <summary>
		/// Registered through SetupPostRequest as the completion handler. m_nErrorCode is rewritten
		/// only when the status is OK; with any other status it keeps the base class's value, and
		/// the delegate still fires with that value.
		/// </summary>
		private void CompCallback()
		{
			try
			{
				if( m_nStatusCode==(uint)HttpStatusCode.OK )
				{
					// An OK reply with an empty or null body is not parsed; instead it is reported
					// with error code 57344u.
					if( m_pResponce!=null && m_pResponce.Length>0 )
					{
						// Both dictionaries are replaced whenever a non-empty OK body arrives,
						// before the error code is checked. A reply carrying a non-zero error
						// therefore leaves them empty, while the other fields keep their earlier
						// values.
						m_data.score = new Dictionary<ushort, uint>();
						m_data.tension = new Dictionary<ushort, uint>();
						int p = 0;
						// A one-element char array holds '\0', so TrimEnd strips only trailing NUL
						// padding from the fixed-width strings and leaves spaces alone.
						char[] m_pad = new char[1];

						// BitConverter reads in host order and NetworkToHostOrder then swaps, so
						// together they decode a big-endian value; for example, bytes 00 00 01 2C
						// give 300. The first four bytes of every reply are the server's error
						// code.
						m_nErrorCode = (uint)System.Net.IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce , p ) ); p += sizeof(uint);
						if( m_nErrorCode == 0u )
						{
							// From here p advances by Marshal.SizeOf of each target field. The
							// wire width therefore follows the field's declared type in UserData,
							// and changing one type shifts every later offset.
							m_data.uid = (uint)System.Net.IPAddress.NetworkToHostOrder( BitConverter.ToInt32 ( m_pResponce , p ) ); p += Marshal.SizeOf(m_data.uid);
							// Strings occupy fixed slots whatever their text length: 32 bytes for
							// user_name and 64 for shop_name. A shorter name is padded with NULs,
							// which the trim removes.
							m_data.user_name = System.Text.Encoding.UTF8.GetString( m_pResponce , p , 32 ).TrimEnd( m_pad ); p += 32;
							m_data.shop_name = System.Text.Encoding.UTF8.GetString( m_pResponce , p , 64 ).TrimEnd( m_pad ); p += 64;
							// Single bytes are taken directly and need no byte-order conversion.
							m_data.birthday_month = (byte)m_pResponce[p]; p += Marshal.SizeOf(m_data.birthday_month);
							m_data.birthday_day   = (byte)m_pResponce[p]; p += Marshal.SizeOf(m_data.birthday_day);
							m_data.open_date         = (uint)System.Net.IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce , p ) ); p += Marshal.SizeOf(m_data.open_date);
							m_data.title             = (uint)System.Net.IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce , p ) ); p += Marshal.SizeOf(m_data.title);
							m_data.chara_hair_id     = (ushort)System.Net.IPAddress.NetworkToHostOrder( BitConverter.ToInt16( m_pResponce , p ) ); p += Marshal.SizeOf(m_data.chara_hair_id);
							m_data.chara_head_id     = (ushort)System.Net.IPAddress.NetworkToHostOrder( BitConverter.ToInt16( m_pResponce , p ) ); p += Marshal.SizeOf(m_data.chara_head_id);
							m_data.chara_body_id     = (ushort)System.Net.IPAddress.NetworkToHostOrder( BitConverter.ToInt16( m_pResponce , p ) ); p += Marshal.SizeOf(m_data.chara_body_id);
							m_data.level             = (ushort)System.Net.IPAddress.NetworkToHostOrder( BitConverter.ToInt16( m_pResponce , p ) ); p += Marshal.SizeOf(m_data.level);
							m_data.exp               = (uint)System.Net.IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce , p ) ); p += Marshal.SizeOf(m_data.exp);
							m_data.next_level_exp    = (uint)System.Net.IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce , p ) ); p += Marshal.SizeOf(m_data.next_level_exp);
							m_data.hp_max            = (ushort)System.Net.IPAddress.NetworkToHostOrder( BitConverter.ToInt16( m_pResponce , p ) ); p += Marshal.SizeOf(m_data.hp_max);
							m_data.hp_now            = (ushort)System.Net.IPAddress.NetworkToHostOrder( BitConverter.ToInt16( m_pResponce , p ) ); p += Marshal.SizeOf(m_data.hp_now);
							m_data.rich_now          = (uint)System.Net.IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce , p ) ); p += Marshal.SizeOf(m_data.rich_now);
							m_data.friend_now        = (ushort)System.Net.IPAddress.NetworkToHostOrder( BitConverter.ToInt16( m_pResponce , p ) ); p += Marshal.SizeOf(m_data.friend_now);
							m_data.friend_max        = (ushort)System.Net.IPAddress.NetworkToHostOrder( BitConverter.ToInt16( m_pResponce , p ) ); p += Marshal.SizeOf(m_data.friend_max);
							m_data.last_eat_count    = (ushort)System.Net.IPAddress.NetworkToHostOrder( BitConverter.ToInt16( m_pResponce , p ) ); p += Marshal.SizeOf(m_data.last_eat_count);
							m_data.favorite_recipe_id= (ushort)System.Net.IPAddress.NetworkToHostOrder( BitConverter.ToInt16( m_pResponce , p ) ); p += Marshal.SizeOf(m_data.favorite_recipe_id);
							m_data.total_recipe_num  = (ushort)System.Net.IPAddress.NetworkToHostOrder( BitConverter.ToInt16( m_pResponce , p ) ); p += Marshal.SizeOf(m_data.total_recipe_num);
							m_data.last_recipe_id    = (ushort)System.Net.IPAddress.NetworkToHostOrder( BitConverter.ToInt16( m_pResponce , p ) ); p += Marshal.SizeOf(m_data.last_recipe_id);
							m_data.last_furniture_id = (ushort)System.Net.IPAddress.NetworkToHostOrder( BitConverter.ToInt16( m_pResponce , p ) ); p += Marshal.SizeOf(m_data.last_furniture_id);
							m_data.last_idol_id      = (byte)m_pResponce[p]; p += Marshal.SizeOf(m_data.last_idol_id);
							// The four comment slots and voltage_rank each take a fixed 64 bytes.
							m_data.comment_a = System.Text.Encoding.UTF8.GetString( m_pResponce , p , 64 ).TrimEnd( m_pad ); p += 64;
							m_data.comment_b = System.Text.Encoding.UTF8.GetString( m_pResponce , p , 64 ).TrimEnd( m_pad ); p += 64;
							m_data.comment_c = System.Text.Encoding.UTF8.GetString( m_pResponce , p , 64 ).TrimEnd( m_pad ); p += 64;
							m_data.comment_d = System.Text.Encoding.UTF8.GetString( m_pResponce , p , 64 ).TrimEnd( m_pad ); p += 64;
							m_data.voltage_rank       = System.Text.Encoding.UTF8.GetString( m_pResponce , p , 64 ).TrimEnd( m_pad ); p += 64;
							m_data.expansion_level    = (ushort)System.Net.IPAddress.NetworkToHostOrder( BitConverter.ToInt16( m_pResponce , p ) ); p += Marshal.SizeOf(m_data.expansion_level);
							m_data.fever_count        = (uint)System.Net.IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce , p ) ); p += Marshal.SizeOf(m_data.fever_count);
							m_data.employee_idol_id   = (byte)m_pResponce[p]; p += Marshal.SizeOf(m_data.employee_idol_id);
							m_data.employee_timer     = (uint)System.Net.IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce , p ) ); p += Marshal.SizeOf(m_data.employee_timer);
							m_data.jewel_now          = (uint)System.Net.IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce , p ) ); p += Marshal.SizeOf(m_data.jewel_now);
							m_data.jewel_free_now     = (uint)System.Net.IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce , p ) ); p += Marshal.SizeOf(m_data.jewel_free_now);
							m_data.hp_auto_recovery_point = (ushort)System.Net.IPAddress.NetworkToHostOrder( BitConverter.ToInt16( m_pResponce , p ) ); p += Marshal.SizeOf(m_data.hp_auto_recovery_point);
							m_data.next_auto_recovery_sec = (uint)System.Net.IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce , p ) ); p += Marshal.SizeOf(m_data.next_auto_recovery_sec);
							m_data.auto_recovery_interval_sec = (uint)System.Net.IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce , p ) ); p += Marshal.SizeOf(m_data.auto_recovery_interval_sec);
							m_data.real_birthday = (uint)System.Net.IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce , p ) ); p += Marshal.SizeOf(m_data.real_birthday);
							m_data.money_be_purchased = (uint)System.Net.IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce , p ) ); p += Marshal.SizeOf(m_data.money_be_purchased);
							m_data.wallet_type = (uint)System.Net.IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce , p ) ); p += Marshal.SizeOf(m_data.wallet_type);
							m_data.trans_timer = (uint)System.Net.IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce , p ) ); p += Marshal.SizeOf(m_data.trans_timer);
							m_data.trans_hair_id     = (ushort)System.Net.IPAddress.NetworkToHostOrder( BitConverter.ToInt16( m_pResponce , p ) ); p += Marshal.SizeOf(m_data.trans_hair_id);
							m_data.trans_head_id     = (ushort)System.Net.IPAddress.NetworkToHostOrder( BitConverter.ToInt16( m_pResponce , p ) ); p += Marshal.SizeOf(m_data.trans_head_id);
							m_data.trans_body_id     = (ushort)System.Net.IPAddress.NetworkToHostOrder( BitConverter.ToInt16( m_pResponce , p ) ); p += Marshal.SizeOf(m_data.trans_body_id);
							m_data.dl_level          = (byte)m_pResponce[p]; p += Marshal.SizeOf(m_data.dl_level);

							// Six score values follow as a fixed block keyed 1 to 6, advancing by
							// sizeof(uint) rather than by a field size. Six tension values with
							// the same keys come after them.
							m_data.score[(ushort)1] = (uint)System.Net.IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce , p ) ); p += sizeof(uint);
							m_data.score[(ushort)2] = (uint)System.Net.IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce , p ) ); p += sizeof(uint);
							m_data.score[(ushort)3] = (uint)System.Net.IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce , p ) ); p += sizeof(uint);
							m_data.score[(ushort)4] = (uint)System.Net.IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce , p ) ); p += sizeof(uint);
							m_data.score[(ushort)5] = (uint)System.Net.IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce , p ) ); p += sizeof(uint);
							m_data.score[(ushort)6] = (uint)System.Net.IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce , p ) ); p += sizeof(uint);

							m_data.tension[(ushort)1] = (uint)System.Net.IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce , p ) ); p += sizeof(uint);
							m_data.tension[(ushort)2] = (uint)System.Net.IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce , p ) ); p += sizeof(uint);
							m_data.tension[(ushort)3] = (uint)System.Net.IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce , p ) ); p += sizeof(uint);
							m_data.tension[(ushort)4] = (uint)System.Net.IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce , p ) ); p += sizeof(uint);
							m_data.tension[(ushort)5] = (uint)System.Net.IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce , p ) ); p += sizeof(uint);
							m_data.tension[(ushort)6] = (uint)System.Net.IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce , p ) ); p += sizeof(uint);
						}
					}else
					{
						DebugUtil.LogError( "response is 0!!" );
						m_nErrorCode = 57344u;
					}
				}
			}catch( Exception e )
			{
				// Any exception is logged and turned into error code 20u, such as BitConverter or
				// GetString reading past the end of a truncated body. Fields parsed before the
				// failure keep their new values.
				DebugUtil.LogError( "error:" + e.Message );
				m_nErrorCode = 20u;
			}

			// Runs on every path, success or failure, so the handler must check the error before
			// using the data.
			if( m_comp_cb_func != null )
			{
				m_comp_cb_func( m_nErrorCode , m_data );
			}
		}
	}

	// プレゼント一覧取得要求
	public class ReqGetUserPresentList : NetCore.HttpRequest
	{
		// 応答データを受け取るコールバック関数
		public delegate void CompCbFunc( uint error , ref PresentInfoList list );

		/// <summary>
		/// The delegate takes the list by ref and is given the m_list field itself, so the handler
		/// can replace the instance that GetUserPresentList returns.
		/// </summary>
		private CompCbFunc		m_comp_cb_func;
		private PresentInfoList m_list = new PresentInfoList();

		public ReqGetUserPresentList(){}
		/// <summary>
		/// Follows the same idle check, query, setup and Run sequence as ReqGetUserData, targeting
		/// the present-list URL.
		/// </summary>
		public bool StartAsync( byte[] loginkey , bool crypt = false , CompCbFunc cb_func = null )
		{
			bool ret = false;
			do
			{
				// 通信中は失敗
				if( IsRun() == true ){ break; }

				// クエリ作成
				NetCore.HttpQuery query = new NetCore.HttpQuery( 1024 );
				query.Start( true );
				query.AddQueryParam( "loginkey" , loginkey , 20u );
				// queryに不備があると、エラーコードが設定される
				if( query.End() == false ){ break; }

				m_comp_cb_func = cb_func;
				// URL作成
				// リクエスト作成
				if( SetupPostRequest( ReqUrlTable.Ref(ReqUrlTable.URL_ID.GET_USER_PRESENT_LIST) , query , crypt , CompCallback , 300000 ) == false ){ break; }
				// 実行
				if( Run() == false ){ break; }

				// コールバック関数
				m_comp_cb_func = cb_func;

				ret = true;

			}while( false );

			return ret;
		}

		/// <summary>
		/// Returns the shared instance rather than a copy.
		/// </summary>
		public PresentInfoList GetUserPresentList()
		{
			return m_list;
		}

		private void CompCallback()
		{
			try
			{
				if( m_nStatusCode==(uint)HttpStatusCode.OK )
				{
					if( m_pResponce!=null && m_pResponce.Length>0 )
					{
						int p = 0;
						char[] m_pad = new char[1];

						m_nErrorCode = (uint)System.Net.IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce , p ) ); p += sizeof(uint);
						if( m_nErrorCode == 0u )
						{
							// 有効なデータの数
							m_list.nums = System.Net.IPAddress.NetworkToHostOrder( BitConverter.ToInt32 ( m_pResponce , p ) ); p += sizeof(uint);
							// With a count of zero or less, no array is built and the loop is
							// skipped, so infos keeps whatever it held before.
							if( m_list.nums > 0 )
							{
								// 必要なリストを構築
								m_list.infos = new PresentInfo[m_list.nums];
								// Each entry is a fixed 417-byte record: present_id 4, title 128,
								// message 256, time 16, icon_id 4, item_id 4, item_type 1 and
								// item_num 4. With nums = 2 the whole body is 4 + 4 + 2*417 + 4 =
								// 846 bytes.
								for( int i = 0; i < m_list.nums; i++ )
								{
									m_list.infos[i].present_id = System.Net.IPAddress.NetworkToHostOrder( BitConverter.ToInt32 ( m_pResponce , p ) ); p += sizeof(uint);
									m_list.infos[i].title = System.Text.Encoding.UTF8.GetString( m_pResponce , p , 128 ).TrimEnd( m_pad ); p += 128;
									m_list.infos[i].message = System.Text.Encoding.UTF8.GetString( m_pResponce , p , 256 ).TrimEnd( m_pad ); p += 256;
									m_list.infos[i].time = System.Text.Encoding.UTF8.GetString( m_pResponce , p , 16 ).TrimEnd( m_pad ); p += 16;
									m_list.infos[i].icon_id = System.Net.IPAddress.NetworkToHostOrder( BitConverter.ToInt32 ( m_pResponce , p ) ); p += sizeof(uint);
									m_list.infos[i].item_id = System.Net.IPAddress.NetworkToHostOrder( BitConverter.ToInt32 ( m_pResponce , p ) ); p += sizeof(uint);
									m_list.infos[i].item_type = (byte)m_pResponce[p]; p += sizeof(byte);
									m_list.infos[i].item_num = System.Net.IPAddress.NetworkToHostOrder( BitConverter.ToInt32 ( m_pResponce , p ) ); p += sizeof(uint);
								}
							}

							// ボックス最大数
							m_list.box_max = System.Net.IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce , p ) ); p += sizeof(uint);
						}
					}else
					{
						DebugUtil.LogError( "response is 0!!" );
						m_nErrorCode = 57344u;
					}
				}
			}catch( Exception e )
			{
				// A body shorter than the count implies makes a read throw, which lands here as
				// error code 20u.
				DebugUtil.LogError( "error:" + e.Message );
				m_nErrorCode = 20u;
			}

			// Fires on every path with the shared list, even after a failure.
			if( m_comp_cb_func != null )
			{
				m_comp_cb_func( m_nErrorCode , ref m_list );
			}
		}
	}



	// 料理を食べさせた通知要求
	public class ResNotifyEatFood
	{
		public ResNotifyEatFood(){}
		/// <summary>
		/// CompCallback fills these three fields from consecutive big-endian 32-bit values, in this
		/// order.
		/// </summary>
		public int		cost;
		public int		revive;
		public int		next_revive;
	}
	public class ReqNotifyEatFood : NetCore.HttpRequest
	{
		// 応答データを受け取るコールバック関数
		public delegate void CompCbFunc( uint error , ResNotifyEatFood res );

		private CompCbFunc			m_comp_cb_func;
		private ResNotifyEatFood	m_res = new ResNotifyEatFood();

		public ReqNotifyEatFood(){}
		/// <summary>
		/// A uid or recipe_id of zero is rejected before the running check, returning false with
		/// nothing sent.
		/// </summary>
		public bool StartAsync( byte[] loginkey , int uid , int recipe_id , bool crypt = false , CompCbFunc cb_func = null )
		{
			bool ret = false;
			do
			{
				if( uid == 0 ){ break; }
				if( recipe_id == 0 ){ break; }
				// 通信中は失敗
				if( IsRun() == true ){ break; }

				// クエリ作成
				NetCore.HttpQuery query = new NetCore.HttpQuery( 1024 );
				query.Start( true );
				query.AddQueryParam( "loginkey" , loginkey , 20u );
				// Both ids are cast to uint, so a negative id is sent as a large unsigned value.
				query.AddQueryParam( "uid" , (uint)uid );
				query.AddQueryParam( "recipe" , (uint)recipe_id );
				// queryに不備があると、エラーコードが設定される
				if( query.End() == false ){ break; }

				m_comp_cb_func = cb_func;
				// URL作成
				// リクエスト作成
				if( SetupPostRequest( ReqUrlTable.Ref(ReqUrlTable.URL_ID.NOTIFY_EAT_FOOD) , query , crypt , CompCallback , 300000 ) == false ){ break; }
				// 実行
				if( Run() == false ){ break; }

				// コールバック関数
				m_comp_cb_func = cb_func;

				ret = true;

			}while( false );

			return ret;
		}

		/// <summary>
		/// Returns the shared result instance that CompCallback rewrites.
		/// </summary>
		public ResNotifyEatFood GetResponceData()
		{
			return m_res;
		}

		private void CompCallback()
		{
			// cost and revive are cleared before parsing, so a reply that is never parsed reports
			// zeros for them.
			m_res.cost = 0;
			m_res.revive = 0;
			try
			{
				if( m_nStatusCode==(uint)HttpStatusCode.OK )
				{
					if( m_pResponce!=null && m_pResponce.Length>0 )
					{
						int p = 0;

						m_nErrorCode = (uint)System.Net.IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce , p ) ); p += sizeof(uint);
						if( m_nErrorCode == 0u )
						{
							m_res.cost          = System.Net.IPAddress.NetworkToHostOrder( BitConverter.ToInt32 ( m_pResponce , p ) ); p += sizeof(int);
							m_res.revive        = System.Net.IPAddress.NetworkToHostOrder( BitConverter.ToInt32 ( m_pResponce , p ) ); p += sizeof(int);
							m_res.next_revive   = System.Net.IPAddress.NetworkToHostOrder( BitConverter.ToInt32 ( m_pResponce , p ) ); p += sizeof(int);
						}
					}else
					{
						DebugUtil.LogError( "response is 0!!" );
						m_nErrorCode = 57344u;
					}
				}
			}catch( Exception e )
			{
				DebugUtil.LogError( "error:" + e.Message );
				m_nErrorCode = 20u;
			}

			if( m_comp_cb_func != null )
			{
				m_comp_cb_func( m_nErrorCode , m_res );
			}
		}

		/// <summary>
		/// Copies the ASCII bytes of at most the first 20 characters into a zero-filled 20-byte
		/// buffer, then calls the byte-array overload. ASCII gives one byte per character, so the
		/// character count matches the byte count. For example, an 8-character key becomes 8 bytes
		/// followed by 12 zero bytes.
		/// </summary>
		public bool StartAsync( string loginkey , int uid , int recipe_id , bool crypt = false , CompCbFunc cb_func = null )
		{
			byte[] bytes = new byte[20];
			int length = loginkey.Length;
			if( length > 20 ){ length = 20; }
			Array.Copy( Encoding.GetEncoding("ascii").GetBytes( loginkey ) , 0 , bytes , 0 , length );

			return StartAsync( bytes , uid , recipe_id , crypt , cb_func );
		}
	}

	// こっそり応援した通知要求
	public class IdolEatInfo
	{
		/// <summary>
		/// Plain holder pairing an idol with a recipe; the parameterless constructor leaves both
		/// ids zero and the flag false.
		/// </summary>
		public int idol_id;
		public int recipe_id;
		public bool is_recommend;
		public IdolEatInfo()
		{
			idol_id = 0;
			recipe_id = 0;
			is_recommend = false;
		}
		/// <summary>
		/// recommend is optional and defaults to false, matching the parameterless constructor.
		/// </summary>
		public IdolEatInfo( int idol , int recipe , bool recommend = false )
		{
			idol_id = idol;
			recipe_id = recipe;
			is_recommend = recommend;
		}
	}
	public class IdolYellInfo
	{
		/// <summary>
		/// Holds an idol's current and previous yell points, so a caller can compare the two.
		/// </summary>
		public int idol_id;
		public int now_yell_point;
		public int pre_yell_point;
		public IdolYellInfo()
		{
			idol_id = 0;
			now_yell_point = 0;
			pre_yell_point = 0;
		}
		public IdolYellInfo( int idol , int now , int pre )
		{
			idol_id = idol;
			now_yell_point = now;
			pre_yell_point = pre;
		}
	}
	public class ResNotifyRestaurantEvent
	{
		/// <summary>
		/// Only food_nums (50 entries) and idol_points (6 entries) are allocated here. get_recipes,
		/// idol_yell and recommend have no initializer and start null.
		/// </summary>
		public ResNotifyRestaurantEvent()
		{
			food_nums = new int[MAX_DISH_FOOD_NUMS];
			for( int i = 0;i < MAX_DISH_FOOD_NUMS;i++ )
			{
				food_nums[i] = 0;
			}

			idol_points = new UInt16[NUM_IDOL];
			for( int i = 0;i < NUM_IDOL;i++ )
			{
				idol_points[i] = 0;
			}
		}

		/// <summary>
		/// These constants fix the lengths of the arrays that the constructor builds for every
		/// instance.
		/// </summary>
		public const int MAX_DISH_FOOD_NUMS = 50;
		public const int MAX_ELEMENT_NUMS = 4;
		public const int NUM_IDOL = 6;

		public RESTAURANT_EVENT_TYPE action;
		// 支払い金額
		public int   cost;
		// リッチポイント
		public int   rich;
		// フィーバーカウント
		public int   fever;
		// 残り復活時間（0で強制復活中）
		public int   next_revive;
		// 料理ごとに客にだした数（料理IDのindex）
		public int[] food_nums;
		// 料理レシピID
		public int recipe_id;
		// 料理レベルアップ
		public int	recipe_level;
		/// <summary>
		/// Kept beside recipe_level so the old and new values can be compared after a level-up.
		/// </summary>
		public int	recipe_level_old;
		// プレイヤーレベルアップ
		public int	player_level;
		/// <summary>
		/// Kept beside player_level for the same comparison.
		/// </summary>
		public int	player_level_old;
		// HP＆仕切り上限　UPしたか？
		public bool hp_max_up;
		public bool friend_max_up;
		// EXP
		public int  now_recipes_exp;
		public int  next_recipes_exp;
		// 獲得レシピ数
		public int get_recipes_num;
		// 獲得レシピ（最大4件）
		public int[] get_recipes;

		// アイドルのこっそり応援情報（RESTAURANT_EVENT_TYPE.ADD_YELL_POINTの時だけ参照する）
		public int now_yell_point;
		public int pre_yell_point;

		// アイドルの応援数
		public int idol_yell_nums;
		// アイドルの応援情報（RESTAURANT_EVENT_TYPE.SET_YELL_POINTの時だけ参照する）
		public IdolYellInfo[] idol_yell;

		// レシピ（料理の要素）（RESTAURANT_EVENT_TYPE.RECOMMEND_RECIPEの時だけ参照する）
		public int recommend_nums;
		public Restaurant.RecipeElement[] recommend;

		// レシピ（料理の要素）オススメコメント（RESTAURANT_EVENT_TYPE.RECOMMEND_RECIPEの時だけ参照する）
		public string recommend_comment;

		// レストランイベントタイプ（RESTAURANT_EVENT_TYPE.BONUS_EVENTの時だけ参照する）
		public NPC_BONUS_TYPE bonus_type;
		/// <summary>
		/// Carries the parameter that goes with bonus_type.
		/// </summary>
		public int            bonus_param;
		// イベント用ポイント
		public UInt32 event_point;
		// アイドルのイベント応援ポイント
		public UInt16[] idol_points;
	}
}
