// Stand-in for the Unity engine: the screen, sized by the host through EngineHost (not Unity's code).
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get; internal set; }
		public static int height { get; internal set; }
		public static float dpi { get; internal set; }
		public static int sleepTimeout { get; set; }

		static Screen() { Reset(); }

		internal static void Set(int w, int h, float dotsPerInch)
		{
			width = w;
			height = h;
			dpi = dotsPerInch;
		}

		internal static void Reset()
		{
			Set(1024, 768, 132f);
			sleepTimeout = -2;
		}
	}
}
