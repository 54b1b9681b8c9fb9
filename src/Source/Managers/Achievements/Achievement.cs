/*
 * Keeps the local state of one platform achievement and reports it as finished through
 * GameCenterManager. Its own state changes only when the callback reports success. RefreshData
 * overwrites the cached fields from the social platform's IAchievement.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class Achievement
{
    public Achievement(string id)
    {
        Id = id;
    }

    public string Id { get; private set; }
    public bool Completed { get; protected set; }
    public bool Hidden { get; private set; }
    public double PercentCompleted { get; protected set; }

    /// <summary>
    /// Reports 100 percent progress; Completed and PercentCompleted change only in the completion
    /// callback.
    /// </summary>
    public virtual void ReportProgress(long amount)
    {
        double achievementProgress = 100;
        GameCenterManager.UpdateAchievementProgress(this, achievementProgress,
            result =>
            {
                OnReportAchievementProgressComplete(result);
            });
    }

    /// <summary>
    /// On failure, the cached state stays as it was and only a log line is written.
    /// </summary>
    protected virtual void OnReportAchievementProgressComplete(bool result)
    {
        if (result)
        {
            Completed = true;
            PercentCompleted = 100;
            Debugger.Log("Successfully reported progress " + Id);
        }
        else
        {
            Debugger.Log("Failed to report progress " + Id);
        }
    }

    public void RefreshData(IAchievement achievement)
    {
        Completed = achievement.completed;
        Hidden = achievement.hidden;
        PercentCompleted = achievement.percentCompleted;
    }
}
