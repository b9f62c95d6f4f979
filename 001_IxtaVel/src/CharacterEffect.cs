/*
 * Spawns a character-attached effect that plays its particle system at once, removes itself after
 * a countdown or when its legacy animation stops, and, when billboarding, turns to face the main
 * camera each LateUpdate. It is anchored to a point on the parent character and pushed along the
 * camera's forward axis. Nothing happens in Update until Crc is set to a non-zero value.
 */
using UnityEngine;
using System;

public class CharacterEffect : MonoBehaviour {
	public enum Type {
		None,
		Sweat,
		Shock,
		Anger,
		Shine,
		Flower0,
		Flower1,
		Flower2,
		Guruguru0,
		Guruguru1,
	}
	
	public uint Crc
	{
		get;
		set;
	}
	public float Time {
		set { m_time = value; }
	}
	
	public float DepthOffset {
		set { depthOffset = value; }
	}
	
	public Vector3 CharaShift{
		set { m_chara_shift = value; }
	}
	public bool FixedPos {
		set { m_FixedPos = value; }
	}
	public bool Near {
		set { m_Near = value; }
	}
	public bool Billboarding {
		set { billboarding = value; }
	}
	public bool CorrectRotation {
		set { correctRotation = value; }
	}
	public bool WaitAnime {
		set { waitAnime = value; }
	}
	
	/// <summary>
	/// With FixedPos the local offset and rotation are kept, so the effect keeps the same offset
	/// from its new parent; otherwise Unity keeps the world pose.
	/// </summary>
	public GameObject Parent {
		set 
		{
			if ( m_FixedPos ) 
			{
				Vector3 local_pos	= this.transform.localPosition;
				Quaternion local_rot = this.transform.localRotation;
				this.transform.parent = value.transform;
				this.transform.localPosition = local_pos;
				this.transform.localRotation = local_rot;
			} 
			else 
			{
				this.transform.parent = value.transform;
			}
		}
	}
	
	#region MonoBehaviour
	
	// Use this for initialization
	private void Awake() {
		ParticleSystem ps = GetComponent< ParticleSystem >();
		if ( ps != null ) {
			// Delays emission by one frame's deltaTime before playing.
			ps.startDelay = UnityEngine.Time.deltaTime;
			ps.Play();
			if ( !ps.playOnAwake ) {
				DebugUtil.LogError( "!playOnAwake" );
			}
		}
	}
	
	private void Start() {
		
	}
	
	// Update is called once per frame
	private void Update() {
		// A zero Crc leaves the effect idle and never expiring.
		if ( Crc == 0 ) {
			return;
		}
		
		if ( waitAnime ) {
			if ( !animation.isPlaying ) {
				Destroy( this.gameObject );
			}
			return;
		}
		
		// A lifetime of zero or less means the effect never times out; for example, Time = 1.5
		// ends after 1.5 seconds of summed deltaTime.
		if ( m_time <= 0.0f ) {
			return;
		}
		
		m_time -= UnityEngine.Time.deltaTime;
		if ( m_time <= 0.0f ) {
			Destroy( this.gameObject );
			return;
		}
	}
	
	private void LateUpdate() {
		if ( billboarding ) {
			DoBillboarding();
		}
	}
	#endregion
	
	#region Private Methods
	[SerializeField]
	protected float m_time;
	[SerializeField]
	protected float depthOffset;
	[SerializeField]
	protected Vector3 m_chara_shift;
	[SerializeField]
	protected bool m_FixedPos;
	[SerializeField]
	protected bool m_Near;
	[SerializeField]
	private bool billboarding;
	[SerializeField]
	private bool correctRotation;
	[SerializeField]
	private bool waitAnime;
	
	private void DoBillboarding() {
		var rot = Camera.main.transform.rotation;
		
		// The half-turn about up makes the effect's front face the camera.
		rot *= Quaternion.AngleAxis( 180, Vector3.up );
		if ( correctRotation ) {
			// The parent's right axis in camera space is flipped to positive x, so the roll angle
			// stays between -90 and 90 degrees.
			var correctRight = Camera.main.transform.InverseTransformDirection( transform.parent.right );
			if ( correctRight.x < 0 ) {
				correctRight = -correctRight;
			}
			
			var angle = Mathf.Atan2( correctRight.y, correctRight.x ) * Mathf.Rad2Deg;
			rot *= Quaternion.AngleAxis( angle, -Vector3.forward );
		}
		transform.rotation = rot;
		
		// キャラ中心の座標を求める
		var chara_pos = transform.parent.TransformPoint( m_chara_shift );
		
		// 3D手前になるならカメラ方向へ移動する
		if ( m_Near ) {
			var camPos = Camera.main.transform.position;
			var camForward = Camera.main.transform.forward;
			
			var diff = Vector3.Dot( chara_pos - camPos, camForward );
			// Chosen so the final point sits 7.99 units ahead of the camera; with diff 10, the
			// offset is -2.01, moving it toward the camera.
			depthOffset = 7.99f - diff;
		}
		
		// 深さの補正
		chara_pos += Camera.main.transform.forward * depthOffset;
		transform.position = chara_pos;
	}
	#endregion
	
	public bool IsPlaying()
	{
	    return animation.isPlaying;
	}
}
