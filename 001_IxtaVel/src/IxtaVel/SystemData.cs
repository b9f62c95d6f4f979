/*
 * Plain data classes that ReqGetSystemData fills: SystemData holds scalar settings plus nested
 * login bonus, shop level and action data, with each count stored beside the array it sizes.
 */
using UnityEngine;

namespace IxtaVel
{
    public class SystemData
    {
        /// <summary>
        /// Read as the 2-byte value right after the error code; every other scalar here is read as
        /// 4 bytes.
        /// </summary>
        public ushort ex_level_limit;
        public LoginBonusData login_bonus;    //ログインボーナス関連のデータ
        public ShopLevelData shop_level_data; //店舗レベルアップ必要GP
        public Restaurant.ActionCtrlData action_data; //営業アクション抽選データ
        public uint recipe_num_max;   //レシピ所持数
        public uint retry_ticket_cost;         //クエストリトライ回数増加に必要なチケット数
        public uint rapid_order_ticket_cost;   //クエスト受注を即時完了させるのに必要なチケット数
        public uint retry_jewel_cost;          //クエストリトライ回数増加に必要な宝石数
        public uint rapid_order_jewel_cost;    //クエスト受注を即時完了させるのに必要な宝石数
        public uint master_tap_interval;       //マスタの簡易タップを行うために必要なスクロール量
        public uint door_movable_flag;         // ドアの可動フラグ
        public uint enable_invite;             //招待状 使用可否
        public uint update_date_interval;      //午後の時間経過
        public uint remitting_permission_flag; //送金権限(0は不可、1は可)
        public uint idol_meal_normal_point;             // idol のファン度加算 ( 料理が特別に入ってないとき )
        public uint idol_meal_like_point;               // idol のファン度加算 ( like 料理が入ってるとき )
        public uint idol_meal_favorite_point;           // idol のファン度加算 ( favorite 料理が入ってるとき )
        public uint idol_meal_recommend_point;          // idol のファン度加算 ( recommend 料理が入ってるとき )
    }

    public class LoginBonusHistory
    {
        /// <summary>
        /// Set to true when decoded, and cleared only when the server sends 0 in the trailing
        /// visibility list.
        /// </summary>
        public bool visible;
        public uint history_id;
        public uint sheet_id;
        public uint start_grid;
        public uint end_grid;
        public uint next_history;
    }

    public class LoginBonusItem
    {
        public LOGIN_BONUS_TYPE bonus_type;
        public uint bonus_id;
        public uint bonus_num;
        public uint icon_id;
        /// <summary>
        /// Decoded from a fixed 120-byte UTF-8 field with trailing NULs removed.
        /// </summary>
        public string bonus_name;
    }

    public class LoginBonusGrid
    {
        public uint grid_number;
        public uint grid_tex_id;
        public uint item_num;
        public LoginBonusItem[] item;
    }

    public class LoginBonusSheet
    {
        public uint sheet_id;
        /// <summary>
        /// Stored only; the grid array length comes from grid_info_num.
        /// </summary>
        public uint grid_num;
        public uint sheet_tex_id;
        public uint grid_info_num;
        public LoginBonusGrid[] grid;
    }

    public class LoginBonusData
    {
        /// <summary>
        /// When decoded, each count equals the length of its array, and a count of 0 leaves the
        /// array null.
        /// </summary>
        public uint history_num;
        public LoginBonusHistory[] history;
        public uint sheet_num;
        public LoginBonusSheet[] sheet;
    }

    public class ShopLevelData
    {
        /// <summary>
        /// The length of both price and area, which pair by index.
        /// </summary>
        public uint num;
        public uint[] price;
        public uint[] area;
    }
}
