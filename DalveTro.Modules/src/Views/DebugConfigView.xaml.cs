/*
 * Binds the view to the DebugConfigViewModel passed to its constructor.
 */
using DalveTro.Modules.ViewModels;

namespace DalveTro.Modules.Views
{
	public partial class DebugConfigView
	{
		public DebugConfigView(DebugConfigViewModel viewModel)
		{
			InitializeComponent();

			DataContext = viewModel;
		}
	}
}
