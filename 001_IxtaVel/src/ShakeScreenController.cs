/*
 * Shakes this object's position with two sine waves whose amplitude rises to a peak halfway
 * through a set duration and falls back; the ShakeScreen scenario command starts it.
 * StartShake(args) converts the duration and strength and arms the Shaking state. Update then
 * calls Exec every frame until the time runs out, and IsBlockInterpret holds the interpreter for
 * as long as the state is Shaking.
 */
using System;
using UnityEngine;

public class ShakeScreenController : MonoBehaviour, IScenarioWorker {
  private enum State {
    Idle,
    Shaking,
  }
  private State m_state;

  public static string SCENARIO_WORKER_KEY = "ShakeScreen";

  private float m_startSec;	/// 揺れ始めた時刻
  private float m_shakeSec;	/// 揺れている秒数
  /// <summary>
  /// Per-axis angular speeds of the sine waves; each grows by its velocity once per frame in Exec.
  /// </summary>
  private float m_speedX;
  private float m_speedY;
  private float m_velocityX;
  private float m_velocityY;

  /////////////////////////////////////////////////////////////////////////
  /// 汎用メソッド群
  /////////////////////////////////////////////////////////////////////////
  protected virtual void Start() {
    Init();
  }

  public void Init() {
    m_state = State.Idle;
    m_startSec = 0.0f;
    m_shakeSec = 0.0f;
  }

  public void Term() {
  }

  protected virtual void Update() {
    switch( m_state ) {
    case State.Idle:	IdleStep();	break;
    case State.Shaking:	ShakingStep();	break;
    default: DebugUtil.LogError( "Invalid state: " + m_state ); break;
    }
  }

  private void IdleStep() {
  }

  private void ShakingStep() {
    // At the end the world position is put back to the origin and the state returns to Idle, which
    // releases the interpreter.
    if( Time.time - m_startSec >= m_shakeSec ) {
      transform.position = Vector3.zero;
      m_state = State.Idle;
    }

    Exec();
  }

  public void StartShake( float sec, float pow ) {
    m_shakeSec  = sec;
    // Random.Range with int bounds excludes the maximum, so each speed is pow times a factor from
    // 0.5 to 1.4999, and each velocity lies from 0 to 0.09999.
    m_speedX	= pow * (UnityEngine.Random.Range(5000, 15000) / 10000f);
    m_speedY	= pow * (UnityEngine.Random.Range(5000, 15000) / 10000f);
    m_velocityX	= UnityEngine.Random.Range(0, 10000) / 10000f * 0.1f;
    m_velocityY	= UnityEngine.Random.Range(0, 10000) / 10000f * 0.1f;

    m_startSec = Time.time;
    m_state = State.Shaking;
  }

  private void Exec() {
    float duration = Time.time - m_startSec;

    float rate = duration / m_shakeSec;
    float scalar = 0.1f;
    // Amplitude is a triangle peaking at 0.1: for a 2-second shake, 0.5 s in gives rate 0.25 and
    // scalar 0.05, 1 s gives 0.1, and 1.5 s gives 0.05 again.
    if( rate < 0.5f ) {
      scalar *= rate * 2;
    } else {
      scalar *= ( 1.0f - rate ) * 2;
    }

    m_speedX += m_velocityX;
    m_speedY += m_velocityY;
    transform.localPosition = new Vector3(
      Mathf.Sin( duration * m_speedX ) * scalar,
      Mathf.Sin( duration * m_speedY ) * scalar,
      0
    );
  }

  public static void AttachWorkerClass( ScenarioCore core ) {
    core.EventHandler += ScenarioEventHandler;
  }

  public static void DetachWorkerClass( ScenarioCore core ) {
    core.EventHandler -= ScenarioEventHandler;
  }

  private static IScenarioWorker GetInstance() {
    return GameObject.Find( "ShakeScreen" ).GetComponent<ShakeScreenController>();
  }

  public static ShakeScreenController GetRegisteredInstance() {
    return ScenarioCore.GetInstance().RegisterWorker(
      SCENARIO_WORKER_KEY,
      GetInstance
    ) as ShakeScreenController;
  }

  private static void ScenarioEventHandler( ScenarioCore core, ScenarioDefinition.Command command, object[] args ) {
    IScenarioWorker worker = null;

    switch( command ) {
    case ScenarioDefinition.Command.ShakeScreen:
      worker = GetRegisteredInstance().StartShake( args );	break;
    }

    if( worker != null ) {
      core.SetRetValWorker( worker );
    }
  }

  /////////////////////////////////////////////////////////////////////////
  // IScenarioWorker
  /////////////////////////////////////////////////////////////////////////
  public void InitAsScenarioWorker( ScenarioCore core ) {
    Init();
  }

  public void TermAsScenarioWorker() {
    Term();
  }

  public bool IsBlockInterpret() {
    return ( m_state == State.Shaking ) ? true : false;
  }

  public object GetRetValue() {
    return null;
  }

  public IScenarioWorker StartShake( object[] args ) {
    try {
      // Both arguments are required; if either is missing or cannot be converted, the error is
      // logged and no shake starts, yet the worker is still returned.
      float sec   = (float)Convert.ChangeType( args[0], typeof(float) );
      float scale = (float)Convert.ChangeType( args[1], typeof(float) );
      StartShake( sec, scale );
    } catch( Exception ex ) {
      DebugUtil.LogError( ex.Message );
      DebugUtil.LogError( ex.StackTrace );
    }
    return this;
  }
}
