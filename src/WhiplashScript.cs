/*
 * A Whiplash enemy. On Start it parks its weapon at a locator child and falls asleep if it is
 * idle. An animation event later draws the weapon and moves it to the weapon locator in its stats.
 * On death it activates onDeathTrap, which must be assigned, plays a death sound, and counts a
 * player kill. Each instance is tracked in the static whiplashes list.
 */
using UnityEngine;
using System.Collections.Generic;
using JetBrains.Annotations;

public class WhiplashScript : EnemyScript 
{
	
	Transform wepStuckLoc;
	[ReadOnly] public Trap onDeathTrap;

	public static List<WEntity> whiplashes = new List<WEntity>();

	protected override void Start ()
	{
		base.Start();
		rootMotion = true;
		
		wepStuckLoc = transform.FindChild("Whiplash_MainMover/Root_Whiplash/WeaponLocator_Off");
		myWeapon.InitEnemyEquip(wepStuckLoc, this, stats.friendlyFire);
		
		if (state == States.idle)
			SleepInit();
	}

	protected override void Die()
	{
		base.Die();
		
		onDeathTrap.Activate();
		
		sound.Play("Death");
		
		if (hitByPlayer)
		{
			SolriVia.CheevoManager.IncrementStat(SolriVia.eStats.WHIPLASH_KILLED);
		}
	}

	//	Animation methods
	[UsedImplicitly]
	void IdleSound ()
	{
		sound.Play("Idle");
	}
	
	[UsedImplicitly]
	void WakeSound ()
	{
		sound.Play("Wake");
	}

	[UsedImplicitly]
	void PickupStartingWeapon()
	{
		myWeapon.Draw();
		
		PickupWeapon(myWeapon, stats.wepLoc);
	}

	protected override void AddToTypeLists()
	{
		whiplashes.Add(this);
	}

	protected override void RemoveFromTypeLists()
	{
		whiplashes.Remove(this);
	}
}
