/*
 * Binds two settings toggles. The attack and steal toggle starts from the login response's push
 * flag and, when changed, asks the server to set push notifications. The general toggle starts
 * from and writes to the client-side notifications setting. Both toggles send analytics with the
 * inverted value, because analytics records whether notifications are disabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.GUI.MainMenu
{
    public class NotificationsGuiController : MonoBehaviour
    {
        [SerializeField] private Toggle _attackStealNotificationsToggle;
        [SerializeField] private Toggle _generalNotificationsToggle;

        void Start()
        {
            bool shouldReceiveNotifications = LoginResponseContainer.LoginResponse.IsPushEnabled;
            _attackStealNotificationsToggle.isOn = shouldReceiveNotifications;

            bool shouldReceiveGeneralNotifications = MideRel.JellyServiceLocator.ClientSideNotifications.IsEnabled;
            _generalNotificationsToggle.isOn = shouldReceiveGeneralNotifications;
        }

        public void OnAttackStealToggle(bool isOn)
        {
            // Analytics stores a disabled flag, so switching the toggle on sends false.
            AnalyticsManager.UpdateNotificationPrefs(AnalyticsManager.PlayerData.NotificationsAttackStealDisabled, !isOn);
            var client = MideRel.JellyServiceLocator.CkmClient;
            client.SetPushNotifications(isOn);
        }

        public void OnGeneralNotificationsToggle(bool isOn)
        {
            MideRel.JellyServiceLocator.ClientSideNotifications.IsEnabled = isOn;
            AnalyticsManager.UpdateNotificationPrefs(AnalyticsManager.PlayerData.NotificationsGeneralDisabled, !isOn);
        }

    }
}
