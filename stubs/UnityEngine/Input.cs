// Stand-in for UnityEngine.Input: the keys and touches the host feeds, one frame at a time (Engine.PressKey, Engine.SetTouches).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { Space = 32, F = 102, G = 103, H = 104, RightArrow = 275, LeftArrow = 276, Escape = 27 }

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static HashSet<KeyCode> next = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
		static Touch[] nextTouches, touches = new Touch[0];

		internal static void Press(KeyCode key) { next.Add(key); }
		internal static void SetTouches(Touch[] t) { nextTouches = t; }

		// What was fed since the last frame holds for this frame only.
		internal static void BeginFrame()
		{
			var t = down; down = next; next = t; next.Clear();
			touches = nextTouches ?? new Touch[0];
			nextTouches = null;
		}

		internal static void Reset() { next.Clear(); down.Clear(); nextTouches = null; touches = new Touch[0]; }

		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static int touchCount { get { return touches.Length; } }
		public static Touch GetTouch(int index) { return touches[index]; }
	}
}
