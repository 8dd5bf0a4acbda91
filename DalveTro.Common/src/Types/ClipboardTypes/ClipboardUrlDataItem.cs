/*
 * A text item holding a URL. Opening it logs an OpenInBrowser action, then launches the URL
 * through the shell only when its scheme is http or https. Any exception is logged instead of
 * thrown.
 */
using System;
using System.Diagnostics;
using DalveTro.Common.Azure;
using DalveTro.Common.Types.Instrumentation;
using DalveTro.Common.Util;

namespace DalveTro.Common.Types.ClipboardTypes
{
    internal class ClipboardUrlDataItem : ClipboardTextDataItem
    {
        public override DalveTroContentType ContentType
        {
            get { return DalveTroContentType.Url; }
        }

        public ClipboardUrlDataItem()
        {
        }

        public ClipboardUrlDataItem(ClipboardDataResult dataItem)
            : base(dataItem)
        {
        }

        public ClipboardUrlDataItem(ClipboardDataItem clipboardDataItem)
            : base(clipboardDataItem)
        {
        }

        public override void Open(ActionSource actionSource)
        {
            InstrumentationService.LogAction(new UserActionEventData(UserAction.OpenInBrowser, ItemId, ContentType, actionSource, false));
            try
            {
                Uri uri = new UriBuilder(Text).Uri;
                if (!string.Equals(uri.Scheme, Uri.UriSchemeHttp, StringComparison.OrdinalIgnoreCase) &&
                    !string.Equals(uri.Scheme, Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase))
                {
                    TraceLogger.Write("Url item does not use a web scheme and was not opened in the browser");
                    return;
                }

                Process.Start(uri.ToString());
            }
            catch (Exception exc)
            {
                ExceptionLogger.Write(string.Format("LaunchUrlInDefaultBrowser encountered an exception"), exc);
            }
        }
    }
}
