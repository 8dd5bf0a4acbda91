/*
 * Drives the shell's commands and the switch between the main window and the mini mode window.
 * Commands and Prism event subscriptions route exit, pop-in, pop-out, hot key, last-window and
 * account removal requests to small helpers that show, hide or minimize windows or change views in
 * named regions. The mini window is resolved from the container on every use, and the mini mode
 * helpers do nothing when it can't be resolved. _mainWindowHiddenToTray is shared by the hot key
 * and pop-in handlers. It tells a main window the hot key hid apart from one hidden while mini
 * mode shows.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.UnityExtensions;
using Unity;
using DalveTro.Common.Config;
using DalveTro.Common.Events;
using DalveTro.Common.Events.Account;
using DalveTro.Common.Events.UI;
using DalveTro.Common.Services;
using DalveTro.Common.Types.Instrumentation;
using DalveTro.Common.Types;
using DalveTro.Modules.Services;
using DalveTro.Modules.Views;
using DalveTro.Shell.Properties;

namespace DalveTro.Shell.ViewModels
{
    public class ShellViewModel : BindableBase
    {
        private readonly IUnityContainer _unityContainer;
        private readonly IDynamicViewService _viewService;
        private IEventAggregator _eventAggregator;
        /// <summary>
        /// Set while the main window is hidden to the tray by the hot key, so the next press restores it.
        /// </summary>
        private bool _mainWindowHiddenToTray;

        /// <summary>
        /// Filled by Unity after the constructor runs, so it is used only from command and event
        /// handlers.
        /// </summary>
        [Dependency]
        public IInstrumentationService InstrumentationService { get; set; }

        [Dependency]
        public IAccountManagerService AccountManagerService { get; set; }

        // Pubic Commands
        public DelegateCommand ExitCommand { get; private set; }
        public DelegateCommand ToggleHiddenConfigView { get; private set; }
        public DelegateCommand ShowPairCommand { get; private set; }

        public DelegateCommand ShowMiniModeCommand { get; private set; }
        public DelegateCommand HideMiniModeCommand { get; private set; }

        /// <summary>
        /// The subscriptions use Prism's default publisher thread, so handlers can be called off
        /// the UI thread; the hot key handler switches to the UI thread itself. ShowMiniModeCommand
        /// runs the pop-in handler.
        /// </summary>
        public ShellViewModel(IUnityContainer container, IDynamicViewService viewService, IEventAggregator eventAggregator)
        {
            _unityContainer = container;
            _viewService = viewService;
            ExitCommand = new DelegateCommand(AppExit, CanAppExit);
            ShowPairCommand = new DelegateCommand(ShowPairingScreen);

            ToggleHiddenConfigView = new DelegateCommand(ToggleHiddenConfigView_OnExecuted);

            _eventAggregator = eventAggregator;
            _eventAggregator.GetEvent<AccountRemovedEvent>().Subscribe(OnAccountRemovedEvent);
            _eventAggregator.GetEvent<HotKeyPressedEvent>().Subscribe(OnHotKeyPressedEvent);
            _eventAggregator.GetEvent<LaunchMiniModePopoutWindowEvent>().Subscribe(OnMiniModePopoutWindowEvent);
            _eventAggregator.GetEvent<LaunchLastShownWindowEvent>().Subscribe(OnLaunchLastShownWindowEvent);

            ShowMiniModeCommand = new DelegateCommand(OnMiniModePopinWindowEvent);
            HideMiniModeCommand = new DelegateCommand(HideMiniMode);
        }

        /// <summary>
        /// Treats a visible main window as the last one shown and brings it forward; otherwise mini
        /// mode is taken as the last one and shown.
        /// </summary>
        private void OnLaunchLastShownWindowEvent(object obj)
        {
            if (Application.Current.MainWindow.Visibility == Visibility.Visible)
            {
                ShowMainWindow();
            }
            else
            {
                ShowMiniMode();
            }
        }

        private void OnHotKeyPressedEvent(HotKey hotKey)
        {
            //Check to make sure we are on the UI thread
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                // Invoke reruns this handler on the UI thread and waits for it, so the window
                // checks below always run there.
                Application.Current.Dispatcher.Invoke(() => OnHotKeyPressedEvent(hotKey));
                return;
            }
            // The stored virtual key code is converted to a WPF Key and the modifier compared as
            // an integer; any other hot key is ignored.
            if (hotKey.Key == KeyInterop.KeyFromVirtualKey((int)Common.Properties.Settings.Default.BringViewToForegroundKey) &&
                 (int)hotKey.Modifier == Common.Properties.Settings.Default.BringViewToForegroundModifierKeys)
            {
                if (!Common.Properties.Settings.Default.EnableBringAppShortcut)
                    return;

                // A visible main window, or one the hot key hid to the tray, means the user is in
                // full mode; another hidden one means mini mode is active, so the toggle acts on the
                // mini window.
                if (Application.Current.MainWindow.Visibility == Visibility.Visible || _mainWindowHiddenToTray)
                {
                    // A minimized main window, or one hidden by an earlier press, is restored and
                    // the flag cleared; a normal visible one is hidden or minimized instead.
                    if (Application.Current.MainWindow.WindowState == WindowState.Minimized || Application.Current.MainWindow.Visibility != Visibility.Visible)
                    {
                        _mainWindowHiddenToTray = false;
                        ShowMainWindow();

                        InstrumentationService.LogAction(new UserActionEventData(UserAction.UnMinimizeApp));
                    }
                    else
                    {
                        // With tray mode on, the window is hidden and flagged so the next press
                        // still counts as full mode although the window is not visible. Otherwise
                        // it is only minimized, which leaves it Visible.
                        if (Common.Properties.Settings.Default.MinimizeToSystemTray)
                        {
                            Application.Current.MainWindow.Visibility = Visibility.Hidden;
                            _mainWindowHiddenToTray = true;
                        }
                        else
                            Application.Current.MainWindow.WindowState = WindowState.Minimized;

                        InstrumentationService.LogAction(new UserActionEventData(UserAction.MinimizeApp));
                    }
                }
                else
                {
                    // With tray mode off, a hidden mini window does not count as minimized, so the
                    // press minimizes it instead of showing it.
                    if (IsMiniModeWindowStateMinimized() || (Common.Properties.Settings.Default.MinimizeToSystemTray && IsMiniModeWindowStateHidden()))
                    {
                        ShowMiniMode();

                        InstrumentationService.LogAction(new UserActionEventData(UserAction.UnMinimizeMiniMode));
                    }
                    else
                    {
                        if (Common.Properties.Settings.Default.MinimizeToSystemTray)
                            HideMiniMode();
                        else
                            MinimizeMiniMode();

                        InstrumentationService.LogAction(new UserActionEventData(UserAction.MinimizeMiniMode));
                    }
                }
            }
        }

        /// <summary>
        /// WindowState is reset first so a minimized window comes back, Show brings back a hidden
        /// one, and Activate moves it to the foreground.
        /// </summary>
        private static void ShowMainWindow()
        {
            var window = Application.Current.MainWindow;
            window.WindowState = WindowState.Normal;
            window.Show();
            window.Activate();
        }

        private static void HideMainWindow()
        {
            var window = Application.Current.MainWindow;
            window.Hide();
        }


        /// <summary>
        /// Adds the settings view only when its region lacks it, so repeated calls reuse one view
        /// before switching to the pairing tab.
        /// </summary>
        private void ShowPairingScreen()
        {
            if (!_viewService.ViewExists(RegionNames.SettingsRegion, ViewNames.SettingsView))
            {
                _viewService.ShowViewInRegion(RegionNames.SettingsRegion, ViewNames.SettingsView, typeof(SettingsView));
            }

            _viewService.ActivateView(RegionNames.SettingsViewTabsRegion, typeof(Modules.Views.Settings.PairDeviceSettingsView));
        }

        private void ShowMiniMode()
        {
            var miniModeWindow = _unityContainer.TryResolve<MiniModeWindow>();
            if (miniModeWindow != null)
            {
                miniModeWindow.ShowMiniModeWindowCommand_OnExecuted();
            }
        }

        private void MinimizeMiniMode()
        {
            var miniModeWindow = _unityContainer.TryResolve<MiniModeWindow>();
            miniModeWindow?.MinimizeCommand_OnExecuted(null, null);
        }

        /// <summary>
        /// Both state checks return false when no mini window resolves, which sends the hot key to
        /// the hide or minimize branch.
        /// </summary>
        private bool IsMiniModeWindowStateMinimized() 
        {
            var miniModeWindow = _unityContainer.TryResolve<MiniModeWindow>();
            return miniModeWindow != null && miniModeWindow.IsMiniModeWindowStateMinimized;
        }

        private bool IsMiniModeWindowStateHidden()
        {
            var miniModeWindow = _unityContainer.TryResolve<MiniModeWindow>();
            return miniModeWindow != null && miniModeWindow.Visibility == Visibility.Hidden;
        }     

        private void HideMiniMode()
        {
            var miniModeWindow = _unityContainer.TryResolve<MiniModeWindow>();
            miniModeWindow?.HideMiniModeCommand_OnExecuted(null, null);
        }

        /// <summary>
        /// Empties the navigation, content and settings regions and puts the first-run views back,
        /// returning the shell to its first-run state.
        /// </summary>
        private void OnAccountRemovedEvent(object obj)
        {
            _viewService.RemoveAllViewsFromRegion(RegionNames.NavRegion);
            _viewService.RemoveAllViewsFromRegion(RegionNames.ContentRegion);
            _viewService.RemoveAllViewsFromRegion(RegionNames.SettingsRegion);
            _viewService.ShowViewInRegion(RegionNames.ContentRegion, ViewNames.GetStartedView, typeof(GetStartedView));
            _viewService.ShowViewInRegion(RegionNames.NavRegion, ViewNames.FirstRunNavBarView, typeof(FirstRunNavBarView));
        }

        /// <summary>
        /// Does nothing unless the debug console is on; otherwise removes the debug view if present
        /// and adds it if not.
        /// </summary>
        private void ToggleHiddenConfigView_OnExecuted()
        {
            // Just return if not in debug mode
            if (EndpointConfig.IsDebugConsoleOn() == false)
            {
                return;
            }

            var viewService = _unityContainer.Resolve<IDynamicViewService>();
            if (viewService == null)
            {
                return;
            }

            //If view exists we will remove it, otherwise we will show it.
            if (viewService.ViewExists(RegionNames.DebugConfigRegion, ViewNames.DebugConfigView))
            {
                viewService.RemoveViewFromRegion(RegionNames.DebugConfigRegion, ViewNames.DebugConfigView);
            }
            else
            {
                viewService.ShowViewInRegion(RegionNames.DebugConfigRegion, ViewNames.DebugConfigView,
                                              typeof(DebugConfigView));
            }
        }

        /// <summary>
        /// Closes the mini window, when one resolves, before logging the quit and shutting the
        /// application down.
        /// </summary>
        private void AppExit()
        {
            var miniWindow = _unityContainer.TryResolve<MiniModeWindow>();
            miniWindow?.Close();

            InstrumentationService.LogAction(new UserActionEventData(UserAction.Quit, string.Empty, DalveTroContentType.Unknown, ActionSource.CustomAction, true));

            Application.Current.Shutdown();
        }

        /// <summary>
        /// Always true, so ExitCommand is always enabled.
        /// </summary>
        private static bool CanAppExit()
        {
            //The are no circumstances where we do not want to allow the application to close.
            return true;
        }

        /// <summary>
        /// Pop-out shows the main window before hiding the mini one.
        /// </summary>
        private void OnMiniModePopoutWindowEvent(object obj)
        {
            ShowMainWindow();
            HideMiniMode();

            InstrumentationService.LogAction(new UserActionEventData(UserAction.MiniModePopout));
        }

        /// <summary>
        /// Pop-in is ignored until an account exists. The flag is cleared so a later hot key press
        /// treats the hidden main window as mini mode and toggles the mini window.
        /// </summary>
        private void OnMiniModePopinWindowEvent()
        {
            // Only allow pop in after account is created
            if (AccountManagerService.AccountExists)
            {
                ShowMiniMode();
                _mainWindowHiddenToTray = false;
                HideMainWindow();

                InstrumentationService.LogAction(new UserActionEventData(UserAction.MiniModePopin));
            }
        }
    }
}
