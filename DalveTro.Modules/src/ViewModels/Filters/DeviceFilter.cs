/*
 * Filters clipboard items by the name of the device they came from and keeps the list of device
 * names a user can pick from. The constructor first fills its injected properties, then loads the
 * name list, then subscribes so every DeviceListUpdatedEvent reloads it. The list holds the
 * registered devices' names, de-duplicated and with empty ones dropped, headed by the all-devices
 * entry. DisplayName holds the current choice, and the all-devices label counts as the default.
 */
using System;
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
using DalveTro.Common.Types.ClipboardTypes;
using Color = System.Windows.Media.Color;
using Application = System.Windows.Application;

namespace DalveTro.Modules.ViewModels.Filters
{
    public class DeviceFilter : BindableBase, IDataItemFilter
    {
        [Dependency]
        public IDeviceManagerService DeviceManagerService { get; set; }

        [Dependency]
        public IEventAggregator EventAggregator { get; set; }

        private string _current = Resources.Properties.Resources.AllDevices;
        private readonly string _default = Resources.Properties.Resources.AllDevices;

        public DeviceFilter(IUnityContainer unityContainer)
        {
            // BuildUp has to run first because RefreshDeviceList and the Subscribe call both use
            // property-injected services, which are still null until this line.
            unityContainer.BuildUp(this);
            RefreshDeviceList();
            // With keepSubscriberReferenceAlive set to true the aggregator holds this filter
            // strongly, and each update is handled on a background thread.
            EventAggregator.GetEvent<DeviceListUpdatedEvent>()
            .Subscribe(RefreshDeviceList, ThreadOption.BackgroundThread, true);
        }

        public DelegateCommand Expanded
        {
            get { return null; }
        }

        /// <summary>
        /// The unused parameter lets this method serve as the event's Action&lt;object&gt; handler,
        /// and async void makes each call fire-and-forget.
        /// </summary>
        private async void RefreshDeviceList(object obj = null)
        {
            var names = await GetDeviceNames();
            // The "all devices" entry is put first, ahead of the de-duplicated device names, before
            // the list is published.
            names.Insert(0, Resources.Properties.Resources.AllDevices);
            SubfilterNames = names;
            OnPropertyChanged("SubfilterNames");
        }

        public string DisplayName
        {
            get { return _current; }
            set
            {
                _current = value;
                OnPropertyChanged("DisplayName");
            }
        }

        public List<string> SubfilterNames { get; private set; }

        public bool IsDefault
        {
            // This uses an ordinal, case-sensitive comparison against the all-devices label.
            get { return DisplayName.Equals(_default); }
        }

        public void ResetToDefault()
        {
            DisplayName = _default;
        }

        public bool FilterDataItem(ClipboardDataItem dataItem, string subFilter = null)
        {
            // A null sub-filter or the exact all-devices label passes every item; any other value
            // is compared to the item's device name ignoring case, so "laptop" matches "Laptop".
            return subFilter == null || subFilter.Equals(Resources.Properties.Resources.AllDevices) ||
                    subFilter.Equals(dataItem.DeviceName, StringComparison.InvariantCultureIgnoreCase);
        }

        private async Task<List<string>> GetDeviceNames()
        {
            var devices = await DeviceManagerService.GetRegisteredDevices();

            // Distinct is case-sensitive and runs before empties are removed, so ["A", "", "A",
            // null, "B"] becomes ["A", "B"], while "Phone" and "phone" both stay.
            return devices.ConvertAll(device => device.DeviceName)
                            .Distinct()
                            .Where(name => !string.IsNullOrEmpty(name))
                            .ToList();
        }

        public System.Windows.Media.Color DisplayColor
        {
            get
            {
                // The color is looked up in application resources on every get rather than cached.
                return (Color) Application.Current.Resources["MediumGrayColor"];
            }
        }

        public System.Windows.Media.Color HoverDisplayColor
        {
            get
            {
                return (Color)Application.Current.Resources["DarkMediumGrayColor"];
            }
        }
    }
}
