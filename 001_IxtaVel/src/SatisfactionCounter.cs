/*
 * Plays a short counter animation for an idol's satisfaction points. The panel comes in showing
 * the start value, waits, switches to the end value with a scale pulse and an optional spawned
 * effect, waits again, is dismissed, and then the completion action runs. A state machine built in
 * Awake orders these steps, and each state moves on when it gets NEXT. NEXT comes from a panel
 * transition ending, from the scale effect finishing, or from a countdown in Update. Calling Show
 * again mid-sequence goes through RESET, which stops the current run and restarts from APPEAR with
 * the new values.
 */
using UnityEngine;

public class SatisfactionCounter : ViewBase {
    /// <summary>
    /// Seconds that Waiting counts down in the WAIT_BEFORE and WAIT_AFTER states.
    /// </summary>
    const float WAIT_TIME_BEFORE = 0.25f;
    const float WAIT_TIME_AFTER = 1f;

    [SerializeField]
    UnityEngine.Object m_prefab_eft;
    [SerializeField]
    GameObject m_anchor_eft;
    [SerializeField]
    PackedSprite m_img;
    [SerializeField]
    UINumber m_number;
    [SerializeField]
    UIPanel m_panel;
    [SerializeField]
    EffectScale m_eft;
    
    StateMachine<STATE, CMD> m_sm;
    
    int m_idol_id;
    int m_pt_from;
    int m_pt_to;
    float m_wait_time;
    
    System.Action m_complete;

    enum CMD {
        NONE,
        NEXT,
        SHOW,
    }
    
    enum STATE {
        BEGIN,
        APPEAR,
        WAIT_BEFORE,
        SCALE,
        WAIT_AFTER,
        DISAPPEAR,
        END,
        RESET,
    }
    
// Unity Event ---------------------------------------------
    
    void Awake () {
        // 右端に寄せる。
        Vector3 pos = GameObject.Find("Center/Right").transform.localPosition;
        // Only x is taken from Center/Right; y and z keep their placed values.
        transform.localPosition = new Vector3(pos.x, transform.localPosition.y, transform.localPosition.z);
        
        // Every state except BEGIN maps SHOW to RESET, so a new Show interrupts whatever is
        // playing; from BEGIN, SHOW goes straight to APPEAR.
        m_sm = new StateMachine<STATE, CMD>();
        // 表示
        m_sm.In(STATE.BEGIN)
            .On(CMD.SHOW).GoTo(STATE.APPEAR);
        
        // フェード演出
        m_sm.In(STATE.APPEAR)
            .ExecEntry(Appear)
            .On(CMD.NEXT).GoTo(STATE.WAIT_BEFORE)
            .On(CMD.SHOW).GoTo(STATE.RESET);

        // 演出前待機
        m_sm.In(STATE.WAIT_BEFORE)
            .ExecEntry(WaitBefore)
            .ExecIdle(Waiting)
            .On(CMD.NEXT).GoTo(STATE.SCALE)
            .On(CMD.SHOW).GoTo(STATE.RESET);

        // スケール演出
        // エフェクト追加
        m_sm.In(STATE.SCALE)
            .ExecEntry(Scale)
            .On(CMD.NEXT).GoTo(STATE.WAIT_AFTER)
            .On(CMD.SHOW).GoTo(STATE.RESET);
        
        // 演出後待機
        m_sm.In(STATE.WAIT_AFTER)
            .ExecEntry(WaitAfter)
            .ExecIdle(Waiting)
            .On(CMD.NEXT).GoTo(STATE.DISAPPEAR)
            .On(CMD.SHOW).GoTo(STATE.RESET);

        // フェードで消える
        m_sm.In(STATE.DISAPPEAR)
            .ExecEntry(Disappear)
            .On(CMD.NEXT).GoTo(STATE.END)
            .On(CMD.SHOW).GoTo(STATE.RESET);
            
            
        // リセットする
        m_sm.In(STATE.RESET)
            .ExecEntry(Reset)
            .On(CMD.NEXT).GoTo(STATE.APPEAR)
            .On(CMD.SHOW).GoTo(STATE.RESET);
            
        // 終了
        m_sm.In(STATE.END)
            .ExecEntry(End)
            .On(CMD.SHOW).GoTo(STATE.RESET);

        m_sm.Start(STATE.BEGIN);
    }
    
    void Update () {
        if(m_sm != null) m_sm.Update();
    }
    
// function ---------------------------------------------
    
    public void Show(int idol_id, int pt_from, int pt_to, System.Action complete) {
        // An unknown idol ID is logged and ignored: the state, the stored values and the previous
        // complete action all stay as they were.
        if(!IdolWork.IsValidIdolID(idol_id)) {
            DebugUtil.LogError("SatisfactionCounter: unknown idol id -> " + idol_id);
            return;
        }
            
        m_idol_id = idol_id;
        m_pt_from = pt_from;
        m_pt_to = pt_to;
        m_complete = complete;
        
        m_sm.MoveNext(CMD.SHOW);
    }

// State Action
    
    void Appear() {
        m_panel.BringIn();
        
        m_img.PlayAnim(m_idol_id);
        m_number.SetValue(m_pt_from);
        
        // This temporary delegate sends NEXT when the bring-in transition ends. Reset clears any
        // delegate still pending, so an interrupted run cannot advance the new one.
        m_panel.AddTempTransitionDelegate( (UIPanelBase panel, EZTransition trans)=>{
            m_sm.MoveNext(CMD.NEXT);
        });
    }

    void WaitBefore() {
        m_wait_time = WAIT_TIME_BEFORE;
    }

    void WaitAfter() {
        m_wait_time = WAIT_TIME_AFTER;
    }

    void Waiting() {
        // With WAIT_TIME_BEFORE at 0.25 and 60 frames per second, NEXT comes after about 16
        // frames.
        m_wait_time -= Time.deltaTime;
        if(m_wait_time < 0) {
            m_sm.MoveNext(CMD.NEXT);
        }
    }
    
    void Scale() {
        PutEffect();

        m_number.SetValue(m_pt_to);
        
        m_eft.PlayBy(CalcScale, ()=>{
            m_sm.MoveNext(CMD.NEXT);
        });
    }

    Vector3 CalcScale(float t) {
        // A parabola for t from 0 to 1: s is 1 at both ends and peaks at 1.25 when t is 0.5, so
        // the number swells and then settles back.
        float s = 1f * (1 - t) * t + 1f;
        return new Vector3(s, s, 1f);
    }
    
// エフェクトを置く
    void PutEffect() {
        if(m_prefab_eft != null) {
            GameObject sync = (GameObject.Instantiate(m_prefab_eft) as GameObject);
            GameObjectUtil.Attatch(sync, m_anchor_eft, true);
        }
    }
    
    void Disappear() {
        m_panel.Dismiss();
        m_panel.AddTempTransitionDelegate( (UIPanelBase panel, EZTransition trans)=>{
            m_sm.MoveNext(CMD.NEXT);
        });
    }

    void Reset() {
        m_eft.Reset();
        m_panel.ClearTempTransitionDelegate();
        m_panel.DismissImmediate();
        // NEXT from RESET maps to APPEAR, which restarts the sequence with the values Show has
        // just stored.
        m_sm.MoveNext(CMD.NEXT);
        m_panel.transform.localPosition = Vector3.zero;
    }

    void End() {
        System.Action complete = m_complete;
        // Cleared before the call so the complete handler runs only once per Show.
        m_complete = null;
        if(complete != null) complete();
    }
}
