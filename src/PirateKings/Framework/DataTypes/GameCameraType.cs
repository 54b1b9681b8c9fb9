namespace PirateKings.Framework.DataTypes
{
    public enum GameCameraType
    {
        World,
        Gui,
        TkGui
    }
}
