using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using FirstFloor.ModernUI.Windows.Controls;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using DalveTroSetupUI.Models;
using DalveTroSetupUI.Properties;
using DalveTroSetupUI.ViewModels;

namespace DalveTroSetupUI.Views
{
    /// <summary>
    /// Interaction logic for DalveTroSetupUiWindow.xaml
    /// </summary>
    public partial class DalveTroSetupUiWindow
    {
        /// <summary>
        /// Set only once install or uninstall starts, so the window recentres only during the
        /// transition and later, not during its first layout.
        /// </summary>
        private readonly DalveTroSetupUiViewModel _viewModel;
        private bool _monitorSizeChange;
        /// <summary>
        /// Chooses which view and command follow the transition animation: true for install, false
        /// for uninstall.
        /// </summary>
        private bool _installing;

        /// <summary>
        /// Initializes a new instance of the <see cref="DalveTroSetupUiWindow"/> class.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        public DalveTroSetupUiWindow(DalveTroSetupUiViewModel viewModel)
        {
            InitializeComponent();

            // FindResource throws if the key is missing; the cast gives null if the resource is
            // not a Style.
            Style = FindResource("EmptyWindow") as Style;

            _viewModel = viewModel;
            DataContext = _viewModel;
        }

        /// <summary>
        /// Handles the InstallApplication command and changes the frame to the transition animation view page.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
        private void OnInstallApplicationCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // The transition view's Loaded handler sizes the window to its content. Recentring
            // keeps the window's centre fixed while it resizes.
            _monitorSizeChange = true;
            _installing = true;
            InnerContentFrame.Source = new Uri("/DalveTroSetupUI;component/Views/TransitionAnimationView.xaml", UriKind.Relative);
        }

        /// <summary>
        /// Handles the UninstallApplicationCommand command and changes the frame to the transition animation view page.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ExecutedRoutedEventArgs"/> instance containing the event data.</param>
        private void OnUninstallApplicationCommand(object sender, ExecutedRoutedEventArgs e)
        {
            _monitorSizeChange = true;
            _installing = false;
            SetValue(SizeToContentProperty, SizeToContent.Manual);
            InnerContentFrame.Source = new Uri("/DalveTroSetupUI;component/Views/TransitionAnimationView.xaml", UriKind.Relative);
        }
    
