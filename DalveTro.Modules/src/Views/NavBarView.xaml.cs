using System.Windows;
using System.Windows.Controls;
using DalveTro.Modules.ViewModels;

namespace DalveTro.Modules.Views
{
    /// <summary>
    /// Interaction logic for NavBarView.xaml
    /// </summary>
    public partial class NavBarView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NavBarView"/> class.
        /// </summary>
        /// <param name="viewModel">The view model to set for this view's <see cref="FrameworkElement.DataContext" />.</param>
        public NavBarView(NavBarViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
        
        /// <summary>
        /// Opens the button's own context menu as a pop-up under the button when it is clicked.
        /// </summary>
        public void GlobalButton_OnClick(object sender, RoutedEventArgs args)
        {
            var fwe = sender as FrameworkElement;
            // A sender that is not a FrameworkElement has no context menu, so the click is
            // ignored.
            if (fwe == null)
            {
                return;
            }

            // Setting the placement target first makes the menu open next to the clicked button
            // and not somewhere else on screen.
            fwe.ContextMenu.PlacementTarget = fwe;
            fwe.ContextMenu.IsOpen = true;
        }
    }
}
