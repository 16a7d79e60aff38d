// Stand-in for Unity's UnityEngine.Space: the coordinate space a Transform moves or rotates in.
namespace UnityEngine
{
	/// <summary>
	/// The coordinate space for Transform.Translate and Transform.Rotate, with Unity's values.
	/// </summary>
	public enum Space
	{
		World = 0,
		Self = 1
	}
}
