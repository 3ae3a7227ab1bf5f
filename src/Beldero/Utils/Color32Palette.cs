using UnityEngine;

namespace Beldero.Utils
{
	/// Quantises a colour to the nearest colour of a 16-bit texture format; each result byte packs
	/// back (v*levels/255, as ToBytes does) to the level it stands for.
	public static class Color32Palette
	{
		static byte Level(byte v, int levels)
		{
			int level = (v * levels + 127) / 255;
			return (byte)((level * 255 + levels - 1) / levels);
		}

		public static Color32 RGBA4444(Color32 c)
		{
			return new Color32(Level(c.r, 15), Level(c.g, 15), Level(c.b, 15), Level(c.a, 15));
		}

		public static Color32 RGB565(Color32 c)
		{
			return new Color32(Level(c.r, 31), Level(c.g, 63), Level(c.b, 31), c.a);
		}
	}
}
