/*
 * Plays through level transitions on a LevelPlayTest base that supplies LoadScene, EnterLevel,
 * Zone and WalkTo. Scenes are built by Engine.sceneBuilder, a callback keyed by scene name, and
 * AddToScene chains onto it to inject objects into later loads. Each test samples state into
 * locals at chosen moments during a transition, such as the loading panel, the audio mixer and the
 * current scene name. All of them are asserted at the end, because later frames change them. The
 * constructor clears the pause flag and unloads the essentials so that this static state does not
 * carry over between tests.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SolriVia;
using Xunit;

/// <summary>
/// Walking into level and non-game exits, the scene helpers and the
/// level table, persistent flag checks at each load, the death reload and the key-held splash.
/// </summary>
public class TransitionTests : LevelPlayTest
{
	const string Intro = "01-0-IntroSequence";
	const string Shrine = "01-1-IntroForest-FireShrine";

	public TransitionTests()
	{
		CamRig.gamePaused = false;
		WardenSceneManager.UnloadEssentials();
	}

	/// <summary>Has every later load of the scene hold the object the action makes, besides what the scene holds.</summary>
	static void AddToScene(string scene, Action add)
	{
		// The current builder is captured before it is replaced, so earlier additions keep
		// running, and two AddToScene calls chain both.
		Action<string> build = Engine.sceneBuilder;
		Engine.sceneBuilder = name =>
		{
			if (build != null)
				build(name);
			// Only the named scene gets the extra object; every other load runs the previous
			// builder alone.
			if (name == scene)
				add();
		};
	}

	static bool Loaded(string scene)
	{
		// GetSceneByName returns an invalid scene when none by that name is loaded, so comparing
		// its name works as an is-loaded test.
		return SceneManager.GetSceneByName(scene).name == scene;
	}

	[Fact]
	public void WalkingIntoAnExitShowsTheLoadThenArrivesAtTheNamedSpawnPoint()
	{
		LoadScene(Intro);
		LevelTransitionZone exit = null;
		Engine.Build(() =>
		{
			// The void exit is built too, but the asserts expect arrival in the shrine, so only
			// the clearing exit may fire on the walk.
			Zone<LevelTransitionZone>("BackToVoid", 0f, 2f).myLevel = eLevels.s9_1_BlackVoid;
			exit = Zone<LevelTransitionZone>("ToClearing", 6f, 2f);
			exit.myLevel = eLevels.s1_1_Intro_FireShrine;
			exit.spawnPointName = "SP-Gate";
			exit.zoneOutTime = 1f;
		});
		// SP-Gate is added only to the shrine's load, under its SpawnPoints object, at (5,0,7),
		// which the final distance check compares against.
		AddToScene(Shrine, () => global::Make.Object(GameObject.Find("SpawnPoints").transform, "SP-Gate").transform.position = new Vector3(5f, 0f, 7f));
		Player player = Player.instance;
		// A stored volume of -12 is expected to be pushed to -80 in the mixer while loading and
		// restored afterwards.
		PlayerPrefs.SetFloat("SoundVol", -12f);
		Engine.RunFor(3f);
		// This is read after the player settles in the intro. It must not already be SP-Gate, so
		// the later value proves the exit set it.
		string spawnAfterArrival = Player.spawnPoint;

		WalkTo(4.5f);
		GameObject panel = UGUIManager.instance.loadingPanel.text.transform.parent.gameObject;
		// This is sampled right after entering the exit: the loading panel shows, the player is
		// neither vulnerable nor targetable, and the spawn point is already set.
		bool leaving = panel.activeSelf && !player.vulnerable && !player.targetable && Player.spawnPoint == "SP-Gate";
		Engine.RunFor(1.2f);
		string shown = UGUIManager.instance.loadingPanel.text.text;
		float faded = Assets.mixer.values["SoundVol"];
		// At 1.2 s the panel reads 100% but the scene is still the intro, so the load is being
		// held. zoneOutTime was set to 1 above but is asserted as 2.5 afterwards, so the zone
		// replaces it.
		string sceneWhileHeld = WardenSceneManager.sceneName;
		Engine.RunFor(1f);

		Assert.NotEqual("SP-Gate", spawnAfterArrival);
		Assert.True(leaving);
		Assert.Equal("Loading...100%", shown);
		Assert.Equal(Intro, sceneWhileHeld);
		Assert.Equal(-80f, faded);
		Assert.Equal(-12f, Assets.mixer.values["SoundVol"]);
		Assert.Equal(2.5f, exit.zoneOutTime);
		Assert.Equal(Shrine, WardenSceneManager.sceneName);
		// The same instance is expected: the player survives the load and is not rebuilt.
		Assert.Same(player, Player.instance);
		Assert.True(Vector3.Distance(new Vector3(5f, 0f, 7f), player.transform.position) < 0.01f);
	}

	[Fact]
	public void NonGameExitDropsThePlayerAndTheEssentialsOnTheLoad()
	{
		Player player = EnterLevel();
		WardenSceneManager.LoadEssentials();
		Engine.Build(() =>
		{
			NonGameLevelTransition credits = Zone<NonGameLevelTransition>("ToCredits", 4f, 2f);
			credits.sceneName = "006-credits-screen";
			credits.flagPlayerForDeletion = true;
		});
		Engine.Run(1);
		// Motes are given here so that their reset to zero on the non-game load is visible.
		Player.motes = 30;

		WalkTo(2.5f);
		bool flagged = Player.destroyOnLoad;
		Engine.RunFor(0.3f);
		// At 0.3 s after entry the old scene and the essentials are both still loaded; 0.5 s later
		// both are gone.
		bool heldWithEssentials = WardenSceneManager.sceneName == Intro && Loaded("scene-essentials");
		Engine.RunFor(0.5f);

		Assert.True(flagged);
		Assert.True(heldWithEssentials);
		Assert.Equal("006-credits-screen", WardenSceneManager.sceneName);
		Assert.False(Loaded("scene-essentials"));
		// The captured reference and the static instance are both null, and destroyOnLoad is
		// cleared once it has been used.
		Assert.True(player == null && Player.instance == null);
		Assert.False(Player.destroyOnLoad);
		Assert.Equal(0, Player.motes);
	}

	[Fact]
	public void SceneHelpersLoadByNameOrIndexReloadAndKeepOneEssentials()
	{
		// Each scene gets a marker object "In <name>", so finding it shows which scenes are
		// loaded. buildScenes places credits at index 2.
		Engine.sceneBuilder = name => new GameObject("In " + name);
		Engine.buildScenes.AddRange(new[] { "splash", "menu", "credits" });

		WardenSceneManager.LoadScene("menu");
		Engine.Run(1);
		GameObject firstMenu = GameObject.Find("In menu");
		// A reload and two essentials requests happen in one frame. The asserts expect a fresh
		// menu marker and exactly one essentials marker.
		WardenSceneManager.ReloadScene();
		WardenSceneManager.LoadEssentials();
		WardenSceneManager.LoadEssentials();
		Engine.Run(1);
		bool reloaded = firstMenu == null && GameObject.Find("In menu") != null;
		int essentials = Engine.LiveObjects().Count(go => go.name == "In scene-essentials");
		// Loading by index with true sets destroyOnLoad and drops the essentials, as the non-game
		// exit does. The flag is reset here before the next load runs.
		WardenSceneManager.LoadScene(2, true);
		bool flagged = Player.destroyOnLoad;
		Player.destroyOnLoad = false;
		bool essentialsAfterNonGame = Loaded("scene-essentials");
		Engine.Run(1);
		string byIndex = WardenSceneManager.sceneName;
		WardenSceneManager.LoadEssentials();
		Engine.Run(1);
		// After the essentials are loaded and then unloaded, the asserts expect sceneName still to
		// read scene-essentials and credits to be gone.
		WardenSceneManager.UnloadScene("scene-essentials");

		Assert.True(reloaded);
		Assert.Equal(1, essentials);
		Assert.True(flagged);
		Assert.False(essentialsAfterNonGame);
		Assert.Equal("credits", byIndex);
		Assert.Equal("scene-essentials", WardenSceneManager.sceneName);
		Assert.False(Loaded("credits"));
		Assert.Null(GameObject.Find("In credits"));
	}

	[Fact]
	public void LevelTableMapsEachLevelToItsOwnSceneAndNamesItsMisses()
	{
		Level shrine = LevelManager.GetLevelInfo(eLevels.s1_1_Intro_FireShrine);
		// NOLEVEL has no table entry. The lookup is expected to return a placeholder that names
		// the miss and carries the current scene name, rather than null.
		Level unknown = LevelManager.GetLevelInfo(eLevels.NOLEVEL);

		Assert.Equal("The Midnight Clearing", shrine.descriptiveName);
		Assert.Equal(Shrine, shrine.sceneName);
		Assert.Equal(eLevelSet.Intro, shrine.levelSet);
		Assert.Equal("UNKNOWN LEVEL (NOLEVEL)", unknown.descriptiveName);
		Assert.Equal(WardenSceneManager.sceneName, unknown.sceneName);
		Assert.Equal(eLevelSet.NONE, unknown.levelSet);
		// Every other level is round-tripped: its scene name must map back to its own enum, so no
		// two levels may share a scene.
		foreach (eLevels level in Enum.GetValues(typeof(eLevels)))
			if (level != eLevels.NOLEVEL)
				Assert.Equal(level, LevelManager.FindLevelEnumFromSceneName(LevelManager.GetLevelInfo(level).sceneName));
		Assert.Equal("The Sacred Pinnacle", LevelManager.FindLevelClassFromSceneName("08-6-Mountain-NyonaPeak").descriptiveName);
		// The main menu belongs to no level: the enum lookup gives NOLEVEL and the class lookup
		// gives null.
		Assert.Equal(eLevels.NOLEVEL, LevelManager.FindLevelEnumFromSceneName(MainMenuScene.Name));
		Assert.Null(LevelManager.FindLevelClassFromSceneName(MainMenuScene.Name));
	}

	[Fact]
	public void PersistentFlagCheckReadsItsFlagAgainAtEachLoad()
	{
		SaveSystem.state = new GameSave();
		// Traps 0 and 1 take the persistent check's flagged and unflagged lists; traps 2 and 3
		// take the non-persistent check's lists.
		CountingTrap[] traps = new CountingTrap[4];
		Engine.Build(() =>
		{
			GameObject keeper = new GameObject("Keeper");
			// The keeper is kept across the scene load so both checks are still present for the
			// next load.
			UnityEngine.Object.DontDestroyOnLoad(keeper);
			for (int i = 0; i < traps.Length; i++)
				traps[i] = keeper.AddComponent<CountingTrap>();
			foreach (bool persistent in new[] { true, false })
			{
				GetProgressFlag check = keeper.AddComponent<GetProgressFlag>();
				check.flagToCheck = eProgressFlags.Boss_01_Defeated;
				check.checkOnStart = true;
				check.persistent = persistent;
				check.trapsOnFlagged = new Trap[] { traps[persistent ? 0 : 2] };
				check.trapsOnUnflagged = new Trap[] { traps[persistent ? 1 : 3] };
			}
		});
		Engine.Run(1);

		SetProgressFlag.SetFlag(eProgressFlags.Boss_01_Defeated, true);
		SceneManager.LoadScene("next");
		Engine.Run(1);

		// At start the flag is clear, so both unflagged traps, 1 and 3, fire once. After the flag
		// is set and a scene loads, only the persistent check reads again and fires trap 0, giving
		// 1,1,0,1.
		Assert.Equal(new[] { 1, 1, 0, 1 }, Array.ConvertAll(traps, t => t.on));
	}

	[Fact]
	public void DeathReloadsTheLevelWithThePlayerAtTheLastCheckpoint()
	{
		Player player = EnterLevel();
		Engine.Build(() =>
		{
			GameObject checkpoint = global::Make.Object(null, "Checkpoint", typeof(BoxCollider));
			checkpoint.tag = "Zones/Checkpoint";
			checkpoint.GetComponent<BoxCollider>().isTrigger = true;
			checkpoint.transform.position = new Vector3(0f, 1f, 4f);
			HurtEntityTrap spikes = global::Make.Object<HurtEntityTrap>(null, "Spikes");
			spikes.entities = new[] { player.transform };
			spikes.damage = 100;
			Zone<TriggerZone>("SpikePit", 9f, 2f).traps = new Trap[] { spikes };
		});
		// The existing count is read first, because the stats may already hold deaths or may lack
		// the key entirely.
		int deaths = CheevoManager.stats.ContainsKey(eStats.TimesDefeatedTavian) ? CheevoManager.stats[eStats.TimesDefeatedTavian] : 0;

		WalkTo(7.5f);
		// The 100 damage is expected to empty the player's hp and leave the player inactive and
		// not vulnerable.
		bool dead = Player.hp <= 0f && player.state == Player.States.inactive && !player.vulnerable;
		Engine.RunFor(3f);
		// Three seconds after death the pit still exists. After the reload the asserts expect it
		// gone, with the same player kept and moved to the checkpoint at x 0, z 4.
		bool stillHere = GameObject.Find("SpikePit") != null;
		Engine.RunFor(1.5f);

		Assert.True(dead);
		Assert.True(stillHere);
		Assert.Null(GameObject.Find("SpikePit"));
		Assert.Equal(Intro, WardenSceneManager.sceneName);
		Assert.Same(player, Player.instance);
		Assert.Equal(0f, player.transform.position.x, 2);
		Assert.Equal(4f, player.transform.position.z, 2);
		Assert.Equal(Player.maxHp, Player.hp);
		Assert.True(player.vulnerable && player.targetable);
		Assert.Equal(deaths + 1, CheevoManager.stats[eStats.TimesDefeatedTavian]);
	}

	[Fact]
	public void HeldKeyFillsTheSplashCircleThenLoadsThroughTheInstantLoader()
	{
		// The splash loads controller-note, and that scene's build adds an InstantLoadScene
		// pointing at menu.
		Engine.sceneBuilder = name =>
		{
			if (name == "controller-note")
				Make<InstantLoadScene>("Skip").sceneToLoad = "menu";
		};
		Image circle = null;
		Text label = null;
		Engine.Build(() =>
		{
			AnyKeyToChangeScene splash = Make<AnyKeyToChangeScene>("AnyKey");
			circle = splash.gameObject.AddComponent<Image>();
			splash.label = label = Make<Text>("Label", splash.transform);
			splash.levelToLoad = "controller-note";
		});

		Engine.HoldKey(KeyCode.O);
		Engine.RunFor(0.5f);
		float held = circle.fillAmount;
		Engine.ReleaseKey(KeyCode.O);
		Engine.RunFor(0.25f);
		// Holding for 0.5 s fills about half, and 0.25 s released drains about a quarter, so the
		// fill moves at about one per second in both directions.
		float drained = circle.fillAmount;
		Engine.HoldKey(KeyCode.O);
		Engine.RunFor(0.9f);
		// Held again from about 0.25, the circle fills within 0.9 s and the label then reads
		// Loading....
		string labelled = label.text;
		Engine.RunFor(0.7f);
		string sceneWhileLoading = WardenSceneManager.sceneName;
		Engine.RunFor(0.4f);

		Assert.InRange(held, 0.45f, 0.55f);
		Assert.InRange(drained, 0.2f, 0.3f);
		Assert.Equal("Loading...", labelled);
		// Another 0.7 s later the scene still reads Untitled, neither controller-note nor menu, so
		// the load is still pending. By the end, menu has arrived through controller-note.
		Assert.Equal("Untitled", sceneWhileLoading);
		Assert.Equal("menu", WardenSceneManager.sceneName);
	}
}
