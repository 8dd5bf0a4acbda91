using Microsoft.Practices.Prism.PubSubEvents;
using DalveTro.Common.Azure;

namespace DalveTro.Common.Events.Notifications
{
    /// <summary>
    /// Carries one push notification received from the cloud.
    /// </summary>
    public class AzureNotificationEventArgs<T> where T : INotificationMessage
    {
        /// <summary>
        /// Notification is stored without a null check, which is why subscribers such as
        /// DeviceManagerService test it for null.
        /// </summary>
        public AzureNotificationEventArgs(T notification)
        {
            Notification = notification;
        }

        public T Notification { get; private set; }
    }

    /// <summary>
    /// One event per notification type, each wrapping that type, so subscribers receive the typed
    /// message without casting.
    /// </summary>
    public class NewClipboardItemNotificationEvent : PubSubEvent<AzureNotificationEventArgs<NewClipboardItemNotification>>
    {
    }

    public class UpdateClipboardItemNotificationEvent : PubSubEvent<AzureNotificationEventArgs<UpdateClipboardItemNotification>>
    {
    }

    public class RemoveClipboardItemNotificationEvent : PubSubEvent<AzureNotificationEventArgs<RemoveClipboardItemNotification>>
    {
    }

    public class ClearClipboardHistoryNotificationEvent : PubSubEvent<AzureNotificationEventArgs<ClearClipboardHistoryNotification>>
    {
    }

    public class NewPinItemNotificationEvent : PubSubEvent<AzureNotificationEventArgs<NewPinItemNotification>>
    {
    }

    public class RemovePinItemNotificationEvent : PubSubEvent<AzureNotificationEventArgs<RemovePinItemNotification>>
    {
    }

    public class NewDeviceNotificationEvent : PubSubEvent<AzureNotificationEventArgs<NewDeviceNotification>>
    {
    }

    public class RemoveDeviceNotificationEvent : PubSubEvent<AzureNotificationEventArgs<RemoveDeviceNotification>>
    {
    }
}
