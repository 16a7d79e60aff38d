using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using SolriVia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>What the save tests build: a level entered as a new game, and the objects its designer placed in it.</summary>
public abstract class SaveTest : GameTest
{
	protected const string Intro = "01-0-IntroSequence";
	protected const string Shrine = "01-1-IntroForest-FireShrine";

	protected string SavesFolder
	{
		get { return Path.Combine(dataPath, "Saves"); }
	}

	/// <summary>Loads the level as a new game and waits out the player's entry animation.</summary>
	protected static void StartLevel(string scene = Intro)
	{
		LoadScene(scene);
		Engine.RunFor(3f);
	}

	/// <summary>A spawn point under the level's SpawnPoints.</summary>
	protected static Transform SpawnPoint(string name, Vector3 at)
	{
		Transform point = new GameObject(name).transform;
		point.SetParent(GameObject.Find("SpawnPoints").transform, false);
		point.position = at;
		return point;
	}

	/// <summary>Has the level, each time it loads from now on, hold a spawn point placed by its designer.</summary>
	protected static void PlaceSpawnPoint(string scene, string name, Vector3 at)
	{
		Action<string> build = Engine.sceneBuilder;
		Engine.sceneBuilder = loading =>
		{
			build(loading);
			if (loading == scene)
				SpawnPoint(name, at);
		};
	}

	/// <summary>A campfire the player uses from a use zone around it, its spawn point beside it.</summary>
	protected static CampfireManager BuildCampfire(Vector3 at)
	{
		CampfireManager campfire = null;
		Engine.Build(() =>
		{
			campfire = Make<CampfireManager>("Campfire");
			campfire.transform.position = at;
			campfire.mySpawnPoint = SpawnPoint("SP-Campfire", at + Vector3.back * 2f);
			GenericUseTrigger use = Make<GenericUseTrigger>("UseZone", campfire.transform);
			use.tag = "Zones/GenericUse";
			BoxCollider box = use.gameObject.AddComponent<BoxCollider>();
			box.isTrigger = true;
			box.size = Vector3.one * 4f;
			use.traps = new Trap[] { campfire };
		});
		Engine.Run(2);
		return campfire;
	}

	/// <summary>A load point without a campfire, its spawn point at the place given.</summary>
	protected static SetCampfireLoadTrap BuildLoadPoint(string spawnPoint, Vector3 at)
	{
		SetCampfireLoadTrap loadPoint = null;
		Engine.Build(() =>
		{
			loadPoint = Make<SetCampfireLoadTrap>("LoadPoint");
			loadPoint.spawnPoint = SpawnPoint(spawnPoint, at);
		});
		return loadPoint;
	}

	/// <summary>The save files in the data folder, read back as the main menu reads them.</summary>
	protected static List<GameSave> ReadBack()
	{
		return SaveSystem.instance.ReadAllSaves();
	}

	/// <summary>Sends an animation event or a UI handler by name, as the engine does.</summary>
	protected static void Send(Component target, string message)
	{
		target.gameObject.SendMessage(message);
	}
}

