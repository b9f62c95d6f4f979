/*
 * Holds a player's theme cooking event points and one idol point per idol, sized by
 * ResNotifyRestaurantEvent.NUM_IDOL.
 */
namespace ThemeCooking
{
	/// <summary>
	/// テーマ料理のユーザーデータ
	/// </summary>
	public class ThemeCookingUserData
	{
		public uint			m_uEventPoint;																// イベントポイント
		public ushort[]		m_arusIdolPoints = new ushort[IxtaVel.ResNotifyRestaurantEvent.NUM_IDOL];	// アイドルポイント(アイドル順)
	}
}
