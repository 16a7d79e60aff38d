using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;
using SolriVia;
using TMPro;

/// <summary>A 'Trap' script invented to emulate RPG dialogue trees.</summary>
/// <remarks>Yanks the player from the game and gives them a dialogue box to use… </remarks>
public class Convo : Trap
{
	[Tooltip("Simply drag the XML files into this array.")]
	public TextAsset[] xmlFiles;
	[Tooltip("If raised player will be moved to a 'PlayerPos' child transform while talking, or to this transform if child does not exist.")]
	public bool teleportPlayer = true;
	[Tooltip("Add traps you want to Activate each time this convo ends.")]
	public Trap[] trapsOnEnd;
	[Tooltip("Should the player be activated again after this event? Will auto-lower if one of the trapsOnEnd is a convo or cutscene.")]
	public bool resumeGameplay = true;
	[Tooltip("Which group of cameras will this convo use as its possible angles?")]
	public ConvoCinema cinema;
	[Tooltip("(Optional) The entity upon which the partner animator and POI are.")]
	public GameObject partner;
	[Tooltip("If flagged the partner will rotate to face the player when the convo starts, and rotate back afterwards")]
	public bool partnerFacePlayer;
	[Tooltip("(Optional) You can specify a custom font to be used just for this convo. This must be provided as a Text Mesh Pro Font Asset file (end in SDF.asset).")]
	public TMP_FontAsset customFont;
	[Tooltip("If raised the player won't be teleported back to their old pos at the end of the convo.")]
	public bool leaveAtTelepoint;
	public bool debugThis;

	XmlReader reader;
	string currentTitle;
	string currentLine;
	string currentVoice;
	int currentCamIndex;
	ConvoTokenHandler tokenHandler;
	PointOfInterest poi;
	Animator partnerAnim;
	Vector3 previousWardenPos;
	Transform teleportTransform;
	Denizen partnerDenizen;
	int fileIndex;

	void Awake ()
	{
		tokenHandler = GetComponentInParent<ConvoTokenHandler>();

		if (partner)
		{
			poi = partner.GetComponentInChildren<PointOfInterest>();
			partnerAnim = partner.GetComponentInChildren<Animator>();
			partnerDenizen = partner.GetComponentInChildren<Denizen>();
		}

		if (teleportPlayer)
		{
			// Uses the "PlayerPos" child if present, otherwise this convo's own transform; it is
			// levelled once here so later teleports keep the player upright.
			teleportTransform = transform.FindChild("PlayerPos") ?? transform;
			teleportTransform.eulerAngles = teleportTransform.eulerAngles.Straight();
		}

		// Only logged; Activate still indexes xmlFiles and will throw if the array is empty.
		if (xmlFiles == null || xmlFiles.Length < 1) Debug.LogError("Convo '" + name + "' has no XML files attached.");
	}

	/// <summary>
	/// Claiming the token on enable hides every sibling convo under the same handler, so only one
	/// convo in a group stays live.
	/// </summary>
	void OnEnable()
	{
		if (tokenHandler)
		{
			tokenHandler.TokenClaimed(this);
		}
	}

	public override void Activate ()
	{
		// Several triggers can fire in one frame; the activated flag keeps the convo from starting
		// twice.
		if (activated) return; // Sometimes multiples can hit you

		base.Activate();

		// Force the appropriate GUI and player state
		WardenBehaviour.uGUI.gameGUI.Hide();
		if (poi) poi.priority += 100;
		if (partnerDenizen && partnerFacePlayer) partnerDenizen.TalkInit();
		CamRig.DisableCam();
		Player.instance.InactiveInit();
		Player.instance.targetable = false;
		Player.instance.SheatheActiveWeapon(true);
		Player.instance.ForceDropHoldable();

		// Store old Warden pos and then teleport
		previousWardenPos = Player.instance.pos;
		if (teleportPlayer) Player.instance.Teleport(teleportTransform.position, teleportTransform.rotation);

		// Read out from an xml file
		reader = XmlReader.Create(new StringReader(xmlFiles[fileIndex].text));

		if (customFont)
		{
			DialogueDisplay.SetFont(customFont);
		}

		// The first line must be loaded before Display starts, because Display waits on the
		// typewriter for the current line.
		NextLine();

		if (debugThis) Debug.Log("Conversation " + name + " was activated.", this);

		StartCoroutine(Display());
	}

