/// <summary>
/// アイドルの定義
/// </summary>
public class IdolDefinition
{
	/// <summary>
	/// 会話の話者に使う, アイドル (1～) とプレイヤー (0) 以外の予約 ID
	/// </summary>
	public enum ReservedId
	{
		Exvoice = 100,	// 特別ボイス
		Pname = 101,	// プレイヤー名
	}
}
