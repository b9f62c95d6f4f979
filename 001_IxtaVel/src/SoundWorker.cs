/*
 * Routes scenario sound commands to the scene's SoundPlayer and keeps the handles it returns: one
 * each for background music, environment sound and voice, and one per label for sound effects.
 * Command arguments arrive as object arrays. Each handler converts them, falls back to the fade
 * constants for missing or unconvertible optional values, and calls the typed method of the same
 * name. A sound effect can be marked blocking: its label is kept until the per-frame update
 * handler sees it has stopped, and IsBlockInterpret holds the interpreter meanwhile.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class SoundWorker : IScenarioWorker {
  public static string SCENARIO_WORKER_KEY = "SoundWorker";

  private const float BGM_FADE_IN_SEC = 0f;
  private const float BGM_FADE_OUT_SEC = 0.5f;
  private const float ENV_FADE_IN_SEC = 0.6f;
  private const float ENV_FADE_OUT_SEC = 0.6f;
  private const float SE_FADE_IN_SEC = 0f;
  private const float SE_FADE_OUT_SEC = 0.5f;
  private const float VOICE_FADE_IN_SEC = 0f;
  private const float VOICE_FADE_OUT_SEC = 0.3f;

  private SoundPlayer m_sound;
  /// <summary>
  /// -1 means nothing has been played on that channel yet, and the Stop methods skip the call in
  /// that case; a handle is not reset after stopping.
  /// </summary>
  private int m_bgmHandle = -1;
  private int m_envHandle = -1;
  private int m_voiceHandle = -1;
  /// <summary>
  /// Maps each sound-effect label to the handle of its latest play; entries leave only through
  /// StopSe or the clear in Init.
  /// </summary>
  private Dictionary<string,int> m_seHandles = new Dictionary<string,int>();
  /// <summary>
  /// Label of the sound effect the interpreter waits on; empty means no wait.
  /// </summary>
  private string m_blockSeLabel = string.Empty;

  /// <summary>
  /// Needs a scene object named SoundPlayer; until Init runs, m_sound is null, so calls that reach
  /// the player throw.
  /// </summary>
  private void Init() {
    m_sound = GameObject.Find( "SoundPlayer" ).GetComponent<SoundPlayer>();
    m_seHandles.Clear();
  }

  private void Term() {
    m_sound = null;
  }

  private void Update( ScenarioCore core ) {
    // Runs each scenario frame through ScenarioUpdateHandler; once the blocking effect is no
    // longer playing, including when StopSe dropped its handle, the wait ends.
    if( m_blockSeLabel != string.Empty && !IsPlaySe( m_blockSeLabel ) ) {
      m_blockSeLabel = string.Empty;
    }
  }

  public void PlayBgm( string label, float fadeSec=BGM_FADE_IN_SEC ) {
    m_bgmHandle = m_sound.PlayBgm( label, fadeSec, true );
  }

  public void StopBgm( float fadeSec=BGM_FADE_OUT_SEC ) {
    if( m_bgmHandle >= 0 ) {
      m_sound.Stop( m_bgmHandle, fadeSec );
    }
  }

  public bool IsPlayBgm() {
    return m_sound.IsPlaying( m_bgmHandle );
  }

  public void PlayEnv( string label, float fadeSec=ENV_FADE_IN_SEC ) {
    m_envHandle	 = m_sound.PlayEnv( label, fadeSec );
  }

  public void StopEnv( float fadeSec=ENV_FADE_OUT_SEC ) {
    if( m_envHandle >= 0 ) {
      m_sound.Stop( m_envHandle, fadeSec );
    }
  }

  public bool IsPlayEnv() {
    return m_sound.IsPlaying( m_envHandle );
  }

  public void PlaySe( string label, float fadeSec=SE_FADE_IN_SEC ) {
    // Playing a tracked label first stops the earlier instance with the default fade-out, so each
    // label keeps one handle; e.g. two PlaySe("A") calls leave only the second handle in the map.
    if( m_seHandles.ContainsKey( label ) ) {
      StopSe( label, SE_FADE_OUT_SEC );
    }
    int handle = m_sound.PlaySe( label, fadeSec );
    m_seHandles[label] = handle;
  }

  public void StopSe( string label, float fadeSec=SE_FADE_OUT_SEC ) {
    if( m_seHandles.ContainsKey( label ) ) {
      m_sound.Stop( m_seHandles[label], fadeSec );
    }
    // Removing an absent key does nothing, so StopSe on an unknown label has no effect.
    m_seHandles.Remove( label );
  }

  /// <summary>
  /// Stops all effects in the player but leaves the map intact; IsPlaySe then depends on the player
  /// reporting each stored handle as stopped.
  /// </summary>
  public void StopAllSe( float fadeSec=SE_FADE_OUT_SEC ) {
    m_sound.StopAllSe( fadeSec );
  }

  public bool IsPlaySe( string label ) {
    return (m_seHandles.ContainsKey( label ) && m_sound.IsPlaying( m_seHandles[label] ));
  }

  public bool IsPlayAllSe() {
    foreach( int handle in m_seHandles.Values ) {
      if( m_sound.IsPlaying( handle ) ) {
        return true;
      }
    }
    return false;
  }

  public void PlayVoice( string label ) {
    m_voiceHandle = m_sound.PlayVoice( label );
  }

  public void StopVoice( float fadeSec=VOICE_FADE_OUT_SEC ) {
    if( m_voiceHandle >= 0 ) {
      m_sound.Stop( m_voiceHandle, fadeSec );
    }
  }

  public bool IsPlayVoice() {
    return m_sound.IsPlaying( m_voiceHandle );
  }

  /// <summary>
  /// Besides commands, this worker subscribes to the core's per-frame update so the blocking label
  /// can be released.
  /// </summary>
  public static void AttachWorkerClass( ScenarioCore core ) {
    core.EventHandler += ScenarioEventHandler;
    core.UpdateHandler += ScenarioUpdateHandler;
  }

  public static void DetachWorkerClass( ScenarioCore core ) {
    core.EventHandler -= ScenarioEventHandler;
    core.UpdateHandler -= ScenarioUpdateHandler;
  }

  private static IScenarioWorker GetInstance() {
    // A plain object is created rather than looked up in the scene, since the class is not a
    // MonoBehaviour.
    return new SoundWorker();
  }

  public static SoundWorker GetRegisteredInstance() {
    return ScenarioCore.GetInstance().RegisterWorker(
      SCENARIO_WORKER_KEY,
      GetInstance
    ) as SoundWorker;
  }

  private static void ScenarioEventHandler( ScenarioCore core, ScenarioDefinition.Command command, object[] args ) {
    IScenarioWorker worker = null;
    // Stop commands are matched first and play commands in the nested switch; both paths end in
    // the same worker handling.
    switch( command ) {
    case ScenarioDefinition.Command.StopBgm:		worker = GetRegisteredInstance().StopBgm( args );	break;
    case ScenarioDefinition.Command.StopEnv:		worker = GetRegisteredInstance().StopEnv( args );	break;
    case ScenarioDefinition.Command.StopSe:		worker = GetRegisteredInstance().StopSe( args );	break;
    case ScenarioDefinition.Command.StopAllSe:		worker = GetRegisteredInstance().StopAllSe( args );	break;
    case ScenarioDefinition.Command.StopSound:		worker = GetRegisteredInstance().StopAll( args );	break;
    case ScenarioDefinition.Command.StopVoice:		worker = GetRegisteredInstance().StopVoice( args ); 	break;

    default:
      switch( command ) {
      case ScenarioDefinition.Command.PlayBgm:		worker = GetRegisteredInstance().PlayBgm( args );	break;
      case ScenarioDefinition.Command.PlayEnv:		worker = GetRegisteredInstance().PlayEnv( args );	break;
      case ScenarioDefinition.Command.PlaySe:		worker = GetRegisteredInstance().PlaySe( args );	break;
      case ScenarioDefinition.Command.PlayVoice:	worker = GetRegisteredInstance().PlayVoice( args );	break;
      }
      break;
    }

    if( worker != null ) {
      core.SetRetValWorker( worker );
    }
  }

  private static void ScenarioUpdateHandler( ScenarioCore core ) {
    GetRegisteredInstance().Update( core );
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

  /// <summary>
  /// True only while a blocking effect's label is set; whether it still plays is checked in Update.
  /// </summary>
  public bool IsBlockInterpret() {
    return (m_blockSeLabel != string.Empty);
  }

  public object GetRetValue() {
    return null;
  }

  public IScenarioWorker PlayBgm( object[] args ) {
    string label;
    // The label is required: a missing or unconvertible first argument is logged and nothing
    // plays.
    try { label = (string)Convert.ChangeType( args[0], typeof(string) ); } catch( Exception ex ) {
      DebugUtil.LogError( ex.Message );
      DebugUtil.LogError( ex.StackTrace );
      return this;
    }

    float fadeSec;
    try { fadeSec = args.Length < 2 ? BGM_FADE_IN_SEC : (float)Convert.ChangeType( args[1], typeof(float) ); } catch( Exception ex ) {
      DebugUtil.LogError( ex.Message );
      DebugUtil.LogError( ex.StackTrace );
      fadeSec = BGM_FADE_IN_SEC;
    }

    PlayBgm( label, fadeSec );
    return this;
  }

  public IScenarioWorker PlayEnv( object[] args ) {
    string label;
    try { label = (string)Convert.ChangeType( args[0], typeof(string) ); } catch( Exception ex ) {
      DebugUtil.LogError( ex.Message );
      DebugUtil.LogError( ex.StackTrace );
      return this;
    }

    float fadeSec;
    try { fadeSec = args.Length < 2 ? ENV_FADE_IN_SEC : (float)Convert.ChangeType( args[1], typeof(float) ); } catch( Exception ex ) {
      DebugUtil.LogError( ex.Message );
      DebugUtil.LogError( ex.StackTrace );
      fadeSec = ENV_FADE_IN_SEC;
    }

    PlayEnv( label, fadeSec );
    return this;
  }

  public IScenarioWorker PlaySe( object[] args ) {
    string label;
    try { label = (string)Convert.ChangeType( args[0], typeof(string) ); } catch( Exception ex ) {
      DebugUtil.LogError( ex.Message );
      DebugUtil.LogError( ex.StackTrace );
      return this;
    }

    // Arguments are label, block flag and fade-in seconds in that order; any non-zero flag makes
    // the interpreter wait for this effect.
    int isBlock;
    try { isBlock = args.Length < 2 ? 0 : (int)Convert.ChangeType( args[1], typeof(int) ); } catch( Exception ex ) {
      DebugUtil.LogError( ex.Message );
      DebugUtil.LogError( ex.StackTrace );
      isBlock = 0;
    }

    float fadeSec;
    try { fadeSec = args.Length < 3 ? SE_FADE_IN_SEC : (float)Convert.ChangeType( args[2], typeof(float) ); } catch( Exception ex ) {
      DebugUtil.LogError( ex.Message );
      DebugUtil.LogError( ex.StackTrace );
      fadeSec = SE_FADE_IN_SEC;
    }

    PlaySe( label, fadeSec );
    // A non-blocking play also clears any earlier blocking label, so it releases a pending wait.
    m_blockSeLabel = (isBlock == 0 ? string.Empty : label);

    return this;
  }

  public IScenarioWorker PlayVoice( object[] args ) {
    string label;
    // A voice takes only a label; the typed PlayVoice has no fade parameter.
    try {
      label = (string)Convert.ChangeType( args[0], typeof(string) );
      PlayVoice( label );
    } catch( Exception ex ) {
      DebugUtil.LogError( ex.Message );
      DebugUtil.LogError( ex.StackTrace );
    }
    return this;
  }

  public IScenarioWorker StopBgm( object[] args ) {
    float fadeSec;
    // With no argument the default fade-out applies; a value that cannot be converted is logged
    // and also replaced by the default.
    try { fadeSec = args.Length < 1 ? BGM_FADE_OUT_SEC : (float)Convert.ChangeType( args[0], typeof(float) ); } catch( Exception ex ) {
      DebugUtil.LogError( ex.Message );
      DebugUtil.LogError( ex.StackTrace );
      fadeSec = BGM_FADE_OUT_SEC;
    }

    StopBgm( fadeSec );
    return this;
  }

  public IScenarioWorker StopEnv( object[] args ) {
    float fadeSec;
    try { fadeSec = args.Length < 1 ? ENV_FADE_OUT_SEC : (float)Convert.ChangeType( args[0], typeof(float) ); } catch( Exception ex ) {
      DebugUtil.LogError( ex.Message );
      DebugUtil.LogError( ex.StackTrace );
      fadeSec = ENV_FADE_OUT_SEC;
    }

    StopEnv( fadeSec );
    return this;
  }

  public IScenarioWorker StopSe( object[] args ) {
    string label;
    try { label = (string)Convert.ChangeType( args[0], typeof(string) ); } catch( Exception ex ) {
      DebugUtil.LogError( ex.Message );
      DebugUtil.LogError( ex.StackTrace );
      return this;
    }

    float fadeSec;
    try { fadeSec = args.Length < 2 ? SE_FADE_OUT_SEC : (float)Convert.ChangeType( args[1], typeof(float) ); } catch( Exception ex ) {
      DebugUtil.LogError( ex.Message );
      DebugUtil.LogError( ex.StackTrace );
      fadeSec = SE_FADE_OUT_SEC;
    }

    StopSe( label, fadeSec );
    return this;
  }

  public IScenarioWorker StopAllSe( object[] args ) {
    float fadeSec;
    try { fadeSec = args.Length < 1 ? SE_FADE_OUT_SEC : (float)Convert.ChangeType( args[0], typeof(float) ); } catch( Exception ex ) {
      DebugUtil.LogError( ex.Message );
      DebugUtil.LogError( ex.StackTrace );
      fadeSec = SE_FADE_OUT_SEC;
    }

    StopAllSe( fadeSec );
    return this;
  }

  public IScenarioWorker StopAll( object[] args ) {
    // One given fade time applies to all four channels; with no argument or an unconvertible one,
    // each channel uses its own default fade-out: 0.5 s for music and effects, 0.6 s for
    // environment and 0.3 s for voice.
    if( args.Length >= 1 ) {
      try {
	float fadeSec = (float)Convert.ChangeType( args[0], typeof(float) );
	StopBgm( fadeSec );
	StopEnv( fadeSec );
	StopAllSe( fadeSec );
	StopVoice( fadeSec );
      } catch( Exception ex ) {
	DebugUtil.LogError( ex.Message );
	DebugUtil.LogError( ex.StackTrace );
	StopBgm();
	StopEnv();
	StopAllSe();
	StopVoice();
      }
    } else {
      StopBgm();
      StopEnv();
      StopAllSe();
      StopVoice();
    }
    return this;
  }

  public IScenarioWorker StopVoice( object[] args ) {
    float fadeSec;
    try { fadeSec = args.Length < 1 ? VOICE_FADE_OUT_SEC : (float)Convert.ChangeType( args[0], typeof(float) ); } catch( Exception ex ) {
      DebugUtil.LogError( ex.Message );
      DebugUtil.LogError( ex.StackTrace );
      fadeSec = VOICE_FADE_OUT_SEC;
    }

    StopVoice( fadeSec );
    return this;
  }
}
