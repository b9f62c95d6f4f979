/*
 * Runs a chef's wander cycle as a per-frame state machine. WaitLoading holds until the child
 * Character is ready; WalkPath follows a path and then waits 5 seconds, and Wait waits 5 seconds
 * in place. Each wait ends by raising OnMoveEnd and parking the chef in Idling until the next
 * call. The first OnMoveEnd comes right after loading because that wait starts at zero, so a
 * listener can start the first walk from it.
 */
using UnityEngine;


/**
 *  シェフのランダム巡回ビヘイビア
 */
public class ChefRandomWalkBehaviour : MonoBehaviour
{
	public delegate void Callback(ChefRandomWalkBehaviour chef);

    public event Callback OnMoveEnd;            // 移動完了

	private delegate void StateHandler();
	private StateHandler m_stateHandler;

	private Character m_character;					// キャラクター
	private float m_time;							// 時間計測
	private float m_pop_time;						// 表示残り時間

	private PathTracker m_tracker;					// 移動軌跡
	private Vector3 m_last_dir;                     // 移動終了時の方向

    /// <summary>
    /// Length of each wait after a walk or a Wait call.
    /// </summary>
    private readonly float m_waitTime = 5;

	// 待機
	public void Wait()
	{
        m_character.SetFace(Character.Face.Normal);
        m_character.PlayAnim(Character.Anim.Stay);

		m_time = m_waitTime;

		m_stateHandler = new StateHandler(Waiting);
	}

	// 経由点移動
	public void WalkPath(Vector3[] path, Vector3 last_dir)
	{
		m_tracker = new PathTracker(path, m_character.transform.forward);
		m_last_dir = last_dir;

		// The walk starts at the tracker's start point, not at the chef's current spot.
		transform.localPosition = m_tracker.StartPosition;
        m_character.SetFace(Character.Face.Normal);
		m_character.PlayAnim(Character.Anim.Walk);

		m_stateHandler = new StateHandler(Walking);
	}

	// ふきだし
    public void PopText(string words)
    {
        m_character.PopText(words);

        m_pop_time = RestaurantWork.Instance.getNPCParamSimple(IxtaVel.NPC_PARAM_SIMPLE_KIND.NPSK_MESSAGE_DISPLAY_TIME);
    }

	void Awake()
	{
		m_character = GetComponentInChildren<Character>();

		// キャラ作るまで待つ
		m_stateHandler = new StateHandler(WaitLoading);
	}
	// 初期化
	void Start()
	{
	}

	// 更新
	void Update()
	{
        //ポーズなら時間処理を実行しない
        if (RestaurantManager.IsPaused)
        {
            return;
        }

		// ステート処理
		if (m_stateHandler != null)
			m_stateHandler();

		// ふきだし表示
		if (m_pop_time > 0)
		{
			m_pop_time -= RestaurantManager.DeltaTime;
			if (m_pop_time <= 0)
			{
                m_character.DestroyPop();
			}
		}
	}

	/// <summary>
	/// Removes a balloon still on screen when the chef is destroyed.
	/// </summary>
	void OnDestroy()
	{
		// ふきだし表示中なら削除
		if (m_pop_time > 0)
		{
            m_character.DestroyPop();
		}
	}

	// キャラクター生成待ち
	void WaitLoading()
	{
		// まださい
        if (!m_character.IsReady())
            return;
		
		m_character.SetFace(Character.Face.Normal);
        m_character.PlayAnim(Character.Anim.Stay);

		// A zero wait makes the next Update raise OnMoveEnd right away.
		m_time = 0;

		m_stateHandler = new StateHandler(Waiting);
	}

	// アイドル、動いてない
	void Idling()
	{}

	// 歩き中
	void Walking()
	{
		float move = m_character.WalkSpeed * RestaurantManager.DeltaTime;
		m_tracker.Move(move);

		transform.localPosition = m_tracker.Position;
		transform.localRotation = Quaternion.LookRotation(m_tracker.Direction, Vector3.up);

		// 経由点移動終了
		if (m_tracker.IsEnd == true)
		{
            // On arrival the chef turns to last_dir and waits 5 s before OnMoveEnd.
            m_time = m_waitTime;

			transform.localRotation = Quaternion.LookRotation(m_last_dir, Vector3.up);
			m_character.PlayAnim(Character.Anim.Stay);

			m_stateHandler = new StateHandler(Waiting);
		}
	}

	// 待機中
	void Waiting()
	{
		m_time -= RestaurantManager.DeltaTime;
		if (m_time <= 0)
		{
			// Idling does nothing, so the chef stays put until WalkPath or Wait is called.
			m_stateHandler = new StateHandler(Idling);

			if (OnMoveEnd != null)
				OnMoveEnd(this);
		}
	}
}
