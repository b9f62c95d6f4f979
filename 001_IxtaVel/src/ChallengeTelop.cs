using UnityEngine;

/// <summary>
/// The banner shown when a challenge starts (prefab UI/Prefabs/ChallengeTelop); each label is a
/// clip of its Animation. The banner removes itself once its clip has played.
/// </summary>
public class ChallengeTelop : MonoBehaviour
{
	public enum LABEL
	{
		ENTER,
	}

	private Animation m_anim;

	/// <summary>
	/// Plays the label's clip and gives the Animation playing it (null without one).
	/// </summary>
	public Animation Play(LABEL label)
	{
		Animation anim = GetComponent<Animation>();
		if (anim == null)
		{
			DebugUtil.LogError("ChallengeTelop: no Animation");
			return null;
		}
		anim.Play(label.ToString());
		m_anim = anim;
		return anim;
	}

	void Update()
	{
		if (m_anim != null && !m_anim.isPlaying)
		{
			Destroy(gameObject);
		}
	}
}
