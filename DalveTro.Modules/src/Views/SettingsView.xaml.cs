/*
 * Settings shell bound to SettingsViewViewModel; it is made focusable and takes logical and
 * keyboard focus on Loaded so keyboard input reaches it.
 */
using System.Windows;
using System.Windows.Input;
using DalveTro.Modules.ViewModels;

namespace DalveTro.Modules.Views
{
    public partial class SettingsView
    {
        public SettingsView(SettingsViewViewModel viewModel)
        {
            InitializeComponent();
            Focusable = true;
            DataContext = viewModel;
            Loaded += (o, args) =>
            {
                Focus();
                Keyboard.Focus(this);
            };

        }
    }
}
