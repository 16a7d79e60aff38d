// Stand-in for Unity's UnityEngine.Application: runs as the Linux player, with a writable data folder.
using System.IO;

namespace UnityEngine
{
	/// <summary>The platform the game runs on.</summary>
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		LinuxPlayer = 13,
		PS4 = 25,
		XboxOne = 27,
		WiiU = 30
	}

	/// <summary>
	/// The running player: its platform, its data folder (Engine.dataPath), quitting and screenshots.
	/// </summary>
	public sealed class Application
	{
		public static string dataPath
		{
			get { return Engine.dataPath; }
		}

		public static RuntimePlatform platform
		{
			get { return RuntimePlatform.LinuxPlayer; }
		}

		public static bool isConsolePlatform
		{
			get { return false; }
		}

		public static bool isEditor
		{
			get { return false; }
		}

		/// <summary>Asks the host to end the program.</summary>
		public static void Quit()
		{
			Engine.quitRequested = true;
		}

		/// <summary>No browser here: the URL is kept in Engine.openedUrls and logged.</summary>
		public static void OpenURL(string url)
		{
			Engine.openedUrls.Add(url);
			Debug.Log("OpenURL: " + url);
		}

		/// <summary>
		/// Writes a PNG of the screen (blank: nothing is drawn) to the file; a relative name is taken in the data folder.
		/// </summary>
		public static void CaptureScreenshot(string filename)
		{
			string path = Path.IsPathRooted(filename) ? filename : Path.Combine(Engine.dataPath, filename);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllBytes(path, Png.Encode(Engine.screenWidth, Engine.screenHeight, new byte[Engine.screenWidth * Engine.screenHeight * 3]));
		}
	}
}
