namespace Restaurant
{
	/// <summary>
	/// レシピ情報.
	/// </summary>
	public class RecipeInfo
	{
		/// <summary>属性フラグの要素数.</summary>
		public const int ELEMENT_NUM = 4;

		public bool		new_flg;			// NewFlg

		public bool		known;				// 作り方を知っているか
		public int		id;					// サーバデータ レシピID
		public string	name;				// レシピ名
		public int		level;				// 基本味　暫定Lv
		public RECIPE_GENRE genre;			// リストジャンル
		public int		sub_genre;			// リストサブジャンル
		public RECIPE_COOKWARE cookware;	// 調理器具
		public RECIPE_COOKACTION cookaction;// 調理方法
		public int		price;				// 料理価格 DBでは「商品価格」
		public int		cost;				// 原材料費
		public int		revive;				// 体力回復値 かつ 売上アップ
		public int		unit;				// 量(食事1回あたり、手持ちの個数 or 残り本数)
		public int		eat_rate;			// 食事速度
		public int		gain_exp;			// 取得 食経験値
		public int		like_flg;			// 好きなアイドル 1<<n
		public int		dislike_flg;		// 嫌いなアイドル 1<<n
		public int		limit_level;		// 習得冷蔵庫レベル
		public int		limit_quest;		// 習得に必要なクエストラインの進捗度
		public int		limit_rich;			// 習得に必要な資産額
		public int		tex_id;				// 完成品、用意、全般のご飯茶碗テクスチャ識別ID
		public int		ui_tex_id;			// UI用画像テクスチャ識別ID
		public int		get_date;			// 習得した年月日
		public int		now_exp;			// LevelInfoのlevelにおける、LvUP経験値
		public int		next_exp;			// 次のLevelInfoのlevelまでの経験値
		public int		favorite_flg;		// 得意なアイドル 1<<n
		public int		abhor_flg;			// 苦手なアイドル 1<<n
		public RECIPE_RARELITY	rarelity;	// 料理レア度
		public int		icon_tex_id;		// コレクション表示用
		public int		nums;				// 総称している料理の数

		public int		delicious;			// 美味しさ
		public int		composition_bonus;	// 調理解体ボーナス

		/// <summary>
		/// Identifies which group of RecipeLevelInfo rows applies to this recipe, matched by
		/// level_type.
		/// </summary>
		public uint level_type;				// 味のタイプ
		public uint level_cap;				// 料理Lvの上限
		/// <summary>
		/// element_flgs and element.flgs are separate arrays; ContainRecommendElement reads only
		/// element.flgs.
		/// </summary>
		public uint[] element_flgs;			// 属性フラグ

		public uint		sp_made_flg;		// アイドル特別料理レシピ

		public RecipeElement	element = null;// レシピ属性

		public RecipeInfo()
		{
			element_flgs = new uint[ELEMENT_NUM];
			for (int i = 0;i < ELEMENT_NUM;i++){
				element_flgs[i] = 0;
			}

			element = new RecipeElement();
		}

		/// <summary>
		/// Idol ids start at 1: id 1 tests bit 0, id 3 tests bit 2 (mask 4). With id 0 the shift
		/// count is -1, which C# masks to 31, so it tests the top bit.
		/// </summary>
		public bool IsLikedByIdol(int idol_id)
		{
			return ((like_flg & (1 << (idol_id-1))) != 0) ;
		}
		public bool IsFavoriteByIdol(int idol_id)
		{
			return ((favorite_flg & (1 << (idol_id-1))) != 0) ;
		}
		public bool IsDislikedByIdol(int idol_id)
		{
			return ((dislike_flg & (1 << (idol_id-1))) != 0) ;
		}
		public bool IsAbhorByIdol(int idol_id)
		{
			return ((abhor_flg & (1 << (idol_id-1))) != 0) ;
		}
		/// <summary>
		/// sp_made_flg is uint, so the int mask is widened before the AND; the top bit is still
		/// tested correctly.
		/// </summary>
		public bool IsSpeciallyMadeForIdol(int idol_id)
		{
			return ((sp_made_flg & (1 << (idol_id-1))) != 0) ;
		}
		
		/// <summary>
		/// Operator precedence makes the shift 1 &lt;&lt; ((int)cookware - 1): a cookware value of
		/// 2 tests bit 1 of category_param.
		/// </summary>
		public bool IsCookedWith(int category_param)
		{
			if (((category_param & (1 << ((int)cookware)-1)) == 0)){
				return false;
			}
			else{
				return true;
			}
		}

		/// <summary>
		/// True as soon as any recommended element shares any flag bit with this recipe. A null or
		/// empty array gives false; a null entry inside the array throws.
		/// </summary>
		public bool ContainRecommendElement(RecipeElement[] recommend)
		{
			if (recommend == null){
				return false;
			}

			foreach(RecipeElement rel in recommend){
				for(int i = 0;i < ELEMENT_NUM;i++){
					uint ret = rel.flgs[i]&element.flgs[i];
					if (ret > 0){ 
						return true;
					}
				}
			}
			return false;
		}
	}
}
