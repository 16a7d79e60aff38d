/*
 * Declares the stat ids in a namespace; none has an explicit value, so each member's number is its
 * position, and inserting one renumbers every member after it.
 */
namespace SolriVia
{
	/// <summary>
	/// Stat ids counted by CheevoManager.
	/// </summary>
	public enum eStats
	{
		/// <summary>
		/// Number zero, which is also the enum's default value.
		/// </summary>
		campfiresLighted,
		motesCollected,
		totalMotesFound,
		totalHealthFound,
		secretHealthFound,
		totalLoreLogsFound,
		secretLoreLogsFound,
		itemexpense,
		WeaponsEquipped,
		WeaponsHaveBeenEquipped,
		weaponsShattered,
		EnemiesKilled,
		EnemiesKilled_NoDamage,
		TimesStunned,
		TimesDefeatedTavian,
		TimesDefeatedMedeira,
		SwordsmenSlain,
		PortosSlain,
		PoltosFlybacked,
		TSARR_TAKENDOWN,
		MudmenSlain,
		NeedlenosesSlain,
		WHIPLASH_KILLED,
		HighestLightedBranziers,
		Riddle_Primary,
		Riddle_All
	}
}
