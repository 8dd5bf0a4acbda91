using Microsoft.Practices.Prism.PubSubEvents;
using DalveTro.Common.Azure;
using DalveTro.Common.Types;
using DalveTro.Common.Types.ClipboardTypes;

namespace DalveTro.Common.Events.Clipboard
{
    /// <summary>
    /// Published with the item made from a local clipboard change.
    /// </summary>
    public class SystemClipboardDataChangedRecognizedEvent : PubSubEvent<ClipboardDataItem>
    {
    }

    /// <summary>
    /// Published when the clipboard changed to data that no item type handles.
    /// </summary>
    public class SystemClipboardDataChangedUnrecognizedEvent : PubSubEvent<object>
    {
    }

    /// <summary>
    /// Published when a new local item has entered the feed, so it can be uploaded.
    /// </summary>
    public class NewClipboardDataItemCreatedEvent : PubSubEvent<ClipboardDataItem>
    {
    }

    public class ClipboardDataItemCopiedEvent : PubSubEvent<ClipboardDataItem>
    {
    }

    public class ClipboardDataItemDeletedEvent : PubSubEvent<ClipboardDataItem>
    {
    }

    public class ClipboardDataItemPinnedEvent : PubSubEvent<ClipboardDataItem>
    {
    }

    public class ClipboardDataItemUnpinnedEvent : PubSubEvent<ClipboardDataItem>
    {
    }

    /// <summary>
    /// Published when the service classified an uploaded item as another type than the local one.
    /// </summary>
    public class ClipboardDataItemReclassifiedEvent : PubSubEvent<ReclassifiedDataItemEventArgs>
    {
    }

    /// <summary>
    /// Published when the first page of the history has been loaded into the feed.
    /// </summary>
    public class ClipboardDataItemsLoadedEvent : PubSubEvent<object>
    {
    }

    public class ClipboardPasteDetectedEvent : PubSubEvent<PasteEventData>
    {
    }

    /// <summary>
    /// An uploaded item together with the service's answer that gave it another type.
    /// </summary>
    public class ReclassifiedDataItemEventArgs
    {
        public ReclassifiedDataItemEventArgs(ClipboardDataItem originalDataItem, WriteClipboardContentResponse contentResponse)
        {
            OriginalDataItem = originalDataItem;
            ContentResponse = contentResponse;
        }

        public ClipboardDataItem OriginalDataItem { get; private set; }

        public WriteClipboardContentResponse ContentResponse { get; private set; }
    }
}
