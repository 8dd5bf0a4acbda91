using System.Windows.Controls;
using System.Windows.Input;

namespace DalveTro.Modules.Services
{
    /// <summary>
    /// The program's icon in the notification area, with its commands, tooltip and menu.
    /// </summary>
    public interface ITrayIconService
    {
        ICommand LeftClickCommand { get; set; }

        ICommand DoubleClickCommand { get; set; }

        string ToolTipText { get; set; }

        void AddContextMenuItem(Control menuItem);

        void ResetContextMenu();
    }
}
