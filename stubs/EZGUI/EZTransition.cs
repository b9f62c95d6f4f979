// Stand-in for EZ GUI's EZTransition: a named list of animation elements that a panel plays when
// it is brought in or dismissed. The elements are kept; nothing is animated.
using System.Collections.Generic;

public class EZTransition
{
	public string name;
	public AnimParams[] animParams;

	public EZTransition(string name)
	{
		this.name = name;
		animParams = new AnimParams[] { new AnimParams() };
	}

	public AnimParams AddElement(EZAnimation.ANIM_TYPE type)
	{
		List<AnimParams> list = new List<AnimParams>(animParams);
		AnimParams p = new AnimParams();
		p.type = type;
		list.Add(p);
		animParams = list.ToArray();
		return p;
	}
}
