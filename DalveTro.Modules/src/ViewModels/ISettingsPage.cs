namespace DalveTro.Modules.ViewModels
{
    /// <summary>
    /// A tab of the settings view; its name is the tab's header.
    /// </summary>
    public interface ISettingsPage
    {
        string DisplayName { get; }
    }
}
