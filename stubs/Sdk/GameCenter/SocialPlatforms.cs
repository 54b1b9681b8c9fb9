// Stand-in for the Unity engine's social API (UnityEngine.SocialPlatforms): the interfaces a social platform fills.
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }

		void ShowAchievementsUI();

		void ReportProgress(string achievementID, double progress, Action<bool> callback);

		void LoadAchievements(Action<IAchievement[]> callback);
	}

	public interface ILocalUser
	{
		bool authenticated { get; }

		string id { get; }

		void Authenticate(Action<bool> callback);
	}

	public interface IAchievement
	{
		string id { get; }

		double percentCompleted { get; }

		bool completed { get; }

		bool hidden { get; }
	}
}
