// Stand-in for Unity's UnityEngine.Audio.AudioMixer and AudioMixerSnapshot: exposed values and the current snapshot kept, nothing heard.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
	/// <summary>Mixes nothing; keeps exposed parameter values, its snapshots and which one is current.</summary>
	public class AudioMixer : Object
	{
		internal readonly Dictionary<string, float> values = new Dictionary<string, float>();
		readonly Dictionary<string, AudioMixerSnapshot> snapshots = new Dictionary<string, AudioMixerSnapshot>();
		/// <summary>The snapshot last transitioned to, or null.</summary>
		internal AudioMixerSnapshot currentSnapshot;

		internal AudioMixer(string name)
		{
			this.name = name;
		}

		/// <summary>Sets an exposed parameter; always succeeds (a stand-in mixer exposes every name).</summary>
		public bool SetFloat(string name, float value)
		{
			values[name] = value;
			return true;
		}

		/// <summary>This mixer's snapshot of that name, the same object each time.</summary>
		public AudioMixerSnapshot FindSnapshot(string name)
		{
			AudioMixerSnapshot snapshot;
			if (!snapshots.TryGetValue(name, out snapshot))
				snapshots[name] = snapshot = new AudioMixerSnapshot(this, name);
			return snapshot;
		}
	}

	/// <summary>A named state of a mixer; TransitionTo makes it the mixer's current one.</summary>
	public class AudioMixerSnapshot : Object
	{
		internal readonly AudioMixer audioMixer;
		/// <summary>The time the last transition to this snapshot was given, in seconds.</summary>
		internal float transitionTime;

		internal AudioMixerSnapshot(AudioMixer mixer, string name)
		{
			audioMixer = mixer;
			this.name = name;
		}

		public void TransitionTo(float timeToReach)
		{
			transitionTime = timeToReach;
			audioMixer.currentSnapshot = this;
		}
	}
}
