/*
 * Shows one version of a URL tile's content, depending on which non-empty "image" and "title"
 * metadata the item carries; the parameter names the element asking. Without metadata, only
 * fullUrl shows. Otherwise fullUrl shows when neither is present, domain when either is, and
 * title+image, image or title when exactly that combination is present. Each item thus shows one
 * of those four layouts, plus domain beside the last three. Unknown parameters and non-URL items
 * are collapsed.
 */
using DalveTro.Common.Azure;
using DalveTro.Common.Types;
using DalveTro.Common.Types.ClipboardTypes;
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Data;

namespace DalveTro.Modules.Converters
{
    internal class UrlTileContentVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// The image and title values double as the metadata names looked up below.
        /// </summary>
        public const string FullUrl = "fullUrl";
        public const string Image = "image";
        public const string Title = "title";
        public const string TitlePlusImage = "title+image";
        public const string Domain = "domain";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var clip = value as ClipboardUrlDataItem;
            string visibilityMode = parameter as string;
            if (clip == null || clip.ContentType != DalveTroContentType.Url || visibilityMode == null)
                return Visibility.Collapsed;

            var metadata = clip.Metadata;
            if (metadata == null || metadata.Count == 0)
                return visibilityMode.Equals(FullUrl, StringComparison.InvariantCultureIgnoreCase)
                    ? Visibility.Visible
                    : Visibility.Collapsed;

            // Of duplicate metadata names, the first one counts.
            var metadataDictionary = metadata.GroupBy(property => property.Name).ToDictionary(
                group => group.Key,
                group => WebUtility.HtmlDecode(group.First().Value));

            // An empty value counts as absent.
            var hasImage = metadataDictionary.ContainsKey(Image) && !string.IsNullOrEmpty(metadataDictionary[Image]);
            var hasTitle = metadataDictionary.ContainsKey(Title) && !string.IsNullOrEmpty(metadataDictionary[Title]);
            var hasEitherImageOrTitle = hasImage || hasTitle;

            if (visibilityMode.Equals(FullUrl, StringComparison.InvariantCultureIgnoreCase))
                return hasEitherImageOrTitle ? Visibility.Collapsed : Visibility.Visible;

            if (visibilityMode.Equals(Domain, StringComparison.InvariantCultureIgnoreCase))
                return hasEitherImageOrTitle ? Visibility.Visible : Visibility.Collapsed;

            // ToLower lets the remaining cases match regardless of letter case, since the
            // constants are lowercase.
            switch (visibilityMode.ToLower())
            {
                case TitlePlusImage:
                    // Example: with image and title both set, "title+image" and "domain" are
                    // visible, while "image", "title" and "fullUrl" collapse.
                    return hasEitherImageOrTitle && (hasImage && hasTitle) ? Visibility.Visible : Visibility.Collapsed;
                case Image:
                    return hasEitherImageOrTitle && (hasImage && !hasTitle) ? Visibility.Visible : Visibility.Collapsed;
                case Title:
                    return hasEitherImageOrTitle && (!hasImage && hasTitle) ? Visibility.Visible : Visibility.Collapsed;
            }

            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
