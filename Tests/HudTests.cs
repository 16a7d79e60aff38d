/*
 * Drives the HUD in a played level: curtain fades from curtain traps and a campfire's sleep, and
 * dialogue-box lines from quick conversations and exit prompts. Each test enters a level, builds
 * its objects in Engine.Build, moves the player with WalkTo and Press, advances time with
 * Engine.RunFor, and asserts readings taken along the way.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The curtain, as curtain traps and the campfire's sleep fade it.</summary>
public class CurtainTests : LevelPlayTest
{
	static Image Curtain()
	{
		return GameObject.Find("HUD/Curtain").GetComponent<Image>();
	}

	/// <summary>
	/// Each call makes a new trap object and activates it at once; the colour defaults to
	/// default(Color), which is (0,0,0,0).
	/// </summary>
	static void Fade(CurtainTrap.Action action, float duration = 0f, Color colour = default(Color))
	{
		CurtainTrap trap = Make<CurtainTrap>("Curtain" + action);
		trap.action = action;
		trap.duration = duration;
		trap.fadeToCol = colour;
		trap.Activate();
	}

	[Fact]
	public void CurtainTrapsFadeTheCurtainOverTimeOrAtOnce()
	{
		EnterLevel();
		Image curtain = Curtain();
		float afterEntry = curtain.color.a;

		// From the entry state (alpha 0) to red over 1 s: at 0.5 s, r and a are each expected near
		// 0.5, and at 1.1 s the colour is exactly red.
		Fade(CurtainTrap.Action.closeOverTime, 1f, Color.red);
		Engine.RunFor(0.5f);
		Color halfClosed = curtain.color;
		Engine.RunFor(0.6f);
		Color closed = curtain.color;
		// An instant open keeps the red and drops only alpha, giving (1,0,0,0); the instant close
		// after it is given no colour, yet it is expected to give opaque black.
		Fade(CurtainTrap.Action.openInstant);
		Color opened = curtain.color;
		Fade(CurtainTrap.Action.closeInstant);
		Color shut = curtain.color;
		Fade(CurtainTrap.Action.openOverTime, 2f);
		Engine.RunFor(1f);
		float halfOpen = curtain.color.a;
		Engine.RunFor(1.1f);

		Assert.Equal(0f, afterEntry);
		Assert.InRange(halfClosed.a, 0.4f, 0.6f);
		Assert.InRange(halfClosed.r, 0.4f, 0.6f);
		Assert.Equal(Color.red, closed);
		Assert.Equal(new Color(1f, 0f, 0f, 0f), opened);
		Assert.Equal(Color.black, shut);
		Assert.InRange(halfOpen, 0.4f, 0.6f);
		Assert.Equal(Color.clear, curtain.color);
	}

	[Fact]
	public void CampfireSleepLoadsTheDreamOnlyOnceTheCurtainHasClosed()
	{
		EnterLevel();
		Engine.Build(() =>
		{
			CampfireManager campfire = global::Make.Object<CampfireManager>(null, "Campfire");
			campfire.mySpawnPoint = global::Make.Object(GameObject.Find("SpawnPoints").transform, "SP-Campfire").transform;
			Zone<GenericUseTrigger>("CampfireUse", 5f, 4f, "Zones/GenericUse").traps = new Trap[] { campfire };
		});
		// The use zone spans z 3 to 7. The second Use below is the press that the sleep's timing
		// is measured from.
		WalkTo(4f);
		Press("Use");
		Engine.RunFor(2.5f);

		Press("Use");
		Engine.RunFor(2.5f);
		string sceneWhileClosing = SceneManager.GetActiveScene().name;
		float closing = Curtain().color.a;
		// At 2.5 s after that press, the curtain is part closed and the intro is still active; a
		// second more lets it close and the dream scene load.
		Engine.RunFor(1f);

		Assert.Equal("01-0-IntroSequence", sceneWhileClosing);
		Assert.InRange(closing, 0.5f, 0.95f);
		Assert.Equal("09-1-BlackVoid", SceneManager.GetActiveScene().name);
	}
}

/// <summary>Quick conversations and exit prompts shown in the dialogue box.</summary>
public class DialogueBoxTests : LevelPlayTest
{
	/// <summary>
	/// xUnit makes a new instance for each test, so DialogueDisplay's static state is cleared
	/// before every test in this class.
	/// </summary>
	public DialogueBoxTests()
	{
		DialogueDisplay.RelinquishDialogue("");
	}

	/// <summary>
	/// The line goes into the XML attribute unescaped, so it must hold no double quote, ampersand
	/// or angle bracket.
	/// </summary>
	static QuickConvo Convo(string name, string line, float displayTime = 1f)
	{
		QuickConvo convo = global::Make.Object<QuickConvo>(null, name);
		convo.xmlFile = new TextAsset(name, "<Convo><Line title=\"Guard\" EN=\"" + line + "\" voice=\"GuardHalt\" typeDelay=\"2\"/></Convo>");
		convo.displayTime = displayTime;
		return convo;
	}

	[Fact]
	public void QuickConvoTypesItsLineOutThenLetsTheBoxGo()
	{
		const string line = "Halt! None may pass the gate while the bells still ring.";
		EnterLevel();
		Engine.Build(() => Zone<TriggerZone>("GuardZone", 5f, 4f).traps = new Trap[] { Convo("GuardConvo", line, 3f) });

		WalkTo(4f);
		string typed = DialogueDisplay.shownLine;
		bool finishedEarly = DialogueDisplay.typewriterFinished;
		Engine.RunFor(0.6f);
		int typedLater = DialogueDisplay.shownLine.Length;
		DialogueDisplay.rushTypewriter = true;
		Engine.RunFor(0.1f);
		string rushed = DialogueDisplay.shownLine;
		bool finished = DialogueDisplay.typewriterFinished;
		bool shownUntilItsTime = DialogueDisplay.visible;
		// By now at least 3.7 s (0.5 + 0.6 + 0.1 + 2.5) have run since the zone was entered, which
		// is past the 3 s displayTime.
		Engine.RunFor(2.5f);

		Assert.Equal("Guard", DialogueDisplay.title);
		Assert.Equal(line, DialogueDisplay.line);
		Assert.Equal(DialogueDisplay.defaultTypewriterPause * 2f, DialogueDisplay.typewriterPause);
		Assert.InRange(typed.Length, 1, line.Length - 20);
		Assert.StartsWith(typed, line);
		Assert.False(finishedEarly);
		Assert.InRange(typedLater - typed.Length, 8, 12);
		Assert.Equal(line, rushed);
		Assert.True(finished);
		Assert.True(shownUntilItsTime);
		Assert.False(DialogueDisplay.visible);
	}

	[Fact]
	public void QuickConvoKeepsToItsFormsAndToItsOneShowing()
	{
		EnterLevel();
		QuickConvo forMedeira = null, once = null, again = null;
		Engine.Build(() =>
		{
			forMedeira = Convo("ForMedeira", "Sister!");
			forMedeira.worksForWardens = "Medeira";
			once = Convo("Once", "Once only.");
			again = Convo("Again", "Ask me again.");
			again.oneTime = false;
		});

		forMedeira.Activate();
		bool shownToTavian = DialogueDisplay.visible;
		once.Activate();
		// 1.2 s outlasts the 1 s display time, so the box is free again before each convo is
		// activated a second time.
		Engine.RunFor(1.2f);
		once.Activate();
		bool shownTwice = DialogueDisplay.visible;
		again.Activate();
		Engine.RunFor(1.2f);
		again.Activate();

		Assert.False(shownToTavian);
		Assert.False(shownTwice);
		Assert.True(DialogueDisplay.visible);
		Assert.Equal("Ask me again.", DialogueDisplay.line);
	}

	[Fact]
	public void ExitPromptNamesTheDestinationWhileThePlayerStandsInIt()
	{
		EnterLevel();
		Engine.Build(() =>
		{
			// The zones span z 3 to 5, 6 to 10 and 16 to 20. RunFor(2) lets the guard's 2 s line
			// lapse before the exit prompt is read.
			Zone<TriggerZone>("GuardZone", 4f, 2f).traps = new Trap[] { Convo("GuardConvo", "Turn back!", 2f) };
			Zone<LevelTransitionPrompt>("DreamExit", 8f, 4f).myLevel = eLevels.s9_1_BlackVoid;
			Zone<LevelTransitionPrompt>("RoadExit", 18f, 4f).overrideName = "The Old Road";
		});

		WalkTo(8f);
		Engine.RunFor(2f);
		string named = DialogueDisplay.visible ? DialogueDisplay.line : null;
		WalkTo(13f);
		bool shownOutside = DialogueDisplay.visible;
		WalkTo(17f);

		Assert.Equal("The Spirit Dream", named);
		Assert.False(shownOutside);
		Assert.True(DialogueDisplay.visible);
		Assert.Equal("The Old Road", DialogueDisplay.line);
	}
}
