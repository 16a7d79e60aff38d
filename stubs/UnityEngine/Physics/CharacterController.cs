// Stand-in for Unity's UnityEngine.CharacterController, CollisionFlags and ControllerColliderHit: Move shifts the transform and stands it on solid colliders below it; walls do not block.
using System;

namespace UnityEngine
{
	/// <summary>
	/// A capsule mover, kept as a box of 2*radius by height by 2*radius around center. Move shifts the transform by the
	/// motion, then, moving down, stands it on the highest solid collider it came down onto (or stepped up onto by at
	/// most stepOffset): that sets CollisionFlags.Below and isGrounded and sends OnControllerColliderHit. A move with no
	/// downward part touches nothing below, as in Unity.
	/// </summary>
	public class CharacterController : Collider
	{
		[NonSerialized] CollisionFlags flags;
		[NonSerialized] bool grounded;
		[NonSerialized] Vector3 lastVelocity;
		internal float stepOffset = 0.3f;

		public Vector3 center { get; set; }

		public float height { get; set; } = 2f;

		public float radius { get; set; } = 0.5f;

		/// <summary>Kept; the game compares its ground normal against it.</summary>
		public float slopeLimit { get; set; } = 45f;

		/// <summary>What the last Move touched: Below when it ended standing on something.</summary>
		public CollisionFlags collisionFlags
		{
			get { return flags; }
		}

		/// <summary>Whether the last Move ended standing on something.</summary>
		public bool isGrounded
		{
			get { return grounded; }
		}

		/// <summary>The last Move's actual displacement over that frame's deltaTime.</summary>
		public Vector3 velocity
		{
			get { return lastVelocity; }
		}

		internal override Bounds WorldBounds()
		{
			Vector3 scale = transform.lossyScale;
			float r = radius * Math.Max(Math.Abs(scale.x), Math.Abs(scale.z));
			float h = Math.Max(height * Math.Abs(scale.y), 2f * r);
			return new Bounds(transform.TransformPoint(center), new Vector3(2f * r, h, 2f * r));
		}

		/// <summary>
		/// Moves by the motion and lands on a solid collider below, if any. A controller that is disabled or not live
		/// does not move and returns CollisionFlags.None, as in Unity.
		/// </summary>
		public CollisionFlags Move(Vector3 motion)
		{
			if (!participates)
				return CollisionFlags.None;
			Vector3 before = transform.position;
			float lastBottom = bounds.min.y;
			transform.position = before + motion;
			Bounds box = bounds;
			Collider ground = null;
			float top = float.NegativeInfinity;
			foreach (Collider c in Physics.Active())
			{
				if (c.isTrigger || Within(c.transform))
					continue;
				Bounds b = c.bounds;
				if (b.max.x <= box.min.x || b.min.x >= box.max.x || b.max.z <= box.min.z || b.min.z >= box.max.z)
					continue;
				if (b.max.y > lastBottom + stepOffset || b.max.y < box.min.y - 1e-4f || b.max.y <= top)
					continue;
				ground = c;
				top = b.max.y;
			}
			if (motion.y >= 0f)
				ground = null;
			grounded = ground != null;
			flags = grounded ? CollisionFlags.Below : CollisionFlags.None;
			if (grounded)
				transform.position += Vector3.up * (top - box.min.y);
			float dt = Time.deltaTime;
			lastVelocity = dt > 0f ? (transform.position - before) / dt : Vector3.zero;
			if (grounded)
			{
				Bounds b = ground.bounds;
				Vector3 point = new Vector3(Mathf.Clamp(box.center.x, b.min.x, b.max.x), top, Mathf.Clamp(box.center.z, b.min.z, b.max.z));
				Messages.Send(owner, "OnControllerColliderHit", new ControllerColliderHit(ground, point, Vector3.up));
			}
			return flags;
		}

		/// <summary>True for the controller's own transform and those under it, which it does not stand on.</summary>
		bool Within(Transform t)
		{
			for (; t != null; t = t.parent)
				if (t == transform)
					return true;
			return false;
		}
	}

	/// <summary>The sides a CharacterController.Move touched, as bits.</summary>
	[Flags]
	public enum CollisionFlags
	{
		None = 0,
		Below = 4,
	}

	/// <summary>What OnControllerColliderHit is given: the collider a Move stood on, the point and the surface normal.</summary>
	public class ControllerColliderHit
	{
		internal readonly Collider collider;
		readonly Vector3 m_Point, m_Normal;

		internal ControllerColliderHit(Collider collider, Vector3 point, Vector3 normal)
		{
			this.collider = collider;
			m_Point = point;
			m_Normal = normal;
		}

		public GameObject gameObject
		{
			get { return collider.gameObject; }
		}

		public Transform transform
		{
			get { return collider.transform; }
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
