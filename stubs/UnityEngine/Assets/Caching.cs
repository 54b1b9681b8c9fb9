// Stand-in for the Unity engine: Caching, the asset bundle cache. Each bundle that WWW.LoadFromCacheOrDownload brings is kept
// on disk in the engine's data folder (UnityCache), by its URL and version, until CleanCache empties it.
using System;
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public static class Caching
	{
		public static bool ready => true;

		public static int expirationDelay { get; set; } = 150 * 24 * 3600;

		public static bool IsVersionCached(string url, int version)
		{
			return File.Exists(PathOf(url, version));
		}

		public static bool CleanCache()
		{
			if (Directory.Exists(Folder))
				Directory.Delete(Folder, true);
			return true;
		}

		private static string Folder => Path.Combine(Engine.DataPath, "UnityCache");

		internal static string PathOf(string url, int version)
		{
			return Path.Combine(Folder, Uri.EscapeDataString(url), version.ToString());
		}
	}
}
