/*
 * Keeps a pop object Height units straight above a target GameObject. It is re-placed in
 * LateUpdate so it uses the target's position after this frame's movement, and Attach also places
 * it at once.
 */
using UnityEngine;

/// <summary>
/// キャラクターの頭上に出すポップの基底。付けたキャラクターの位置からHeightだけ上に付いていく。
/// </summary>
public class PopBase : MonoBehaviour
{
	private GameObject m_target;

	/// <summary>
	/// キャラクターからの高さ
	/// </summary>
	public float Height { get; set; }

	/// <summary>
	/// キャラクターに付ける
	/// </summary>
	public void Attach(GameObject target)
	{
		m_target = target;
		Follow();
	}

	/// <summary>
	/// 付けているキャラクター（いなければnull）
	/// </summary>
	public Character GetAttachCharacter()
	{
		// Unity's null check is also true for a destroyed target.
		if (m_target == null) {
			return null;
		}
		return m_target.GetComponent<Character>();
	}

	protected virtual void LateUpdate()
	{
		Follow();
	}

	private void Follow()
	{
		if (m_target == null) {
			return;
		}
		transform.position = m_target.transform.position + Vector3.up * Height;
	}
}