	/// <summary>
	/// Loops once per line until NextLine deactivates the convo at the end of the current file,
	/// then wraps up.
	/// </summary>
	IEnumerator Display ()
	{
		while (activated)
		{
			// Hide the skip button and wait 0.5sec
			DialogueDisplay.HideNextButton();
			// Keeps a press carried over from the previous line from skipping this one straight
			// away.
			yield return new WaitForSeconds(0.5f);

			// Show the skip button
			DialogueDisplay.ShowNextButton();
				
			// Wait for text to scroll
			while (!DialogueDisplay.typewriterFinished)
			{
				// Check for player skip input
				if (WardenBehaviour.rewired.GetButtonDown("Use"))
				{
					// The first press only speeds up the typewriter; a second press after it
					// finishes advances to the next line.
					DialogueDisplay.rushTypewriter = true;
					DialogueDisplay.BounceNextButton();
				}

				yield return null;
			}

			// Input delay in case player is holding the button
			yield return new WaitForSeconds(0.2f);

			// Wait for player skip input
			while (!WardenBehaviour.rewired.GetButtonDown("Use"))
			{
				yield return null;
			}

			// Advance & look for more
			DialogueDisplay.BounceNextButton();
			DialogueDisplay.HideNextButton();
			WardenBehaviour.uGUI.guiSounds.Play("MuffledChime");
			NextLine();
		}

		// Release focus from dialogue system, but don't start deactivation process
		DialogueDisplay.RelinquishDialogue(string.Empty);
		WrapUp();
	}

	public override void Deactivate ()
	{
		base.Deactivate();

		// Closes the reader for the file just finished; the next activation opens a new reader
		// from fileIndex.
		reader.Close();

		if (customFont)
		{
			// The 0.6 s delay lets the closing dialogue finish drawing in the custom font before
			// the default comes back.
			Invoke("DelayedFontReset", 0.6f);
		}
	}

	void DelayedFontReset()
	{
		DialogueDisplay.ResetFont();
	}

	void WrapUp ()
	{
		// Ready GUI and player state
		if (poi) poi.priority -= 100;
		if (cinema) cinema.Deactivate();
		if (teleportPlayer && !leaveAtTelepoint) Player.instance.Teleport(previousWardenPos);

		// Activate succesive events
		foreach (Trap trap in trapsOnEnd)
		{
			trap.Activate();
			if (trap is CutsceneCameraTween || trap is Convo) resumeGameplay = false;
		}

		// Resume gameplay
		if (resumeGameplay)
		{
			Player.instance.InactiveInit(new object[] {"animState?", "Default(MegaBlendTree)", "idleTime?", 0.1f});
			Player.instance.targetable = true;
			Player.instance.EquipActiveWeapon();
			WardenBehaviour.uGUI.gameGUI.Show();
			// Turn the camera towards the partner
			if (partner) CamRig.instance.rot = Quaternion.LookRotation((partner.transform.position-Player.instance.pos).Flat(), Vector3.up);
			CamRig.EnableCam();
		}

		// Release focus from dialogue system
		DialogueDisplay.RelinquishDialogue(currentLine);
	}

	/// <summary>Goes to the next line in an active conversation and sets the dialogue display state</summary>
	/// <remarks>Also handles triggering dynamic camera change events, and moves to load more files if necessary</remarks>
	public void NextLine()
	{
		// Not every node is a Line element; other nodes recurse until a Line is found or the
		// reader runs out.
		if (reader.Read())
		{
			if (reader.NodeType == XmlNodeType.Element && reader.Name == "Line")
			{
				// What line is this, who's saying it, and which camera should be used?
				currentTitle = reader.GetAttribute("title") ?? string.Empty;
				// The attribute is named after the current language; a line with no attribute for
				// it yields a null line.
				currentLine = reader.GetAttribute(LoadLocalizedString.lang.ToString());
				currentVoice = reader.GetAttribute("voice") ?? string.Empty;
				// Camera indices are 1-based in ConvoCinema; the fallback 0 makes SetCam log an
				// error and leave the camera unchanged.
				currentCamIndex = int.Parse(reader.GetAttribute("camera") ?? "0");

				// Anims
				if (reader.GetAttribute("wardenAnim") != null && Player.instance)
					Player.instance.InactiveInit("animCrossfade?", reader.GetAttribute("wardenAnim"));
				if (reader.GetAttribute("partnerAnim") != null && partnerAnim)
					partnerAnim.CrossFade(reader.GetAttribute("partnerAnim"), 0.1f);

				// Set dynamic writing speed
				if (reader.GetAttribute("typeDelay") != null)
					DialogueDisplay.typewriterPause = DialogueDisplay.defaultTypewriterPause * float.Parse(reader.GetAttribute("typeDelay") ?? "1", System.Globalization.CultureInfo.InvariantCulture);
				else
					DialogueDisplay.typewriterPause = DialogueDisplay.defaultTypewriterPause;

				DialogueDisplay.SetConvoMode(currentTitle, currentLine, currentVoice);
				if (cinema) cinema.SetCam(currentCamIndex);
			}
			else
			{
				NextLine();
			}
		}
		// Need to load more lines?
		else
		{
			// Is this the end then?
			if (fileIndex >= xmlFiles.Length-1)
			{
				Deactivate();
			}
			// Or are there more lines continuing this convo in the next file?
			else
			{
				fileIndex++;
				Deactivate();
			}
		}
	}

	/// <summary>
	/// Falls back to this convo's own position when there is no partner animator.
	/// </summary>
	public Vector3 GetOpponentPosition ()
		{
			return partnerAnim ? partnerAnim.transform.position : pos;
		}
}
