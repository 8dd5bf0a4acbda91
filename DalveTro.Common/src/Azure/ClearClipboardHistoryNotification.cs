/*
 * Notification message that carries only its category, with no item id.
 */
namespace DalveTro.Common.Azure
{
    public class ClearClipboardHistoryNotification : INotificationMessage
    {
        public NotificationCategory Category { get; set; }
    }
}
