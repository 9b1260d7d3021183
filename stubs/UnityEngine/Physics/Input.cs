// Stand-in for the Unity engine: Input (one finger, mirrored as mouse button 0, and keys), fed by the host.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		// The finger as the current frame sees it.
		private static bool s_touchVisible;
		private static TouchPhase s_phase;
		private static Vector2 s_position;
		private static Vector2 s_positionAtFrameStart;
		private static bool s_mouseDown;
		private static bool s_mouseUp;
		private static Vector3 s_mousePosition = Vector3.zero;

		// Finger changes that must wait for a later frame (a lift right after a press, a press
		// right after a lift), so every phase is seen by one frame, in order. null is a lift.
		private static Queue<Vector2?> s_pending = new Queue<Vector2?>();

		private static HashSet<KeyCode> s_keysHeld = new HashSet<KeyCode>();
		private static HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();
		private static HashSet<KeyCode> s_keysUp = new HashSet<KeyCode>();

		public static int touchCount
		{
			get { return s_touchVisible ? 1 : 0; }
		}

		public static Touch[] touches
		{
			get { return s_touchVisible ? new Touch[] { CurrentTouch() } : new Touch[0]; }
		}

		public static Touch GetTouch(int index)
		{
			if (!s_touchVisible || index != 0)
			{
				throw new ArgumentException("Index out of bounds.");
			}
			return CurrentTouch();
		}

		public static Vector3 mousePosition
		{
			get { return s_mousePosition; }
		}

		public static bool GetMouseButton(int button)
		{
			return button == 0 && s_touchVisible && s_phase != TouchPhase.Ended;
		}

		public static bool GetMouseButtonDown(int button)
		{
			return button == 0 && s_mouseDown;
		}

		public static bool GetMouseButtonUp(int button)
		{
			return button == 0 && s_mouseUp;
		}

		public static bool GetKey(KeyCode key)
		{
			return key == KeyCode.Mouse0 ? GetMouseButton(0) : s_keysHeld.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return key == KeyCode.Mouse0 ? GetMouseButtonDown(0) : s_keysDown.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return key == KeyCode.Mouse0 ? GetMouseButtonUp(0) : s_keysUp.Contains(key);
		}

		/// <summary>
		/// Host entry: the finger touches or moves to a screen position (pixels, origin bottom-left),
		/// or lifts when null. The next frame sees Began for a new touch, Moved or Stationary while
		/// held, Ended once after a lift; later frames see Stationary until it moves again.
		/// </summary>
		public static void EngineSetTouch(Vector2? screenPosition)
		{
			if (s_pending.Count == 0 && TryApply(screenPosition))
			{
				return;
			}
			s_pending.Enqueue(screenPosition);
		}

		/// <summary>
		/// Host entry: the key is down for the next frame (GetKey and GetKeyDown), and GetKeyUp
		/// reports it the frame after.
		/// </summary>
		public static void EngineKey(KeyCode key)
		{
			s_keysHeld.Add(key);
			s_keysDown.Add(key);
		}

		/// <summary>
		/// Host entry: EngineKey by name ("Escape", "space", "a", "7", ...). False for an unknown name.
		/// </summary>
		public static bool EngineKey(string name)
		{
			KeyCode key;
			if (name == null)
			{
				return false;
			}
			if (name.Length == 1 && name[0] >= '0' && name[0] <= '9')
			{
				name = "Alpha" + name;
			}
			if (!Enum.TryParse<KeyCode>(name, true, out key) || !Enum.IsDefined(typeof(KeyCode), key) || key == KeyCode.None)
			{
				return false;
			}
			EngineKey(key);
			return true;
		}

		/// <summary>
		/// Called by the frame loop at the end of every frame: Began and Moved become Stationary, an
		/// Ended touch goes away, one-frame mouse and key states clear, and waiting finger changes
		/// apply.
		/// </summary>
		internal static void EngineEndFrame()
		{
			if (s_touchVisible)
			{
				if (s_phase == TouchPhase.Ended)
				{
					s_touchVisible = false;
				}
				else
				{
					s_phase = TouchPhase.Stationary;
				}
			}
			s_positionAtFrameStart = s_position;
			s_mouseDown = false;
			s_mouseUp = false;

			s_keysUp.Clear();
			s_keysUp.UnionWith(s_keysHeld);
			s_keysHeld.Clear();
			s_keysDown.Clear();

			while (s_pending.Count > 0 && TryApply(s_pending.Peek()))
			{
				s_pending.Dequeue();
			}
		}

		internal static void EngineReset()
		{
			s_touchVisible = false;
			s_phase = TouchPhase.Stationary;
			s_position = Vector2.zero;
			s_positionAtFrameStart = Vector2.zero;
			s_mouseDown = false;
			s_mouseUp = false;
			s_mousePosition = Vector3.zero;
			s_pending.Clear();
			s_keysHeld.Clear();
			s_keysDown.Clear();
			s_keysUp.Clear();
		}

		/// <summary>
		/// Applies a finger change to the coming frame, or gives false when the coming frame must
		/// first show the phase already set (a Began not yet seen before a lift, an Ended not yet
		/// seen before a new press).
		/// </summary>
		private static bool TryApply(Vector2? screenPosition)
		{
			bool fingerDown = s_touchVisible && s_phase != TouchPhase.Ended;
			if (screenPosition.HasValue)
			{
				Vector2 p = screenPosition.Value;
				if (s_touchVisible && s_phase == TouchPhase.Ended)
				{
					return false;
				}
				if (!fingerDown)
				{
					s_touchVisible = true;
					s_phase = TouchPhase.Began;
					s_positionAtFrameStart = p;
					s_mouseDown = true;
				}
				else if (s_phase != TouchPhase.Began)
				{
					s_phase = (p.x == s_positionAtFrameStart.x && p.y == s_positionAtFrameStart.y) ? TouchPhase.Stationary : TouchPhase.Moved;
				}
				s_position = p;
				s_mousePosition = new Vector3(p.x, p.y, 0f);
				return true;
			}
			if (!fingerDown)
			{
				return true;
			}
			if (s_phase == TouchPhase.Began)
			{
				return false;
			}
			s_phase = TouchPhase.Ended;
			s_mouseUp = true;
			return true;
		}

		private static Touch CurrentTouch()
		{
			Vector2 delta = Vector2.zero;
			if (s_phase != TouchPhase.Began)
			{
				delta = new Vector2(s_position.x - s_positionAtFrameStart.x, s_position.y - s_positionAtFrameStart.y);
			}
			return new Touch(0, s_position, delta, s_phase);
		}
	}
}
