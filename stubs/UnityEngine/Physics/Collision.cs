// Stand-in for Unity's UnityEngine.Collision and ContactPoint: what OnCollisionEnter is given.
namespace UnityEngine
{
	/// <summary>
	/// What OnCollisionEnter is given: the other collider, its body's object (or its own when it has no body) and the
	/// contact where they met.
	/// </summary>
	public class Collision
	{
		readonly Collider other;
		readonly ContactPoint[] points;

		internal Collision(Collider other, ContactPoint contact)
		{
			this.other = other;
			points = new[] { contact };
		}

		public Collider collider
		{
			get { return other; }
		}

		/// <summary>One contact: a point on the face met, with that face's normal pointing towards the receiver.</summary>
		public ContactPoint[] contacts
		{
			get { return points; }
		}

		/// <summary>The other's Rigidbody's object, or the other collider's when it has no Rigidbody (as in Unity).</summary>
		public GameObject gameObject
		{
			get { return transform.gameObject; }
		}

		public Transform transform
		{
			get
			{
				Rigidbody body = other.attachedRigidbody;
				return body != null ? body.transform : other.transform;
			}
		}
	}

	/// <summary>A point where two colliders meet, with the surface normal there.</summary>
	public struct ContactPoint
	{
		readonly Vector3 m_Point, m_Normal;

		internal ContactPoint(Vector3 point, Vector3 normal)
		{
			m_Point = point;
			m_Normal = normal;
		}

		public Vector3 point
		{
			get { return m_Point; }
		}

		public Vector3 normal
		{
			get { return m_Normal; }
		}
	}
}
