/*
 * Keeps in-memory stat counts and unlocked achievements, shared statically; callers increment or
 * overwrite stats and unlock achievements.
 */
using System.Collections.Generic;

namespace SolriVia
{
	/// <summary>
	/// Counts the player's stats and keeps the achievements unlocked.
	/// </summary>
	public static class CheevoManager
	{
		internal static readonly Dictionary<eStats, int> stats = new Dictionary<eStats, int>();
		internal static readonly HashSet<eAchievements> achievements = new HashSet<eAchievements>();

		public static void IncrementStat(eStats stat)
		{
			int value;
			// A stat never counted leaves value at 0, so its first increment stores 1.
			stats.TryGetValue(stat, out value);
			stats[stat] = value + 1;
		}

		public static void SetStat(eStats stat, int value)
		{
			stats[stat] = value;
		}

		public static void UnlockAchievement(eAchievements achievement)
		{
			// Unlocking an achievement twice keeps one entry.
			achievements.Add(achievement);
		}
	}
}
