using UnityEngine;

namespace SolriVia
{
	/// <summary>
	/// An object's sound cues: each child SoapboxAgent is a cue, named by its object.
	/// </summary>
	public class SoapboxManager : MonoBehaviour
	{
		/// <summary>Plays the named cue; false when this manager holds no such cue.</summary>
		public bool Play(string name)
		{
			SoapboxAgent agent = Find(name);
			if (agent)
				agent.Play();
			return agent;
		}

		public void Stop(string name)
		{
			SoapboxAgent agent = Find(name);
			if (agent)
				agent.Stop();
		}

		SoapboxAgent Find(string name)
		{
			foreach (SoapboxAgent agent in GetComponentsInChildren<SoapboxAgent>(true))
				if (agent.name == name)
					return agent;
			return null;
		}
	}
}
