using UnityEngine;

namespace Community
{
  /// <summary>
  /// プレイヤーのエリストデータ。
  /// </summary>
  public class PlayerIndex
  {
    public uint id;    // ID
    public string name;  // 名前

    /// <summary>
    /// Appearance part IDs used to draw the player's character.
    /// </summary>
    public ushort hair_id;
    public ushort head_id;
    public ushort body_id;
  };

  /// <summary>
  /// プレイヤーの情報。
  /// </summary>
  public class PlayerInfo
  {
    public uint id;    // ID
    public string name;   // 名前
    public string entryWords;   // 入室時の挨拶
    public string eatWords;   // 食事時の挨拶
    /// <summary>
    /// Stored as an unsigned integer; its unit and epoch are set by the data source.
    /// </summary>
    public uint time;  // アクセス日時
    public bool friend;  // フレンドかどうか
    public bool black;  // ブラックリストかどうか
    public PLAYER_STATUS status;  // プレイヤーのステータス
    public ushort hair_id;
    public ushort head_id;
    public ushort body_id;
  };
} // namespace Community
