// Stand-in for EZ GUI's AnimParams: the settings of one animation element of a transition.
using UnityEngine;

public class AnimParams
{
	public EZAnimation.ANIM_TYPE type;
	public EZAnimation.ANIM_MODE mode;
	public EZAnimation.EASING_TYPE easing;
	public float delay;
	public float duration;
	public Vector3 vec;
	public Vector3 vec2;
	public Color color;
}
