/*
 * Calls customers in on a countdown. Restart builds a fresh CustomerQueue, starts running and arms
 * the timer. Once SetFloorMaster has also been called, Update counts the timer down by
 * RestaurantManager.DeltaTime, and the countdown freezes while the game is paused or customers are
 * blocked. At zero the timer is rearmed first, from the reputation interval or the stage manager's
 * adjustment of it when one exists. Only then are a vacant seat and a queued customer checked, so
 * a full floor skips that turn instead of retrying every frame.
 */
using UnityEngine;
using Restaurant;

/// <summary>
/// お客を間隔をあけて呼ぶ (CharacterGenerator オブジェクト). 次のお客は CustomerQueue が決め,
/// 空席があって客止めしていない時だけ FloorMaster.TakeCustomer で入店させる.
/// 間隔はお店の評判が良いほど短い (ステージのラッシュ中は Stage.Manager が決める).
/// </summary>
public class CharacterGenerator : MonoBehaviour
{
	// 評判 (Reputation) ごとの来店間隔 (秒)
	private static readonly float[] s_appearLatency = { 20.0f, 15.0f, 12.0f, 9.0f, 7.0f, 5.0f };

	private static CharacterGenerator s_instance;

	private FloorMaster m_master;
	private CustomerQueue m_queue;
	private bool m_running;
	private float m_timer;

	public static CharacterGenerator Instance
	{
		get { return s_instance; }
	}

	/// <summary>
	/// お店にアイドルがいるか
	/// </summary>
	public bool IsIdolStaying
	{
		get { return RestaurantWork.Instance.StayingIdolBit != 0u; }
	}

	void Awake()
	{
		s_instance = this;
	}

	void OnDestroy()
	{
		if (s_instance == this) {
			s_instance = null;
		}
	}

	public void SetFloorMaster(FloorMaster master)
	{
		m_master = master;
	}

	public void Stop()
	{
		m_running = false;
	}

	/// <summary>
	/// 来店待ち行列を作り直して呼び始める
	/// </summary>
	public void Restart()
	{
		m_queue = new CustomerQueue();
		m_running = true;
		m_timer = NextInterval();
	}

	/// <summary>
	/// 次のお客をすぐ呼ぶ
	/// </summary>
	public void HurryUp()
	{
		m_timer = 0.0f;
	}

	/// <summary>
	/// 次のお客を呼ぶまで少なくとも sec 秒待つ
	/// </summary>
	public void Defer(float sec)
	{
		// Defer only lengthens the wait: with 3 seconds left, Defer(10) sets 10 while Defer(2)
		// keeps 3.
		m_timer = Mathf.Max(m_timer, sec);
	}

	public void UpdateNextComingIdol()
	{
		if (m_queue != null) {
			m_queue.GetNextComingIdol();
		}
	}

	public void LeaveIdol(int idol_id)
	{
		if (m_queue != null) {
			m_queue.setIdolLeaveTime(idol_id, TimeUtil.GetNowTime());
		}
	}

	public void LeaveFriend(uint player_id)
	{
		if (m_queue != null) {
			m_queue.setFriendLeaveTime(player_id, TimeUtil.GetNowTime());
		}
	}

	/// <summary>
	/// 今の評判での来店間隔 (秒)
	/// </summary>
	public float GetAppearLatencyCurrent()
	{
		int level = (int)RestaurantWork.Instance.Reputation;
		// Reputation is clamped into the table, so a level of 7 uses the last entry, 5 seconds,
		// and a negative level uses the first entry, 20.
		return s_appearLatency[Mathf.Clamp(level, 0, s_appearLatency.Length - 1)];
	}

	private float NextInterval()
	{
		RestaurantManager manager = RestaurantManager.Instance;
		float latency = GetAppearLatencyCurrent();
		if (manager != null && manager.StageManager != null) {
			latency = manager.StageManager.GetNextCustomerInterval(latency);
		}
		return latency;
	}

	void Update()
	{
		RestaurantManager manager = RestaurantManager.Instance;
		if (!m_running || m_master == null || m_queue == null || manager == null) {
			return;
		}
		if (RestaurantManager.IsPaused || manager.CustomerBlocked) {
			return;
		}
		m_timer -= RestaurantManager.DeltaTime;
		if (m_timer > 0.0f) {
			return;
		}
		m_timer = NextInterval();
		if (!m_master.VacantSeatExists()) {
			return;
		}
		CustomerInfo info = m_queue.Next();
		if (info != null) {
			m_master.TakeCustomer(info);
		}
	}
}
