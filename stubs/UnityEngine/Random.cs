// Stand-in for Unity's UnityEngine.Random: the game's random numbers, from one seedable System.Random.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Random numbers as Unity's Random gives them, all drawn from one shared generator.
	/// </summary>
	public static class Random
	{
		static System.Random s_Generator = new System.Random();

		/// <summary>Restarts the shared generator from the given seed.</summary>
		public static void InitState(int seed)
		{
			s_Generator = new System.Random(seed);
		}

		/// <summary>A float between min and max, both inclusive.</summary>
		public static float Range(float min, float max)
		{
			float t = Value();
			return min * (1f - t) + max * t;
		}

		/// <summary>An int from min (inclusive) to max (exclusive); min if they are equal; in (max, min] if min is larger, as Unity.</summary>
		public static int Range(int min, int max)
		{
			if (min < max)
				return s_Generator.Next(min, max);
			if (min > max)
				return min - (int)(s_Generator.NextDouble() * ((long)min - max));
			return min;
		}

		/// <summary>A point uniformly distributed inside the sphere of radius 1.</summary>
		public static Vector3 insideUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					if (p.sqrMagnitude <= 1f)
						return p;
				}
			}
		}

		/// <summary>A point uniformly distributed on the surface of the sphere of radius 1.</summary>
		public static Vector3 onUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 p = insideUnitSphere;
					float sqrMag = p.sqrMagnitude;
					if (sqrMag > 0.0001f)
						return p / (float)Math.Sqrt(sqrMag);
				}
			}
		}

		/// <summary>A uniformly distributed random rotation.</summary>
		public static Quaternion rotation
		{
			get
			{
				float u1 = Value();
				double a = 2.0 * Math.PI * Value();
				double b = 2.0 * Math.PI * Value();
				double s1 = Math.Sqrt(1.0 - u1);
				double s2 = Math.Sqrt(u1);
				return new Quaternion((float)(s1 * Math.Sin(a)), (float)(s1 * Math.Cos(a)), (float)(s2 * Math.Sin(b)), (float)(s2 * Math.Cos(b)));
			}
		}

		// A float in [0, 1], both ends inclusive.
		static float Value()
		{
			return s_Generator.Next(0x1000001) / 16777216f;
		}
	}
}
