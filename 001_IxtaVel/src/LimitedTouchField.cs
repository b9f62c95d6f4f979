/*
 * Runs one timed touch prompt on a TouchField. Start opens the field, records the start time and
 * moves to AttachEff. After that, each Update call advances a small state machine: one pass hangs
 * the subclass's effect under the field's mark, then it waits until the field reports a touch or
 * m_keepSec has passed. Either outcome calls the matching subclass hook and then TermField, which
 * detaches the effects, closes the field and leaves the object in Finish, where IsFinish and
 * IsTouched give the result. Before Start, Update does nothing.
 */
using UnityEngine;

public abstract class LimitedTouchField
{
	/// <summary>
	/// States run in one pass: Ready until Start, AttachEff for exactly one Update, Active until a
	/// touch or timeout, then Finish, which no code leaves.
	/// </summary>
	protected enum State
	{
		Ready = 0,
		AttachEff,
		Active,
		Finish,
	}

	protected LimitedTouchField.State m_state;

	protected SkinshipCore m_core;
	protected TouchGroup m_touchGrp;
	protected TouchField m_field;

	protected GameObject m_effect;
	protected GameObject m_atachEff;

	protected float m_startSec;
	protected float m_keepSec;
	protected bool m_touched = false;

	/// <summary>
	/// Base clip length used to scale the effect's animation speed to the prompt's lifetime, e.g. a
	/// keepSec of 2 gives speed 0.5.
	/// </summary>
	protected float ANIM_DULATION = 1.000f;


	protected abstract void OnStart();
	protected abstract void OnTouched();
	protected abstract void OnTimeUp();
	protected abstract GameObject GetTarget();

	public LimitedTouchField( SkinshipCore core, TouchGroup touchGrp, TouchField field, float keepSec )
	{
		m_core = core;
		m_touchGrp = touchGrp;
		m_field = field;
		m_keepSec = keepSec;
		m_touched = false;
		m_state = LimitedTouchField.State.Ready;
	}


	public void	Start()
	{
		m_field.SetTouchMethod( true );
		m_field.SetTouchable( true );
		// Clearing the flag here means only touches after Start are seen by the Active check.
		m_field.Touched = false;
		m_startSec = Time.time;
		m_state = LimitedTouchField.State.AttachEff;
		OnStart();
	}

	public void Stop()
	{
		TermField();
	}

	public void SetEffect(GameObject effectObj)
	{
		if(effectObj != null)
		{
			effectObj.transform.parent = m_field.Mark.transform;
			effectObj.transform.localPosition = Vector3.zero + new Vector3(0,0,-5.0f);
			effectObj.GetComponent<ParticleSystem>().Play();
			
			this.m_atachEff = effectObj;			
		}
	}
	
	public void Update()
	{
		
		switch( m_state )
		{
		case LimitedTouchField.State.Ready:
			break;
			
		case LimitedTouchField.State.AttachEff:

			// An existing TouchEffParent under the mark is reused, so repeated prompts on the same
			// mark share one parent.
			Transform child = m_field.Mark.transform.Find("TouchEffParent");
			GameObject touchEffParent;
			if(child != null)
			{
				touchEffParent = child.gameObject;
			}
			else
			{
				touchEffParent = new GameObject("TouchEffParent");
				touchEffParent.transform.parent = m_field.Mark.transform;
				touchEffParent.transform.localPosition = Vector3.zero;
				touchEffParent.transform.localRotation = Quaternion.Euler(0,180,0);
				Vector3 parentScale = m_field.Mark.transform.localScale;
				// Dividing by the mark's scale cancels it, so after the 3.5 factor the child's
				// world scale is about 3.5 whatever the mark's scale is. For example, a mark scale
				// of 2 gives a local 0.5 × 3.5 = 1.75. An axis within float.Epsilon of zero gets 0
				// instead of a division.
				touchEffParent.transform.localScale = new Vector3( Mathf.Abs(parentScale.x) > float.Epsilon ? 1.0f / parentScale.x : 0,
				                                                   Mathf.Abs(parentScale.y) > float.Epsilon ? 1.0f / parentScale.y : 0, 
				                                                   Mathf.Abs(parentScale.z) > float.Epsilon ? 1.0f / parentScale.z : 0 );
				touchEffParent.transform.localScale *= 3.500f;			
				
			}
			
			m_effect = GetTarget();
			
			if( m_effect != null )
			{
				var animeEffect  = m_effect.GetComponent<Animation>();
				foreach( AnimationState s in animeEffect )
				{
					// Speed is ANIM_DULATION / m_keepSec for every clip, so the animation length
					// tracks the time the prompt stays open.
					s.speed = ANIM_DULATION / m_keepSec;
				}
				
				m_effect.transform.parent = touchEffParent.transform;
				m_effect.transform.localPosition = Vector3.zero;
				m_effect.transform.localRotation = Quaternion.identity;
				m_effect.transform.localScale = Vector3.one;
				animeEffect.Play();
				
			}
			m_state = LimitedTouchField.State.Active;
			break;
			
		case LimitedTouchField.State.Active:
			
			// The touch is checked before the timeout, so a touch seen on the same frame the time
			// runs out still counts as touched.
			if( m_field.Touched )
			{
				m_touched = true;
				m_touchGrp.TouchTrigger = true;
				OnTouched();
				TermField();
				
			}
			else
			{
				if( Time.time - m_startSec >= m_keepSec )
				{
					OnTimeUp();
					TermField();
				}
			}
			break;

		case LimitedTouchField.State.Finish:
			break;
		}
	}

	/// <summary>
	/// Also reached through Stop. The GetTarget effect is unparented and passed to
	/// SkinshipUtil.FrameOut, while the attached particle is only stopped, unparented and
	/// forgotten.
	/// </summary>
	void TermField()
	{
		if( m_effect != null )
		{
			m_effect.transform.parent = null;
			SkinshipUtil.FrameOut( m_effect );
		}
		
		if(m_atachEff != null)
		{
			m_atachEff.GetComponent<ParticleSystem>().Stop();
			m_atachEff.transform.parent = null;
			m_atachEff = null;
		}
		

		m_field.SetTouchable( false );
		m_state = LimitedTouchField.State.Finish;
	}


	public bool IsFinish
	{
		get { return m_state == LimitedTouchField.State.Finish; }
	}

	public bool IsTouched
	{
		get { return m_touched; }
	}

	protected SkinshipCore Core
	{
		get { return m_core; }
	}

}
