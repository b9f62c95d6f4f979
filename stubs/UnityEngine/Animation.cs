// Stand-in for the Unity engine (UnityEngine): legacy Animation with its clips and states. A state
// plays on the stepped clock (time goes up with Time.time); a clip that does not loop stops at its
// length. Nothing is posed, and clip events are kept but not sent.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Clamp = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}

	public enum AnimationCullingType
	{
		AlwaysAnimate = 0,
		BasedOnRenderers = 1
	}

	public sealed class AnimationEvent
	{
		public float time;
		public string functionName;
		public string stringParameter;
	}

	public sealed class AnimationClip : Object
	{
		internal readonly List<AnimationEvent> m_events = new List<AnimationEvent>();

		public float length;
		public WrapMode wrapMode;

		public void AddEvent(AnimationEvent evt) { m_events.Add(evt); }
	}

	public sealed class AnimationState
	{
		internal Animation m_owner;
		bool m_enabled;
		float m_time;
		float m_stamp;
		float m_speed = 1f;

		public string name { get; internal set; }
		public AnimationClip clip { get; internal set; }
		public WrapMode wrapMode;
		public float weight = 1f;

		public float length { get { return (object)clip == null ? 0f : clip.length; } }

		/// Stopping the clock when disabled, restarting it when enabled.
		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				m_time = time;
				m_stamp = Time.time;
				m_enabled = value;
			}
		}

		public float speed
		{
			get { return m_speed; }
			set { m_time = time; m_stamp = Time.time; m_speed = value; }
		}

		public float time
		{
			get { return m_enabled ? m_time + (Time.time - m_stamp) * m_speed : m_time; }
			set { m_time = value; m_stamp = Time.time; }
		}

		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}

		internal WrapMode EffectiveWrap
		{
			get
			{
				if (wrapMode != WrapMode.Default) return wrapMode;
				if (m_owner.wrapMode != WrapMode.Default) return m_owner.wrapMode;
				return (object)clip == null ? WrapMode.Default : clip.wrapMode;
			}
		}

		internal bool Playing
		{
			get
			{
				if (!m_enabled) return false;
				WrapMode w = EffectiveWrap;
				if (w == WrapMode.Loop || w == WrapMode.PingPong || w == WrapMode.ClampForever) return true;
				return time < length;
			}
		}
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> m_states = new List<AnimationState>();

		public AnimationClip clip;
		public WrapMode wrapMode;
		public AnimationCullingType cullingType;

		public AnimationState this[string name]
		{
			get
			{
				AnimationState s = State(name);
				if (s != null || (object)m_gameObject == null || !m_gameObject.m_placeholder) return s;
				AddClip(new AnimationClip { name = name }, name);
				return State(name);
			}
		}

		AnimationState State(string name)
		{
			foreach (AnimationState s in m_states)
				if (s.name == name) return s;
			return null;
		}

		public IEnumerator GetEnumerator() { return new List<AnimationState>(m_states).GetEnumerator(); }

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in m_states)
					if (s.Playing) return true;
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			AnimationState s = this[name];
			return s != null && s.Playing;
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			AnimationState s = State(newName);
			if (s == null) m_states.Add(s = new AnimationState { m_owner = this, name = newName });
			s.clip = clip;
		}

		AnimationState DefaultState()
		{
			if (Object.IsNull(clip)) return null;
			if (State(clip.name) == null) AddClip(clip, clip.name);
			return State(clip.name);
		}

		public bool Play() { AnimationState s = DefaultState(); return s != null && Play(s.name); }

		/// Plays the named state from its start and stops the others.
		public bool Play(string animation)
		{
			AnimationState s = this[animation];
			if (s == null) return false;
			foreach (AnimationState o in m_states)
				if (o != s) o.enabled = false;
			s.enabled = false;
			s.time = 0f;
			s.enabled = true;
			return true;
		}

		public void CrossFade(string animation) { Play(animation); }

		public void CrossFade(string animation, float fadeLength) { Play(animation); }

		/// Plays the state when the playing ones have finished (at once when none plays).
		public AnimationState PlayQueued(string animation)
		{
			AnimationState s = this[animation];
			if (s == null) return null;
			if (!isPlaying) Play(animation);
			else m_queued.Add(s);
			return s;
		}

		readonly List<AnimationState> m_queued = new List<AnimationState>();

		public void Stop()
		{
			m_queued.Clear();
			foreach (AnimationState s in m_states) { s.enabled = false; s.time = 0f; }
		}

		public void Stop(string name)
		{
			AnimationState s = this[name];
			if (s != null) { s.enabled = false; s.time = 0f; }
		}

		public void Rewind()
		{
			foreach (AnimationState s in m_states) s.time = 0f;
		}

		/// Poses the object at the current times: nothing to pose here; starts a queued state.
		public void Sample()
		{
			if (m_queued.Count > 0 && !isPlaying)
			{
				AnimationState s = m_queued[0];
				m_queued.RemoveAt(0);
				Play(s.name);
			}
		}

		/// An animation prefab's (a motion file's) own clip: a blank one named after the prefab.
		internal override void FillPlaceholder()
		{
			if ((object)clip == null) clip = new AnimationClip { name = name.Replace("(Clone)", "") };
		}

		internal override void CopyFrom(Component src, Clone map)
		{
			Animation a = (Animation)src;
			clip = a.clip;
			wrapMode = a.wrapMode;
			cullingType = a.cullingType;
			foreach (AnimationState s in a.m_states)
			{
				AddClip(s.clip, s.name);
				this[s.name].wrapMode = s.wrapMode;
				this[s.name].speed = s.speed;
			}
		}
	}
}
