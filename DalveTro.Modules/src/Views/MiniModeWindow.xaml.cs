using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using Hardcodet.Wpf.TaskbarNotification.Interop;
using Unity;
using DalveTro.Common;
using DalveTro.Common.Properties;
using DalveTro.Common.Services;
using DalveTro.Common.Types;
using DalveTro.Common.Types.Instrumentation;
using DalveTro.Modules.ViewModels;

namespace DalveTro.Modules.Views
{
    /// <summary>
    /// Interaction logic for MiniModeWindow.xaml
    /// </summary>
    public partial class MiniModeWindow : Window
    {
        #region private data members

        /// <summary>
        /// Category to be used for instrumentation logging.
        /// </summary>
        public const string MiniModeInstrumentationCategory = "MiniModeView";

        /// <summary>
        /// An empty delegate used for forcing single redraw during initialization.
        /// </summary>
        private static readonly Action _emptyDelegate = delegate { };

        /// <summary>
        /// The mini mode window view model.
        /// </summary>
        private readonly MiniModeViewModel _viewModel;

        /// <summary>
        /// Indicates whether this window was ever opened.
        /// </summary>
        private bool _mainWindowLocationSet;

        /// <summary>
        /// Indicates that the window should close when the MainWindow closes.
        /// </summary>
        private bool _shouldClose;

        #endregion

        #region properties

        /// <summary>
        /// Gets or sets the instrumentation service.
        /// </summary>
        /// <value>
        /// The instrumentation service.
        /// </value>
        [Dependency]
        public IInstrumentationService InstrumentationService { get; set; }

        #endregion

        #region constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="MiniModeWindow" /> class.
        /// </summary>
        /// <param name="unityContainer">The unity container.</param>
        /// <param name="viewModel">The mini mode view model to use as a DataContext.</param>
        public MiniModeWindow(IUnityContainer unityContainer, MiniModeViewModel viewModel)
        {
            InitializeComponent();

            // Registering this instance lets later resolves of MiniModeWindow from the container
            // return this same window instead of building a second one.
            unityContainer.RegisterInstance(this);

            DataContext = viewModel;
            _viewModel = viewModel;
            // The view model exposes these commands but cannot reach the window, so the window
            // supplies the handlers that activate and show itself.
            _viewModel.PasteCompleted = new Microsoft.Practices.Prism.Commands.DelegateCommand(PasteCompleted_OnExecuted);
            _viewModel.ShowMiniModeWindowCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(ShowMiniModeWindowCommand_OnExecuted);
        }

        #endregion

        #region methods

        /// <summary>
        /// Shows the mini mode window.
        /// </summary>
        public void ShowMiniModeWindowCommand_OnExecuted()
        {
            ShowMiniMode();
        }

        /// <summary>
        /// Show the mini window in a minimized state at startup.
        /// </summary>
        public void ShowMiniModeOnStartup()
        {
            ShowMiniMode(true);

            // The startup show is logged as its own user action, separate from a user minimizing
            // the window later.
            InstrumentationService.LogAction(new UserActionEventData(UserAction.StartMinimized, string.Empty, DalveTroContentType.NotDefined, MiniModeInstrumentationCategory));
        }

        /// <summary>
        /// Minimizes the mini mode window.
        /// </summary>
        public void MinimizeCommand_OnExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            MinimizeMiniMode();
        }

        /// <summary>
        /// Hides the mini mode command on executed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ExecutedRoutedEventArgs"/> instance containing the event data.</param>
        public void HideMiniModeCommand_OnExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Used to close the MiniMode window.
        /// </summary>
        public new void Close()
        {
            // The flag must be set before base.Close so the Closing handler lets the close go
            // through instead of cancelling it.
            _shouldClose = true;
            base.Close();
        }

        /// <summary>
        /// Gets a value indicating whether is the mini mode window state minimized.
        /// </summary>
        public bool IsMiniModeWindowStateMinimized
        {
            get { return WindowState == WindowState.Minimized; }
        }

        /// <summary>
        /// Pastes the completed.
        /// </summary>
        private void PasteCompleted_OnExecuted()
        {
            // Activating after a paste brings the window back to the foreground.
            Dispatcher.CurrentDispatcher.Invoke((Func<bool>)(() => Activate()));
        }

        /// <summary>
        /// Unsubscribe this class from the FocusChangeEvent.
        /// </summary>
        private void UnsubscribeFocusChange()
        {
            _viewModel.UnsubscribeFocusChange();
        }

