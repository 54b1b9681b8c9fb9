public enum PopupTrigger
{
    None,
    OutOfSpins,
    OutOfSpinsBuy,
    OutOfSpinsLoadMore,
    OOSInvite,
    Menu,
    MenuInvite,
    Leaderboard,
    IslandStore,
    Island2Reached,
    Bottle,
    Chest,
    AvatarChest,
    PromoPopup,
    WorkerPirate
}
