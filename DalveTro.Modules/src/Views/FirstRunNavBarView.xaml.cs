using DalveTro.Modules.ViewModels;

namespace DalveTro.Modules.Views
{
	/// <summary>
	/// Interaction logic for FirstRunNavBarView.xaml
	/// </summary>
	public partial class FirstRunNavBarView
	{
		/// <summary>
		/// The view model comes from Unity and is assigned after the XAML loads.
		/// </summary>
		public FirstRunNavBarView(FirstRunNavBarViewModel viewModel)
		{
			InitializeComponent();

			DataContext = viewModel;
		}
	}
}
