using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Windows;
using System.Xml;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using Microsoft.Practices.EnterpriseLibrary.Logging.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Logging.Formatters;
using Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners;
using Microsoft.VisualBasic.ApplicationServices;
using DalveTro.Common.Util;
using DalveTro.Shell.Properties;

namespace DalveTro.Shell
{
    using Resources = DalveTro.Shell.Properties.Resources;
    class AppEntryPoint : WindowsFormsApplicationBase
    {
        private App _wpfApp;
        /// <summary>
        /// Full path of the current log file, set by BuildLoggingConfig during construction and
        /// null until then.
        /// </summary>
        public static string LogFile;

        public AppEntryPoint()
        {
            // With single-instance mode on, a second launch is passed to the running instance and
            // its own process ends, which is why Program waits for an old process to exit before a
            // restart.
            IsSingleInstance = true;
            var writer = new LogWriter(BuildLoggingConfig());
            Microsoft.Practices.EnterpriseLibrary.Logging.Logger.SetLogWriter(writer, true);
            TraceLogger.Enabled = true;
        }

        ~AppEntryPoint()
        {
            Microsoft.Practices.EnterpriseLibrary.Logging.Logger.Reset();
        }

        protected override bool OnStartup(Microsoft.VisualBasic.ApplicationServices.StartupEventArgs e)
        {
            ManageAppSettings();
            var message = string.Format("New DalveTro instance ({0}) started - {1}", Assembly.GetEntryAssembly().GetName().Version, DateTime.Now);
            TraceLogger.Write(message, false);
            LogWmiInfo("SELECT * FROM Win32_OperatingSystem");

            _wpfApp = new App();
            // Run blocks this thread until the WPF application shuts down, so the exit message
            // below is written only after that.
            _wpfApp.Run();

            message = "Exiting DalveTro: " + DateTime.Now + "\r\n";
            TraceLogger.Write(message, false);

            // Returning false also keeps the base class from going on into its own run loop, so
            // the process ends once this returns.
            return false; // No need for base.OnStartup(e), which would create new App and run it
        }

        private static LoggingConfiguration BuildLoggingConfig()
        {
            var customFormatter = new TextFormatter("{timestamp(local:MMdd-HH:mm:ss)}:{message}");

            LogFile = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\DalveTro\dalvetrolog.txt";

            // Remove old log content
            try
            {
                // Each start deletes the previous log so the file covers only this run; the crash
                // handler copies it to a timestamped file to keep it. If the delete throws, the
                // listener appends to the old content.
                if (File.Exists(LogFile))
                {
                    File.Delete(LogFile);
                }
            }
            catch (Exception)
            {
                // continue using existing log, if any
            }
            var flatFileTraceListener = new FlatFileTraceListener(LogFile, "", "", customFormatter);

            var config = new LoggingConfiguration();
            // One source at every level with auto-flush on, so each entry reaches the file at
            // once, which matters when the process is about to die.
            config.AddLogSource("General", System.Diagnostics.SourceLevels.All, true)
                .AddTraceListener(flatFileTraceListener);
            return config;
        }

