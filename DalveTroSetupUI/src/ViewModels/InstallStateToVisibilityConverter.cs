using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using DalveTroSetupUI.Models;

namespace DalveTroSetupUI.ViewModels
{
    /// <summary>
    /// Catch all converter that transforms an install state to a visibility flag. If the state matches the InstallState entry of the
    /// converter parameter and its Equals entry is true, the output is Visible, otherwise it is Hidden (and the other way round when Equals is false)
    /// </summary>
    class InstallStateToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Expects a ResourceDictionary parameter holding a bool "Equals" and an "InstallState"
        /// name. A missing "Equals" key or a non-bool value throws, and a missing "InstallState"
        /// throws on ToString.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // sanity check
            if (null == value || null == parameter || !(parameter is ResourceDictionary) || !(value is DalveTroSetupUiModel.InstallState))
            {
                // Invalid input always hides, no matter what Equals is, so an inverted binding is
                // hidden too, not shown.
                return Visibility.Hidden;
            }

            var settings = parameter as ResourceDictionary;            
            var equals = (bool)settings["Equals"]; // invert the result            
            DalveTroSetupUiModel.InstallState expectedState;
            var modelState = (DalveTroSetupUiModel.InstallState)value;
            // A state name that fails to parse counts as not matched; for example, with Equals
            // false an unknown name gives Visible.
            var parsed = Enum.TryParse(settings["InstallState"].ToString(), out expectedState);

            if (!parsed || expectedState != modelState)
            {
                // not matched
                return equals ? Visibility.Hidden : Visibility.Visible;
            }
            else
            {
                // matched
                return equals ? Visibility.Visible : Visibility.Hidden;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
