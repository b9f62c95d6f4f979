/*
 * Declares UserData, a plain field holder for one user's profile, shop, level, HP, currencies,
 * appearance and theme-cooking state. SystemValidFlags is a pair of feature switches that both
 * start enabled. Neither class contains parsing logic; values are assigned to their public fields
 * directly.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ThemeCooking;
using UnityEngine;

namespace IxtaVel
{
	/// <summary>
	/// ユーザー情報
	/// </summary>
	public class UserData
	{
		public uint uid;//10桁の識別番号みたいなもん
		public string user_name;
		public string shop_name;
		public byte birthday_month;
		public byte birthday_day;
		public uint open_date; /// <店舗開店日
		public uint title;
		public ushort level;
		public uint exp;
		public uint next_level_exp; /// <次のレベルに上がるのに必要なＥＸＰ
		public ushort hp_max;
		public ushort hp_now;
		public uint rich_now;
		public uint jewel_now; /// <現在のジュエル
		public uint jewel_free_now;
		public uint real_birthday;
		public uint money_be_purchased;
		public uint wallet_type;
		public ushort friend_now;
		public ushort friend_max;
		public ushort expansion_level;
		public uint fever_count;
		public byte employee_idol_id;
		public uint employee_timer;
		public ushort hp_auto_recovery_point; /// HP回復ポイント大きいほど早くなる
		public uint next_auto_recovery_sec; /// HP自然回復までの秒数
		public uint auto_recovery_interval_sec; /// HP回復までの秒数
		public ushort last_eat_count;
		public string voltage_rank;
		public uint voltage_point;
		public ushort favorite_recipe_id; /// <0は未設定。
		public ushort total_recipe_num;
		public ushort last_recipe_id; /// <0は未設定。
		public ushort last_furniture_id; /// 今設置するアイテムID
		public byte last_idol_id;
		public string comment_a;
		public string comment_b;
		public string comment_c;
		public string comment_d;
		public ushort chara_hair_id; /// <ヘアＩＤ
		public ushort chara_head_id; /// <ヘッドＩＤ
		public ushort chara_body_id; /// <ボディーＩＤ
		/// <summary>
		/// A value of 0 means the transformed appearance in trans_hair_id, trans_head_id and
		/// trans_body_id no longer applies.
		/// </summary>
		public uint trans_timer;//変身持続時間、0でノーマルに戻る
		public ushort trans_hair_id;
		public ushort trans_head_id;
		public ushort trans_body_id;
		public byte dl_level;
		/// <summary>
		/// score and tension map ushort keys to uint values and are not created by this class, so
		/// they are null until assigned.
		/// </summary>
		public Dictionary<ushort, uint> score;
		public Dictionary<ushort, uint> tension;
		public int m_nPushNotificationFlags; // プッシュ通知の設定フラグ
		/// <summary>
		/// Not initialized here, so it is null until an instance is assigned.
		/// </summary>
		public SystemValidFlags m_SystemValidFlags; //システム有効無効フラグ群
		public int m_nIdolComeAsBossRate;
		public bool m_isEntryThemeCooking;		// テーマ調理に参加しているかどうか。 true：参加している、false：していない。
		public bool m_isBonusTimeOnThemeCooking;// ボーナスタイム実施中か否か。 true：ボーナスタイム中、false：していない。
		public ThemeCookingUserData m_themeCookingUserData;	// テーマ調理のデータ。
		/// <summary>
		/// Both speed ratios default to 0 until set, since the class has no constructor.
		/// </summary>
		public float m_fDefaultCookSpeedRatio;	// 通常時の調理速度係数。
		public float m_fTransCookSpeedRatio;	// 変身時の調理速度係数。
	}
	/// <summary>
	/// システム有効無効フラグ群
	/// </summary>
	public class SystemValidFlags
	{
		public bool m_isLayoutSaveLoadFlagValid;
		public bool m_isQuestWebLinkFlagValid;
	
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public SystemValidFlags()	
		{
			m_isLayoutSaveLoadFlagValid = true;
			m_isQuestWebLinkFlagValid = true;
		}
	}
}