        /// <summary>
        /// Shows the window at tray location.
        /// </summary>
        /// <param name="window">The window to position.</param>
        private static void ShowWindowAtTrayLocation(Window window)
        {
            // Set the window's initial startup location   
            var appbar = new AppBarInfo();
            // The taskbar edge must be read before the window is placed, since the corner used
            // depends on which edge the taskbar is docked to.
            appbar.GetSystemTaskBarPosition();
            window.WindowStartupLocation = WindowStartupLocation.Manual;

            switch (appbar.Edge)
            {
                case AppBarInfo.ScreenEdge.Right:
                case AppBarInfo.ScreenEdge.Bottom:
                // An unknown taskbar edge falls back to the bottom-right corner, the same
                // placement as a bottom or right taskbar.
                case AppBarInfo.ScreenEdge.Undefined:
                    // Width and Height must hold real values here; with a width of 300 and a work
                    // area ending at 1920, Left becomes 1620.
                    window.Left = SystemParameters.WorkArea.Right - window.Width;
                    window.Top = SystemParameters.WorkArea.Bottom - window.Height;
                    break;

                case AppBarInfo.ScreenEdge.Left:
                    window.Left = SystemParameters.WorkArea.Left;
                    window.Top = SystemParameters.WorkArea.Bottom - window.Height;
                    break;

                case AppBarInfo.ScreenEdge.Top:
                    window.Left = SystemParameters.WorkArea.Right - window.Width;
                    window.Top = SystemParameters.WorkArea.Top;
                    break;
            }
        }

        /// <summary>
        /// Restores and positions the window using the stored layout
        /// </summary>
        /// <param name="showMinimized">if set to <c>true</c> [show minimized].</param>
        private void ShowMiniMode(bool showMinimized = false)
        {
            // The window is placed at the tray only the first time it is shown, so a position the
            // user chose later is kept on every later show.
            if (!_mainWindowLocationSet)
            {
                ShowWindowAtTrayLocation(this);
                _mainWindowLocationSet = true;
            }
            
            MiniModeContainer.Visibility = Visibility.Visible;

            Visibility = Visibility.Visible;
            // Invoking an empty delegate at Render priority waits until pending work at Render
            // priority and above has run, so the window is drawn once before its state changes.
            Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Render, _emptyDelegate);

            // The minimized state is applied only after the window is visible and drawn, so it
            // still gets a taskbar entry when it starts minimized.
            WindowState = showMinimized ? WindowState.Minimized : WindowState.Normal;
        }

        /// <summary>
        /// Minimizes the mini mode.
        /// </summary>
        private void MinimizeMiniMode()
        {
            WindowState = WindowState.Minimized;
            InstrumentationService.LogAction(new UserActionEventData(UserAction.MinimizeMiniWindow, string.Empty, DalveTroContentType.NotDefined, MiniModeInstrumentationCategory));
        }

        /// <summary>
        /// Called when [close command on executed].
        /// </summary>
        private void CloseCommand_OnExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            CloseMiniMode();
        }

        /// <summary>
        /// Minimizes or closes the mini mode.
        /// </summary>
        private void CloseMiniMode()
        {
            // With tray minimizing on, the window is hidden and reached through the tray;
            // otherwise it stays on the taskbar as a minimized window.
            if (Common.Properties.Settings.Default.MinimizeToSystemTray)
            {
                Visibility = Visibility.Hidden;
            }
            else
            {
                WindowState = WindowState.Minimized;
            }

            InstrumentationService.LogAction(new UserActionEventData(UserAction.CloseMiniWindow, string.Empty, DalveTroContentType.NotDefined, MiniModeInstrumentationCategory));
        }

        /// <summary>
        /// Mini Mode is closed when the MainWindow External Paste window closes.
        /// </summary>
        private void MiniModeWindow_OnClosing(object sender, CancelEventArgs e)
        {
            // Only Close() on this class sets the flag, so a close coming from anywhere else is
            // turned into a minimize.
            if (_shouldClose)
            {
                // The focus-change subscription is removed only on a real close, because a
                // cancelled close keeps the window alive.
                UnsubscribeFocusChange();
                return;
            }

            // Cancelling keeps the window instance alive so it can be shown again later.
            e.Cancel = true;
            WindowState = WindowState.Minimized;
        }

        #endregion

    }
}
