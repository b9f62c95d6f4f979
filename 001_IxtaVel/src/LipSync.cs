/*
 * Drives a model's mouth opening from keyframed lip data. The constructor starts an asynchronous
 * load through the scenario resource manager, and Update steps a Loading/Play/Idle state machine
 * each frame. While playing, the time since Play becomes a mouth-open value that is sent to the
 * model, and the mouth is closed when the last keyframe ends or Stop is called.
 */
using UnityEngine;
using System.IO;

public class LipSync
{
	private const string LIP_DATA_EXT = "lip";

	private enum State
	{
		Loading = 0,
		Play,
		Idle
	}
	private State m_state;

	public class Keyfame
	{
		public int mouthType;
		public float startTime;
		public float endTime;

		public Keyfame() {
		}

		public void Load(BinaryReader br)
		{
			mouthType = br.ReadInt32();
			startTime = br.ReadSingle();
			endTime = br.ReadSingle();
		}
	}

	public class LipsyncData
	{
		private const int NUM_LIPTYPE = 6;
		/// <summary>
		/// Mouth-open amount per mouthType; keyframe mouthType values index this table directly, so
		/// they must lie in 0..5.
		/// </summary>
		private readonly float[] LIP_PARAM = new float[] {
			0.0f, // 0
			1.0f, // 1
			0.6f, // 2
			0.2f, // 3
			0.8f, // 4
			0.4f, // 5
		};
		private const float FADE_SEC = 0.25f;

		private int m_numKeyframes;
		private Keyfame[] m_keyframes;
		private float m_defaultLip;
		/// <summary>
		/// Resource handle held while the lip file loads; -1 means none is held, and AfterLoad and
		/// Term reset it to that.
		/// </summary>
		private int m_handle = -1;

		public LipsyncData() {
		}
		
		public void Term()
		{
			var resManager = ScenarioCore.GetInstance().Backstage.ResManager;
			if (m_handle != -1)
			{
				resManager.Unload(m_handle);
				m_handle = -1;
			}
		}

		public void Load(string filePath)
		{
			var resManager = ScenarioCore.GetInstance().Backstage.ResManager;
			if (m_handle != -1)
			{
				// Releases an earlier request first, so a repeated Load does not keep the old
				// resource.
				resManager.Unload(m_handle);
			}
			m_handle = resManager.Load(filePath, true);
		}

		public bool CheckLoad()
		{
			var resManager = ScenarioCore.GetInstance().Backstage.ResManager;
			return resManager.IsDone(m_handle);
		}

		public bool AfterLoad()
		{
			var resManager = ScenarioCore.GetInstance().Backstage.ResManager;
			var textAsset = resManager.GetObject(m_handle) as TextAsset;
			if (textAsset == null) {
				// Returning false keeps LoadingStep in Loading, so the check repeats on the next
				// Update.
				return false;
			}
			// Layout: an Int32 keyframe count, then that many records of Int32 mouthType, Single
			// startTime and Single endTime; a count of 0 or less leaves no keyframes.
			using (var ms = new MemoryStream(textAsset.bytes)) {
				using (var br = new BinaryReader(ms)) {
					m_numKeyframes = br.ReadInt32();
					if (m_numKeyframes > 0) {
						m_keyframes = new Keyfame[m_numKeyframes];
						for (int i = 0; i < m_numKeyframes; ++i) {
							m_keyframes[i] = new Keyfame();
							m_keyframes[i].Load(br);
						}
					}
				}
			}
			resManager.Unload(m_handle);
			m_handle = -1;
			return true;
		}

