/*
 * Drives Google Play Games sign-in and achievements through Unity's Social API. Initialize
 * activates the platform and starts authentication if the user is not signed in.
 * ProcessAuthentication refreshes achievements on success, records the result in SaveManager and
 * calls GameCenterFinishedAuthentication. That method raises OnFinishedAuthentication and may show
 * a failure popup or start a relogin. The OpenedAchievementsPage and DidInitiateGooglePlayLogin
 * flags are shared state that later calls read to decide whether a relogin is needed.
 */
using System;
using Assets.Scripts.Web_Service.ServerObjects.Responses;
using MideRel.Extensions;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public static class GameCenterManager 
{
    public static event Action<bool> OnFinishedAuthentication;

    public static bool IsUserAuthenticated // property
    {
        get { return Social.localUser.authenticated; }
    }

    public static bool DidInitiateGooglePlayLogin { get; set; }

    public static bool DidFinishInit { get; private set; }

    public static bool OpenedAchievementsPage { get; private set; }

    public static void Initialize()
    {
        Debugger.Log("GameCenterManager is initializing");

        GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
        GooglePlayGames.PlayGamesPlatform.Activate();
        // When the user is already authenticated, DidFinishInit keeps its current value and no
        // event is raised.
        if (!Social.Active.localUser.authenticated)
        {
            DidFinishInit = false;
            Social.localUser.Authenticate(ProcessAuthentication);
        }
    }

    public static string GetUserID()
    {
        // Returns null instead of an id when the user is not signed in.
        if (IsUserAuthenticated)
        {
            return Social.localUser.id;
        }
        else
        {
            Debugger.Log("User is NOT authenticated to social game service");
            return null;
        }
    }

    public static void ResetAchievements()
    {
    }

    private static void ProcessAuthentication(bool success)
    {
        Debugger.Log("GameCenterManager processing authentication with success: " + success);

        if (success)
        {
            Debugger.Log("Authenticated, checking achievements");
            AchievementManager.RefreshAchievements();
        }

        SaveManager.SetUsingPGS(success);

        GameCenterFinishedAuthentication(success);
    }

    private static void ResetAchievementsHandler(bool status)
    {
        if (status)
        {
            Debugger.Log("Achievements successfully resetted!");

            AchievementManager.RefreshAchievements();
        }
        else
        {
            Debugger.Log("Achievements reset failure!");
        }
    }

    /// <summary>
    /// A relogin happens only when the player is not logged into Facebook. The connection flags are
    /// cleared and saved first, so the relogin starts from a signed-out state.
    /// </summary>
    private static void ReloginOnPlayLogout()
    {
        if (!MideRel.JellyServiceLocator.PirateKingsFacebook.IsLoggedIn)
        {
            SaveManager.IsConnectedRegular = false;
            SaveManager.IsConnectedToGameCenter = false;

            SaveManager.SaveFacebookLoginState();

            GameManager.Instance.Relogin();
        }
    }

    public static void OpenAchievementsPage()
    {
        OpenedAchievementsPage = true;

        Social.Active.ShowAchievementsUI();
    }

    private static void GameCenterFinishedAuthentication(bool success)
    {
        DidFinishInit = true;

        if (OnFinishedAuthentication != null)
        {
            OnFinishedAuthentication(success);
        }

        // The UI reactions below run only when a Google Play login was explicitly started, the GUI
        // manager exists and the loaded level index is not 1.
        if (Application.loadedLevel == 1 || GUIManager.Instance == null || !DidInitiateGooglePlayLogin)
            return;

        // Cleared so a later authentication result does not repeat the popup or the relogin.
        DidInitiateGooglePlayLogin = false;

        if (!success)
        {
            GUIManager.Instance.ShowSimpleTextPopup(SimpleTextPopup.MessageTextType.LoginFailed, false, 2);
        }
        else if (OpenedAchievementsPage && IsUserAuthenticated)
        {
            // A successful sign-in after the achievements UI was opened only clears that flag.
            OpenedAchievementsPage = false;
        }
        else if (!MideRel.JellyServiceLocator.PirateKingsFacebook.IsLoggedIn)
        {
            ReloginOnPlayLogout();
        }
    }

    public static void CheckForRelogin()
    {
        // If the user is no longer signed in after the achievements UI was opened, Play Games use
        // is switched off and a relogin is attempted.
        if (OpenedAchievementsPage && !IsUserAuthenticated)
        {
            OpenedAchievementsPage = false;

            SaveManager.SetUsingPGS(false);

            ReloginOnPlayLogout();
        }
    }

    public static void UpdateAchievementProgress(Achievement achievement, double amount, Action<bool> callback = null)
    {
        if (IsUserAuthenticated)
        {
            // Completed achievements are not reported again, and the callback receives false.
            if (achievement.Completed)
            {
                callback.SafeInvoke(false);
                Debugger.Log(string.Format("{0} is already completed", achievement.Id));
                return;
            }

            Debugger.Log(string.Format("Adding {0} to achievement {1}", amount, achievement.Id));

            // amount is passed straight through as the progress value. The callback goes to
            // ReportProgress unwrapped, so its result comes from the platform.
            Social.Active.ReportProgress(achievement.Id, amount, callback);
        }
        else
        {
            callback.SafeInvoke(false);
            Debugger.Log("User is NOT authenticated to social game service");
        }
    }
}
