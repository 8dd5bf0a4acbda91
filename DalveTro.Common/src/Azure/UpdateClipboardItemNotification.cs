/*
 * Notification message with just an item id and a category.
 */
namespace DalveTro.Common.Azure
{
    public class UpdateClipboardItemNotification : INotificationMessage
    {
        public string ItemId { get; set; }
        public NotificationCategory Category { get; set; }
    }
}
