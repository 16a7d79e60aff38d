/*
 * Shows one line of dialogue from an XML asset in the quick-conversation pop-up when triggered,
 * and hides it after displayTime seconds. Activate checks its guards, opens an XmlReader over the
 * asset and calls NextLine once. NextLine reads forward to the first Line element and sends its
 * title, localized text and voice to DialogueDisplay. Disable closes the reader and releases the
 * display, either from the timed Invoke or early from Deactivate.
 */
using System.IO;
using System.Xml;
using TMPro;
using UnityEngine;

/// <summary>A script I made to handle simple conversations without customscenes and such for speed. </summary>
[AddComponentMenu("Warden/Trap/Quick Convo Trap")]
public class QuickConvo : Trap
{
	[Tooltip("Simply drag the XML file containing the conversation onto here.")]
	public TextAsset xmlFile;
    [Tooltip("If checked the conversation will disable itself after happening once. Use with caution, players should be able to retrieve information they missed or forgot.")]
    public bool oneTime = true;
	public bool spent;
	[Tooltip("Disable the dialogue pop-up early if a trigger tells this trap to deactivate.")]
	public bool disableOnDeactivate;
	[Tooltip("Add Wardens names to allow them to use this convo. Use the word 'Any' to allow all Wardens! Example: 'Tavian, Medeira, Bitt'")]
	public string worksForWardens = "Any";
	[Tooltip("Want an actor to emote when the conversation is triggered? Set the animator here and set the anim via XML.")]
	public Animator opponentAnimator;
	[Range(1f,10f)]
	[Tooltip("How long the dialogue should stay on screen for, in seconds.")]
	public float displayTime = 6f;
	[Tooltip("(Optional) You can specify a custom font to be used just for this convo. This must be provided as a Text Mesh Pro Font Asset file (end in SDF.asset).")]
	public TMP_FontAsset customFont;
	public bool debugThis;

	XmlReader reader;
	string currentTitle;
	string currentLine;
	string currentVoice;

	public override void Activate ()
	{
		if (activated) return; // Sometimes multiples can hit you
        if (oneTime && spent) return; // Only one player chance...
		// The warden check is a substring test: a list containing "Any" anywhere lets every form
		// in, and otherwise any entry that contains the current form's name passes.
		if (!worksForWardens.Contains("Any") && !worksForWardens.Contains(Player.instance.wardenForm.ToString())) return;

		base.Activate();

		// Marked spent on every activation, but this only blocks later activations when oneTime is
		// set.
		spent = true;

		reader = XmlReader.Create(new StringReader(xmlFile.text));

		if (customFont)
		{
			DialogueDisplay.SetFont(customFont);
		}

		NextLine();
		// The display time starts counting at activation, not when the typewriter finishes.
		Invoke("Disable", displayTime);

		if (debugThis) Debug.Log("QuickConvo " + name + " was activated.", this);
	}

	public override void Deactivate ()
	{
		base.Deactivate();

		// Without disableOnDeactivate, leaving the trigger does nothing and the pop-up stays until
		// the timed Disable.
		if (disableOnDeactivate) Disable();
	}

	void Disable ()
	{
		// Clears activated directly rather than through Deactivate, so leaving the trigger does
		// not run Disable a second time; an early call cancels the one still scheduled.
		CancelInvoke();
		activated = false;
		reader.Close();
		DialogueDisplay.RelinquishDialogue(currentLine);

		if (customFont)
		{
			Invoke("DelayedFontReset", 0.6f);
		}
	}

	void DelayedFontReset ()
	{
		DialogueDisplay.ResetFont();
	}

	public void NextLine()
	{
		if (reader.Read())
		{
			// Nodes that are not Line elements, such as the XML declaration, whitespace or the
			// root, are skipped by reading again. If the reader reaches the end first, nothing is
			// shown.
			if (reader.NodeType == XmlNodeType.Element && reader.Name == "Line")
			{
				// What line is this and who's saying it?
				currentTitle = reader.GetAttribute("title") ?? string.Empty;
				// The text comes from the attribute named after the current language. GetAttribute
				// gives null when a Line has no such attribute.
				currentLine = reader.GetAttribute(LoadLocalizedString.lang.ToString());
				currentVoice = reader.GetAttribute("voice") ?? string.Empty;

				// Play an emote/reaction
				if (reader.GetAttribute("opponentAnim") != null && opponentAnimator != null)
					opponentAnimator.Play(reader.GetAttribute("opponentAnim"));

				// Set dynamic writing speed
				if (reader.GetAttribute("typeDelay") != null) 
					DialogueDisplay.typewriterPause = DialogueDisplay.defaultTypewriterPause * float.Parse(reader.GetAttribute("typeDelay"), System.Globalization.CultureInfo.InvariantCulture);
				else
					DialogueDisplay.typewriterPause = DialogueDisplay.defaultTypewriterPause;
				
				// typeDelay scales the default pause and is parsed with the invariant culture, so
				// "1.5" means 1.5 times the default pause in every locale. When it is absent the
				// pause is reset, so a value set by an earlier line does not carry over.
				DialogueDisplay.SetQuickConvoMode(currentTitle, currentLine, currentVoice);
			}
			else
			{
				NextLine();
			}
		}
	}
}
