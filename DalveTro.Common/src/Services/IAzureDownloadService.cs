using Microsoft.Practices.Prism.Modularity;
using System.Collections.Generic;
using System.Threading.Tasks;
using DalveTro.Common.Types.ClipboardTypes;

namespace DalveTro.Common.Services
{
    /// <summary>
    /// Service which downloads content from Azure over the web API.
    /// </summary>
    public interface IAzureDownloadService : IModule
    {
        /// <summary>
        /// Gets the clipboard item associated with the given content id.
        /// </summary>
        /// <param name="contentId">The content id.</param>
        /// <returns>The clipboard item returned from the API or null for any error.</returns>
        Task<ClipboardDataItem> GetItemById(string contentId);

        /// <summary>
        /// Gets the clipboard items from the last 24 hours. Passage of all clips is not
        /// guaranteed - exceptional examples include cross-account clipboard relations, 
        /// or if the app was quit and not restarted for one or more days, etc. 
        /// </summary>
        /// <param name="createdBefore">The datetimeoffset to use to find clips.</param>
        /// <returns>The clipboard items returned from the API or null for any error.</returns>
        Task<List<ClipboardDataItem>> GetItems(System.DateTimeOffset createdBefore);

        /// <summary>
        /// Gets all pinned clipboard items, regardless of when they were created or destributed to this account.
        /// </summary>
        /// <returns>The clipboard items returned from the API or null for any error.</returns>
        Task<List<ClipboardDataItem>> GetPins();

        /// <summary>
        /// Downloads the blob contents and saves it to a temporary location. 
        /// </summary>
        /// <param name="url">The url of the blob located on Azure.</param>
        /// <param name="fileName">Filename of the temporary file. If this is empty, a random name will be given.</param>
        /// <returns>The complete path to the temporary file or null for any error.</returns>
        Task<string> DownloadBlobToTemporaryFile(string url, string fileName);
    }
}
