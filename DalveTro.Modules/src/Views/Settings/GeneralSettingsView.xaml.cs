/*
 * Settings page that only sets GeneralSettingsViewModel as DataContext after loading its markup.
 */
using System.Windows.Controls;
using DalveTro.Modules.ViewModels;

namespace DalveTro.Modules.Views.Settings
{
    public partial class GeneralSettingsView : UserControl
    {
        public GeneralSettingsView(GeneralSettingsViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
