/*
 * Holds a gauge ratio in Rate that a coroutine eases from before to after once before_time has
 * passed; it then holds for after_time and destroys the pop. This class only computes Rate for
 * other code to read.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// テーマ料理でアイドルの得たポイントのポップ。ゲージを前の値から後の値へ動かし、待ってから消える。
/// </summary>
public class PopGainThemeCookingIdolPoint : PopBase
{
	private float m_rate;	// ゲージの割合（0～1）

	public float Rate
	{
		get { return m_rate; }
	}

	/// <summary>
	/// 表示開始
	/// </summary>
	/// <param name="before">動く前のゲージの割合</param>
	/// <param name="after">動いた後のゲージの割合</param>
	/// <param name="before_time">動き出すまでの秒数</param>
	/// <param name="moving_time">動く秒数</param>
	/// <param name="after_time">動いたあと消えるまでの秒数</param>
	public void Pop(float before, float after, float before_time, float moving_time, float after_time)
	{
		// Set at once so Rate reads before during the initial wait.
		m_rate = before;
		StartCoroutine(Run(before, after, before_time, moving_time, after_time));
	}

	private IEnumerator Run(float before, float after, float before_time, float moving_time, float after_time)
	{
		yield return new WaitForSeconds(before_time);
		float t = 0f;
		while (t < moving_time) {
			t += Time.deltaTime;
			// Example: before 0.2, after 0.8, halfway through moving_time gives 0.5.
			m_rate = Mathf.Lerp(before, after, Mathf.Clamp01(t / moving_time));
			yield return null;
		}
		// Also covers moving_time 0, where the loop never runs.
		m_rate = after;
		yield return new WaitForSeconds(after_time);
		Destroy(gameObject);
	}
}
