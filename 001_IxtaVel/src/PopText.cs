/*
 * Reads and writes a balloon's text through the first child SpriteText; without one, reads give an
 * empty string and writes are dropped.
 */
using UnityEngine;

/// <summary>
/// 頭上の吹き出しの文字。
/// </summary>
public class PopText : PopBase
{
	public string Text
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
}
