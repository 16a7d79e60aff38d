using UnityEngine;

namespace SolriVia
{
	/// <summary>
	/// One sound cue: plays its AudioSource.
	/// </summary>
	public class SoapboxAgent : MonoBehaviour
	{
		/// <summary>Whether the cue was last played rather than stopped.</summary>
		internal bool playing;

		public void Play()
		{
			playing = true;
			AudioSource source = GetComponent<AudioSource>();
			if (source)
				source.Play();
		}

		public void Stop()
		{
			playing = false;
		}
	}
}
