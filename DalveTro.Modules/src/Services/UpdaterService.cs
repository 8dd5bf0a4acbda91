/*
 * Checks periodically for a newer build, downloads its installer to the temp folder and, once the
 * user has been idle long enough, launches it and shuts the application down. The check timer runs
 * AutoCheckForUpdate, which chains CheckForUpdate, DownloadUpdate and AutoInstallUpdate. The first
 * two run on pool threads and pass their results through the _updateUrl and _updateLocalPath
 * fields, so DownloadUpdate and InstallUpdate depend on the earlier steps having run.
 * InstallUpdate moves itself to the UI dispatcher and asks for confirmation and elevation on
 * servers. It launches an installer only when its signature matches the running program's.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
using System.Xml.Linq;
using Microsoft.Practices.Prism.Modularity;
using Unity;
using DalveTro.Common.Config;
using DalveTro.Common.Util;
using DalveTro.Resources.Properties;
using Timer = System.Timers.Timer;
using Microsoft.Practices.Prism.PubSubEvents;
using DalveTro.Common.Types;

namespace DalveTro.Modules.Services
{
    public class UpdaterService : IUpdaterService, IModule
    {
        /// <summary>
        /// Timer intervals are in milliseconds; the check timer repeats at this interval from
        /// Initialize onward.
        /// </summary>
        private readonly Timer _updateCheckTimer = new Timer(Properties.Settings.Default.AutoUpdateCheckInterval);
        /// <summary>
        /// This first instance is never started; AutoInstallUpdate replaces it with a started timer
        /// each time it defers an install.
        /// </summary>
        private Timer _launchUpdateTimer = new Timer(Properties.Settings.Default.AutoUpdateCheckInterval);

        /// <summary>
        /// Prevents a second confirmation prompt while one is already open on the UI thread.
        /// </summary>
        private bool _messageBoxShowing;
        private string _updateUrl;
        private string _updateLocalPath;

        [Dependency]
        public IUnityContainer UnityContainer { get; set; }

        [Dependency]
        public IUserActivityMonitorService UserActivityMonitorService { get; set; }


        public Version LatestVersion { get; private set; }
        public Version InstalledVersion { get; set; }
        
        public void Initialize()
        {
            UnityContainer.RegisterInstance(this as IUpdaterService);
            InstalledVersion = Assembly.GetEntryAssembly().GetName().Version;
            //DEBUG build on client machine (not MSI version)
            if (EndpointConfig.IsDebugBuild())
            {
                // Debug builds record the installed version but never start automatic checks.
                return;
            }

            _updateCheckTimer.Elapsed += (sender, args) => AutoCheckForUpdate();
            _updateCheckTimer.Start();
        }

        public Task<bool> CheckForUpdate()
        {
            return Task.Factory.StartNew(() =>
            {
                try
                {
                    using (var webClient = new WebClient())
                    {
                        // The manifest address is the configured endpoint with the manifest file
                        // name appended.
                        var uri = new Uri(EndpointConfig.UpdateServiceEndpointUrl + Properties.Settings.Default.UpdateConfigFilename, UriKind.Absolute);
                        var updateConfigXml = webClient.DownloadString(uri);

                        // The field is overwritten on each check, so an empty result also clears a
                        // URL found by an earlier check.
                        _updateUrl = GetConfigUpdateUrl(updateConfigXml);
                    }
                    if (string.IsNullOrEmpty(_updateUrl))
                    {
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    ExceptionLogger.Write("Error checking for update", ex);
                    return false;
                }

                return true;
            });
        }

        public Task<bool> DownloadUpdate()
        {
            return Task.Factory.StartNew(() =>
            {
                if (string.IsNullOrEmpty(_updateUrl))
                {
                    return false;
                }

                try
                {
                    // The installer keeps the URL's last path segment as its file name in the temp
                    // folder; e.g. a URL ending in /builds/Setup.msi is saved as Setup.msi there.
                    // A URL with no slash is used whole, since LastIndexOf returns -1 and the
                    // substring starts at 0. An older file with that name is deleted first.
                    _updateLocalPath = Path.GetTempPath()+_updateUrl.Substring(_updateUrl.LastIndexOf('/') + 1);
                    if (File.Exists(_updateLocalPath))
                    {
                        File.Delete(_updateLocalPath);
                    }
                    using (var webClient = new WebClient())
                    {
                        webClient.DownloadFile(_updateUrl, _updateLocalPath);
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    ExceptionLogger.Write("Unable to download update file", ex);
                }

                return false;
            });
        }

        public bool InstallUpdate()
        {
            // Timer callbacks reach here on pool threads, so the call re-enters itself
            // synchronously on the dispatcher thread, where the message box and Shutdown run, and
            // passes its result back.
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                return Application.Current.Dispatcher.Invoke(() => InstallUpdate());
            }

            // On servers the user confirms and the installer runs elevated; elsewhere it starts
            // silently with no prompt.
            if (SystemUtils.IsServer())
            {
                if (_messageBoxShowing)
                {
                    return false;
                }

                _messageBoxShowing = true;
                var result = MessageBox.Show(Resources.Properties.Resources.UpdateAvailable, Resources.Properties.Resources.UpdateDialogCaption, MessageBoxButton.YesNo);
                _messageBoxShowing = false;

                if (result != MessageBoxResult.Yes)
                {
                    return false;
                }

                if (!LaunchUpdateElevated(_updateLocalPath))
                {
                    return false;
                }

                // The application shuts down only once the installer process has started.
                ExitClient();
                return true;
            }

            if (!InstallUpdateStandard(_updateLocalPath)) return false;

            ExitClient();
            return true;
        }

        /// <summary>
        /// Runs from the timer's Elapsed handler; each step starts only when the previous one
        /// reports success.
        /// </summary>
        private async void AutoCheckForUpdate()
        {
            if (await CheckForUpdate())
            {
                if (await DownloadUpdate())
                {
                    AutoInstallUpdate();
                }
            }
        }

        private void AutoInstallUpdate()
        {
            // Example: with an idle interval of 300000 ms and last activity 60 s ago, 60000 is
            // below 300000, so the install is deferred and retried when the launch timer fires.
            var timeSinceLastActivity = DateTime.Now - UserActivityMonitorService.LastActivityTime;
            if (timeSinceLastActivity.TotalMilliseconds < Properties.Settings.Default.LaunchUpdateIdleTimeInterval)
            {
                // Both timers can get here at once; the lock keeps one launch timer alive at a time.
                lock (_updateCheckTimer)
                {
                    // Disposing the previous launch timer stops its repeats, so deferrals do not
                    // accumulate running timers.
                    _launchUpdateTimer.Dispose();
                    _launchUpdateTimer = new Timer(Properties.Settings.Default.AutoUpdateCheckInterval);
                    // The new timer repeats at the check interval and reruns this idle test on
                    // each tick.
                    _launchUpdateTimer.Elapsed +=
                        (sender, args) => AutoInstallUpdate();
                    _launchUpdateTimer.Start();
                }
                return;
            }

            InstallUpdate();

        }

        private static bool InstallUpdateStandard(string updateLocalPath)
        {
            if (!File.Exists(updateLocalPath) || !IsSignedLikeThisProgram(updateLocalPath))
            {
                return false;
            }

            // The path is quoted so spaces survive. Because start takes its first quoted argument
            // as a window title, a title is placed before the path to keep the path as the
            // command.
            var arguments = String.Format("\"{0}\" /install /quiet", updateLocalPath);
            var startInfo = new ProcessStartInfo()
            {
                FileName = "cmd.exe",
                Arguments = "/c start \"DalveTro Updater\" /b " + arguments,
                UseShellExecute = false,
                CreateNoWindow = true
            };

            // Success means cmd.exe started; the installer's own result is not awaited.
            var process = Process.Start(startInfo);
            return (process != null);
        }

        private static bool LaunchUpdateElevated(string updateLocalPath)
        {
            if(!File.Exists(updateLocalPath) || !IsSignedLikeThisProgram(updateLocalPath))
            {
                return false;
            }

            // The runas verb asks the shell to start the installer with elevation, which shows a
            // consent prompt.
            var startInfo = new ProcessStartInfo(updateLocalPath)
            {
                Arguments = "/install /quiet",
                Verb = "runas"
            };

            var process = Process.Start(startInfo);
            return (process != null);
        }

        /// <summary>
        /// A downloaded installer is launched only when its Authenticode signature is valid and it is signed
        /// by the signer of the running program.
        /// </summary>
        private static bool IsSignedLikeThisProgram(string updateLocalPath)
        {
            var fileInfo = new NativeMethods.WinTrustFileInfo { pcwszFilePath = updateLocalPath };
            // WinTrustData refers to the file info through a pointer, so a copy of the structure
            // is placed in unmanaged memory and released in finally.
            var pFile = Marshal.AllocHGlobal(Marshal.SizeOf(fileInfo));
            try
            {
                Marshal.StructureToPtr(fileInfo, pFile, false);
                // WinVerifyTrust returns 0 only when the signature verifies.
                if (NativeMethods.WinVerifyTrust(IntPtr.Zero, NativeMethods.WINTRUST_ACTION_GENERIC_VERIFY_V2, new NativeMethods.WinTrustData { pFile = pFile }) != 0)
                {
                    return false;
                }
                var runningProgram = Process.GetCurrentProcess().MainModule.FileName;
                // Signers are compared by certificate subject text. An unsigned file makes
                // CreateFromSignedFile throw CryptographicException, which is handled below as a
                // mismatch.
                return X509Certificate.CreateFromSignedFile(updateLocalPath).Subject.Equals(X509Certificate.CreateFromSignedFile(runningProgram).Subject);
            }
            catch (CryptographicException ex)
            {
                ExceptionLogger.Write("The update installer is not signed like this program", ex);
                return false;
            }
            finally
            {
                Marshal.DestroyStructure(pFile, typeof(NativeMethods.WinTrustFileInfo));
                Marshal.FreeHGlobal(pFile);
            }
        }

        private string GetConfigUpdateUrl(string configXml)
        {
            try
            {
                var xDoc = XDocument.Parse(configXml);
                if (xDoc.Document == null || xDoc.Root == null)
                {
                    return string.Empty;
                }

                var xVersionAttr = xDoc.Root.Attribute("CurrentVersion");
                if (xVersionAttr == null)
                {
                    return string.Empty;
                }

                Version latest;
                if (!Version.TryParse(xVersionAttr.Value, out latest))
                {
                    return string.Empty;
                }

                // LatestVersion is set from the manifest even when it is not newer than the
                // installed version.
                LatestVersion = latest;
                var isMajorUpdate = (LatestVersion.CompareTo(InstalledVersion) > 0);
                if (!isMajorUpdate)
                {
                    return string.Empty;
                }

                // The first Update element whose FromVersion equals the installed version's string
                // form supplies the URL. If none matches, First throws and the catch below returns
                // empty; a missing attribute throws and is handled the same way.
                var updateUrl = xDoc.Root
                                    .Elements("Update")
                                    .Where(el => el.Attribute("FromVersion").Value.Equals(InstalledVersion.ToString()))
                                    .First()
                                    .Attribute("UpdateUrl").Value;

                return string.IsNullOrEmpty(updateUrl) ? string.Empty : updateUrl;
            }
            catch (Exception e)
            {
                ExceptionLogger.Write("Unable to parse update manifest", e);
            }

            return string.Empty;
        }

        private static void ExitClient()
        {
            Application.Current.Shutdown();
        }
    }
}
