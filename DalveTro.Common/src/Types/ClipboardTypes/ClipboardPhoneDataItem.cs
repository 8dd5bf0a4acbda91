/*
 * A text item for a phone number. Opening it logs a Call action and passes "tel:" plus Text to the
 * shell. Any launch failure is logged and swallowed; construction defers to the text base for each
 * source.
 */
using System;
using System.Diagnostics;
using DalveTro.Common.Azure;
using DalveTro.Common.Types.Instrumentation;
using DalveTro.Common.Util;

namespace DalveTro.Common.Types.ClipboardTypes
{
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
            try
            {
                // Text is passed as is, so Text "+1 555 0100" launches "tel:+1 555 0100", with
                // spaces and punctuation kept.
                Process.Start("tel:" + Text);
            }
            catch (Exception exc)
            {
                // No application may be registered for telephone links.
                ExceptionLogger.Write("Calling the phone number encountered an exception", exc);
            }
        }
    }
}