/// <summary>Resting at a campfire sets the load point, heals, and stands up or sleeps and travels.</summary>
public class CampfireTests : SaveTest
{
	[Fact]
	public void SleepingAtACampfireSetsTheLoadPointHealsAndTravelsToTheVoid()
	{
		StartLevel();
		BuildCampfire(Vector3.zero);
		Player.instance.Hurt(30, DamageTypes.none, Vector3.forward, false, "Collapse", false);

		Rewired.HostInput.Press("Use");
		Engine.RunFor(3f);

		Assert.Equal(Intro, SaveSystem.state.lastCampfireScene);
		Assert.Equal("SP-Campfire", SaveSystem.state.lastCampfireSpawnPoint);
		Assert.Equal(Player.States.inactive, Player.instance.state);
		Assert.False(Player.instance.vulnerable);
		// Ordinary regen stops at the hurt pip's top (40) and waits 7 s: more than that is the campfire's.
		Assert.True(Player.hp > 40f);
		Assert.False(Directory.Exists(SavesFolder));

		Rewired.HostInput.Press("Use");
		Engine.RunFor(3.5f);

		Assert.Equal("09-1-BlackVoid", WardenSceneManager.sceneName);
		Assert.Equal("SP-Entrance", Player.spawnPoint);
		Assert.True(Player.instance.targetable);
		Assert.False(Player.cameFromCampfire);
		Assert.True(Player.instance.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Sit"));
	}

	[Fact]
	public void CrouchStandsUpAndALevelsCampfireTravelsToItsLevel()
	{
		StartLevel();
		SetProgressFlag.SetFlag(eProgressFlags.Campfire_Town, true);
		SetProgressFlag.SetFlag(eProgressFlags.Campfire_Grove02, true);
		CampfireManager campfire = BuildCampfire(Vector3.zero);
		campfire.goToVoid = false;
		campfire.myLevel = eLevels.s1_1_Intro_FireShrine;
		campfire.goToSpawnPoint = "SP-Clearing";

		Rewired.HostInput.Press("Use");
		Engine.RunFor(2.5f);
		Rewired.HostInput.Press("Crouch");
		Engine.RunFor(1.5f);

		Assert.Equal(2, CheevoManager.stats[eStats.campfiresLighted]);
		Assert.Equal(Shrine, SaveSystem.state.lastCampfireScene);
		Assert.Equal("SP-Clearing", SaveSystem.state.lastCampfireSpawnPoint);
		Assert.Equal(Intro, WardenSceneManager.sceneName);
		Assert.Equal(Player.States.standing, Player.instance.state);
		Assert.True(Player.instance.vulnerable);

		PlaceSpawnPoint(Shrine, "SP-Clearing", new Vector3(-5f, 0f, 7f));
		Rewired.HostInput.Press("Use");
		Engine.RunFor(2.5f);
		Rewired.HostInput.Press("Use");
		Engine.RunFor(3.5f);

		Assert.Equal(Shrine, WardenSceneManager.sceneName);
		Assert.Equal(Shrine, SaveSystem.state.currentScene);
		Assert.Equal(-5f, Player.instance.transform.position.x, 3);
		Assert.Equal(7f, Player.instance.transform.position.z, 3);
	}
}

/// <summary>A load point set without a campfire.</summary>
public class LoadPointTests : SaveTest
{
	[Fact]
	public void ALoadPointZoneMarksThisLevelAndItsSpawnPoint()
	{
		StartLevel();
		Engine.Build(() =>
		{
			SetCampfireLoadTrap loadPoint = Make<SetCampfireLoadTrap>("LoadPoint");
			loadPoint.spawnPoint = SpawnPoint("SP-Gate", new Vector3(0f, 0f, 8f));
			TriggerZone zone = Make<TriggerZone>("LoadZone");
			zone.transform.position = new Vector3(0f, 0f, 8f);
			zone.gameObject.AddComponent<BoxCollider>().isTrigger = true;
			zone.traps = new Trap[] { loadPoint };
		});

		Player.instance.transform.position = new Vector3(0f, 0f, 8f);
		Engine.Run(3);

		Assert.Equal(Intro, SaveSystem.state.lastCampfireScene);
		Assert.Equal("SP-Gate", SaveSystem.state.lastCampfireSpawnPoint);
	}
}

/// <summary>The save file written at a level exit or a shapeshift, once a load point exists.</summary>
public class SaveWritingTests : SaveTest
{
	[Fact]
	public void LeavingTheLevelWritesTheSaveFile()
	{
		StartLevel();
		BuildLoadPoint("SP-Gate", Vector3.zero).Activate();
		Player.motes = 42;
		SetProgressFlag.SetFlag(eProgressFlags.Boss_01_Defeated, true);

		Engine.Build(() =>
		{
			LevelTransitionZone exit = Make<LevelTransitionZone>("ExitToClearing");
			exit.transform.position = new Vector3(0f, 0f, 1f);
			exit.gameObject.AddComponent<BoxCollider>().isTrigger = true;
			exit.myLevel = eLevels.s1_1_Intro_FireShrine;
			exit.spawnPointName = "SP-Entrance";
		});
		Engine.Run(2);

		string file = Path.Combine(SavesFolder, "1-" + SaveSystem.state.uid + ".sav");
		Assert.True(File.Exists(file));
		GameSave save = Assert.Single(ReadBack());
		Assert.Equal(SaveSystem.state.uid, save.uid);
		Assert.Equal(Intro, save.lastCampfireScene);
		Assert.Equal("SP-Gate", save.lastCampfireSpawnPoint);
		Assert.Equal(42, save.numMotes);
		Assert.Equal(0, save.numHealthUpgrades);
		Assert.Equal((int)WardenForms.Tavian, save.activeWardenIndex);
		Assert.Equal("1.0", save.version.Trim());
		Assert.False(string.IsNullOrEmpty(save.saveDate));
		Assert.True(save.progressFlags[(int)eProgressFlags.Boss_01_Defeated]);

		Engine.RunFor(3f);

		Assert.Equal(Shrine, WardenSceneManager.sceneName);
	}

