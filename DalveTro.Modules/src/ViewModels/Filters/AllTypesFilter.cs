using System;
using System.Collections.Generic;
using DalveTro.Common.Types.ClipboardTypes;

namespace DalveTro.Modules.ViewModels.Filters
{
    /// <summary>
    /// Represents a filter that let's you select to view all types of content, no filtering.
    /// </summary>
    class AllTypesFilter : IDataItemFilter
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
            get { return DalveTro.Resources.Properties.Resources.All; }
            set { throw new NotImplementedException(); }
        }

        public List<string> SubfilterNames
        {
            // Null rather than an empty list, so callers must handle a missing list.
            get { return null; }
        }

        public bool IsDefault
        {
            // Always true, since there is no selection that could differ from a default.
            get { return true; }
        }

        public void ResetToDefault()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Since we always want to show all data items, don't even bother checking.
        /// </summary>
        /// <param name="dataItem">Provided item that we will use to filter by, if it returns true then we will show it.</param>
        /// <param name="subFilter">Subfilter to use in combination with the main filter.</param>
        /// <returns>Returns true, always show all.</returns>
        public bool FilterDataItem(ClipboardDataItem dataItem, string subFilter = null)
        {
            // The item and subfilter are never read, so every item is shown, including a null one.
            return true;
        }

        public System.Windows.Media.Color DisplayColor
        {
            // Unboxing fails if the resource is absent or is not a Color.
            get { return (System.Windows.Media.Color)System.Windows.Application.Current.Resources["YellowColor"]; }
        }

        public System.Windows.Media.Color HoverDisplayColor
        {
            get { return (System.Windows.Media.Color)System.Windows.Application.Current.Resources["DarkYellowColor"]; }
        }
    }
}
