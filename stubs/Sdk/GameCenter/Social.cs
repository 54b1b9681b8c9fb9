// Stand-in for the Unity engine's social API: Social, the gate to the active platform. The only platform of this
// Android build is Google Play Games, so it is the active one from the start.
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		private static ISocialPlatform _active;

		public static ISocialPlatform Active
		{
			get { return _active ?? GooglePlayGames.PlayGamesPlatform.Instance; }
			set { _active = value; }
		}

		public static ILocalUser localUser => Active.localUser;
	}
}
