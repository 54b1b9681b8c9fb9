using strange.extensions.signal.impl;

public class UpdateIncetiveRewardSignal : Signal
{
    public ChestsTriggerController.ChestPrizeType PrizeType { get; set; }
    public long Amount { get; set; }
}
