// Stand-in for Unity's UnityEngine.NavMeshHit: the result of a navmesh query, position only.
namespace UnityEngine
{
	/// <summary>
	/// Where a navmesh query ended.
	/// </summary>
	public struct NavMeshHit
	{
		public Vector3 position { get; set; }
	}
}
