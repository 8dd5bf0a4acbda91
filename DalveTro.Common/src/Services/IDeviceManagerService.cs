using Microsoft.Practices.Prism.Modularity;
using DalveTro.Common.Azure;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DalveTro.Common.Services
{
    /// <summary>
    /// Service to retrieve details about devices paired with this account.
    /// </summary>
    public interface IDeviceManagerService : IModule
    {
        /// <summary>
        /// Tries to find the device name associated with the given device ID.
        /// </summary>
        /// <param name="deviceId">The device ID.</param>
        /// <returns></returns>
        string GetDeviceNameById(string deviceId);

        /// <summary>
        /// Gets a collection of paired devices, by reaching out over the web API.
        /// </summary>
        /// <returns></returns>
        Task<List<RegisteredDevice>> GetRegisteredDevices();

        /// <summary>
        /// Renames the device.
        /// </summary>
        /// <param name="newName">The new name.</param>
        /// <returns></returns>
        Task<bool> RenameDevice(string newName);
    }
}
