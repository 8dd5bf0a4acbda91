namespace DalveTro.Common.Types
{
    /// <summary>
    /// The state of a service that starts in the background.
    /// </summary>
    public enum ServiceStatus
    {
        Inactive,
        Loading,
        Running,
        LoadingIncomplete,
        Error
    }
}
