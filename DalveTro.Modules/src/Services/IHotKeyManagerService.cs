using System.Windows.Input;

namespace DalveTro.Modules.Services
{
    /// <summary>
    /// Registers global hot keys.
    /// </summary>
    public interface IHotKeyManagerService
    {
        void AddHotkey(Key key, ModifierKeys modifiers);
    }
}
