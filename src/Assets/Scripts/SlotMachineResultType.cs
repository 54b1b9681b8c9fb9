public enum SlotMachineResultType
{
    None,
    Win1,
    Win2,
    Win3,
    Win4,
    Win5,
    Win6,
    Win7,
    Win8
}
