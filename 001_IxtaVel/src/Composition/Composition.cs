using Restaurant;
using IxtaVel;

namespace Composition
{
    /// <summary>
    /// パワーアップのレベルによるパラメーター
    /// </summary>
    public class PowerUpLevelInfo
    {
        /// <summary>
        /// Target level for this row of power-up parameters.
        /// </summary>
        public int level;       //<! 予定しているレベル
        public int rich_cost;   //<! 振り込む金額
    }

    /// <summary>
    /// パワーアップのレアリティによるパラメーター
    /// </summary>
    public class PowerUpRarelityInfo
    {
        /// <summary>
        /// Target rarity for this row of power-up parameters.
        /// </summary>
        public RECIPE_RARELITY rarelity; //<! 予定しているレアリティ
        public int rich_cost;            //<! 振り込む金額
        public int gain_exp;             //<! 振り込む経験値
    }

    /// <summary>
    /// パワーアップの枚数によるパラメーター
    /// </summary>
    public class PowerUpNumbersInfo
    {
        public int numbers;     //<! 合成するレシピの数
        /// <summary>
        /// Part of the held money to pay in, set by how many recipes are merged.
        /// </summary>
        public int rich_rate;   //<! 保有金額のどのくらいを振りこむか
    }

    /// <summary>
    /// パワーアップのジャンルによるパラメーター
    /// </summary>
    public class PowerUpGenreInfo
    {
        public RECIPE_GENRE base_genre; //<! 強化を受けるレシピのジャンル
        public RECIPE_GENRE add_genre;  //<! 合成するレシピのジャンル
        /// <summary>
        /// Bonus experience passed to the base recipe when the base genre and added genre match
        /// this pair.
        /// </summary>
        public int bonus_exp;           //<! 基礎となるレシピに振り込む量の継承 
    }

    /// <summary>
    /// パワーアップの確定パラメーター 
    /// </summary>
    public class PowerUpParam
    {
        public int base_id;
        /// <summary>
        /// Up to four recipes can be merged into the base; the array always holds four slots.
        /// </summary>
        public int[] add_ids = new int[4];
    }

    /// <summary>
    /// パワーアップの実行結果
    /// </summary>
    public class PowerUpResult
    {
        public POWERUP_RESULT result;   //<! 合成の実行結果 POWERUP_RESULT参照
        public int recipe_id;           //<! 合成の対象レシピID
        public int pre_level;           //<! 合成前のレベル
        public int now_level;           //<! 合成後のレベル
        public int now_exp;             //<! 合成後の経験値
        /// <summary>
        /// Experience needed to reach the next level, as returned with the result.
        /// </summary>
        public int next_exp;            //<! 次レベルに必要な経験値
    }
}
