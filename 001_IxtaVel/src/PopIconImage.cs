/*
 * Shows an overhead icon by playing the child PackedSprite animation named exactly as the TYPE
 * member.
 */
using UnityEngine;

/// <summary>
/// 頭上のアイコン（箱・ハート）。
/// </summary>
public class PopIconImage : PopBase
{
	public enum TYPE
	{
		BOX,
		HEART_SKINSHIP,
		HEART_PINK,
	}

	public void SetIcon(TYPE type)
	{
		PackedSprite sprite = GetComponentInChildren<PackedSprite>();
		if (sprite != null) {
			sprite.PlayAnim(type.ToString());
		}
	}
}
