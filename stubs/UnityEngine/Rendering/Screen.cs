// Stand-in for Unity's UnityEngine.Screen and Resolution: the size (Engine.screenWidth/screenHeight), full-screen flag and refresh rate kept.
namespace UnityEngine
{
	/// <summary>The screen nothing is drawn to; its size is Engine.screenWidth by Engine.screenHeight.</summary>
	public sealed class Screen
	{
		static readonly int[,] sizes = { { 640, 480 }, { 800, 600 }, { 1024, 768 }, { 1280, 720 }, { 1366, 768 }, { 1600, 900 }, { 1920, 1080 } };
		/// <summary>The refresh rate last asked for, in Hz.</summary>
		internal static int refreshRate = 60;

		public static bool fullScreen { get; set; } = true;

		/// <summary>The screen's size and refresh rate now.</summary>
		public static Resolution currentResolution
		{
			get { return new Resolution(Engine.screenWidth, Engine.screenHeight, refreshRate); }
		}

		static readonly int[] rates = { 60, 120, 144, 165, 240 };

		/// <summary>A new array of the modes offered: each size, smallest first, at each refresh rate.</summary>
		public static Resolution[] resolutions
		{
			get
			{
				Resolution[] all = new Resolution[sizes.GetLength(0) * rates.Length];
				for (int i = 0; i < all.Length; i++)
					all[i] = new Resolution(sizes[i / rates.Length, 0], sizes[i / rates.Length, 1], rates[i % rates.Length]);
				return all;
			}
		}

		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
		{
			Engine.screenWidth = width;
			Engine.screenHeight = height;
			fullScreen = fullscreen;
			refreshRate = preferredRefreshRate;
		}

		/// <summary>Back to 1920x1080 full screen at 60 Hz.</summary>
		internal static void ResetState()
		{
			SetResolution(1920, 1080, true, 60);
		}
	}

	/// <summary>A screen size and refresh rate.</summary>
	public struct Resolution
	{
		readonly int w, h;
		internal readonly int refreshRate;

		internal Resolution(int width, int height, int refreshRate)
		{
			w = width;
			h = height;
			this.refreshRate = refreshRate;
		}

		public int width
		{
			get { return w; }
		}

		public int height
		{
			get { return h; }
		}

		/// <summary>As Unity writes it, e.g. "1920 x 1080 @ 60Hz".</summary>
		public override string ToString()
		{
			return width + " x " + height + " @ " + refreshRate + "Hz";
		}
	}
}
