/*
 * When started with /restart, waits for the previous instance to exit, then hands the arguments to
 * the single-instance AppEntryPoint.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows;

using Microsoft.Practices.EnterpriseLibrary.Logging;
using Microsoft.Practices.EnterpriseLibrary.Logging.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Logging.Formatters;
using Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners;

using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;

using DalveTro.Common;
using DalveTro.Common.Util;
using DalveTro.Modules.Services;
using DalveTro.Modules.Views;
using DalveTro.Shell.ViewModels;
using DalveTro.Shell.Views;

using Application = System.Windows.Application;

namespace DalveTro.Shell
{
    class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            // Both crash handlers start the program with /restart while the old process is still
            // running. The loop polls for processes with this executable's name and sleeps
            // RestartDelayInterval between checks. After eleven sleeps with the old process still
            // present, it gives up and returns without starting.
            if (args.Length > 0 && string.Equals("/restart", args[0], StringComparison.OrdinalIgnoreCase))
            {
                var count = 0;
                while (Process.GetProcessesByName(Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location)).Length > 1)
                {
                    if (count++ > 10)
                        return;
                    Thread.Sleep(Properties.Settings.Default.RestartDelayInterval);
                }
            }
            var entryPoint = new AppEntryPoint();
            entryPoint.Run(args);
        }
    }
}
