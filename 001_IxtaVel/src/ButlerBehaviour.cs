/*
 * Drives one butler character as a per-frame state machine. Update runs whichever state method
 * m_stateHandler holds, then counts down the speech-balloon timer and a single delayed callback,
 * all on RestaurantManager.DeltaTime and all frozen while RestaurantManager.IsPaused is set. Awake
 * starts in WaitLoading until the child Character is ready, and outside code then switches states
 * through Stay, Pose, WalkPath and Move. Idling and Walking compare squared distances to the
 * heroine and other-butler objects each frame and raise events that outside listeners can answer
 * with those public methods.
 */
using System.Collections.Generic;
using UnityEngine;


/**
 *  執事の基本ビヘイビア
 */
public class ButlerBehaviour : MonoBehaviour
{
    /// <summary>
    /// Every event passes the butler that raised it, so one handler can serve several butlers.
    /// </summary>
    public delegate void Callback(ButlerBehaviour butler);

    public event Callback OnReady;              // 初期化完了
    public event Callback OnStay;               // その場で脚踏み開始
    public event Callback OnStayEnd;            // その場で脚踏み終
    public event Callback OnApproach;           // ヒロインが近づいている
    public event Callback OnCollide;            // ヒロインと接触
    public event Callback OnCollide2;           // 執事同士が接触
    public event Callback OnSilent;             // 静かにしてるべき(アイドルの前への移動とか)

    /// <summary>
    /// Pending one-shot callback; Update invokes it once m_later_time reaches zero, and while it is
    /// non-null OnSilent is held back.
    /// </summary>
    public Callback m_later_call;               // 遅延呼び出し

    private float m_time;                       // 時間計測
    /// <summary>
    /// Seconds left on the speech balloon; a value above zero means a balloon is shown.
    /// </summary>
    private float m_pop_time;
    private float m_later_time;

    /// <summary>
    /// The first idle after loading lasts 10 seconds; later idle periods use m_waittime, 5 seconds.
    /// </summary>
    private readonly float m_startwaittime = 10;
    private readonly float m_waittime = 5;

    private int m_last_talk_time;

    // 移動軌跡
    private PathTracker m_tracker;
    private Vector3 m_last_dir;                 // 移動終了時の方向

    private delegate void StateHandler();
    /// <summary>
    /// Current state method, replaced by each state change and run once per unpaused Update.
    /// </summary>
    private StateHandler m_stateHandler;

    private Character m_character;              // キャラクター

    private GameObject m_lookat;                // 見る先

    private GameObject m_heroine_obj;           // ヒロインのすれ違い判定用オブジェクト
    private GameObject m_other_butler_obj;      // 他の執事のすれ違い判定用オブジェクト

    public GameObject HeroineObj { get { return m_heroine_obj; } }
    public GameObject OtherButlerObj { get { return m_other_butler_obj; } }

    // 移動軌跡
    public PathTracker PathTracker { get { return m_tracker; } }

    // 箱の中での座標
    public Vector3 Pos { get { return transform.localPosition; } }

    public bool IsIdol { get { return m_character.IsIdol(); } }


    // その場待機
    public void Stay()
    {
        m_character.SetFace(Character.Face.Normal);
        m_character.PlayAnim(Character.Anim.Stay);

        // Idling counts this down and raises OnStayEnd when it reaches zero.
        m_time = m_waittime;

        m_stateHandler = new StateHandler(Idling);
    }

    // ポーズ: モーションの長さだけ待ってから待機に戻る
    public void Pose()
    {
        m_character.PlayAnim(Character.Anim.Pose);
        // The pose lasts exactly one play of the clip, e.g. a 2.4 s clip keeps the butler in
        // Posing for 2.4 s before it returns to Idling.
        m_time = m_character.GetAnimationClip(Character.Anim.Pose).length;

        m_stateHandler = new StateHandler(Posing);
    }

