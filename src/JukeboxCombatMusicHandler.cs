using UnityEngine;

/// <summary>
/// Combat music: it swells with the threat the player reports, up to the music volume set in the options.
/// </summary>
public class JukeboxCombatMusicHandler : MonoBehaviour
{
	/// <summary>The threat at which the combat music is at its loudest (an enemy after the player counts 10).</summary>
	const float fullThreat = 10f;

	public static JukeboxCombatMusicHandler instance;

	/// <summary>The loudest the combat music gets, in decibels (the options' music volume; 0 is full).</summary>
	public static float musicVolMax;

	internal float threatLevel;

	void Awake()
	{
		instance = this;
	}

	/// <summary>Sets the threat and the combat music's volume with it.</summary>
	public void SetThreatLevel(float level)
	{
		threatLevel = level;
		AudioSource source = GetComponent<AudioSource>();
		if (source)
			source.volume = Mathf.Clamp01(level / fullThreat) * (float)System.Math.Pow(10.0, musicVolMax / 20.0);
	}
}
