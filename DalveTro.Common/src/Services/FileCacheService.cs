/*
 * Stores cached items as files in per-user isolated storage, with one subdirectory per content
 * type and the item id as the file name. Initialize must run first, since it opens the store,
 * creates the directories and starts the cleanup timer. The two Add overloads write on worker
 * tasks, while lookups, reads and removals go through GetFilePath. File writes, opens and deletes
 * share one lock object. A timer deletes files not accessed within the configured number of hours.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Media.Imaging;
using Microsoft.Practices.ObjectBuilder2;
using Microsoft.Practices.Prism.Modularity;
using Unity;
using static DalveTro.Common.Types.Cache;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using DalveTro.Common.Util;

namespace DalveTro.Common.Services
{
    public class FileCacheService : ICacheService, IModule
    {

        /// <summary>
        /// First cleanup delay in milliseconds (15 minutes); CleanupCache then replaces the
        /// interval with the configured value.
        /// </summary>
        private const int StartupCacheCleanupDelay = 900000;
        private const string FileStorageFormat = @"{0}\{1}";

        /// <summary>
        /// Within this instance, writes, stream opens and deletes take this lock so they do not
        /// overlap.
        /// </summary>
        private readonly object _writeLock = new object();

        private Timer _cleanupTimer;
        private IsolatedStorageFile _storage;
        private string _storagePath;

        [Dependency]
        public IUnityContainer UnityContainer { get; set; }

        public bool IsCached(ContentType contentType, string itemId)
        {
            // GetFilePath runs before the id check, so the content type's directory is created
            // even when itemId is empty.
            var filePath = GetFilePath(contentType, itemId);
            return !string.IsNullOrEmpty(itemId) && _storage.FileExists(filePath);
        }

        public void Initialize()
        {
            UnityContainer.RegisterInstance("FileCacheService", (ICacheService) this);

            // When isolated storage is disabled, _storage stays null and the timer never starts;
            // the other public methods check IsEnabled first.
            if (!IsolatedStorageFile.IsEnabled) { return; }

            _storage = IsolatedStorageFile.GetUserStoreForDomain();
            // Reads the store's non-public RootDirectory property by reflection to get the
            // absolute folder that GetCachedFileFullPath prefixes onto relative paths.
            _storagePath = _storage.GetType().GetProperty("RootDirectory", BindingFlags.Instance | BindingFlags.NonPublic)
                .GetValue(_storage, null).ToString();

            // Creates one directory per ContentType name except None, skipping ones that already
            // exist.
            Enum.GetNames(typeof (ContentType)).Where(
              contentType => contentType != ContentType.None.ToString() && !_storage.DirectoryExists(contentType)).ForEach(_storage.CreateDirectory);

            _cleanupTimer = new Timer(StartupCacheCleanupDelay);
            // Elapsed fires on a thread-pool thread, and the timer repeats until stopped.
            _cleanupTimer.Elapsed += (sender, e) => CleanupCache();
            _cleanupTimer.Start();
        }

        public bool Empty()
        {
            if (!IsolatedStorageFile.IsEnabled){ return false; }

            var success = true;

            // A failed delete does not stop the loop; the method returns false if any file could
            // not be deleted. Directories themselves are kept.
            Enum.GetNames(typeof (ContentType)).Where(_storage.DirectoryExists).ForEach(directory =>
                _storage.GetFileNames(directory + @"\*").Select(fileName => directory + @"\" + fileName).ForEach(fileName =>
                {
                    if (!DeleteFile(fileName)) { success = false; }
                }));

            return success;
        }

        public Stream GetCachedStream(ContentType contentType, string itemId)
        {
            if (!IsolatedStorageFile.IsEnabled || !IsCached(contentType, itemId)){ return null; }

            var filePath = GetFilePath(contentType, itemId);

            lock (_writeLock)
            {
                // The caller owns the returned stream and must dispose it; FileShare.ReadWrite
                // lets later writes open the same file while it is being read.
                return _storage.OpenFile(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            }
        }

        public Task<bool> Add(ContentType contentType, string itemId, Stream content)
        {
            return Task.Factory.StartNew(() =>
            {
                if (!IsolatedStorageFile.IsEnabled || string.IsNullOrEmpty(itemId)){ return false; }

                lock (_writeLock)
                {
                    // The source is rewound to its start, so it must be seekable.
                    content.Seek(0, SeekOrigin.Begin);
                    using (var file = GetNewCacheItemFileStream(contentType, itemId))
                    {
                        try
                        {
                            file.Lock(0, long.MaxValue);
                            // OpenOrCreate keeps old bytes, so truncation is needed: writing 4 KB
                            // over a 10 KB entry would otherwise leave a 6 KB stale tail.
                            file.SetLength(0);
                            content.CopyTo(file);
                            file.Unlock(0, long.MaxValue);
                        }
                        catch (IOException ex)
                        {
                            ExceptionLogger.Write("Failed to write new file cache entry", ex);
                            return false;
                        }
                    }
                }
                return true;
            });
        }

        public Task<bool> Add(ContentType contentType, string itemId, BitmapSource imageSource)
        {
            return Task.Factory.StartNew(() =>
            {
                if (!IsolatedStorageFile.IsEnabled || string.IsNullOrEmpty(itemId)){ return false; }

                lock (_writeLock)
                {
                    using (var file = GetNewCacheItemFileStream(contentType, itemId))
                    {
                        file.Lock(0, long.MaxValue);
                        file.SetLength(0);
                        // Images are always stored BMP-encoded, whatever the source format.
                        new BmpBitmapEncoder { Frames = { BitmapFrame.Create(imageSource) } }.Save(file);
                        file.Unlock(0, long.MaxValue);
                    }
                }
                return true;
            });
        }

        public Task<bool> Remove(ContentType contentType, string itemId)
        {
            return Task.Factory.StartNew(() =>
            {
                if (!IsolatedStorageFile.IsEnabled || !IsCached(contentType, itemId)){ return false; }

                var filePath = GetFilePath(contentType, itemId);
                return DeleteFile(filePath);
            });
        }

        public string GetCachedFileFullPath(ContentType contentType, string itemId)
        {
            if (!IsolatedStorageFile.IsEnabled || string.IsNullOrEmpty(itemId) || !IsCached(contentType, itemId))
            {
                return string.Empty;
            }
            
            // Joins the root path and the relative "Type\id" path without a separator, so the root
            // must end with one.
            return string.Format("{0}{1}", _storagePath, GetFilePath(contentType, itemId));
        }

        private void CleanupCache()
        {

            TraceLogger.Write("", false);

            if (!IsolatedStorageFile.IsEnabled){ return; }

            // The setting is in seconds, so 3600 gives an interval of 3,600,000 ms.
            _cleanupTimer.Interval = Properties.Settings.Default.CacheCleanupIntervalSeconds * 1000;

            Enum.GetNames(typeof (ContentType)).Where(_storage.DirectoryExists).ForEach(directory =>
                   _storage.GetFileNames(directory + @"\*").Select(fileName => directory + @"\" + fileName).ForEach(fileName =>
                   {
                       // Expiry is last access plus the configured hours: a file last read at
                       // 10:00 with 24 hours set is deleted by the first cleanup run after 10:00
                       // the next day.
                       var expirationDate = _storage.GetLastAccessTime(fileName).AddHours(Properties.Settings.Default.CacheExpirationHours);

                       if (expirationDate < DateTime.Now)
                       {
                           DeleteFile(fileName);
                       }
                   }));
        }

        private string GetFilePath(ContentType contentType, string itemId)
        {
            var filePath = contentType.ToString();

            if (!_storage.DirectoryExists(filePath))
            {
                _storage.CreateDirectory(filePath);
            }

            // Builds a path relative to the store root, for example "Image\abc" for content type
            // Image and id abc.
            return string.Format(FileStorageFormat, filePath, itemId);
        }

        private IsolatedStorageFileStream GetNewCacheItemFileStream(ContentType contentType, string itemId)
        {
            var filePath = GetFilePath(contentType, itemId);
            return _storage.OpenFile(filePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
        }

        private bool DeleteFile(string filePath)
        {
            if (!_storage.FileExists(filePath)) { return false; }

            try
            {
                // Only IsolatedStorageException is caught; other exceptions from the delete reach
                // the caller.
                lock (_writeLock) { _storage.DeleteFile(filePath); }
                return true;
            }
            catch (IsolatedStorageException ex)
            {
                ExceptionLogger.Write("Unable to delete FileCache item", ex);
                return false;
            }
        }

    }
    
}
