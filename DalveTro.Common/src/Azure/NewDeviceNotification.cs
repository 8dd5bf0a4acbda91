/*
 * Notification naming a device by id, name and type, with a category.
 */
namespace DalveTro.Common.Azure
{
    public class NewDeviceNotification : INotificationMessage
    {
        public string DeviceId { get; set; }
        public string DeviceName { get; set; }
        public string DeviceType { get; set; }
        public NotificationCategory Category { get; set; }
    }
}
