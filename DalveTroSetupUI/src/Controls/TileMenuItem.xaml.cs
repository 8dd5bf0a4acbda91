namespace DalveTroSetupUI.Controls
{
   /// <summary>
   /// Interaction logic for TileMenuItem.xaml
   /// </summary>
   public partial class TileMenuItem
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="TileMenuItem" /> class.
      /// </summary>
      public TileMenuItem()
      {
         this.InitializeComponent();
      }

      /// <summary>
      /// Called when tile is loaded.
      /// </summary>
      /// <param name="sender">The sender.</param>
      /// <param name="e">The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
      private void OnTileLoaded( object sender , System.Windows.RoutedEventArgs e )
      {
         // ReSharper disable once UseNullPropagation
         if ( !( sender is System.Windows.FrameworkElement ) || ( ( sender as System.Windows.FrameworkElement ).DataContext == null ) || !( ( ( System.Windows.FrameworkElement ) sender ).DataContext is DalveTroSetupUI.Models.InstalledViewMenuModel ) )
         {
            return;
         }

         // The sender is known to be a FrameworkElement whose DataContext is an
         // InstalledViewMenuModel here, so this cast never yields null.
         Models.InstalledViewMenuModel menuModel = ( ( System.Windows.FrameworkElement ) sender ).DataContext as Models.InstalledViewMenuModel;

         if ( menuModel.LoadedCommand == null )
         {
            return;
         }

         // Passes this control rather than the button as the command target, so the routed command
         // starts routing from the tile's own element.
         menuModel.LoadedCommand.Execute( menuModel , this );
      }
   }
}
