namespace PirateKings.Framework.Services
{
    public interface ITournamentsManager
    {
        void BootstrapFeature();
    }
}