		public float GetLip(float curSec) {
			if (m_numKeyframes <= 0)
			{
				return 0.0f;
			}
			// Picks the first keyframe, in stored order, whose endTime is after curSec.
			int currentIndex = 0;
			for (int i = 0; i < m_numKeyframes; ++i) {
				if (curSec < m_keyframes[i].endTime) {
					currentIndex = i;
					break;
				}
			}
			float diff = curSec - m_keyframes[currentIndex].startTime;
			float fadeStart = Mathf.Max(0.0f, m_keyframes[currentIndex].endTime - m_keyframes[currentIndex].startTime - FADE_SEC);
			float result = 0.0f;
			// Fade-in is tested first, so it wins in keyframes shorter than two fades. Example:
			// previous mouthType 2 (0.6), current 1 (1.0), start 1.0, end 2.0, curSec 1.1 gives
			// diff 0.1, weight 0.4, result 0.76.
			if (diff < FADE_SEC) {
				float from;
				if (currentIndex == 0) {
					from = m_defaultLip;
				} else {
					from = LIP_PARAM[m_keyframes[currentIndex - 1].mouthType];
				}
				float to = LIP_PARAM[m_keyframes[currentIndex].mouthType];
				float weight = diff / FADE_SEC;
				result = Mathf.Lerp(from, to, weight);
			} else if (diff > fadeStart) {
				float from = LIP_PARAM[m_keyframes[currentIndex].mouthType];
				float to;
				if (currentIndex == m_numKeyframes - 1) {
					to = m_defaultLip;
				} else {
					to = LIP_PARAM[m_keyframes[currentIndex + 1].mouthType];
				}
				float weight = (diff - fadeStart) / FADE_SEC;
				result = Mathf.Lerp(from, to, weight);
			} else {
				result = LIP_PARAM[m_keyframes[currentIndex].mouthType];
			}

			return result;
		}

		public bool IsOver(float curSec) {
			if (m_numKeyframes <= 0)
			{
				return true;
			}
			return m_keyframes[m_numKeyframes - 1].endTime <= curSec;
		}
	}

	private LipsyncData m_lipData;
	private float m_startSec;
	private bool m_waitUpdate;

	public LipSync(string lipLabel) {
		m_lipData = new LipsyncData();
		m_lipData.Load(string.Format("{0}{1}.{2}", "Scenario/Lip/", lipLabel, LIP_DATA_EXT));
		m_state = State.Loading;
	}

	public void Term() {
		if (m_lipData != null) {
			m_lipData.Term();
			m_lipData = null;
		}
	}

	public void Update(L2dModelController l2dModel, SoundWorker soundWorker) {
		// Without a sound worker nothing advances, loading included.
		if (soundWorker == null) {
			return;
		}
		switch (m_state) {
		case State.Loading:
			LoadingStep();
			break;
		case State.Play:
			PlayStep(l2dModel);
			break;
		case State.Idle:
			break;
        default:
			DebugUtil.LogError("Invalid state: " + m_state);
			break;
		}
	}

	private void LoadingStep() {
		if (!m_lipData.CheckLoad()) {
			return;
		}
		if (!m_lipData.AfterLoad()) {
			return;
		}
		// m_waitUpdate is set by a Play call made during loading, so playback starts once the data
		// is parsed.
		if (m_waitUpdate) {
			m_state = State.Play;
		} else {
			m_state = State.Idle;
		}
	}

	private void PlayStep(L2dModelController l2dModel) {
		// Measured from the Play call, so time spent loading counts against the lip timeline.
		float diff = Time.time - m_startSec;
		if (m_lipData.IsOver(diff)) {
			Reset(l2dModel);
		} else {
			float mouthOpen = m_lipData.GetLip(diff);
			l2dModel.SetMouthOpen(mouthOpen);
		}
	}

	private void Reset(L2dModelController l2dModel) {
		m_state = State.Idle;
		l2dModel.SetMouthOpen(0.0f);
	}

	//****************************************
	// public method
	//****************************************

	public void Play(string lipLabel) {
		if (IsLoading) {
			m_waitUpdate = true;
		} else {
			m_state = State.Play;
		}
		m_startSec = Time.time;
	}

	public void Stop(L2dModelController l2dModel) {
		Reset(l2dModel);
	}

	//****************************************
	// getter/setter
	//****************************************
	
	public bool IsLoading {
		get { return m_state == State.Loading; }
	}
}
