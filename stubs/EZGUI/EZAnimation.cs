// Stand-in for EZ GUI's EZAnimation: only its enums (kind, easing and mode of an animation).
public abstract class EZAnimation
{
	public enum ANIM_TYPE
	{
		AnimClip,
		FadeSprite,
		FadeMaterial,
		FadeText,
		Translate,
		PunchPosition,
		Crash,
		SmoothCrash,
		Shake,
		Scale,
		PunchScale,
		Rotate,
		PunchRotation,
		ShakeRotation,
		RotateAround,
		FadeAudio,
		TuneAudio,
		TranslateScreen,
		RotateEuler
	}

	public enum EASING_TYPE
	{
		Default = -1,
		Linear,
		QuadraticIn,
		QuadraticOut,
		QuadraticInOut,
		QuadraticOutIn,
		CubicIn,
		CubicOut,
		CubicInOut,
		CubicOutIn,
		QuarticIn,
		QuarticOut,
		QuarticInOut,
		QuarticOutIn,
		QuinticIn,
		QuinticOut,
		QuinticInOut,
		QuinticOutIn,
		SinusoidalIn,
		SinusoidalOut,
		SinusoidalInOut,
		SinusoidalOutIn,
		ExponentialIn,
		ExponentialOut,
		ExponentialInOut,
		ExponentialOutIn,
		CircularIn,
		CircularOut,
		CircularInOut,
		CircularOutIn,
		Spring,
		BounceIn,
		BounceOut,
		BounceInOut,
		BounceOutIn,
		BackIn,
		BackOut,
		BackInOut,
		BackOutIn
	}

	public enum ANIM_MODE
	{
		FromTo,
		To,
		By
	}
}
