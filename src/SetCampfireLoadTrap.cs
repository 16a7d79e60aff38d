/*
 * Records this scene and a spawn point as the place to return to when a saved game is loaded.
 */
using UnityEngine;

public class SetCampfireLoadTrap : Trap {

	[Tooltip("A player loading their game will return to this level and the position of this spawnpoint.")]
	public Transform spawnPoint;
	
	public override void Activate () {
		SaveSystem.state.lastCampfireScene = WardenSceneManager.sceneName;
		// Only the spawn point's name is stored, not a reference to it.
		SaveSystem.state.lastCampfireSpawnPoint = spawnPoint.name;
		base.Activate();
	}
}
