using System.Collections.Generic;
using UnityEngine;

namespace SolriVia
{
	/// <summary>
	/// The game's particle effects by name. Each Emit makes the named effect (a placeholder object with a
	/// ParticleSystem) where it is wanted; effects of a name are kept together so Stop can stop them all, and each is
	/// gone after its life.
	/// </summary>
	public static class SparklerManager
	{
		/// <summary>Seconds an emitted effect lasts.</summary>
		const float life = 10f;

		static readonly Dictionary<string, List<GameObject>> effects = new Dictionary<string, List<GameObject>>();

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
			GameObject effect = new GameObject(name);
			effect.transform.position = position;
			effect.transform.rotation = rotation;
			effect.AddComponent<ParticleSystem>().Emit(count);
			Object.Destroy(effect, life);
			List<GameObject> named;
			if (!effects.TryGetValue(name, out named))
				effects[name] = named = new List<GameObject>();
			named.RemoveAll(e => !e);
			named.Add(effect);
			return effect;
		}

		/// <summary>Stops every effect of the name emitting.</summary>
		public static void Stop(string name)
		{
			List<GameObject> named;
			if (!effects.TryGetValue(name, out named))
				return;
			foreach (GameObject effect in named)
				if (effect)
				{
					ParticleSystem.EmissionModule emission = effect.GetComponent<ParticleSystem>().emission;
					emission.enabled = false;
				}
		}
	}
}
