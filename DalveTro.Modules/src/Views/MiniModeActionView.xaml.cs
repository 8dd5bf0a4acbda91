using DalveTro.Modules.ViewModels;

namespace DalveTro.Modules.Views
{
	/// <summary>
	/// Interaction logic for MiniModeActionView.xaml
	/// </summary>
	public partial class MiniModeActionView 
	{
		/// <summary>
		/// No DataContext is set here, so it is inherited from the parent element.
		/// </summary>
		public MiniModeActionView()
		{
			InitializeComponent();
		}
	}
}
