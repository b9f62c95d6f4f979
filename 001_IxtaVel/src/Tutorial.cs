/*
 * Tracks which of two tutorial stages is running. It reads the number of finished stages from
 * RestaurantLocalSaveData and writes it back through UserData.Save each time a stage ends.
 */
using UnityEngine;

/// <summary>
/// チュートリアルの進み具合 (Tutorial オブジェクト). 進捗は終えた段階の数として
/// RestaurantLocalSaveData.m_tutorialProgress に保存する: 0 → 段階 1, 1 → 段階 2, 2 以上 → 終わり.
/// </summary>
public class Tutorial : MonoBehaviour
{
	private enum STEP
	{
		NONE,
		TUTORIAL1,
		TUTORIAL2,
		END,
	}

	private const int STEP_NUM = 2;

	private STEP m_step = STEP.NONE;
	private int m_finished;

	public bool IsTutorial1 { get { return m_step == STEP.TUTORIAL1; } }
	public bool IsTutorial2 { get { return m_step == STEP.TUTORIAL2; } }
	public bool IsEnd { get { return m_step == STEP.END; } }

	/// <summary>
	/// 保存した進捗を読む (まだどの段階にも入っていない状態になる)
	/// </summary>
	public void LoadStep()
	{
		RestaurantLocalSaveData data = RestaurantWork.Instance.LocalSaveData;
		// Saved values outside 0 to STEP_NUM are clamped; without local save data the tutorial
		// starts from the beginning.
		m_finished = (data != null) ? Mathf.Clamp(data.m_tutorialProgress, 0, STEP_NUM) : 0;
		m_step = STEP.NONE;
	}

	/// <summary>
	/// 始まっていなければ今の段階を始め, 始まっていればその段階を終えて次へ進む. 進めたら true
	/// </summary>
	public bool NextStep()
	{
		// Once the tutorial has ended, further calls change nothing.
		if (m_step == STEP.END) {
			return true;
		}
		// The first call after LoadStep only enters a stage; later calls finish the current stage,
		// count and save it, and then move on.
		if (m_step != STEP.NONE) {
			m_finished++;
			RestaurantLocalSaveData data = RestaurantWork.Instance.LocalSaveData;
			if (data != null) {
				data.m_tutorialProgress = m_finished;
				UserData.Save();
			}
		}
		// The next stage is the finished count plus one. For example, a saved progress of 1 makes
		// the first call enter TUTORIAL2, and the second call saves 2 and reaches END.
		m_step = (m_finished >= STEP_NUM) ? STEP.END : (STEP)(m_finished + 1);
		return true;
	}
}
