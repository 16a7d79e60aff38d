// Stand-in for Unity's UnityEngine.Cursor: the lock state and visibility are kept, nothing is shown.
namespace UnityEngine
{
	/// <summary>How the mouse cursor is held.</summary>
	public enum CursorLockMode
	{
		None = 0,
		Locked = 1
	}

	/// <summary>The mouse cursor.</summary>
	public sealed class Cursor
	{
		public static CursorLockMode lockState { get; set; }

		public static bool visible { get; set; }
	}
}
