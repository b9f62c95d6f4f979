/*
 * Holds shared constants for the model code: resource paths, id bit masks, touch-field labels,
 * fade time and texture count, plus helpers that derive a fashion category and a model name from
 * ids.
 */
using System;
using UnityEngine;

namespace L2dDefinition
{
	/// <summary>
	/// 定数定義クラス
	/// </summary>
	public class Constants
	{
		// user_modeのモデル格納ベースディレクトリ
		public const string MODEL_DIR = "Live2d/Models/";
		// model_res_infoのファイル
		public const string MODEL_RES_INFO_FILE = "Live2d/Models/model_res_info.bin";
		public const uint CHARA_ID_MASK = 0xFFFF0000;
		public const uint FAHION_CATEGORY_MASK = 0xFF;
		public const uint FASHION_RANDOM_MASK = 0xFF000000;

		public static int GetRandomFashionCategory(int fashionId)
		{
			if ((fashionId & FASHION_RANDOM_MASK) != 0)
			{
				// The category is the top byte minus one, so 0x03000000 gives 2.
				return (int)((fashionId & FASHION_RANDOM_MASK) >> 24) - 1;
			}
			else
			{
				// A top byte of zero means no random category.
				return -1;
			}
		}

		// collider作成に使用する座標ラベル
		public static string[] TOUCH_FIELD_LABELS =
			{
				"D_REF.PT_HEAD",     // 頭
				"D_REF.PT_EYE",      // 目
				"D_REF.PT_MOUTH",    // 口
				"D_REF.PT_BODY",     // 胴体
				"D_REF.PT_ARM_L" ,   // 左腕
				"D_REF.PT_ARM_R"     // 右腕
			};
		// モデルのフェードイン/アウト時間
		public const float MODEL_FADE_SEC = 0.25f;
		// キャラIDからモデル名を生成する
		public static string GetModelName( int charaId )
		{
			// Pads to three digits: 7 gives "ch007", 1234 gives "ch1234".
			return String.Format("ch{0:d3}", charaId);
		}

		public const string DEFAULT_EXPRESSION_LABEL = "DEFAULT";
		public const int NUM_MODEL_TEXTURES = 3;
	}
}
