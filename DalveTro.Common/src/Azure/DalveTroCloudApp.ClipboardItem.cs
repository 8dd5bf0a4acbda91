/*
 * Pushes local clipboard items to the cloud service and manages them there by ID. WriteText is the
 * main path: it first uploads any Office-format bytes through WriteOfficeData, which asks the
 * service for an upload ticket in WriteBlob and stores the resulting blob URL on the item. It then
 * posts the text, raw data, type and hash, and copies the returned ItemId back onto the item.
 * Delete, Pin and Unpin each send a single request keyed by that ItemId. Service calls
 * authenticate with the AuthToken held in settings, while the blob write itself uses the SAS token
 * from the ticket.
 */
#region

using System;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.Storage.Auth;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage.RetryPolicies;
using DalveTro.Common.Types.ClipboardTypes;
using DalveTro.Common.Util;

#endregion

namespace DalveTro.Common.Azure
{
    public static partial class DalveTroCloudApp
    {
        public static class ClipboardItem
        {
            /// <summary>
            ///     Uploads the text content data
            /// </summary>
            /// <param name="clipboardData"></param>
            /// <returns></returns>
            public static async Task<WriteClipboardContentResponse> WriteText(ClipboardDataItem clipboardData)
            {
                // Null or empty text ends the write before anything is sent, so an item with
                // Office data but no text uploads neither.
                if (String.IsNullOrEmpty(clipboardData.Text))
                    return null;

                // The Office upload runs before the text post and its boolean result is ignored,
                // so a failed blob upload does not stop the text from being posted.
                await WriteOfficeData(clipboardData);

                // Upload text content to history api
                var request = new WriteClipboardContentRequest
                {
                    Content = clipboardData.Text,
                    RawContent = clipboardData.GetRawData(),
                    Type = clipboardData.ContentType,
                    ContentHash = clipboardData.ContentHash
                };

                try
                {
                    var response = await DalveTroMobileClient.InvokeApiAsync<WriteClipboardContentRequest, WriteClipboardContentResponse>(request, Properties.Settings.Default.AuthToken);
                    if (response == null) return null;

                    // A response without an ItemId counts as failure: the item is left untouched
                    // and null is returned, the same result as a missing response or an exception.
                    if (String.IsNullOrEmpty(response.ItemId)) return null;

                    //update the image cache if needed
                    var img = clipboardData as ClipboardImageDataItem;
                    // For image items the image cache is updated to the new ID before ItemId is
                    // assigned below; other item types skip this through the null-conditional
                    // call.
                    img?.UpdateItemIdAndMigrateImageCache(response.ItemId);

                    //Set the item id so we can track future work.
                    clipboardData.ItemId = response.ItemId;

                    return response;
                }
                catch (Exception ex)
                {
                    // Exceptions are logged and swallowed, so callers get the same null as for an
                    // empty response and cannot tell the two apart.
                    ExceptionLogger.Write("WriteText encountered an exception", ex);
                }
                return null;
            }

            public static async Task<bool> WriteOfficeData(ClipboardDataItem clipboardData)
            {
                // Returns false both when there is no Office format and when the upload fails; it
                // returns true only once a non-empty blob URL has been stored.
                if (clipboardData.OfficeFormat != null)
                {
                    // Upload the office format blob url (this only get's uploaded first time we send this content type.
                    var data = clipboardData.OfficeFormat.Data;
                    if (data != null)
                    {
                        var officeFormat = clipboardData.OfficeFormat;
                        var blobUrl = await WriteBlob(clipboardData, data);
                        // BlobUrl is overwritten even on failure, where WriteBlob yields an empty
                        // string, so an earlier URL does not survive a failed retry.
                        officeFormat.BlobUrl = blobUrl;

                        if (!String.IsNullOrEmpty(clipboardData.OfficeFormat.BlobUrl))
                        {
                            TraceLogger.Write("Office Format Upload Complete");
                            return true;
                        }
                    }
                    TraceLogger.Write("Office Format Upload Failed");
                    return false;
                }
                return false;
            }

