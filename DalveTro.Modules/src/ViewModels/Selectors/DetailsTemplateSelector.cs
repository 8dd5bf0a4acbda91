/*
 * Chooses the details-pane template for a ClipboardDataItem by its content type, with the same
 * cases as the tile selector but separate resource keys. Templates are found by key through the
 * container's resource lookup, which throws when the key is missing; the as cast gives null only
 * when the resource found is not a DataTemplate.
 */
using System.Windows;
using System.Windows.Controls;
using DalveTro.Common.Types;
using DalveTro.Common.Types.ClipboardTypes;

namespace DalveTro.Modules.ViewModels.Selectors
{
    internal class DetailsTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object param, DependencyObject container)
        {
            var containerAsFrameworkElement = container as FrameworkElement;

            // Returns null both for a container that is not an element and for a parameter that is
            // null or not a clipboard item.
            if (containerAsFrameworkElement == null || param == null || !(param is ClipboardDataItem))
            {
                return null;
            }

            var item = param as ClipboardDataItem;

            switch (item.ContentType)
            {
                case DalveTroContentType.Image:
                    {
                        return containerAsFrameworkElement.FindResource("ImageTemplate") as DataTemplate;
                    }

                case DalveTroContentType.Address:
                    {
                        return containerAsFrameworkElement.FindResource("AddressTemplate") as DataTemplate;
                    }

                case DalveTroContentType.Url:
                    {
                        return containerAsFrameworkElement.FindResource("UrlTemplate") as DataTemplate;
                    }

                case DalveTroContentType.Phone:
                    {
                        return containerAsFrameworkElement.FindResource("PhoneTemplate") as DataTemplate;
                    }

                default:
                    {
                        // Any content type without its own case, Text included, shows the text
                        // template.
                        return containerAsFrameworkElement.FindResource("TextTemplate") as DataTemplate;
                    }
            }
        }
    }
}
