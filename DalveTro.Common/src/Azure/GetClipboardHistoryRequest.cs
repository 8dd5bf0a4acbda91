/*
 * Request and reply shapes for clipboard reads. A history request sends its filters as one
 * JSON-encoded query parameter, while an item request puts the id in the path; both use the same
 * GET method. Each result carries text content plus optional raw data, whose Office part can fetch
 * its bytes from a blob URL on first read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using DalveTro.Common.Types;

namespace DalveTro.Common.Azure
{
    public class GetClipboardHistoryRequestFilters
    {
        /// <summary>
        /// Types and ItemCount lack NullValueHandling.Ignore, so under default settings they always
        /// appear; e.g. only ItemCount 20 set gives Types null and ItemCount 20, with the three
        /// optional fields left out.
        /// </summary>
        public Collection<DalveTroContentType> Types { get; set; }

        public int ItemCount { get; set; }

        [JsonProperty(NullValueHandling=NullValueHandling.Ignore)]
        public DateTimeOffset? CreatedBefore { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string SourceApp { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string DeviceId { get; set; }
    }

    [DalveTroCloudAppRequest(MethodName = DalveTroApiMethods.Clipboards, MethodType = HttpMethodType.Get)]
    public class GetClipboardHistoryRequest
    {
        /// <summary>
        /// DalveTroMobileClient serializes this whole object into a query parameter named Filters;
        /// if left null, none is built.
        /// </summary>
        [QueryStringParameter]
        public GetClipboardHistoryRequestFilters Filters { get; set; }
    }

    public class GetClipboardHistoryResponse
    {
        public Collection<ClipboardDataResult> Results { get; set; }
    }

    [DalveTroCloudAppRequest(MethodName = DalveTroApiMethods.Clipboards, MethodType = HttpMethodType.Get)]
    public class GetClipboardItemRequest
    {
        /// <summary>
        /// Appended after a slash to the method name, so this and the history request share one
        /// route.
        /// </summary>
        [UrlParameter]
        public string ItemId { get; set; }
    }

    public class GetClipboardItemResponse
    {
        public ClipboardDataResult Result { get; set; }
    }

    public class ClipboardDataResult
    {
        public string Content { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public RawData RawContent { get; set; }

        public DateTime CreatedAt { get; set; }

        public string ItemId { get; set; }

        public DalveTroContentType Type { get; set; }

        public ClipboardMetadata Metadata { get; set; }

        public string ContentHash { get; set; }

        public string DeviceId { get; set; }

        public string SourceApp { get; set; }

        public bool IsPinned { get; set; }
    }

    public class ClipboardMetadata
    {
        public List<ClipboardMetadataProperty> Properties { get; set; }
    }

    public class ClipboardMetadataProperty
    {
        public string Name { get; set; }

        public DalveTroContentType Type { get; set; }

        public string Value { get; set; }
    }

    /// <summary>
    /// Every member is dropped from the JSON when null, so only the parts present for an item are
    /// written.
    /// </summary>
    public class RawData
    {
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public ClipboardOfficeFormatData OfficeData { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public ApplicationInfo SourceApplicationData { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public ClipboardFileFormatData FileMetaData { get; set; }
        
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public ImageMetadata OriginalImage { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<ThumbnailMetadata> Thumbnails { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string SourceUrl { get; set; } 
    }

    public class ClipboardFileFormatData
    {
        public string BlobUrl { get; set; }
        
        public string FileName { get; set; }
    }

    public class ClipboardOfficeFormatData
    {
        /// <summary>
        /// Cache behind Data; stays null until set or until a download succeeds.
        /// </summary>
        private byte[] _data;
        public string Format { get; set; }

        public string BlobUrl { get; set; } 

        public string TypeLabel { get; set; } 

        /// <summary>
        /// JsonIgnore keeps the bytes out of JSON, so after deserialization only BlobUrl is present
        /// and the getter fetches from it.
        /// </summary>
        [JsonIgnore]
        public byte[] Data
        {
            get
            {
                // The first read with nothing cached and a non-empty BlobUrl downloads
                // synchronously and caches the bytes; BlobUrl must be absolute or the Uri
                // constructor throws, and download failures surface as WebClient exceptions.
                if (_data == null && !String.IsNullOrEmpty(BlobUrl))
                {
                    using (var webClient = new System.Net.WebClient())
                    {
                        _data = webClient.DownloadData(new Uri(BlobUrl, UriKind.Absolute));
                    }
                }
                return _data;
            }
            // Setting null makes the next read download again when BlobUrl is set.
            set { _data = value; }
        }
    }

    public class ImageMetadata
    {
        /// <summary>
        /// Public fields, which Json.NET serializes like properties.
        /// </summary>
        public int Width;
        public int Height;
    }

    public class ThumbnailMetadata
    {
        public string Src;
        public int Width;
        public int Height;
    }
}
