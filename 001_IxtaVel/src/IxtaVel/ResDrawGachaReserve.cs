namespace IxtaVel
{
	/// <summary>
	/// Holds the result of a reserved draw; dialog and url are raw bytes with no encoding given
	/// here.
	/// </summary>
	public class ResDrawGachaReserve
	{		
		public DRAW_GACHA_COST_TYPE type;// 価格帯
		public int item_id;// 抽選券アイテムID
		public int num;// 引いた回数
		public int gacha_id;// 選択した100回ガチャの情報
		public byte[] dialog;// カスタマーサポートダイアログ情報
		public byte[] url;// ガチャ確率表URL
	}
}
