/*
 * Holds one furniture item's master attributes: genre and category codes, footprint and placement
 * flags, display settings, unlock limits, purchase and exchange data, and per-target action
 * parameters. The fields are public and set from outside, and the members below only read them.
 * The genre check feeds the default floor and wall checks. The idol action lookup reuses the
 * general target lookup, so both share its bounds handling.
 */
using UnityEngine;

namespace Restaurant
{
    public class FurnitureInfo
    {
        public int id;
        public FURNITURE_GENRE genre;
        public byte sub_genre;                      // サブジャンル（ジャンルパラメータに含まれる）
        public int genre_param;
        public FURNITURE_CATEGORY category;
        public byte sub_category;                   // サブカテゴリ（カテゴリパラメータに含まれる）
        public int category_param;                  // 色等の付属情報
        public FURNITURE_BUSINESS_TYPE business;
        public int rich;
        public int m_point;                         //Mポイント
        public byte width;                          // 幅
        public byte depth;                          // 奥行
        public byte height;                         // 高さ
        public bool rotate;                         // 回転可能か
        public bool overlap;                        // 横に並べられるか
        public bool lug;                            // ラグを使った配置をするか
        public FURNITURE_HEIGHT_TYPE height_type;   // 高さ情報・・・壁埋め込み・窓・クーラーなど
        public FURNITURE_DISPLAY_TYPE display_type; // 表示設定・・・背後・結界より後ろに表示するか
        public byte shadow;                         // 影位置：1壁際　2家具置き場
        public int tex_id;
        public int model_id;
        public int ui_tex_id;
        public int limit_level;                     // 制限レベル
        public int limit_quest;                     // 制限クエスト
        public bool new_flg;                        // NEW表示インフラグ
        public int cart_size;                       // 購入時の容量
        public bool infinity;                       // 無限在庫
        /// <summary>
        /// Indexed by a FURNITURE_ACTION_TARGET value cast to int; GetActionParam and
        /// GetActionParam_Idol read it.
        /// </summary>
        public FURNITURE_ACTION_PARAM[] action_param;
        public FURNITURE_ACTION_KIND action_kind;   // アクションの種類
        public int action_target_id;                // 使用できる料理
        public int heroine_motion_num;              // ヒロインモーション数
        public int[] heroine_motion_id;             // ヒロインモーションID
        public FURNITURE_EXCHANGE_TYPE exchange_type;   // 交換券の種類
        public int exchange_rate;                   // 交換券レート
        public int idol_element;
        public uint open_time;                      // 実装日
        public uint get_time;                       // 所持日
        public int[] m_arnSupportParams;

        // 家具ジャンルが基本か
        public bool IsBasicGenre
        {
            get
            {
                return genre == FURNITURE_GENRE.GENRE_BASE;
            }
        }

        // 家具ジャンル・カテゴリが初期フロア
        public bool IsDefaultFloor
        {
            get
            {
                // For a non-floor item this reports through DebugUtil.LogWarning and answers false
                // whatever the genre, so callers should check the category first.
                if (this.category != FURNITURE_CATEGORY.CATEGORY_FLOOR)
                {
                    DebugUtil.LogWarning("category != CATEGORY_FLOOR");
                    return false;
                }
                return IsBasicGenre;
            }
        }

        // 家具ジャンル・カテゴリが初期壁
        public bool IsDefaultWall
        {
            get
            {
                // Same guard as IsDefaultFloor, applied to walls.
                if (this.category != FURNITURE_CATEGORY.CATEGORY_WALL)
                {
                    DebugUtil.LogWarning("category != CATEGORY_WALL");
                    return false;
                }
                return IsBasicGenre;
            }
        }

        public FURNITURE_ACTION_PARAM GetActionParam(FURNITURE_ACTION_TARGET target)
        {
            // A missing array, or a target past its end, gives PARAM_NONE rather than an
            // exception. For example, with three entries, a target whose value is 3 falls back to
            // PARAM_NONE.
            if (this.action_param == null || this.action_param.Length <= (int)target)
            {
                return FURNITURE_ACTION_PARAM.PARAM_NONE;
            }
            return this.action_param[(int)target];
        }

        public FURNITURE_ACTION_PARAM GetActionParam_Idol(int idol_id)
        {
            // Idol entries sit after TARGET_IDLE in the same array, offset by idol_id, so
            // that enum value must stay the first idol slot.
            return this.GetActionParam(FURNITURE_ACTION_TARGET.TARGET_IDLE + idol_id);
        }

        public bool IsIdolGoods(int idol_id)
        {
            // idol_element is read as a bit mask with idol 1 at bit 0, and the shift binds before
            // the AND. For idol_element 5 (binary 101), idol 3 tests 1 << 2 = 4 and is true, while
            // idol 2 tests 2 and is false.
            return ((int)this.idol_element & 1 << idol_id - 1) != 0;
        }

        public int BasisCartSize
        {
            get
            {
                // Fixed at 30 for every item, separate from the per-item cart_size field.
                return 30;
            }
        }
    }
}
