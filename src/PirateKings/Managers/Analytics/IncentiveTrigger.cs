namespace PirateKings.Managers.Analytics
{
    public enum IncentiveTrigger
    {
        SlotMachine,
        WheelScreen,
        OutOfSpins,
        Steal,
        Attack,
        PromoPopup,
        Menu
    }
}
