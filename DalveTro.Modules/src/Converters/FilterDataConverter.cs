using System;
using System.Globalization;
using System.Windows.Data;
using DalveTro.Modules.ViewModels;
using DalveTro.Modules.ViewModels.Filters;

namespace DalveTro.Modules.Converters
{
    /// <summary>
    /// Makes the FilterData that picks the empty feed's placeholder: values[0] tells whether a source filter is
    /// active, values[1] is the current type filter.
    /// </summary>
    internal class FilterDataConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var filter = values[1] as IDataItemFilter;
            if (filter == null)
                return null;
            return new NavBarViewModel.FilterData { IsSourceFiltered = values[0] is bool && (bool)values[0], Filter = filter };
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
