using System;
using System.Windows.Interop;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.PubSubEvents;
using Unity;
using DalveTro.Common.Events.Clipboard;
using DalveTro.Common.Types;
using DalveTro.Common.Types.ClipboardTypes;
using DalveTro.Common.Util;

namespace DalveTro.Modules.Services
{
    internal class ClipboardListenerService : IModule, IDisposable
    {
        #region Dependency Properties

        [Dependency]
        public IEventAggregator EventAggregator { get; set; }

        [Dependency]
        public IClipboardDataItemFactory ClipboardDataItemFactory { get; set; }

        [Dependency]
        public IWindowsHookService WindowsHookService { get; set; }

        [Dependency]
        public IUserActivityMonitorService UserActivityMonitorService { get; set; }

        #endregion

        private bool _disposed;

        ~ClipboardListenerService()
        {
            if (_disposed == false)
            {
                Dispose(false);
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// _disposed makes every call after the first a no-op.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (_disposed) return;

            WindowsHookService.RemoveHookListener(WndProc);
            NativeMethods.RemoveClipboardFormatListener(WindowsHookService.WindowHandle);

            _disposed = true;
        }

        #region IModule

        /// <summary>
        /// The hook listener is added before the clipboard format listener, so the first
        /// WM_CLIPBOARDUPDATE already has a handler.
        /// </summary>
        public void Initialize()
        {
            WindowsHookService.AddHookListener(WndProc, (int)WM.CLIPBOARDUPDATE);
            NativeMethods.AddClipboardFormatListener(WindowsHookService.WindowHandle);
        }
        #endregion

        #region Windows Message Processing

        private uint _lastSequenceId;

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Every message that reaches this handler counts as user activity, even when the
            // clipboard is unchanged.
            UserActivityMonitorService.LogActivity();
            var id = NativeMethods.GetClipboardSequenceNumber();
            // The sequence number changes once per clipboard change, so a repeated update for the
            // same change does not read the clipboard twice.
            if (_lastSequenceId != id)
            {
                _lastSequenceId = id;
                GetClipboardData();
            }
            else
            {
                _lastSequenceId = id;
            }

            return IntPtr.Zero;
        }

        #endregion

        #region Clipboard Data Retrieval.

        private void GetClipboardData()
        {
            ClipboardDataItem item;
            // The second read runs only when the first returns false. The change is reported as
            // unrecognized only after both reads fail.
            if (!ClipboardDataItemFactory.CreateFromClipboard(out item) &&
                !ClipboardDataItemFactory.CreateFromClipboard(out item))
            {
                EventAggregator.GetEvent<SystemClipboardDataChangedUnrecognizedEvent>().Publish(null);
                return;
            }

            if (item != null && EventAggregator != null)
            {
                EventAggregator.GetEvent<SystemClipboardDataChangedRecognizedEvent>().Publish(item);
            }
        }
        #endregion
    }
}
