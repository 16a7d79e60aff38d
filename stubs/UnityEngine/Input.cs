// Stand-in for Unity's UnityEngine.Input: keys, axes and the mouse, as fed by Engine (HoldKey, PressKey, SetAxis, ClickMouse).
namespace UnityEngine
{
	/// <summary>The keys the game reads.</summary>
	public enum KeyCode
	{
		Pause = 19,
		Less = 60,
		Greater = 62,
		LeftBracket = 91,
		Backslash = 92,
		RightBracket = 93,
		O = 111,
		P = 112,
		ScrollLock = 302
	}

	/// <summary>
	/// The state of the keyboard and mouse in this frame.
	/// </summary>
	public sealed class Input
	{
		internal static Vector3 mouse;

		public static bool GetKey(KeyCode key)
		{
			return Engine.keysHeld.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return Engine.keysDown.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return Engine.keysUp.Contains(key);
		}

		public static bool anyKey
		{
			get { return Engine.keysHeld.Count > 0; }
		}

		public static bool anyKeyDown
		{
			get { return Engine.keysDown.Count > 0 || Engine.mouseDown.Count > 0; }
		}

		public static float GetAxis(string axisName)
		{
			float value;
			return Engine.axes.TryGetValue(axisName, out value) ? value : 0f;
		}

		public static bool GetMouseButtonDown(int button)
		{
			return Engine.mouseDown.Contains(button);
		}

		public static Vector3 mousePosition
		{
			get { return mouse; }
		}
	}
}
