// Stand-in for EZ GUI's AutoSpriteBase: a sprite with named texture animations. PlayAnim records
// the animation asked for; nothing is animated.
using UnityEngine;

public abstract class AutoSpriteBase : SpriteRoot
{
	public TextureAnim[] textureAnimations = new TextureAnim[0];

	protected int m_animIndex = -1;
	protected string m_animName;

	public void PlayAnim(int index)
	{
		m_animIndex = index;
		m_animName = (textureAnimations != null && index >= 0 && index < textureAnimations.Length) ? textureAnimations[index].name : null;
	}

	public void PlayAnim(string name)
	{
		m_animName = name;
		m_animIndex = -1;
		if (textureAnimations != null) {
			for (int i = 0; i < textureAnimations.Length; ++i) {
				if (textureAnimations[i] != null && textureAnimations[i].name == name) {
					m_animIndex = i;
					break;
				}
			}
		}
	}
}
