/// <summary>
/// Tests whether any bit of starType is set in foundStars.
/// </summary>
public static class HiddenStarsManager
{
    public static bool DidFindHiddenStar(HiddenStarsType foundStars, HiddenStarsType starType)
    {
        return (foundStars & starType) != 0;
    }
}
