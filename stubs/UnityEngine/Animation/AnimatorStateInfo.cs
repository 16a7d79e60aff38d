// Stand-in for Unity's UnityEngine.AnimatorStateInfo, AnimatorClipInfo and AvatarIKGoal: a layer's current state as the Animator reports it.
namespace UnityEngine
{
	/// <summary>
	/// The state a layer is in and how far through it (in clips of one second). The default value is no state.
	/// </summary>
	public struct AnimatorStateInfo
	{
		internal readonly string stateName, layerName;
		readonly float time;

		internal AnimatorStateInfo(string stateName, string layerName, float time)
		{
			this.stateName = stateName;
			this.layerName = layerName;
			this.time = time;
		}

		public float normalizedTime
		{
			get { return time; }
		}

		/// <summary>True for the state's name or its "LayerName.StateName" path.</summary>
		public bool IsName(string name)
		{
			return stateName != null && (name == stateName || layerName != null && name == layerName + "." + stateName);
		}
	}

	/// <summary>
	/// A clip playing on a layer; there are no clips, so it only carries the state's name.
	/// </summary>
	public struct AnimatorClipInfo
	{
		internal readonly string stateName;

		internal AnimatorClipInfo(string stateName)
		{
			this.stateName = stateName;
		}
	}

	/// <summary>The IK goals src sets, with Unity's values.</summary>
	public enum AvatarIKGoal
	{
		LeftHand = 2
	}
}
