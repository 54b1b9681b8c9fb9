/*
 * Turns gameplay events into platform achievement progress. The static constructor picks
 * development or production achievement ids from the game config and builds one achievement object
 * per event kind. Each public handler converts its event into an amount and passes it through
 * UpdateAchievementProgress to that object's ReportProgress. RefreshAchievements loads achievement
 * state from the active social platform and hands each record to the local object with the same
 * id. IncrementalAchievement sends increments to Google Play Games and updates its local running
 * total only after the platform reports success.
 */
using System;
using MideRel;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public static class AchievementManager
{
    /// <summary>
    /// Keys for the achievement table; each value is mapped to exactly one achievement object in
    /// the static constructor.
    /// </summary>
    private enum AchievementType
    {
        SameFlagAttack, SameAvatarAttack, SameFlagAvatarAttack,
        Steal_50M, Steal_100M, Steal_1B,
        WatchCredits, ChangeAvatar, FindCashKing_20, Attacker_50
    }
    
	// ------------------------------------------
	#region Static
	// ------------------------------------------

    private const int STEAL_STEP = 100000;

    private const string PRINCE_OF_THIEVES_DEV = "PRINCE_OF_THIEVES_DEV_ACHIEVEMENT_ID";
    private const string MASTER_THIEF_DEV = "MASTER_THIEF_DEV_ACHIEVEMENT_ID";
    private const string THIEF_DEV = "THIEF_DEV_ACHIEVEMENT_ID";
    private const string JOLLY_DOUBLE_DEV = "JOLLY_DOUBLE_DEV_ACHIEVEMENT_ID";
    private const string OCEAN_TWINS_DEV = "OCEAN_TWINS_DEV_ACHIEVEMENT_ID";
    private const string DOPPELGANGER_DEV = "DOPPELGANGER_DEV_ACHIEVEMENT_ID";
    private const string JOLLY_ROGER_DEV = "JOLLY_ROGER_DEV_ACHIEVEMENT_ID";
    private const string THANKS_GIVER_DEV = "THANKS_GIVER_DEV_ACHIEVEMENT_ID";
    private const string MENACE_DEV = "MENACE_DEV_ACHIEVEMENT_ID";
    private const string DETECTIVE_DEV = "DETECTIVE_DEV_ACHIEVEMENT_ID";

    private const string PRINCE_OF_THIEVES_PROD = "PRINCE_OF_THIEVES_PROD_ACHIEVEMENT_ID";
    private const string MASTER_THIEF_PROD = "MASTER_THIEF_PROD_ACHIEVEMENT_ID";
    private const string THIEF_PROD = "THIEF_PROD_ACHIEVEMENT_ID";
    private const string JOLLY_DOUBLE_PROD = "JOLLY_DOUBLE_PROD_ACHIEVEMENT_ID";
    private const string OCEAN_TWINS_PROD = "OCEAN_TWINS_PROD_ACHIEVEMENT_ID";
    private const string DOPPELGANGER_PROD = "DOPPELGANGER_PROD_ACHIEVEMENT_ID";
    private const string JOLLY_ROGER_PROD = "JOLLY_ROGER_PROD_ACHIEVEMENT_ID";
    private const string THANKS_GIVER_PROD = "THANKS_GIVER_PROD_ACHIEVEMENT_ID";
    private const string MENACE_PROD = "MENACE_PROD_ACHIEVEMENT_ID";
    private const string DETECTIVE_PROD = "DETECTIVE_PROD_ACHIEVEMENT_ID";

    /// <summary>
    /// Filled once in the static constructor and only read afterwards, so every handler shares the
    /// same objects and their running totals.
    /// </summary>
    private static readonly Dictionary<AchievementType, Achievement> _achievements;

    #endregion
    static AchievementManager()
    {
        // A single flag chooses between the two id sets, so a build reports only to its own
        // environment's achievements.
        bool isDevBuild = JellyServiceLocator.GameConfig.IsDevelopment;
        var prefix = isDevBuild ? "DEV_" : string.Empty;
        
        // Incremental targets are in steal steps of 100000 for the steal entries: 10000 steps is
        // 1,000,000,000, 1000 steps is 100,000,000 and 500 steps is 50,000,000.
        _achievements = new Dictionary<AchievementType, Achievement> 
            {
                { AchievementType.Steal_1B, new IncrementalAchievement(isDevBuild ? PRINCE_OF_THIEVES_DEV : PRINCE_OF_THIEVES_PROD, 10000)},
                { AchievementType.Steal_100M, new IncrementalAchievement(isDevBuild ? MASTER_THIEF_DEV : MASTER_THIEF_PROD, 1000)},
                { AchievementType.Steal_50M, new IncrementalAchievement(isDevBuild ? THIEF_DEV : THIEF_PROD, 500)},
                { AchievementType.SameFlagAttack, new Achievement(isDevBuild ? JOLLY_DOUBLE_DEV : JOLLY_DOUBLE_PROD)},
                { AchievementType.SameAvatarAttack, new Achievement(isDevBuild ? OCEAN_TWINS_DEV : OCEAN_TWINS_PROD)},
                { AchievementType.SameFlagAvatarAttack, new Achievement(isDevBuild ? DOPPELGANGER_DEV : DOPPELGANGER_PROD)},
                { AchievementType.ChangeAvatar, new Achievement(isDevBuild ? JOLLY_ROGER_DEV : JOLLY_ROGER_PROD)},
                { AchievementType.WatchCredits, new Achievement(isDevBuild ? THANKS_GIVER_DEV : THANKS_GIVER_PROD)},
                { AchievementType.Attacker_50, new IncrementalAchievement(isDevBuild ? MENACE_DEV : MENACE_PROD, 50)},
                { AchievementType.FindCashKing_20, new IncrementalAchievement(isDevBuild ? DETECTIVE_DEV : DETECTIVE_PROD, 20)}
            };        
    }

    #region Public Static Methods

    #region REAL ACHIVEMENTS

    public static void OnAttack(bool didHit, bool wasLastItem, bool sameAvatar)
    {
        // Every attack counts toward this one, whether or not it hit.
        UpdateAchievementProgress(AchievementType.Attacker_50, 1);
        if (didHit && wasLastItem)
        {
            UpdateAchievementProgress(AchievementType.SameFlagAttack, 1);
        }
        // The same-avatar flag feeds the entry keyed SameFlagAvatarAttack.
        if (sameAvatar)
        {
            UpdateAchievementProgress(AchievementType.SameFlagAvatarAttack, 1);
        }
    }
    
    public static void OnAttackRandom(bool isSameIsland)
    {
        // A random attack that lands on the same island counts toward the entry keyed
        // SameAvatarAttack.
        if (isSameIsland)
        {
            UpdateAchievementProgress(AchievementType.SameAvatarAttack, 1);
        }
    }
    
    public static void OnSteal(long stealAmount, bool didStealFromCashKing)
    {
        // Integer division turns cash into whole steps, so 250,000 reports 2 and anything under
        // 100000 reports 0; the remainder is dropped on each call and not carried over.
        stealAmount /= STEAL_STEP;
        UpdateAchievementProgress(AchievementType.Steal_1B, stealAmount);
        UpdateAchievementProgress(AchievementType.Steal_100M, stealAmount);
        UpdateAchievementProgress(AchievementType.Steal_50M, stealAmount);
        // Stealing from the cash king adds one per event, whatever the amount stolen.
        if (didStealFromCashKing)
        {
            UpdateAchievementProgress(AchievementType.FindCashKing_20, 1);
        }
    }

    public static void OnWatchCredits()
    {
        UpdateAchievementProgress(AchievementType.WatchCredits, 1);
    }

    public static void OnAvatarChange()
    {
        UpdateAchievementProgress(AchievementType.ChangeAvatar, 1);
    }

    #region Private Methods

    private static void UpdateAchievementProgress(AchievementType achievement, long value)
    {
        // An event kind with no table entry is ignored rather than throwing; all ten kinds
        // currently have entries.
        if (_achievements.ContainsKey(achievement))
        {
            _achievements[achievement].ReportProgress(value);
        }
    }

    public static void RefreshAchievements()
    {
        // Loading is asynchronous, so the local objects update only when the callback runs.
        Social.Active.LoadAchievements(OnLoadAchievementsComplete);
    }

    /// <summary>
    /// Compares each loaded record against every table entry by id; records whose id is not in the
    /// table are skipped.
    /// </summary>
    private static void OnLoadAchievementsComplete(IAchievement[] achievements)
    {
        foreach (var achievement in achievements)
        {
            foreach (var entry in _achievements)
            {
                if (entry.Value.Id == achievement.id)
                {
                    entry.Value.RefreshData(achievement);
                }
            }
        }
    }
    
    #endregion

    #endregion
    #region Empty Handlers
    /// <summary>
    /// These handlers let callers report events that have no achievement attached; calling them has
    /// no effect.
    /// </summary>
    public static void OnDefend() { } 
        
    public static void OnIslandComplete(int islandID)   { }
    
    public static void OnCollectStar()  { }
        
    public static void OnVisitIsland()  { }
        
    public static void OnChestOpen()    { }

    public static void OnDailySpin()    { }
        
    public static void OnCashGain(long cashAmount)  { }

    public static void OnFBConnect()    { }
        
    public static void OnBuyItem(long itemPrice) { }

    #endregion
    #endregion
}

