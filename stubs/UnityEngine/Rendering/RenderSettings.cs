// Stand-in for Unity's UnityEngine.RenderSettings and QualitySettings: values kept, nothing drawn.
using System;

namespace UnityEngine
{
	/// <summary>The scene's ambient light, fog and skybox, kept.</summary>
	public sealed class RenderSettings
	{
		public static Color ambientLight { get; set; }

		public static bool fog { get; set; }

		public static Color fogColor { get; set; }

		public static Material skybox { get; set; }

		/// <summary>Back to a new scene's settings.</summary>
		internal static void ResetState()
		{
			ambientLight = new Color(0.212f, 0.227f, 0.259f, 1f);
			fog = false;
			fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
			skybox = null;
		}

		static RenderSettings()
		{
			ResetState();
		}
	}

	/// <summary>Unity's default quality levels, the current one and vSyncCount, kept.</summary>
	public sealed class QualitySettings
	{
		static readonly string[] levels = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
		static int level = levels.Length - 1;

		/// <summary>A new array of the level names, lowest first.</summary>
		public static string[] names
		{
			get { return (string[])levels.Clone(); }
		}

		public static int vSyncCount { get; set; } = 1;

		public static int GetQualityLevel()
		{
			return level;
		}

		/// <summary>Sets the level, clamped to the levels there are.</summary>
		public static void SetQualityLevel(int index, bool applyExpensiveChanges)
		{
			level = Math.Max(0, Math.Min(levels.Length - 1, index));
		}

		/// <summary>Back to the default level (the highest, as Unity's standalone default) and vSyncCount 1.</summary>
		internal static void ResetState()
		{
			level = levels.Length - 1;
			vSyncCount = 1;
		}
	}
}