	[Fact]
	public void ShapeshiftingAmongUnlockedFormsWritesTheSaveOnlyOnceALoadPointExists()
	{
		StartLevel();

		Rewired.HostInput.Press("SwitchRight");
		Engine.RunFor(2f);
		WardenForms withNoneUnlocked = Player.instance.wardenForm;
		SetProgressFlag.SetFlag(eProgressFlags.Warden_BittUnlocked, true);
		Rewired.HostInput.Press("SwitchRight");
		Engine.RunFor(2f);

		Assert.Equal(WardenForms.Tavian, withNoneUnlocked);
		Assert.Equal(WardenForms.Bitt, Player.instance.wardenForm);
		Assert.False(Directory.Exists(SavesFolder));

		BuildLoadPoint("SP-Gate", Vector3.zero).Activate();
		// The new form's lift animation ends by standing the player up.
		Send(Player.instance, "StandInit");
		Rewired.HostInput.Press("SwitchLeft");
		Engine.RunFor(2f);

		Assert.Equal(WardenForms.Tavian, Player.instance.wardenForm);
		GameSave save = Assert.Single(ReadBack());
		// Written as the shift starts, so it holds the form being left.
		Assert.Equal((int)WardenForms.Bitt, save.activeWardenIndex);
		Assert.True(save.progressFlags[(int)eProgressFlags.Warden_BittUnlocked]);
	}
}

/// <summary>Continue lists the saves read back, and a chosen slot loads its game.</summary>
public class ContinueTests : SaveTest
{
	/// <summary>Writes a save as the game does once a load point exists.</summary>
	static GameSave Write(string scene, string spawnPoint, int hours)
	{
		GameSave save = new GameSave();
		save.lastCampfireScene = scene;
		save.lastCampfireSpawnPoint = spawnPoint;
		save.hours = hours;
		SaveSystem.state = save;
		SaveSystem.instance.WriteSave();
		return save;
	}

	static MainMenuManager OpenMainMenu()
	{
		LoadScene(MainMenuScene.Name);
		Engine.Run(1);
		return GameObject.Find("MainMenuCanvas").GetComponent<MainMenuManager>();
	}

	static Button ContinueButton(MainMenuManager menu)
	{
		return menu.transform.FindChild("MainMenuPanel/But_ContinueStory").GetComponent<Button>();
	}

