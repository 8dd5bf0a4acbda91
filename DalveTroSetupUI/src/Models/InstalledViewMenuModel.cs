using FirstFloor.ModernUI.Presentation;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace DalveTroSetupUI.Models
{
   /// <summary>
   /// Base class for installed view tiles.
   /// </summary>
   internal class InstalledViewMenuModel : NotifyPropertyChanged
   {
      /// <summary>
      /// Backing fields for the bindable tile properties; each setter raises change notification
      /// even when the value is unchanged.
      /// </summary>
      private string _text;
      private string _subText;
      private BitmapSource _image;
      private bool _showBusyIndicator;
      /// <summary>
      /// RoutedCommand instances carry no handler; whatever CommandBinding is found along the
      /// target's route does the work.
      /// </summary>
      private RoutedCommand _command;
      private RoutedCommand _loadedCommand;

      /// <summary>
      /// Gets or sets the description.
      /// </summary>
      /// <value>
      /// The description.
      /// </value>
      public string Text
      {
         get
         {
            return _text;
         }

         set
         {
            _text = value;
            OnPropertyChanged( "Text" );
         }
      }

      /// <summary>
      /// Gets or sets the sub text.
      /// </summary>
      /// <value>
      /// The sub text.
      /// </value>
      public string SubText
      {
         get
         {
            return _subText;
         }

         set
         {
            _subText = value;
            OnPropertyChanged( "SubText" );
         }
      }

      /// <summary>
      /// Gets or sets the image.
      /// </summary>
      /// <value>
      /// The image.
      /// </value>
      public BitmapSource Image
      {
         get
         {
            return _image;
         }

         set
         {
            _image = value;
            OnPropertyChanged( "Image" );
         }
      }

      /// <summary>
      /// Gets or sets the command associated with a loaded event.
      /// </summary>
      /// <value>
      /// The command.
      /// </value>
      public RoutedCommand LoadedCommand
      {
         get
         {
            return _loadedCommand;
         }

         // TileMenuItem reads this once when its button loads, so a value assigned later is not
         // executed for a tile that is already loaded.
         set
         {
            _loadedCommand = value;
            OnPropertyChanged( "LoadedCommand" );
         }
      }

      /// <summary>
      /// Gets or sets the command associated with the selection of this object.
      /// </summary>
      /// <value>
      /// The command.
      /// </value>
      public RoutedCommand Command
      {
         get
         {
            return _command;
         }

         set
         {
            _command = value;
            OnPropertyChanged( "Command" );
         }
      }
   
      /// <summary>
      /// Gets or sets a value indicating whether [show busy indicator].
      /// </summary>
      /// <value>
      ///   <c>true</c> if [show busy indicator]; otherwise, <c>false</c>.
      /// </value>
      public bool ShowBusyIndicator
      {
         get
         {
            return _showBusyIndicator;
         }

         // Raising the notification lets a bound busy indicator update while an action for this
         // tile is still running.
         set
         {
            _showBusyIndicator = value;
            OnPropertyChanged( "ShowBusyIndicator" );
         }
      }       
   }
}
