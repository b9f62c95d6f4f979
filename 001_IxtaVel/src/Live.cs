/// <summary>
/// ライブ (アイドルグッズ)
/// </summary>
public class Live
{
	/// <summary>
	/// RestaurantWork.GetRarity の種類. アイドルグッズは家具なので家具 (2) の表と同じ
	/// </summary>
	public enum TYPE
	{
		IDOL_GOODS = 2,
	}
}
