public enum InAppType
{
    Cash,
    Spins,
    SlotSpins,
    Powerup,
    SpecialBundle,
    SpecialOfferBundle
}
