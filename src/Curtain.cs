using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The full-screen fade. It opens (clear) and closes (a colour, black by default) over time; a scene holds one
/// Curtain (with its Image), and one is made when a scene has none.
/// </summary>
public class Curtain : MonoBehaviour
{
	static Curtain instance;

	/// <summary>The colour shown: alpha 0 is open, 1 closed.</summary>
	internal Color colour = Color.black;

	Coroutine fade;

	static Curtain Instance
	{
		get
		{
			if (!instance)
			{
				instance = new GameObject("Curtain").AddComponent<Curtain>();
				DontDestroyOnLoad(instance.gameObject);
			}
			return instance;
		}
	}

	void Awake()
	{
		instance = this;
	}

	/// <summary>Fades open; the coroutine finishes when the curtain is open.</summary>
	public static Coroutine OpenOverTime(float duration)
	{
		return Instance.FadeTo(new Color(Instance.colour.r, Instance.colour.g, Instance.colour.b, 0f), duration);
	}

	/// <summary>Fades closed to black; the coroutine finishes when the curtain is closed.</summary>
	public static Coroutine CloseOverTime(float duration)
	{
		return CloseOverTime(duration, Color.black);
	}

	public static Coroutine CloseOverTime(float duration, Color colour)
	{
		return Instance.FadeTo(new Color(colour.r, colour.g, colour.b, 1f), duration);
	}

	public static void OpenInstantly()
	{
		Instance.Set(new Color(Instance.colour.r, Instance.colour.g, Instance.colour.b, 0f));
	}

	public static void CloseInstantly()
	{
		Instance.Set(Color.black);
	}

	Coroutine FadeTo(Color target, float duration)
	{
		if (fade != null)
			StopCoroutine(fade);
		return fade = StartCoroutine(Fade(colour, target, duration));
	}

	IEnumerator Fade(Color from, Color to, float duration)
	{
		for (float t = 0f; t < duration; t += Time.unscaledDeltaTime)
		{
			Set(Color.Lerp(from, to, t / duration));
			yield return null;
		}
		Set(to);
	}

	void Set(Color newColour)
	{
		colour = newColour;
		Image image = GetComponent<Image>();
		if (image)
			image.color = newColour;
	}
}
