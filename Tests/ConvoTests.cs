/*
 * Conversation and pause-menu behaviour in a running level. Tests build Convo objects from inline
 * XML through Talk and Line, activate them, advance the engine clock and press Use through ReadOn.
 * They then check the dialogue display, the cameras, the player's position and, through Gameplay,
 * whether control has come back. ObjectivesAndLoreTests fires objective traps and collects lore
 * pickups, then reads the text shown on the pause menu. DialogueDisplay is static state shared by
 * every test, so the constructor clears it first.
 */
using System;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>Conversations that take the player aside line by line, and one live conversation a group.</summary>
public class ConvoTests : LevelPlayTest
{
	/// <summary>
	/// Line splices text unescaped into an XML attribute, so these texts hold no quote or
	/// ampersand; the same constants also serve as the expected display text.
	/// </summary>
	const string Greeting = "Welcome, little warden, to the shrine of the old fire.";
	const string Warning = "The path beyond the gate is not safe for one so young.";

	public ConvoTests()
	{
		// xUnit builds a new instance for each test, so this runs before every one and clears
		// dialogue and font state left by an earlier test.
		DialogueDisplay.RelinquishDialogue("");
		DialogueDisplay.ResetFont();
	}

	/// <summary>A convo playing its XML files in turn, each file's lines given as they are written.</summary>
	static Convo Talk(string name, Transform parent, params string[] files)
	{
		Convo convo = global::Make.Object<Convo>(parent, name);
		// Each argument becomes one TextAsset named after the convo and wrapped in a Convo root,
		// so Talk("A", null, x, y) yields two files played in that order.
		convo.xmlFiles = files.Select(lines => new TextAsset(name, "<Convo>" + lines + "</Convo>")).ToArray();
		return convo;
	}

	static string Line(string text, string attributes = "")
	{
		// Extra attributes go in verbatim before EN: Line("Hi", "camera=\"1\"") gives <Line
		// title="Shaman" camera="1" EN="Hi"/>.
		return "<Line title=\"Shaman\" " + attributes + " EN=\"" + text + "\"/>";
	}

	/// <summary>Reads a line as a player does: Use once to rush its typing, once more to go on.</summary>
	static string ReadOn()
	{
		// The 0.6 s wait lets typing begin, so the first Use lands mid-line and the whole text
		// should already be in shownLine; the first test checks this even with a doubled type
		// delay.
		Engine.RunFor(0.6f);
		Press("Use");
		string rushed = DialogueDisplay.shownLine;
		Engine.RunFor(0.3f);
		Press("Use");
		return rushed;
	}

	/// <summary>Whether the player is free to play: standing, with the game GUI and the camera rig's camera on.</summary>
	static bool[] Gameplay()
	{
		// The order is fixed as player, GUI, camera, so tests compare whole arrays: all false
		// during a convo, all true once control returns.
		return new[]
		{
			Player.instance.state != Player.States.inactive,
			GameObject.Find("HUD").transform.FindChild("GameGUI").gameObject.activeSelf,
			GameObject.Find("CamRig/CamOffset/CamPoint/Camera").GetComponent<Camera>().enabled,
		};
	}

