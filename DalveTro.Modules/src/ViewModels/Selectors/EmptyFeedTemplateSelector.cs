/*
 * Chooses what to show when the feed is empty, based on the nav bar's filter data. A
 * filtered-source template takes precedence; otherwise the filter's exact runtime type picks an
 * empty-feed template from a lookup table. The table's lambdas read a static element field that
 * each call sets first, so the container is stored before any lookup runs. Because the field is
 * static, all instances share the most recently seen container.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using DalveTro.Modules.ViewModels.Filters;

namespace DalveTro.Modules.ViewModels.Selectors
{
    internal class EmptyFeedTemplateSelector : DataTemplateSelector
    {
        private static FrameworkElement _element;

        public override DataTemplate SelectTemplate(object param, DependencyObject container)
        {
            var containerAsFrameworkElement = container as FrameworkElement;

            if (containerAsFrameworkElement == null || param == null || !(param is NavBarViewModel.FilterData))
            {
                return null;
            }

            _element = containerAsFrameworkElement;

            var item = param as NavBarViewModel.FilterData;

            var filterType = item.Filter.GetType();

            if (item.IsSourceFiltered)
            {
                return _element.FindResource("FilteredTemplate") as DataTemplate;
            }

            if (_typeDictionary.ContainsKey(filterType))
            {
                return _typeDictionary[filterType]();
            }

            // Filter types missing from the table fall back to the all-types empty template. This
            // includes subclasses of listed types, because the key is the exact type.
            return _typeDictionary[typeof(AllTypesFilter)]();
        }

        private readonly Dictionary<Type, Func<DataTemplate>> _typeDictionary = new Dictionary<Type, Func<DataTemplate>>
        {
            {typeof(AllTypesFilter),        () => _element.FindResource("EmptyFeedTemplate") as DataTemplate},
			{typeof(PhoneFilter),			() => _element.FindResource("EmptyPhoneFeedTemplate") as DataTemplate},
            {typeof(TextFilter),    		() => _element.FindResource("EmptyTextFeedTemplate") as DataTemplate},
            {typeof(ImageFilter),    		() => _element.FindResource("EmptyImageFeedTemplate") as DataTemplate},
			{typeof(WebsiteFilter), 		() => _element.FindResource("EmptyWebsiteFeedTemplate") as DataTemplate},
			{typeof(AddressFilter), 		() => _element.FindResource("EmptyAddressFeedTemplate") as DataTemplate},
            {typeof(PinnedFilter), 		    () => _element.FindResource("EmptyPinsTemplate") as DataTemplate}
        };
    }
}
