/*
 * Keeps item content as byte arrays in memory, keyed by content type and item id, and evicts the
 * oldest-added key once the configured count is reached. A dictionary holds the data, and a queue
 * records the keys in insertion order. The public Add overloads turn a stream or a bitmap into
 * bytes, then pass them to the private byte-array Add, which is the only method that enqueues keys
 * and evicts entries. Remove touches only the dictionary, so the queue can hold keys whose data is
 * already gone, and eviction treats those keys as removed.
 */
namespace DalveTro.Common.Services
{
    using Microsoft.Practices.Prism.Modularity;
    using Unity;
    using static DalveTro.Common.Types.Cache;
    using DalveTro.Common.Util;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading.Tasks;
    using System.Windows.Media.Imaging;

    public class MemoryCacheService : ICacheService, IModule
    {
        private readonly int _maxCacheSize;
        private readonly ConcurrentDictionary<CacheInfo, byte[]> _dataCache;
        /// <summary>
        /// Holds keys in first-added order; replacing the data of an existing key does not move it,
        /// so eviction follows first insertion.
        /// </summary>
        private readonly Queue<CacheInfo> _dataQueue;

        public MemoryCacheService()
        {
            _maxCacheSize = Properties.Settings.Default.ClipboardItemCacheSize;
            _dataCache = new ConcurrentDictionary<CacheInfo, byte[]>();
            _dataQueue = new Queue<CacheInfo>(_maxCacheSize);
        }

        [Dependency]
        public IUnityContainer UnityContainer { get; set; }

        public void Initialize()
        {
            UnityContainer.RegisterInstance<ICacheService>("MemoryCacheService", this);
        }

        public bool IsCached(ContentType contentType, string itemId)
        {
            return _dataCache.ContainsKey(new CacheInfo(contentType, itemId));
        }

        /// <summary>
        /// Clears the data and the eviction order together, so the queue never refers to keys from
        /// before the reset; always returns true.
        /// </summary>
        public bool Empty()
        {
            _dataCache.Clear();
            _dataQueue.Clear();

            return true;
        }

        public Stream GetCachedStream(ContentType contentType, string itemId)
        {
            var isCached = IsCached(contentType, itemId);

            if (!isCached)
            {
                return null;
            }

            byte[] cachedData;
            _dataCache.TryGetValue(new CacheInfo(contentType, itemId), out cachedData);

            if (cachedData != null)
            {
                // Each call gets its own stream over the cached array, so callers read from
                // position 0 independently of each other.
                return new MemoryStream(cachedData);
            }

            return null;
        }

        public async Task<bool> Add(ContentType contentType, string itemId, Stream content)
        {
            using (var memoryStream = new MemoryStream())
            {
                // Rewinds the content so all of it is copied even if the caller has already read
                // from it; this requires a stream that supports seeking.
                content.Position = 0;
                await content.CopyToAsync(memoryStream);

                return await Add(contentType, itemId, memoryStream.ToArray());
            }
        }

        public async Task<bool> Add(ContentType contentType, string itemId, BitmapSource imageSource)
        {
            // Encodes the bitmap as a BMP on a worker task and caches the encoded bytes.
            var data = await Task.Factory.StartNew(() =>
            {
                using (var outStream = new MemoryStream())
                {
                    var encoder = new BmpBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(imageSource));
                    encoder.Save(outStream);

                    return outStream.ToArray();
                }
            }
            );

            return await Add(contentType, itemId, data);
        }

        private async Task<bool> Add(ContentType contentType, string itemId, byte[] data)
        {
            var isCached = IsCached(contentType, itemId);

            _dataCache[new CacheInfo(contentType, itemId)] = data;

            // Replacing the data of a key that is already queued leaves the count unchanged, so no
            // eviction is needed.
            if (isCached)
            {
                return true;
            }

            // Example: with a limit of 3 and a queue of A, B, C, adding D evicts A's data and
            // leaves B, C, D in the queue.
            if (_dataQueue.Count >= _maxCacheSize)
            {
                var key = _dataQueue.Peek();
                byte[] removedData;
                var counter = 0;

                // Retries every 100 ms up to the configured count while the removal fails. A key that
                // Remove already took out of the dictionary counts as evicted.
                while (!_dataCache.TryRemove(key, out removedData) && _dataCache.ContainsKey(key) && counter < Properties.Settings.Default.ConcurrentDictionaryRetryCount)
                {
                    await Task.Delay(100);
                    counter++;
                }

                if (counter == Properties.Settings.Default.ConcurrentDictionaryRetryCount)
                {
                    TraceLogger.Write("Unable to remove item from data cache", false);
                    return false;
                }

                // Dequeues only after the dictionary entry is gone, so a failed eviction keeps
                // that key next in line.
                _dataQueue.Dequeue();
            }

            _dataQueue.Enqueue(new CacheInfo(contentType, itemId));

            return true;
        }

        public async Task<bool> Remove(ContentType contentType, string itemId)
        {
            byte[] data;
            var counter = 0;

            // Only the dictionary is updated; the key stays in the eviction queue and is dequeued
            // later like any other, without a removal.
            while (!_dataCache.TryRemove(new CacheInfo(contentType, itemId), out data) && counter < Properties.Settings.Default.ConcurrentDictionaryRetryCount)
            {
                await Task.Delay(100);
                counter++;
            }

            if (counter == Properties.Settings.Default.ConcurrentDictionaryRetryCount)
            {
                TraceLogger.Write("Unable to remove item from data cache", false);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Tuple supplies value equality and hashing over both parts, so a new instance built from
        /// the same type and id finds the stored entry.
        /// </summary>
        private class CacheInfo : Tuple<ContentType, string>
        {
            public CacheInfo(ContentType contentType, string itemId) : base(contentType, itemId)
            {
            }
        }
    }
}
