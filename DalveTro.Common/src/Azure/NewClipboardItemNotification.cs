/*
 * Notification about a new clipboard item: its ids, content type, whether to show it, a message
 * and a category.
 */
using DalveTro.Common.Types;

namespace DalveTro.Common.Azure
{
    public class NewClipboardItemNotification : INotificationMessage
    {
        public string ItemId { get; set; }
        public string ContentId { get; set; }
        public DalveTroContentType ContentType { get; set; }
        public bool ShowNotification { get; set;}
        public string Message { get; set; }
        public NotificationCategory Category { get; set; }
    }
}
