namespace PirateKings.Assets.Scripts.Managers.Analytics
{
    public enum ShieldActionType
    {
        ShieldSent,
        Redirect,
        Timeout
    }
}