/// <summary>
/// Tracks a counted achievement toward a fixed target and derives the percent and completion from
/// the increments the platform has accepted.
/// </summary>
public class IncrementalAchievement : Achievement
{
    private readonly int _targetValue;
    private long _currValue;
    /// <summary>
    /// Holds the amount of the latest report so the completion callback can apply it; a second
    /// report before the first callback overwrites it.
    /// </summary>
    private long _lastValueAddition;

    public IncrementalAchievement(string id, int targetValue)
        : base(id)
    {
        _targetValue = targetValue;
    }

    public override void ReportProgress(long amount)
    {
        _lastValueAddition = amount;
        // Only sends the increment; the local total changes in the callback, so a failed report
        // leaves it untouched.
        GooglePlayGames.PlayGamesPlatform.Instance.IncrementAchievement(Id, (int) amount, OnReportAchievementProgressComplete);
    }

    protected override void OnReportAchievementProgressComplete(bool result)
    {
        if (result)
        {
            UpdateProgress();
            Debugger.Log("Successfully reported progress " + Id);
        }
        else
        {
            Debugger.Log("Failed to report progress " + Id);
        }
    }

    private void UpdateProgress()
    {
        _currValue += _lastValueAddition;
        // With a target of 500 and a current value of 250, this yields 50 percent.
        PercentCompleted = (double) _currValue/_targetValue * 100;
        // The 99.99 threshold absorbs floating-point rounding, so 500 of 500 (exactly 100) counts
        // as complete.
        Completed = PercentCompleted > 100 - 0.01f;
    }
}
