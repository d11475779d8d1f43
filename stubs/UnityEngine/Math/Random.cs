// Stand-in for UnityEngine.Random (Unity is not available on .NET): a seedable generator with Unity's ranges.
using System;

namespace UnityEngine
{
	public static class Random
	{
		static int s_Seed = Environment.TickCount;
		static System.Random s_Rng = new System.Random(s_Seed);

		public static int seed
		{
			get => s_Seed;
			// The same seed gives a different sequence than in Unity, whose generator is not
			// System.Random.
			set { s_Seed = value; s_Rng = new System.Random(value); }
		}

		// 0..1, both ends included.
		public static float value => s_Rng.Next(0, (1 << 24) + 1) / (float)(1 << 24);

		public static float Range(float min, float max) => min + (max - min) * value;

		// min included, max excluded; when max < min the range is (max, min].
		public static int Range(int min, int max)
		{
			if (min == max) return min;
			if (min < max) return min + (int)(s_Rng.NextInt64((long)max - min));
			return max + 1 + (int)(s_Rng.NextInt64((long)min - max));
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				Vector3 v;
				do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
				while (v.sqrMagnitude > 1f);
				return v;
			}
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				Vector2 v;
				do v = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
				while (v.sqrMagnitude > 1f);
				return v;
			}
		}
	}
}
