/*
 * Lets the user drag the window by the mini-mode title bar: a left-button press walks up the
 * visual tree from the sender to the enclosing Window and calls DragMove on it.
 */
using System.Windows;
using System.Windows.Input;
using DalveTro.Modules.ViewModels;

namespace DalveTro.Modules.Views
{
	/// <summary>
	/// Interaction logic for MiniModeHeaderView.xaml
	/// </summary>
	public partial class MiniModeHeaderView
	{
		public MiniModeHeaderView()
		{
			InitializeComponent();
		}

		private void MiniModeTitleBar_MouseDown(object sender, MouseButtonEventArgs e)
		{
			if (e.ChangedButton == MouseButton.Left)
			{
				var parent = GetParentWindow(sender as DependencyObject);
				parent.DragMove();
			}
		}

		private Window GetParentWindow(DependencyObject child)
		{
			var parent = child;

			while (parent != null)
			{
				parent = System.Windows.Media.VisualTreeHelper.GetParent(parent);

				// Stops at the first Window ancestor; the sender itself is never tested.
				if (parent is Window)
					return parent as Window;
			}

			return null;
		}
	}
}
