/*
 * Runs the rest-and-travel sequence started when the campfire is activated. It makes the player
 * untargetable and writes the respawn scene and spawn point into the save. It then plays the
 * torch-away and sit-down animations. After that it loops each frame, regenerating health and
 * showing Sleep and Stand prompts. Crouch stands the player up through Deactivate, and Use starts
 * Travel, which closes the curtain and loads the next scene. On Start it separately recounts the
 * lit campfire flags into an achievement stat.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Serialization;
using SolriVia;

public class CampfireManager : Trap
{
	[Tooltip("The spawnpoint, in this level, that corresponds to spawning at this campfire")]
	[FormerlySerializedAs("spawnPoint")]
	public Transform mySpawnPoint;

	[HideInInspector]
	public eLevels myLevel; // Is set by the level manager itself

	[Tooltip("Which spawnpoint should I start at in the next level? (Based on names of the spawnpoint objects)")]
	[FormerlySerializedAs("spawnPointName")]
	public string goToSpawnPoint = "SP-Entrance";
	/// <summary>
	/// When true, the save respawns at this campfire's own spawn point and Travel loads the
	/// "09-1-BlackVoid" scene. When false, it respawns at goToSpawnPoint in myLevel's scene, and
	/// Travel loads that scene.
	/// </summary>
	public bool goToVoid = true;

	void Start()
	{
		UpdateTotalCampfiresLit();
	}

	public override void Activate()
	{
		base.Activate();
		StartCoroutine(SitAtCampfire());
	}

	public override void Deactivate()
	{
		base.Deactivate();
		Player.instance.targetable = Player.instance.vulnerable = true;
		Player.instance.InactiveInit(
			"animTrigger?", "StandUp",
			"idleTime?", 1);
	}

	IEnumerator SitAtCampfire()
	{
		// Both stay false until Deactivate or Travel sets them back, so the seated player cannot
		// be targeted or hurt.
		Player.instance.targetable = Player.instance.vulnerable = false;

		// Fill the save data with info
		if(goToVoid || myLevel == eLevels.s9_2_Spirit_NyonaPeak)
		{
			if (mySpawnPoint)
			{
				// Respawn at this campfire in the current scene. This branch is also forced for
				// the Nyona Peak level whatever goToVoid says.
				SaveSystem.state.lastCampfireScene = WardenSceneManager.sceneName;
				SaveSystem.state.lastCampfireSpawnPoint = mySpawnPoint.name;
			}
			else
			{
				Debug.LogError("Campfire does not have mySpawnPoint assigned!", this);
			}
		}
		else
		{
			if (goToSpawnPoint != string.Empty)
			{
				// Respawn goes to the named spawn point in the destination level's scene rather
				// than here.
				SaveSystem.state.lastCampfireScene = LevelManager.GetLevelInfo(myLevel).sceneName;
				SaveSystem.state.lastCampfireSpawnPoint = goToSpawnPoint;
			}
			else
			{
				Debug.LogError("Campfire does not have goToSpawnPoint assigned!", this);
			}
		}

		if (Player.instance.torchLit)
		{
			Player.instance.InactiveInit("animTrigger?", "TorchAway");
			yield return new WaitForSeconds(1f);
		}

		Player.instance.InactiveInit("animTrigger?", "SitDown");
		// Waits for the sit-down animation before accepting input.
		yield return new WaitForSeconds(2f);

		// Prompts are re-set every frame, so they stay shown until one of the breaks below ends
		// the loop.
		while (true)
		{
			Player.instance.TickCampfireHealthRegen();
			WardenBehaviour.uGUI.faceButtons.y.text = LocalizedDictionary.Localize("Sleep");
			WardenBehaviour.uGUI.faceButtons.y.lit = true;
			WardenBehaviour.uGUI.faceButtons.b.text = LocalizedDictionary.Localize("Stand");
			WardenBehaviour.uGUI.faceButtons.b.lit = true;

			// Input is ignored while time scale is zero, for example when paused.
			if (Time.timeScale > float.Epsilon)
			{
				if(WardenBehaviour.rewired.GetButtonDown("Crouch"))
				{
					yield return new WaitForSeconds(0.1f);
					Deactivate();
					break;
				}
				else if (WardenBehaviour.rewired.GetButtonDown("Use"))
				{
					// Deactivate is not called on this path, so the player stays seated and
					// protected until Travel makes them vulnerable again.
					StartCoroutine(Travel());
					break;
				}
			}

			yield return null;
		}
	}

	IEnumerator Travel()
	{
		Player.instance.InactiveInit("animTrigger?", "Sleep");
		yield return new WaitForSeconds(1f);

		yield return Curtain.CloseOverTime(2f);

		// These statics are set before the scene load. Player.spawnPoint gets goToSpawnPoint even
		// when going to the void scene.
		Player.cameFromCampfire = true;
		Player.spawnPoint = goToSpawnPoint;
		Player.instance.targetable = Player.instance.vulnerable = true;

		if (goToVoid)
		{
			WardenSceneManager.LoadScene("09-1-BlackVoid", false);
		}
		else
		{
			// Only the non-void path records the destination as the save's current scene.
			string sceneFileName = LevelManager.GetLevelInfo(myLevel).sceneName;
			SaveSystem.state.currentScene = sceneFileName;
			WardenSceneManager.LoadScene(sceneFileName, false);
		}
	}

	void UpdateTotalCampfiresLit()
	{
		// Counts the 14 campfire progress flags and overwrites the stat with the total, so
		// repeated Starts never double-count.
		int totalCamps = 0;
		
		if (GetProgressFlag.CheckFlag(eProgressFlags.Campfire_Sewer))
			totalCamps++;
		
		if (GetProgressFlag.CheckFlag(eProgressFlags.Campfire_Town))
			totalCamps++;
		
		if (GetProgressFlag.CheckFlag(eProgressFlags.Campfire_Climb))
			totalCamps++;
		
		if (GetProgressFlag.CheckFlag(eProgressFlags.Campfire_Fireshrine))
			totalCamps++;
		
		if (GetProgressFlag.CheckFlag(eProgressFlags.Campfire_Gatehouse))
			totalCamps++;
		
		if (GetProgressFlag.CheckFlag(eProgressFlags.Campfire_Factorum01))
			totalCamps++;
		
		if (GetProgressFlag.CheckFlag(eProgressFlags.Campfire_Factorum02))
			totalCamps++;
		
		if (GetProgressFlag.CheckFlag(eProgressFlags.Campfire_Factorum03))
			totalCamps++;
		
		if (GetProgressFlag.CheckFlag(eProgressFlags.Campfire_Grove01))
			totalCamps++;
		
		if (GetProgressFlag.CheckFlag(eProgressFlags.Campfire_Grove02))
			totalCamps++;
		
		if (GetProgressFlag.CheckFlag(eProgressFlags.Campfire_Grove03))
			totalCamps++;
		
		if (GetProgressFlag.CheckFlag(eProgressFlags.Campfire_Pyramid01))
			totalCamps++;
		
		if (GetProgressFlag.CheckFlag(eProgressFlags.Campfire_Pyramid02))
			totalCamps++;
		
		if (GetProgressFlag.CheckFlag(eProgressFlags.Campfire_Pyramid03))
			totalCamps++;

		CheevoManager.SetStat(eStats.campfiresLighted, totalCamps);
	}
}
