namespace Composition
{
    /// <summary>
    /// 合成 (パワーアップ) の結果
    /// </summary>
    public enum POWERUP_RESULT
    {
        FAILED,     // 失敗
        SUCCESS,    // 成功
        SO_GOOD,    // 豪華成功
    }
}
