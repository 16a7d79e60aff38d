using UnityEngine;

namespace SolriVia
{
	/// <summary>
	/// Selects a piece of music: activating it plays its AudioSource.
	/// </summary>
	public class JukeboxSelectophone : MonoBehaviour
	{
		public void Activate()
		{
			AudioSource source = GetComponent<AudioSource>();
			if (source)
				source.Play();
		}
	}
}
