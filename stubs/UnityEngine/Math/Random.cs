// Replacement for UnityEngine.Random: Unity's random calls over System.Random.
namespace UnityEngine
{
	public static class Random
	{
		private static readonly System.Random _random = new System.Random();

		public static float value { get { return (float)_random.NextDouble(); } }

		public static Vector2 insideUnitCircle
		{
			get
			{
				float angle = value * 2f * (float)System.Math.PI;
				float radius = (float)System.Math.Sqrt(value);
				return new Vector2((float)System.Math.Cos(angle) * radius, (float)System.Math.Sin(angle) * radius);
			}
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				Vector3 point;
				do
				{
					point = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
				}
				while (point.sqrMagnitude > 1f);
				return point;
			}
		}

		// Both ends inclusive.
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		// min inclusive, max exclusive; min when they are equal; (max, min] when min is the larger.
		public static int Range(int min, int max)
		{
			if (min == max)
			{
				return min;
			}
			return min < max ? _random.Next(min, max) : min - _random.Next(min - max);
		}
	}
}
