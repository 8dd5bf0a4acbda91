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

        /// <summary>
        /// The country code or number changed, so the view model checks the number again.
        /// </summary>
        private void PhoneNumber_OnTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            ((PairDeviceSettingsViewModel)DataContext).PhoneNumberChangedCommand.Execute();
        }
    }
}
