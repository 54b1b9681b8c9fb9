public enum RewardedVideoPlacementType
{
    MainscreenRV,
    BottleRV,
    DailyBonusRV,
    OutOfSpinsRV,
    StealRV,
    DoubleHitPowerupRV,
    FakeRV
}
