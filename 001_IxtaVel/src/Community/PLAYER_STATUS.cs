namespace Community
{
  /// <summary>
  /// 自分から見た他のプレイヤーとの関係。
  /// </summary>
  public enum PLAYER_STATUS
  {
    NONE,           // 関係なし
    FRIEND,         // フレンド
    FRIEND_ENTRY,   // 自分が申請中
    FRIEND_PENDING, // 相手から申請されている
    BLACK,          // ブラックリスト
    APPLY,          // 申請できる (来店者)
    IN_FRIEND,      // 訪問中のお店 (フレンド)
    IN_FR_OUT,      // 訪問中のお店 (フレンド外)
  }
}
