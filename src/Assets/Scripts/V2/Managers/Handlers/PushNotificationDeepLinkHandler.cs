/*
 * Listens for Firebase Cloud Messaging messages from construction onward and keeps the id found
 * under the notificationData entry in DeepLinkNotificationData. The same NotificationData instance
 * is kept for the handler's lifetime and only its Id is overwritten, so callers can hold a
 * reference to it.
 */
using System;
using System.Text;

using Firebase.Messaging;


namespace Assets.Scripts.Managers.Handlers
{

    public class PushNotificationDeepLinkHandler
    {

        private const string EXTRA_DATA_KEY = "notificationData";


        public class NotificationData
        {

            public string Id;

            public override string ToString()
            {

                var sb = new StringBuilder();

                sb.AppendLine("[NotificationData]");
                sb.AppendLine("Id: " + Id);

                return sb.ToString();

            }

        }

        public PushNotificationDeepLinkHandler()
        {
            // The handler is attached here, so messages arriving before construction are not seen.
            DeepLinkNotificationData = new NotificationData { Id = string.Empty };
            ExtractDeepLinkData();
        }

        public NotificationData DeepLinkNotificationData { get; private set; }

        private void ExtractDeepLinkData()
        {

            FirebaseMessaging.MessageReceived += (sender, eventArgs) =>
            {

                try
                {

                    if (eventArgs.Message.Data == null) return;

                    foreach (var keyValue in eventArgs.Message.Data)
                    {
                        // The key match ignores case, and only the first matching entry is used.
                        if (keyValue.Key.Equals(EXTRA_DATA_KEY, StringComparison.InvariantCultureIgnoreCase))
                        {
                            var data = keyValue.Value;
                            var notificationData = JsonUtil.Deserialize<NotificationData>(data);

                            // If the payload deserializes to null, this line throws and the catch
                            // logs it, leaving the previous Id.
                            DeepLinkNotificationData.Id = notificationData.Id;
                            break;
                        }
                    }

                }
                catch (Exception e)
                {
                    Debugger.Log(e.ToString(), Debugger.LogLevelType.Error);
                }

            };

        }

    }

}
