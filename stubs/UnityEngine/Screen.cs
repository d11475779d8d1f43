// Stand-in for UnityEngine.Screen and Resolution (Unity is not available on .NET): a screen of a set size, the
// resolutions the project settings hand in, and the cursor flags. Nothing is drawn.
using System.Linq;

namespace UnityEngine
{
	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }
		public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
	}

	public static class Screen
	{
		static Resolution[] s_resolutions = { new Resolution { width = 1280, height = 720, refreshRate = 60 } };

		public static int width { get; private set; } = 1280;
		public static int height { get; private set; } = 720;
		public static bool fullScreen { get; set; }
		public static bool lockCursor { get; set; }
		public static bool showCursor { get; set; } = true;
		public static Resolution[] resolutions { get { return s_resolutions.ToArray(); } }

		/// <summary>The display's modes, handed in by the start; the screen starts at the last (largest) one.</summary>
		public static void SetSupportedResolutions(Resolution[] modes)
		{
			s_resolutions = modes.ToArray();
			Resolution last = s_resolutions[s_resolutions.Length - 1];
			width = last.width; height = last.height;
		}

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width; Screen.height = height; fullScreen = fullscreen;
		}
		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate) { SetResolution(width, height, fullscreen); }
	}
}