        private static void LogWmiInfo(string query)
        {
            try
            {
                var managementObjectSearcher = new ManagementObjectSearcher(query);
                // Logs the runtime version first, then, for every object the WMI query returns,
                // each non-null property as "Name : value". Any failure is logged and swallowed so
                // startup goes on.
                TraceLogger.Write(Resources.OSVersion + Environment.Version, false);
                foreach (var managementObject in managementObjectSearcher.Get())
                {
                    var mo = (ManagementObject)managementObject;
                    var propertyDatas = mo.Properties;
                    foreach (var property in propertyDatas.Cast<PropertyData>().Where(property => mo[property.Name] != null))
                    {
                        TraceLogger.Write(property.Name + " : " + mo[property.Name], false);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.Write("LogWmiInfo encountered exception", ex);
            }
        }

        /// <summary>
        /// Gives the device a lasting identity and carries user settings across a version change.
        /// DeviceId becomes a new GUID and DeviceName the machine name, each only when empty, and
        /// they are saved at once. While UpgradeRequired is true, the three Upgrade calls copy
        /// values from the previous version's user settings, then the flag is cleared so this runs
        /// once per version. Any exception is logged and skips the remaining steps.
        /// </summary>
        private static void ManageAppSettings()
        {
            try
            {
                var saveCommonSettings = false;
                var commonSettings = DalveTro.Common.Properties.Settings.Default;
                var modulesSettings = DalveTro.Modules.Properties.Settings.Default;
                var shellSettings = DalveTro.Shell.Properties.Settings.Default;
                if (string.IsNullOrEmpty(commonSettings.DeviceId))
                {
                    commonSettings.DeviceId = Guid.NewGuid().ToString();
                    saveCommonSettings = true;
                }
                if (string.IsNullOrEmpty(commonSettings.DeviceName))
                {
                    commonSettings.DeviceName = Environment.MachineName;
                    saveCommonSettings = true;
                }
                if (saveCommonSettings)
                    commonSettings.Save();

                if (!commonSettings.UpgradeRequired)
                    return;

                commonSettings.Upgrade();
                modulesSettings.Upgrade();
                shellSettings.Upgrade();
                commonSettings.UpgradeRequired = false;

                // UpdateSettingsFormat only sets properties; the Save calls below persist them
                // along with both cleared flags. If it throws, none of those Save calls run.
                if (commonSettings.SettingsMigrationRequired)
                {
                    commonSettings.SettingsMigrationRequired = false;
                    UpdateSettingsFormat();
                }
                commonSettings.Save();
                modulesSettings.Save();
                shellSettings.Save();
            }
            catch (Exception ex)
            {
                ExceptionLogger.Write("Manage App Settings", ex);
            }
        }

        /// <summary>
        /// Migrate selected settings from the previous version's user config
        /// </summary>
        private static void UpdateSettingsFormat()
        {
            // Cutting the per-user config path at the running version string leaves the parent
            // folder that holds one subfolder per version. If the version string is not in the
            // path, IndexOf gives -1 and Substring throws, which ManageAppSettings catches.
            var config = ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.PerUserRoamingAndLocal);
            var configVersionPath =
                config.FilePath.Substring(0, config.FilePath.IndexOf(Assembly.GetEntryAssembly().GetName().Version.ToString(), StringComparison.Ordinal));
            var previousConfigFilename = FindLastVersionConfig(configVersionPath);
            if (string.IsNullOrEmpty(previousConfigFilename))
                return;
            var previousConfigDoc = new XmlDocument();
            previousConfigDoc.Load(previousConfigFilename);

            var commonSettings = Common.Properties.Settings.Default;
            // Settings absent from the old file become empty strings, and an absent or unparsable
            // OverrideMobileServiceUrl leaves UseDevEndpoint false.
            commonSettings.NotificationId = GetPreviousConfigSetting(previousConfigDoc, "NotificationId");
            commonSettings.DeviceId = GetPreviousConfigSetting(previousConfigDoc, "DeviceId");
            commonSettings.DeviceName = GetPreviousConfigSetting(previousConfigDoc, "DeviceName");
            commonSettings.AuthToken = GetPreviousConfigSetting(previousConfigDoc, "AuthToken");
            commonSettings.NotificationTag = GetPreviousConfigSetting(previousConfigDoc, "NotificationTag");
            bool overrideMobileService;
            bool.TryParse(GetPreviousConfigSetting(previousConfigDoc, "OverrideMobileServiceUrl"), out overrideMobileService);
            commonSettings.UseDevEndpoint = overrideMobileService;
        }

        private static string GetPreviousConfigSetting(XmlNode configDoc, string settingName)
        {
            var xPath = $"/configuration/userSettings/DalveTro.Properties.Settings/setting[@name='{settingName}']/value";
            var element = configDoc.SelectSingleNode(xPath);
            return element != null ? element.InnerText : string.Empty;
        }

        private static string FindLastVersionConfig(string configPath)
        {
            var maxVersion = new Version(0, 0, 0, 0);
            var maxVersionDirectory = string.Empty;
            var firstUpgradableVersion = new Version(1, 2, 3, 0);
            foreach (var directory in Directory.EnumerateDirectories(configPath, "*.*.*.*", SearchOption.AllDirectories))
            {
                var extractedVersion = directory.Substring(directory.LastIndexOf("\\", StringComparison.InvariantCultureIgnoreCase) + 1); // Extract version
                if (string.IsNullOrEmpty(extractedVersion))
                    continue;
                Version directoryVersion;
                if (!Version.TryParse(extractedVersion, out directoryVersion))
                    continue;
                // verify that version to upgrade is higher than previous version highest but lower than current version
                if (directoryVersion.CompareTo(maxVersion) > 0 && directoryVersion.CompareTo(Assembly.GetEntryAssembly().GetName().Version) < 0)
                {
                    maxVersion = directoryVersion;
                    maxVersionDirectory = directory;
                }
            }

            // Check if need for config upgrade or is version too early to upgrade
            if ((string.IsNullOrEmpty(maxVersionDirectory)) || (maxVersion.CompareTo(firstUpgradableVersion) >= 0))
                return string.Empty;

            return maxVersionDirectory + @"\user.config";
        }
    }
}
