namespace DalveTro.Modules.Services
{
    /// <summary>
    /// Shows toast notifications.
    /// </summary>
    public interface INotificationService
    {
    }
}
