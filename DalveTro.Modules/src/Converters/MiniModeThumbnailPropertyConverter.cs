/*
 * Positions a mini-mode thumbnail. The parameter "margin" or "verticalAlignment" picks which
 * layout value is returned, and any other value yields null. Images taller than the
 * MiniTileHeightLarge resource are top-aligned and pulled up; others are centered with no margin.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace DalveTro.Modules.Converters
{
    internal class MiniModeThumbnailPropertyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var thumbnail = value as BitmapImage;
            var isLargeThumbnail = thumbnail != null && thumbnail.PixelHeight > _miniModeTileHeight;

            switch (parameter.ToString())
            {
                case "margin":
                    if (!isLargeThumbnail) return default(Thickness);
                    // Shifts the image up by a third of its overflow: with a tile height of 100
                    // and a 160-pixel image, (160 - 100) / -3.0 gives a top margin of -20.
                    var yMargin = (thumbnail.PixelHeight - _miniModeTileHeight) / -3.0;
                    return new Thickness(0, yMargin, 0, 0);
                case "verticalAlignment":
                    return !isLargeThumbnail ? VerticalAlignment.Center : VerticalAlignment.Top;
                default:
                    return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        private readonly double _miniModeTileHeight = (double)Application.Current.Resources["MiniTileHeightLarge"];
    }
}
