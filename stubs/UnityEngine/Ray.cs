// Stand-in for Unity's UnityEngine.Ray: an origin and a normalized direction.
namespace UnityEngine
{
	/// <summary>
	/// A half-line from an origin along a direction; the direction is normalized, as in Unity.
	/// </summary>
	[System.Serializable]
	public struct Ray
	{
		Vector3 m_Origin;
		Vector3 m_Direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			m_Origin = origin;
			m_Direction = direction.normalized;
		}

		public Vector3 origin
		{
			get { return m_Origin; }
		}

		/// <summary>Unit-length direction (zero if the ray was made with a zero direction).</summary>
		public Vector3 direction
		{
			get { return m_Direction; }
		}
	}
}
