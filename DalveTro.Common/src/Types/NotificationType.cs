using System;

namespace DalveTro.Common.Types
{
    /// <summary>
    /// The kinds of notifications that can be displayed.
    /// </summary>
    [Flags]
    public enum NotificationType
    {
        /// <summary>
        /// The error notification that occurs when the pin list has already
        /// met its threshold.
        /// </summary>
        Error = 1,

        /// <summary>
        /// The notification is for when incoming content notification is present
        /// </summary>
        IncomingContent = 2,

        /// <summary>
        /// The notification that occurs when an item is pinned.
        /// </summary>
        ItemPinned = 4,

        /// <summary>
        /// The notification occurs when the app detects a URL copy.
        /// </summary>
        BrowserUrlCopied = 8,

        /// <summary>
        /// The notification occurs when the app detects something on the clipboard but
        /// the app doesn't have proper services to handle this content.
        /// </summary>
        DataNotCopied = 16,

        /// <summary>
        /// If user closes with ALT+F4 this text shows up.
        /// </summary>
        RunInBackground = 32,

        /// <summary>
        /// The notification occurs when an item is unpinned.
        /// </summary>
        ItemUnpinned = 64
    }
}
