namespace Idol {
	/// <summary>
	/// 親密度で変わるアイドルの発言の場面. 値はサーバのマスタデータの数値
	/// </summary>
	public enum IDOL_TEXT_TYPE_BY_SUPPORT_POINT
	{
		Enter = 0,	// 来店
	}
}
