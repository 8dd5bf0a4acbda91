using Microsoft.Practices.Prism.Commands;
using DalveTro.Common.Types.ClipboardTypes;

namespace DalveTro.Modules.ViewModels.Filters
{
    /// <summary>
    /// A filter of the feed: a type of item, or a source (device, app, time) whose chosen value is its DisplayName.
    /// </summary>
    public interface IDataItemFilter
    {
        string DisplayName { get; set; }

        bool IsDefault { get; }

        DelegateCommand Expanded { get; }

        void ResetToDefault();

        bool FilterDataItem(ClipboardDataItem dataItem, string subFilter = null);
    }
}
