public enum NewsType
{
    Generic,
    Attack,
    Steal
}
