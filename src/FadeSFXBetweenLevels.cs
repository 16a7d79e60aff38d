using System.Collections;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

/// <summary>
/// Fades the level's sound effects (the global mixer's SoundVol) out as the player leaves the level, and puts them
/// back at their saved volume once the next level is active.
/// </summary>
public class FadeSFXBetweenLevels : MonoBehaviour
{
	const float fadeTime = 0.9f;

	/// <summary>Starts the fade, where a camera rig holds the global mixer (a non-game scene may have none).</summary>
	public static void LevelEnd()
	{
		if (CamRig.instance)
			DontDestroyOnLoad(new GameObject("FadeSFXBetweenLevels").AddComponent<FadeSFXBetweenLevels>());
	}

	IEnumerator Start()
	{
		AudioMixer mixer = CamRig.instance.globalMixer;
		Scene level = SceneManager.GetActiveScene();
		float saved = PlayerPrefs.GetFloat("SoundVol", 0f);
		for (float t = 0f; SceneManager.GetActiveScene() == level; t += Time.unscaledDeltaTime)
		{
			mixer.SetFloat("SoundVol", Mathf.Lerp(saved, -80f, t / fadeTime));
			yield return null;
		}
		mixer.SetFloat("SoundVol", saved);
		Destroy(gameObject);
	}
}
