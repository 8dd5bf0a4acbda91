/*
 * Reads and clears the account's clipboard data on the cloud service and fetches stored blob
 * content to disk. Fetching a single item, the recent history or the pinned items sends the saved
 * AuthToken and returns null on failure, so null signals an error while an empty collection
 * signals no data. In GetClipboardHistory the optional createdBefore bound and the configured item
 * count shape each request. DownloadBlobUrl writes a blob's content straight to a file without
 * using the token.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.Storage.Blob;
using DalveTro.Common.Types;
using DalveTro.Common.Util;

#endregion

namespace DalveTro.Common.Azure
{
    public static partial class DalveTroCloudApp
    {
        public static class History
        {
            #region Api Calls

            /// <summary>
            ///     Downloads the item specified item
            /// </summary>
            /// <param name="contentId"></param>
            public static async Task<ClipboardDataResult> GetClipboardItem(string contentId)
            {
                // The token is checked before the request is built, so an unregistered device
                // never contacts the service; the item id is logged to show which lookup was
                // skipped.
                if (string.IsNullOrEmpty(Properties.Settings.Default.AuthToken))
                {
                    TraceLogger.Write("GetClipboardItem: no authorization token (item " + contentId + ")", false);
                    return null;
                }
                var request = new GetClipboardItemRequest
                {
                    ItemId = contentId
                };

                try
                {
                    var response = await DalveTroMobileClient.InvokeApiAsync<GetClipboardItemRequest, ClipboardDataResult>(request, Properties.Settings.Default.AuthToken);
                    return response;
                }
                catch (Exception ex)
                {
                    ExceptionLogger.Write("GetClipboardItem encountered an exception", ex);
                }

                return null;
            }

            /// <summary>
            ///     Gets all clipboard data for the current account
            /// </summary>
            /// <returns></returns>
            public static async Task<IEnumerable<ClipboardDataResult>> GetClipboardHistory(DateTimeOffset? createdBefore = null)
            {
                if (String.IsNullOrEmpty(Properties.Settings.Default.AuthToken))
                {
                    TraceLogger.Write("GetClipboardHistory: no authorization token", false);
                    return null;
                }

                // Every value of DalveTroContentType is listed, so the filter never narrows by
                // type, and new enum members are included automatically.
                var clipboardTypes = new List<DalveTroContentType>(
                    Enum.GetValues(typeof (DalveTroContentType))
                        .OfType<DalveTroContentType>());

                // ItemCount comes from the HistoryItemFetchCount setting and bounds each call;
                // createdBefore is passed through unchanged, and when it is left null this side
                // sets no date bound.
                var filter = new GetClipboardHistoryRequestFilters
                {
                    ItemCount = Properties.Settings.Default.HistoryItemFetchCount,
                    CreatedBefore = createdBefore,
                    Types = new Collection<DalveTroContentType>(clipboardTypes)
                };

                var request = new GetClipboardHistoryRequest
                {
                    Filters = filter
                };

                try
                {
                    var response = await DalveTroMobileClient.InvokeApiAsync<GetClipboardHistoryRequest, GetClipboardHistoryResponse>(request, Properties.Settings.Default.AuthToken);
                    // A null response and null Results both give null, while an empty list is
                    // logged and still returned, so callers can tell failure from an empty
                    // history.
                    if (response == null)
                    {
                        TraceLogger.Write("GetHistory returned a null response", false);
                        return null;
                    }
                    if (response.Results == null)
                    {
                        TraceLogger.Write("GetHistory returned a response but results are null", false);
                        return null;
                    }
                    if (response.Results.Count == 0)
                        TraceLogger.Write("GetHistory returned 0 results.", false);
                    return response.Results;
                }
                catch (Exception ex)
                {
                    ExceptionLogger.Write("GetClipboardHistory encountered an exception", ex);
                    return null;
                }
            }

            /// <summary>
            ///     Gets all pinned items for the current account
            /// </summary>
            /// <returns></returns>
            public static async Task<IEnumerable<ClipboardDataResult>> GetPinnedItems()
            {
                // Unlike the other reads here, there is no token check first; with no token the
                // request is still sent, and the outcome depends on the service's response or
                // exception.
                try
                {
                    var response = await DalveTroMobileClient.InvokeApiAsync<GetAllPinsRequest, GetAllPinsResponse>(Properties.Settings.Default.AuthToken);
                    if (response == null || response.Results == null)
                    {
                        TraceLogger.Write("GetPinnedItems returned null", false);
                        return null;
                    }
                    return response.Results;
                }
                catch (Exception ex)
                {
                    ExceptionLogger.Write("GetPinnedItems encounted an exception", ex);
                    return null;
                }
            }

            /// <summary>
            ///     Delete the entire clipboard history for this account
            /// </summary>
            /// <returns></returns>
            public static async Task<bool> DeleteHistory()
            {
                if (String.IsNullOrEmpty(Properties.Settings.Default.AuthToken))
                {
                    TraceLogger.Write("DeleteHistory: no auth token", false);
                    return false;
                }

                // Returns true once the request completes without throwing; the response is not
                // inspected.
                try
                {
                    await DalveTroMobileClient.InvokeApiAsync<DeleteAllClipboardItemsRequest>(Properties.Settings.Default.AuthToken);
                }
                catch (Exception ex)
                {
                    ExceptionLogger.Write("DeleteHistory encountered an exception", ex);
                    return false;
                }
                return true;
            }

            #endregion

            #region Blob

            public static Task DownloadBlobUrl(string url, string filePath)
            {
                // UriKind.Absolute makes a relative or malformed url throw here. Because this
                // method is not async, that exception is raised directly to the caller before any
                // task is returned.
                var file = new Uri(url, UriKind.Absolute);
                // No credentials are given, so the download relies on whatever access the URL
                // itself grants.
                var blob = new CloudBlockBlob(file);
                // Create truncates an existing file, so no old trailing bytes stay after a shorter
                // download.
                return blob.DownloadToFileAsync(filePath, FileMode.Create);
            }

            #endregion
        }
    }
}
