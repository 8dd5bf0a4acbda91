using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using DalveTro.Common.Types.ClipboardTypes;
using DalveTro.Resources.Properties;

namespace DalveTro.Modules.ViewModels.Filters
{
    /// <summary>
    /// A filter that displays only items from a selected source app.
    /// </summary>
    class AppFilter : BindableBase, IDataItemFilter
    {
        /// <summary>
        /// Stays null until Expanded runs UpdateAppNames for the first time.
        /// </summary>
        private List<string> _appNames;

        // Backing field to hold the current filter.
        private string _current = DalveTro.Resources.Properties.Resources.AllApps;
        /// <summary>
        /// AllApps serves both as the default display name and as the subfilter that matches every
        /// item.
        /// </summary>
        private readonly string _default = DalveTro.Resources.Properties.Resources.AllApps;
        private readonly ICollectionView _items;

        public AppFilter(ICollectionView tileFeedItems)
        {
            _items = tileFeedItems;
            // The name list is rebuilt on each expand, so it reflects the items present at that
            // moment.
            Expanded = new DelegateCommand(UpdateAppNames);
        }

        public DelegateCommand Expanded { get; private set; }

        #region IDataItemFilter

        public string DisplayName
        {
            get { return _current; }
            set
            {
                _current = value;
                OnPropertyChanged("DisplayName");
            }
        }

        public List<string> SubfilterNames
        {
            get { return _appNames; }
            set
            {
                _appNames = value;
                OnPropertyChanged("SubfilterNames");
            }
        }

        /// <summary>
        /// Ordinal comparison against the localized AllApps text. It throws if DisplayName was set
        /// to null.
        /// </summary>
        public bool IsDefault { get { return DisplayName.Equals(_default); } }

        public void ResetToDefault()
        {
            DisplayName = _default;
        }

        /// <summary>
        /// Let's filter the item.
        /// </summary>
        /// <param name="dataItem">Item to check against</param>
        /// <param name="subFilter">Subfilter to use for additional filtering.</param>
        /// <returns>return true if the item should be displayed to the user, false if not.</returns>
        public bool FilterDataItem(ClipboardDataItem dataItem, string subFilter = null)
        {
            // A null subfilter or the AllApps entry matches everything. Otherwise the app name
            // matches ignoring case, so "notepad" matches "Notepad".
            return subFilter == null
                   || subFilter.Equals(DalveTro.Resources.Properties.Resources.AllApps)
                   || subFilter.Equals(AppName(dataItem), StringComparison.InvariantCultureIgnoreCase);
        }
        #endregion

        private void UpdateAppNames()
        {
            // Distinct runs before empty names are dropped, and it is case-sensitive, so names
            // differing only in case stay as separate entries. The cast throws if the source holds
            // anything other than ClipboardDataItem.
            var namesList = _items.SourceCollection.Cast<ClipboardDataItem>()
                .ToList().ConvertAll(AppName)
                .Distinct()
                .Where(name => !string.IsNullOrEmpty(name))
                .ToList();

            // AllApps goes first so it is always the top choice, even when no item has an app
            // name.
            namesList.Insert(0, DalveTro.Resources.Properties.Resources.AllApps);

            // A new list is assigned rather than the old one mutated, so the change notification
            // fires.
            SubfilterNames = namesList;
        }

        private string AppName(ClipboardDataItem item)
        {
            // Falls back to the process display name, or to empty when neither is recorded.
            // UpdateAppNames drops empty names.
            if (string.IsNullOrEmpty(item.SourceApp))
            {
                return item.SourceProcess != null
                           ? item.SourceProcess.DisplayName
                           : string.Empty;
            }

            return item.SourceApp;
        }

        public System.Windows.Media.Color DisplayColor
        {
            get { return (System.Windows.Media.Color)System.Windows.Application.Current.Resources["MediumGrayColor"]; }
        }

        public System.Windows.Media.Color HoverDisplayColor
        {
            get { return (System.Windows.Media.Color)System.Windows.Application.Current.Resources["DarkMediumGrayColor"]; }
        }
    }
}
