namespace PirateKings
{
    public enum ShareMyCodeButtonType
    {
        Share
    }
}
