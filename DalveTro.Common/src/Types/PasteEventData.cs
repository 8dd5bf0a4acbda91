namespace DalveTro.Common.Types
{
    /// <summary>
    /// Extended information about a paste event.
    /// </summary>
    public class PasteEventData
    {
        public PasteType PasteType;
        public string ClipboardDataItemId;
        public ApplicationInfo DestinationApplicationInfo;
        /// <summary>
        /// Set when the pasted item was put back on the clipboard by this app rather than copied by
        /// the user.
        /// </summary>
        public bool IsRecopiedItem;
    }
}
