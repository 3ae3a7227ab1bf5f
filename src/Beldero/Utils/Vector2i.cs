/*
 * Integer 2D vector; sqrMagnitude is x*x + y*y, so (3, 4) gives 25.
 */
namespace Beldero.Utils
{
	public struct Vector2i
	{
		public int x;
		public int y;

		public Vector2i(int x, int y)
		{
			this.x = x;
			this.y = y;
		}

		public int sqrMagnitude { get { return x * x + y * y; } }
	}
}
