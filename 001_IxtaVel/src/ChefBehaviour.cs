/*
 * Drives a chef character through a cooking cycle as a per-frame state machine. Cook sends the
 * chef running along a path (Running), and on arrival plays the cook motion for a timed period
 * with repeating sound effects (Cooking). The cycle moves on only after that period has passed and
 * EndCooking has been called; it then goes through the finishing motion (PostCooking) and a short
 * pause (Waiting) back to Idling, facing the rotation given to Cook. Dash is a separate move that
 * ends one unit short of the path's end. Each hand-off raises an event so the caller can chain the
 * next step, and all timing halts while RestaurantManager.IsPaused is set.
 */
using System;
using UnityEngine;


/**
 *  シェフの基本ビヘイビア
 */
public class ChefBehaviour : MonoBehaviour
{
	/// <summary>
	/// Events pass the chef that raised them, so one handler can serve several chefs.
	/// </summary>
	public delegate void Callback(ChefBehaviour chef);

    public event Callback OnCook;               // 調理シーン開始
    public event Callback OnHavingCooked;       // 調理完了・盛り付けシーン開始
    public event Callback OnAfterMotionEnd;     // 調理終了モーション完了
    public event Callback OnWaitingEnd;         // 格納台到着後待機終了
    public event Callback OnDashEnd;            // ダッシュ移動終了

	private delegate void StateHandler();
	private StateHandler m_stateHandler;

	private Character m_character;					// キャラクター
	/// <summary>
	/// Counts up as running time in Running, then down as the remaining cook or wait time in
	/// Cooking and Waiting.
	/// </summary>
	private float m_time;							// 時間計測
    /// <summary>
    /// Seconds until the next cooking sound effect.
    /// </summary>
    private float m_se_time;                        // 料理SE時間計測
    private float m_pop_time;                       // 表示残り時間

	private PathTracker m_tracker;					// 移動軌跡
	/// <summary>
	/// Facing applied on reaching the cooking spot and again when Waiting ends.
	/// </summary>
	private Quaternion m_rot;                       // 出発前後の向き
    /// <summary>
    /// Set by EndCooking; Cooking will not finish until this is true.
    /// </summary>
    private bool m_end_cooking;
    /// <summary>
    /// Used on arrival to look up the recipe's cook action and pick its sound.
    /// </summary>
    private int m_recipe_id;

    /// <summary>
    /// With the start wait followed by the repeat interval, the generic sound plays about 0.33 s,
    /// 1.0 s, 1.67 s and so on after arrival.
    /// </summary>
    private const float CookSEStartWait = 0.33333334f;      // 調理開始SE再生までの時間
    private const float CookSERepeatWait = 0.6666667f;      // 調理中SEの再生間隔時間
    /// <summary>
    /// Running time after which the sweat effect is created.
    /// </summary>
    private const float SweatTime = 0.01f;                  // 汗をかき始めるまでの時間

    private SoundPlayer sound;
    // ---------------
    // 外部制御メソッド

	// 調理移動（終了後自動的に調理モーション）
	public void Cook(int recipe_id, Vector3[] path, Quaternion rot)
	{
        m_recipe_id = recipe_id;
        m_tracker = new PathTracker(path, m_character.transform.forward);
		m_rot = rot;

        m_character.SetFace(Character.Face.Normal);
		m_character.PlayAnim(Character.Anim.Run);

		// Reset so Running can count elapsed time for the sweat effect.
		m_time = 0;

		m_stateHandler = new StateHandler(Running);
		// Each new cook needs a fresh EndCooking call.
		m_end_cooking = false;
	}

	// 調理終了
	public void EndCooking()
	{
        m_end_cooking = true;
	}

    // 笑顔
    public void Smile()
    {
        m_character.SetFace(Character.Face.Smile);
    }

	// ダッシュ移動
	public void Dash(Vector3[] path)
	{
        // A null or empty path means no movement, and OnDashEnd is raised at once.
        if (path == null || path.Length < 1)
        {
            m_stateHandler = new StateHandler(Idling);

            if (OnDashEnd != null)
                OnDashEnd(this);
            return;
        }

		// その場待機
		Vector3 dir = path[path.Length - 1] - transform.localPosition;
        float dist = dir.sqrMagnitude;

		// A single point or a target within 1 unit (squared 1) counts as already reached; the chef
		// only turns toward it, and only when the squared distance exceeds 0.1.
		if (path.Length == 1 || dist <= 1.0f)
		{
			m_character.SetFace(Character.Face.Normal);
			m_character.PlayAnim(Character.Anim.Stay);

			if (dist > 0.1f)
			{
				transform.localRotation = Quaternion.LookRotation(dir, Vector3.up);
			}

			m_stateHandler = new StateHandler(Idling);

			if (OnDashEnd != null)
				OnDashEnd(this);
			return;
		}

		m_tracker = new PathTracker(path, m_character.transform.forward);

		m_character.SetFace(Character.Face.Normal);
		m_character.PlayAnim(Character.Anim.Run);

		m_stateHandler = new StateHandler(Dashing);
	}

