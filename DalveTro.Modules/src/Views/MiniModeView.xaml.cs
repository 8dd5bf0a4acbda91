/*
 * Hands the mini-mode view model a command that scrolls this view's ScrollViewer back to the top,
 * so the view model can trigger that scroll without touching the control.
 */
using System.Windows;
using DalveTro.Modules.ViewModels;
using Microsoft.Practices.Prism.Commands;

namespace DalveTro.Modules.Views
{
    /// <summary>
    /// Interaction logic for MiniModeView.xaml
    /// </summary>
    public partial class MiniModeView
    {
        public MiniModeView(MiniModeViewModel viewModel)
        {
            InitializeComponent();

            viewModel.ScrollViewToTopCommand = new DelegateCommand(ScrollViewToTop);
        }

        private void ScrollViewToTop()
        {
            ScrollViewer.ScrollToTop();
        }
    }
}
