using DalveTro.Modules.ViewModels;

namespace DalveTro.Modules.Views.Settings
{
    /// <summary>
    /// Interaction logic for PairDeviceSettingsView.xaml
    /// </summary>
    public partial class PairDeviceSettingsView
    {
        public PairDeviceSettingsView(PairDeviceSettingsViewModel viewModel)
        {
            InitializeComponent();

            // Bindings in the XAML resolve against this injected view model.
            DataContext = viewModel;
        }
    }
}
