using UnityEngine;

namespace Beldero.Utils
{
	/// Quantises a colour to the nearest colour of a 16-bit texture format.
	public static class ColorPalette
	{
		static float Level(float v, float levels)
		{
			return Mathf.Round(Mathf.Clamp01(v) * levels) / levels;
		}

		public static Color RGBA4444(Color c)
		{
			return new Color(Level(c.r, 15f), Level(c.g, 15f), Level(c.b, 15f), Level(c.a, 15f));
		}

		public static Color RGB565(Color c)
		{
			return new Color(Level(c.r, 31f), Level(c.g, 63f), Level(c.b, 31f), c.a);
		}
	}
}
