// Stand-in for the Unity engine: Input, KeyCode, Touch and TouchPhase. There is no device: the host
// presses a key or the mouse with Input.PressKey / Input.PressMouse (host-facing), the press is seen
// (GetKeyDown, GetMouseButtonDown) during the next frame and cleared at its end. No touches.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Escape = 27,
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled,
	}

	public struct Touch
	{
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
		static bool s_Mouse;

		// Host-facing: the key is down during the next frame.
		public static void PressKey(KeyCode key)
		{
			s_Keys.Add(key);
		}

		// Host-facing: the left mouse button (0) is down during the next frame.
		public static void PressMouse()
		{
			s_Mouse = true;
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return s_Keys.Contains(key);
		}

		public static bool GetMouseButtonDown(int button)
		{
			return button == 0 && s_Mouse;
		}

		public static int touchCount
		{
			get { return 0; }
		}

		public static Touch GetTouch(int index)
		{
			return new Touch();
		}

		// End of a frame (called by the player loop, and by Engine.Reset): presses are over.
		internal static void EndFrame()
		{
			s_Keys.Clear();
			s_Mouse = false;
			ResourceRequest.EndFrame();
		}
	}
}
