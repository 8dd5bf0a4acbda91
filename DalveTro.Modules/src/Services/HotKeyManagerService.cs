/*
 * Keeps a reference count for each global key combination, registering it with the system on the
 * first request and unregistering it when the last request is withdrawn. Registration targets the
 * message window handle from IWindowsHookService. Initialize subscribes WndProc to WM_HOTKEY on
 * that service. Each press arriving there is decoded back into a HotKey and published as a
 * HotKeyPressedEvent if it is still counted here.
 */
using System;
using System.Collections.Generic;

using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Interop;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.PubSubEvents;
using Unity;
using DalveTro.Common.Events;
using DalveTro.Common.Types;
using DalveTro.Common.Util;

namespace DalveTro.Modules.Services
{
    public class HotKeyManagerService : IHotKeyManagerService, IModule
    {
        /// <summary>
        /// Maps each registered combination to how many callers asked for it; an entry exists only
        /// while the system registration is held. Lookups with a newly built HotKey rely on
        /// HotKey's own equality.
        /// </summary>
        private readonly Dictionary<HotKey, int> _hotKeyList = new Dictionary<HotKey, int>();

        [Dependency]
        public IWindowsHookService WindowsHookService { get; set; }

        [Dependency]
        public IEventAggregator EventAggregator { get; set; }

        [Dependency]
        public IUnityContainer UnityContainer { get; set; }

        public void Initialize()
        {
            UnityContainer.RegisterInstance<IHotKeyManagerService>(this);
            WindowsHookService.AddHookListener(WndProc, NativeMethods.WM_HOTKEY);
        }

        /// <summary>
        /// Example: adding the same key and modifiers twice registers the combination once and
        /// leaves a count of 2.
        /// </summary>
        public void AddHotkey(Key key, ModifierKeys modifiers)
        {
            var hotKey = new HotKey(key, modifiers);

            if (_hotKeyList.ContainsKey(hotKey))
            {
                _hotKeyList[hotKey]++;
            }
            else
            {
                RegisterHotKey(hotKey);
            }
        }

        public void RemoveHotKey(Key key, ModifierKeys modifiers)
        {
            var hotKey = new HotKey(key, modifiers);

            if (!_hotKeyList.ContainsKey(hotKey)) return;
            _hotKeyList[hotKey]--;

            // Example: with a count of 2, one removal leaves 1 and the hot key stays registered;
            // the next leaves 0, which unregisters it and drops the entry.
            if (_hotKeyList[hotKey] == 0)
            {
                UnregisterHotKey(hotKey);
            }
        }

        ~HotKeyManagerService()
        {
            try
            {
                // The keys are copied into a list because UnregisterHotKey removes entries from
                // the dictionary being walked.
                foreach (var hotKeyToUnregister in new List<HotKey>(_hotKeyList.Keys))
                {
                    UnregisterHotKey(hotKeyToUnregister);
                }
                _hotKeyList.Clear();
            }
            catch (InvalidOperationException ex)
            {
                ExceptionLogger.Write("Error in HotKeyManagerService destructor", ex);
            }

            WindowsHookService.RemoveHookListener(WndProc);
        }

        private void UnregisterHotKey(HotKey hotKey)
        {
            // The entry is removed before the native call, so the count is gone even if the system
            // call fails.
            _hotKeyList.Remove(hotKey);

            if (!NativeMethods.UnregisterHotKey(WindowsHookService.WindowHandle, hotKey.Id))
            {
                // A parameterless Win32Exception reads the last Win32 error code; a zero code is
                // not logged.
                var e = new Win32Exception();
                if (e.NativeErrorCode != 0)
                {
                    TraceLogger.Write("Failed to unregister HotKey. Error Code: " + e.NativeErrorCode);
                }
            }
        }

        private void RegisterHotKey(HotKey hotKey)
        {
            // The count starts at 1 before the native call and is kept whether or not the system
            // accepts the registration.
            _hotKeyList.Add(hotKey, 1);

            if (
                !NativeMethods.RegisterHotKey(WindowsHookService.WindowHandle, hotKey.Id, (int)hotKey.Modifier,
                    KeyInterop.VirtualKeyFromKey(hotKey.Key)))
            {
                TraceLogger.Write("Failed to register HotKey");
            }
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lParam, ref bool handled)
        {
            var hotKey = ExtractHotKeyFromMessageData(lParam);
            if (hotKey == null)
            {
                return IntPtr.Zero;
            }

            // Presses of combinations with no entry here are left unhandled.
            if (!_hotKeyList.ContainsKey(hotKey) || _hotKeyList[hotKey] == 0)
            {
                return IntPtr.Zero;
            }

            EventAggregator.GetEvent<HotKeyPressedEvent>().Publish(hotKey);

            handled = true;
            return IntPtr.Zero;
        }

        private static HotKey ExtractHotKeyFromMessageData(IntPtr lParam)
        {
            // WM_HOTKEY packs the virtual key in the high word of lParam and the modifier flags in
            // the low word; e.g. 0x004B0003 gives virtual key 0x4B and modifiers 3, which is Alt
            // plus Control in ModifierKeys.
            var key = KeyInterop.KeyFromVirtualKey(((int)lParam.ToInt64() >> 16) & 0xFFFF);
            var modifiers = (ModifierKeys)(lParam.ToInt64() & 0xFFFF);

            return new HotKey(key, modifiers);
        }
    }
}
