/*
 * Shows or hides every renderer under this object, inactive ones included, while the GameObject
 * itself stays active.
 */
using UnityEngine;

/// <summary>
/// 配膳台の料理の数の表示 (Map/FoodCounter). Visible で子の描画ごと出し入れする.
/// </summary>
public class FoodCounter : MonoBehaviour
{
	private bool m_visible = true;

	public bool Visible
	{
		get { return m_visible; }
		set {
			m_visible = value;
			// Passing true also reaches inactive children, so they keep the setting when they are
			// activated.
			foreach (Renderer r in GetComponentsInChildren<Renderer>(true)) {
				r.enabled = value;
			}
		}
	}
}
