/*
 * Plays sound effects at set times read from a binary table. Create attaches a new child object
 * and starts LoadFile, which polls the ResourceManager, parses the table into per-track maps from
 * label to times, and then sets IsReady. PlayTrack starts one coroutine per label; Update runs the
 * current state handler, and statePlaying advances m_playing_time, which the coroutines wait on
 * before calling SoundPlayer.PlaySe. The ids returned by PlaySe are kept so that Stop can stop
 * them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class SoundEffectPlayer : MonoBehaviour
{
	// TRACK
	public const int TRACK_ANIMATION = 0;	// 予約 アニメーション
	public const int TRACK_RESULT    = 1;	// 予約 結果

	private const float STOP_FADE_TIME = 0.5f;
	
	private SoundPlayer			m_soundPlayer;
	private ResourceManager		m_resourceManager;
	
	private System.Action		m_stateHandler;
	private int					m_load_handle;
	private float				m_playing_time = 0;
	private List<int>			m_playing_list;
	
	/// <summary>
	/// Indexed by track; each map sends a label to the times, in seconds since PlayTrack, at which
	/// it plays. m_se_last is the largest time in the whole file.
	/// </summary>
	private Dictionary<string, float[]>[]	m_se_tbl;
	private float							m_se_last;

	public float PlayingTime
	{
		get
		{
			return m_playing_time;
		}
	}

	public static SoundEffectPlayer Create(GameObject prnt, string file_path)
	{
		GameObject gameObject = new GameObject(typeof(SoundEffectPlayer).Name);
		GameObjectUtil.Attatch(gameObject, prnt, false);
		
		SoundEffectPlayer player = gameObject.AddComponent<SoundEffectPlayer>();
		
		player.Init( file_path );
		
		return player;
	}
	
	public static SoundEffectPlayer Create(GameObject prnt, uint name_crc)
	{
		GameObject gameObject = new GameObject(typeof(SoundEffectPlayer).Name);
		GameObjectUtil.Attatch(gameObject, prnt, false);
		
		SoundEffectPlayer player = gameObject.AddComponent<SoundEffectPlayer>();
		
		player.Init( name_crc );
		
		return player;
	}
	
	public bool IsReady
	{
		get;
		private set;
	}

	public bool PlayTrack(int track_index)
	{
		if ( IsReady == false )
		{
			return false;
		}
		
		Stop();
		m_playing_time = 0;

		if ( m_se_tbl != null )
		{
			// track_index must be below the track count read by Parse.
			Dictionary<string, float[]> track = m_se_tbl[ track_index ];
			foreach( KeyValuePair<string, float[]> pair in track )
			{
				StartCoroutine(Play(pair.Key, pair.Value));
			}
			
			m_stateHandler = statePlaying;
			return true;
		}
		else
		{
			m_stateHandler = stateIdle;
			return false;
		}
	}
	
	/// <summary>
	/// StopAllCoroutines also halts LoadFile, so calling Stop before IsReady leaves the player
	/// never ready.
	/// </summary>
	public void Stop()
	{
		StopAllCoroutines();

		foreach (int id in m_playing_list)
		{
			// Each started effect is stopped with STOP_FADE_TIME, then the id list is emptied.
			m_soundPlayer.Stop(id, STOP_FADE_TIME);
		}
		m_playing_list.Clear();
	}
	
	private void Init(string file_path)
	{
		System.UInt32 name_crc = (uint)StringCRC.Calc(file_path);
		Init(name_crc);
	}
	
	private void Init(uint name_crc)
	{
		m_soundPlayer = GameObject.Find("SoundPlayer").GetComponent<SoundPlayer>();
		m_resourceManager = GameObject.Find("ResourceManager").GetComponent<ResourceManager>();
		
		m_playing_list = new List<int>();
		
		StartCoroutine( LoadFile( name_crc ) );
	}
	
	private IEnumerator LoadFile( uint name_crc )
	{
		m_load_handle = m_resourceManager.Load( name_crc, true );
		while( m_resourceManager.IsDone( m_load_handle ) == false )
		{
			yield return 0;
		}
		
		TextAsset dat = m_resourceManager.GetObject( m_load_handle ) as TextAsset;
		if ( dat != null )
		{
			Parse( dat );
		}
		else
		{
			DebugUtil.LogError( "SoundEffectPlayer.LoadFile: not found file: " + name_crc.ToString("x8") );
		}
		
		// IsReady is set even when the file is missing; m_se_tbl then stays null and PlayTrack
		// returns false.
		IsReady = true;
		m_stateHandler = stateIdle;
	}
	
	private void Parse( TextAsset dat )
	{
		byte[] bytes = dat.bytes;
		int pos = 0;
		
		char[] _TERMINAL = new char[] {(char)0x0000};
	
		// Layout, read with BitConverter: an int16 track count; per track an int16 entry count;
		// per entry a 32-byte NUL-padded UTF-8 label, an int16 time count and that many float32
		// times.
		int track_num = System.BitConverter.ToInt16( bytes, pos );
		pos += 2;
		
		m_se_tbl = new Dictionary<string, float[]>[ track_num ];
		m_se_last = 0;
		
		for ( int ti=0; ti<track_num; ti++ )
		{
			Dictionary<string, float[]> track = new Dictionary<string, float[]>();

		    int ep_num = System.BitConverter.ToInt16( bytes, pos );
			pos += 2;
		
			for( int ei=0; ei<ep_num; ei++ )
			{
				string label = Encoding.UTF8.GetString(bytes, pos, 32).TrimEnd(_TERMINAL);
				pos += 32;
				
				int time_num = System.BitConverter.ToInt16( bytes, pos );
				pos += 2;
				
				float[] time_tbl = new float[time_num];
				for( int ti2=0; ti2<time_num; ti2++ )
				{
					float time = System.BitConverter.ToSingle( bytes, pos );
					pos += 4;
					time_tbl[ ti2 ] = time;
					m_se_last = Mathf.Max( m_se_last, time );
				}
				
				// A label repeated within one track makes Add throw.
				track.Add(label, time_tbl);
			}
			
			m_se_tbl[ ti ] = track;
		}
	}
	
	private IEnumerator Play(string label, float[] time_tbl)
	{
		foreach (float time in time_tbl)
		{
			while( m_playing_time < time )
			{
				yield return 0;
			}
			
			m_playing_list.Add( m_soundPlayer.PlaySe( label, 0.0f ) );
		}
	}
	
	private void Update()
	{
		if ( m_stateHandler != null )
		{
			m_stateHandler();
		}
	}
	
	private void stateIdle()
	{
		return;
	}
	
	private void statePlaying()
	{
		m_playing_time += Time.deltaTime;
		
		// The timer runs until it passes m_se_last for the whole file, not for the track being
		// played, so every scheduled time is reached; e.g. times {0, 0.5} with m_se_last 1.2 keep
		// the timer running past 1.2.
		if ( m_playing_time > m_se_last )
		{
			m_stateHandler = stateIdle;
		}
	}
	
	private void OnDestroy()
	{
		if ( m_load_handle != 0 && m_resourceManager != null )
		{
			m_resourceManager.Unload( m_load_handle );
		}
	}
}
