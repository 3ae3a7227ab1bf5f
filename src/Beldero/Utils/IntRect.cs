using UnityEngine;

namespace Beldero.Utils
{
	/// An integer rectangle that starts empty: the first Encapsulate makes it a point.
	/// The *Abs members give it normalised, with the max side exclusive when it serves as a region.
	public struct IntRect
	{
		bool	is_set;
		int		x_min, y_min, x_max, y_max;

		public int xMin { get { return x_min; } }
		public int yMin { get { return y_min; } }
		public int xMax { get { return x_max; } set { x_max = value; is_set = true; } }
		public int yMax { get { return y_max; } set { y_max = value; is_set = true; } }

		public int xMinAbs { get { return Mathf.Min(x_min, x_max); } }
		public int yMinAbs { get { return Mathf.Min(y_min, y_max); } }
		public int xMaxAbs { get { return Mathf.Max(x_min, x_max); } }
		public int yMaxAbs { get { return Mathf.Max(y_min, y_max); } }
		public int wAbs { get { return Mathf.Abs(x_max - x_min); } }
		public int hAbs { get { return Mathf.Abs(y_max - y_min); } }

		public void Encapsulate(int x, int y)
		{
			if(!is_set)
			{
				x_min = x_max = x;
				y_min = y_max = y;
				is_set = true;
				return;
			}

			x_min = Mathf.Min(x_min, x);
			y_min = Mathf.Min(y_min, y);
			x_max = Mathf.Max(x_max, x);
			y_max = Mathf.Max(y_max, y);
		}
	}
}
