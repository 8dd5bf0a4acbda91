/*
 * Notification carrying an item id and a category.
 */
namespace DalveTro.Common.Azure
{
    public class NewPinItemNotification : INotificationMessage
    {
        public string ItemId { get; set; }
        public NotificationCategory Category { get; set; }
    }
}
