/// <summary>
/// アイドル用フードカウンタ (RestaurantLocalSaveData.m_stored_idol_foods) の行.
/// 通常, 特別, 豪華, 店員の 4 行. バージョン 1 のセーブデータは特別の行だけ持つ
/// </summary>
public enum IdolStockCounter
{
	Special = 1,
	Count = 4,
}
