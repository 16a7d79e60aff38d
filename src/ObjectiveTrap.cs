/*
 * Keeps a static table from objective id to text and level set, and on activation adds, completes
 * or removes the chosen id in the save state's objective lists. GetObjective looks an id up in
 * that table and returns a placeholder for ids it lacks. InLevelSet decides whether a level set
 * matches the scene now loaded. The static constructor fills the table before the type is first
 * used, so every instance and every static call shares it.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using Random = UnityEngine.Random;


public class ObjectiveTrap : Trap {

	/// <summary>
	/// The id this trap works on; Unity stores the chosen value by its number, so the explicit enum
	/// values below keep scene settings pointing at the same objective.
	/// </summary>
	[Tooltip("Which objective will this trap influence?")]
	public eObjectives objective;
        /// <summary>
        /// The field is private, so [SerializeField] is what lets Unity save it and show it; new
        /// traps start on Add.
        /// </summary>
        [Tooltip("Add - Display this objective to the player (will cause pop-in to show), Complete - Strikeout this objective, Remove - Delete from objectives list and stop displaying on the objectives screen")]
        [SerializeField]
	private eAction action = eAction.Add;

	/// <summary>
	/// Shared by every ObjectiveTrap and every static caller; assigned once in the static
	/// constructor below.
	/// </summary>
	static readonly Dictionary<eObjectives, Objective> objectives;


	/// <summary>
	/// Values are explicit and grouped by hundreds per area, with no 4xx ids, so inserting a member
	/// renumbers nothing.
	/// </summary>
	public enum eObjectives
	{        
		//Global Objectives (Nyona-esque)
		GLOBAL_UnlockGatehouse = 000,
		GLOBAL_ReachNyona = 001,
		GLOBAL_FindFather = 002,

		//Intro level objectives
		Intro_FireShrine = 100,
		Intro_GetPastDog = 101,
		Intro_ReachAltar = 102,

		//Sewer objectives
		Sewers_FindSurface = 200,

		//Polto Town Objectives
		Town_FollowScout = 300,
		Town_SaveScout = 301,
		Town_OpenMerchantGate = 302,
		Town_HelpMerchant = 303,
		Town_SpeakWithShaman = 304,
		Town_RestAtCampfire = 305,
		Town_OpenGateHouse = 306,

		/// <summary>
		/// The three gate ids sit at 390 to 392, apart from the 300 to 306 run of town steps.
		/// </summary>
		Town_OpenPyramidGate = 390,
		Town_OpenGroveGate = 391,
		Town_OpenFactorumGate = 392,

		//Pyramid Objectives
		Pyramid_ReachPyramid = 500,
		Pyramid_GetPastDog = 501,
		Pyramid_RescueCrystalKid = 502,
		Pyramid_LightAllLamps = 503,
		Pyramid_ReachMine = 504,
		Pyramid_PyramidJourney = 505,
		Pyramid_OpenBossDoor = 506,

		/// <summary>
		/// Each dungeon block puts its boss at x90 and its crystal at x99.
		/// </summary>
		Pyramid_DefeatBoss = 590,

		Pyramid_FindCrystal = 599,

		//Grove Objectives
		Grove_GetPastDog = 600,
		Grove_ClearSancPoison = 601,
		Grove_CommuneWithSpirit = 602,
		Grove_ClearGrovePoison = 603,
		Grove_ReachTreeBottom = 604,
		Grove_ReachTreeTop = 605,
		Grove_VisitMushroom = 606,
		Grove_ReachGrove = 607,
		Grove_FindPoisonSource = 608,
		Grove_FindAWayIntoTree = 609,

		Grove_DefeatBoss = 690,

		Grove_FindCrystal = 699,

		//Factorum Objectives
		Factorum_GetInside = 700,
		Factorum_GetPastDog = 701,
		Factorum_FindDenizens = 702,
		Factorum_VisitKitchens = 703,
		Factorum_TurnOnWater = 704,
		Factorum_VisitBasement = 705,
		Factorum_TurnOnLava = 706,
		Factorum_ReachVilla = 707,
		Factorum_TurnOnWindmill = 708,
		Factorum_WaterScrew01 = 709,
		Factorum_WaterScrew02 = 710,
		Factorum_ReturnToChef_Water = 711,
		Factorum_EscapeBasement = 712,
		Factorum_ReturnToChef_Basement = 713,
		Factorum_TurnOnFurnace = 714,
		Factorum_LavaScrew = 715,
		Factorum_ReturnToCentral = 716,
		Factorum_ClimbSteamStairs = 717,

		Factorum_DefeatBoss = 790,

		Factorum_FindCrystal = 799,

        /// <summary>
        /// The only 8xx id, and the only one mapped to the Climb set.
        /// </summary>
        Climb_ReachTop = 800,
	}


	/// <summary>
	/// C# runs this once, before the first instance is created or any static member is used.
	/// </summary>
	static ObjectiveTrap(){//Initiate my global objectives
		// Dictionary.Add throws on a repeated key, so each id may appear only once below; every
		// named member of eObjectives has exactly one entry.
		objectives = new Dictionary<eObjectives, Objective>();

		//Global
		objectives.Add(eObjectives.GLOBAL_UnlockGatehouse, new Objective(eLevelSet.GLOBAL, "I need to unlock the Meretian Town Gatehouse so I can reach Nyona's Peak."));
		objectives.Add(eObjectives.GLOBAL_ReachNyona, new Objective(eLevelSet.GLOBAL, "The Gatehouse is open! I can climb the mountain to Nyona!"));
		objectives.Add(eObjectives.GLOBAL_FindFather, new Objective(eLevelSet.GLOBAL, "I must find my father and escape the dangers of the Forest."));

		//Intro
		objectives.Add(eObjectives.Intro_FireShrine, new Objective(eLevelSet.Intro, "Nyona said I need to reach a shrine. It should be near here."));
		objectives.Add(eObjectives.Intro_GetPastDog, new Objective(eLevelSet.Intro, "There's a large sleeping creature, I must find a way past."));
		objectives.Add(eObjectives.Intro_ReachAltar, new Objective(eLevelSet.Intro, "I need to find the Meretian artifact."));

		//Sewer
		objectives.Add(eObjectives.Sewers_FindSurface, new Objective(eLevelSet.Sewers, "I must find my way back to the surface."));

		//Polto Town
		objectives.Add(eObjectives.Town_FollowScout, new Objective(eLevelSet.Town, "I found a strange denizen named Scout, he wants me to follow him to his village."));
		objectives.Add(eObjectives.Town_SaveScout, new Objective(eLevelSet.Town, "I reached the surface and found a creature in danger, I must help!"));
		objectives.Add(eObjectives.Town_OpenMerchantGate, new Objective(eLevelSet.Town, "A gate blocks our path, I need to find a way to open it."));
		objectives.Add(eObjectives.Town_HelpMerchant, new Objective(eLevelSet.Town, "A Merchant is trapped in his house, I should help him."));
		objectives.Add(eObjectives.Town_SpeakWithShaman, new Objective(eLevelSet.Town, "I should speak to the Polto Shaman."));
		objectives.Add(eObjectives.Town_RestAtCampfire, new Objective(eLevelSet.Town, "I should rest at the Polto Village Campfire."));
		objectives.Add(eObjectives.Town_OpenGateHouse, new Objective(eLevelSet.Town, "I should open the entrance to the gatehouse, there must be a lever here somewhere"));

		// Added in 392, 391, 390 order; the order of insertion has no effect on lookups.
		objectives.Add(eObjectives.Town_OpenFactorumGate, new Objective(eLevelSet.Town, "I should find and open the Mote Door to the Factorum."));
		objectives.Add(eObjectives.Town_OpenGroveGate, new Objective(eLevelSet.Town, "I should find and open the Mote Door to the Grove."));
		objectives.Add(eObjectives.Town_OpenPyramidGate, new Objective(eLevelSet.Town, "I should find and open the Mote Door to the Pyramid."));

		//Pyramid
		objectives.Add(eObjectives.Pyramid_ReachPyramid, new Objective(eLevelSet.Pyramid, "Find my way to the giant underground structure."));
		objectives.Add(eObjectives.Pyramid_GetPastDog, new Objective(eLevelSet.Pyramid, "Make my way past this creature again."));
		objectives.Add(eObjectives.Pyramid_RescueCrystalKid, new Objective(eLevelSet.Pyramid, "Who is trapped inside the amber? There should be a way to get them out."));
		objectives.Add(eObjectives.Pyramid_LightAllLamps, new Objective(eLevelSet.Pyramid, "Lighting these lamps has worked well so far, I should light the rest."));

		objectives.Add(eObjectives.Pyramid_PyramidJourney, new Objective(eLevelSet.Pyramid, "I need to travel through the depths of the Pyramid, to light the final lamp."));

		objectives.Add(eObjectives.Pyramid_ReachMine, new Objective(eLevelSet.Pyramid, "I've opened the Mine Mote Door, now I must journey inside."));
		objectives.Add(eObjectives.Pyramid_OpenBossDoor, new Objective(eLevelSet.Pyramid, "I need to open the giant door within the Pyramid."));
		objectives.Add(eObjectives.Pyramid_DefeatBoss, new Objective(eLevelSet.Pyramid, "I discovered a horrible abomination surrounding the Crystal, I must defeat it."));

		objectives.Add(eObjectives.Pyramid_FindCrystal, new Objective(eLevelSet.Pyramid, "I need to find the Crystal within the Pyramid."));

		//Grove
		objectives.Add(eObjectives.Grove_GetPastDog, new Objective(eLevelSet.Grove, "Make my way past this creature, yet again."));
		objectives.Add(eObjectives.Grove_ClearSancPoison, new Objective(eLevelSet.Grove, "Find a way to release the grip of poison over the Sanctuary."));
		objectives.Add(eObjectives.Grove_CommuneWithSpirit, new Objective(eLevelSet.Grove, "The Sanctuary spirit stone beckons, I should commune with the spirit inside."));
		objectives.Add(eObjectives.Grove_ClearGrovePoison, new Objective(eLevelSet.Grove, "Release the grip of poison over the Grove."));
		objectives.Add(eObjectives.Grove_ReachTreeBottom, new Objective(eLevelSet.Grove, "What's at the bottom of the Great Tree? The Crystal might be there!"));

		objectives.Add(eObjectives.Grove_ReachGrove, new Objective(eLevelSet.Grove, "I've opened the Grove Mote Door, now I must find the Grove."));
		objectives.Add(eObjectives.Grove_ReachTreeTop, new Objective(eLevelSet.Grove, "What's at the top of the Great Tree? Is it the Crystal?"));
		objectives.Add(eObjectives.Grove_VisitMushroom, new Objective(eLevelSet.Grove, "What's inside that giant mushroom? It might be hiding the Crystal."));
		objectives.Add(eObjectives.Grove_FindAWayIntoTree, new Objective(eLevelSet.Grove, "With Medeira's help I should be able to find a way into the Great Grove Tree."));
		objectives.Add(eObjectives.Grove_FindPoisonSource, new Objective(eLevelSet.Grove, "The forest floor is filled with poison, I must find the source if I wish to continue."));

		objectives.Add(eObjectives.Grove_DefeatBoss, new Objective(eLevelSet.Grove, "I discovered a mud infestation grown around the Crystal. I must destroy both."));
		objectives.Add(eObjectives.Grove_FindCrystal, new Objective(eLevelSet.Grove, "I need to find the Crystal hidden in the Grove."));



		//Factorum
		objectives.Add(eObjectives.Factorum_GetInside, new Objective(eLevelSet.Factorum, "I need to find a way inside the Factorum."));
		objectives.Add(eObjectives.Factorum_ReachVilla, new Objective(eLevelSet.Factorum, "I've opened the Mote Door to the Factorum, now I must reach it."));
		objectives.Add(eObjectives.Factorum_GetPastDog, new Objective(eLevelSet.Factorum, "Make my way past this creature once more."));
		objectives.Add(eObjectives.Factorum_FindDenizens, new Objective(eLevelSet.Factorum, "I'm in! Find out if anyone is still here."));
		objectives.Add(eObjectives.Factorum_VisitKitchens, new Objective(eLevelSet.Factorum, "One of those soldiers went to stop someone in the kitchens, I should follow them."));
		objectives.Add(eObjectives.Factorum_TurnOnWater, new Objective(eLevelSet.Factorum, "I need to activate the machines in the Water Wing to get the water flowing"));
		objectives.Add(eObjectives.Factorum_TurnOnWindmill, new Objective(eLevelSet.Factorum, "Get the water running again by activating the Windmill."));
		objectives.Add(eObjectives.Factorum_WaterScrew01, new Objective(eLevelSet.Factorum, "I need to activate the lower screw if I am to get the water flowing."));
		objectives.Add(eObjectives.Factorum_WaterScrew02, new Objective(eLevelSet.Factorum, "I need to activate the upper screw if I am to get the water flowing."));
		objectives.Add(eObjectives.Factorum_ReturnToChef_Water, new Objective(eLevelSet.Factorum, "The water's flowing, I should return to the Chef."));
		objectives.Add(eObjectives.Factorum_VisitBasement, new Objective(eLevelSet.Factorum, "The Chef says there's something for me in the Basement below the Kitchens."));
		objectives.Add(eObjectives.Factorum_EscapeBasement, new Objective(eLevelSet.Factorum, "I've been trapped in the Basement, but this sling should help me escape"));
		objectives.Add(eObjectives.Factorum_ReturnToChef_Basement, new Objective(eLevelSet.Factorum, "I should go speak with the Chef now I have the sling."));

		objectives.Add(eObjectives.Factorum_TurnOnLava, new Objective(eLevelSet.Factorum, "I need to activate the machines in the Lava Wing to get the lava flowing."));
		objectives.Add(eObjectives.Factorum_TurnOnFurnace, new Objective(eLevelSet.Factorum, "I'll need to start the furnace if I want to get the lava flowing."));
		objectives.Add(eObjectives.Factorum_LavaScrew, new Objective(eLevelSet.Factorum, "The lava is flowing, I just need to pump it to the central chamber."));
		objectives.Add(eObjectives.Factorum_ReturnToCentral, new Objective(eLevelSet.Factorum, "The lava and water are flowing now, I should return to the central chamber."));


		objectives.Add(eObjectives.Factorum_ClimbSteamStairs, new Objective(eLevelSet.Factorum, "With the machines active again I can reach the upper chamber where the Crystal lies."));
		objectives.Add(eObjectives.Factorum_DefeatBoss, new Objective(eLevelSet.Factorum, "I discovered a giant machine powered by the Crystal, I should destroy them both."));
		objectives.Add(eObjectives.Factorum_FindCrystal, new Objective(eLevelSet.Factorum, "I need to find the Crystal in the Factorum."));

		//Climb
		objectives.Add(eObjectives.Climb_ReachTop, new Objective(eLevelSet.Climb, "Reach the top of the Mountain Climb."));



	}



	/// <summary>
	/// Returns the Objective stored for eObj, so every caller gets the same instance. An id with no
	/// entry, such as a number cast to eObjectives outside the named members, logs a warning and
	/// gets a fresh GLOBAL placeholder: (eObjectives)450 gives the text "UNKNOWN OBJECTIVE (450)",
	/// because ToString on an unnamed enum value yields its number.
	/// </summary>
	public static Objective GetObjective(eObjectives eObj){
		// Checking ContainsKey before the indexer keeps a missing id from throwing
		// KeyNotFoundException.
		if(objectives.ContainsKey(eObj)){
			return objectives[eObj];
		}else{
			Debug.LogWarning("GetObjective could not find requested objective (" + eObj.ToString() + ") in dictionary.");
			// The placeholder is not stored, so every lookup of a missing id warns again and
			// returns a new object.
			return new Objective( eLevelSet.GLOBAL, "UNKNOWN OBJECTIVE (" + eObj.ToString() + ")");
		}
	}

	/// <summary>
	/// Selects which branch of Activate runs.
	/// </summary>
	private enum eAction
	{
		Add,
		Complete,
		Remove
	}

	/// <summary>
	/// Runs the base activation first, then applies the chosen action to the saved objective lists.
	/// </summary>
	public override void Activate ()
	{
		base.Activate ();

		// A value outside the three named actions matches no case and changes nothing.
		switch(action){
		case eAction.Add:
			// The Contains guard means a repeat trigger does nothing: an id already listed is not
			// added twice and is not announced again with the pop-in and sound.
			if(!SaveSystem.state.objectives.Contains(objective)){
				SaveSystem.state.objectives.Add(objective);
				PopInDisplay.ShowObj();
				WardenBehaviour.uGUI.guiSounds.Play("PaperFleck");
			}

			break;

		case eAction.Complete:
			// Completion is kept in a list of its own; the id stays in objectives, and it is
			// recorded even if it was never added there.
			if(!SaveSystem.state.completedObjectives.Contains(objective)){
				SaveSystem.state.completedObjectives.Add(objective);
				PopInDisplay.ShowObjComplete ();
				WardenBehaviour.uGUI.guiSounds.Play("PaperFleck");
			}
			break;

		case eAction.Remove:
			// Clears the id from both lists with no pop-in or sound, so a later Add or Complete
			// announces it again.
			if(SaveSystem.state.objectives.Contains(objective)){
				SaveSystem.state.objectives.Remove(objective);
			}
			if(SaveSystem.state.completedObjectives.Contains(objective)){
				SaveSystem.state.completedObjectives.Remove(objective);
			}
			break;
		}
	}

	/// <summary>
	/// Only the base behaviour runs; nothing done by Activate is undone here.
	/// </summary>
	public override void Deactivate ()
	{
		base.Deactivate ();
	}

	/// <summary>
	/// NONE never matches and GLOBAL matches everywhere. Intro is decided by two scene names alone
	/// and never consults LevelManager.
	/// </summary>
	public static bool InLevelSet(eLevelSet set){
		switch(set){
		case eLevelSet.NONE:
			return false;

		case eLevelSet.GLOBAL:
			return true;

		case eLevelSet.Intro:
			// Scene names must match exactly, including case.
			return 	WardenSceneManager.sceneName == "01-0-IntroSequence" || 
					WardenSceneManager.sceneName == "01-1-IntroForest-FireShrine";
		// Every other set is the set LevelManager lists the current scene under.
		default:
			// Example: asking for Pyramid while the current scene's Level is listed under Grove
			// returns false, and a scene LevelManager cannot find also returns false.
			Level level = LevelManager.FindLevelClassFromSceneName(WardenSceneManager.sceneName);
			return level != null && level.levelSet == set;
		}
	}
}
