/*
 * Device settings page bound to MyDevicesSettingsViewModel; the view keeps its own reference so a
 * click on the device-name label can switch the view model into renaming mode.
 */
using System.Windows.Controls;
using System.Windows.Input;
using DalveTro.Modules.ViewModels;

namespace DalveTro.Modules.Views.Settings
{
    public partial class MyDevicesSettingsView : UserControl
    {
        private readonly MyDevicesSettingsViewModel _viewModel;
        public MyDevicesSettingsView(MyDevicesSettingsViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            DataContext = _viewModel;
        }

        private void OnDeviceNameLabelClick(object sender, MouseButtonEventArgs e)
        {
            _viewModel.IsRenamingDevice = true;
        }
    }
}
