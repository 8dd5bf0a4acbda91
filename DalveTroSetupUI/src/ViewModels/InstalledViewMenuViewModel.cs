/*
 * Builds the tile list for the installed-program menu. Each tile takes its text from the
 * resources, its image from a fixed dictionary and its commands from the shared Commands class.
 * The constructor adds an uninstall tile and an update tile, then reads the app model's
 * PlannedAction and keeps the uninstall tile only when an uninstall is planned.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;
using FirstFloor.ModernUI.Presentation;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using DalveTroSetupUI.Models;
using DalveTroSetupUI.Properties;

namespace DalveTroSetupUI.ViewModels
{
    /// <summary>
    /// Encapsulates logic that the installed view menu needs to run the menu
    /// </summary>
    internal class InstalledViewMenuViewModel : NotifyPropertyChanged
    {

        /// <summary>
        /// Represents a key into the dictionary of images
        /// </summary>
        private enum MenuImageKey
        {
            Uninstall,
            Email,
            Url,
            Config
        };

        /// <summary>
        /// Menu tiles
        /// </summary>
        private ObservableCollection<InstalledViewMenuModel> _tiles;
        public ObservableCollection<InstalledViewMenuModel> Tiles
        {
            get { return _tiles; }
            // Only replacing the whole collection raises this notification; tiles added or removed
            // later rely on the collection's own change events.
            set { _tiles = value; OnPropertyChanged("Tiles"); }
        }
        /// <summary>
        /// Dictionary of collections of tile images
        /// </summary>
        private readonly Dictionary<MenuImageKey, BitmapImage> _menuImages =
            new Dictionary<MenuImageKey, BitmapImage> {
                { MenuImageKey.Uninstall, new BitmapImage(new Uri("/DalveTroSetupUI;component/Assets/delete.png", UriKind.Relative)) },
                { MenuImageKey.Email, new BitmapImage(new Uri("/DalveTroSetupUI;component/Assets/email.png", UriKind.Relative)) },
                { MenuImageKey.Url, new BitmapImage(new Uri("/DalveTroSetupUI;component/Assets/url.png", UriKind.Relative)) },
                { MenuImageKey.Config, new BitmapImage(new Uri("/DalveTroSetupUI;component/Assets/config.png", UriKind.Relative)) }
            };

        public InstalledViewMenuViewModel()
        {
            Tiles = new ObservableCollection<InstalledViewMenuModel>();

            // This tile must stay at index 0 because the check at the end of the constructor
            // removes it by position.
            Tiles.Add(new InstalledViewMenuModel()
            {
                Text = Resources.Uninstall,
                Image = _menuImages[MenuImageKey.Uninstall],
                Command = Commands.ApplicationUninstallCommand
            });

            // UpdateCommand is the tile's main command, CheckForUpdateCommand is set as its
            // LoadedCommand, and the tile shows a busy indicator.
            Tiles.Add(new InstalledViewMenuModel()
                {
                    Text = Resources.CheckingForUpdates,
                    Image = _menuImages[MenuImageKey.Config],
                    ShowBusyIndicator = true,
                    Command = Commands.UpdateCommand,
                    LoadedCommand = Commands.CheckForUpdateCommand
                });

            // PlannedAction is read only once, here, so the tiles do not follow later changes to
            // it; with Install planned, only the update tile remains.
            if (DalveTroSetupUiApp.Model.PlannedAction != LaunchAction.Uninstall)
            {
                // Remove the uninstall
                Tiles.RemoveAt(0);
            }
        }
    }
}
