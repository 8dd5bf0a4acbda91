/*
 * Fetches single clipboard items, the clipboard history and the pinned items from the cloud
 * history store. Each result is turned into a ClipboardDataItem by the injected factory, and the
 * item's device name is then filled in from the device manager. GetItems and GetPins share
 * ProcessDataItemResults, while GetItemById does the same steps inline.
 * DownloadBlobToTemporaryFile writes a blob into the system temp folder and returns its path, or
 * an empty string on failure. The container must set the injected properties before any method is
 * called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Practices.Prism.Modularity;
using Unity;
using DalveTro.Common.Azure;
using DalveTro.Common.Types;
using DalveTro.Common.Types.ClipboardTypes;
using DalveTro.Common.Properties;

namespace DalveTro.Common.Services
{
    public class AzureDownloadService : IAzureDownloadService, IModule
    {
        [Dependency]
        public IClipboardDataItemFactory ClipboardDataItemFactory { get; set; }

        [Dependency]
        public IUnityContainer UnityContainer { get; set; }

        [Dependency]
        public IDeviceManagerService DeviceManagerService { get; set; }
        
        #region IModule

        public void Initialize()
        {
            // Without a lifetime manager, Unity hands out a new instance for each resolve of the
            // interface.
            UnityContainer.RegisterType<IAzureDownloadService, AzureDownloadService>();
        }

        #endregion

        public async Task<ClipboardDataItem> GetItemById(string contentId)
        {
            var dataItemResult = await DalveTroCloudApp.History.GetClipboardItem(contentId);
            // A null result from the store is passed through as null and never reaches the
            // factory.
            ClipboardDataItem item = dataItemResult == null ? null : ClipboardDataItemFactory.CreateFromDataResult(dataItemResult);
            if (item != null)
                item.DeviceName = DeviceManagerService.GetDeviceNameById(item.DeviceId);
            
            return item;
        }

        public async Task<List<ClipboardDataItem>> GetItems(DateTimeOffset createdBefore)
        {
            IEnumerable<ClipboardDataResult> dataItemResults = await DalveTroCloudApp.History.GetClipboardHistory(createdBefore);
            // A null history gets exactly one retry after GetHistoryRetryDelay seconds, so a
            // setting of 5 waits 5000 ms; if the retry also returns null, the processing step
            // returns null.
            if (dataItemResults == null)
            {
                await Task.Delay(Settings.Default.GetHistoryRetryDelay * 1000)
                    .ContinueWith(async task =>
                    {
                        dataItemResults = await DalveTroCloudApp.History.GetClipboardHistory(createdBefore);
                    })
                    .Unwrap();
            }

            return ProcessDataItemResults( dataItemResults);
        }

        public async Task<List<ClipboardDataItem>> GetPins()
        {
            var dataItemResults = await DalveTroCloudApp.History.GetPinnedItems();
            return ProcessDataItemResults(dataItemResults);            
        }

        public async Task<string> DownloadBlobToTemporaryFile(string url, string fileName)
        {
            var tempRoot = Path.GetFullPath(Path.GetTempPath());
            // The trailing separator keeps the prefix check below from accepting a sibling folder,
            // such as "C:\TempX\file" when the root is "C:\Temp".
            if (!tempRoot.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
                tempRoot += Path.DirectorySeparatorChar;

            var tempPath = Path.GetFullPath(Path.Combine(tempRoot, fileName));
            // A fileName that resolves outside the temp folder, such as "..\x", is refused.
            if (!tempPath.StartsWith(tempRoot, StringComparison.OrdinalIgnoreCase))
                return string.Empty;

            if (File.Exists(tempPath))
            {
                try
                {
                    // The old file is removed so that the existence check after the download
                    // reflects only this download; if the file is locked, the method gives up.
                    File.Delete(tempPath);
                }
                catch (IOException)
                {
                    return string.Empty;
                }
                
            }

            await DalveTroCloudApp.History.DownloadBlobUrl(url, tempPath);
            return File.Exists(tempPath) ? tempPath : string.Empty;
        }

        /// <summary>
        /// Shared processing of dataItemResults, intended to be called by GetPins() and GetItems() only.
        /// </summary>
        /// <param name="dataItemResults">Results to process</param>
        /// <returns>Processed DataItems</returns>
        private List<ClipboardDataItem> ProcessDataItemResults(IEnumerable<ClipboardDataResult> dataItemResults)
        {
            var dataItems = dataItemResults?.Select(ClipboardDataItemFactory.CreateFromDataResult).ToList();
            if (dataItems == null) return null;
            // The factory may return null for an entry; such entries stay in the list but get no
            // device name.
            foreach (var dataItem in dataItems.Where(dataItem => dataItem != null))
                dataItem.DeviceName = DeviceManagerService.GetDeviceNameById(dataItem.DeviceId);
            return dataItems;
        }
        
    }
}
