// Stand-in for Unity's UnityEngine.AudioSource: pitch and volume kept, plays counted, nothing heard.
using System;

namespace UnityEngine
{
	/// <summary>Plays nothing; counts Play calls and keeps pitch and volume.</summary>
	public class AudioSource : Behaviour
	{
		/// <summary>How many times Play started the clip.</summary>
		[NonSerialized] internal int plays;

		public float pitch { get; set; } = 1f;

		public float volume { get; set; } = 1f;

		/// <summary>Counts a play; as in Unity, a disabled or inactive source does not play and warns.</summary>
		public void Play()
		{
			if (!isActiveAndEnabled)
			{
				Debug.LogWarning("Can not play a disabled audio source");
				return;
			}
			plays++;
		}
	}
}
