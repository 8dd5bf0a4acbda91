/*
 * Selects the compact mini-mode tile template for a ClipboardDataItem by content type, looking it
 * up by resource key from the container. Image, phone, address and URL items map to their own mini
 * templates; any other type uses the mini text tile. A container that is not a FrameworkElement,
 * or an item that is null or not a clipboard item, yields null.
 */
using System.Windows;
using System.Windows.Controls;
using DalveTro.Common.Types;
using DalveTro.Common.Types.ClipboardTypes;

namespace DalveTro.Modules.ViewModels.Selectors
{
    public class MiniModeItemTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
        {
            var frameworkElement = container as FrameworkElement;
            if (frameworkElement == null || item == null || !(item is ClipboardDataItem)) return null;

            var cdItem = item as ClipboardDataItem;

            switch (cdItem.ContentType)
            {
                case DalveTroContentType.Image:
                    {
                        return frameworkElement.FindResource("MiniImageTileTemplate") as DataTemplate;
                    }
                case DalveTroContentType.Phone:
                    {
                        return frameworkElement.FindResource("MiniPhoneTileTemplate") as DataTemplate;
                    }
                case DalveTroContentType.Address:
                    {
                        return frameworkElement.FindResource("MiniAddressTileTemplate") as DataTemplate;
                    }
                case DalveTroContentType.Url:
                    {
                        return frameworkElement.FindResource("MiniUrlTileTemplate") as DataTemplate;
                    }

                default:
                    {
                        return frameworkElement.FindResource("MiniTextTileTemplate") as DataTemplate;
                    }
            }
        }
    }
}
