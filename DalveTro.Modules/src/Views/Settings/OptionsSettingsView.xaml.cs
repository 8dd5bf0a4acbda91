/*
 * Options settings page bound to OptionsSettingsViewModel, whose click handlers toggle a grid of
 * running applications and fill the executable-name box from a file browser.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using DalveTro.Modules.ViewModels;

namespace DalveTro.Modules.Views.Settings
{
    public partial class OptionsSettingsView : UserControl
    {
        public OptionsSettingsView(OptionsSettingsViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }

        private void SelectFromRunningApps_Clicked(object sender, RoutedEventArgs e)
        {
            RunningGrid.Visibility = Visibility.Visible;
            RunningGrid.BringIntoView();
        }

        private void BlockApplication_Clicked(object sender, RoutedEventArgs e)
        {
            // Choosing to block an application hides the running-apps picker again.
            RunningGrid.Visibility = Visibility.Collapsed;
            IgnoredList.BringIntoView();
        }

        private void BrowseForApplication_Clicked(object sender, RoutedEventArgs e)
        {
            var fileDialog = new OpenFileDialog
            {
                DefaultExt = ".exe",
                Filter = DalveTro.Resources.Properties.Resources.ExecutableDialogFilter
            };

            // ShowDialog returns a nullable bool; a cancelled or closed dialog yields false or
            // null, and either leaves ExecutableName unchanged.
            if (fileDialog.ShowDialog() ?? false) { ExecutableName.Text = fileDialog.FileName; }
        }
    }
}
