using UnityEngine;

/// <summary>
/// 使える調理台の目印 (Map/CookerMarker). 表示の切り替えは RestaurantManager が renderer で行う.
/// </summary>
public class CookerMarker : MonoBehaviour
{
	private Restaurant.CookerInfo[] m_cookers = new Restaurant.CookerInfo[0];

	public void SetCookerInfo(Restaurant.CookerInfo[] cookers)
	{
		m_cookers = cookers ?? new Restaurant.CookerInfo[0];
	}
}
