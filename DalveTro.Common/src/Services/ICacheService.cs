using System.Windows.Media.Imaging;
using Microsoft.Practices.Prism.Modularity;
using Unity;
using static DalveTro.Common.Types.Cache;
using System.IO;
using System.Threading.Tasks;
namespace DalveTro.Common.Services
{
    /// <summary>
    /// A service which handles caching of clipboard data only for one session (no files
    /// are actually saved.) It can be considered part of the model.
    /// </summary>
    /// <remarks>
    /// Why is UnityContainer a public property here?
    /// 
    /// It's so we can call RegisterInstance during the OnDependenciesCompleted method. This
    /// automatically loads the CacheServiceFactory from Unity into every ViewModel that uses it.
    /// The CacheService is still only ever loaded as a singleton object.
    /// </remarks>
    public interface ICacheService : IModule
    {
        /// <summary>
        /// Gets or sets the unity container.
        /// </summary>
        [Dependency]
        IUnityContainer UnityContainer { get; set; }

        /// <summary>
        /// Determines whether a specified item is already cached.
        /// </summary>
        /// <param name="contentType">Type of the content.</param>
        /// <param name="itemId">The item id.</param>
        /// <returns></returns>
        bool IsCached(ContentType contentType, string itemId);

        /// <summary>
        /// Determines whether the cache doesn't contain any items.
        /// </summary>
        /// <returns></returns>
        bool Empty();

        /// <summary>
        /// Fetches a cached bitmap (if it exists.) Bitmap are stored unencoded (in 32-bit color) but when
        /// converted to streams, PNG encoding is used.
        /// </summary>
        /// <param name="contentType">Type of the content.</param>
        /// <param name="itemId">The item id.</param>
        /// <returns></returns>
        Stream GetCachedStream(ContentType contentType, string itemId);

        /// <summary>
        /// Adds a stream item to the cache.
        /// </summary>
        /// <param name="contentType">Type of the content.</param>
        /// <param name="itemId">The item id.</param>
        /// <param name="content">The content to be cached.</param>
        /// <returns><c>true</c> if save successful.</returns>
        Task<bool> Add(ContentType contentType, string itemId, Stream content);

        /// <summary>
        /// Adds the given bitmap associated with the given item id to the cache.
        /// This is used for example when the bitmap is the preview image for pasted tweets. After an image is added in this
        /// manner, it can be also be retrieved via the GetCachedStream method.
        /// </summary>
        /// <param name="contentType">Type of the content.</param>
        /// <param name="itemId">The item id.</param>
        /// <param name="imageSource">The source for the image to be cached.</param>
        /// <returns>
        /// <c>true</c> if save successful.
        /// </returns>
        Task<bool> Add(ContentType contentType, string itemId, BitmapSource imageSource);

        /// <summary>
        /// Removes the specified item from the cache
        /// </summary>
        /// <param name="contentType">Type of the content.</param>
        /// <param name="itemId">The item id.</param>
        /// <returns></returns>
        Task<bool> Remove(ContentType contentType, string itemId);
    }
}
