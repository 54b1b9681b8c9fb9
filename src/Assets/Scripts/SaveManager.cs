using System;
using System.Globalization;
using MideRel.SaveManger;
using PirateKings.Managers.Friends;

public static class SaveManager
{
    #region Nested Types

    public enum SavedLoginType
    {
        Regular,
        GameCenter
    }

    #endregion

    #region Private Static Fields

    private const string SECRET_KEYS_SEPARATOR = ",";

    #endregion

    #region Public Static Properties

    public static bool IsConnectedToFacebook
    {
        get { return LoadBool("IsConnectedToFacebook", false); }
        set { JellySaveManager.SaveBool("IsConnectedToFacebook", value); }
    }

    public static bool IsConnectedRegular
    {
        get { return LoadBool("IsConnectedRegular", false); }
        set { JellySaveManager.SaveBool("IsConnectedRegular", value); }
    }

    public static bool IsConnectedToGameCenter
    {
        get { return LoadBool("IsConnectedToGameCenter", false); }
        set { JellySaveManager.SaveBool("IsConnectedToGameCenter", value); }
    }

    public static bool HasFBError
    {
        get { return LoadBool("HasFBError", false); }
        set { JellySaveManager.SaveBool("HasFBError", value); }
    }

    public static string RegularUserName
    {
        get { return JellySaveManager.Load("RegularUserName", string.Empty); }
        set { SaveOrDelete("RegularUserName", value); }
    }

    public static string RegularSecretKey
    {
        get { return JellySaveManager.Load("RegularSecretKey", string.Empty); }
        set { SaveOrDelete("RegularSecretKey", value); }
    }

    public static string LastPlayerName
    {
        get { return JellySaveManager.Load("LastPlayerName", (string)null); }
        set { SaveOrDelete("LastPlayerName", value); }
    }

    public static string LastPlayerCKID
    {
        get { return JellySaveManager.Load("LastPlayerCKID", (string)null); }
        set { SaveOrDelete("LastPlayerCKID", value); }
    }

    public static string AllSecretKeys
    {
        get { return JellySaveManager.Load("AllSecretKeys", string.Empty); }
    }

    public static SavedLoginType HighestLoginSaved
    {
        get { return (SavedLoginType)JellySaveManager.Load("HighestLoginSaved", (int)SavedLoginType.Regular); }
    }

    public static int HighestLoginRank
    {
        get { return JellySaveManager.Load("HighestLoginRank", -1); }
    }

    public static string HighestLoginUserName
    {
        get { return JellySaveManager.Load("HighestLoginUserName", string.Empty); }
    }

    public static string SavedLanguage
    {
        get { return JellySaveManager.Load("SavedLanguage", string.Empty); }
        set { SaveOrDelete("SavedLanguage", value); }
    }

    public static bool FirstTimePreloginLanguage
    {
        get { return LoadBool("FirstTimePreloginLanguage", true); }
        set { JellySaveManager.SaveBool("FirstTimePreloginLanguage", value); }
    }

    public static bool FirstTimeServerLanguage
    {
        get { return LoadBool("FirstTimeServerLanguage", true); }
        set { JellySaveManager.SaveBool("FirstTimeServerLanguage", value); }
    }

    public static bool AreClientSideNotificationsEnabled
    {
        get { return LoadBool("AreClientSideNotificationsEnabled", true); }
        set { JellySaveManager.SaveBool("AreClientSideNotificationsEnabled", value, true); }
    }

    public static string CloudAnalyticsEventNameToCrash
    {
        get { return JellySaveManager.Load("CloudAnalyticsEventNameToCrash", string.Empty); }
        set { SaveOrDelete("CloudAnalyticsEventNameToCrash", value); }
    }

    public static bool IsTestCloudAnalyticsEventCrash
    {
        get { return !string.IsNullOrEmpty(CloudAnalyticsEventNameToCrash); }
    }

    public static FriendsCollection FriendsCollection
    {
        get { return JellySaveManager.Load<FriendsCollection>("FriendsCollection", null); }
        set { JellySaveManager.SaveObject("FriendsCollection", value); }
    }

    public static string[] InvitedFriends
    {
        get { return JellySaveManager.Load("InvitedFriends", new string[0]); }
        set { JellySaveManager.SaveObject("InvitedFriends", value); }
    }

    public static int LastBetMultiplier
    {
        get { return JellySaveManager.Load("LastBetMultiplier", 1); }
        set { JellySaveManager.SaveInt("LastBetMultiplier", value); }
    }

    public static int LastSlotMachineTokenCount
    {
        get { return JellySaveManager.Load("LastSlotMachineTokenCount", 0); }
        set { JellySaveManager.SaveInt("LastSlotMachineTokenCount", value); }
    }

    public static bool LastSlotMachineFreeCoin
    {
        get { return LoadBool("LastSlotMachineFreeCoin", false); }
        set { JellySaveManager.SaveBool("LastSlotMachineFreeCoin", value); }
    }

    public static int SavedCompletedIslandsLockLevel
    {
        get { return JellySaveManager.Load("SavedCompletedIslandsLockLevel", -1); }
        set { JellySaveManager.SaveInt("SavedCompletedIslandsLockLevel", value); }
    }

    public static bool SawLockedIslandsNotification
    {
        get { return LoadBool("SawLockedIslandsNotification", false); }
        set { JellySaveManager.SaveBool("SawLockedIslandsNotification", value); }
    }

