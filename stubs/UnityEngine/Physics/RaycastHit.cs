// Stand-in for Unity's UnityEngine.RaycastHit: what a ray or line query hit.
namespace UnityEngine
{
	/// <summary>What a ray query hit: the point, the normal of the box face it entered, the collider and the distance.</summary>
	public struct RaycastHit
	{
		internal Vector3 m_Point, m_Normal;
		internal float distance;
		internal Collider collider;

		public Vector3 point
		{
			get { return m_Point; }
		}

		public Vector3 normal
		{
			get { return m_Normal; }
		}

		/// <summary>The hit collider's Rigidbody's transform, or the collider's own when it has none (as in Unity).</summary>
		public Transform transform
		{
			get
			{
				if (collider == null)
					return null;
				Rigidbody body = collider.attachedRigidbody;
				return body != null ? body.transform : collider.transform;
			}
		}
	}
}
