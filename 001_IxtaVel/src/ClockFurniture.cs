using System;
using UnityEngine;

/// <summary>
/// A furniture whose clips "hour" and "minute" are its clock hands: they are held at the
/// device's time.
/// </summary>
public class ClockFurniture : MonoBehaviour
{
	private const string HourClipName = "hour";
	private const string MinuteClipName = "minute";

	private new Animation animation;

	/// <summary>
	/// Adds the clock to the animation's object when it has both hand clips.
	/// </summary>
	public static void AddComponent(Animation animation)
	{
		if (animation[HourClipName] == null || animation[MinuteClipName] == null)
		{
			return;
		}
		var clock = animation.gameObject.AddComponent<ClockFurniture>();
		clock.animation = animation;
	}

	private void Update()
	{
		var now = DateTime.Now;
		SetHand(HourClipName, ((now.Hour % 12) * 60 + now.Minute) / (12.0f * 60.0f));
		SetHand(MinuteClipName, (now.Minute * 60 + now.Second) / 3600.0f);
		animation.Sample();
	}

	private void SetHand(string name, float normalizedTime)
	{
		var state = animation[name];
		state.enabled = true;
		state.weight = 1.0f;
		state.normalizedTime = normalizedTime;
	}

	/// <summary>
	/// Sent by ModelFurniture.ResetAnimation: the hands keep showing the time.
	/// </summary>
	private void ResetAnimation()
	{
		Update();
	}
}