            /// <summary>
            ///     Obtains a temporary SAS upload and uploads the specified content to an azure blob
            /// </summary>
            /// <param name="clipboardData"></param>
            /// <param name="data"></param>
            public static async Task<string> WriteBlob(ClipboardDataItem clipboardData, byte[] data)
            {
                try
                {
                    // The ticket request carries no body, only the auth token; the response
                    // supplies the blob Url and a SAS token that authorizes the upload.
                    var response = await DalveTroMobileClient.InvokeApiAsync<GetUploadTicketRequest, GetUploadTicketResponse>(Properties.Settings.Default.AuthToken);
                    if (response?.Url != null)
                    {
                        var blobStorageUrl = response.Url.ToString();

                        // LinearRetry waits one second between attempts and makes at most three;
                        // the storage client applies it to the upload below.
                        var options = new BlobRequestOptions
                        {
                            RetryPolicy = new LinearRetry(new TimeSpan(0, 0, 0, 1), 3)
                        };

                        // The OperationContext records each request result, which lets the status
                        // code of the final attempt be checked after the await.
                        var operationContext = new Microsoft.WindowsAzure.Storage.OperationContext();
                        var blob = new CloudBlockBlob(response.Url, new StorageCredentials(response.SasToken));

                        await blob.UploadFromByteArrayAsync(data, 0, data.Length,
                            Microsoft.WindowsAzure.Storage.AccessCondition.GenerateEmptyCondition(), options,
                            operationContext);

                        // Only HTTP 201 Created counts as success; any other final status, a
                        // missing ticket URL or an exception falls through to the empty string,
                        // which WriteOfficeData treats as failure.
                        if (operationContext.LastResult.HttpStatusCode == 201)
                            return blobStorageUrl;
                    }
                }
                catch (Exception ex)
                {
                    ExceptionLogger.Write("WriteBlob encountered an exception", ex);
                }
                return string.Empty;
            }

            /// <summary>
            ///     Deletes the specified item
            /// </summary>
            /// <param name="itemId"></param>
            /// <returns></returns>
            public static async Task<bool> Delete(string itemId)
            {
                var request = new DeleteClipboardItemRequest
                {
                    ItemId = itemId
                };

                try
                {
                    // Success means only that the call did not throw, because the response is not
                    // inspected; Pin and Unpin below follow the same pattern.
                    await DalveTroMobileClient.InvokeApiAsync<DeleteClipboardItemRequest>(request, Properties.Settings.Default.AuthToken);
                }
                catch (Exception ex)
                {
                    ExceptionLogger.Write("Delete encountered an exception", ex);
                    return false;
                }
                return true;
            }

            /// <summary>
            ///     Pins the specified item
            /// </summary>
            /// <param name="itemId"></param>
            /// <returns></returns>
            public static async Task<bool> Pin(string itemId)
            {
                var request = new AddPinRequest
                {
                    ItemId = itemId
                };

                try
                {
                    await DalveTroMobileClient.InvokeApiAsync<AddPinRequest>(request, Properties.Settings.Default.AuthToken);
                }
                catch (Exception ex)
                {
                    ExceptionLogger.Write("Pin encountered an exception", ex);
                    return false;
                }
                return true;
            }

            /// <summary>
            ///     Unpins the specified item
            /// </summary>
            /// <param name="itemId"></param>
            /// <returns></returns>
            public static async Task<bool> Unpin(string itemId)
            {
                var request = new DeletePinRequest
                {
                    ItemId = itemId
                };

                try
                {
                    await DalveTroMobileClient.InvokeApiAsync<DeletePinRequest>(request, Properties.Settings.Default.AuthToken);
                }
                catch (Exception ex)
                {
                    ExceptionLogger.Write("Unpin encountered an exception", ex);
                    return false;
                }
                return true;
            }
        }
    }
}
