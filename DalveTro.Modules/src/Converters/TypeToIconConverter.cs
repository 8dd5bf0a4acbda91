/*
 * Maps a clipboard item's content type to an icon resource, with Text and Code sharing TextIcon.
 * Non-clip input and types without a case, such as Email, yield null, so the icon binding gets no
 * image. FindResource throws if a listed icon key is missing.
 */
using DalveTro.Common.Types;
using DalveTro.Common.Types.ClipboardTypes;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace DalveTro.Modules.Converters
{
   class TypeToIconConverter : IValueConverter
   {
      public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
      {
         var clip = value as ClipboardDataItem;
         if (value == null || clip == null)
            return null;

          // A new content type shows no icon until a case is added here.
          switch (clip.ContentType)
         {
            case DalveTroContentType.Text:
            case DalveTroContentType.Code:
               return Application.Current.FindResource("TextIcon");
            case DalveTroContentType.Url:
               return Application.Current.FindResource("WebIcon");
            case DalveTroContentType.Address:
               return Application.Current.FindResource("AddressIcon");
            case DalveTroContentType.Phone:
               return Application.Current.FindResource("PhoneIcon");
            case DalveTroContentType.Image:
               return Application.Current.FindResource("ImageIcon");
            default:
               return null;
         }
      }

      public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
      {
         throw new NotImplementedException();
      }
   }
}
