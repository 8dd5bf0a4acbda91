using System;
using Microsoft.Practices.EnterpriseLibrary.Logging;

namespace DalveTro.Common.Util
{
    /// <summary>
    /// Provides a simple interface to logging functionality.
    /// </summary>
    public class TraceLogger
    {
        /// <summary>
        /// Represents the parent index of the StackTrace at which the caller of the Write() method will
        /// be found.
        /// </summary>
        private const int ParentStackFrameIndex = 3;

        /// <summary>
        /// Gets or sets a value indicating whether any messages will actually be logged to a file.
        /// Warning: this will take very high priority over the configuration file for
        /// Microsoft Trace Source Configuration Settings (loggingConfiguration element).
        /// </summary>
        public static bool Enabled { get; set; }

        /// <summary>
        /// Writes the specified message to the log file.
        /// </summary>
        /// <param name="message">The message that will be written to the log file.</param>
        /// <param name="logFullStackTrace">If set to <c>true</c>, will print the full stack trace of the place from where 
        /// this method was called. Otherwise, only log the parent caller's context.</param>
        public static void Write(string message = "", bool logFullStackTrace = false)
        {
            // Returns before capturing the stack, so disabled tracing stays cheap.
            if (!Enabled)
            {
                return;
            }

            var isNullOrWhiteSpace = string.IsNullOrWhiteSpace(message);

            // Determine the StackTrace context
            if (logFullStackTrace)
            {
                message = message + (!isNullOrWhiteSpace ? "\n" : string.Empty) + "StackTrace:" + Environment.StackTrace;
            }
            else
            {
                // The frames before index 3 are the stack-trace getters and Write itself, so index
                // 3 is Write's caller.
                var callStack = Environment.StackTrace.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                // With too few frames the message is logged as given, without a caller prefix.
                if (callStack.Length > ParentStackFrameIndex)
                {
                    // E.g. frame "at A.B()" and message "done" give "at A.B() - done"; an empty
                    // message leaves just the frame.
                    message = callStack[ParentStackFrameIndex].Trim() + (!isNullOrWhiteSpace ? " - " + message : string.Empty);
                }
            }

            // An InvalidOperationException from the logger is swallowed so it never reaches the
            // caller.
            try
            {
                Logger.Write(message);
            }
            catch (InvalidOperationException)
            {
            }
        }
    }
}
