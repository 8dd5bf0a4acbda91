/*
 * Backs a compact clipboard-history view: it wraps the shared clipboard item collection in its own
 * list view, selects each newly added item, copies an item on single click and pastes it on
 * double-click into the window the user was last working in. A shell hook registered in the
 * constructor feeds WndProc, which records the last activated top-level window of another process,
 * and PasteToActiveWindow later uses that handle as its paste target. The click and double-click
 * handlers share one CancellationTokenSource, so a double-click can cancel the delayed work of the
 * preceding click. Watching the collection for additions starts only after the items-loaded event
 * arrives, and a flag keeps that handler from being attached twice.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Threading;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.Regions;
using Unity;
using DalveTro.Common.Events.Clipboard;
using DalveTro.Common.Events.UI;
using DalveTro.Common.Services;
using DalveTro.Common.Types;
using DalveTro.Common.Types.ClipboardTypes;
using DalveTro.Common.Types.Instrumentation;
using DalveTro.Common.Util;
using DalveTro.Modules.Models;
using DalveTro.Modules.Services;
using SendKeys = System.Windows.Forms.SendKeys;
using DalveTro.Common.Config;

namespace DalveTro.Modules.ViewModels
{
    public class MiniModeViewModel : BindableBase
    {
        /// <summary>
        /// Milliseconds. It sets the fixed waits after focusing the target and after pasting, and
        /// it is also the timeout passed to WaitForInputIdle.
        /// </summary>
        private const int TimeToWaitForInputIdle = 350; 
        /// <summary>
        /// Milliseconds a single click waits before it selects and logs the item; a double-click
        /// inside this window cancels that work.
        /// </summary>
        private const int ClickInstrumentationDelay = 200;

        private readonly IWindowsHookService _windowsHookService;
        
        /// <summary>
        /// Paste target, written by WndProc and read by PasteToActiveWindow; it is zero until the
        /// first qualifying activation message arrives.
        /// </summary>
        private IntPtr _lastForegroundWindow;
        /// <summary>
        /// Process id of the hook window, used by WndProc to ignore activations of this
        /// application's own windows.
        /// </summary>
        private uint _processId;
        private int _shellHookMessageId;
        private ClipboardDataItem _selectedItem;
        /// <summary>
        /// Each click creates a new source here, and a double-click cancels the most recent one.
        /// </summary>
        private CancellationTokenSource _instrumentationCancellationToken;
        private IEventAggregator _eventAggregator;
        private bool _isCollectionChangedRegistered;

        [Dependency]
        public IInstrumentationService InstrumentationService { get; set; }

        [Dependency]
        public IEventAggregator EventAggregator
        {
            get
            {
                return _eventAggregator;
            }
            set
            {
                _eventAggregator = value;
                // Runs whenever Unity injects the aggregator; the handler is marshalled to the UI
                // thread and its subscriber reference is kept alive, and the flag in the handler
                // makes repeated deliveries harmless.
                EventAggregator.GetEvent<ClipboardDataItemsLoadedEvent>().Subscribe(OnClipboardDataItemsLoadedEvent, ThreadOption.UIThread, true);
            }
        }

        public ListCollectionView DalveTroDataItems { get; set; }

        /// <summary>
        /// Static, so all instances share it and the most recently constructed instance's
        /// ActionModel supplies the value.
        /// </summary>
        public static Dictionary<DalveTroContentType, List<ActionData>> Actions { get; private set; }

        public ClipboardDataItem SelectedItem
        {
            get
            {
                return _selectedItem;
            }

            private set
            {
                _selectedItem = value;
                OnPropertyChanged(() => SelectedItem);
            }
        }

        public DelegateCommand<ClipboardDataItem> MiniModeItemClicked { get; set; }
        public DelegateCommand<ClipboardDataItem> MiniModeItemDoubleClicked {get; set;}
        public DelegateCommand PasteCompleted { get; set; }
        public DelegateCommand ShowMiniModeWindowCommand { get; set; }
        public DelegateCommand HideMiniModeWindowCommand { get; set; }
        public DelegateCommand PopWindowCommand { get; private set; }
        public DelegateCommand ScrollViewToTopCommand { get; set; }

        public MiniModeViewModel(IRegionManager regionManager, IWindowsHookService windowsHookService, ActionModel actionModel)
        {
            // The content region's context must hold a ClipboardDataItemModel; if it does not,
            // construction fails with the exception below.
            var contentDataModel = regionManager.Regions[RegionNames.ContentRegion].Context as ClipboardDataItemModel;
            if(contentDataModel == null)
            {
                throw new NullReferenceException("ClipboardDataItem in Region context is null");
            }

            var vsContents = new CollectionViewSource { Source = contentDataModel.DalveTroDataItems };
            // The as-cast leaves DalveTroDataItems null if the created view is not a
            // ListCollectionView.
            DalveTroDataItems = vsContents.View as ListCollectionView;

            Actions = actionModel.SharedActions;
            _windowsHookService = windowsHookService;

            // If registration fails it only logs, so the view model still works but
            // PasteToActiveWindow never gets a target window.
            SubscribeFocusChange();

            MiniModeItemClicked = new DelegateCommand<ClipboardDataItem>(MiniModeItemClickedCommand_OnExecuted);
            MiniModeItemDoubleClicked = new DelegateCommand<ClipboardDataItem>(MiniModeItemDoubleClickedCommand_OnExecuted);
            PopWindowCommand = new DelegateCommand(PopWindowCommand_OnExecuted);
        }

        private void OnClipboardDataItemsLoadedEvent(object obj)
        {
            if (!_isCollectionChangedRegistered)
            {
                // If the source is not an ObservableCollection no handler is attached, yet the
                // flag is still set, so no later attempt is made.
                var observableCollection = DalveTroDataItems.SourceCollection as ObservableCollection<ClipboardDataItem>;
                if (observableCollection != null)
                {
                    observableCollection.CollectionChanged += DalveTroDataItems_CollectionChanged;
                }
                _isCollectionChangedRegistered = true;
            }
        }

        private void DalveTroDataItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only additions count, and for a batch add only the first new item is selected;
            // removals, moves and resets are ignored.
            if (e.Action == NotifyCollectionChangedAction.Add && e.NewItems != null)
            {
                // Invoke is synchronous, so the thread changing the collection waits until
                // selection and scrolling have run on the UI thread.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    SelectedItem = e.NewItems[0] as ClipboardDataItem;
                    ScrollMiniModeViewToTop();
                });
            }
        }

        public void UnsubscribeFocusChange()
        {
            // Unregister for system window transitions
            NativeMethods.DeregisterShellHookWindow(_windowsHookService.WindowHandle);

            // Clear the hook listener
            _windowsHookService.RemoveHookListener(WndProc);
        }

        /// <summary>
        /// ScrollViewToTopCommand has a public setter and is not assigned in this class, so it may
        /// be null.
        /// </summary>
        private async void ScrollMiniModeViewToTop()
        {
            if (ScrollViewToTopCommand != null)
            {
                await ScrollViewToTopCommand.Execute();
            }
        }

        private void PopWindowCommand_OnExecuted()
        {
            EventAggregator.GetEvent<LaunchMiniModePopoutWindowEvent>().Publish(null);
        }

        /// <summary>
        /// The copy happens at once, but selection and logging wait ClickInstrumentationDelay ms.
        /// Example: clicks at 0 ms and 150 ms; the double-click cancels the 200 ms delay, so only
        /// the double-click is logged.
        /// </summary>
        private void MiniModeItemClickedCommand_OnExecuted(ClipboardDataItem dataItem)
        {
            if (dataItem == null)
            {
                return;
            }

            // Copy this item to the clipboard
            EventAggregator.GetEvent<ClipboardDataItemCopiedEvent>().Publish(dataItem);
            // The previous source is replaced without being cancelled, so an earlier pending click
            // still completes.
            _instrumentationCancellationToken = new CancellationTokenSource();
            Task.Run(async () =>
            {
                try
                {
                    // Instrument as a clipboard item click after on a delay
                    await Task.Delay(ClickInstrumentationDelay, _instrumentationCancellationToken.Token);

                    // SelectedItem raises PropertyChanged for bindings, so it is set on the UI
                    // thread; the logging call then runs on the thread-pool thread.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        SelectedItem = dataItem;
                    });

                    InstrumentationService.LogAction(new UserActionEventData(UserAction.SelectMiniModeClipboardItem, dataItem.ItemId, dataItem.ContentType, ActionSource.MiniMode, false));
                }
                catch (TaskCanceledException)
                {
                    // Swallow the cancellation because we cancel this when the item is double-clicked
                }
            });
        }

        private void MiniModeItemDoubleClickedCommand_OnExecuted(ClipboardDataItem dataItem)
        {
            if (dataItem == null)
            {
                return;
            }

            // Cancel whatever async task is sleeping for the double-click delay in order
            // to avoid a single-click on a mini-mode item and also interpreting this as a double-click
            _instrumentationCancellationToken.Cancel();

            // Execute on double-click handler
            PasteToActiveWindow();

            // Publish double-click event
            InstrumentationService.LogAction(new UserActionEventData(UserAction.DoubleClickMiniModeClipboardItem, dataItem.ItemId, dataItem.ContentType, ActionSource.MiniMode, false));
        }

        /// <summary>
        /// Called for the ShellHook message only; lParam carries the activated window's handle. It
        /// returns zero every time and leaves handled untouched.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // HSHELL_WINDOWACTIVATED
            if (wParam.ToInt32() != 32772)
            {
                return IntPtr.Zero;
            }

            // Retrieve process id for this window
            uint currentWindowProcessId;
            // Only the process id is used; the thread id returned is ignored.
            NativeMethods.GetWindowThreadProcessId(lParam, out currentWindowProcessId);

            // If this is true then we are referring to a window for a process that has exited, but the
            // shell hook was not de-registered. Or if it is our window
            if (currentWindowProcessId == 0 || currentWindowProcessId == _processId)
            {
                return IntPtr.Zero;
            }

            // Example: the user types in an editor, then clicks this window. The editor's
            // activation is stored, and this window's activation matches _processId and is
            // skipped, so the editor stays the target.
            _lastForegroundWindow = lParam;
            return IntPtr.Zero;
        }

        /// <summary>
        /// Register an instance of this window to shell hook
        /// (http://msdn.microsoft.com/en-us/library/windows/desktop/ms644991(v=vs.85).aspx). 
        /// All top level windows that the taskbar receives shell messages for can be found by enumerating 
        /// all top level windows and sending the windows the RegisterShellHookWindow message. This message 
        /// enables the taskbar to determine if the window is associated with an application button already 
        /// on the taskbar and the style, caption, and icon to be used for a window's button. There are 
        /// applications such as shortcut menus or message boxes that should not have their own taskbar buttons.
        /// </summary>
        private void SubscribeFocusChange()
        {
            // On failure nothing else is registered, so _processId stays zero and WndProc is never
            // added.
            if (!NativeMethods.RegisterShellHookWindow(_windowsHookService.WindowHandle))
            {
                TraceLogger.Write("Failed trying to register for system focus changes.", false);
                return;
            }

            // RegisterWindowMessage returns the same id for the same string across the system,
            // which is the message the shell sends to hook windows.
            _shellHookMessageId = (int)NativeMethods.RegisterWindowMessage("ShellHook");

            // The own process id is set before the listener is added, so WndProc can filter this
            // application's windows from the first message on.
            NativeMethods.GetWindowThreadProcessId(_windowsHookService.WindowHandle, out _processId);

            // Register listener for window focus change messages 
            _windowsHookService.AddHookListener(WndProc, _shellHookMessageId);
        }

        /// <summary>
        /// Attaches this thread's input to the target window's thread so the focus calls can take
        /// effect, focuses the target, waits, pastes and then detaches.
        /// </summary>
        private async void PasteToActiveWindow()
        {
            var currentThreadId = NativeMethods.GetWindowThreadProcessId(_windowsHookService.WindowHandle, out _processId);

            uint foregroundProcessId;
            var foregroundThreadId = NativeMethods.GetWindowThreadProcessId(_lastForegroundWindow, out foregroundProcessId);
            // Zero means the stored handle names no existing window, which includes the case where
            // no window has been recorded yet; nothing is pasted.
            if (foregroundThreadId == 0)
            {
                return;
            }

            var process = Process.GetProcessById((int)foregroundProcessId);

            // On failure nothing was attached, so returning without detaching is consistent.
            if (!NativeMethods.AttachThreadInput(currentThreadId, foregroundThreadId, true))
            {
                Logger.Write("Unable to attach to thread for mini-mode paste operation. Process Name: " + process.ProcessName);
                return;
            }

            // Console windows get a command message sent to the window directly, with no focus
            // change and no idle wait.
            if (process.ProcessName == "cmd")
            {
                // WM_COMMAND with the console window's paste command
                NativeMethods.SendMessage(_lastForegroundWindow, 273u, (IntPtr)65521, IntPtr.Zero);
            }
            else
            {
                try
                {
                    NativeMethods.SetForegroundWindow(_lastForegroundWindow);
                    NativeMethods.SetFocus(_lastForegroundWindow);

                    // The fixed delay plus the idle wait allow up to 700 ms before the paste. If
                    // the target does not become idle in time, no paste happens and PasteCompleted
                    // is not run.
                    await Task.Delay(TimeToWaitForInputIdle);

                    // Wait for the window to finish processing input before doing a paste, otherwise we may not paste to the
                    // active window
                    if (process.WaitForInputIdle(TimeToWaitForInputIdle))
                    {
                        // WM_PASTE
                        if (NativeMethods.SendMessage(_lastForegroundWindow, 770u, IntPtr.Zero, IntPtr.Zero) == IntPtr.Zero)
                        {
                            // A zero result from WM_PASTE is treated as not handled, and synthetic
                            // keystrokes run instead.
                            await Dispatcher.CurrentDispatcher.InvokeAsync(new Func<Task>(SendPasteKeysAsync));
                        }
                        else
                        {
                            // The wait lets the target process the paste before PasteCompleted
                            // listeners run.
                            await Task.Delay(TimeToWaitForInputIdle);

                            if (PasteCompleted != null)
                            {
                                await PasteCompleted.Execute();
                            }
                        }
                    }
                }
                catch (InvalidOperationException ex)
                {
                    ExceptionLogger.Write("Exception trying to paste to process: ", ex);
                }
                catch (Win32Exception ex)
                {
                    ExceptionLogger.Write("Exception trying to paste to process: ", ex);
                }
            }

            // Reached after the console path and after the other path, including when one of its
            // exceptions was caught.
            NativeMethods.AttachThreadInput(currentThreadId, foregroundThreadId, false);
        }

        /// <summary>
        /// Keystrokes go to the window with keyboard focus, which is the target focused above;
        /// SendWait blocks until they are processed, and the delay and PasteCompleted match the
        /// WM_PASTE path.
        /// </summary>
        private async Task SendPasteKeysAsync()
        {
            SendKeys.SendWait("^");
            SendKeys.SendWait("^(v)");
            SendKeys.Flush();

            await Task.Delay(TimeToWaitForInputIdle);

            if (PasteCompleted != null)
            {
                await PasteCompleted.Execute();
            }
        }
    }
}
