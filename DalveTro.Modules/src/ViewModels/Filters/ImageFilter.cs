/*
 * Passes only clipboard items whose content type is Image and ignores any sub-filter argument. It
 * offers no sub-filters, always reports itself as default, and takes its colors from the same
 * medium-gray resource keys as the device filter.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.Prism.Commands;
using DalveTro.Common.Types;
using DalveTro.Common.Types.ClipboardTypes;
using Application = System.Windows.Application;
using Color = System.Windows.Media.Color;

namespace DalveTro.Modules.ViewModels.Filters
{
    class ImageFilter : IDataItemFilter
    {
        public string DisplayName
        {
            get { return Resources.Properties.Resources.Images; }
            set { throw new NotImplementedException(); }
        }

        public List<string> SubfilterNames
        {
            get { throw new NotImplementedException(); }
        }

        public DelegateCommand Expanded
        {
            get { return null; }
        }

        public bool IsDefault
        {
            // This constant true means the filter never reports a non-default selection.
            get { return true; }
        }

        public void ResetToDefault()
        {
            throw new NotImplementedException();
        }

        public bool FilterDataItem(ClipboardDataItem dataItem, string subFilter = null)
        {
            // The subFilter argument plays no part, so every sub-filter gives the same result.
            return dataItem.ContentType == DalveTroContentType.Image;
        }

        public System.Windows.Media.Color DisplayColor
        {
            get
            {
                return (Color)Application.Current.Resources["MediumGrayColor"];
            }
        }

        public System.Windows.Media.Color HoverDisplayColor
        {
            get
            {
                return (Color)Application.Current.Resources["DarkMediumGrayColor"];
            }
        }
    }
}
