/*
 * Shows or hides the shop-name band by hiding its sprites and texts rather than deactivating the
 * object.
 */
using UnityEngine;

/// <summary>
/// よそのお店を訪問中に出す店名の帯. GameObject.Find で探されるので, 隠す時も非アクティブにしない.
/// </summary>
public class VisitingShopInfo : MonoBehaviour
{
	[SerializeField]
	private SpriteText m_text;

	public void SetVisible(bool visible)
	{
		foreach (SpriteRoot sprite in GetComponentsInChildren<SpriteRoot>(true)) {
			sprite.Hide(!visible);
		}
		foreach (SpriteText text in GetComponentsInChildren<SpriteText>(true)) {
			text.Hide(!visible);
		}
	}

	public void SetText(string text)
	{
		if (m_text == null) {
			// Falls back to the first child text when none was assigned in the inspector.
			m_text = GetComponentInChildren<SpriteText>();
		}
		if (m_text != null) {
			m_text.Text = text;
		}
	}
}
