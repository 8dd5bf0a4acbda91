using System.Diagnostics;
using DalveTro.Common.Azure;
using DalveTro.Common.Types.Instrumentation;

namespace DalveTro.Common.Types.ClipboardTypes
{
    /// <summary>
    /// A phone number clip. Opening it hands a "tel:" URI to the shell, which passes it to the
    /// registered calling application.
    /// </summary>
    internal class ClipboardPhoneDataItem : ClipboardTextDataItem
    {
        public override DalveTroContentType ContentType
        {
            get { return DalveTroContentType.Phone; }
        }

        public ClipboardPhoneDataItem()
        {
        }

        public ClipboardPhoneDataItem(ClipboardDataResult dataItem)
            : base(dataItem)
        {
        }

        public ClipboardPhoneDataItem(ClipboardDataItem clipboardDataItem) : base(clipboardDataItem)
        {
        }

        public override void Open(ActionSource actionSource)
        {
            InstrumentationService.LogAction(new UserActionEventData(UserAction.Call, ItemId, ContentType, actionSource, false));
            Process.Start("tel:" + Text);
        }
    }
}
