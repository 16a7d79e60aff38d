using SolriVia;
using UnityEngine;
using Xunit;

/// <summary>PlayerPrefs flags set and read by traps, stats counted and achievements unlocked.</summary>
public class BookkeepingTests : GameTest
{
	[Fact]
	public void PrefSetByATrapPicksTheTriggersBranchAtTheNextLoad()
	{
		CheevoManager.stats.Clear();
		CheevoManager.achievements.Clear();
		SetPlayerPrefTrap remember = Make<SetPlayerPrefTrap>("RememberGate");
		remember.prefName = "GateOpened";
		// The pref is set before Reset and is expected to still be set in the next build.
		remember.Activate();
		Engine.Reset();

		IncrementStatTrap wrongBranch = Make<IncrementStatTrap>("Wrong");
		wrongBranch.stat = eStats.Riddle_All;
		IncrementStatTrap offBranch = Make<IncrementStatTrap>("Off");
		offBranch.stat = eStats.Riddle_Primary;
		UnlockAchievementTrap unlock = Make<UnlockAchievementTrap>("Unlock");
		unlock.achievement = (eAchievements)3;
		Engine.Build(() =>
		{
			GetPlayerPrefTrigger gate = Make<GetPlayerPrefTrigger>("IfGateOpened");
			gate.prefName = "GateOpened";
			// The null entry checks that a gap in the trap list is tolerated.
			gate.traps = new Trap[] { unlock, null };
			gate.prefOffTraps = new Trap[] { wrongBranch };
			GetPlayerPrefTrigger never = Make<GetPlayerPrefTrigger>("IfNeverSet");
			never.prefName = "NeverSet";
			never.traps = new Trap[] { wrongBranch };
			never.prefOffTraps = new Trap[] { offBranch };
		});
		Engine.Run(1);
		// offBranch already ran once through IfNeverSet's off branch, so this call brings the
		// count to 2.
		offBranch.Activate();

		Assert.Contains((eAchievements)3, CheevoManager.achievements);
		Assert.True(unlock.activated);
		Assert.Equal(2, CheevoManager.stats[eStats.Riddle_Primary]);
		// wrongBranch sits on the unpicked branch of both triggers, so its stat is never created.
		Assert.False(CheevoManager.stats.ContainsKey(eStats.Riddle_All));
	}
}
