using System.Collections;
using UnityEngine;
using TMPro;

/// <summary>
/// The dialogue box on the HUD. A conversation, quick conversation, shop or level exit shows its text in it; the
/// line is typed out letter by letter (typewriterPause seconds a letter) unless rushed, and the one who showed it
/// relinquishes it again.
/// </summary>
public class DialogueDisplay : MonoBehaviour
{
	#region Fields
	enum Modes { hidden, convo, quickConvo, shop, transition }

	/// <summary>Seconds a letter when a line sets no delay of its own.</summary>
	public static float defaultTypewriterPause = 0.03f;
	public static float typewriterPause = defaultTypewriterPause;
	/// <summary>Set to show the rest of the line at once.</summary>
	public static bool rushTypewriter;
	public static bool typewriterFinished = true;

	static DialogueDisplay instance;
	static Modes mode;
	internal static string title = "", line = "", shownLine = "", voice = "";
	internal static bool nextButtonShown;
	internal static int nextButtonBounces;
	internal static TMP_FontAsset font;

	Coroutine typewriter;
	#endregion

	void Awake()
	{
		instance = this;
	}

	#region Modes
	public static void SetConvoMode(string title, string line, string voice)
	{
		Show(Modes.convo, title, line, voice);
	}

	public static void SetQuickConvoMode(string title, string line, string voice)
	{
		Show(Modes.quickConvo, title, line, voice);
	}

	/// <summary>Shows an item for sale: its title, its description and (as the voice) its price.</summary>
	public static void SetShopMode(string title, string line, string voice)
	{
		Show(Modes.shop, title, line, voice);
	}

	/// <summary>Names the level an exit leads to.</summary>
	public static void SetTransitionMode(string name)
	{
		Show(Modes.transition, "", name, "");
	}

	/// <summary>Hides the box if it still shows the given line (or whatever it shows, given an empty one).</summary>
	public static void RelinquishDialogue(string lineToHide)
	{
		if (string.IsNullOrEmpty(lineToHide) || lineToHide == line)
		{
			mode = Modes.hidden;
			nextButtonShown = false;
		}
	}

	internal static bool visible
	{
		get { return mode != Modes.hidden; }
	}

	static void Show(Modes newMode, string newTitle, string newLine, string newVoice)
	{
		mode = newMode;
		title = newTitle ?? "";
		line = newLine ?? "";
		voice = newVoice ?? "";
		rushTypewriter = false;
		if (instance && instance.isActiveAndEnabled)
		{
			if (instance.typewriter != null)
				instance.StopCoroutine(instance.typewriter);
			instance.typewriter = instance.StartCoroutine(instance.TypeLine());
		}
		else
		{
			shownLine = line;
			typewriterFinished = true;
		}
	}

	IEnumerator TypeLine()
	{
		typewriterFinished = false;
		if (Voices.soapbox && voice != "")
			Voices.soapbox.Play(voice);
		for (int shown = 0; shown < line.Length && !rushTypewriter; shown++)
		{
			shownLine = line.Substring(0, shown);
			for (float wait = 0f; wait < typewriterPause && !rushTypewriter; wait += Time.deltaTime)
				yield return null;
		}
		shownLine = line;
		rushTypewriter = false;
		typewriterFinished = true;
	}
	#endregion

	#region Next button and font
	public static void ShowNextButton()
	{
		nextButtonShown = true;
	}

	public static void HideNextButton()
	{
		nextButtonShown = false;
	}

	/// <summary>Gives the next button a bounce, as a press acknowledges it.</summary>
	public static void BounceNextButton()
	{
		nextButtonBounces++;
	}

	/// <summary>Shows the dialogue in another font until ResetFont.</summary>
	public static void SetFont(TMP_FontAsset newFont)
	{
		font = newFont;
	}

	public static void ResetFont()
	{
		font = null;
	}
	#endregion
}
