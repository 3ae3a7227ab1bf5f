using UnityEngine;

namespace Beldero.Utils
{
	public static class PlatformUtils
	{
		/// Screen.dpi is 0 where the platform can't tell it; 160 dpi (Android's baseline) stands in then.
		public static float PixelsPerCm
		{
			get
			{
				float dpi = Screen.dpi;
				if(dpi <= 0f)
					dpi = 160f;
				return dpi / 2.54f;
			}
		}
	}
}
