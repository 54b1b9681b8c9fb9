public enum WheelEconomyType
{
    Cash,
    Attack,
    Steal,
    Shield,
    Spins,
    Golden,
    CashShield
}
