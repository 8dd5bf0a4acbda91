using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace DalveTro.Common.Azure
{
    /// <summary>
    /// The possible notification message categories.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum NotificationCategory
    {
        /// <summary>
        /// New clipboard item was copied by user.
        /// </summary>
        NewClipboardItem,

        /// <summary>
        /// Existing clipboard item was updated (copied from server.)
        /// </summary>
        UpdateClipboardItem,

        /// <summary>
        /// Clipboard item was deleted from server.
        /// </summary>
        RemoveClipboardItem,

        /// <summary>
        /// All clipboard items removed.
        /// </summary>
        ClearClipboardHistory,

        /// <summary>
        /// A clipboard item has been pinned.
        /// </summary>
        NewPinItem,

        /// <summary>
        /// A clipboard item has been unpinned.
        /// </summary>
        RemovePinItem,

        /// <summary>
        /// A new device has been added.
        /// </summary>
        NewDevice,

        /// <summary>
        /// A device has been deleted.
        /// </summary>
        RemoveDevice
    }

    /// <summary>
    /// The allowed methods on the web API.
    /// </summary>
    internal enum HttpMethodType
    {
        /// <summary>
        /// HTTP GET method
        /// </summary>
        Get,

        /// <summary>
        /// HTTP POST method
        /// </summary>
        Post,

        /// <summary>
        /// HTTP PUT method
        /// </summary>
        Put,

        /// <summary>
        /// HTTP DELETE method
        /// </summary>
        Delete
    }
}
