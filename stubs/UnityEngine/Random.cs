// Stand-in for the Unity engine (UnityEngine): Random, a seeded pseudo-random source.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random s_rand = new System.Random();

		public static float value { get { return (float)s_rand.NextDouble(); } }

		/// Float range: min inclusive, max inclusive.
		public static float Range(float min, float max) { return min + (float)s_rand.NextDouble() * (max - min); }

		/// Int range: min inclusive, max exclusive (min when max <= min).
		public static int Range(int min, int max) { return max <= min ? min : s_rand.Next(min, max); }

		internal static void Seed(int seed) { s_rand = new System.Random(seed); }
	}
}
