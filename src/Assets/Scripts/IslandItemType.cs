public enum IslandItemType
{
    Building,
    Animals,
    Ships,
    Nature,
    Artifacts
}
