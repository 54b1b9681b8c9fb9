namespace PirateKings.Framework.DataTypes
{
    public enum PopupExistsBehaviour
    {
        DontShowNew,
        DontShow
    }
}
