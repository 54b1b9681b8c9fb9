public enum PremiumStoreSaleType
{
    None,
    Cash,
    Spins,
    CashSpins
}