    #endregion

    #region Public Static Methods

    public static void SaveFacebookLoginState()
    {
        JellySaveManager.CommitSaves();
    }

    public static void SavePlayerPrefs()
    {
        AudioManager audioManager = JellySingletonHolder<AudioManager, AudioManager>.Instance;
        JellySaveManager.SaveFloat("AudioVolume", audioManager.AudioVolume);
        JellySaveManager.SaveFloat("MusicVolume", audioManager.MusicVolume, true);
    }

    public static void LoadPlayerPrefs()
    {
        JellySingletonHolder<AudioManager, AudioManager>.Instance.SetVolumes(
            JellySaveManager.Load("AudioVolume", float.NaN), JellySaveManager.Load("MusicVolume", float.NaN));
    }

    public static void AddSecretKeyToLog(string secretKey)
    {
        string allKeys = AllSecretKeys;
        if (string.IsNullOrEmpty(secretKey) || Array.IndexOf(allKeys.Split(SECRET_KEYS_SEPARATOR[0]), secretKey) >= 0)
        {
            return;
        }

        JellySaveManager.SaveString("AllSecretKeys", allKeys.Length == 0 ? secretKey : allKeys + SECRET_KEYS_SEPARATOR + secretKey, true);
    }

    public static void StorePlayerImage(Player player)
    {
        JellySaveManager.SaveObject("PlayerImage", player);
    }

    public static Player LoadPlayerImage()
    {
        return JellySaveManager.Load<Player>("PlayerImage", null);
    }

    public static void StorePlayerIslandImage(PlayerIsland island)
    {
        JellySaveManager.SaveObject("PlayerIslandImage", island);
    }

    public static PlayerIsland LoadPlayerIslandImage()
    {
        return JellySaveManager.Load<PlayerIsland>("PlayerIslandImage", null);
    }

    public static void SetLastReadNewsDateTime()
    {
        JellySaveManager.SaveString("LastReadNews", DateTime.Now.ToString("o", CultureInfo.InvariantCulture));
    }

    public static DateTime GetLastReadNews()
    {
        DateTime lastRead;
        return DateTime.TryParse(JellySaveManager.Load("LastReadNews", string.Empty), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out lastRead)
            ? lastRead
            : DateTime.MinValue;
    }

    public static bool WasAskedForPublishPermissions(string userId)
    {
        return JellySaveManager.Load("AskedPublishPermissions" + userId, -1) >= 0;
    }

    public static bool DidUserGivePublishPermissions(string userId)
    {
        return JellySaveManager.Load("AskedPublishPermissions" + userId, -1) == 1;
    }

    public static void SaveWasAskedForPublishPermissions(string userId, bool didGivePermissions)
    {
        JellySaveManager.SaveBool("AskedPublishPermissions" + userId, didGivePermissions, true);
    }

    public static void ResetWasAskedForPublishPermissions(string userId)
    {
        JellySaveManager.DeleteKey("AskedPublishPermissions" + userId, true);
    }

    public static bool IsUsingPGS()
    {
        return LoadBool("IsUsingPGS", false);
    }

    public static void SetUsingPGS(bool isUsingPgs)
    {
        JellySaveManager.SaveBool("IsUsingPGS", isUsingPgs, true);
    }

    public static bool GetFourthShieldActiveUserCtrl()
    {
        return LoadBool("FourthShieldActiveUserCtrl", true);
    }

    public static void SetFourthShieldActiveUserCtrl(bool isActive)
    {
        JellySaveManager.SaveBool("FourthShieldActiveUserCtrl", isActive);
    }

    public static bool GetAutoSpinActiveUserCtrl(string userSecretKey)
    {
        return LoadBool("AutoSpinActiveUserCtrl" + userSecretKey, true);
    }

    public static void SetAutoSpinActiveUserCtrl(string userSecretKey, bool isActive)
    {
        JellySaveManager.SaveBool("AutoSpinActiveUserCtrl" + userSecretKey, isActive);
    }

    public static bool GetShowAutoSpinTutorialPopup(string userSecretKey)
    {
        return LoadBool("ShowAutoSpinTutorialPopup" + userSecretKey, false);
    }

    public static void SetShowAutoSpinTutorialPopup(string userSecretKey, bool hasShown)
    {
        JellySaveManager.SaveBool("ShowAutoSpinTutorialPopup" + userSecretKey, hasShown);
    }

    public static bool GetHasShownTournamentPopup(string userSecretKey, string tournamentId)
    {
        return LoadBool("HasShownTournamentPopup" + userSecretKey + tournamentId, false);
    }

    public static void SetHasShownTournamentPopup(string userSecretKey, string tournamentId)
    {
        JellySaveManager.SaveBool("HasShownTournamentPopup" + userSecretKey + tournamentId, true);
    }

    public static void SetIsEnterNameTutorialDone(string userSecretKey, bool isDone)
    {
        JellySaveManager.SaveBool("IsEnterNameTutorialDone" + userSecretKey, isDone);
    }

    #endregion

    #region Private Static Methods

    private static bool LoadBool(string key, bool defaultValue)
    {
        return JellySaveManager.Load(key, defaultValue ? 1 : 0) != 0;
    }

    private static void SaveOrDelete(string key, string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            JellySaveManager.DeleteKey(key);
            return;
        }

        JellySaveManager.SaveString(key, value);
    }

    #endregion
}
