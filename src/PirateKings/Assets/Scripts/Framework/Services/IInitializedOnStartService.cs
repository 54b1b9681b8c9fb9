namespace PirateKings.Assets.Scripts.Framework.Services
{
    public interface IInitializedOnStartService
    {
        void InitializeOnStart();
    }
}
