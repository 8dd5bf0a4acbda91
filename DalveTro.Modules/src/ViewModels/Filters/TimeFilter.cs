using System;
using System.Collections.Generic;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using DalveTro.Common.Types.ClipboardTypes;

namespace DalveTro.Modules.ViewModels.Filters
{
    /// <summary>
    /// A filter that displays only items within a selected time range.
    /// </summary>
    class TimeFilter : BindableBase, IDataItemFilter
    {
        // Backing field to hold the current filter.
        private string _current = AllTime;
        private readonly string _default = AllTime;

        #region Localized Strings
        /// <summary>
        /// These are localized strings that we cache to perform comparisons.
        /// </summary>
        private static readonly string AllTime = DalveTro.Resources.Properties.Resources.AllTime;
        /// <summary>
        /// Static, so these are read once per process. A later culture change does not alter them
        /// or the comparisons that use them.
        /// </summary>
        private static readonly string Today = DalveTro.Resources.Properties.Resources.Today;
        private static readonly string Yesterday = DalveTro.Resources.Properties.Resources.Yesterday;
        private static readonly string LastWeek = DalveTro.Resources.Properties.Resources.LastWeek;
        private static readonly string LastMonth = DalveTro.Resources.Properties.Resources.LastMonth;
        #endregion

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

        public DelegateCommand Expanded { get { return null; } }

        private string TwoDaysAgo
        {
            // Uses local time and DayOfWeek.ToString(), so the weekday name is not localized, e.g.
            // "Monday".
            get { return DateTime.Now.AddDays(-2).DayOfWeek.ToString(); }
        }

        private string ThreeDaysAgo
        {
            get { return DateTime.Now.AddDays(-3).DayOfWeek.ToString(); }
        }

        public List<string> SubfilterNames
        {
            get
            {
                // Built on every read so the weekday entries follow the current date.
                return new List<string> { AllTime, Today, Yesterday, TwoDaysAgo, ThreeDaysAgo, LastWeek, LastMonth };
            }
        }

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
            // No subfilter means no time restriction.
            if (string.IsNullOrEmpty(subFilter)) return true;

            var minTime = MinTime(subFilter);
            var maxTime = MaxTime(subFilter);

            // An item passes when maxTime < Timestamp <= minTime. MinTime returns the newer bound
            // and MaxTime the older one. For example, Yesterday keeps items from 2 to 1 days
            // before now.
            return dataItem.Timestamp <= minTime && dataItem.Timestamp > maxTime;
        }

        private DateTime MinTime(string subFilter)
        {
            // Both bounds are taken from DateTime.UtcNow. Today and AllTime fall through to now as
            // the newer bound.
            if (Yesterday.Equals(subFilter)) return DateTime.UtcNow.AddDays(-1);
            if (TwoDaysAgo.Equals(subFilter)) return DateTime.UtcNow.AddDays(-2);
            if (ThreeDaysAgo.Equals(subFilter)) return DateTime.UtcNow.AddDays(-3);

            if (LastWeek.Equals(subFilter)) return DateTime.UtcNow.AddDays(-7);
            
            // LastMonth has no case in MaxTime, so it keeps every item at least 30 days old.
            if (LastMonth.Equals(subFilter)) return DateTime.UtcNow.AddDays(-30);

            // AllTime
            return DateTime.UtcNow;
        }

        private DateTime MaxTime(string subFilter)
        {
            // The ranges chain without gaps. Each entry's older bound equals the next entry's
            // newer bound: 1, 2, 3, 7 and 30 days.
            if (Today.Equals(subFilter)) return DateTime.UtcNow.AddDays(-1);
            if (Yesterday.Equals(subFilter)) return DateTime.UtcNow.AddDays(-2);
            if (TwoDaysAgo.Equals(subFilter)) return DateTime.UtcNow.AddDays(-3);
            if (ThreeDaysAgo.Equals(subFilter)) return DateTime.UtcNow.AddDays(-7);

            if (LastWeek.Equals(subFilter)) return DateTime.UtcNow.AddDays(-30);

            // AllTime 
            return DateTime.MinValue;
        }
        #endregion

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
