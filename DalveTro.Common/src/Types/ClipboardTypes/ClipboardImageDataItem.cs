/*
 * An image clipboard item whose pixels are kept in caches rather than in fields: the thumbnail
 * goes in the memory cache, and both the image and the thumbnail go in the file cache, keyed by
 * ItemId and Cache.ContentType. On a cache miss, the getters start an asynchronous WebClient
 * download from a URL and return a loading placeholder. When the download completes, the private
 * setters store the result and raise PropertyChanged so bindings read again. The flag sets
 * _downloadingTypes and _failedTypes stop a second download while one is running or after one has
 * failed. The item also overrides the data-object members so it offers a bitmap and hides text
 * formats.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using Microsoft.Practices.EnterpriseLibrary.Common.Utility;
using Unity;
using DalveTro.Common.Azure;
using DalveTro.Common.Types.Instrumentation;
using DalveTro.Common.Services;
using DalveTro.Common.Util;
using DalveTro.Resources;

namespace DalveTro.Common.Types.ClipboardTypes
{
    public class ClipboardImageDataItem : ClipboardDataItem
    {
        /// <summary>
        /// Set only by the ClipboardDataResult constructor; for other items it stays null, so a
        /// thumbnail miss in every cache leads to the error image.
        /// </summary>
        private readonly string _thumbnailUrl;
        /// <summary>
        /// Set when the result listed no thumbnails and the full image URL is used instead, so the
        /// downloaded image is scaled to tile size.
        /// </summary>
        private bool _resizeThumbnailOnDownload;
        /// <summary>
        /// Holds the content types whose download is in progress; the getters return the loading
        /// image while a type's flag is set. The flag is cleared by the thread-pool task that
        /// handles completion.
        /// </summary>
        private Cache.ContentType _downloadingTypes;
        /// <summary>
        /// Bit flags for the content types whose download failed; their getters return the error image.
        /// </summary>
        private Cache.ContentType _failedTypes;

        /// <summary>
        /// Shared by every instance and compared by reference elsewhere to recognise placeholder
        /// results.
        /// </summary>
        private static readonly BitmapImage _errorImage =
            StaticAssetDictionary.Dictionary["ImageErrorBitmap"] as BitmapImage;
        private static readonly BitmapImage _loadingImage =
            StaticAssetDictionary.Dictionary["ImageLoadingBitmap"] as BitmapImage;

        /// <summary>
        /// The factory passes its MemoryCacheService here. This cache holds thumbnails only.
        /// </summary>
        private readonly ICacheService _thumbnailDataCache;

        private readonly ICacheService _fileCacheService;

        public ImageMetadata ImageMetadata { get; set; }

        public bool ErrorDownloadingImage { get; set; }

        public override DalveTroContentType ContentType
        {
            get { return DalveTroContentType.Image; }
        }

        /// <summary>
        /// Lookup order: the loading flag, then the memory cache, then RetrieveImageAndUpdateCache.
        /// That method checks the file cache, copies a hit back into the memory cache, and starts a
        /// download on a miss.
        /// </summary>
        public BitmapImage Thumbnail
        {
            get
            {
                if (_downloadingTypes.HasFlag(Cache.ContentType.Thumbnail))
                {
                    return _loadingImage;
                }

                using (Stream thumbnailData = _thumbnailDataCache.GetCachedStream(Cache.ContentType.Thumbnail, ItemId))
                {
                    if (thumbnailData != null)
                    {
                        return ImageUtil.ToBitmapImage(thumbnailData);
                    }
                }

                return RetrieveImageAndUpdateCache(Cache.ContentType.Thumbnail, _thumbnailUrl);
            }

            // PropertyChanged is raised only after the memory cache add completes, so a binding
            // that reads again finds the new thumbnail. The file cache write that follows is not
            // awaited.
            private set
            {
                _thumbnailDataCache.Add(Cache.ContentType.Thumbnail, ItemId, value)
                    .ContinueWith(
                        _ =>
                        {
                            OnPropertyChanged("Thumbnail");
                            _fileCacheService.Add(Cache.ContentType.Thumbnail, ItemId, value);
                        });
            }
        }

        /// <summary>
        /// Unlike Thumbnail there is no memory cache layer, so each read decodes the image again
        /// from the file cache.
        /// </summary>
        public BitmapImage Image
        {
            get
            {
                if (_downloadingTypes.HasFlag(Cache.ContentType.Image))
                {
                    return _loadingImage;
                }

                return RetrieveImageAndUpdateCache(Cache.ContentType.Image, Text);
            }

            // ContentHash is recomputed from the stored pixels after the file cache write
            // finishes. This replaces any random hash produced while a download was pending.
            private set
            {
                _fileCacheService.Add(Cache.ContentType.Image, ItemId, value)
                    .ContinueWith(
                        _ =>
                        {
                            ContentHash = GenerateImageHash(value);

                            OnPropertyChanged("Image");
                        });
            }
        }

        /// <summary>
        /// Read once per instance at construction, so application resources TileWidth and
        /// TileHeight must exist and be boxed doubles, or the cast throws.
        /// </summary>
        private readonly double _tileWidth = (double)Application.Current.Resources["TileWidth"];
        private readonly double _tileHeight = (double)Application.Current.Resources["TileHeight"];

        /// <summary>
        /// Used for the live clipboard path; ItemId is assigned later in Populate.
        /// </summary>
        public ClipboardImageDataItem(ICacheService thumbnailCacheService, ICacheService fileCacheService)
        {
            _thumbnailDataCache = thumbnailCacheService;
            _fileCacheService = fileCacheService;
        }

        public ClipboardImageDataItem(ClipboardDataResult clipboardDataResult, ICacheService thumbnailCacheService,
            ICacheService fileCacheService)
            : base(clipboardDataResult)
        {
            _thumbnailDataCache = thumbnailCacheService;
            _fileCacheService = fileCacheService;

            ImageMetadata = clipboardDataResult.RawContent != null
                ? clipboardDataResult.RawContent.OriginalImage
                : null;
            _thumbnailUrl = ExtractThumbnailUrl(clipboardDataResult);

            // The return value is discarded. The call is made for its effect of finding the image
            // in the file cache or starting the download early.
            RetrieveImageAndUpdateCache(Cache.ContentType.Image, Text);
        }

        public ClipboardImageDataItem(ClipboardDataItem clipboardDataItem, ICacheService thumbnailCacheService,
            ICacheService fileCacheService)
            : base(clipboardDataItem)
        {
            _thumbnailDataCache = thumbnailCacheService;
            _fileCacheService = fileCacheService;

            // A source that is not an image item contributes only what the base copy takes.
            var clipboardImageDataItem = clipboardDataItem as ClipboardImageDataItem;
            if (clipboardImageDataItem == null)
            {
                return;
            }

            // Reading these getters on the source item may return the loading or error
            // placeholder. A placeholder is not written to the caches under this item's id.
            var image = clipboardImageDataItem.Image;
            if (image != _loadingImage && image != _errorImage)
            {
                Image = image;
            }
            var thumbnail = clipboardImageDataItem.Thumbnail;
            if (thumbnail != _loadingImage && thumbnail != _errorImage)
            {
                Thumbnail = thumbnail;
            }
            ImageMetadata = clipboardImageDataItem.ImageMetadata;
        }

        /// <summary>
        /// A fresh Guid becomes ItemId before anything is stored, because the setters in
        /// PopulateClipboardImage write to the caches under this id.
        /// </summary>
        public override bool Populate(ApplicationInfo sourceApplicationInfo, IDataObject dataObject)
        {
            ItemId = Guid.NewGuid().ToString();
            base.Populate(sourceApplicationInfo, dataObject);

            if (PopulateClipboardImage(dataObject))
            {
                return true;
            }

            TraceLogger.Write("Unable to get image from Clipboard");
            return false;
        }

        public override RawData GetRawData()
        {
            var rawData = base.GetRawData();
            rawData.OriginalImage = ImageMetadata;

            return rawData;
        }

        public override void Open(ActionSource actionSource)
        {
            InstrumentationService.LogAction(new UserActionEventData(UserAction.OpenInImageViewer, ItemId, ContentType, actionSource, false));
            ImageActions.OpenImage(Image);
        }

        public override void Save(ActionSource actionSource)
        {
            InstrumentationService.LogAction(new UserActionEventData(UserAction.Save, ItemId, ContentType, actionSource, false));
            ImageActions.SaveImage(Image.ToImage(new PngBitmapEncoder()));
        }

        /// <summary>
        /// While the image is still arriving, by this item's flag or by BitmapImage.IsDownloading,
        /// the hash is MD5 of a new Guid plus ItemId, so it matches no other item. Otherwise it is
        /// the pixel hash: 32 uppercase hex characters.
        /// </summary>
        protected override string CreateContentHash()
        {
            var image = Image;

            return (_downloadingTypes.HasFlag(Cache.ContentType.Image) || (image != null && image.IsDownloading))
                ? BitConverter.ToString(MD5.Create().ComputeHash(new UTF8Encoding().GetBytes(Guid.NewGuid() + ItemId))).Replace("-", string.Empty)
                : GenerateImageHash(image);
        }

        /// <summary>
        /// Only the file cache is migrated. Each content type is copied under the new id, and the
        /// old entry is removed only if the add reports success. The lambdas are async and ForEach
        /// does not await them, so this method returns before the copies finish. A later Thumbnail
        /// read refills the memory cache from the file cache under the new id.
        /// </summary>
        public void UpdateItemIdAndMigrateImageCache(string newItemId)
        {
            var oldItemId = ItemId;
            ItemId = newItemId;

            Enum.GetValues(typeof(Cache.ContentType)).Cast<Cache.ContentType>().ForEach(async contentType =>
            {
                using (Stream stream = _fileCacheService.GetCachedStream(contentType, oldItemId))
                {
                    if (stream == null)
                    {
                        return;
                    }

                    if (await _fileCacheService.Add(contentType, ItemId, stream))
                    {
                        await _fileCacheService.Remove(contentType, oldItemId);
                    }
                }
            });
        }

        /// <summary>
        /// Bitmap is added and both text formats are removed, so a paste receives the image rather
        /// than the item's Text, which may be the image URL.
        /// </summary>
        public override string[] GetFormats()
        {
            var formats = new List<string>(base.GetFormats()) { DataFormats.Bitmap };

            formats.Remove(DataFormats.Text);
            formats.Remove(DataFormats.UnicodeText);

            return formats.ToArray();
        }

        /// <summary>
        /// String requests always get null. BitmapImage requests get Image only when no image
        /// download is flagged; otherwise they fall through to the base.
        /// </summary>
        public override object GetData(Type format)
        {
            if (format.IsAssignableFrom(typeof(string)))
            {
                return null;
            }

            if (format.IsAssignableFrom(typeof(BitmapImage)) && !_downloadingTypes.HasFlag(Cache.ContentType.Image))
            {
                return Image;
            }

            return base.GetData(format);
        }

        /// <summary>
        /// The text format names are compared case-insensitively, but Bitmap uses the default
        /// ordinal, case-sensitive comparison.
        /// </summary>
        public override object GetData(string format)
        {
            if (format.Equals(DataFormats.Text, StringComparison.InvariantCultureIgnoreCase) ||
                format.Equals(DataFormats.UnicodeText, StringComparison.InvariantCultureIgnoreCase))
            {
                return null;
            }

            if (format.Equals(DataFormats.Bitmap) && !_downloadingTypes.HasFlag(Cache.ContentType.Image))
            {
                return Image;
            }

            return base.GetData(format);
        }

        /// <summary>
        /// BitmapImage is reported present even while a download is flagged, although GetData then
        /// defers to the base for that request.
        /// </summary>
        public override bool GetDataPresent(Type format)
        {
            if (format.IsAssignableFrom(typeof(string)))
            {
                return false;
            }

            return format.IsAssignableFrom(typeof(BitmapImage)) || base.GetDataPresent(format);
        }

        public override bool GetDataPresent(string format)
        {
            if (format.Equals(DataFormats.Text, StringComparison.InvariantCultureIgnoreCase) ||
                format.Equals(DataFormats.UnicodeText, StringComparison.InvariantCultureIgnoreCase))
            {
                return false;
            }

            return format.Equals(DataFormats.Bitmap) || base.GetDataPresent(format);
        }

        /// <summary>
        /// BitConverter gives "AB-CD-…"; removing the dashes yields plain hex over the bytes from
        /// ImageUtil.ToByteArray.
        /// </summary>
        private static string GenerateImageHash(BitmapSource imageSource)
        {
            return BitConverter.ToString(MD5.Create().ComputeHash(ImageUtil.ToByteArray(imageSource))).Replace("-", string.Empty);
        }

        /// <summary>
        /// Stores the full image, a tile-sized thumbnail and the pixel dimensions. Returns false
        /// when the clipboard bitmap cannot be turned into a BitmapImage.
        /// </summary>
        private bool PopulateClipboardImage(IDataObject dataObject)
        {
            BitmapImage bitmapImage = (dataObject.GetData(DataFormats.Bitmap) as BitmapSource).ToBitmapImage();
            if (bitmapImage == null)
            {
                return false;
            }

            Image = bitmapImage;
            Thumbnail = bitmapImage.ToThumbnail(_tileWidth, _tileHeight);
            ImageMetadata = new ImageMetadata
            {
                Width = bitmapImage.PixelWidth,
                Height = bitmapImage.PixelHeight
            };

            return true;
        }

        /// <summary>
        /// Picks the thumbnail closest to the tile by the sum of absolute width and height
        /// differences. With a 200×150 tile, 100×100 scores 150 and 256×192 scores 98, so 256×192
        /// wins. On a tie, the stable OrderBy keeps the earlier entry.
        /// </summary>
        private string ExtractThumbnailUrl(ClipboardDataResult clipboardDataResult)
        {
            if (clipboardDataResult.RawContent != null &&
                clipboardDataResult.RawContent.Thumbnails != null &&
                clipboardDataResult.RawContent.Thumbnails.Any())
            {
                return clipboardDataResult.RawContent.Thumbnails
                                          .OrderBy(
                                              thumb =>
                                                  Math.Abs(thumb.Width - _tileWidth) +
                                                  Math.Abs(thumb.Height - _tileHeight)).First().Src;
            }

            _resizeThumbnailOnDownload = true;
            return Text;
        }

        /// <summary>
        /// Order: file cache hit, then empty URI gives the error image, then a running download
        /// gives the loading image, then a past failure gives the error image, and only then does a
        /// new download start.
        /// </summary>
        private BitmapImage RetrieveImageAndUpdateCache(Cache.ContentType contentType, string imageUri)
        {
            using (Stream contentStream = _fileCacheService.GetCachedStream(contentType, ItemId))
            {
                if (contentStream != null)
                {
                    BitmapImage decodedBitmapImage;
                    try
                    {
                        decodedBitmapImage = ImageUtil.ToBitmapImage(contentStream);
                    }
                    catch (FileFormatException ex)
                    {
                        ExceptionLogger.Write("Unrecognized image format detected: ", ex);
                        ErrorDownloadingImage = true;
                        return _errorImage;
                    }
                    catch (COMException ex)
                    {
                        ExceptionLogger.Write("Error converting stream to image: ", ex);
                        ErrorDownloadingImage = true;
                        return _errorImage;
                    }
                    
                    // A decoded thumbnail is copied into the memory cache, so later Thumbnail
                    // reads skip the file cache and decoding.
                    if (contentType == Cache.ContentType.Thumbnail)
                    {
                        _thumbnailDataCache.Add(Cache.ContentType.Thumbnail, ItemId, decodedBitmapImage);
                    }

                    return decodedBitmapImage;
                }
            }

            if (string.IsNullOrEmpty(imageUri))
            {
                ErrorDownloadingImage = true;
                return _errorImage;
            }

            if (_downloadingTypes.HasFlag(contentType))
            {
                return _loadingImage;
            }
            // After a failed download the item shows the error image; a reload makes a new item,
            // which downloads again.
            if (_failedTypes.HasFlag(contentType))
            {
                return _errorImage;
            }
            // The flag is set before the download starts, so getter calls made while it is in
            // flight return the loading image instead of starting another.
            _downloadingTypes |= contentType;

            var webClient = new WebClient();
            webClient.DownloadDataCompleted += (sender, args) =>
                Task.Run(() =>
                {
                    webClient.Dispose();
                    if (args.Error != null)
                    {
                        HandleImageDownloadFailed(contentType);
                        return;
                    }

                    using (var memoryStream = new MemoryStream(args.Result))
                    {
                        try
                        {
                            HandleImageDownloaded(contentType, memoryStream.ToBitmapImage(), true);
                        }
                        catch (NotSupportedException ex)
                        {
                            ExceptionLogger.Write("Unable to decode image", ex);
                            HandleImageDownloadFailed(contentType);
                        }
                    }
                });
            // The download starts and the method returns immediately with the loading image; the
            // result arrives later through the handler above.
            webClient.DownloadDataAsync(new Uri(imageUri, UriKind.Absolute));

            return _loadingImage;
        }

        /// <summary>
        /// Clears the download flag and sets the error state, so the getter shows the error image.
        /// </summary>
        private void HandleImageDownloadFailed(Cache.ContentType contentType)
        {
            ErrorDownloadingImage = true;
            _failedTypes |= contentType;
            _downloadingTypes &= ~contentType;
            // The names of Cache.ContentType.Image and Thumbnail match the property names, so this
            // notifies the property that failed.
            OnPropertyChanged(contentType.ToString());
        }

        /// <summary>
        /// The download flag is cleared before the setter runs, so a getter call triggered by the
        /// later PropertyChanged does not return the loading image.
        /// </summary>
        private void HandleImageDownloaded(Cache.ContentType contentType, BitmapImage newImage, bool success)
        {
            ErrorDownloadingImage = !success;
            _downloadingTypes &= ~contentType;

            switch (contentType)
            {
                case Cache.ContentType.Image:
                    Image = newImage;
                    return;
                case Cache.ContentType.Thumbnail:
                    // Scaled only when the download used the full image URL because no thumbnail
                    // was listed.
                    Thumbnail = _resizeThumbnailOnDownload
                        ? newImage.ToThumbnail(_tileWidth, _tileHeight)
                        : newImage;
                    return;
            }
        }
    }
}
