/*
 * Requests the named scene on the first Update, then disables itself so the request is made only
 * once.
 */
using UnityEngine;

public class InstantLoadScene : MonoBehaviour 
{
	public string sceneToLoad;

	void Update () 
	{
		WardenSceneManager.LoadScene(sceneToLoad);
		enabled = false;
	}
}
