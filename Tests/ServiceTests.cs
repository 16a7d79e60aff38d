/*
 * Exercises four game services through the GameTest base, which supplies Make, Engine and
 * dataPath: the localised word table, animation-event sound cues, the globally published voice
 * soapbox and the screenshot writer. Each test builds its objects, drives frames or input through
 * Engine, and then asserts on component state, on Engine.errors or on files on disk. The
 * localisation test first resets static fields by reflection, because the table otherwise persists
 * from earlier tests in the same run.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using SixLabors.ImageSharp;
using SolriVia;
using UnityEngine;
using Xunit;

/// <summary>Localised UI words, the global voice and animation-event sounds, and the screenshot file.</summary>
public class ServiceTests : GameTest
{
	[Fact]
	public void LocalizeFindsWordsByTheirEnglishTextAndFallsBackToTheKey()
	{
		// The table is static and built once per run: start this test with it empty.
		typeof(LocalizedDictionary).GetField("assembled", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		((Dictionary<string, TextAsset>)typeof(LocalizedDictionary).GetField("localStrings", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
		// There are two word assets: one is a bare String element, and the other is wrapped in
		// Strings with an escaped ampersand. The lookup must therefore match the unescaped English
		// text "Travel & rest".
		TextAsset[] words = { new TextAsset("Sleep", "<String EN=\"Sleep\"/>"), new TextAsset("Travel", "<Strings>\n\t<String EN=\"Travel &amp; rest\"/>\n</Strings>") };
		Engine.Build(() => Make<LocalizedDictionary>("Words").dictionaryStrings = words);
		// A second dictionary holds the same words, and the empty Engine.errors check below
		// requires that these duplicates raise no error.
		Engine.Build(() => Make<LocalizedDictionary>("NextSceneWords").dictionaryStrings = words);

		Assert.Equal("Sleep", "Sleep".Localize());
		Assert.Equal("Travel & rest", "Travel & rest".Localize());
		Assert.Empty(Engine.errors);
		// A word missing from every table comes back unchanged, and exactly one logged error
		// naming it is expected.
		Assert.Equal("Jump", "Jump".Localize());
		Assert.Single(Engine.errors, e => e.Contains("Jump"));
	}

	[Fact]
	public void AnimationEventPlaysTheChildCueNamedLikeTheSound()
	{
		AnimEventSoundManager body = Make<AnimEventSoundManager>("Body");
		body.gameObject.AddComponent<SoapboxManager>();
		SoapboxAgent step = Make<SoapboxAgent>("Footstep", body.transform);
		AudioSource stepSource = step.gameObject.AddComponent<AudioSource>();
		SoapboxAgent grunt = Make<SoapboxAgent>("Grunt", body.transform);

		// RequireReceiver makes Unity report an error if nothing on Body handles PlaySound. The
		// string selects the child cue whose name matches it.
		body.gameObject.SendMessage("PlaySound", "Footstep", SendMessageOptions.RequireReceiver);

		Assert.True(step.playing);
		Assert.Equal(1, stepSource.plays);
		Assert.False(grunt.playing);
	}

	[Fact]
	public void VoicesPublishesItsSoapboxForAnyoneToPlayACue()
	{
		// The static is cleared first because it outlives earlier tests, so the single frame below
		// must set it again.
		Voices.soapbox = null;
		Voices voices = Make<Voices>("Voices");
		SoapboxManager manager = voices.gameObject.AddComponent<SoapboxManager>();
		SoapboxAgent line = Make<SoapboxAgent>("Welcome", voices.transform);
		Engine.Run(1);

		Assert.Same(manager, Voices.soapbox);
		Assert.True(Voices.soapbox.Play("Welcome"));
		Assert.True(line.playing);
		// Play reports false for a cue name that has no matching child.
		Assert.False(Voices.soapbox.Play("Missing"));
	}

	[Fact]
	public void ScreenshotKeysAndRequestsWriteOneDatedPngEach()
	{
		Make<Screenshotr>("Player");
		Engine.Run(1);

		// ScrollLock and Pause are each expected to write a shot. Each file is deleted before the
		// next key, so Assert.Single counts only the new file.
		Engine.PressKey(KeyCode.ScrollLock);
		Engine.Run(2);

		string shot = Assert.Single(Directory.GetFiles(dataPath, "*.png"));
		Assert.Matches(@"^Warden_\d{1,2}-\d{1,2}-\d{4}-\d{1,2}\.\d{1,2}\.\d{1,2}\.png$", Path.GetFileName(shot));
		using (Image image = Image.Load(shot))
			Assert.Equal(Engine.screenWidth, image.Width);
		File.Delete(shot);
		Engine.PressKey(KeyCode.Pause);
		Engine.Run(2);
		File.Delete(Assert.Single(Directory.GetFiles(dataPath, "*.png")));

		Make<Screenshotr>("Other").fileName = "Other";
		// The static request must still yield one file with two Screenshotr instances alive, not
		// one file per instance.
		Screenshotr.TakeScreenshot();
		Engine.Run(2);

		Assert.Single(Directory.GetFiles(dataPath, "*.png"));
	}
}
