/*
 * Fills this object's Image while any key is held and drains it when keys are released. Once the
 * fill passes 1, it shows "Loading..." and loads levelToLoad one second later.
 */
using UnityEngine;
using UnityEngine.UI;
using JetBrains.Annotations;

public class AnyKeyToChangeScene : MonoBehaviour 
{
	public string levelToLoad;

	public Text label;

	Image circle;
	float t;

	void Start () 
	{
		circle = GetComponent<Image>();
	}
		
	void Update ()
	{
		if (t > 1)
		{
			label.text = "Loading...";
			Invoke("LoadLevel", 1f);
			// The load is asked for once; the Invoke still runs while disabled.
			enabled = false;
		}
		else
		{
			// Releasing a key can push t slightly below 0, for example 0.01 - 0.016, but
			// fillAmount is clamped to 0..1, so it still shows empty.
			if (Input.anyKey)
				t += Time.deltaTime;
			else if (t > 0)
				t -= Time.deltaTime;

			circle.fillAmount = t;
		}
	}

	[UsedImplicitly]
	void LoadLevel()
	{
		WardenSceneManager.LoadScene(levelToLoad);
	}
}
