// Stand-in for Unity's UnityEngine.AsyncOperation: a scene load that a coroutine can wait on.
namespace UnityEngine
{
	/// <summary>
	/// A scene load under way. It stops at 0.9 progress until its activation is allowed, then loads in the next frame.
	/// </summary>
	public class AsyncOperation : YieldInstruction
	{
		internal readonly string sceneName;
		internal readonly bool additive;

		internal AsyncOperation(string sceneName, bool additive)
		{
			this.sceneName = sceneName;
			this.additive = additive;
			allowSceneActivation = true;
		}

		public bool allowSceneActivation { get; set; }

		public bool isDone { get; internal set; }

		public float progress { get; internal set; }
	}
}
