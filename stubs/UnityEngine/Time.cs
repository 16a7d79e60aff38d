// Stand-in for Unity's UnityEngine.Time: the frame clock that Engine.Step advances.
namespace UnityEngine
{
	/// <summary>
	/// Scaled and unscaled time. Inside a fixed step, deltaTime is the fixed step, as in Unity.
	/// </summary>
	public sealed class Time
	{
		public static float time
		{
			get { return Engine.inFixedStep ? Engine.fixedTime : Engine.time; }
		}

		public static float deltaTime
		{
			get { return Engine.inFixedStep ? Engine.fixedDeltaTime : Engine.deltaTime; }
		}

		public static float unscaledDeltaTime
		{
			get { return Engine.unscaledDeltaTime; }
		}

		public static float fixedDeltaTime
		{
			get { return Engine.fixedDeltaTime; }
			set { Engine.fixedDeltaTime = value; }
		}

		public static float timeScale
		{
			get { return Engine.timeScale; }
			set { Engine.timeScale = value; }
		}

		public static float timeSinceLevelLoad
		{
			get { return Engine.time - Engine.levelLoadTime; }
		}
	}
}
