using System;
using System.Globalization;
using System.Windows.Data;
using DalveTro.Modules.ViewModels;
using DalveTro.Modules.ViewModels.Filters;

namespace DalveTro.Modules.Converters
{
    /// <summary>
    /// Makes the SourceFilterUpdate of a source filter's menu entry: values[0] is the chosen value, values[1] the filter.
    /// </summary>
    internal class SourceFilterUpdateConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return new NavBarViewModel.SourceFilterUpdate { NewValue = values[0] as string, Filter = values[1] as IDataItemFilter };
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
