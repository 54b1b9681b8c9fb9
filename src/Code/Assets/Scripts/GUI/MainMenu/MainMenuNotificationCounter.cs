/*
 * Keeps a notification badge's number and visibility in step. Setting the count rewrites the label
 * and shows the badge only while the count is above zero.
 */
using System.Globalization;
using PirateKings.GUI.MainMenu;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.GUI.MainMenu
{
    public class MainMenuNotificationCounter : MonoBehaviour
    {
        public Text _counterText;

        public int NotificationsCount
        {
            get { return _notificationsCount; }
            private set
            {
                _notificationsCount = value;
                // The invariant culture makes the digits look the same whatever the device's
                // culture is.
                _counterText.text = _notificationsCount.ToString(CultureInfo.InvariantCulture);
            }
        }

        private int _notificationsCount;

        public void SetNotificationsCount(int notificationsCount)
        {
            NotificationsCount = notificationsCount;
            // A count of zero or less hides the whole object, including the label.
            gameObject.SetActive(notificationsCount > 0);
        }
    }
}
