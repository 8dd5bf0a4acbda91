using System;
using System.Windows;
using System.Windows.Forms;
using Clipboard = System.Windows.Forms.Clipboard;
using MessageBox = System.Windows.Forms.MessageBox;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.PubSubEvents;
using Unity;
using Unity.Lifetime;
using DalveTro.Common.Events.Clipboard;
using DalveTro.Common.Types;
using DalveTro.Common.Util;
using Keys = System.Windows.Forms.Keys;

namespace DalveTro.Modules.Services
{
    class PasteDetectorService : IModule
    {

        ///Constants for the codes passed into our HooKCallBack
        private const int WM_KEYDOWN = 0x0100, WM_KEYUP = 0x0101;
        private IntPtr _hHook = IntPtr.Zero;
        private readonly NativeMethods.WindowHookExCallbackFunction _hookCallback;

        [Dependency]
        public IEventAggregator EventAggregator { get; set; }

        [Dependency]
        public IUserActivityMonitorService UserActivityMonitorService { get; set; }

        [Dependency]
        public IUnityContainer UnityContainer { get; set; }

        public PasteDetectorService()
        {
            _hookCallback = WndProc;
        }

        ~PasteDetectorService()
        {
            NativeMethods.UnhookWindowsHookEx(_hHook);
            _hHook = IntPtr.Zero;
        }

        private bool _lShiftPressed;
        private bool _rShiftPressed;
        private bool _lCtrlPressed;
        private bool _rCtrlPressed;

        public void Initialize()
        {
            TraceLogger.Write("");
            _hHook = NativeMethods.SetWindowsHookEx(NativeMethods.WH_KEYBOARD_LL, _hookCallback, IntPtr.Zero, 0);
            UnityContainer.RegisterInstance(this, new ContainerControlledLifetimeManager());
        }

        ///<summary>
        ///Listens for system wide keyboard events,
        ///tracks the Ctrl and Shift key states
        ///and publishes a paste event when Ctrl+V or Shift+Ins is pressed
        ///</summary>
        ///<param name="code">Message code of windows message</param>
        ///<param name="wParam">Windows Message Type (Key Down, Key Up)</param>
        ///<param name="lParam">The details of the key that was pressed</param>
        private IntPtr WndProc(int code, IntPtr wParam, ref NativeMethods.KeyboardHookStruct lParam)
        {
            //Convert wndProc params to form that we can work with
            var vkCode = (Keys) lParam.vkCode;
            var isKeyDown = (wParam == (IntPtr) WM_KEYDOWN);
            var isKeyUp = (wParam == (IntPtr) WM_KEYUP);
            PasteType pasteType = 0;


            if (isKeyDown || isKeyUp)
            {
                UserActivityMonitorService.LogActivity();
                switch (vkCode)
                {
                    case Keys.LShiftKey:
                        _lShiftPressed = isKeyDown;
                        break;
                    case Keys.RShiftKey:
                        _rShiftPressed = isKeyDown;
                        break;
                    case Keys.LControlKey:
                        _lCtrlPressed = isKeyDown;
                        break;
                    case Keys.RControlKey:
                        _rCtrlPressed = isKeyDown;
                        break;
                }
            }

            if (isKeyDown)
            {
                //Detecting Ctrl+V or Shift+Ins
                if (CtrlPressed() && vkCode == Keys.V)
                {
                    pasteType = PasteType.CtrlV;
                }

                else if (ShiftPressed() && !CtrlPressed() && vkCode == Keys.Insert)
                {
                    pasteType = PasteType.ShiftIns;
                }

                if (pasteType != 0)
                {
                    var dataItemId = System.Windows.Forms.Clipboard.GetData(DalveTro.Common.Properties.Settings.Default.DalveTroClipboardFormat) as String;
                    var isRecopied = (System.Windows.Forms.Clipboard.GetData(DalveTro.Common.Properties.Settings.Default.RecopyClipboardFormat) as Boolean?) ?? false;
                    EventAggregator.GetEvent<ClipboardPasteDetectedEvent>().Publish(new PasteEventData
                    {
                        ClipboardDataItemId = dataItemId,
                        PasteType = pasteType,
                        DestinationApplicationInfo = ApplicationInfo.FromForegroundWindow(),
                        IsRecopiedItem = isRecopied
                    });
                }
            }
            return NativeMethods.CallNextHookEx(IntPtr.Zero, code, wParam, ref lParam);
        }
        //Shift and Ctrl keystates may have differences, so CtrlPressed() or ShiftPressed() return true even if the specific left or right key isn't pressed
        private bool CtrlPressed()
        {
            return _rCtrlPressed || _lCtrlPressed;
        }

        private bool ShiftPressed()
        {
            return _rShiftPressed || _lShiftPressed;
        }
    }
}