        /// <summary>
        /// Handles the ApplicationInstallViewReadyCommand command and changes the frame to the installation page.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
        private void OnApplicationInstallViewReadyCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Caps the window at the install view size before switching views, on both the
            // animated and the direct uninstall path.
            MaxHeight = Settings.Default.InstallViewHeight;
            MaxWidth = Settings.Default.InstallViewWidth;
            // Needed because the direct uninstall path in Loaded can arrive here after the window
            // was hidden.
            Visibility = Visibility.Visible;
            // Stops the window tracking content size, which the transition view turned on.
            SetValue(SizeToContentProperty, SizeToContent.Manual);
            // The window takes the install view's size, on the animated and on the direct uninstall path.
            Width = MaxWidth;
            Height = MaxHeight;
            if (_installing)
            {
                InnerContentFrame.Source =
                    new Uri(
                        "/DalveTroSetupUI;component/Views/InstallView.xaml",
                        UriKind.Relative);
                _viewModel.InstallCommand.Execute(null);
            }
            else
            {
                InnerContentFrame.Source =
                    new Uri(
                        "/DalveTroSetupUI;component/Views/UninstallView.xaml",
                        UriKind.Relative);
                _viewModel.UninstallCommand.Execute(null);
            }
        }

        /// <summary>
        /// Handles the ApplicationPrepareInstallViewCommand command and lets the window size to its content.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
        private void OnApplicationPrepareInstallViewCommand(object sender, ExecutedRoutedEventArgs e)
        {
            SetValue(SizeToContentProperty, SizeToContent.WidthAndHeight);
        }

        /// <summary>
        /// Handles the InstallCompleteCommand command and close the installation wizard.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ExecutedRoutedEventArgs"/> instance containing the <see cref="bool"/> result of the install command as a parameter.</param>
        private void OnInstallCompleteCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // The parameter must be a boxed bool; null or any other type throws here.
            var result = (bool) e.Parameter;
            if (result)
            {
                // The app is launched only after a successful install; completion runs either way.
                _viewModel.LaunchAppCommand.Execute(null);
            }
            _viewModel.InstallCompleteCommand.Execute(null);
        }

        /// <summary>
        /// Handles the UninstallCompleteCommand command and close the installation wizard.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
        private void OnUninstallCompleteCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Hidden first so only the message box shows. MessageBox.Show blocks, so completion
            // runs only after the user dismisses it.
            Visibility = Visibility.Hidden;
            MessageBox.Show(Properties.Resources.UninstallComplete, Properties.Resources.InstallerTitle);
            _viewModel.InstallCompleteCommand.Execute(null);
        }

        /// <summary>
        /// Handles the InstallCancelledCommand command and close the installation wizard.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
        private void OnInstallApplicationCancelledCommand(object sender, ExecutedRoutedEventArgs e)
        {
            _viewModel.InstallCancelledCommand.Execute(null);
        }

        /// <summary>
        /// Handles the Loaded event: an explicit uninstall is confirmed and started directly, otherwise the license agreement or the installed landing page is shown depending on the install state.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private async void DalveTroSetupUiWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            // cmd = "uninstall" for bootstrapper will explicitly running uninstall process 
            var cmd = DalveTroSetupUiApp.Model.Command;
            // An uninstall requested through the bootstrapper skips the licence and landing pages.
            // The window stays hidden while the update check runs.
            if (cmd.Action == LaunchAction.Uninstall)
            {
                Visibility = Visibility.Hidden;
                //so user cannot see UI, but UI thread is running
                var hasUpdate = await CheckForUpdate();
                // When an update is found, control falls through to the normal state-based page
                // instead of asking to uninstall.
                if (!hasUpdate)
                {
                    // Any answer other than Yes closes the wizard without uninstalling.
                    if (MessageBox.Show(Properties.Resources.UninstallConfirm, Properties.Resources.InstallerTitle, MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                    {
                        _viewModel.CloseWindowCommand.Execute(null);
                        return;
                    }
                    // Jumps straight to the uninstall view without the transition animation, so
                    // _monitorSizeChange stays false and no recentring happens.
                    MaxHeight = Settings.Default.InstallViewHeight;
                    MaxWidth = Settings.Default.InstallViewWidth;
                    _installing = false;
                    Visibility = Visibility.Visible;
                    // With _installing false, this shows UninstallView and runs UninstallCommand.
                    Commands.ApplicationInstallViewReadyCommand.Execute(null, this);
                    return;
                }
            }

            Visibility = Visibility.Visible;
            // States not listed leave the frame without a page.
            switch (_viewModel.State)
            {
                case DalveTroSetupUiModel.InstallState.DetectedAbsent:
                    InnerContentFrame.Source =
                        new Uri(
                            "/DalveTroSetupUI;component/Views/LicenseAgreementView.xaml",
                            UriKind.Relative);
                    break;
                case DalveTroSetupUiModel.InstallState.DetectedPresent:
                case DalveTroSetupUiModel.InstallState.DetectedUpgrade:
                case DalveTroSetupUiModel.InstallState.DetectedDowngrade:
                    // The landing page sizes the window to its content; the licence page keeps the
                    // current sizing.
                    SetValue(SizeToContentProperty, SizeToContent.WidthAndHeight);
                    InnerContentFrame.Source =
                        new Uri(
                            "/DalveTroSetupUI;component/Views/InstalledViewLandingPage.xaml",
                            UriKind.Relative);
                    break;
            }
        }

        /// <summary>
        /// Returns false when the check throws, after showing the error. A failed check therefore
        /// leads to the uninstall confirmation.
        /// </summary>
        static async Task<bool> CheckForUpdate()
        {
            try
            {
                // The production endpoint is used: the setup never turns on the dev endpoint setting.
                var updater = new DalveTro.Modules.Services.UpdaterService()
                {
                    InstalledVersion = DalveTroSetupUiApp.Model.InstalledDalveTroVersion
                };
                return await updater.CheckForUpdate();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            return false;
        }

        /// <summary>
        /// The landing page's update tile asks, once loaded, whether an update exists, and shows the answer.
        /// </summary>
        private async void OnCheckForUpdateCommand(object sender, ExecutedRoutedEventArgs e)
        {
            var tile = e.Parameter as InstalledViewMenuModel;
            var hasUpdate = await CheckForUpdate();
            if (tile == null)
            {
                return;
            }
            tile.ShowBusyIndicator = false;
            tile.Text = hasUpdate ? Properties.Resources.Update : Properties.Resources.NoUpdate;
            tile.SubText = hasUpdate ? Properties.Resources.AlreadyInstalledUpgradeAvailable : Properties.Resources.AlreadyInstalledUpgradeNotAvailable;
        }

        /// <summary>
        /// The update tile downloads the update and starts it, which closes this setup.
        /// </summary>
        private async void OnUpdateCommand(object sender, ExecutedRoutedEventArgs e)
        {
            var tile = e.Parameter as InstalledViewMenuModel;
            if (tile == null || tile.ShowBusyIndicator)
            {
                return;
            }
            var updater = new DalveTro.Modules.Services.UpdaterService()
            {
                InstalledVersion = DalveTroSetupUiApp.Model.InstalledDalveTroVersion
            };
            if (!await updater.CheckForUpdate())
            {
                tile.Text = Properties.Resources.NoUpdate;
                return;
            }
            tile.ShowBusyIndicator = true;
            tile.Text = Properties.Resources.Updating;
            var downloaded = await updater.DownloadUpdate();
            tile.ShowBusyIndicator = false;
            tile.Text = !downloaded ? Properties.Resources.UpdateDownloadFailed
                : updater.InstallUpdate() ? Properties.Resources.UpdateSuccessful : Properties.Resources.UpdateFailed;
        }

        /// <summary>
        /// Handles the CloseWindowCommand command and closes the installation wizard.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
        private void OnCloseWindowCommand(object sender, ExecutedRoutedEventArgs e)
        {
            _viewModel.CloseWindowCommand.Execute(null);
        }

        /// <summary>
        /// Handles the Closed event of the DalveTroSetupUiWindow control and shuts down the dispatcher.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void DalveTroSetupUiWindow_OnClosed(object sender, EventArgs e)
        {
            // Ends the dispatcher loop, so closing this window ends the setup UI.
            DalveTroSetupUiApp.Dispatcher.InvokeShutdown();
        }

        /// <summary>
        /// Handles the SizeChanged event of the ModernWindow control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="SizeChangedEventArgs"/> instance containing the event data.</param>
        private void ModernWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Size changes before install or uninstall starts leave the position alone.
            if (!_monitorSizeChange) return;
            if (e.WidthChanged)
            {
                // Shifts by half the change so the centre stays put. For example, width 400 to 600
                // moves Left by (400 − 600) / 2 = −100.
                Left = Left + (e.PreviousSize.Width - e.NewSize.Width)/2;
            }
            if (e.HeightChanged)
            {
                Top = Top + (e.PreviousSize.Height - e.NewSize.Height)/2;
            }

        }
    }
}
