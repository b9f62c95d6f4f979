/*
 * Stores a width and height for a frame that stretches sideways; SetWidth only records the new
 * width.
 */
using UnityEngine;

/// <summary>
/// 横に伸縮する枠。高さはプレハブのまま、幅だけ変える。
/// </summary>
public class UIScalableWindow : MonoBehaviour
{
	public float width;
	public float height;

	public void SetWidth(float w)
	{
		width = w;
	}
}
