namespace PirateKings.Framework.DataTypes
{
    public enum PopupNamesType
    {
        None,
        WatchVideo,
        NoFreeChestVideo,
        Promo,
        TriggeredPromotion,
        Tournament,
        TutorialEnd,
        AutoSpinTutorial,
        NewWheelBetMultiplier,
        InviteMaties,
        InsertFriendCode,
        RemoveFriend,
        SendFourthShield,
        Credits,
        ExitApplication,
        FacebookDisconnect
    }
}
