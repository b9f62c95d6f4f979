/*
 * Fetches a user's summary status for a login key and decodes a fixed-layout binary reply into one
 * SimpleUserData. StartGetSimpleUserDataAsync posts the query and registers CompCallback. The
 * callback reads every field in wire order from a running offset, then passes the shared m_data
 * and the error code to the caller's delegate. GetData returns that same object. The wire order
 * differs from the order the fields are declared in SimpleUserData, so the parse code, not the
 * class, defines the layout.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Net;
using NetCore;

namespace IxtaVel
{
	/// <summary>
	/// Filled by ReqGetSimpleUserData.CompCallback. The three theme cooking members at the end are
	/// not set by that parse and keep whatever value a caller assigns.
	/// </summary>
	public class SimpleUserData
	{
		/// uid : 4
		public uint uid;
		/// level: 2
		public ushort level;
		/// 経験値 : 	4
		public uint exp;
		/// 次レベル : 	4
		public uint next_level_exp;
		/// 体力極大値 : 	2
		public ushort hp_max;
		/// 体力現在値 : 	2
		public ushort hp_now;
		/// リッチネス : 	4
		public uint rich_now;
		/// ビーなう :　	4
		public uint jewel_now;
		/// ビーなう無料 : 	4
		public uint jewel_free_now;
		/// ユーザ誕生年月日UNIX	4
		public uint real_birthday;
		/// ビーなう購入金額	4
		public uint money_be_purchased;
		/// 課金があるかどうか	4 	0:課金なし、1:課金あり
		public uint wallet_type;
		/// フレンド現在数	2
		public ushort friend_now;
		/// フレンド極大数	2
		public ushort friend_max;
		/// 放置倉庫拡張レベル
		public ushort expansion_level;
		/// 熱烈経験数
		public uint fever_count;
		/// 雇用IDol ID
		public byte employee_idol_id;
		/// 雇用期限
		public uint employee_timer;
		///* HP回復用ポイント*/
		public ushort hp_auto_recovery_point;
		///* HP回復までの時間*/
		public uint next_auto_recovery_sec;
		///* HP回復間隔*/
		public uint auto_recovery_interval_sec;
		///* 最終ご飯回数*/
		public ushort last_eat_count;
		///* ボルテージランク*/
		public string voltage_rank;
		///* ボルテージポイント*/
		public uint voltage_point;
		///* 好きな料理*/
		public ushort favorite_recipe_id;
		///* 作成済み料理数*/
		public ushort total_recipe_num;

		// チャーハン
		// 髪
		public ushort chara_hair_id;
		// 顔
		public ushort chara_head_id;
		// 体
		public ushort chara_body_id;
		// チャーハントランスフォーム
		// 髪
		public ushort trans_hair_id;
		// 顔
		public ushort trans_head_id;
		// 体
		public ushort trans_body_id;

		/// <summary>
		/// Read from the wire as a 4-byte value between chara_body_id and trans_hair_id.
		/// </summary>
		public uint trans_timer;

		///* DLレベル*/
		public byte dl_level;

		/// <summary>
		/// 5種類のIdolのスコア値(TOTAL, VO, DA, VA, PA, GU)
		/// </summary>
		public Dictionary< ushort, uint > score;

		/// <summary>
		/// 5種類のIdolのテンション値(VO, DA, VA, PA, GU)
		/// </summary>
		public Dictionary< ushort, uint > tension;

		public bool m_isEntryThemeCooking; //!< <summary>テーマクッキングに参加中かどうか</summary>
		public bool m_isBonusTimeOnThemeCooking; //!< <summary>テーマクッキング参加中 かつ 現在がBONUSタイムでかどうか</summary>
		public ThemeCooking.ThemeCookingUserData m_themeCookingUserData = null; //!< <summary>テーマクッキングユーザーデータ</summary>
	}

	public class ReqGetSimpleUserData : HttpRequest
	{
		public delegate void CompCbFunc( uint error, SimpleUserData res );
		private CompCbFunc m_comp_cb_func = null;
		/// <summary>
		/// One instance is reused for every reply, and CompCallback overwrites its fields in place.
		/// </summary>
		private SimpleUserData m_data = new SimpleUserData();

		public ReqGetSimpleUserData()
		{
		}

		/// <summary>
		/// 非同期でリクエストを発行する
		/// </summary>
		/// <param name="loginkey">ログインキー</param>
		/// <param name="cb_func">通知コールバック</param>
		/// <returns>true：成功、false：失敗</returns>
		public bool	StartGetSimpleUserDataAsync( byte[] loginkey, bool crypt = false, CompCbFunc cb_func = null )
		{
			// Stays false unless no request is running and building the query, setting up the POST
			// and Run all succeed.
			bool	bret = false;

			if( !IsRun() ){
				HttpQuery	query_ = new HttpQuery();
				query_.Start();
				query_.AddQueryParam( "loginkey", loginkey, 20 );
				if( query_.End() ){
					m_comp_cb_func = cb_func;

					if( SetupPostRequest(ReqUrlTable.Ref(ReqUrlTable.URL_ID.GET_SIMPLE_USER_DATA),
						query_, crypt, new RequestCompCbFunc(this.CompCallback))){
						if( Run() ){
							m_comp_cb_func = cb_func;
							bret = true;
						}
					}
				}
			}

			return bret;
		}

		/// <summary>
		/// Returns the object shared with the callback, so its values change when a later reply is
		/// parsed.
		/// </summary>
		public SimpleUserData GetData()
		{
			return m_data;
		}

		/// <summary>
		/// Decodes the body as a fixed sequence of big-endian fields. A full successful body is 206
		/// bytes, including the 4-byte error code.
		/// </summary>
		private void	CompCallback()
		{
			try{
				if( m_nStatusCode == 200 ){
					if(( m_pResponce != null ) && (m_pResponce.Length > 0 )){

						// Fresh dictionaries are created for every non-empty 200 reply, before the
						// error code is checked. So a nonzero error code leaves score and tension
						// empty.
						m_data.score = new Dictionary<ushort, uint>();
						m_data.tension = new Dictionary<ushort, uint>();

						int	pos = 0;

						// Bytes 0 to 3 hold the error code, and the fields that follow are read
						// only when it is 0.
						m_nErrorCode = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, pos ));
						pos += sizeof(int);

						if( m_nErrorCode == 0 ){
							m_data.uid = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, pos ));
							// Marshal.SizeOf gives the unmanaged size of each value: 4 for uint, 2
							// for ushort and 1 for byte. So pos advances by exactly the field's
							// wire width.
							pos += Marshal.SizeOf( m_data.uid );
							// 16-bit fields are read as signed shorts and then cast to ushort,
							// which keeps the bits. A wire value of 0xFFFF therefore comes out as
							// 65535, not -1.
							m_data.level = (ushort)IPAddress.NetworkToHostOrder( BitConverter.ToInt16( m_pResponce, pos ));
							pos += Marshal.SizeOf( m_data.level );
							m_data.exp = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, pos ));
							pos += Marshal.SizeOf( m_data.exp );
							m_data.next_level_exp = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, pos ));
							pos += Marshal.SizeOf( m_data.next_level_exp );
							m_data.hp_max = (ushort)IPAddress.NetworkToHostOrder( BitConverter.ToInt16( m_pResponce, pos ));
							pos += Marshal.SizeOf( m_data.hp_max );
							m_data.hp_now = (ushort)IPAddress.NetworkToHostOrder( BitConverter.ToInt16( m_pResponce, pos ));
							pos += Marshal.SizeOf( m_data.hp_now );
							m_data.rich_now = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, pos ));
							pos += Marshal.SizeOf( m_data.rich_now );
							m_data.friend_now = (ushort)IPAddress.NetworkToHostOrder( BitConverter.ToInt16( m_pResponce, pos ));
							pos += Marshal.SizeOf( m_data.friend_now );
							m_data.friend_max = (ushort)IPAddress.NetworkToHostOrder( BitConverter.ToInt16( m_pResponce, pos ));
							pos += Marshal.SizeOf( m_data.friend_max );
							m_data.last_eat_count = (ushort)IPAddress.NetworkToHostOrder( BitConverter.ToInt16( m_pResponce, pos ));
							pos += Marshal.SizeOf( m_data.last_eat_count );
							m_data.favorite_recipe_id = (ushort)IPAddress.NetworkToHostOrder( BitConverter.ToInt16( m_pResponce, pos ));
							pos += Marshal.SizeOf( m_data.favorite_recipe_id );
							m_data.total_recipe_num = (ushort)IPAddress.NetworkToHostOrder( BitConverter.ToInt16( m_pResponce, pos ));
							pos += Marshal.SizeOf( m_data.total_recipe_num );

							// cnv holds one default char, the NUL character, which TrimEnd then
							// strips from the end of the decoded text.
							char[]	cnv = new char[ 1 ];
							// voltage_rank occupies bytes 36 to 99 as a 64-byte UTF-8 field padded
							// with NULs. For example, "A" followed by 63 zero bytes decodes to
							// "A".
							m_data.voltage_rank = Encoding.UTF8.GetString( m_pResponce, pos, 64 ).TrimEnd( cnv );
							pos += 64;

							m_data.expansion_level = (ushort)IPAddress.NetworkToHostOrder( BitConverter.ToInt16( m_pResponce, pos ));
							pos += Marshal.SizeOf( m_data.expansion_level );
							m_data.fever_count = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, pos ));
							pos += Marshal.SizeOf( m_data.fever_count );
							// This single byte sits at offset 106, so the uint fields that follow
							// start at odd offsets, beginning with employee_timer at 107.
							m_data.employee_idol_id = (byte)m_pResponce[pos];
							pos += Marshal.SizeOf( m_data.employee_idol_id );
							m_data.employee_timer = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, pos ));
							pos += Marshal.SizeOf( m_data.employee_timer );
							m_data.jewel_now = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, pos ));
							pos += Marshal.SizeOf( m_data.jewel_now );
							m_data.jewel_free_now = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, pos ));
							pos += Marshal.SizeOf( m_data.jewel_free_now );

							// Offsets continue from 119 here, and wallet_type ends at byte 140.
							m_data.hp_auto_recovery_point = (ushort)IPAddress.NetworkToHostOrder( BitConverter.ToInt16( m_pResponce, pos ));
							pos += Marshal.SizeOf( m_data.hp_auto_recovery_point );
							m_data.next_auto_recovery_sec = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, pos ));
							pos += Marshal.SizeOf( m_data.next_auto_recovery_sec );
							m_data.auto_recovery_interval_sec = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, pos ));
							pos += Marshal.SizeOf( m_data.auto_recovery_interval_sec );
							m_data.real_birthday = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, pos ));
							pos += Marshal.SizeOf( m_data.real_birthday );
							m_data.money_be_purchased = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, pos ));
							pos += Marshal.SizeOf( m_data.money_be_purchased );
							m_data.wallet_type = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, pos ));
							pos += Marshal.SizeOf( m_data.wallet_type );

							// チャーハン
							m_data.chara_hair_id = (ushort)IPAddress.NetworkToHostOrder( BitConverter.ToInt16( m_pResponce, pos ));
							pos += Marshal.SizeOf( m_data.chara_hair_id );
							// The character part ids are two bytes each: hair at 141, head at 143
							// and body at 145.
							m_data.chara_head_id = (ushort)IPAddress.NetworkToHostOrder( BitConverter.ToInt16( m_pResponce, pos ));
							pos += Marshal.SizeOf( m_data.chara_head_id );
							m_data.chara_body_id = (ushort)IPAddress.NetworkToHostOrder( BitConverter.ToInt16( m_pResponce, pos ));
							pos += Marshal.SizeOf( m_data.chara_body_id );

							// チャーハントランスフォーム
							m_data.trans_timer = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, pos ));
							pos += Marshal.SizeOf( m_data.trans_timer );

							// The transform part ids follow trans_timer, which took bytes 147 to
							// 150, and fill bytes 151 to 156.
							m_data.trans_hair_id = (ushort)IPAddress.NetworkToHostOrder( BitConverter.ToInt16( m_pResponce, pos ));
							pos += Marshal.SizeOf( m_data.trans_hair_id );
							m_data.trans_head_id = (ushort)IPAddress.NetworkToHostOrder( BitConverter.ToInt16( m_pResponce, pos ));
							pos += Marshal.SizeOf( m_data.trans_head_id );
							m_data.trans_body_id = (ushort)IPAddress.NetworkToHostOrder( BitConverter.ToInt16( m_pResponce, pos ));
							pos += Marshal.SizeOf( m_data.trans_body_id );

							// DL
							m_data.dl_level = (byte)m_pResponce[pos];
							// dl_level is the single byte at offset 157.
							pos += Marshal.SizeOf( m_data.dl_level );

							//スコア
							m_data.score[ 1 ] = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, pos ));
							// Six 4-byte scores are stored under keys 1 to 6 in wire order,
							// starting at offset 158. For example, key 1 comes from bytes 158 to
							// 161.
							pos += 4;
							m_data.score[ 2 ] = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, pos ));
							pos += 4;
							m_data.score[ 3 ] = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, pos ));
							pos += 4;
							m_data.score[ 4 ] = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, pos ));
							pos += 4;
							m_data.score[ 5 ] = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, pos ));
							pos += 4;
							m_data.score[ 6 ] = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, pos ));
							pos += 4;

							//テンション
							m_data.tension[ 1 ] = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, pos ));
							// Tension values use the same keys 1 to 6 and take bytes 182 to 205,
							// so pos finishes at 206.
							pos += 4;
							m_data.tension[ 2 ] = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, pos ));
							pos += 4;
							m_data.tension[ 3 ] = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, pos ));
							pos += 4;
							m_data.tension[ 4 ] = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, pos ));
							pos += 4;
							m_data.tension[ 5 ] = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, pos ));
							pos += 4;
							m_data.tension[ 6 ] = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, pos ));
							pos += 4;
						}
					}else{
						// A null or empty body is logged and reported as 0xE000 without decoding
						// any field.
						DebugUtil.LogError ("response is 0!!");
						m_nErrorCode = 0xE000;
					}
				}
			}
			catch( Exception exp ){
				// Any exception ends up here as code 20, for example BitConverter reading past a
				// body shorter than 206 bytes. Fields read before the failure keep their new
				// values.
				DebugUtil.LogError ("error:" + exp.Message);
				m_nErrorCode = 20;
			}

			// Called on every path. A non-200 status skips all decoding and passes m_nErrorCode on
			// as this method found it.
			if( m_comp_cb_func != null ){
				m_comp_cb_func( m_nErrorCode, m_data );
			}

			return;
		}
	}

	//-------------------------------------------------
}
