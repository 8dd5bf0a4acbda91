/*
 * Builds the catalogue of actions that an item can offer, pairing each action's display text and
 * icons with a command taken from the ActionCommands it is given. The constructor first creates
 * the ten ActionData objects, then groups them into a per-content-type list in SharedActions. That
 * order is required, because the lists capture whatever the action properties hold at the moment
 * they are built. Text and icons come from the resource class and from the running WPF
 * application's resource dictionary, so the model can only be created inside a live application.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using DalveTro.Common.Types;
using DalveTro.Resources.Properties;

namespace DalveTro.Modules.Models {
    using Resources = DalveTro.Resources.Properties.Resources;
    /// <summary>
    /// Describes all available actions for an item
    /// </summary>
    public class ActionModel {
        /// <summary>
        /// Holds the same ActionCommands instance whose commands are stored in each action's
        /// Command property.
        /// </summary>
        public ActionCommands Commands { get; private set; }

        /// <summary>
        /// Each action property is assigned once, in BuildActions, and cannot be reassigned from
        /// outside.
        /// </summary>
        public ActionData CopyAction { get; private set; }
        public ActionData DeleteAction { get; private set; }
        public ActionData PinAction { get; private set; }
        public ActionData UnpinAction { get; private set; }
        public ActionData EmailAction { get; private set; }
        public ActionData BrowseAction { get; private set; }
        public ActionData OpenAction { get; private set; }
        public ActionData SaveAction { get; private set; }
        public ActionData CallAction { get; private set; }
        public ActionData DirectionsAction { get; private set; }

        /// <summary>
        /// Keyed by content type. Each value holds references to the action objects above, not
        /// copies, so a change to CopyAction shows up in every list that contains it.
        /// </summary>
        public Dictionary<DalveTroContentType, List<ActionData>> SharedActions { get; private set; }

        /// <summary>
        /// If BuildSharedActions ran first, every list would be filled with null entries, because
        /// the action properties would not yet be assigned.
        /// </summary>
        public ActionModel(ActionCommands actionCommands) {
            Commands = actionCommands;

            BuildActions(actionCommands);
            BuildSharedActions();
        }

        /// <summary>
        /// Each icon is looked up in Application.Current.Resources by a key built from an action
        /// prefix and a Tile, White or Black suffix. The as cast leaves an icon null when its
        /// resource is not an ImageSource. Application.Current must be non-null here.
        /// </summary>
        private void BuildActions(ActionCommands actionCommands) {
            // TileCommand is true for copy, delete, pin, unpin, browse, open, call and directions,
            // and false only for email and save.
            CopyAction = new ActionData {
                DisplayName = Resources.Copy,
                TileIcon = Application.Current.Resources["RecopyTile"] as ImageSource, 
                Icon = Application.Current.Resources["RecopyWhite"] as ImageSource, 
                AltIcon = Application.Current.Resources["RecopyBlack"] as ImageSource, 
                Command = actionCommands.CopyCommand,
                TileCommand = true
            };

            DeleteAction = new ActionData {
                DisplayName = Resources.Delete,
                TileIcon = Application.Current.Resources["DeleteTile"] as ImageSource, 
                Icon = Application.Current.Resources["DeleteWhite"] as ImageSource, 
                AltIcon = Application.Current.Resources["DeleteBlack"] as ImageSource, 
                Command = actionCommands.DeleteCommand,
                TileCommand = true
            };

            PinAction = new ActionData {
                DisplayName = Resources.Pin,
                TileIcon = Application.Current.Resources["PinTile"] as ImageSource, 
                Icon = Application.Current.Resources["PinWhite"] as ImageSource, 
                AltIcon = Application.Current.Resources["PinBlack"] as ImageSource, 
                Command = actionCommands.PinCommand,
                TileCommand = true
            };

            UnpinAction = new ActionData {
                DisplayName = Resources.Unpin,
                TileIcon = Application.Current.Resources["UnpinTile"] as ImageSource, 
                Icon = Application.Current.Resources["UnpinWhite"] as ImageSource, 
                AltIcon = Application.Current.Resources["UnpinBlack"] as ImageSource, 
                Command = actionCommands.UnpinCommand,
                TileCommand = true
            };

            // Email is one of the two actions whose TileCommand is false.
            EmailAction = new ActionData {
                DisplayName = Resources.Email,
                TileIcon = Application.Current.Resources["EmailTile"] as ImageSource, 
                Icon = Application.Current.Resources["EmailWhite"] as ImageSource, 
                AltIcon = Application.Current.Resources["EmailBlack"] as ImageSource, 
                Command = actionCommands.EmailCommand,
                TileCommand = false
            };

            // Browse is bound to OpenCommand, not BrowseCommand, so executing it runs
            // OpenCommand_OnExecuted with the same data.
            BrowseAction = new ActionData {
                DisplayName = Resources.LaunchInBrowser,
                TileIcon = Application.Current.Resources["BrowserLaunchTile"] as ImageSource,
                Icon = Application.Current.Resources["BrowserLaunchWhite"] as ImageSource,
                AltIcon = Application.Current.Resources["BrowserLaunchBlack"] as ImageSource, 
                Command = actionCommands.OpenCommand,
                TileCommand = true
            };
            
            // Open, browse, call and directions all share OpenCommand and differ only in their
            // text and icons.
            OpenAction = new ActionData {
                DisplayName = Resources.Open,
                TileIcon = Application.Current.Resources["OpenTile"] as ImageSource,
                Icon = Application.Current.Resources["OpenWhite"] as ImageSource,
                AltIcon = Application.Current.Resources["OpenBlack"] as ImageSource,
                Command = actionCommands.OpenCommand,
                TileCommand = true
            };

            // Save is the other action with TileCommand false. It is the only action bound to
            // SaveCommand.
            SaveAction = new ActionData {
                DisplayName = Resources.Save,
                TileIcon = Application.Current.Resources["SaveTile"] as ImageSource,
                Icon = Application.Current.Resources["SaveWhite"] as ImageSource,
                AltIcon = Application.Current.Resources["SaveBlack"] as ImageSource,
                Command = actionCommands.SaveCommand,
                TileCommand = false
            };

            // Call goes through OpenCommand as well, so for a phone item it ends in the item's
            // Open method.
            CallAction = new ActionData {
                DisplayName = Resources.Call,
                TileIcon = Application.Current.Resources["CallTile"] as ImageSource,
                Icon = Application.Current.Resources["CallWhite"] as ImageSource,
                AltIcon = Application.Current.Resources["CallBlack"] as ImageSource,
                Command = actionCommands.OpenCommand,
                TileCommand = true
            };

            // Directions also uses OpenCommand, and only its text and icons set it apart from the
            // open action.
            DirectionsAction = new ActionData {
                DisplayName = Resources.GetDirections,
                TileIcon = Application.Current.Resources["DirectionsTile"] as ImageSource,
                Icon = Application.Current.Resources["DirectionsWhite"] as ImageSource,
                AltIcon = Application.Current.Resources["DirectionsBlack"] as ImageSource,
                Command = actionCommands.OpenCommand,
                TileCommand = true
            };
        }

        /// <summary>
        /// Each list holds six actions and begins with copy, pin, unpin and delete. For example,
        /// Phone then adds email and call, and Url adds email and browse. A content type without an
        /// entry here has no list in the dictionary.
        /// </summary>
        private void BuildSharedActions() {
            SharedActions = new Dictionary<DalveTroContentType, List<ActionData>> {
                { 
                    DalveTroContentType.Text, new List<ActionData> {
                        CopyAction, PinAction, UnpinAction, DeleteAction, EmailAction, OpenAction
                    }
                },
                { 
                    DalveTroContentType.Image, new List<ActionData> {
                        CopyAction, PinAction, UnpinAction, DeleteAction, EmailAction, OpenAction
                    }
                },
                {
                    DalveTroContentType.Phone, new List<ActionData> {
                        CopyAction, PinAction, UnpinAction, DeleteAction, EmailAction, CallAction
                    }
                },
                {
                    DalveTroContentType.Address, new List<ActionData> {
                        CopyAction, PinAction, UnpinAction, DeleteAction, EmailAction, DirectionsAction
                    }
                },
                {
                    DalveTroContentType.Url, new List<ActionData> {
                        CopyAction, PinAction, UnpinAction, DeleteAction, EmailAction, BrowseAction
                    }
                },
                {
                    DalveTroContentType.Document, new List<ActionData>
                    {
                         CopyAction, PinAction, UnpinAction, DeleteAction, OpenAction, SaveAction
                    }
                }
            };
        }
    }
}
