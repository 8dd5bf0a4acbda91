/*
 * Loads the markup of a view that has no code-behind logic.
 */
namespace DalveTro.Modules.Views
{
	public partial class HiddenConfigView
	{
		public HiddenConfigView()
		{
			InitializeComponent();
		}
	}
}
