// Stand-in for Unity's UnityEngine.NavMeshAgent: moves straight towards its destination at its speed each frame; no navmesh, no avoidance.
using System;

namespace UnityEngine
{
	/// <summary>
	/// A plain agent: every enabled agent on a live object counts as on the navmesh, and each frame one that has a
	/// destination and is not stopped moves straight towards it by speed * deltaTime (acceleration, braking and
	/// off-mesh links are not modelled).
	/// </summary>
	public sealed class NavMeshAgent : Behaviour
	{
		[NonSerialized] internal bool hasPath, isStopped;
		[NonSerialized] internal Vector3 simulatedPosition;
		[NonSerialized] Vector3 target, currentVelocity;
		[NonSerialized] bool syncPosition = true;

		public float speed { get; set; } = 3.5f;

		/// <summary>Degrees a second the agent turns towards its movement.</summary>
		public float angularSpeed { get; set; } = 120f;

		/// <summary>Kept; the agent reaches full speed at once.</summary>
		public float acceleration { get; set; } = 8f;

		/// <summary>Kept; the agent stops exactly at its destination.</summary>
		public bool autoBraking { get; set; } = true;

		/// <summary>When false the transform stays put and the agent moves its own position (taken from the transform when switched off).</summary>
		public bool updatePosition
		{
			get { return syncPosition; }
			set
			{
				if (syncPosition && !value && owner != null)
					simulatedPosition = transform.position;
				syncPosition = value;
			}
		}

		/// <summary>When true the transform turns to face the agent's movement.</summary>
		public bool updateRotation { get; set; } = true;

		public Vector3 velocity
		{
			get { return currentVelocity; }
			set { currentVelocity = value; }
		}

		/// <summary>Where the agent is going; with no path, where it stands, as in Unity.</summary>
		public Vector3 destination
		{
			get { return hasPath ? target : transform.position; }
			set { SetDestination(value); }
		}

		/// <summary>True while the agent is enabled on a live object.</summary>
		public bool isOnNavMesh
		{
			get { return enabled && awoken && !destroyed && owner.isLive; }
		}

		/// <summary>Always false: there are no off-mesh links to cross.</summary>
		public bool isOnOffMeshLink
		{
			get { return false; }
		}

		public OffMeshLinkData currentOffMeshLinkData
		{
			get { return new OffMeshLinkData(); }
		}

		/// <summary>Always false: the straight path is ready as soon as the destination is set.</summary>
		public bool pathPending
		{
			get { return false; }
		}

		/// <summary>Straight-line distance from the agent to its destination; 0 with no path.</summary>
		public float remainingDistance
		{
			get { return hasPath ? Vector3.Distance(position, target) : 0f; }
		}

		/// <summary>Where the agent is: the transform's position, or its own while updatePosition is false.</summary>
		internal Vector3 position
		{
			get { return syncPosition ? transform.position : simulatedPosition; }
		}

		/// <summary>Sets the destination; the path is the straight line to it.</summary>
		public bool SetDestination(Vector3 target)
		{
			this.target = target;
			hasPath = true;
			return true;
		}

		/// <summary>Halts the agent, keeping its path, until Resume.</summary>
		public void Stop()
		{
			isStopped = true;
			currentVelocity = Vector3.zero;
		}

		public void Resume()
		{
			isStopped = false;
		}

		/// <summary>Moves the agent and its transform to the position at once.</summary>
		public bool Warp(Vector3 newPosition)
		{
			simulatedPosition = newPosition;
			transform.position = newPosition;
			return true;
		}

		/// <summary>Does nothing: the agent is never on a link.</summary>
		public void CompleteOffMeshLink()
		{
		}

		/// <summary>Finds no area boundary along the path: false, with the hit at the agent's position.</summary>
		public bool SamplePathPosition(int areaMask, float maxDistance, out NavMeshHit hit)
		{
			hit = new NavMeshHit { position = position };
			return false;
		}

		/// <summary>Moves every agent on the navmesh; called each frame after Update.</summary>
		internal static void StepAgents()
		{
			float deltaTime = Time.deltaTime;
			foreach (GameObject go in Engine.LiveObjects())
				foreach (Component c in go.components.ToArray())
				{
					NavMeshAgent agent = c as NavMeshAgent;
					if (agent != null && agent.isOnNavMesh)
						agent.Step(deltaTime);
				}
		}

		void Step(float deltaTime)
		{
			Vector3 from = position;
			simulatedPosition = from;
			if (isStopped || !hasPath)
			{
				currentVelocity = Vector3.zero;
				return;
			}
			Vector3 offset = target - from;
			float distance = offset.magnitude, reach = Math.Max(0f, speed * deltaTime);
			Vector3 next = distance <= reach ? target : from + offset * (reach / distance);
			currentVelocity = deltaTime > 0f ? (next - from) / deltaTime : Vector3.zero;
			Vector3 facing = new Vector3(offset.x, 0f, offset.z);
			if (updateRotation && reach > 0f && facing.sqrMagnitude > 1e-8f)
				transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(facing), angularSpeed * deltaTime);
			simulatedPosition = next;
			if (syncPosition)
				transform.position = next;
		}
	}
}
