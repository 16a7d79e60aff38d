/*
 * Starts loading the scene at sceneIndex in the background but holds activation until waitTime
 * runs out. An optional key press can end the wait early once less than skipTime remains.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class AsyncSceneLoader : MonoBehaviour 
{
	public int sceneIndex;
	public string sceneName;
	[Header("If true, the sceneIndex will be increased by 1 when on console platforms (intended for skipping 'Controller Recommended' screen)")]
	public bool incrementSceneIndexIfConsole;
	[Header("Player can press any key to allow scene activation immediately (will still not happen until the scene has actually loaded)")]
	public bool canBeSkippedWithAnyPress;
	public float waitTime = 4;
	[Header("Player can skip once this many seconds are left in the wait time")]
	public float skipTime = 3;

	void Start () 
	{
		// On consoles the index is raised before loading, so the scene one build index later is
		// used.
		if (Application.isConsolePlatform || Application.platform == RuntimePlatform.WiiU)
			if (incrementSceneIndexIfConsole)
				sceneIndex++;

		StartCoroutine(AsyncLoad());
	}
	
	IEnumerator AsyncLoad()
	{
		AsyncOperation async = SceneManager.LoadSceneAsync(sceneIndex);
		// With activation held, the scene finishes loading but is not switched to until this is
		// set back to true.
		async.allowSceneActivation = false;

		float t = waitTime;

		while (t > 0)
		{
			t -= Time.deltaTime;

			if(canBeSkippedWithAnyPress && Input.anyKeyDown)
			{
				// With waitTime 4 and skipTime 3, presses during the first second are ignored and
				// any press after that ends the wait.
				if(t < skipTime)
				{
					break;
				}
			}

			yield return null;	
		}

		// If loading is still unfinished here, the switch happens as soon as it completes.
		async.allowSceneActivation = true;
	}
}
