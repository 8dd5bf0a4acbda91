using DalveTro.Common.Azure;
using DalveTro.Common.Types.ClipboardTypes;

namespace DalveTro.Common.Types
{
    /// <summary>
    /// Formats clipboard data item objects.
    /// </summary>
    public interface IClipboardDataItemFactory
    {
        /// <summary>
        /// Generates a clipboard data item object from the current state of the system clipboard.
        /// </summary>
        /// <param name="dataItem">The formatted clipboard data item</param>
        /// <returns><c>true</c> if the system clipboard has a supported format</returns>
        bool CreateFromClipboard(out ClipboardDataItem dataItem);

        /// <summary>
        /// Generates a clipboard data item object from a response returned from the Azure server.
        /// </summary>
        /// <param name="dataResult">The data result.</param>
        /// <returns></returns>
        ClipboardDataItem CreateFromDataResult(ClipboardDataResult dataResult);

        /// <summary>
        /// Clones the specified data item.
        /// </summary>
        /// <param name="dataItem">The data item.</param>
        /// <returns></returns>
        ClipboardDataItem CreateFromDataItem(ClipboardDataItem dataItem);
    }
}
