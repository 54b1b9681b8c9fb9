// Stand-in for the Google Play Games plug-in: no Google sign-in here. Authenticate fails unless StandInPlayerId (a
// setting of the host or a test) names a local player, who is then signed in. The achievements a signed-in player reports
// progress on are kept for this run and loaded back (the steps of each stay with Google); each call is logged.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform, ILocalUser
	{
		private sealed class Achievement : IAchievement
		{
			public string id { get; set; }

			public double percentCompleted { get; set; }

			public bool completed => percentCompleted >= 100;

			public bool hidden => false;
		}

		private readonly Dictionary<string, Achievement> _achievements = new Dictionary<string, Achievement>();

		public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

		public static bool DebugLogEnabled { get; set; }

		public static string StandInPlayerId { get; set; }

		public static PlayGamesPlatform Activate()
		{
			Log("Activate");
			Social.Active = Instance;
			return Instance;
		}

		public ILocalUser localUser => this;

		public bool authenticated { get; private set; }

		public string id { get; private set; }

		public void Authenticate(Action<bool> callback)
		{
			authenticated = !string.IsNullOrEmpty(StandInPlayerId);
			id = authenticated ? StandInPlayerId : null;
			Log("Authenticate: " + (authenticated ? "signed in as " + id : "no player signed in"));
			callback?.Invoke(authenticated);
		}

		public void ShowAchievementsUI()
		{
			Log("ShowAchievementsUI");
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Log("ReportProgress " + achievementID + " " + progress);
			if (authenticated)
				Find(achievementID).percentCompleted = Math.Max(Find(achievementID).percentCompleted, progress);
			callback?.Invoke(authenticated);
		}

		public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
		{
			Log("IncrementAchievement " + achievementID + " +" + steps);
			if (authenticated)
				Find(achievementID);
			callback?.Invoke(authenticated);
		}

		public void LoadAchievements(Action<IAchievement[]> callback)
		{
			Log("LoadAchievements");
			callback?.Invoke(authenticated ? _achievements.Values.ToArray<IAchievement>() : new IAchievement[0]);
		}

		private Achievement Find(string achievementID)
		{
			if (!_achievements.TryGetValue(achievementID, out Achievement achievement))
				_achievements[achievementID] = achievement = new Achievement { id = achievementID };
			return achievement;
		}

		private static void Log(string message)
		{
			if (DebugLogEnabled)
				Debug.Log("[Google Play Games stand-in] " + message);
		}
	}
}
