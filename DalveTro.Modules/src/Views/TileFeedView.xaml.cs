/*
 * Binds the tile feed to its view model and passes two view events on to it: scrolling to the
 * bottom loads more history, and the Copy command copies the current item.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DalveTro.Modules.Controls;
using DalveTro.Modules.ViewModels;

namespace DalveTro.Modules.Views
{
    /// <summary>
    /// Interaction logic for TileFeedView.xaml
    /// </summary>
    public partial class TileFeedView
    {
        private readonly TileFeedViewModel _viewModel;

        public static readonly DependencyProperty PanelProperty =
            DependencyProperty.Register("Panel", typeof(AnimatingTilePanel), typeof(TileFeedView));

        public TileFeedView(TileFeedViewModel viewModel)
        {
            InitializeComponent();

            _viewModel = viewModel;
            DataContext = _viewModel;
        }

        private void ListScrolled(object sender, ScrollChangedEventArgs scrollChangedEventArgs)
        {
            // Loads more only at the very bottom, where offset plus viewport equals extent, and
            // not at offset zero. The last test skips the event where all content just appeared,
            // e.g. extent 800 with change 800.
            if (scrollChangedEventArgs.VerticalOffset != 0 &&
                scrollChangedEventArgs.ViewportHeight + scrollChangedEventArgs.VerticalOffset == scrollChangedEventArgs.ExtentHeight &&
                scrollChangedEventArgs.ExtentHeight != scrollChangedEventArgs.ExtentHeightChange)
            {
                _viewModel.LoadMoreHistoryCommand.Execute();
            }
        }

        /// <summary>
        /// Copy is handled by the view model's command.
        /// </summary>
        private void Copy_OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            _viewModel.CopyCurrentItemCommand.Execute();
        }
    }
}
