/*
 * Creates a hidden message-only window and fans each message it receives out to the listeners
 * registered for that message number. Other services register callbacks with AddHookListener and
 * use WindowHandle as the target for system registrations such as hot keys. Initialize must run
 * before WindowHandle is read, because the handle comes from the window it creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Interop;
using Microsoft.Practices.Prism.Modularity;
using Unity;
using DalveTro.Common.Util;

namespace DalveTro.Modules.Services
{
    class WindowsHookService : IWindowsHookService, IModule
    {
        private HwndSource _hwnd;
        /// <summary>
        /// Holds one multicast delegate per message number; subtracting the last listener can leave
        /// a null value under the key.
        /// </summary>
        private readonly Dictionary<int, HwndSourceHook> _hWndProcCallbacks = new Dictionary<int, HwndSourceHook>();

        [Dependency]
        public IUnityContainer UnityContainer { get; set; }

        ~WindowsHookService()
        {
            if (_hwnd == null)
            {
                return;
            }

            _hwnd.RemoveHook(WndProc);
        }

        public IntPtr WindowHandle
        {
            get
            {
                return _hwnd.Handle;
            }
        }

        public void Initialize()
        {
            UnityContainer.RegisterInstance(this as IWindowsHookService);
            _hwnd = new HwndSource(0, 0, 0, 0, 0, "DalveTro Message Window", NativeMethods.HWND_MESSAGE);
            if (_hwnd == null)
            {
                throw new Exception("Unable to create hWnd");
            }

            _hwnd.AddHook(WndProc);
        }

        public void AddHookListener(HwndSourceHook hookCallback, int hookValue)
        {
            if (_hWndProcCallbacks.ContainsKey(hookValue))
            {
                // Adding a callback that already listens for this message does nothing, so each
                // callback is invoked at most once per message.
                if (_hWndProcCallbacks[hookValue].GetInvocationList().Contains(hookCallback))
                {
                    return;
                }
                _hWndProcCallbacks[hookValue] += hookCallback;
                return;
            }

            _hWndProcCallbacks.Add(hookValue, hookCallback);

        }

        public void RemoveHookListener(HwndSourceHook hookCallback)
        {
            // Removes the callback from every message it listens to. The matching keys are copied
            // with ToList before the delegates change, since assigning dictionary values while
            // enumerating it would throw.
            _hWndProcCallbacks.Where(hWndProcCallback => hWndProcCallback.Value != null && hWndProcCallback.Value.GetInvocationList().Contains(hookCallback))
                .Select(hWndProcCallback => hWndProcCallback.Key)
                .ToList()
                .ForEach(itemKey => _hWndProcCallbacks[itemKey] -= hookCallback);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (!_hWndProcCallbacks.ContainsKey(msg))
            {
                return IntPtr.Zero;
            }

            var hookProc = _hWndProcCallbacks[msg];
            if (hookProc != null)
            {
                // All listeners share the handled flag by reference, but the window procedure
                // returns zero regardless of their return values.
                hookProc(hwnd, msg, wParam, lParam, ref handled);
            }

            return IntPtr.Zero;
        }
    }
}
