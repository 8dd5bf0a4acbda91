/*
 * Notification message holding an item id and a category.
 */
namespace DalveTro.Common.Azure
{
    public class RemoveClipboardItemNotification : INotificationMessage
    {
        public string ItemId { get; set; }
        public NotificationCategory Category { get; set; }
    }
}
