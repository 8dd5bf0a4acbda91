namespace DalveTro.Common.Azure
{
    /// <summary>
    /// A notification message carrying a category.
    /// </summary>
    public interface INotificationMessage
    {
        /// <summary>
        /// Gets or sets the notification category.
        /// </summary>
        NotificationCategory Category { get; set; }
    }
}