	[Fact]
	public void ConvoTakesThePlayerAsideAndPlaysItsNextFileEachTime()
	{
		Player player = EnterLevel();
		// Taken before activation: the end check expects the player to be put back here, and the
		// facing check aims from the shaman toward this spot.
		Vector3 stoodAt = player.pos;
		GameObject shaman = null, reward = new GameObject("Reward");
		Camera[] cams = null;
		Convo convo = null;
		TMP_FontAsset runes = Engine.CreateAsset<TMP_FontAsset>();
		Engine.Build(() =>
		{
			shaman = global::Make.Object(null, "Shaman", typeof(Animator), typeof(Denizen));
			shaman.transform.position = new Vector3(6f, 0f, 10f);
			ConvoCinema cinema = global::Make.Object<ConvoCinema>(null, "ShamanCams");
			// camera="1" selects cams[0] and "2" selects cams[1], as the checks after activation
			// and after the first ReadOn show.
			cams = new[] { global::Make.Object<Camera>(cinema.transform, "Cam1"), global::Make.Object<Camera>(cinema.transform, "Cam2") };
			// The first file holds two lines with an XML comment between them that must be
			// skipped, and typeDelay="2" should double the typewriter pause; the second file is a
			// single farewell.
			convo = Talk("ShamanConvo", null,
				Line(Greeting, "camera=\"1\" wardenAnim=\"Kneel\" partnerAnim=\"Bow\" typeDelay=\"2\"") + "<!-- the gate -->" + Line(Warning, "camera=\"2\""),
				Line("Farewell."));
			convo.transform.position = new Vector3(0f, 0f, 10f);
			// PlayerPos marks where the player stands during the talk; the check after activation
			// wants them within 0.1 of (3, 0, 10).
			global::Make.Object(convo.transform, "PlayerPos").transform.position = new Vector3(3f, 0f, 10f);
			convo.cinema = cinema;
			convo.partner = shaman;
			convo.partnerFacePlayer = true;
			convo.customFont = runes;
			convo.trapsOnEnd = new Trap[] { Show(reward) };
		});
		Engine.Run(1);

		convo.Activate();
		Engine.Run(1);

		Assert.Equal(new[] { false, false, false }, Gameplay());
		Assert.InRange(Vector3.Distance(new Vector3(3f, 0f, 10f), player.pos), 0f, 0.1f);
		Assert.True(player.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Kneel"));
		Assert.True(shaman.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Bow"));
		Assert.InRange(Vector3.Angle(shaman.transform.forward, (stoodAt - shaman.transform.position).Flat()), 0f, 1f);
		Assert.Equal(Greeting, DialogueDisplay.line);
		Assert.Equal(DialogueDisplay.defaultTypewriterPause * 2f, DialogueDisplay.typewriterPause);
		Assert.Same(runes, DialogueDisplay.font);
		Assert.Same(cams[0], CamRig.activeCam);

		string rushed = ReadOn();
		// Read before the second ReadOn, because ending the convo turns the second camera off
		// again.
		bool secondCam = cams[1].gameObject.activeSelf && !cams[0].gameObject.activeSelf;
		string second = DialogueDisplay.line;
		ReadOn();
		// A second of play lets the convo end, run its end trap and hand control back before the
		// checks.
		Engine.RunFor(1f);

		Assert.Equal(Greeting, rushed);
		Assert.True(secondCam);
		Assert.Equal(Warning, second);
		Assert.False(DialogueDisplay.visible);
		Assert.Null(DialogueDisplay.font);
		Assert.False(cams[1].gameObject.activeSelf);
		Assert.True(reward.activeSelf);
		Assert.InRange(Vector3.Distance(stoodAt, player.pos), 0f, 0.1f);
		Assert.Equal(new[] { true, true, true }, Gameplay());

		// With both files used up, each further activation replays the last file, so "Farewell."
		// shows twice in a row.
		for (int i = 0; i < 2; i++)
		{
			convo.Activate();
			Engine.Run(1);
			Assert.Equal("Farewell.", DialogueDisplay.line);
			ReadOn();
			Engine.RunFor(1f);
		}
	}

	[Fact]
	public void ConvoEndingInAnotherKeepsThePlayerTalkingWhereTheLastLeavesThem()
	{
		Player player = EnterLevel();
		Convo first = null;
		Engine.Build(() =>
		{
			Convo second = Talk("Second", null, Line(Warning));
			second.transform.position = new Vector3(0f, 0f, 20f);
			second.leaveAtTelepoint = true;
			first = Talk("First", null, Line(Greeting));
			// With teleportPlayer off, the player stays where they entered, so heldAt should be
			// near z 0.
			first.teleportPlayer = false;
			// The second convo runs as the first one's end trap; handedOn, taken between the two,
			// shows gameplay stays off through the handover, and leaveAtTelepoint leaves the
			// player at (0, 0, 20).
			first.trapsOnEnd = new Trap[] { second };
		});
		Engine.Run(1);

		first.Activate();
		Engine.Run(1);
		float heldAt = player.pos.z;
		ReadOn();
		bool[] handedOn = Gameplay();
		// Null when nothing is shown, so the later assert fails on a missing line rather than on
		// stale text.
		string line = DialogueDisplay.visible ? DialogueDisplay.line : null;
		ReadOn();
		Engine.RunFor(1f);

		Assert.InRange(heldAt, -0.1f, 0.1f);
		Assert.Equal(new[] { false, false, false }, handedOn);
		Assert.Equal(Warning, line);
		Assert.InRange(Vector3.Distance(new Vector3(0f, 0f, 20f), player.pos), 0f, 0.1f);
		Assert.Equal(new[] { true, true, true }, Gameplay());
	}

	[Fact]
	public void OnlyTheLastConvoEnabledInAGroupStaysLive()
	{
		EnterLevel();
		ConvoTokenHandler group = null, quiet = null;
		Convo[] convos = new Convo[3];
		SetObjectsActiveTrap nextTopic = null;
		Engine.Build(() =>
		{
			group = global::Make.Object<ConvoTokenHandler>(null, "ShamanTalk");
			quiet = global::Make.Object<ConvoTokenHandler>(null, "LaterTalk");
			// LaterTalk holds only a disabled convo; activating it afterwards must not bring back
			// the first group's convos.
			Talk("Later", quiet.transform, Line("Later")).gameObject.SetActive(false);
			for (int i = 0; i < convos.Length; i++)
				convos[i] = Talk("Topic" + i, group.transform, Line("Topic"));
			nextTopic = global::Make.Object<SetObjectsActiveTrap>(null, "NextTopic");
			nextTopic.objectsOn = new[] { convos[2].gameObject };
		});
		Engine.Run(1);
		// At load the group leaves exactly one of its three convos enabled.
		int liveAtLoad = convos.Count(c => c.gameObject.activeSelf);

		nextTopic.Activate();
		bool[] live = convos.Select(c => c.gameObject.activeSelf).ToArray();
		// Activating the group switches off every convo in it, including the one just enabled.
		group.Activate();
		quiet.Activate();

		Assert.Equal(1, liveAtLoad);
		Assert.Equal(new[] { false, false, true }, live);
		Assert.All(convos, c => Assert.False(c.gameObject.activeSelf));
	}
}

/// <summary>Objectives listed in the pause menu by level set, and lore logs collected and read.</summary>
public class ObjectivesAndLoreTests : LevelPlayTest
{
	static ObjectiveTrap Objective(ObjectiveTrap.eObjectives objective, string action)
	{
		ObjectiveTrap trap = global::Make.Object<ObjectiveTrap>(null, action + objective);
		trap.objective = objective;
		// The action field and its eAction enum are not public, so the name "Add", "Complete" or
		// "Remove" is parsed into that enum by reflection and set through Make.Field; a name
		// outside the enum makes Enum.Parse throw.
		global::Make.Field(trap, "action", Enum.Parse(typeof(ObjectiveTrap).GetNestedType("eAction", BindingFlags.NonPublic), action));
		return trap;
	}

	static string Entry(ObjectiveTrap.eObjectives objective, bool done = false)
	{
		string text = ObjectiveTrap.GetObjective(objective).text;
		// Matches one line of the pause menu: a newline, a dash, then the objective's text,
		// wrapped in a TextMeshPro <s> strike tag when completed.
		return "\n- " + (done ? "<s>" + text + "</s>" : text);
	}

	[Fact]
	public void PauseMenuListsGlobalThenThisLevelsObjectivesStrikingOutCompletedOnes()
	{
		EnterLevel();
		TextMeshProUGUI list = UGUIManager.instance.transform.FindChild("PauseMenu/Objectives/ObjectivesText").GetComponent<TextMeshProUGUI>();
		ObjectiveTrap[] traps = null;
		Engine.Build(() =>
		{
			traps = new[]
			{
				Objective(ObjectiveTrap.eObjectives.GLOBAL_UnlockGatehouse, "Add"),
				Objective(ObjectiveTrap.eObjectives.Intro_FireShrine, "Add"),
				Objective(ObjectiveTrap.eObjectives.Town_SaveScout, "Add"),
				Objective(ObjectiveTrap.eObjectives.Intro_GetPastDog, "Add"),
				Objective(ObjectiveTrap.eObjectives.Intro_FireShrine, "Complete"),
				Objective(ObjectiveTrap.eObjectives.Intro_GetPastDog, "Complete"),
				Objective(ObjectiveTrap.eObjectives.Intro_GetPastDog, "Remove"),
			};
		});
		Engine.Run(1);

		foreach (ObjectiveTrap trap in traps)
			trap.Activate();
		// GetPastDog was added, completed and removed, and this re-adds it, so it is listed again
		// without a strike. The Town objective was also added but is absent from the expected
		// text, which holds only the global and the Intro ones.
		traps[3].Activate();
		string popIn = PopInDisplay.lastShown;
		Press("Pause");

		Assert.Equal("Objective", popIn);
		Assert.Equal("Global Objectives:" + Entry(ObjectiveTrap.eObjectives.GLOBAL_UnlockGatehouse)
			+ "\n\nLevel Objectives:" + Entry(ObjectiveTrap.eObjectives.Intro_FireShrine, true)
			+ Entry(ObjectiveTrap.eObjectives.Intro_GetPastDog), list.text);
		LoadScene("03-1-Town-HubWorld");
		Assert.True(ObjectiveTrap.InLevelSet(eLevelSet.Town));
		Assert.False(ObjectiveTrap.InLevelSet(eLevelSet.Grove));
	}

	[Fact]
	public void CollectedLoreLogsAreListedOnThePauseMenusLorePageAndTheChosenOneRead()
	{
		EnterLevel();
		LorePickup note = null;
		GameObject hatch = new GameObject("Hatch");
		int secretsBefore;
		// TryGetValue leaves 0 when the key is absent; the secret count is then checked as a rise
		// of two from this value.
		SolriVia.CheevoManager.stats.TryGetValue(SolriVia.eStats.secretLoreLogsFound, out secretsBefore);
		Engine.Build(() =>
		{
			LorePickup gate = Zone<LorePickup>("GateNote", 3f, 1f);
			gate.gameObject.layer = 8;
			gate.xmlFile = new TextAsset("Lore_Gate", "<Log><Title EN=\"The Gate\"/><Body EN=\"Shut.\"/></Log>");
			note = Zone<LorePickup>("LoreNote", 5f, 1f);
			note.gameObject.layer = 8;
			// The C# "\\n" puts a backslash and an n into the XML; the body check expects a real
			// newline in its place.
			note.xmlFile = new TextAsset("Lore_Shrine", "<Log><Title EN=\"The Old Fire\"/><Body EN=\"It burned long.\\nIt burns still.\"/></Log>");
			note.onCollectTrap = gate.onCollectTrap = Show(hatch);
		});

		WalkTo(6f);
		Press("Pause");
		PauseMenuManager pause = UGUIManager.instance.GetComponentInChildren<PauseMenuManager>();
		bool pageAtPause = pause.lore.gameObject.activeSelf;
		pause.GUI_ShowLore();
		pause.GUI_Back();
		// Opening, backing out and reopening checks that the page can be shown again.
		pause.GUI_ShowLore();
		Engine.Run(1);
		GUI_LoreLog[] entries = pause.lore.GetComponentsInChildren<GUI_LoreLog>();
		string[] listed = entries.Select(e => e.GetComponentInChildren<TextMeshProUGUI>().text).ToArray();
		// Entries follow collection order, so index 1 is the shrine note.
		entries[1].GUI_ShowLog();
		TextMeshProUGUI title = pause.lore.transform.FindChild("LoreDisplay/Title").GetComponent<TextMeshProUGUI>();
		string body = pause.lore.transform.FindChild("LoreDisplay/Body").GetComponent<TextMeshProUGUI>().text;
		string shown = title.text;
		// Showing the lore page again and then unpausing should clear the title and hide the page.
		pause.GUI_ShowLore();
		Press("Pause");

		// Unity's overloaded == reports a destroyed object as null, so this checks that collecting
		// the pickup destroyed it.
		Assert.True(note == null);
		Assert.True(hatch.activeSelf);
		Assert.Equal("Lore", PopInDisplay.lastShown);
		Assert.Equal(2, SolriVia.CheevoManager.stats[SolriVia.eStats.totalLoreLogsFound]);
		Assert.Equal(secretsBefore + 2, SolriVia.CheevoManager.stats[SolriVia.eStats.secretLoreLogsFound]);
		Assert.False(pageAtPause);
		Assert.Equal(new[] { "The Gate", "The Old Fire" }, listed);
		Assert.Equal("The Old Fire", shown);
		Assert.Equal("It burned long.\nIt burns still.", body);
		Assert.Equal("", title.text);
		Assert.False(pause.lore.gameObject.activeSelf);
	}
}
