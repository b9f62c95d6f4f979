using UnityEngine;

namespace ThemeCooking
{
	/// <summary>
	/// テーマ料理の表示 (the HUD object RestaurantManager shows in the player's own shop): the
	/// event points shown (at most the event's maximum); its button opens the event's info view.
	/// </summary>
	public class ThemeCookingInfo : MonoBehaviour
	{
		[SerializeField] private UINumber m_eventPoint;	// 獲得イベントポイント

		private uint m_uMaxPoint;

		public void SetMaxPoint(uint uMaxPoint)
		{
			m_uMaxPoint = uMaxPoint;
		}

		void Update()
		{
			if (m_eventPoint != null)
			{
				m_eventPoint.SetUnsignedValue(System.Math.Min(UserData.GetThemeCookingEventPointForDisp(), m_uMaxPoint));
			}
		}

		// イベント情報
		void OnTappedInfo()
		{
			ThemeCookingManager.Instance.StartCoroutine(ThemeCookingManager.Instance.GetThemeCookingEventInfo());
		}
	}
}
