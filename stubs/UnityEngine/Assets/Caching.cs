// Stand-in for the Unity engine: Caching, the asset bundle cache. No bundles are downloaded here, so none is cached.
namespace UnityEngine
{
	public static class Caching
	{
		public static bool ready => true;

		public static int expirationDelay { get; set; } = 150 * 24 * 3600;

		public static bool IsVersionCached(string url, int version)
		{
			return false;
		}

		public static bool CleanCache()
		{
			return true;
		}
	}
}
