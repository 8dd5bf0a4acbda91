using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DalveTroSetupUI.Properties;
using DalveTroSetupUI.ViewModels;

namespace DalveTroSetupUI.Views
{
    /// <summary>
    /// Interaction logic for UninstallView.xaml
    /// </summary>
    public partial class UninstallView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UninstallView"/> class.
        /// </summary>
        public UninstallView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Invokes ApplicationUninstallCompleteCommand when the detect complete label becomes visible.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private void DetectCompleteLabel_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // IsVisibleChanged fires for both directions and also depends on visible ancestors.
            // Only the change to visible completes the uninstall.
            if (!(bool) e.NewValue) return;
            // The window handles this by hiding itself, showing the completion message, then
            // closing the wizard.
            Commands.ApplicationUninstallCompleteCommand.Execute(null, this);
        }

        /// <summary>
        /// Invokes ApplicationUninstallCompleteCommand when the error message view is clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        private void ErrorLabel_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Clicking the error takes the same completion path as success, which shows the same
            // message and closes the wizard.
            Commands.ApplicationUninstallCompleteCommand.Execute(null, this);
        }
    }
}
