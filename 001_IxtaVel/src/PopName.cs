/*
 * Name tag over a character: text and colour go to the first child SpriteText and the side icon to
 * the first child PackedSprite, each change dropped when that child is missing.
 */
using UnityEngine;

/// <summary>
/// 頭上の名札（名前と、フレンド・ボスのアイコン）。
/// </summary>
public class PopName : PopBase
{
	public enum ICON_TYPE
	{
		NONE,
		FRIEND,
		BOSS,
	}

	private ICON_TYPE m_iconType = ICON_TYPE.NONE;

	/// <summary>
	/// 名札を見せるか
	/// </summary>
	public bool Visibility
	{
		// Toggles the whole object, so a hidden tag also stops following its target in LateUpdate.
		get { return gameObject.activeSelf; }
		set { gameObject.SetActive(value); }
	}

	public string Name
	{
		get
		{
			SpriteText text = GetComponentInChildren<SpriteText>();
			return text != null ? text.Text : string.Empty;
		}
		set
		{
			SpriteText text = GetComponentInChildren<SpriteText>();
			if (text != null) {
				text.Text = value;
			}
		}
	}

	public Color Color
	{
		set
		{
			SpriteText text = GetComponentInChildren<SpriteText>();
			if (text != null) {
				text.SetColor(value);
			}
		}
	}

	/// <summary>
	/// 名前の横のアイコン（NONEで出さない）
	/// </summary>
	public ICON_TYPE IconType
	{
		get { return m_iconType; }
		set
		{
			m_iconType = value;
			// The icon object is hidden for NONE; otherwise the animation named after the enum
			// member plays.
			PackedSprite icon = GetComponentInChildren<PackedSprite>();
			if (icon != null) {
				icon.gameObject.SetActive(value != ICON_TYPE.NONE);
				if (value != ICON_TYPE.NONE) {
					icon.PlayAnim(value.ToString());
				}
			}
		}
	}
}
