using System;
using System.Diagnostics;

namespace DalveTro.Common.Util
{
    /// <summary>
    /// Opens a new message in the default mail program.
    /// </summary>
    public static class MailToHelper
    {
        public static void SendPlainMailMessage(string to, string subject, string body = null)
        {
            var link = "mailto:" + Uri.EscapeDataString(to ?? string.Empty) + "?subject=" + Uri.EscapeDataString(subject ?? string.Empty);
            if (!string.IsNullOrEmpty(body))
                link += "&body=" + Uri.EscapeDataString(body);

            try
            {
                Process.Start(link);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Write("No mail program could open " + link, ex);
            }
        }
    }
}
