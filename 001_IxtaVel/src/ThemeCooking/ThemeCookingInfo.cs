using UnityEngine;

namespace ThemeCooking
{
	/// <summary>
	/// テーマ料理の表示 (the HUD object RestaurantManager shows in the player's own shop).
	/// </summary>
	public class ThemeCookingInfo : MonoBehaviour
	{
		private uint m_uMaxPoint;

		public void SetMaxPoint(uint uMaxPoint)
		{
			m_uMaxPoint = uMaxPoint;
		}
	}
}
