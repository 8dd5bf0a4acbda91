using Microsoft.Practices.Prism.PubSubEvents;

namespace DalveTro.Common.Events.Account
{
    /// <summary>
    /// Published once this device holds an account token (created or paired).
    /// </summary>
    public class AccountAvailableEvent : PubSubEvent<object>
    {
    }

    /// <summary>
    /// Published when this device has left its account.
    /// </summary>
    public class AccountRemovedEvent : PubSubEvent<object>
    {
    }

    /// <summary>
    /// Published when the list of the account's devices has been refreshed.
    /// </summary>
    public class DeviceListUpdatedEvent : PubSubEvent<object>
    {
    }

    /// <summary>
    /// Published when the names of the account's devices are known.
    /// </summary>
    public class DeviceNamesAvailableEvent : PubSubEvent<object>
    {
    }

    /// <summary>
    /// Published with the new name when this device is renamed.
    /// </summary>
    public class LocalDeviceRenamedEvent : PubSubEvent<string>
    {
    }
}
