// Stand-in for UnityEngine.Input, Touch and KeyCode: the player reads no input, so nothing is
// pressed (but a key a test's own call presses), there are no touches, no mouse and every axis
// rests at 0.
using System;

namespace UnityEngine
{
	public static class Input
	{
		public static bool multiTouchEnabled { get; } = true;

		public static bool mousePresent
		{
			get { return false; }
		}

		public static Vector3 mousePosition
		{
			get { return Vector3.zero; }
		}

		public static int touchCount
		{
			get { return 0; }
		}

		/// <summary>There are no touches: any index is out of bounds, as in Unity.</summary>
		public static Touch GetTouch(int index)
		{
			throw new ArgumentOutOfRangeException("index", "Index out of bounds.");
		}

		static KeyCode? held;

		/// <summary>Holds pKey down through the next frame, as one press of it would; for a test's own
		/// call only.</summary>
		public static void PressForTest(KeyCode pKey)
		{
			PlayerLoop.NextFrame(() =>
			{
				held = pKey;
				PlayerLoop.NextFrame(() => held = null);
			});
		}

		public static bool GetKey(KeyCode key)
		{
			return held == key;
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return held == key;
		}

		public static bool GetMouseButton(int button)
		{
			return false;
		}

		public static float GetAxis(string axisName)
		{
			return 0f;
		}
	}

	public struct Touch
	{
		public Vector2 position { get; }

		public Vector2 deltaPosition { get; }
	}

	public enum KeyCode
	{
		Escape = 27,
		A = 97,
		D = 100,
		E = 101,
		F = 102,
		P = 112,
		Q = 113,
		R = 114,
		S = 115,
		U = 117,
		W = 119,
		F1 = 282
	}
}
