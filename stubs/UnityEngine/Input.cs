// Stand-in for the Unity engine (UnityEngine): Input (touches and the mouse). The host or a test
// queues input with SimulateTouch / SimulateTap / SimulateHold / SimulateDrag; each queued state
// is the input of one frame.
// A touch is mirrored on mouse button 0 (Began = down, Ended/Canceled = up) and mousePosition.
// SimulateKey queues a key (only Escape, the Android back key) for one frame's GetKeyDown.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public struct Touch
	{
		internal Vector2 m_position;
		internal TouchPhase m_phase;

		public Vector2 position { get { return m_position; } }
		public TouchPhase phase { get { return m_phase; } }
	}

	public enum KeyCode
	{
		Escape = 27
	}

	public sealed class Input
	{
		static readonly Queue<Touch?> s_queue = new Queue<Touch?>();
		static Touch[] s_touches = new Touch[0];
		static Vector3 s_mousePosition;
		static bool s_button, s_down, s_up;
		static readonly Queue<KeyCode> s_keyQueue = new Queue<KeyCode>();
		static readonly List<KeyCode> s_keysDown = new List<KeyCode>();

		/// Queues one frame with a touch at the screen point (pixels, origin bottom left).
		public static void SimulateTouch(Vector2 position, TouchPhase phase)
		{
			s_queue.Enqueue(new Touch { m_position = position, m_phase = phase });
		}

		/// Queues a tap: a frame with the touch Began, then a frame with it Ended.
		public static void SimulateTap(Vector2 position)
		{
			SimulateTouch(position, TouchPhase.Began);
			SimulateTouch(position, TouchPhase.Ended);
		}

		/// Queues a finger resting at the point: Began, frames frames Stationary, then Ended.
		public static void SimulateHold(Vector2 position, int frames)
		{
			SimulateTouch(position, TouchPhase.Began);
			for (int i = 0; i < frames; i++) SimulateTouch(position, TouchPhase.Stationary);
			SimulateTouch(position, TouchPhase.Ended);
		}

		/// Queues a finger put down at from and moved in a straight line to to over frames frames
		/// (Moved), then lifted there (Ended).
		public static void SimulateDrag(Vector2 from, Vector2 to, int frames)
		{
			SimulateTouch(from, TouchPhase.Began);
			for (int i = 1; i <= frames; i++) SimulateTouch(Vector2.Lerp(from, to, (float)i / frames), TouchPhase.Moved);
			SimulateTouch(to, TouchPhase.Ended);
		}

		internal static void BeginFrame()
		{
			s_down = s_up = false;
			s_keysDown.Clear();
			if (s_keyQueue.Count > 0) s_keysDown.Add(s_keyQueue.Dequeue());
			if (s_queue.Count == 0)
			{
				s_touches = new Touch[0];
				s_button = false;
				return;
			}
			Touch? t = s_queue.Dequeue();
			if (t == null) { s_touches = new Touch[0]; s_button = false; return; }
			Touch touch = t.Value;
			s_touches = new[] { touch };
			s_mousePosition = touch.m_position;
			s_down = touch.m_phase == TouchPhase.Began;
			s_up = touch.m_phase == TouchPhase.Ended || touch.m_phase == TouchPhase.Canceled;
			s_button = touch.m_phase != TouchPhase.Ended && touch.m_phase != TouchPhase.Canceled;
		}

		internal static void ResetState()
		{
			s_queue.Clear();
			s_touches = new Touch[0];
			s_mousePosition = Vector3.zero;
			s_button = s_down = s_up = false;
			s_keyQueue.Clear();
			s_keysDown.Clear();
		}

		public static int touchCount { get { return s_touches.Length; } }
		public static Touch[] touches { get { return (Touch[])s_touches.Clone(); } }
		public static Touch GetTouch(int index) { return s_touches[index]; }
		public static Vector3 mousePosition { get { return s_mousePosition; } }
		public static bool GetMouseButton(int button) { return button == 0 && s_button; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && s_down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && s_up; }

		/// Keys: only the Android back key (Escape) can be simulated (SimulateKey).
		public static bool GetKeyDown(KeyCode key) { return s_keysDown.Contains(key); }

		/// Queues a key press for the next frame's GetKeyDown.
		public static void SimulateKey(KeyCode key) { s_keyQueue.Enqueue(key); }
	}
}
