// Stand-in for Unity's UnityEngine.Collider, BoxCollider and SphereCollider: shapes kept as axis-aligned world boxes, which the plain physics tests.
using System;

namespace UnityEngine
{
	/// <summary>
	/// A shape on a GameObject. While it is enabled on a live object it is hit by queries and takes part in the fixed
	/// step's trigger and collision messages; its shape is the axis-aligned box around it in world space.
	/// </summary>
	public class Collider : Component
	{
		bool on = true;

		/// <summary>Switching a collider off drops its trigger pairs without OnTriggerExit, as Unity does.</summary>
		public bool enabled
		{
			get { return on; }
			set
			{
				if (!value)
					Physics.Forget(this);
				on = value;
			}
		}

		public bool isTrigger { get; set; }

		/// <summary>The axis-aligned box around the collider in world space.</summary>
		public Bounds bounds
		{
			get { return WorldBounds(); }
		}

		/// <summary>Enabled, not destroyed and on a live object: only then does the collider take part in physics.</summary>
		internal bool participates
		{
			get { return on && !destroyed && owner != null && owner.isLive; }
		}

		/// <summary>The Rigidbody the collider moves with: on its own object or the nearest parent; null when static.</summary>
		internal Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody body = t.gameObject.GetComponent<Rigidbody>();
					if (body != null)
						return body;
				}
				return null;
			}
		}

		internal virtual Bounds WorldBounds()
		{
			return Box(transform, Vector3.zero, Vector3.one);
		}

		/// <summary>The world-space axis-aligned box around a box given in the transform's local space.</summary>
		internal static Bounds Box(Transform t, Vector3 center, Vector3 size)
		{
			Vector3 half = size * 0.5f, min = Vector3.zero, max = Vector3.zero;
			for (int i = 0; i < 8; i++)
			{
				Vector3 corner = t.TransformPoint(center + new Vector3((i & 1) == 0 ? -half.x : half.x, (i & 2) == 0 ? -half.y : half.y, (i & 4) == 0 ? -half.z : half.z));
				min = i == 0 ? corner : Vector3.Min(min, corner);
				max = i == 0 ? corner : Vector3.Max(max, corner);
			}
			return new Bounds((min + max) * 0.5f, max - min);
		}
	}

	/// <summary>A box collider: a box of size around center in the object's local space.</summary>
	public class BoxCollider : Collider
	{
		internal Vector3 center;
		internal Vector3 size = Vector3.one;

		internal override Bounds WorldBounds()
		{
			return Box(transform, center, size);
		}
	}

	/// <summary>A sphere collider, kept as the box around the sphere (radius scaled by the largest axis of scale).</summary>
	public class SphereCollider : Collider
	{
		internal Vector3 center;
		internal float radius = 0.5f;

		internal override Bounds WorldBounds()
		{
			Vector3 scale = transform.lossyScale;
			float r = radius * Math.Max(Math.Abs(scale.x), Math.Max(Math.Abs(scale.y), Math.Abs(scale.z)));
			return new Bounds(transform.TransformPoint(center), Vector3.one * (2f * r));
		}
	}
}
