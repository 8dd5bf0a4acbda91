using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.PubSubEvents;
using Unity;
using DalveTro.Common.Azure;
using DalveTro.Common.Events.Account;
using DalveTro.Common.Events.Notifications;
using DalveTro.Common.Util;

namespace DalveTro.Common.Services
{
    public class DeviceManagerService : IDeviceManagerService, IModule
    {

        private readonly Dictionary<string, RegisteredDevice> _registeredDevices = new Dictionary<string, RegisteredDevice>();

        [Dependency]
        public IEventAggregator EventAggregator { get; set; }
        [Dependency]
        public IAccountManagerService AccountManagerService { get; set; }
        [Dependency]
        public IUnityContainer UnityContainer { get; set; }

        /// <summary>
        /// async void means callers cannot await startup; the service is already registered and
        /// subscriptions are made only after the optional device refresh and login check finish.
        /// </summary>
        public async void Initialize()
        {
            UnityContainer.RegisterInstance<IDeviceManagerService>(this);

            if (AccountManagerService.AccountExists)
            {
                // Loads the device list right away when an account already exists, since no
                // AccountAvailableEvent may arrive for it later.
                OnAccountAvailableEvent(null);
                await UpdateLogin();
            }

            // Subscriptions are registered after the startup refresh, so notifications raised
            // during that await are not received by this service.
            EventAggregator.GetEvent<NewDeviceNotificationEvent>().Subscribe(OnNewDeviceNotificationEvent, ThreadOption.BackgroundThread, true);
            EventAggregator.GetEvent<RemoveDeviceNotificationEvent>().Subscribe(OnRemoveDeviceNotificationEvent, ThreadOption.BackgroundThread, true);
            EventAggregator.GetEvent<AccountAvailableEvent>().Subscribe(OnAccountAvailableEvent, ThreadOption.BackgroundThread, true);
            EventAggregator.GetEvent<AccountRemovedEvent>().Subscribe(OnAccountRemovedEvent, ThreadOption.BackgroundThread, true);

        }

        public string GetDeviceNameById(string deviceId)
        {
            // Returns null for an unknown id instead of throwing; callers must handle a missing
            // name.
            lock (_registeredDevices)
            {
                return !_registeredDevices.ContainsKey(deviceId) ? null : _registeredDevices[deviceId].DeviceName;
            }
        }

        public async Task<List<RegisteredDevice>> GetRegisteredDevices()
        {
            // The cloud is queried only while the dictionary is empty; once filled, the list
            // changes only through notifications or an account removal. Every use of the dictionary
            // holds its lock, since notifications change it on background threads.
            if (_registeredDevices.Count <= 0)
            {
                var devices = await DalveTroCloudApp.Device.GetRegisteredDevices();
                if (devices != null)
                {
                    lock (_registeredDevices)
                    {
                        foreach (var device in devices)
                        {
                            // Indexer assignment keeps the last entry when the cloud returns a device
                            // id twice.
                            _registeredDevices[device.DeviceId] = device;
                        }
                    }
                }
            }
            lock (_registeredDevices)
            {
                return _registeredDevices.Values.ToList();
            }
        }

        public async Task<bool> RenameDevice(string newName)
        {
            // An unchanged name (ordinal, case-sensitive) returns false without publishing or
            // calling the cloud.
            if (newName.Equals(Properties.Settings.Default.DeviceName, StringComparison.InvariantCulture))
            {
                return false;
            }

            // The rename event is published before the cloud call, so listeners see the new name
            // even if the cloud rename then fails.
            EventAggregator.GetEvent<LocalDeviceRenamedEvent>().Publish(newName);

            var rename = await DalveTroCloudApp.Device.RenameDevice(newName);
            if (!rename)
            {
                return false;
            }

            // The local entry is renamed only when the list is loaded and holds it.
            lock (_registeredDevices)
            {
                RegisteredDevice device;
                if (_registeredDevices.TryGetValue(Properties.Settings.Default.DeviceId, out device))
                {
                    device.DeviceName = newName;
                }
            }
            return true;
        }

        /// <summary>
        /// A the user moves devices, this checks it the device has been renamed
        /// For example, let's say the user is working on his desktop at work, and has the "My PC (Work)"
        /// it he moves to his home, but doesn't turn on his PC, DalveTro on his mobile will send the clip to 
        /// "My PC (Work)" which will exist in the cloud. This way, if the user turns on his PC at some point and
        /// whats to continue to view the clips, it will rename itself to "My PC (Home)"
        /// </summary>
        private async Task<bool> UpdateLogin()
        {
            var login = SystemUtils.GetLogin();
            // A login matching the stored one means the device has not moved, so no rename request
            // is sent.
            if (login.Equals(Properties.Settings.Default.DeviceLogin, StringComparison.InvariantCulture))
            {
                return false;
            }

            // Re-sends the current stored name rather than a new one; the stored login is not
            // updated here.
            var response = await DalveTroCloudApp.Device.RenameDevice(Properties.Settings.Default.DeviceName);
            return response;
        }

        private void OnNewDeviceNotificationEvent(AzureNotificationEventArgs<NewDeviceNotification> args)
        {
            // Notifications without a device id are ignored so no entry is keyed by null or an
            // empty string.
            if (args.Notification == null || string.IsNullOrEmpty(args.Notification.DeviceId)) { return; }

            // Overwrites any existing entry with the same id, so a repeated notification updates
            // the name and type.
            lock (_registeredDevices)
            {
                _registeredDevices[args.Notification.DeviceId] = new RegisteredDevice
                {
                    DeviceId = args.Notification.DeviceId,
                    DeviceName = args.Notification.DeviceName,
                    DeviceType = args.Notification.DeviceType
                };
            }

            EventAggregator.GetEvent<DeviceListUpdatedEvent>().Publish(null);
        }

        private void OnRemoveDeviceNotificationEvent(AzureNotificationEventArgs<RemoveDeviceNotification> args)
        {
            if (args.Notification == null || string.IsNullOrEmpty(args.Notification.DeviceId)) { return; }

            lock (_registeredDevices)
            {
                _registeredDevices.Remove(args.Notification.DeviceId);
            }

            EventAggregator.GetEvent<DeviceListUpdatedEvent>().Publish(null);
        }

        private async void OnAccountAvailableEvent(object obj)
        {
            await GetRegisteredDevices();

            // DeviceNamesAvailableEvent is published only when at least one device is known.
            if (_registeredDevices.Count > 0)
            {
                EventAggregator.GetEvent<DeviceNamesAvailableEvent>().Publish(null);
            }
        }

        private void OnAccountRemovedEvent(object obj)
        {
            // Clearing empties the list, so the next GetRegisteredDevices call fetches again from
            // the cloud.
            lock (_registeredDevices)
            {
                _registeredDevices.Clear();
            }
        }

    }
}
