namespace PirateKings.Framework.DataTypes
{
    public enum PopupNamesType
    {
        None,
        WatchVideo,
        NoFreeChestVideo,
        FreeChest,
        Statistics,
        PowerupStore,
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
