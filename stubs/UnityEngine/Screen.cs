// Stand-in for the Unity engine: Screen, Resolution and Application (a fixed virtual display, quit request).
namespace UnityEngine
{
	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }

		public override string ToString()
		{
			return width + " x " + height;
		}
	}

	public static class Screen
	{
		static readonly Resolution[] modes =
		{
			new Resolution { width = 1024, height = 768 },
			new Resolution { width = 1280, height = 720 },
			new Resolution { width = 1366, height = 768 },
			new Resolution { width = 1600, height = 900 },
			new Resolution { width = 1920, height = 1080 },
		};

		public static int width { get; private set; } = 1280;
		public static int height { get; private set; } = 720;
		public static bool fullScreen { get; set; }

		/// <summary>The mode the display runs in (the window's size in this stand-in).</summary>
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height }; } }

		/// <summary>
		/// A fixed list here; Unity lists the modes the monitor supports.
		/// </summary>
		public static Resolution[] resolutions { get { return (Resolution[])modes.Clone(); } }

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			if (width > 0 && height > 0)
			{
				Screen.width = width;
				Screen.height = height;
			}
			fullScreen = fullscreen;
		}

		internal static void ResetState()
		{
			width = 1280;
			height = 720;
			fullScreen = false;
		}
	}

	public static class Application
	{
		public static bool isEditor { get { return false; } }

		public static bool isPlaying { get { return true; } }

		public static void Quit()
		{
			// Only sets a flag here; Unity's Quit closes the player.
			EngineHost.QuitRequested = true;
		}
	}
}
