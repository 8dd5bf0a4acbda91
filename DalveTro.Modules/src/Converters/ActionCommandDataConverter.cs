using System;
using System.Globalization;
using System.Windows.Data;
using DalveTro.Common.Types;

namespace DalveTro.Modules.Converters
{
    /// <summary>
    /// Makes the parameter of an item action: the bound item, and the place the action comes from (the converter
    /// parameter, an ActionSource name).
    /// </summary>
    internal class ActionCommandDataConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new ActionCommandData
            {
                DataItem = value as IActionProvider,
                ActionSource = (ActionSource)Enum.Parse(typeof(ActionSource), (string)parameter)
            };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
