/*
 * Settings page that lists the account's registered devices other than this machine and offers
 * rename and unpair actions. The list is fetched once at construction on a thread-pool task and
 * again on every DeviceListUpdatedEvent. Each fetch replaces RegisteredDevices, whose setter also
 * refreshes the derived count label. Renaming uses two flags: IsRenamingDevice marks edit mode and
 * ErrorRenamingDevice is set when the service refuses, and both a successful rename and a cancel
 * clear both flags.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using Unity;
using DalveTro.Common.Azure;
using DalveTro.Common.Events.Account;
using DalveTro.Common.Services;
using DalveTro.Modules.Services;
using Settings = DalveTro.Common.Properties.Settings;

namespace DalveTro.Modules.ViewModels
{
    public class MyDevicesSettingsViewModel : BindableBase, ISettingsPage
    {
        private bool _isRenamingDevice;
        private bool _errorRenamingDevice;

        private List<RegisteredDevice> _exclusiveDevices;

        #region IoC
        [Dependency]
        public IAccountManagerService AccountManager { get; set; }

        [Dependency]
        public IDynamicViewService DynamicViewService { get; set; }
        #endregion

        #region Commands

        public DelegateCommand<string> RenameDeviceCommand { get; private set; }

        public DelegateCommand CancelRenameDeviceCommand { get; private set; }

        public DelegateCommand UnpairDeviceCommand { get; private set; }

        #endregion

        private readonly IEventAggregator _eventAggregator;
        private IDeviceManagerService _deviceManager;

        public string DisplayName
        {
            get { return Resources.Properties.Resources.MyDevicesSettingsTitle; }
        }

        public bool ErrorRenamingDevice
        {
            get { return _errorRenamingDevice; }
            set { SetProperty(ref _errorRenamingDevice, value); }
        }

        /// <summary>
        /// The setter raises a change for NumberOfDevicesLabel as well because that label is
        /// computed from this list's count.
        /// </summary>
        public List<RegisteredDevice> RegisteredDevices
        {
            get { return _exclusiveDevices; }
            private set
            {
                _exclusiveDevices = value;
                OnPropertyChanged("RegisteredDevices");
                OnPropertyChanged("NumberOfDevicesLabel");
            }
        }

        public bool IsRenamingDevice
        {
            get { return _isRenamingDevice; }
            set { SetProperty(ref _isRenamingDevice, value); }
        }

        public string NumberOfDevicesLabel
        {
            get
            {
                // A null list counts as zero: null or 0 uses the plural format with 0, 1 uses the
                // singular format, and 3 uses the plural format with 3.
                var number = 0;
                if (RegisteredDevices != null)
                {
                    number = RegisteredDevices.Count;
                }
                return string.Format(number == 1 ? Resources.Properties.Resources.PairedSingleDevice : Resources.Properties.Resources.PairedMultipleDevices, number);
            }
        }

        public MyDevicesSettingsViewModel(IEventAggregator eventAggregator, IDeviceManagerService deviceManager)
        {
            RenameDeviceCommand = new DelegateCommand<string>(RenameDeviceCommand_OnExecuted);
            CancelRenameDeviceCommand = new DelegateCommand(CancelRenameDeviceCommand_OnExecuted);
            UnpairDeviceCommand = new DelegateCommand(UnpairDeviceCommand_OnExecuted);

            _deviceManager = deviceManager;
            _eventAggregator = eventAggregator;
            // With keepSubscriberReferenceAlive set to false the subscription is weak, so the
            // aggregator does not keep this view model alive.
            eventAggregator.GetEvent<DeviceListUpdatedEvent>()
            .Subscribe(GetExclusiveRegisteredDevices, ThreadOption.BackgroundThread, false);

            // Because the handler is async void, this task finishes at its first await, not when
            // the list has been set.
            Task.Factory.StartNew(() =>
            {
                GetExclusiveRegisteredDevices();
            });
        }

        /// <summary>
        /// Devices whose DeviceId equals this installation's Settings.Default.DeviceId are dropped,
        /// so three registered devices including this one give a list of two.
        /// </summary>
        private async void GetExclusiveRegisteredDevices(object obj = null)
        {
            var devices = await _deviceManager.GetRegisteredDevices();
            RegisteredDevices = devices
                .Where(o => o.DeviceId != Settings.Default.DeviceId)
                .ToList();
        }

        private void UnpairDeviceCommand_OnExecuted()
        {
            // The account manager call runs before AccountRemovedEvent is published, so
            // subscribers react only after it returns.
            AccountManager.UnpairFromAccount();

            _eventAggregator.GetEvent<AccountRemovedEvent>().Publish(null);
        }

        private void CancelRenameDeviceCommand_OnExecuted()
        {
            IsRenamingDevice = false;
            ErrorRenamingDevice = false;
        }

        private async void RenameDeviceCommand_OnExecuted(string newName)
        {
            // The command parameter carries the new name, and the service's boolean result decides
            // which flags change.
            var renamed = await _deviceManager.RenameDevice(newName);
            if (renamed)
            {
                IsRenamingDevice = false;
                ErrorRenamingDevice = false;
            }
            else
            {
                // IsRenamingDevice stays true here, so the user remains in edit mode and can retry
                // or cancel.
                ErrorRenamingDevice = true;
            }
        }
    }
}