    // 経由点移動
    public void WalkPath(Vector3[] path, Vector3 last_dir)
    {
        m_tracker = new PathTracker(path, m_character.transform.forward);
        m_last_dir = last_dir;

        // The butler jumps to the tracker's start point rather than walking there from where it
        // stands.
        transform.localPosition = m_tracker.StartPosition;
        m_character.PlayAnim(Character.Anim.Walk);

        m_stateHandler = new StateHandler(Walking);
    }

    // 経由点移動2
    public void Move(Vector3[] path)
    {
        List<Vector3> list = new List<Vector3>(path);
        // Unlike WalkPath, the current position is prepended so the walk starts where the butler
        // stands, with no jump.
        list.Insert(0, transform.localPosition);
        m_tracker = new PathTracker(list, m_character.transform.forward);

        m_character.PlayAnim(Character.Anim.Walk);

        // Clears the gaze target so Idling will not turn toward it after arrival.
        m_lookat = null;

        m_stateHandler = new StateHandler(Moving);
    }

    // ヒロインの確認用オブジェクト設定
    public void SetHeroineObj(GameObject obj)
    {
        m_heroine_obj = obj;
    }

    // 別の執事の確認用オブジェクト設定
    public void SetOtherButlerObj(GameObject obj)
    {
        m_other_butler_obj = obj;
    }

    // 目線を向ける先を指定
    public void LookAt(GameObject obj)
    {
        m_lookat = obj;
    }

    // 遅延呼び出し設定
    public void SetLaterCall(Callback later_call, float later_time)
    {
        // Replaces any call still pending; one delayed call is kept at a time.
        m_later_call = later_call;
        m_later_time = later_time;
    }

    // ふきだし
    public void PopTextWithFace(string words, Character.Face face)
    {
        m_character.PopText(words);
        m_character.SetFace(face);

        // Update counts this down and removes the balloon when it reaches zero.
        m_pop_time = RestaurantWork.Instance.getNPCParamSimple(IxtaVel.NPC_PARAM_SIMPLE_KIND.NPSK_MESSAGE_DISPLAY_TIME);
    }

