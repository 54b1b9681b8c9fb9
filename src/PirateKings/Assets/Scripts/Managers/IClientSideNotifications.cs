namespace PirateKings.Assets.Scripts.Managers
{
    public interface IClientSideNotifications
    {
        bool IsEnabled { get; set; }

        void RecalculateLocalNotifications();

        void ClearNotifications();
    }
}
