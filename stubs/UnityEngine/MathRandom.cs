// Stand-in for the Unity engine: Random and AnimationCurve (not Unity's code).
using System;

namespace UnityEngine
{
	public static class Random
	{
		static System.Random rng = new System.Random();

		// the host gives a fresh generator on Reset
		internal static void ResetState() { rng = new System.Random(); }

		public static float value { get { return (float)rng.NextDouble(); } }

		// max inclusive
		public static float Range(float min, float max) { return min + (max - min) * value; }

		// max exclusive; min when max <= min
		public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
	}

	[Serializable]
	public class AnimationCurve
	{
	}
}