	[Fact]
	public void ChoosingASlotLoadsItsGameWithThePlayerRestored()
	{
		Write(Intro, "SP-Entrance", 1);
		GameSave chosen = Write(Shrine, "SP-Stump", 2);
		chosen.numMotes = 120;
		chosen.numHealthUpgrades = 2;
		chosen.activeWardenIndex = (int)WardenForms.Medeira;
		chosen.weaponLists[WardenForms.Medeira] = new List<WeaponMemento>
		{
			new WeaponMemento { name = "Axe (Clone)", wear = 3 },
			new WeaponMemento { name = "Hammer", wear = 0 }
		};
		chosen.weaponLists[WardenForms.Tavian] = new List<WeaponMemento> { new WeaponMemento { name = "Sword", wear = 1 } };
		SaveSystem.instance.WriteSave();
		File.WriteAllText(Path.Combine(SavesFolder, "1-999.sav"), "not a save");
		SaveSystem.state = null;
		MainMenuManager menu = OpenMainMenu();
		PlaceSpawnPoint(Shrine, "SP-Stump", new Vector3(4f, 0f, -6f));

		Send(menu, "MainMenuContinueStoryPressed");
		Engine.RunFor(0.5f);
		UISaveFile[] slots = menu.GetComponentsInChildren<UISaveFile>();
		UISaveFile slot = slots.Single(s => s.GetComponentInChildren<Text>().text.EndsWith("02:00:00"));
		Send(slot, "LoadThisSave");
		Engine.RunFor(1f);

		Assert.Equal(2, slots.Length);
		Assert.Equal(Shrine, WardenSceneManager.sceneName);
		Assert.Equal(WardenForms.Medeira, Player.instance.wardenForm);
		Assert.Equal(120, Player.motes);
		Assert.Equal(100f, Player.maxHp);
		Assert.Equal(100f, Player.hp);
		Assert.Equal("SP-Stump", Player.spawnPoint);
		Assert.Equal(4f, Player.instance.transform.position.x, 3);
		Assert.Equal(-6f, Player.instance.transform.position.z, 3);
		NewWeapon[] weapons = Player.instance.GetComponentsInChildren<NewWeapon>();
		Assert.Equal(new[] { "W2-Axe:3", "W3-Hammer:0" }, weapons.Select(w => NewWeapon.SanitizeWeaponName(w.name) + ":" + w.wear).OrderBy(w => w).ToArray());
		Assert.False(Player.loadSave);
	}

	[Fact]
	public void ContinueIsOfferedOnlyWhenASaveReadsBack()
	{
		Payload.ran = false;
		Directory.CreateDirectory(SavesFolder);
		File.WriteAllText(Path.Combine(SavesFolder, "1-1.sav"), "not a save");
		using (FileStream file = File.Create(Path.Combine(SavesFolder, "1-2.sav")))
			new BinaryFormatter().Serialize(file, new Payload());
		Write(Intro, "SP-Entrance", 3);
		File.Move(Path.Combine(SavesFolder, "1-" + SaveSystem.state.uid + ".sav"), Path.Combine(SavesFolder, "2-3.sav"));
		File.Copy(Path.Combine(SavesFolder, "2-3.sav"), Path.Combine(SavesFolder, "1-3.txt"));

		MainMenuManager menu = OpenMainMenu();
		bool offeredWithNone = ContinueButton(menu).interactable;
		SaveSystem.state = new GameSave();
		SaveSystem.state.lastCampfireScene = Intro;
		SaveSystem.instance.WriteSave();
		menu = OpenMainMenu();

		Assert.False(offeredWithNone);
		Assert.False(Payload.ran);
		Assert.True(ContinueButton(menu).interactable);
		Assert.Single(ReadBack());
	}
}

/// <summary>A type from outside the game put in a save file: reading it runs its code, unless the reader refuses it.</summary>
[Serializable]
public class Payload : System.Runtime.Serialization.IDeserializationCallback
{
	public static bool ran;

	public void OnDeserialization(object sender)
	{
		ran = true;
	}
}
