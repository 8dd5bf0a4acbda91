using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using DalveTroSetupUI.Properties;
using DalveTroSetupUI.ViewModels;

namespace DalveTroSetupUI.Views
{
    /// <summary>
    /// Interaction logic for TransitionAnimationView.xaml
    /// </summary>
    public partial class TransitionAnimationView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TransitionAnimationView"/> class.
        /// </summary>
        public TransitionAnimationView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Handles the TransitionAnimationControl_OnLoaded event and executes the ResizeToInstallViewStoryboard
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void TransitionAnimationControl_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Lets the window size to this control while the animation runs.
            Commands.ApplicationPrepareInstallViewCommand.Execute(null, this);

            // TryFindResource returns null instead of throwing when the key is missing.
            var storyboard = TryFindResource("ResizeToInstallViewStoryboard") as Storyboard;
            if (storyboard == null)
            {
                // run with no transition
                Width = Settings.Default.InstallViewWidth;
                Height = Settings.Default.InstallViewHeight;
                return;
            }

            // Subscribed before Begin so completion is observed. Completion swaps in the install
            // or uninstall view.
            storyboard.Completed += (o, args) => Commands.ApplicationInstallViewReadyCommand.Execute(null, this);
            // Fades Opacity from 0 to 1 over 0.5 s; true makes the storyboard controllable.
            storyboard.Begin(this, true);
        }
    }
}