	// ふきだし
    public void PopText(string words)
    {
        m_character.PopText(words);

        m_pop_time = RestaurantWork.Instance.getNPCParamSimple(IxtaVel.NPC_PARAM_SIMPLE_KIND.NPSK_MESSAGE_DISPLAY_TIME);
    }

    // ---------------
    // private

	void Awake()
	{
		m_character = GetComponentInChildren<Character>();

        m_character.SetFace(Character.Face.Normal);
        m_character.PlayAnim(Character.Anim.Stay);

		m_stateHandler = new StateHandler(Idling);
	}

	// 初期化
	void Start()
	{
        // Every sound call below checks sound for null before playing.
        sound = GameObject.Find("SoundPlayer").GetComponent<SoundPlayer>();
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

	void OnDestroy()
	{
        // ふきだし表示中なら削除
		if (m_pop_time > 0)
		{
            m_character.DestroyPop();
		}
	}

	// アイドル、動いてない
	void Idling()
	{}

    // recipeIdからSE名を取得
    string GetCookingSeName(Restaurant.RECIPE_COOKACTION cookaction)
    {
        // Several actions share one sound; any action not listed here gets the cut sound.
        switch (cookaction)
        {
            case Restaurant.RECIPE_COOKACTION.COOKACTION_BURN:          //焼く
                return "SE_COOK_FIRE";
            case Restaurant.RECIPE_COOKACTION.COOKACTION_COOK_BOIL:     //煮る
            case Restaurant.RECIPE_COOKACTION.COOKACTION_BOIL:          //茹でる
            case Restaurant.RECIPE_COOKACTION.COOKACTION_BOIL_WATER:
                return "SE_COOK_NIRU";
            case Restaurant.RECIPE_COOKACTION.COOKACTION_FRY:           //揚げる
                return "SE_COOK_ABURA";
            case Restaurant.RECIPE_COOKACTION.COOKACTION_STEAM:         //蒸す
               return "SE_COOK_MUSU";
            case Restaurant.RECIPE_COOKACTION.COOKACTION_OVEN:
                return "SE_COOK_OBEN";
            case Restaurant.RECIPE_COOKACTION.COOKACTION_KNEAD:          //練る
            case Restaurant.RECIPE_COOKACTION.COOKACTION_MIX:            //混ぜる
            case Restaurant.RECIPE_COOKACTION.COOKACTION_PILE:           //盛る
            case Restaurant.RECIPE_COOKACTION.COOKACTION_GRASP:           //握る
                return "SE_COOK_KONERU";

            case Restaurant.RECIPE_COOKACTION.COOKACTION_POUR:           //入れる
                return "SE_COOK_LIQUID";
            default:
                return "SE_COOK_CUT";
        }
    }

	// 移動中
	void Running()
	{
		float move = m_character.WalkSpeed * RestaurantManager.DeltaTime;
		m_tracker.Move(move);

		transform.localPosition = m_tracker.Position;
		transform.localRotation = Quaternion.LookRotation(m_tracker.Direction, Vector3.up);

        // 調理場まで移動終了
		if (m_tracker.IsEnd == true)
		{
			// The effect exists only if running lasted at least SweatTime, so it is stopped only
			// in that case.
			if (m_time >= SweatTime)
			{
                CharacterEffectFactory.StopAndDestroyParticleEffect(m_character.gameObject, CharacterEffect.Type.Sweat);
			}

			transform.localRotation = m_rot;
			m_character.PlayAnim(Character.Anim.Cook);

            // Base cook time is 3 s in fever and 5 s otherwise, divided by the machine speed
            // ratio: e.g. a ratio of 1.25 turns 5 s into 4 s, and a ratio of 0 or below leaves the
            // base time unchanged.
            m_time = (RestaurantWork.Instance.IsFever == true ? 3.0f : 5.0f);

            // マシン改造による調理速度変更
            float ratio = 1.0f;
            if (RestaurantWork.Instance.IsTransforming == true)
            {
                ratio = UserData.GetTransCookSpeedRatio();
            }
            else
            {
                ratio = UserData.GetDefaultCookSpeedRatio();
            }
            // 遅い場合も考慮し、0には割らない
            if (0 < ratio)
            {
                m_time = m_time / ratio;
            }

			m_stateHandler = new StateHandler(Cooking);

            if (sound != null)
            {
                Restaurant.RecipeInfo info = RestaurantWork.Instance.GetRecipeInfo(m_recipe_id);
                // The recipe's cook action chooses this first sound; the generic sound follows on
                // the m_se_time schedule.
                string name = GetCookingSeName(info.cookaction);
                sound.PlaySe(name, 0);
            }
            m_se_time = CookSEStartWait;

			if (OnCook != null)
				OnCook(this);
		}
		else  // 移動の途中
		{
			if (m_time < SweatTime)
			{
				m_time += RestaurantManager.DeltaTime;
				// 0.01秒後に汗をかく
				if (m_time >= SweatTime)
				{
                    CharacterEffectFactory.CreateEffect(m_character.gameObject, CharacterEffect.Type.Sweat);
				}
			}
		}
	}

	// 調理（モーション）中
	void Cooking()
	{
        m_time -= RestaurantManager.DeltaTime;

        // Both the timer and EndCooking are required; if the timer runs out first, the chef keeps
        // cooking and the generic sound keeps repeating.
        if (m_time < 0 && m_end_cooking == true)
		{
			if (OnHavingCooked != null)
				OnHavingCooked(this);

			// 表情を変えて終了モーション
            //ここでタイミングを合わせて盛り付けSEを再生します
            m_character.SetFace(Character.Face.Smile);
            m_character.PlayAnim(Character.Anim.Happy);
            if (sound != null)
            {
                sound.PlaySe("SE_COOK_KAITEN", 0);
            }
            
            //盛り付け時の向きへ操作
            this.transform.localRotation = Quaternion.LookRotation(new Vector3(1, 0, 1), Vector3.up);
            // Delays the second finishing sound until 1.25 s into the finishing motion.
            m_se_time = 1.25f;
			m_stateHandler = new StateHandler(PostCooking);
		}
        else
        {
            m_se_time -= RestaurantManager.DeltaTime;

            if (m_se_time <= 0)
            {
                //汎用SE
                if (sound != null)
                {
                    sound.PlaySe("SE_COOK_HANYOU", 0);
                }

                // Adding the interval instead of setting it keeps the cadence even when a frame
                // overshoots zero.
                m_se_time += CookSERepeatWait;
            }
        }
	}

	// 調理（モーション）完了後
	void PostCooking()
	{
        //SEタイミング指定して再生
        if (m_se_time > 0)
        {
            // Plays once: after the count reaches zero the outer check stops any further
            // countdown.
            m_se_time -= RestaurantManager.DeltaTime;
            
            if(m_se_time <= 0)
            {
                if (sound != null)
                {
                    sound.PlaySe("SE_COOK_BANZAI", 0);
                }
            }
        }
        
        // アニメ終了かどうか
        if (!m_character.IsPlaying())
		{
            m_time = 0.1f;	// 格納台到着後の停止時間

			m_stateHandler = new StateHandler(Waiting);

			if (OnAfterMotionEnd != null)
				OnAfterMotionEnd(this);
		}
	}

	// 格納台到着後待機
	void Waiting()
	{
		m_time -= RestaurantManager.DeltaTime;
		if (m_time <= 0)
		{
            // 笑顔解除と元の向きに戻す
			transform.localRotation = m_rot;
            m_character.SetFace(Character.Face.Normal);
			transform.localRotation = m_rot;
            m_character.SetFace(Character.Face.Normal);

			m_stateHandler = new StateHandler(Idling);

			if (OnWaitingEnd != null)
				OnWaitingEnd(this);
		}
	}

	// ダッシュ移動中
	void Dashing()
	{
		float move = m_character.WalkSpeed * RestaurantManager.DeltaTime;
        m_tracker.Move(move);

        // Remaining distance is measured from the tracker's current point to the path's end.
        Vector3 rem = m_tracker.EndPosition - m_tracker.Position;
        float dist = rem.magnitude;

		// Above 1 unit the chef keeps following the path.
		if (dist > 1.0f)
		{
			transform.localPosition = m_tracker.Position;
			transform.localRotation = Quaternion.LookRotation(m_tracker.Direction, Vector3.up);
		}
		else
		{
            CharacterEffectFactory.DestroyEffect(this.gameObject, CharacterEffect.Type.Sweat);

            // The leftover vector becomes unit length, or the tracker's heading when it is zero,
            // so the chef stops exactly 1 unit short of the end point, facing it. E.g. 0.6 units
            // left along +x puts the chef at the end minus (1, 0, 0).
            if (dist <= 0)
            {
                rem = m_tracker.Direction;
            }
            else
            {
                rem /= dist;
            }

			transform.localPosition = m_tracker.EndPosition - rem;
			transform.localRotation = Quaternion.LookRotation(rem, Vector3.up);

            m_character.SetFace(Character.Face.Normal);
			m_character.PlayAnim(Character.Anim.Stay);

			m_stateHandler = new StateHandler(Idling);

			if (OnDashEnd != null)
				OnDashEnd(this);
		}
	}
}
