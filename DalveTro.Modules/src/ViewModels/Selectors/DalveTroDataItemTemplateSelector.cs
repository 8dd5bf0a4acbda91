/*
 * Picks the feed tile template for a ClipboardDataItem by its content type, resolving the template
 * by resource key from the container, so each key must be reachable from that element's resource
 * scope. Image, phone, address and URL items get their own tile templates, and every other content
 * type falls back to the text tile.
 */
using System.Windows;
using System.Windows.Controls;
using DalveTro.Common.Types;
using DalveTro.Common.Types.ClipboardTypes;

namespace DalveTro.Modules.ViewModels.Selectors
{
    internal class DalveTroDataItemTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var containerAsFrameworkElement = container as FrameworkElement;

            // Returns null when the container cannot search resources or the item is not a
            // ClipboardDataItem (null included), so this selector supplies no template in those
            // cases.
            if (containerAsFrameworkElement == null || item == null || !(item is ClipboardDataItem))
            {
                return null;
            }

            var data = item as ClipboardDataItem;

            switch (data.ContentType)
            {
                case DalveTroContentType.Image:
                    {
                        return containerAsFrameworkElement.FindResource("ImageTileTemplate") as DataTemplate;
                    }
                case DalveTroContentType.Phone:
                    {
                        return containerAsFrameworkElement.FindResource("PhoneTileTemplate") as DataTemplate;
                    }
                case DalveTroContentType.Address:
                    {
                        return containerAsFrameworkElement.FindResource("AddressTileTemplate") as DataTemplate;
                    }
                case DalveTroContentType.Url:
                    {
                        return containerAsFrameworkElement.FindResource("UrlTileTemplate") as DataTemplate;
                    }
                default:
                    {
                        return containerAsFrameworkElement.FindResource("TextTileTemplate") as DataTemplate;
                    }
            }
        }
    }
}
