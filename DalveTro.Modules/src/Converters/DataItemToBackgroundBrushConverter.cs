/*
 * Picks the background brush for a clipboard item's mini-mode tile from its content type and from
 * the converter parameter, which names the tile part: "miniModeContent" or "miniModeAction". Two
 * static tables map each content type to a resource key, and Convert resolves that key through
 * Application.Current.FindResource. Null items, other parameters, and content types missing from a
 * table, such as Code, all get BrightGrayBrush. ConvertBack throws, so bindings must be one-way.
 */
using DalveTro.Common.Types;
using DalveTro.Common.Types.ClipboardTypes;
using DalveTro.Modules.Views;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace DalveTro.Modules.Converters
{
    internal class DataItemToBackgroundBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var dataItem = value as ClipboardDataItem;
            var appResources = Application.Current;
            // Resolved before the null check so that every fallback path shares it. FindResource
            // throws if any key it is given is missing from the application resources.
            var defaultBrush = appResources.FindResource("BrightGrayBrush");
            var name = parameter as string;
            if (dataItem == null) return defaultBrush;
            // Example: a Phone item with parameter "miniModeContent" yields GreenBrush, and the
            // same item with "miniModeAction" yields DarkGreenBrush.
            if ("miniModeContent".Equals(name) && _miniModeTypeToContentBrushNames.ContainsKey(dataItem.ContentType))
                return appResources.FindResource(_miniModeTypeToContentBrushNames[dataItem.ContentType]);
            if ("miniModeAction".Equals(name) && _miniModeTypeToActionBrushNames.ContainsKey(dataItem.ContentType))
                return appResources.FindResource(_miniModeTypeToActionBrushNames[dataItem.ContentType]);

            return defaultBrush;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        private static readonly Dictionary<DalveTroContentType, string> _miniModeTypeToContentBrushNames = new Dictionary<DalveTroContentType, string>
{
            { DalveTroContentType.Text, "DimGrayBrush" },
            { DalveTroContentType.Phone, "GreenBrush" },
            { DalveTroContentType.Address, "PurpleBrush" },
            { DalveTroContentType.Email, "OrangeBrush" },
            { DalveTroContentType.Url, "BlueBrush" },
            { DalveTroContentType.Image, "OffWhiteBrush" }
        };

        /// <summary>
        /// Image reuses the same dark gray as Text in this table.
        /// </summary>
        private static readonly Dictionary<DalveTroContentType, string> _miniModeTypeToActionBrushNames = new Dictionary<DalveTroContentType, string>
{
            { DalveTroContentType.Text, "DarkDimGrayBrush" },
            { DalveTroContentType.Phone, "DarkGreenBrush" },
            { DalveTroContentType.Address, "DarkPurpleBrush" },
            { DalveTroContentType.Email, "DarkOrangeBrush" },
            { DalveTroContentType.Url, "DarkBlueBrush" },
            { DalveTroContentType.Image, "DarkDimGrayBrush" }
        };

    }
}
