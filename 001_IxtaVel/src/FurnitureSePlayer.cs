using UnityEngine;

/// <summary>
/// Sits beside a furniture's Animation; animation events call PlaySe with a sound name.
/// </summary>
public class FurnitureSePlayer : MonoBehaviour
{
	/// <summary>Plays a sound by name; set by IsometricMap.SePlayer.</summary>
	public static System.Action<string> SePlayer { get; set; }

	public void PlaySe(string name)
	{
		if (SePlayer != null)
		{
			SePlayer(name);
		}
	}
}
