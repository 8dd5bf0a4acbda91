/*
 * Builds clipboard item objects from three sources: the live system clipboard, a
 * ClipboardDataResult, and an existing item being copied. Each path picks a concrete
 * ClipboardDataItem subclass from the content type or the clipboard formats, then calls
 * UnityContainer.BuildUp on it so its [Dependency] properties are filled. Image items also receive
 * the memory and file cache services through their constructor. As a Prism module, Initialize
 * registers the factory itself in the container. The clipboard path checks the owning application
 * first, so a blacklisted owner produces a placeholder item and a notification instead of reading
 * the content.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.PubSubEvents;
using Unity;
using DalveTro.Common.Azure;
using DalveTro.Common.Events;
using DalveTro.Common.Events.UI;
using DalveTro.Common.Properties;
using DalveTro.Common.Services;
using DalveTro.Common.Types.ClipboardTypes;
using DalveTro.Common.Util;
using DalveTro.Resources.Properties;

namespace DalveTro.Common.Types
{
    using Resources = DalveTro.Resources.Properties.Resources;
    public class ClipboardDataItemFactory : IClipboardDataItemFactory, IModule
    {
        [Dependency("MemoryCacheService")]
        public ICacheService MemoryCacheService { get; set; }

        [Dependency("FileCacheService")]
        public ICacheService FileCacheService { get; set; }

        [Dependency]
        public IEventAggregator EventAggregator { get; set; }

        [Dependency]
        public IInstrumentationService InstrumentationService { get; set; }

        [Dependency]
        public IUnityContainer UnityContainer { get; set; }

        public void Initialize()
        {
            // No lifetime manager is given, so under Unity's default each resolution of the
            // interface builds a new factory instance.
            UnityContainer.RegisterType<IClipboardDataItemFactory, ClipboardDataItemFactory>();
        }

        /// <summary>
        /// Returns true with dataItem set on success, false when nothing usable was read. COM and
        /// out-of-memory failures are logged and end in false, and any other exception propagates
        /// to the caller.
        /// </summary>
        public bool CreateFromClipboard(out ClipboardDataItem dataItem)
        {
            dataItem = null;

            TraceLogger.Write();

            try
            {
                ApplicationInfo appInfo = ApplicationInfo.FromClipboardOwner();

                // The second GetDataObject call runs only when the first returns null, acting as a
                // single retry; if both return null there is nothing to read.
                IDataObject clipboardDataObj = Clipboard.GetDataObject() ?? Clipboard.GetDataObject();
                if (clipboardDataObj == null)
                {
                    return false;
                }

                ClipboardDataItem newDataItem = null;

                // The item is only populated from the clipboard. The notification's click action
                // resolves Dispatcher.CurrentDispatcher when the click runs, so the event is
                // published on the dispatcher of the thread that invokes the action.
                if (appInfo.IsBlacklisted)
                {
                    newDataItem = new ClipboardBlacklistedDataItem();
                    // BuildUp runs before Populate so the item's injected properties are already
                    // set while it populates.
                    UnityContainer.BuildUp(newDataItem);

                    if (!newDataItem.Populate(appInfo, clipboardDataObj))
                    {
                        return false;
                    }

                    EventAggregator.GetEvent<NotificationEvent>().
                        Publish(new NotificationEventData
                        {
                            ContentId = string.Empty,
                            Message = string.Empty,
                            NotificationType = NotificationType.IncomingContent,
                            ShowPinCommand = false,
                            Title = Resources.ClipIgnored,
                            ClickAction =
                                () =>
                                Dispatcher.CurrentDispatcher.Invoke(
                                    () => EventAggregator.GetEvent<LaunchLastShownWindowEvent>().Publish(this))
                        });

                    dataItem = newDataItem;
                    return true;
                }

                TraceLogger.Write();
                var dalveTroFormatData =
                    clipboardDataObj.GetData(Settings.Default.DalveTroClipboardFormat) as string;

                // This returns true but leaves dataItem null, so callers must handle success
                // without an item when the clipboard holds DalveTro's own format.
                if (!string.IsNullOrEmpty(dalveTroFormatData))
                {
                    // Drop DalveTro format data
                    return true;
                }

                var dataFormats = clipboardDataObj.GetFormats();
                bool hasText = dataFormats.Contains(DataFormats.Text);
                bool hasImage = dataFormats.Contains(DataFormats.Bitmap) ||
                                dataFormats.Contains(DataFormats.Dib);
                bool isWebImage = clipboardDataObj.GetDataPresent("msSourceUrl");
                
                // We only want images and not rich text from webpages, so check that first
                if (hasText && (!isWebImage || !hasImage))
                {
                    newDataItem = new ClipboardTextDataItem();
                }
                else if (hasImage)
                {
                    newDataItem = new ClipboardImageDataItem(MemoryCacheService, FileCacheService);
                }
                if (newDataItem == null)
                {
                    // Clipboard data is not supported
                    return false;
                }

                // dataItem is assigned before Populate, so when Populate returns false or throws a
                // logged exception the caller still holds the unpopulated item.
                dataItem = newDataItem;
                UnityContainer.BuildUp(newDataItem);
                return dataItem.Populate(appInfo, clipboardDataObj);
            }
            catch (Exception e)
            {
                if (e is COMException || e is OutOfMemoryException)
                {
                    ExceptionLogger.Write("Failed to populate clipboard data", e);
                }
                else
                {
                    throw;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns null rather than throwing, both for a type not listed below and for an item
        /// whose Text is empty. EmailAddress content becomes a plain text item.
        /// </summary>
        public ClipboardDataItem CreateFromDataResult(ClipboardDataResult clipboardDataResult)
        {
            ClipboardDataItem dataItem = null;
            switch (clipboardDataResult.Type)
            {
                case DalveTroContentType.Address:
                    dataItem = new ClipboardAddressDataItem(clipboardDataResult);
                    break;
                case DalveTroContentType.Image:
                    dataItem = new ClipboardImageDataItem(clipboardDataResult, MemoryCacheService, FileCacheService);
                    break;
                case DalveTroContentType.Phone:
                    dataItem = new ClipboardPhoneDataItem(clipboardDataResult);
                    break;
                case DalveTroContentType.Text:
                case DalveTroContentType.EmailAddress:
                    dataItem = new ClipboardTextDataItem(clipboardDataResult);
                    break;
                case DalveTroContentType.Url:
                    dataItem = new ClipboardUrlDataItem(clipboardDataResult);
                    break;
            }

            if (dataItem == null)
            {
                TraceLogger.Write("Received unknown data item type");
                return null;
            }

            // For image items Text is also the URL the image constructor downloads from, so an
            // image result with no URL is rejected here.
            if (string.IsNullOrEmpty(dataItem.Text))
            {
                TraceLogger.Write("Received data item with empty content");
                return null;
            }

            UnityContainer.BuildUp(dataItem);

            return dataItem;
        }

        /// <summary>
        /// Uses the same type mapping as CreateFromDataResult, but an unmapped content type throws
        /// NotImplementedException instead of returning null.
        /// </summary>
        public ClipboardDataItem CreateFromDataItem(ClipboardDataItem dataItem)
        {
            ClipboardDataItem newDataItem = null;
            switch (dataItem.ContentType)
            {
                case DalveTroContentType.Address:
                    newDataItem = new ClipboardAddressDataItem(dataItem);
                    break;
                case DalveTroContentType.Image:
                    newDataItem = new ClipboardImageDataItem(dataItem, MemoryCacheService, FileCacheService);
                    break;
                case DalveTroContentType.Phone:
                    newDataItem = new ClipboardPhoneDataItem(dataItem);
                    break;
                case DalveTroContentType.Text:
                case DalveTroContentType.EmailAddress:
                    newDataItem = new ClipboardTextDataItem(dataItem);
                    break;
                case DalveTroContentType.Url:
                    newDataItem = new ClipboardUrlDataItem(dataItem);
                    break;
            }

            if (newDataItem == null)
            {
                throw new NotImplementedException();
            }

            UnityContainer.BuildUp(newDataItem);

            return newDataItem;
        }
    }
}
