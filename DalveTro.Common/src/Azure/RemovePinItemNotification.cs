/*
 * Notification message holding only an item id and a category.
 */
namespace DalveTro.Common.Azure
{
    public class RemovePinItemNotification : INotificationMessage
    {
        public string ItemId { get; set; }
        public NotificationCategory Category { get; set; }
    }
}
