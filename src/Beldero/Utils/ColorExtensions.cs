/*
 * Gives colours a chainable alpha setter that returns the changed copy.
 */
using UnityEngine;

namespace Beldero.Utils
{
	public static class ColorExtensions
	{
		public static Color SetA(this Color c, float a)
		{
			c.a = a;
			return c;
		}
	}
}
