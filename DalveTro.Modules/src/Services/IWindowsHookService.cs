using System;
using System.Windows.Interop;

namespace DalveTro.Modules.Services
{
    /// <summary>
    /// A message-only window whose messages are handed to the listeners registered for them.
    /// </summary>
    public interface IWindowsHookService
    {
        IntPtr WindowHandle { get; }

        void AddHookListener(HwndSourceHook hookCallback, int hookValue);

        void RemoveHookListener(HwndSourceHook hookCallback);
    }
}
