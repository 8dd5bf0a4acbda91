/*
 * Sizes tile text at 30 when it is shorter than 30 characters and at 14 otherwise, so 29
 * characters get the large font and 30 get the small one.
 */
using DalveTro.Common.Types.ClipboardTypes;
using System;
using System.Globalization;
using System.Windows.Data;

namespace DalveTro.Modules.Converters
{
   class TextTileFontSizeConverter : IValueConverter
   {
      private const double SmallFont = 14;
      private const double LargeFont = 30;
      private const int FontSizeCutoff = 30;

      public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
      {
         var clip = value as ClipboardDataItem;
         if (clip == null || string.IsNullOrEmpty(clip.Text))
            return SmallFont;

         var text = clip.Text;
         // A non-empty string parameter replaces the clip's text for the length test, but only
         // after the clip is known to have text.
         if (!string.IsNullOrEmpty(parameter as string))
         {
            text = parameter as string;
         }
         return (text.Length < FontSizeCutoff) ? LargeFont : SmallFont;
      }

      public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
      {
         throw new NotImplementedException();
      }
   }
}
