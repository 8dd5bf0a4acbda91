/*
 * Binds notification checkboxes two-way to the DisabledNotifications bitmask setting, with the
 * parameter giving the NotificationType flag; a checked box means the flag is clear.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using DalveTro.Common.Types;

namespace DalveTro.Modules.Converters
{
    class NotificationTypeToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var expectedNotificationType = (NotificationType)parameter;
	        var actual = (NotificationType)Properties.Settings.Default.DisabledNotifications;
            // Convert ignores the bound value and reads only the setting. Example: with a mask of
            // 6 and a flag of 2, HasFlag is true, so the box shows unchecked.
            return !actual.HasFlag(expectedNotificationType);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var isChecked = (bool)value;
            var notificationType = (NotificationType)parameter;

            if (isChecked)
            {
                Properties.Settings.Default.DisabledNotifications &= ~(int)notificationType;
            }
            else
            {
                Properties.Settings.Default.DisabledNotifications |= (int)notificationType;
            }

            // Saved on every toggle, so the change persists immediately.
            Properties.Settings.Default.Save();
            return isChecked;
        }
    }
}
