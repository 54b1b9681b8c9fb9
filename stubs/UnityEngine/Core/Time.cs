// Stand-in for the Unity engine: Time, from a real clock, advanced once a frame by the engine loop.
namespace UnityEngine
{
	public static class Time
	{
		private static float _lastRealTime;
		private static float _levelLoadTime;

		public static float time { get; private set; }

		public static float deltaTime { get; private set; }

		public static float unscaledTime { get; private set; }

		public static float unscaledDeltaTime { get; private set; }

		public static float timeScale { get; set; } = 1f;

		public static float fixedDeltaTime { get; set; } = 0.02f;

		public static float maximumDeltaTime { get; set; } = 0.3333333f;

		public static int frameCount => StandIn.Engine.FrameCount;

		public static float realtimeSinceStartup => StandIn.Engine.RealTime;

		public static float timeSinceLevelLoad => time - _levelLoadTime;

		internal static void Advance(float realTime)
		{
			float delta = Mathf.Min(realTime - _lastRealTime, maximumDeltaTime);
			_lastRealTime = realTime;
			unscaledDeltaTime = delta;
			unscaledTime += delta;
			deltaTime = delta * timeScale;
			time += deltaTime;
		}

		internal static void LevelLoaded()
		{
			_levelLoadTime = time;
		}
	}
}
