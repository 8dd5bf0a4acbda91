using System.Windows.Input;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using DalveTroSetupUI.Models;

namespace DalveTroSetupUI.ViewModels
{
    /// <summary>
    /// Storage/container class for strongly typed Command bindings
    /// </summary>
    public static class Commands
    {

        /// <summary>
        /// User has clicked INSTALL, we have to do a bunch of work before installing
        /// </summary>
        public static RoutedCommand ApplicationInstallCommand { get; private set; }

        /// <summary>
        /// User wants to uninstall
        /// </summary>
        public static RoutedCommand ApplicationUninstallCommand { get; private set; }

        /// <summary>
        /// User has cancelled the install process
        /// </summary>
        public static RoutedCommand ApplicationInstallCancelledCommand { get; private set; }

        /// <summary>
        /// User wants to close the setup window
        /// </summary>
        public static RoutedCommand CloseWindowCommand { get; private set; }

        /// <summary>
        /// Installation has completed
        /// </summary>
        public static RoutedCommand ApplicationInstallCompleteCommand { get; private set; }

        /// <summary>
        /// Uninstallation has completed
        /// </summary>
        public static RoutedCommand ApplicationUninstallCompleteCommand { get; private set; }

        /// <summary>
        /// User has clicked CHECK FOR UPDATES - we need to hit the updater lib and see if 
        /// an upgraded package is available.
        /// </summary>
        public static RoutedCommand CheckForUpdateCommand { get; private set; }

        /// <summary>
        /// Update to a new version!
        /// </summary>
        public static RoutedCommand UpdateCommand { get; private set; }

        /// <summary>
        /// Bound to a RoutedCommand separate from ApplicationUninstallCommand; the two are never
        /// the same instance, so a binding to one does not fire handlers of the other.
        /// </summary>
        public static RoutedCommand UninstallCommand { get; private set; }

        /// <summary>
        /// Send an email asking for more information
        /// </summary>
        public static RoutedCommand SendFeedbackCommand { get; private set; }

        /// <summary>
        /// Go to the onclip website
        /// </summary>
        public static RoutedCommand GoToDalveTroWebCommand { get; private set; }
        /// <summary>
        /// Go to the onclip sharepoint site
        /// </summary>
        public static RoutedCommand GoToDalveTroSharepointCommand { get; private set; }
        
        /// <summary>
        /// A previous version of DalveTro was detected, so update it
        /// </summary>
        public static RoutedCommand UpdateExistingDalveTroCommand { get; private set; }

        /// <summary>
        /// Paired commands around showing the install view; only their creation is shown here, so
        /// any order between them is set by the handlers that bind them.
        /// </summary>
        public static RoutedCommand ApplicationPrepareInstallViewCommand { get; private set; }
        public static RoutedCommand ApplicationInstallViewReadyCommand { get; private set; }

        /// <summary>
        /// Every command is created once in the static constructor, before first use, so bindings
        /// and handlers compare against the same RoutedCommand instance for the life of the
        /// process.
        /// </summary>
        static Commands()
        {
            ApplicationInstallCommand = new RoutedCommand();
            ApplicationUninstallCommand = new RoutedCommand();
            ApplicationInstallCompleteCommand = new RoutedCommand();
            ApplicationInstallCancelledCommand = new RoutedCommand();
            CloseWindowCommand = new RoutedCommand();
            ApplicationUninstallCompleteCommand = new RoutedCommand();
            CheckForUpdateCommand = new RoutedCommand();
            UpdateCommand = new RoutedCommand();
            UninstallCommand = new RoutedCommand();
            SendFeedbackCommand = new RoutedCommand();
            GoToDalveTroWebCommand = new RoutedCommand();
            GoToDalveTroSharepointCommand = new RoutedCommand();
            UpdateExistingDalveTroCommand = new RoutedCommand();
            // RoutedCommand is matched by reference, so recreating any of these later would break
            // existing CommandBindings silently.
            ApplicationPrepareInstallViewCommand = new RoutedCommand();
            ApplicationInstallViewReadyCommand = new RoutedCommand();
        }
    }
}
