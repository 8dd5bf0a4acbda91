/*
 * Passes clipboard items that hold text and treats web links as text too, ignoring any sub-filter
 * argument. Like the image filter, it has a fixed name and is always default, but its colors come
 * from the brighter gray resource keys.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.Prism.Commands;
using DalveTro.Common.Types;
using DalveTro.Common.Types.ClipboardTypes;
using Color = System.Windows.Media.Color;
using Application = System.Windows.Application;
using System.Windows.Media;

namespace DalveTro.Modules.ViewModels.Filters
{
    class TextFilter : IDataItemFilter
    {
        public string DisplayName
        {
            get { return Resources.Properties.Resources.Text; }
            set { throw new NotImplementedException(); }
        }

        public List<string> SubfilterNames
        {
            get { throw new NotImplementedException(); }
        }

        public bool IsDefault { get { return true; } }

        public DelegateCommand Expanded
        {
            get { return null; }
        }

        public void ResetToDefault()
        {
            throw new NotImplementedException();
        }
        public bool FilterDataItem(ClipboardDataItem dataItem, string subFilter = null)
        {
            // An item with ContentType WebLink passes here, while one with ContentType Image does
            // not.
            return dataItem.ContentType == DalveTroContentType.Text ||
                    dataItem.ContentType == DalveTroContentType.WebLink;
        }

        public Color DisplayColor
        {
            get
            {
                // BrightGrayColor sets this filter apart from the medium-gray image and device
                // filters.
                return (Color) Application.Current.Resources["BrightGrayColor"];
            }
        }

        public System.Windows.Media.Color HoverDisplayColor
        {
            get
            {
                return (Color)Application.Current.Resources["DarkBrightGrayColor"];
            }
        }
    }
}
