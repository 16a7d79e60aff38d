// Stand-in for Unity's UnityEngine.NavMeshObstacle: kept for enabled, carves nothing.
namespace UnityEngine
{
	/// <summary>
	/// An obstacle agents would avoid; agents here move in straight lines, so it only has enabled.
	/// </summary>
	public sealed class NavMeshObstacle : Behaviour
	{
	}
}
