using System;
using System.Collections.Generic;
using DalveTro.Common.Types;
using DalveTro.Common.Types.ClipboardTypes;

namespace DalveTro.Modules.ViewModels.Filters
{
    /// <summary>
    /// A filter that displays only Addresses.
    /// </summary>
    class AddressFilter : IDataItemFilter
    {
        /// <summary>
        /// Null, because this filter has no subfilter list to load when it is expanded.
        /// </summary>
        public Microsoft.Practices.Prism.Commands.DelegateCommand Expanded
        {
            get { return null; }
        }

        public string DisplayName
        {
            get { return DalveTro.Resources.Properties.Resources.Addresses; }
            set { throw new NotImplementedException(); }
        }

        public List<string> SubfilterNames
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Always true, since there is no selection that could differ from a default.
        /// </summary>
        public bool IsDefault { get { return true; } }

        public void ResetToDefault()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Let's filter the item.
        /// </summary>
        /// <param name="dataItem">Item to check against</param>
        /// <param name="subFilter">Subfilter to use for additional filtering.</param>
        /// <returns>return true if the item should be displayed to the user, false if not.</returns>
        public bool FilterDataItem(ClipboardDataItem dataItem, string subFilter = null)
        {
            // The subfilter is ignored. Only the item's content type decides whether it is shown.
            return dataItem.ContentType == DalveTroContentType.Address;
        }

        public System.Windows.Media.Color DisplayColor
        {
            // Unboxing fails if the resource is absent or is not a Color.
            get { return (System.Windows.Media.Color)System.Windows.Application.Current.Resources["PurpleColor"]; }
        }

        public System.Windows.Media.Color HoverDisplayColor
        {
            get { return (System.Windows.Media.Color)System.Windows.Application.Current.Resources["DarkPurpleColor"]; }
        }
    }
}
