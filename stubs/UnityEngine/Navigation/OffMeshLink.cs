// Stand-in for Unity's UnityEngine.OffMeshLink and OffMeshLinkData: a link's ends and activated kept; agents never cross one.
namespace UnityEngine
{
	/// <summary>
	/// A link between two navmesh points, given by its end transforms.
	/// </summary>
	public sealed class OffMeshLink : Component
	{
		public bool activated { get; set; } = true;

		public Transform startTransform { get; set; }

		public Transform endTransform { get; set; }
	}

	/// <summary>
	/// The link an agent is crossing; agents here never cross one, so it is the default value with no link.
	/// </summary>
	public struct OffMeshLinkData
	{
		public OffMeshLink offMeshLink
		{
			get { return null; }
		}
	}
}
