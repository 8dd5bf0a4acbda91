using System;

namespace DalveTro.Common.Util
{
    /// <summary>
    /// Writes a message and the exception that came with it to the log.
    /// </summary>
    public static class ExceptionLogger
    {
        public static void Write(string message, Exception exception)
        {
            // The exception is only formatted when the log is written.
            if (!TraceLogger.Enabled)
                return;
            TraceLogger.Write(message + (exception != null ? Environment.NewLine + exception : string.Empty), false);
        }
    }
}
