// Stand-in for EZ GUI's EZAnimation: only its enums (kind, easing and mode of an animation), with
// the values the game uses.
public abstract class EZAnimation
{
	public enum ANIM_TYPE
	{
		Scale
	}

	public enum EASING_TYPE
	{
		BackOut
	}

	public enum ANIM_MODE
	{
		FromTo
	}
}
