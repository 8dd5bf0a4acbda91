/*
 * Starts loading a thumbnail from a URL string. Empty and relative addresses, and schemes other
 * than http, https or ftp, return DependencyProperty.UnsetValue so the binding falls back. Each
 * call creates a new BitmapImage and begins a fresh download.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using DalveTro.Common.Util;

namespace DalveTro.Modules.Converters
{
    class URLToThumbnailConverter : IValueConverter
    {
        /// <summary>
        /// Uri.Scheme is lowercase, matching these constants, so the plain Contains check is
        /// enough.
        /// </summary>
        private static readonly List<string> _allowedUriSchemes = new List<string> {Uri.UriSchemeHttp, Uri.UriSchemeHttps, Uri.UriSchemeFtp};

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var urlString = value as string;

            if (string.IsNullOrEmpty(urlString))
                return DependencyProperty.UnsetValue;

            Uri url;
            if(!Uri.TryCreate(urlString, UriKind.Absolute, out url) || !_allowedUriSchemes.Contains(url.Scheme))
                return DependencyProperty.UnsetValue;

            var thumbnailImage = new BitmapImage();
            thumbnailImage.BeginInit();
            thumbnailImage.UriSource = url;
            // Only the width is set, so WPF scales the decoded height to keep the aspect ratio.
            // The cast assumes TileWidth is stored as a double.
            thumbnailImage.DecodePixelWidth = (int)(double)Application.Current.Resources["TileWidth"];
            thumbnailImage.CacheOption = BitmapCacheOption.OnLoad;
            thumbnailImage.DownloadCompleted += (sender, args) => { ImageUtil.TryFreeze(thumbnailImage); };
            thumbnailImage.EndInit();
            return thumbnailImage;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
