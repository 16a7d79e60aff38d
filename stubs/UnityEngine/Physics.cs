// Stand-in for Unity's UnityEngine.Physics and QueryTriggerInteraction: ray, line and sphere queries against colliders' world boxes, and the fixed step's plain bodies, OnCollisionEnter and trigger messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Plain physics over axis-aligned boxes. Queries test every enabled collider on a live object (triggers
	/// included); Simulate, run each fixed step, moves the bodies, sends OnCollisionEnter when a body comes to
	/// overlap a solid collider and OnTriggerEnter/Stay/Exit for overlapping pairs with a trigger and a body or
	/// CharacterController.
	/// </summary>
	public sealed class Physics
	{
		const int DefaultRaycastLayers = ~(1 << 2);
		const int AllLayers = -1;
		static readonly Vector3 earthGravity = new Vector3(0f, -9.81f, 0f);
		static readonly List<Pair> triggerPairs = new List<Pair>();
		static readonly List<Pair> touching = new List<Pair>();

		/// <summary>Acceleration the step gives bodies with useGravity.</summary>
		public static Vector3 gravity { get; set; } = earthGravity;

		/// <summary>Forgets gravity changes, trigger pairs and touching bodies (for Engine.Reset).</summary>
		internal static void ResetState()
		{
			gravity = earthGravity;
			triggerPairs.Clear();
			touching.Clear();
		}

		/// <summary>Drops a collider's pairs without messages: re-enabled while overlapping, it enters afresh.</summary>
		internal static void Forget(Collider collider)
		{
			triggerPairs.RemoveAll(p => p.Has(collider));
			touching.RemoveAll(p => p.Has(collider));
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance)
		{
			RaycastHit hit;
			return Cast(origin, direction, maxDistance, DefaultRaycastLayers, out hit);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
		{
			return Cast(origin, direction, float.PositiveInfinity, DefaultRaycastLayers, out hitInfo);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			return Cast(ray.origin, ray.direction, float.PositiveInfinity, DefaultRaycastLayers, out hitInfo);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			return Cast(ray.origin, ray.direction, maxDistance, DefaultRaycastLayers, out hitInfo);
		}

		public static bool Linecast(Vector3 start, Vector3 end, int layerMask)
		{
			RaycastHit hit;
			return Linecast(start, end, out hit, layerMask);
		}

		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask)
		{
			return Cast(start, end - start, (end - start).magnitude, layerMask, out hitInfo);
		}

		public static bool CheckSphere(Vector3 position, float radius, int layerMask)
		{
			return OverlapSphere(position, radius, layerMask, QueryTriggerInteraction.Collide).Length > 0;
		}

		/// <summary>The colliders on every layer whose box is within the radius of the position.</summary>
		public static Collider[] OverlapSphere(Vector3 position, float radius)
		{
			return OverlapSphere(position, radius, AllLayers, QueryTriggerInteraction.Collide);
		}

		/// <summary>The colliders in the mask whose box is within the radius; triggers unless queryTriggerInteraction is Ignore (1).</summary>
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
		{
			List<Collider> found = new List<Collider>();
			foreach (Collider c in Active())
				if (InMask(c, layerMask) && (!c.isTrigger || (int)queryTriggerInteraction != 1) && (c.bounds.ClosestPoint(position) - position).sqrMagnitude <= radius * radius)
					found.Add(c);
			return found.ToArray();
		}

		/// <summary>
		/// The nearest box in the mask that the ray enters within maxDistance. As in Unity, a collider the ray starts
		/// inside is not hit.
		/// </summary>
		static bool Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, out RaycastHit hit)
		{
			hit = default(RaycastHit);
			float length = direction.magnitude;
			if (length < 1e-9f)
				return false;
			Vector3 dir = direction / length;
			bool found = false;
			foreach (Collider c in Active())
			{
				float t;
				Vector3 normal;
				if (!InMask(c, layerMask) || !Enter(c.bounds, origin, dir, out t, out normal) || t > maxDistance || (found && t >= hit.distance))
					continue;
				found = true;
				hit = new RaycastHit { m_Point = origin + dir * t, m_Normal = normal, distance = t, collider = c };
			}
			return found;
		}

		/// <summary>Where a ray from outside the box enters it (slab test), with the normal of the face entered.</summary>
		static bool Enter(Bounds box, Vector3 origin, Vector3 dir, out float enter, out Vector3 normal)
		{
			enter = float.NegativeInfinity;
			normal = Vector3.zero;
			float exit = float.PositiveInfinity;
			for (int k = 0; k < 3; k++)
			{
				float o = At(origin, k), d = At(dir, k), lo = At(box.min, k), hi = At(box.max, k);
				if (Math.Abs(d) < 1e-9f)
				{
					if (o < lo || o > hi)
						return false;
					continue;
				}
				float t1 = (lo - o) / d, t2 = (hi - o) / d;
				if (Math.Min(t1, t2) > enter)
				{
					enter = Math.Min(t1, t2);
					normal = Axis(k, d > 0f ? -1f : 1f);
				}
				exit = Math.Min(exit, Math.Max(t1, t2));
			}
			return enter >= 0f && enter <= exit;
		}

		static bool InMask(Collider c, int layerMask)
		{
			return (layerMask & (1 << c.gameObject.layer)) != 0;
		}

		/// <summary>Every collider that takes part: enabled, on a live object.</summary>
		internal static List<Collider> Active()
		{
			List<Collider> found = new List<Collider>();
			foreach (GameObject go in Engine.LiveObjects())
				if (go.isLive)
					foreach (Component c in go.components)
					{
						Collider collider = c as Collider;
						if (collider != null && collider.participates)
							found.Add(collider);
					}
			return found;
		}

		/// <summary>
		/// One fixed step: bodies move and are pushed out of solids, OnCollisionEnter goes to pairs that began to touch,
		/// then OnTriggerEnter/Stay/Exit to the trigger pairs.
		/// </summary>
		internal static void Simulate()
		{
			float dt = Time.deltaTime;
			List<Contact> contacts = new List<Contact>();
			List<Collider> colliders = Active();
			List<Rigidbody> bodies = colliders.ConvertAll(c => c.attachedRigidbody);
			foreach (GameObject go in Engine.LiveObjects())
				if (go.isLive)
					foreach (Component c in go.components.ToArray())
					{
						Rigidbody body = c as Rigidbody;
						if (body != null && !body.destroyed)
						{
							Vector3 move = body.Step(dt);
							if (!body.isKinematic)
								Resolve(body, move, colliders, bodies, contacts);
						}
					}
			SendCollisions(contacts);
			SendTriggers();
		}

		/// <summary>
		/// Pushes the body's solid colliders out of the solid colliders they overlap (back the way they came, or the
		/// shallowest way when they were already inside), stopping its velocity into them. Colliders of other dynamic
		/// bodies are touched but not pushed against; a body frozen by its constraints touches but is not pushed.
		/// </summary>
		static void Resolve(Rigidbody body, Vector3 move, List<Collider> colliders, List<Rigidbody> bodies, List<Contact> contacts)
		{
			for (int i = 0; i < colliders.Count; i++)
			{
				Collider own = colliders[i];
				if (own.isTrigger || bodies[i] != body)
					continue;
				for (int j = 0; j < colliders.Count; j++)
				{
					Collider other = colliders[j];
					Rigidbody otherBody = bodies[j];
					if (other.isTrigger || otherBody == body)
						continue;
					Bounds a = own.bounds, b = other.bounds;
					if (!Overlap(a, b))
						continue;
					int axis;
					float sign, depth;
					Separation(a, b, move, out axis, out sign, out depth);
					Vector3 normal = Axis(axis, sign);
					Vector3 lo = Vector3.Max(a.min, b.min), hi = Vector3.Min(a.max, b.max), point = (lo + hi) * 0.5f;
					point += normal * ((sign > 0f ? At(b.max, axis) : At(b.min, axis)) - At(point, axis));
					Pair pair = new Pair(own, other);
					if (!contacts.Exists(x => x.pair.Same(pair)))
						contacts.Add(new Contact { pair = pair, point = point, normal = normal });
					if ((otherBody != null && otherBody.dynamic) || !body.dynamic)
						continue;
					body.transform.position += normal * depth;
					if (Vector3.Dot(body.velocity, normal) < 0f)
						body.velocity -= normal * Vector3.Dot(body.velocity, normal);
				}
			}
		}

		/// <summary>The axis and side to push a out of b: a side it was clear of before the move, the shallowest such.</summary>
		static void Separation(Bounds a, Bounds b, Vector3 move, out int axis, out float sign, out float depth)
		{
			axis = 1;
			sign = 1f;
			depth = float.PositiveInfinity;
			for (int pass = 0; pass < 2 && float.IsPositiveInfinity(depth); pass++)
				for (int k = 0; k < 3; k++)
				{
					float up = At(b.max, k) - At(a.min, k), down = At(a.max, k) - At(b.min, k);
					bool wasAbove = At(a.min, k) - At(move, k) >= At(b.max, k) - 1e-4f;
					bool wasBelow = At(a.max, k) - At(move, k) <= At(b.min, k) + 1e-4f;
					if ((pass == 1 || wasAbove) && up < depth)
					{
						axis = k;
						sign = 1f;
						depth = up;
					}
					if ((pass == 1 || wasBelow) && down < depth)
					{
						axis = k;
						sign = -1f;
						depth = down;
					}
				}
		}

		static void SendCollisions(List<Contact> contacts)
		{
			List<Pair> began = new List<Pair>();
			foreach (Contact contact in contacts)
				if (!touching.Exists(p => p.Same(contact.pair)))
					began.Add(contact.pair);
			touching.Clear();
			foreach (Contact contact in contacts)
				touching.Add(contact.pair);
			foreach (Contact contact in contacts)
			{
				Collider a = contact.pair.a, b = contact.pair.b;
				if (!began.Exists(p => p.Same(contact.pair)) || a.destroyed || b.destroyed)
					continue;
				Send(a, "OnCollisionEnter", new Collision(b, new ContactPoint(contact.point, contact.normal)));
				Send(b, "OnCollisionEnter", new Collision(a, new ContactPoint(contact.point, -contact.normal)));
			}
		}

		/// <summary>
		/// For pairs with a trigger and a mover (a Rigidbody or CharacterController; not both the same mover):
		/// Enter when they begin to overlap, Stay while they still do, Exit when they stop while both colliders
		/// still take part (a collider switched off or deactivated leaves without Exit).
		/// </summary>
		static void SendTriggers()
		{
			List<Collider> colliders = Active();
			Component[] movers = colliders.ConvertAll(c => (Component)c.attachedRigidbody ?? (c as CharacterController)).ToArray();
			List<Pair> overlapping = new List<Pair>();
			for (int i = 0; i < colliders.Count; i++)
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Collider a = colliders[i], b = colliders[j];
					if ((a.isTrigger || b.isTrigger) && a.owner != b.owner && (movers[i] != null || movers[j] != null) && movers[i] != movers[j] && a.bounds.Intersects(b.bounds))
						overlapping.Add(new Pair(a, b));
				}
			foreach (Pair pair in triggerPairs.ToArray())
			{
				if (overlapping.Exists(p => p.Same(pair)))
					continue;
				triggerPairs.RemoveAll(p => p.Same(pair));
				if (pair.a.participates && pair.b.participates)
					SendPair(pair, "OnTriggerExit");
			}
			foreach (Pair pair in overlapping)
			{
				if (!pair.a.participates || !pair.b.participates)
					continue;
				bool known = triggerPairs.Exists(p => p.Same(pair));
				if (!known)
					triggerPairs.Add(pair);
				SendPair(pair, known ? "OnTriggerStay" : "OnTriggerEnter");
			}
		}

		static void SendPair(Pair pair, string message)
		{
			if (!pair.a.destroyed && !pair.b.destroyed)
			{
				Send(pair.a, message, pair.b);
				Send(pair.b, message, pair.a);
			}
		}

		/// <summary>Sends a physics message to the collider's object and, when different, its Rigidbody's object (as Unity does).</summary>
		static void Send(Collider to, string message, object arg)
		{
			GameObject own = to.gameObject;
			Rigidbody body = to.attachedRigidbody;
			if (!own.destroyed)
				Messages.Send(own, message, arg);
			if (body != null && body.gameObject != own && !body.gameObject.destroyed)
				Messages.Send(body.gameObject, message, arg);
		}

		static bool Overlap(Bounds a, Bounds b)
		{
			const float e = 1e-5f;
			return a.min.x < b.max.x - e && a.max.x > b.min.x + e && a.min.y < b.max.y - e && a.max.y > b.min.y + e && a.min.z < b.max.z - e && a.max.z > b.min.z + e;
		}

		static float At(Vector3 v, int k)
		{
			return k == 0 ? v.x : k == 1 ? v.y : v.z;
		}

		static Vector3 Axis(int k, float sign)
		{
			return new Vector3(k == 0 ? sign : 0f, k == 1 ? sign : 0f, k == 2 ? sign : 0f);
		}

		/// <summary>Two colliders, in either order.</summary>
		struct Pair
		{
			internal readonly Collider a, b;

			internal Pair(Collider a, Collider b)
			{
				this.a = a;
				this.b = b;
			}

			internal bool Has(Collider c)
			{
				return ReferenceEquals(a, c) || ReferenceEquals(b, c);
			}

			internal bool Same(Pair other)
			{
				return (ReferenceEquals(a, other.a) && ReferenceEquals(b, other.b)) || (ReferenceEquals(a, other.b) && ReferenceEquals(b, other.a));
			}
		}

		/// <summary>A body's collider touching another: the point on the other's face, and that face's normal (towards a).</summary>
		struct Contact
		{
			internal Pair pair;
			internal Vector3 point, normal;
		}
	}

	/// <summary>Whether a query hits triggers.</summary>
	public enum QueryTriggerInteraction
	{
		Collide = 2,
	}
}
