// Part of the stand-in for the Unity engine: the global random source, a System.Random from a
// fixed start seed, so runs repeat.
namespace UnityEngine
{
	public static class Random
	{
		private static int seed_ = 0;
		private static System.Random rng_ = new System.Random(0);

		// The seed last set; setting it restarts the sequence.
		public static int seed
		{
			get { return seed_; }
			set { InitState(value); }
		}

		public static void InitState(int seed)
		{
			seed_ = seed;
			rng_ = new System.Random(seed);
		}

		// 0 to 1, both included.
		public static float value
		{
			get { return (float)(rng_.Next(0, 16777217) / 16777216.0); }
		}

		// min included, max included.
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		// min included, max excluded; min when they are equal. When min > max the range runs
		// the other way: max excluded, min included.
		public static int Range(int min, int max)
		{
			if (min == max)
				return min;
			if (min < max)
				return rng_.Next(min, max);
			return rng_.Next(max + 1, min + 1);
		}
	}
}
