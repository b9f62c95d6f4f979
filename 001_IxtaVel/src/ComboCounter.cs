/*
 * Setting Value stores the count and writes it as text into the first SpriteText among the
 * children; when there is none, only the stored value changes.
 */
using UnityEngine;

/// <summary>
/// 連続で料理を食べた数のエフェクト (Effects/ComboCounter). Value を子の数字に出す.
/// </summary>
public class ComboCounter : MonoBehaviour
{
	private int m_value;

	public int Value
	{
		get { return m_value; }
		set {
			m_value = value;
			SpriteText text = GetComponentInChildren<SpriteText>();
			if (text != null) {
				text.Text = value.ToString();
			}
		}
	}
}
