// Stand-in for live2d.MotionQueueManager of the Live2D Cubism 2 SDK: plays motions by time (the
// frame loop's Time.time). A motion started while others play makes them fade out over their own
// fade-out time; a motion that is not looping ends after its duration.
using System.Collections.Generic;
using UnityEngine;

namespace live2d
{
	public class MotionQueueManager
	{
		private class Entry
		{
			public int no;
			public AMotion motion;
			public float startMsec;
			public float endMsec = -1f;		// -1: まだ終了予定なし
		}

		private static int s_nextNo;

		private List<Entry> m_entries = new List<Entry>();

		private static float NowMsec()
		{
			return Time.time * 1000f;
		}

		/// <summary>
		/// Returns the queue number of the new play, for isFinished.
		/// </summary>
		public int startMotion(AMotion motion, bool autoDelete)
		{
			float now = NowMsec();
			foreach (Entry playing in m_entries) {
				float fadeOutEnd = now + playing.motion.getFadeOut();
				if (playing.endMsec < 0 || fadeOutEnd < playing.endMsec) {
					playing.endMsec = fadeOutEnd;
				}
			}
			Entry entry = new Entry();
			entry.no = ++s_nextNo;
			entry.motion = motion;
			entry.startMsec = now;
			float duration = motion.getDurationMSec();
			if (duration >= 0) {
				entry.endMsec = now + duration;
			}
			m_entries.Add(entry);
			return entry.no;
		}

		/// <summary>
		/// Writes every playing motion into the model; false when nothing played.
		/// </summary>
		public bool updateParam(ALive2DModel model)
		{
			float now = NowMsec();
			m_entries.RemoveAll(delegate(Entry e) { return e.endMsec >= 0 && now >= e.endMsec; });
			bool updated = false;
			foreach (Entry entry in m_entries) {
				float elapsed = now - entry.startMsec;
				float weight = 1f;
				int fadeIn = entry.motion.getFadeIn();
				if (fadeIn > 0 && elapsed < fadeIn) {
					weight = elapsed / fadeIn;
				}
				int fadeOut = entry.motion.getFadeOut();
				if (entry.endMsec >= 0 && fadeOut > 0 && entry.endMsec - now < fadeOut) {
					weight *= (entry.endMsec - now) / fadeOut;
				}
				entry.motion.updateParamExe(model, elapsed, weight);
				updated = true;
			}
			return updated;
		}

		public bool isFinished(int motionQueueEntNo)
		{
			float now = NowMsec();
			Entry entry = m_entries.Find(delegate(Entry e) { return e.no == motionQueueEntNo; });
			return entry == null || (entry.endMsec >= 0 && now >= entry.endMsec);
		}

		public void stopAllMotions()
		{
			m_entries.Clear();
		}
	}
}
