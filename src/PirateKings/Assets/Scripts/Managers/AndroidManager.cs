namespace PirateKings.Assets.Scripts.Managers
{
    public class AndroidManager
    {
    }
}
