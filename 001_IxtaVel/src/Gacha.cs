/*
 * Plain data classes with public fields and no logic, holding gacha lists, banner layouts, draw
 * results and history entries. Reference fields such as arrays, layout and strings stay null until
 * they are filled. Nested enums take their values from the GACHA_LAYOUT_TYPE enum in IxtaVel.
 */
using System;
using IxtaVel;

/// <summary>
/// ガチャの表示用データ (サーバの応答を GachaWork が詰め替えたもの)
/// </summary>
public class Gacha
{
	public enum TYPE
	{
		FREE,
		PAY,
	}

	/// <summary>
	/// ガチャ 1 つ
	/// </summary>
	public class Info
	{
		public int id;
		public int tab_id;
		public string name;
		public int use_jewel;
		public int use_ticket;
		public int has_ticket;
		public int ticket_id;
		public int banner_tex_id;
		public int remain_nums;
		public TYPE type;
		/// <summary>
		/// Null until assigned. Its banner and objs describe the art drawn for this entry.
		/// </summary>
		public Layout layout;
	}

	/// <summary>
	/// バナーとその上に置く物
	/// </summary>
	public class Layout
	{
		public class Obj
		{
			/// <summary>
			/// サーバの GACHA_LAYOUT_TYPE と同じ値
			/// </summary>
			public enum TYPE
			{
				/// <summary>
				/// Each member takes the matching GACHA_LAYOUT_TYPE value, so casting between the
				/// two enums keeps the meaning.
				/// </summary>
				JEWEL = GACHA_LAYOUT_TYPE.JEWEL,
				TEXTURE = GACHA_LAYOUT_TYPE.TEXTURE,
				NUMBER = GACHA_LAYOUT_TYPE.NUMBER,
				YP = GACHA_LAYOUT_TYPE.YP,
				YP_TXT = GACHA_LAYOUT_TYPE.YP_TXT,
				KO = GACHA_LAYOUT_TYPE.KO,
				BASE = GACHA_LAYOUT_TYPE.BASE,
			}

			public TYPE type;
			public int x;
			public int y;
			public int w;
			public int h;
			public int size;
			public int val;
			/// <summary>
			/// The three colour channels are bytes, each in the range 0 to 255.
			/// </summary>
			public byte col_r;
			public byte col_g;
			public byte col_b;
			/// <summary>
			/// UINumber's own anchor type is used directly, with no conversion.
			/// </summary>
			public UINumber.Anchor anchor;
		}

		public int banner;
		public Obj[] objs;
	}

	/// <summary>
	/// 出た物 1 つ
	/// </summary>
	public class Reward
	{
		public GACHA_PACK_REWARD_TYPE type;
		public int id;
		public int num;
		public Restaurant.RECIPE_RARELITY rare;
		public int new_flag;
		public int effect_id;
	}

	/// <summary>
	/// 引いた結果
	/// </summary>
	public class Result
	{
		/// <summary>
		/// Inside Result this nested class hides the top-level Dialog class, so the plain name
		/// Dialog means Result.Dialog in here.
		/// </summary>
		public class Dialog
		{
			public int tex;
			public int num;
			public string title;
			public string message;
		}

		public class ChunkDialog
		{
			/// <summary>
			/// A raw byte payload that is kept as it is.
			/// </summary>
			public byte[] chunk;
		}

		public int eft_base_id;
		public int eft_last_id;
		public int[] eft_add_ids;
		public int se_tbl_id;
		public int eft_heroine_id;
		/// <summary>
		/// Despite its name, this field holds Reward entries with type, count and rarity, not bare
		/// ids.
		/// </summary>
		public Reward[] recipe_ids;
		public Reward[] recipe_ids_in_giftbox;
		/// <summary>
		/// The element type is Result.Dialog, the nested class, not the dialog definition class.
		/// </summary>
		public Dialog[] dialogs;
		public ChunkDialog[] chunkdialog;
	}

	/// <summary>
	/// 履歴 1 件
	/// </summary>
	public class Log
	{
		public string name;
		public DateTime date;
		/// <summary>
		/// Holds bare ints, next to the Reward array rewards.
		/// </summary>
		public int[] recipe_ids;
		public Reward[] rewards;
	}
}
