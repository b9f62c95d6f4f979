/*
 * Sets a child UINumber to the points, then a coroutine raises Height by move_distance over
 * move_time, waits wait_time seconds and destroys the pop; PopBase's LateUpdate turns each Height
 * change into movement.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// テーマ料理イベントで得たポイントのポップ。数字を出して上へ動かし、待ってから消える。
/// </summary>
public class PopGainThemeCookingEventPoint : PopBase
{
	/// <summary>
	/// 表示開始
	/// </summary>
	/// <param name="point">得たポイント</param>
	/// <param name="move_distance">上へ動く距離</param>
	/// <param name="wait_time">動いたあと待つ秒数</param>
	/// <param name="move_time">動く秒数</param>
	public void Pop(uint point, float move_distance, float wait_time, float move_time)
	{
		UINumber num = GetComponentInChildren<UINumber>();
		if (num != null) {
			num.SetUnsignedValue(point);
		}
		StartCoroutine(Run(move_distance, wait_time, move_time));
	}

	private IEnumerator Run(float move_distance, float wait_time, float move_time)
	{
		float base_height = Height;
		float t = 0f;
		while (t < move_time) {
			t += Time.deltaTime;
			// Clamp01 caps the last frame's overshoot, e.g. t = 1.1 s of a 1 s move still adds
			// exactly move_distance.
			Height = base_height + move_distance * Mathf.Clamp01(t / move_time);
			yield return null;
		}
		yield return new WaitForSeconds(wait_time);
		Destroy(gameObject);
	}
}
