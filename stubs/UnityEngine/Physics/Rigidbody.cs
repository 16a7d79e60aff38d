// Stand-in for Unity's UnityEngine.Rigidbody, ForceMode, RigidbodyConstraints and RigidbodyInterpolation: a plain body that the fixed step moves by its velocity and gravity; rotation is not simulated.
using System;

namespace UnityEngine
{
	/// <summary>
	/// A body moved by the physics step. Each fixed step a non-kinematic, unfrozen body on a live object gains gravity
	/// (when useGravity), loses drag, moves its transform by velocity * dt and is pushed out of the solid colliders it
	/// comes to overlap. Angular velocity is kept (and dragged) but does not turn the transform.
	/// </summary>
	public class Rigidbody : Component
	{
		[NonSerialized] Vector3 linear;
		[NonSerialized] internal Vector3 angularVelocity;
		[NonSerialized] internal Vector3? pendingPosition;

		public float mass { get; set; } = 1f;

		public float drag { get; set; }

		public float angularDrag { get; set; } = 0.05f;

		public bool useGravity { get; set; } = true;

		public bool isKinematic { get; set; }

		/// <summary>FreezeAll keeps the body where it is; other values are kept.</summary>
		public RigidbodyConstraints constraints { get; set; }

		/// <summary>Kept; nothing is drawn between steps.</summary>
		public RigidbodyInterpolation interpolation { get; set; }

		public Vector3 velocity
		{
			get { return linear; }
			set { linear = value; }
		}

		/// <summary>The transform's position.</summary>
		public Vector3 position
		{
			get { return transform.position; }
			set { transform.position = value; }
		}

		/// <summary>The transform's position (the body's mass is taken to sit at its origin).</summary>
		public Vector3 worldCenterOfMass
		{
			get { return transform.position; }
		}

		public void AddForce(Vector3 force)
		{
			AddForce(force, ForceMode.Force);
		}

		public void AddForce(Vector3 force, ForceMode mode)
		{
			linear += Change(force, mode);
		}

		public void AddTorque(Vector3 torque)
		{
			AddTorque(torque, ForceMode.Force);
		}

		public void AddTorque(Vector3 torque, ForceMode mode)
		{
			angularVelocity += Change(torque, mode);
		}

		/// <summary>
		/// Pushes the body away from the position with a force that falls off linearly to nothing at the radius,
		/// applied over one fixed step (ForceMode.Force, Unity's default for explosions).
		/// </summary>
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
		{
			Vector3 away = worldCenterOfMass - explosionPosition;
			float distance = away.magnitude;
			if (explosionRadius > 0f && distance > explosionRadius)
				return;
			float falloff = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
			AddForce((distance > 1e-6f ? away / distance : Vector3.up) * (explosionForce * falloff), ForceMode.Force);
		}

		/// <summary>Moves the body to the position at the next fixed step.</summary>
		public void MovePosition(Vector3 position)
		{
			pendingPosition = position;
		}

		/// <summary>Does nothing: bodies never sleep here.</summary>
		public void WakeUp()
		{
		}

		Vector3 Change(Vector3 amount, ForceMode mode)
		{
			float inverseMass = 1f / Math.Max(mass, 1e-7f);
			switch (mode)
			{
				case ForceMode.Force:
					return amount * (inverseMass * Time.fixedDeltaTime);
				case ForceMode.Acceleration:
					return amount * Time.fixedDeltaTime;
				case ForceMode.Impulse:
					return amount * inverseMass;
				default:
					return amount;
			}
		}

		/// <summary>True for a body the step moves: not kinematic and not frozen.</summary>
		internal bool dynamic
		{
			get { return !isKinematic && constraints != RigidbodyConstraints.FreezeAll; }
		}

		/// <summary>One fixed step: a pending MovePosition, then gravity, drag and the move. Returns the distance moved by velocity.</summary>
		internal Vector3 Step(float dt)
		{
			if (pendingPosition.HasValue)
			{
				transform.position = pendingPosition.Value;
				pendingPosition = null;
			}
			if (isKinematic)
				return Vector3.zero;
			if (constraints == RigidbodyConstraints.FreezeAll)
			{
				linear = angularVelocity = Vector3.zero;
				return Vector3.zero;
			}
			if (useGravity)
				linear += Physics.gravity * dt;
			linear *= Mathf.Clamp01(1f - drag * dt);
			angularVelocity *= Mathf.Clamp01(1f - angularDrag * dt);
			Vector3 move = linear * dt;
			transform.position += move;
			return move;
		}
	}

	/// <summary>How AddForce and AddTorque change velocity: Force = f/mass*dt, Acceleration = f*dt, Impulse = f/mass.</summary>
	public enum ForceMode
	{
		Force = 0,
		Impulse = 1,
		Acceleration = 5,
	}

	/// <summary>Which motions of a body are frozen.</summary>
	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0,
		FreezeAll = 126,
	}

	/// <summary>How a body is drawn between physics steps (kept only).</summary>
	public enum RigidbodyInterpolation
	{
		Interpolate = 1,
	}
}
