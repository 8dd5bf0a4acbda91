/*
 * Placeholder item for content copied from a blacklisted application. It records only the source
 * application and never reads the data object. Email, Open and Save throw NotSupportedException.
 */
using System.Windows;

namespace DalveTro.Common.Types.ClipboardTypes
{
    public class ClipboardBlacklistedDataItem : ClipboardDataItem
    {
        public override DalveTroContentType ContentType
        {
            get { return DalveTroContentType.Unknown; }
        }
        public override bool Populate(ApplicationInfo sourceApplicationInfo, IDataObject dataObject)
        {
            SourceProcess = sourceApplicationInfo;
            return true;
        }

        /// <summary>
        /// ContentHash recomputes whenever its cached value is empty, so this empty hash is
        /// produced again on every read.
        /// </summary>
        protected override string CreateContentHash()
        {
            return string.Empty;
        }

        public override void Email(ActionSource actionSource)
        {
            throw new System.NotSupportedException();
        }

        public override void Open(ActionSource actionSource)
        {
            throw new System.NotSupportedException();
        }

        public override void Save(ActionSource actionSource)
        {
            throw new System.NotSupportedException();
        }
    }
}
