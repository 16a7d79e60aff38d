/*
 * Runs the GIF camera and the skybox capture in a scene, then checks the image files they write
 * under dataPath, loading each file back with ImageSharp to read its width and frame count.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using SixLabors.ImageSharp;
using UnityEngine;
using Xunit;

/// <summary>The rolling GIF and the skybox faces, written as real image files.</summary>
public class CaptureTests : GameTest
{
	[Fact]
	public void GifCamWritesTheFramesItCapturedWhenOIsPressed()
	{
		// The Lens camera is a child of the GifCam, and one step runs before capture begins.
		WardenGifCam gifCam = Make<WardenGifCam>("GifCam");
		Make<Camera>("Lens", gifCam.transform);
		Engine.Run(1);

		WardenGifCam.BeginCapture();
		Engine.RunFor(1f);
		Engine.PressKey(KeyCode.O);
		Engine.Run(1);
		WardenGifCam.StopCapture();

		// Pressing O writes one Warden-*.gif under .GIFs, 320 wide, with 14 to 17 frames for the
		// second captured.
		string[] gifs = Directory.GetFiles(Path.Combine(dataPath, ".GIFs"), "Warden-*.gif");
		Assert.Single(gifs);
		using (Image gif = Image.Load(gifs[0]))
		{
			Assert.Equal(320, gif.Width);
			Assert.InRange(gif.Frames.Count, 14, 17);
		}

		Engine.Run(10);
		WardenGifCam.BeginCapture();
		Engine.Run(1);
		// recentFrames is private, so reflection reads its oldest texture. After 13 seconds that
		// texture compares equal to null, as Unity's == reports for a destroyed object.
		Texture2D oldest = ((List<Texture2D>)typeof(WardenGifCam).GetField("recentFrames", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(gifCam))[0];
		Engine.RunFor(13f);
		Assert.True(oldest == null);
	}

	[Fact]
	public void SkyboxCaptureWritesSixFaces()
	{
		// Captures are written under the current directory, so it is pointed at dataPath and
		// restored in finally even if an assert fails.
		string cwd = Directory.GetCurrentDirectory();
		Directory.CreateDirectory(dataPath);
		Directory.SetCurrentDirectory(dataPath);
		try
		{
			SkyboxCapture capture = Make<SkyboxCapture>("SkyCam");
			capture.gameObject.AddComponent<Camera>();

			capture.SendMessage("Capture");

			// Faces are counted by the + or - in their names, six in all. Face 1 +z is 512 wide.
			Assert.Equal(6, Directory.GetFiles(dataPath, "* +*.png").Length + Directory.GetFiles(dataPath, "* -*.png").Length);
			using (Image face = Image.Load(Path.Combine(dataPath, "1  +z.png")))
				Assert.Equal(512, face.Width);
		}
		finally
		{
			Directory.SetCurrentDirectory(cwd);
		}
	}
}
