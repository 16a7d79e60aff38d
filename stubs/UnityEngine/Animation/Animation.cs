// Stand-in for Unity's UnityEngine.Animation: the legacy clip player; whether it plays is kept, nothing moves.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Legacy animation component: Play and Stop only switch whether it is playing.
	/// </summary>
	public class Animation : Behaviour
	{
		[NonSerialized] internal bool isPlaying;

		public bool Play()
		{
			isPlaying = true;
			return true;
		}

		public void Stop()
		{
			isPlaying = false;
		}
	}
}
