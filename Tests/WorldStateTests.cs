/*
 * Each test builds a level's savable objects, walks the player onto them, and checks which state
 * survives saving and reloading. In the first test the state goes through a written save file,
 * read back and loaded, before the scene reloads. The second test reloads the scene with the
 * in-memory state only. In each case the same objects are rebuilt afterwards, and the fields then
 * point at the rebuilt copies, so a null field means the saved state removed that object.
 * XboxSaveTests swaps in the Xbox save system and uses reflection to call its private Serialize
 * and Deserialize for a JSON round trip.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The world state kept in the save, through a write and a read back.</summary>
public class WorldStateTests : SaveTest
{
	static readonly Vector3 motePlace = new Vector3(4f, 0f, 0f);
	static readonly Vector3 lorePlace = new Vector3(-4f, 0f, 0f);
	static readonly Vector3 altarPlace = new Vector3(0f, 0f, 6f);

	/// <summary>
	/// BuildLevelObjects overwrites these on every call, so after a reload they refer to the second
	/// build.
	/// </summary>
	Mote mote;
	LorePickup lore;
	LightObject brazier;
	GameObject flames;
	/// <summary>
	/// This is read during BuildLevelObjects, so a test must set it before building.
	/// </summary>
	bool untrackedMote;

	static T Place<T>(string name, Vector3 at, Transform parent = null) where T : Component
	{
		T thing = Make<T>(name, parent);
		thing.transform.position = at;
		return thing;
	}

	/// <summary>A trigger box on the object, on the layer given.</summary>
	static void Box(Component thing, int layer)
	{
		thing.gameObject.layer = layer;
		thing.gameObject.AddComponent<BoxCollider>().isTrigger = true;
	}

	/// <summary>An objective trap doing the action (Add, Complete or Remove), as set in its inspector.</summary>
	static ObjectiveTrap Objective(string name, ObjectiveTrap.eObjectives objective, string action)
	{
		ObjectiveTrap trap = Make<ObjectiveTrap>(name);
		trap.objective = objective;
		// eAction is a non-public nested enum, so the name is parsed by reflection into the
		// private action field. A name not in the enum makes Enum.Parse throw.
		Type actions = typeof(ObjectiveTrap).GetNestedType("eAction", BindingFlags.NonPublic);
		global::Make.Field(trap, "action", Enum.Parse(actions, action));
		return trap;
	}

	/// <summary>
	/// The level's objects where its designer put them: a mote, a lore note that adds an objective, and an altar zone
	/// that lights a brazier (which completes the objective) and raises a flag.
	/// </summary>
	void BuildLevelObjects()
	{
		Engine.Build(() =>
		{
			// The mote, the lore note and the altar each get a trigger box, so the player touching
			// them is what collects them or sets off the altar.
			mote = Place<Mote>("Mote", motePlace);
			mote.moteValue = Mote.MoteValue._100;
			mote.doNotUidTrack = untrackedMote;
			Box(mote, 8);
			lore = Place<LorePickup>("LoreNote", lorePlace);
			lore.xmlFile = new TextAsset("Lore_Gatehouse", "<Log><Title EN=\"The Gatehouse\"/><Body EN=\"Its keys were lost.\"/></Log>");
			lore.onCollectTrap = Objective("AddShrineObjective", ObjectiveTrap.eObjectives.Intro_FireShrine, "Add");
			Box(lore, 8);
			// The brazier's flames start inactive, so their active state shows whether the brazier
			// is lit.
			brazier = Place<LightObject>("Brazier", altarPlace + Vector3.forward * 2f);
			flames = new GameObject("Flames");
			flames.transform.SetParent(brazier.transform, false);
			flames.SetActive(false);
			brazier.ppContainer = flames;
			brazier.trapsOnLight = new Trap[] { Objective("CompleteShrineObjective", ObjectiveTrap.eObjectives.Intro_FireShrine, "Complete") };
			SetProgressFlag flag = Make<SetProgressFlag>("ShrineFlag");
			flag.flagToSet = eProgressFlags.Campfire_Fireshrine;
			flag.newFlagState = true;
			TriggerZone altar = Place<TriggerZone>("Altar", altarPlace);
			Box(altar, 24);
			// Entering the altar lights the brazier, whose trap completes the objective, and then
			// raises the flag.
			altar.traps = new Trap[] { brazier, flag };
		});
		Engine.Run(2);
	}

	static void Visit(Vector3 place)
	{
		Player.instance.transform.position = place;
		// Three frames give the trigger time to register the player's arrival.
		Engine.Run(3);
	}

	[Fact]
	public void CollectedLitFlaggedAndLoggedThingsAreKeptThroughTheSaveFile()
	{
		StartLevel();
		// The activated load point gives the save a spawn point at the altar.
		BuildLoadPoint("SP-Altar", altarPlace).Activate();
		BuildLevelObjects();
		// 59:58 plus the visits and two seconds of play rolls over to 1 hour and 0 minutes, as
		// asserted below.
		SaveSystem.state.minutes = 59;
		SaveSystem.state.seconds = 58;

		Visit(motePlace);
		Visit(lorePlace);
		Visit(altarPlace);
		Engine.RunFor(2f);
		Player.instance.WriteSaveState();
		// Assert.Single requires exactly one save to have been written.
		SaveSystem.LoadSave(Assert.Single(ReadBack()));
		LoadScene(Intro);
		BuildLevelObjects();

		Assert.Equal(100, SaveSystem.state.numMotes);
		// The collected mote and lore note are removed when rebuilt, while the lit brazier comes
		// back with its flames on.
		Assert.True(mote == null);
		Assert.True(lore == null);
		Assert.True(flames.activeSelf);
		Assert.True(GetProgressFlag.CheckFlag(eProgressFlags.Campfire_Fireshrine));
		Assert.Equal(ObjectiveTrap.eObjectives.Intro_FireShrine, Assert.Single(SaveSystem.state.objectives));
		Assert.Equal(ObjectiveTrap.eObjectives.Intro_FireShrine, Assert.Single(SaveSystem.state.completedObjectives));
		LoreLog log = Assert.Single(SaveSystem.state.loreLogs);
		Assert.Equal("The Gatehouse", log.title);
		Assert.Equal("Its keys were lost.", log.body);
		Assert.Equal(1, SaveSystem.state.hours);
		Assert.Equal(0, SaveSystem.state.minutes);
	}

	[Fact]
	public void UntrackedPickupsAndPutOutLightsComeBackAfresh()
	{
		untrackedMote = true;
		StartLevel();
		BuildLevelObjects();
		Visit(motePlace);
		Visit(altarPlace);
		// The brazier is counted as lit before Deactivate puts it out.
		int litLights = SaveSystem.state.activatedLightObjects.Count;
		brazier.Deactivate();
		int motesAfterOne = Player.motes;

		LoadScene(Intro);
		BuildLevelObjects();

		Assert.Equal(100, motesAfterOne);
		Assert.Equal(1, litLights);
		// An untracked mote is not remembered, so it is rebuilt and can be collected again, taking
		// the motes from 100 to 200.
		Assert.True(mote != null);
		Assert.False(flames.activeSelf);
		// Putting the brazier out removed it from activatedLightObjects, so it comes back unlit.
		Assert.Empty(SaveSystem.state.activatedLightObjects);
		Visit(motePlace);
		Assert.Equal(200, Player.motes);
	}

	[Fact]
	public void FlagsAndObjectivesFollowTheirTraps()
	{
		StartLevel();
		SetProgressFlag raise = null, lower = null;
		GetProgressFlag check = null;
		ObjectiveTrap remove = null;
		Engine.Build(() =>
		{
			raise = Make<SetProgressFlag>("RaiseGateFlag");
			raise.flagToSet = eProgressFlags.Boss_01_Defeated;
			raise.newFlagState = true;
			raise.canDeactivate = true;
			lower = Make<SetProgressFlag>("LowerGateFlag");
			lower.flagToSet = eProgressFlags.Boss_01_Defeated;
			check = Make<GetProgressFlag>("CheckGateFlag");
			check.flagToCheck = eProgressFlags.Boss_01_Defeated;
			check.trapsOnUnflagged = new Trap[] { Objective("AddGateObjective", ObjectiveTrap.eObjectives.GLOBAL_UnlockGatehouse, "Add") };
			check.trapsOnFlagged = new Trap[] { Objective("CompleteGateObjective", ObjectiveTrap.eObjectives.GLOBAL_UnlockGatehouse, "Complete") };
			remove = Objective("RemoveGateObjective", ObjectiveTrap.eObjectives.GLOBAL_UnlockGatehouse, "Remove");
		});

		// With the flag unset, the check adds the objective; activating it twice still leaves a
		// single entry.
		check.Activate();
		check.Activate();
		int addedOnce = SaveSystem.state.objectives.Count;
		raise.Activate();
		// Once the flag is raised, the same check completes the objective instead.
		check.Activate();

		Assert.Equal(1, addedOnce);
		Assert.Contains(ObjectiveTrap.eObjectives.GLOBAL_UnlockGatehouse, SaveSystem.state.objectives);
		Assert.Contains(ObjectiveTrap.eObjectives.GLOBAL_UnlockGatehouse, SaveSystem.state.completedObjectives);

		// lower keeps the default newFlagState, so activating it clears the flag.
		lower.Activate();
		bool lowered = GetProgressFlag.CheckFlag(eProgressFlags.Boss_01_Defeated);
		raise.Deactivate();
		bool raisedByDeactivate = GetProgressFlag.CheckFlag(eProgressFlags.Boss_01_Defeated);
		lower.Deactivate();
		// After raise.Deactivate sets the flag again, lower.Deactivate leaves it set; removing the
		// objective empties both lists.
		remove.Activate();

		Assert.False(lowered);
		Assert.True(raisedByDeactivate);
		Assert.True(GetProgressFlag.CheckFlag(eProgressFlags.Boss_01_Defeated));
		Assert.Empty(SaveSystem.state.objectives);
		Assert.Empty(SaveSystem.state.completedObjectives);
	}
}

/// <summary>The Xbox save system's JSON, through FullSerializer.</summary>
public class XboxSaveTests : SaveTest
{
	static object Call(string method, params object[] args)
	{
		return typeof(SaveSystemXbox).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
	}

	[Fact]
	public void AGameSaveReadsBackWholeFromItsJson()
	{
		SaveSystem pc = SaveSystem._instance;
		// The PC instance is kept and restored in finally, so later tests use it even if an assert
		// fails.
		SaveSystem._instance = new SaveSystemXbox();
		try
		{
			SaveSystem.state = new GameSave();
			SaveSystem.state.lastCampfireScene = Intro;
			SaveSystem.state.lastCampfireSpawnPoint = "SP-Entrance";
			SaveSystem.state.numMotes = 512;
			SaveSystem.state.activeWardenIndex = (int)WardenForms.Bitt;
			SaveSystem.state.hours = 3;
			SaveSystem.state.collectables.Add(-123456);
			SaveSystem.state.activatedLightObjects.Add(98765);
			SaveSystem.state.weaponLists[WardenForms.Bitt] = new List<WeaponMemento> { new WeaponMemento { name = "Hammer", wear = 7 } };
			SaveSystem.state.objectives.Add(ObjectiveTrap.eObjectives.Town_SaveScout);
			SaveSystem.state.completedObjectives.Add(ObjectiveTrap.eObjectives.Intro_ReachAltar);
			SetProgressFlag.SetFlag(eProgressFlags.Warden_BittUnlocked, true);
			SaveSystem.CollectLoreLog(new TextAsset("Lore_Well", "<Log><Title EN=\"The Well\"/><Body EN=\"Deep and dry.\"/></Log>"));
			LevelSave level = new LevelSave();
			level.convoDictionary["Scout"] = 2;
			level.movableObjects[5] = new PropMemento();
			SaveSystem.state.levelSaves[Intro] = level;

			SaveSystem.instance.WriteSave();
			string json = (string)Call("Serialize");
			GameSave back = (GameSave)Call("Deserialize", json);
			SaveSystem.state = back;

			// Writing through the Xbox system creates no PC saves folder.
			Assert.False(Directory.Exists(SavesFolder));
			Assert.Equal("1.0", back.version.Trim());
			Assert.Equal("Hammer", back.weaponLists[WardenForms.Bitt][0].name);
			Assert.Equal("The Well", back.loreLogs[0].title);
			Assert.Equal(2, back.levelSaves[Intro].convoDictionary["Scout"]);
			Assert.True(back.progressFlags[(int)eProgressFlags.Warden_BittUnlocked]);
			// Serializing the read-back state gives identical JSON, so nothing is lost or
			// reordered in the round trip.
			Assert.Equal(json, (string)Call("Serialize"));
		}
		finally
		{
			SaveSystem._instance = pc;
		}
	}
}
