/*
 * Flattens a bag of metadata properties into a name-to-value dictionary, with HTML entities
 * decoded in each value. Input that is not such a bag yields null.
 */
using DalveTro.Common.Azure;
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Windows.Data;

namespace DalveTro.Modules.Converters
{
    internal class MetadataToDictionaryConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var metadata = value as ConcurrentBag<ClipboardMetadataProperty>;
            // ToDictionary throws if two properties share a name.
            return metadata?.ToDictionary(property => property.Name, property => WebUtility.HtmlDecode(property.Value));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
             throw new NotImplementedException();
        }
    }
}
