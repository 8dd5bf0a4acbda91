/*
 * Turns a device type string into a localized display label by looking it up in a table whose keys
 * come from application settings and whose values are resource strings. Null, blank or unmatched
 * strings get the unknown-device label, and matching is case-sensitive.
 */
using DalveTro.Common.Properties;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace DalveTro.Modules.Converters
{
    using DalveTro.Resources.Properties;

    public class DeviceTypeLabelConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var typeString = value as string;
            return (!string.IsNullOrWhiteSpace(typeString) && _deviceTypeDisplayNameMap.ContainsKey(typeString)) ?
                _deviceTypeDisplayNameMap[typeString] : Resources.UnknownDeviceTypeForUI;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Built for each converter instance when it is created. The collection initializer adds
        /// each pair in turn, so two settings holding the same string, or a null one, make
        /// construction throw.
        /// </summary>
        private readonly Dictionary<string, string> _deviceTypeDisplayNameMap = new Dictionary<string, string>
        {
            { Settings.Default.DeviceType,        Resources.DeviceTypeForUI },
            { Settings.Default.WPDeviceType,      Resources.WPDeviceTypeForUI },
            { Settings.Default.AndroidDeviceType, Resources.AndroidDeviceTypeForUI },
            { Settings.Default.iOSDeviceType,     Resources.iOSDeviceTypeForUI },
            { Settings.Default.MacOSDeviceType,   Resources.MacOSDeviceTypeForUI },
            { Settings.Default.DefaultDeviceType, Resources.UnknownDeviceTypeForUI }
        };
    }
}
