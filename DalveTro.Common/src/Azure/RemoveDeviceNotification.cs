/*
 * Notification message holding a device id and a category.
 */
namespace DalveTro.Common.Azure
{
    public class RemoveDeviceNotification : INotificationMessage
    {
        public string DeviceId { get; set; }
        public NotificationCategory Category { get; set; }
    }
}
