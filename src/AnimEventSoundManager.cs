/*
 * Passes the given sound name straight to the inherited sound player.
 */
using UnityEngine;

public class AnimEventSoundManager : WardenBehaviour {
	
	private void PlaySound (string soundName){
		sound.Play(soundName);
	}

}