    void Awake()
    {
        m_character = GetComponentInChildren<Character>();

        m_pop_time = 0;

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
            // Returning here freezes the state, balloon and delayed-call timers together for the
            // pause.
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
        else if (OnSilent != null && m_later_call == null)
        {
            // Raised on every frame in which no balloon is showing and no delayed call is pending,
            // not just once.
            OnSilent(this);
        }

        // 遅延呼び出し
        if (m_later_call != null)
        {
            m_later_time -= RestaurantManager.DeltaTime;
            if (m_later_time <= 0)
            {
                // Cleared after the call so each delayed call fires once.
                m_later_call(this);
                m_later_call = null;
            }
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

        // The first idle period uses the longer start wait before OnStayEnd fires.
        m_time = m_startwaittime;

        m_stateHandler = new StateHandler(Idling);

        // Idol butlers skip OnReady and get OnStayEnd at once instead.
        if (IsIdol == true)
        {
            OnStayEnd(this);
        }
        else
        {
            if (OnReady != null)
                OnReady(this);
        }

    }

    // アイドル、動いてない
    void Idling()
    {
        //視線を執事さんに向ける
        if (m_lookat != null)
        {
            Vector3 dir = m_lookat.transform.localPosition - transform.localPosition;

            // A squared length of 0.1 is about 0.32 units; closer targets are ignored so
            // LookRotation never gets a near-zero vector.
            if (dir.sqrMagnitude > 0.1f)
            {
                transform.localRotation = Quaternion.LookRotation(dir, Vector3.up);
            }
        }


        m_time -= RestaurantManager.DeltaTime;
        if (m_time <= 0)
        {
            // When the wait ends the gaze target is dropped and the timer restarts at 5 seconds,
            // so OnStayEnd repeats every 5 seconds for as long as the butler idles.
            m_lookat = null;

            m_character.SetFace(Character.Face.Normal);
            m_time = m_waittime;

            if (OnStayEnd != null)
                OnStayEnd(this);
        }

        // The other-butler check runs only when the heroine check did not report contact.
        if (!CheckHeroineApproaching())
        {
            CheckOtherButlerApproaching();
        }
    }

    // 歩き中
    void Walking()
    {
        // This frame's distance is speed times frame time; the tracker's Position and Direction
        // then drive the transform.
        float move = m_character.WalkSpeed * RestaurantManager.DeltaTime;
        m_tracker.Move(move);

        transform.localPosition = m_tracker.Position;
        transform.localRotation = Quaternion.LookRotation(m_tracker.Direction, Vector3.up);

        // 移動終了
        if (m_tracker.IsEnd == true)
        {
            // On arrival the butler faces last_dir, idles for 5 seconds and raises OnStay rather
            // than OnStayEnd.
            m_time = m_waittime;

            transform.localRotation = Quaternion.LookRotation(m_last_dir, Vector3.up);
            m_character.PlayAnim(Character.Anim.Stay);

            m_stateHandler = new StateHandler(Idling);

            if (OnStay != null)
                OnStay(this);
        }

        if (!CheckHeroineApproaching())
        {
            CheckOtherButlerApproaching();
        }
    }

    // 歩く（姿勢初期化）
    void Moving()
    {
        float move = m_character.WalkSpeed * RestaurantManager.DeltaTime;
        m_tracker.Move(move);

        transform.localPosition = m_tracker.Position;
        transform.localRotation = Quaternion.LookRotation(m_tracker.Direction, Vector3.up);

        // 移動終了
        if (m_tracker.IsEnd == true)
        {
            // Handlers raised by the heroine check see the butler turned back along its last
            // heading; the walking heading is restored right after.
            transform.localRotation = Quaternion.LookRotation(-m_tracker.Direction, Vector3.up);
            bool approaching = CheckHeroineApproaching();
            transform.localRotation = Quaternion.LookRotation(m_tracker.Direction, Vector3.up);

            // On contact the state stays Moving, so the end check runs again next frame.
            if (!approaching)
            {
                m_character.PlayAnim(Character.Anim.Stay);

                m_stateHandler = new StateHandler(Idling);

                if (OnStayEnd != null)
                    OnStayEnd(this);
            }
        }
    }

    // モーション中
    void Posing()
    {
        // Counts down the clip length set by Pose.
        m_time -= RestaurantManager.DeltaTime;
        if (m_time <= 0)
        {
            m_character.PlayAnim(Character.Anim.Stay);

            m_stateHandler = new StateHandler(Idling);

            if (OnStayEnd != null)
                OnStayEnd(this);
        }
    }

    // ヒロインが近づいているかチェック
    bool CheckHeroineApproaching()
    {
        if (m_heroine_obj == null)
            return false;

        // Squared distance: below 1 means under 1 unit (contact), below 4 means under 2 units
        // (approach). E.g. an offset of (1.5, 0, 0) gives 2.25, which raises OnApproach but not
        // OnCollide.
        float dist = (m_heroine_obj.transform.localPosition - transform.localPosition).sqrMagnitude;

        if (dist < 1.0f)
        {
            if (OnCollide != null)
                OnCollide(this);

            // Only contact returns true; an approach event alone still returns false.
            return true;
        }

        if (dist < 4.0f)
        {
            if (OnApproach != null)
                OnApproach(this);
        }

        return false;
    }

    // 別の執事が近づいているかチェック
    bool CheckOtherButlerApproaching()
    {
        if (m_other_butler_obj == null)
            return false;

        // Contact means under 1 unit; unlike the heroine check, there is no approach band for
        // other butlers.
        float dist = (m_other_butler_obj.transform.localPosition - transform.localPosition).sqrMagnitude;

        if (dist < 1.0f)
        {
            if (OnCollide2 != null)
                OnCollide2(this);

            return true;
        }

        return false;
    }

}
