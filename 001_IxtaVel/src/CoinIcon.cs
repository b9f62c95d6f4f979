/*
 * Remembers the chosen currency kind and plays the animation named after that enum member, so
 * every KIND needs an animation with the same name.
 */
using UnityEngine;

/// <summary>
/// 通貨アイコン。種類のアニメーションを再生して絵柄を切り替える。
/// </summary>
public class CoinIcon : PackedSprite
{
	public enum KIND
	{
		RICH,
		JEWEL,
		YELL_POINT,
		YELL_POINT_TEXT,
		KO,
	}

	private KIND m_kind = KIND.RICH;

	public KIND Kind
	{
		get { return m_kind; }
	}

	public void SetKind(KIND kind)
	{
		m_kind = kind;
		PlayAnim(kind.ToString());
	}
}
