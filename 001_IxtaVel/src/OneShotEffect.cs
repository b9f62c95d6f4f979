/*
 * Destroys its GameObject on the first frame in which the legacy animation is not playing and no
 * child particle system is alive.
 */
using UnityEngine;

/// <summary>
/// 付けたエフェクトを, アニメーションとパーティクルが止まったら消す.
/// </summary>
public class OneShotEffect : MonoBehaviour
{
	void Update()
	{
		if (animation != null && animation.isPlaying) {
			return;
		}
		foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>()) {
			if (ps.IsAlive()) {
				return;
			}
		}
		Destroy(gameObject);
	}
}
