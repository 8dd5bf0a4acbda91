/*
 * Details pane whose data context is the details region's context, assigned before the markup
 * loads. Once loaded, it takes keyboard focus so that its copy command receives key input. The
 * copy handler assumes that context is a TileFeedViewModel.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Prism.Regions;
using DalveTro.Modules.ViewModels;
using DalveTro.Common.Config;

namespace DalveTro.Modules.Views
{
	/// <summary>
	/// Interaction logic for DetailsView.xaml
	/// </summary>
	public partial class DetailsView
	{
		public DetailsView(IRegionManager regionManager)
		{
			DataContext = regionManager.Regions[RegionNames.DetailsRegion].Context;
			Focusable = true;
			InitializeComponent();

			Loaded += delegate(object o, RoutedEventArgs args)
			{
				Focus();
				Keyboard.Focus(this);
			};
		}

		~DetailsView()
		{
			try
			{
				DataContext = null;
			}
			catch (InvalidOperationException)
			{
			}
		}

		private void Copy_OnExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			((TileFeedViewModel)DataContext).CopyCurrentItemCommand.Execute();
		}
	}
}
