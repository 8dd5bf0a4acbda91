/*
 * Describes one action for display: its name, three icons, the command it runs and a TileCommand
 * flag.
 */
namespace DalveTro.Common.Types
{
    using DalveTro.Common.Types.ClipboardTypes;
    using System.Windows.Input;
    using System.Windows.Media;

    public class ActionData
    {
        public string DisplayName { get; set; }
        public ImageSource TileIcon { get; set; }
        public ImageSource Icon { get; set; }
        public ImageSource AltIcon { get; set; }
        public ICommand Command { get; set; }
        public bool TileCommand { get; set; }
    }
}
