using UnityEngine;

/// <summary>
/// シーンの SoundPlayer で鳴らす近道.
/// </summary>
public static class Sound
{
	/// <summary>
	/// SE を鳴らす. SoundPlayer が無ければ -1
	/// </summary>
	public static int PlaySe(string label, float fade = 0.0f)
	{
		GameObject go = GameObject.Find("SoundPlayer");
		SoundPlayer player = (go != null) ? go.GetComponent<SoundPlayer>() : null;
		if (player == null) {
			DebugUtil.LogWarning("Sound.PlaySe: SoundPlayer not found: " + label);
			return -1;
		}
		return player.PlaySe(label, fade);
	}
}
