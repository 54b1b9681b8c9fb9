// Stand-in for the Unity engine: Input. The host delivers what the touch screen and keys would: a key pressed or a
// tap (a mouse button down and up at a point) lasts one frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		private static readonly HashSet<KeyCode> _keysDown = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> _keysUp = new HashSet<KeyCode>();
		private static readonly HashSet<int> _buttonsDown = new HashSet<int>();
		private static readonly HashSet<int> _buttonsUp = new HashSet<int>();
		private static readonly List<System.Action> _next = new List<System.Action>();

		public static Vector3 mousePosition { get; set; }

		public static bool GetKeyDown(KeyCode key)
		{
			return _keysDown.Contains(key);
		}

		public static bool GetKeyDown(string name)
		{
			return System.Enum.TryParse(name, true, out KeyCode key) && GetKeyDown(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return _keysUp.Contains(key);
		}

		public static bool GetMouseButtonDown(int button)
		{
			return _buttonsDown.Contains(button);
		}

		public static bool GetMouseButtonUp(int button)
		{
			return _buttonsUp.Contains(button);
		}

		/// <summary>The host: a key goes down this frame and up the next.</summary>
		public static void PressKey(KeyCode key)
		{
			_keysDown.Add(key);
			_next.Add(() => _keysUp.Add(key));
		}

		/// <summary>The host: a touch at a screen point goes down this frame and up the next.</summary>
		public static void Tap(Vector3 position)
		{
			Press(position);
			Release();
		}

		/// <summary>The host: a touch at a screen point goes down this frame and stays down until released.</summary>
		public static void Press(Vector3 position)
		{
			mousePosition = position;
			_buttonsDown.Add(0);
		}

		/// <summary>The host: the touch goes up the next frame.</summary>
		public static void Release()
		{
			_next.Add(() => _buttonsUp.Add(0));
		}

		/// <summary>The host: the touch moves to a screen point the next frame, rests there the frame after and goes up then (a drag).</summary>
		public static void Release(Vector3 position)
		{
			_next.Add(() =>
			{
				mousePosition = position;
				_next.Add(Release);
			});
		}

		internal static void EndFrame()
		{
			_keysDown.Clear();
			_keysUp.Clear();
			_buttonsDown.Clear();
			_buttonsUp.Clear();
			System.Action[] actions = _next.ToArray();
			_next.Clear();
			foreach (System.Action action in actions)
				action();
		}
	}
}
