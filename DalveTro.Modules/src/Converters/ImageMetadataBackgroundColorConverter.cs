/*
 * Chooses the background behind an image or located address tile in a multi-binding, where
 * values[0] is the clipboard item and values[1] is a flag for whether DLR elements are present.
 * Only image items and addresses with a location get DarkDimGrayBrush, and only when the flag is
 * false; everything else is transparent.
 */
using Microsoft.Maps.MapControl.WPF;
using DalveTro.Common.Types.ClipboardTypes;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace DalveTro.Modules.Converters
{
   internal class ImageMetadataBackgroundColorConverter : IMultiValueConverter
   {
      public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
      {
         // Bindings can supply fewer values, or an unset value, while they are still resolving, so this
         // returns early.
         if (values.Length < 2 || !(values[1] is bool))
            return Brushes.Transparent;

         var clip = values[0] as ClipboardDataItem;
         var hasDLRElements = (bool)values[1];

         // An address without a location is treated like any other non-image item.
         var isAddress = clip is ClipboardAddressDataItem && ((ClipboardAddressDataItem) clip).AddressLocation != null;
         var isImage = clip is ClipboardImageDataItem;
         if (clip == null || !isAddress && !isImage)
            return Brushes.Transparent;

         return hasDLRElements ? Brushes.Transparent : Application.Current.Resources["DarkDimGrayBrush"];
      }

      public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
      {
         throw new NotImplementedException();
      }
   }
}
