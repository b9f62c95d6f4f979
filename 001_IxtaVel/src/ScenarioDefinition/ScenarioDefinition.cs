/*
 * Collects shared scenario definitions. RefObj boxes any value in a mutable holder, so everyone
 * holding the same instance sees each other's assignments. Constants supplies resource path
 * prefixes, the binary file extensions and the name-label colours.
 */
using UnityEngine;

namespace ScenarioDefinition
{
   /// 参照渡し用の値
   public class RefObj
   {
      private object obj;

      /// <summary>
      /// Starts empty, so Value reads null until it is assigned.
      /// </summary>
      public RefObj()
      {
         obj = null;
      }

      public RefObj(object value)
      {
         obj = value;
      }

      public object Value
      {
         get
         {
            return obj;
         }
         set
         {
            obj = value;
         }
      }
   };

   /// <summary>
   /// Holds only constants and static properties, so it keeps no state.
   /// </summary>
   public class Constants
   {
      // プレハブのパス
      public const string PREFAB_PATH = "Scenario/Prefabs/";

      // リップ用のデータパス
      public const string LIP_DATA_PATH = "Scenario/Lip/";

      // リソースデータのパス
      public const string SCENARIO_RESOURCE_PATH = "Scenario/Bin/";

      // シナリオのプログラムデータの拡張子
      public const string SCENARIO_PROGRAM_EXT = ".scrprgbin";

      // シナリオのテキストデータの拡張子
      public const string SCENARIO_TEXT_EXT = ".scrtxtbin";

      /// <summary>
      /// Each colour property builds a new Color on every read. Channels are written as 0–255
      /// values divided by 255.0f to fit Unity's 0–1 range, and alpha is always 1.
      /// </summary>
      public static Color TEXT_COLOR_NAME_LABEL_WHITE
      {
         get{
            return new Color(1, 1, 1, 1);
         }
      }
      public static Color TEXT_COLOR_NAME_LABEL_BLACK
      {
         get{
            return new Color(0, 0, 0, 1);
         }
      }
      public static Color TEXT_COLOR_NAME_LABEL_BLUE
      {
         get{
            return new Color(50/255.0f, 60/255.0f, 1, 1);
         }
      }
      public static Color TEXT_COLOR_NAME_LABEL_PINK
      {
         get{
            return new Color(250/255.0f, 75/255.0f, 120/255.0f, 1);
         }
      }
      public static Color TEXT_COLOR_NAME_LABEL_YELLOW
      {
         get{
            return new Color(245/255.0f, 130/255.0f, 0, 1);
         }
      }
      public static Color TEXT_COLOR_NAME_LABEL_BROWN
      {
         get{
            return new Color(70/255.0f, 40/255.0f, 30/255.0f, 1);
         }
      }
   };




}
