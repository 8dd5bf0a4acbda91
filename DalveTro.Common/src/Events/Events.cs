using Microsoft.Practices.Prism.PubSubEvents;
using DalveTro.Common.Types;

namespace DalveTro.Common.Events
{
    /// <summary>
    /// Asks for a toast notification.
    /// </summary>
    public class NotificationEvent : PubSubEvent<NotificationEventData>
    {
    }

    /// <summary>
    /// Published with the registered hot key that was pressed.
    /// </summary>
    public class HotKeyPressedEvent : PubSubEvent<HotKey>
    {
    }
}

namespace DalveTro.Common.Events.Network
{
    /// <summary>
    /// Published with true when the network comes back, false when it goes.
    /// </summary>
    public class NetworkAvailabilityChangedEvent : PubSubEvent<bool>
    {
    }
}

namespace DalveTro.Common.Events.UI
{
    /// <summary>
    /// Asks the shell to show the window that was shown last.
    /// </summary>
    public class LaunchLastShownWindowEvent : PubSubEvent<object>
    {
    }

    /// <summary>
    /// Asks the shell to leave mini mode for the main window.
    /// </summary>
    public class LaunchMiniModePopoutWindowEvent : PubSubEvent<object>
    {
    }
}
