// Stand-in for the Unity engine (UnityEngine): Random, pseudo-random numbers with Unity's ranges.
using System;

namespace UnityEngine
{
	public static class Random
	{
		static readonly System.Random generator = new System.Random();

		// 0 to 1, both included.
		public static float value { get { return (float)(generator.Next(0, 16777217) / 16777216.0); } }

		// min included, max included.
		public static float Range(float min, float max) { return min + (max - min) * value; }

		// min included, max excluded; when max is below min the draw lies in (max, min].
		public static int Range(int min, int max)
		{
			if (min == max) return min;
			if (max > min) return min + (int)(generator.NextDouble() * ((long)max - min));
			return min - (int)(generator.NextDouble() * ((long)min - max));
		}
	}
}
