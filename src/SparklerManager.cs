using System.Collections.Generic;
using UnityEngine;

namespace SolriVia
{
	/// <summary>
	/// The game's particle effects by name. Each name has one emitter (a placeholder object with a ParticleSystem),
	/// moved to where the effect is wanted and made to emit there.
	/// </summary>
	public static class SparklerManager
	{
		static readonly Dictionary<string, GameObject> emitters = new Dictionary<string, GameObject>();

		public static GameObject Emit(string name, Vector3 position)
		{
			return Emit(name, position, Quaternion.identity, 1);
		}

		/// <summary>Emits facing along the normal.</summary>
		public static GameObject Emit(string name, Vector3 position, Vector3 normal)
		{
			return Emit(name, position, normal == Vector3.zero ? Quaternion.identity : Quaternion.LookRotation(normal), 1);
		}

		public static GameObject Emit(string name, Vector3 position, Quaternion rotation)
		{
			return Emit(name, position, rotation, 1);
		}

		public static GameObject Emit(string name, Vector3 position, int count)
		{
			return Emit(name, position, Quaternion.identity, count);
		}

		static GameObject Emit(string name, Vector3 position, Quaternion rotation, int count)
		{
			GameObject emitter;
			if (!emitters.TryGetValue(name, out emitter) || !emitter)
			{
				emitter = new GameObject(name);
				emitter.AddComponent<ParticleSystem>();
				emitters[name] = emitter;
			}
			emitter.transform.position = position;
			emitter.transform.rotation = rotation;
			ParticleSystem particles = emitter.GetComponent<ParticleSystem>();
			ParticleSystem.EmissionModule emission = particles.emission;
			emission.enabled = true;
			particles.Emit(count);
			return emitter;
		}

		/// <summary>Stops the named effect emitting.</summary>
		public static void Stop(string name)
		{
			GameObject emitter;
			if (emitters.TryGetValue(name, out emitter) && emitter)
			{
				ParticleSystem.EmissionModule emission = emitter.GetComponent<ParticleSystem>().emission;
				emission.enabled = false;
			}
		}
	}
}
