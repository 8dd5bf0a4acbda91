using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using DalveTro.Common.Util;

namespace DalveTro.Shell
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private const int RENDERTHREADFAILURE = unchecked((int)0x88980406);
        private const int CLIPBRD_E_CANT_OPEN = unchecked((int)0x800401D0);

        public App()
        {
            InitializeComponent();
            // Dispatcher errors are filtered for known COM codes; domain-level errors handle
            // termination and restart.
            Current.Dispatcher.UnhandledException += Application_DispatcherUnhandledException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            var bootstrapper = new DalveTroBootstrapper();

            bootstrapper.Run();
        }

        [HandleProcessCorruptedStateExceptions]
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // This except occurs when the process is terminating so we actually want to display the exception and restart app here
            if (!e.IsTerminating)
                return;

            // keep previous unhandled exception log in directory for debug
            var crashLogFile = Path.GetDirectoryName(AppEntryPoint.LogFile) + @"\dalvetrocrashlog-" + DateTime.Now.ToString("MM-dd-yy-HH-mm-ss-fff") + ".txt";

            LogException(e.ExceptionObject as Exception, "Unhandled Exception");
            // The crash log is copied because the next start deletes dalvetrolog.txt. The timestamp
            // uses a 24-hour clock to the millisecond, so two crashes get two names.
            File.Copy(AppEntryPoint.LogFile, crashLogFile);

            if (TrackCrash())
            {
                var startInfo = new ProcessStartInfo(Assembly.GetExecutingAssembly().Location) { Arguments = "/restart" };
                Process.Start(startInfo);
            }
        }

        /// <summary>
        /// Returns false when MaxCrashesAllowInPeriod crashes happen within
        /// PeriodBeforeDisableCrashAutoRestart seconds of the first one. Example: max 3 and period
        /// 60, with crashes at 0, 20 and 50 s, stops restarting. If the third comes at 90 s,
        /// tracking resets.
        /// </summary>
        private static bool TrackCrash()
        {
            var restart = true;
            var settings = DalveTro.Shell.Properties.Settings.Default;
            //Start Tracking
            if (settings.FirstCrashTimeInPeriod == DateTime.MinValue)
            {
                settings.FirstCrashTimeInPeriod = DateTime.Now;
                settings.CrashesInPeriod = 1;
            }
            else //Update tracking
            {
                // Compares with >=, so the check also runs on crashes after the maximum, once
                // restarting stopped and the program was started again by hand.
                if (++settings.CrashesInPeriod >= settings.MaxCrashesAllowInPeriod)
                {
                    var totalSecondsSinceFirstCrash = (int)(DateTime.Now - settings.FirstCrashTimeInPeriod).TotalSeconds;
                    if (totalSecondsSinceFirstCrash <= settings.PeriodBeforeDisableCrashAutoRestart)
                    {
                        restart = false; //stop trying to restart
                    }
                    else
                    {
                        // Crashes are within expected period so reset tracking
                        settings.FirstCrashTimeInPeriod = DateTime.MinValue;
                    }
                }
            }
            // Saved at once because the process is about to end and the count must survive into
            // the restarted instance.
            settings.Save();
            //Restart
            return restart;
        }

        private static void LogException(Exception exception, string exceptionType)
        {
            var sb = new StringBuilder();
            sb.AppendFormat("{0}{1} thrown{2}-----------------------------------------------{3}", Environment.NewLine, exceptionType, Environment.NewLine, Environment.NewLine);
            sb.AppendLine("Message: " + exception.Message);
            sb.AppendLine("Type: " + exception);
            sb.AppendLine("Source: " + exception.Source);
            sb.AppendLine("Version: " + Assembly.GetEntryAssembly().GetName().Version);

            if (exception.InnerException != null)
            {
                sb.AppendLine("Inner exception: " + exception.InnerException.Message);
            }

            if (exception.Data.Count > 0)
            {
                sb.AppendLine("Exception Data:");
                foreach (var key in exception.Data.Keys)
                {
                    sb.AppendLine("\t" + key + " = " + exception.Data[key]);
                }
            }

            TraceLogger.Write(sb.ToString(), false);
        }

        private void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            var exception = e.Exception as COMException;

            // Only clipboard-open failures and render thread failures are handled; other
            // exceptions fall through to the default crash path.
            if ((exception == null) || ((exception.ErrorCode != CLIPBRD_E_CANT_OPEN) && (exception.ErrorCode != RENDERTHREADFAILURE)))
                return;

            e.Handled = true;

            // A clipboard that cannot be opened is usually held by another program, so it is
            // swallowed and the app keeps running.
            if (exception.ErrorCode != RENDERTHREADFAILURE) // CLIPBRD_E_CANT_OPEN 
                return;

            var startInfo = new ProcessStartInfo(Assembly.GetExecutingAssembly().Location) { Arguments = "/restart" };
            Process.Start(startInfo);
            // Exit right after launching the restart so the new process, which waits with
            // /restart, finds this one gone.
            Environment.Exit(0);
        }
    }
}
