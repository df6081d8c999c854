// Stand-in for the Unity engine: Screen (size set by the host, cursor and orientation as plain values)
namespace UnityEngine
{
	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
	}

	public enum ScreenOrientation
	{
		Portrait = 1,
		LandscapeLeft = 3
	}

	public static class Screen
	{
		public static int width { get; internal set; } = 1280;
		public static int height { get; internal set; } = 720;
		public static bool fullScreen { get; set; }
		public static bool lockCursor { get; set; }
		public static bool showCursor { get; set; } = true;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;

		// The desktop's resolution.
		public static Resolution currentResolution { get { return new Resolution { width = 1920, height = 1080 }; } }

		/// <summary>
		/// Takes effect at once here, while in Unity a new resolution applies only when the current
		/// frame ends.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}

		internal static void Reset()
		{
			SetResolution(1280, 720, false);
			lockCursor = false;
			showCursor = true;
			orientation = ScreenOrientation.LandscapeLeft;
		}
	}
}
