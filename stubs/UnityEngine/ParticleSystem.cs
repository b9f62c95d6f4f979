// Stand-in for the Unity engine (UnityEngine): ParticleSystem, keeping its settings and its
// particles as set. A played system is playing for startDelay + duration seconds of the stepped
// clock (for ever when loop); no particles are made. A blank one (a placeholder's) has no
// particles to emit: its duration is 0, so it is done once its start delay has passed.
namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position;
			public float size;
		}

		Particle[] m_particles = new Particle[0];
		bool m_playing;
		float m_startedAt;

		public float startDelay;
		public bool enableEmission = true;
		public bool playOnAwake = true;
		/// A blank system is a one-shot effect.
		public bool loop;
		internal float duration = 5f;

		public void Play()
		{
			m_playing = true;
			m_startedAt = Time.time;
		}

		public void Stop() { m_playing = false; }

		public bool isPlaying
		{
			get { return m_playing && (loop || Time.time - m_startedAt < startDelay + duration); }
		}

		/// Still emitting (no particles are made here).
		public bool IsAlive() { return isPlaying; }

		public int particleCount { get { return m_particles.Length; } }

		public int GetParticles(Particle[] particles)
		{
			int n = System.Math.Min(particles.Length, m_particles.Length);
			System.Array.Copy(m_particles, particles, n);
			return n;
		}

		public void SetParticles(Particle[] particles, int size)
		{
			m_particles = new Particle[System.Math.Min(size, particles.Length)];
			System.Array.Copy(particles, m_particles, m_particles.Length);
		}

		/// A blank system keeps playOnAwake (CharacterEffect checks it) but waits to be played (an
		/// effect pool takes a playing one as busy): it counts as woken, so waking plays nothing.
		bool m_blank;

		internal override void FillPlaceholder() { m_blank = m_awoken = true; duration = 0f; }

		internal override void CopyFrom(Component src, Clone map)
		{
			ParticleSystem p = (ParticleSystem)src;
			startDelay = p.startDelay;
			enableEmission = p.enableEmission;
			playOnAwake = p.playOnAwake;
			loop = p.loop;
			duration = p.duration;
			m_blank = p.m_blank;
			m_awoken |= m_blank;
		}
	}
}
