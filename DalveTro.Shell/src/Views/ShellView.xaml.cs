/*
 * Builds the main window and the tray icon menu that drives it, sending user actions to the shell
 * view model and logging them through the injected instrumentation service. The tray left-click,
 * double-click and "Show" items share one command that restores or shows the window, and the
 * pair-a-device item is enabled only while an account exists. Account-available and
 * account-removed events re-evaluate that item. Closing the window hides or minimizes it instead
 * of closing it, and the window is shrunk and centered once if it first appears larger than the
 * work area.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DalveTro.Modules.Services;
using DalveTro.Shell.ViewModels;
using DalveTro.Common.Properties;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using Unity;
using DalveTro.Common;
using DalveTro.Common.Events.Account;
using DalveTro.Common.Services;
using DalveTro.Common.Types;
using DalveTro.Common.Types.Instrumentation;

namespace DalveTro.Shell.Views
{
    /// <summary>
    /// The interaction logic for ShellView.xaml
    /// </summary>
    public partial class ShellView : Window
    {
        private const string NavInstrumentationCategory = "PageNavigation.MainWindow";

        private readonly ITrayIconService _trayIconService;

        private readonly IAccountManagerService _accountManagerService;

        private readonly IEventAggregator _eventAggregator;

        private readonly ShellViewModel _viewModel;

        /// <summary>
        /// Assigned in SetupTrayIcon, which the constructor calls before subscribing to account
        /// events, so OnAccountChanged never sees it null.
        /// </summary>
        private DelegateCommand _showPairScreenCommand;

        /// <summary>
        /// Gets or sets the instrumentation service used to record events
        /// </summary>
        [Dependency]
        public IInstrumentationService InstrumentationService { get; set; }

        /// <summary>
        /// The command lambdas read _viewModel and InstrumentationService only when they run, so
        /// assigning _viewModel after SetupTrayIcon and relying on property injection after
        /// construction both work.
        /// </summary>
        public ShellView(ShellViewModel viewModel, ITrayIconService trayIconService, IAccountManagerService accountManagerService, IEventAggregator eventAggregator)
        {
            _trayIconService = trayIconService;
            _accountManagerService = accountManagerService;

            InitializeComponent();
            SetupTrayIcon();

            _viewModel = viewModel;
            DataContext = _viewModel;

            _eventAggregator = eventAggregator;
            // Both events share one handler because either can change whether an account exists.
            _eventAggregator.GetEvent<AccountAvailableEvent>().Subscribe(OnAccountChanged);
            _eventAggregator.GetEvent<AccountRemovedEvent>().Subscribe(OnAccountChanged);
        }

        /// <summary>
        /// Makes the tray menu re-query AccountExists so the pair item's enabled state follows
        /// account changes.
        /// </summary>
        private void OnAccountChanged(object obj)
        {
            _showPairScreenCommand.RaiseCanExecuteChanged();
        }
    
        public void SetupTrayIcon()
        {
            // Shared by left-click, double-click and the "Show" menu item: a visible window is
            // restored from a minimized or maximized state, and a hidden one is handed to the view
            // model's mini mode.
            var doubleClickCommand = new DelegateCommand(
                () =>
                    {
                        if (Visibility == Visibility.Visible)
                        {
                            WindowState = WindowState.Normal;
                        }
                        else
                        {
                            _viewModel.ShowMiniModeCommand.Execute();
                        }
                        
                        InstrumentationService.LogAction(new UserActionEventData( UserAction.DoubleClickTrayIcon));
                    });

            var exitCommand = new DelegateCommand(
                () =>
                    {
                        _viewModel.ExitCommand.Execute();
                    });

            // The second lambda is the can-execute check. Menu items bound to this command are
            // disabled while no account exists.
            _showPairScreenCommand = new DelegateCommand(
                () =>
                    {
                        // The window is made visible and normal, and mini mode is hidden, before
                        // the pair screen is requested.
                        Visibility = Visibility.Visible;

                        WindowState = WindowState.Normal;

                        _viewModel.HideMiniModeCommand.Execute();
                        InstrumentationService.LogAction(new UserActionEventData(UserAction.PairADevice));
                        
                        _viewModel.ShowPairCommand.Execute();
                    },
                () => _accountManagerService.AccountExists);

            _trayIconService.LeftClickCommand = doubleClickCommand;
            _trayIconService.DoubleClickCommand = doubleClickCommand;
            // Clearing the menu first keeps the four entries from being added twice if this method
            // is called again.
            _trayIconService.ResetContextMenu();
            _trayIconService.AddContextMenuItem(new MenuItem { Header = DalveTro.Resources.Properties.Resources.Show, Command = doubleClickCommand });
            _trayIconService.AddContextMenuItem(new MenuItem { Header = DalveTro.Resources.Properties.Resources.PairADevice, Command = _showPairScreenCommand });
            _trayIconService.AddContextMenuItem(new Separator());
            _trayIconService.AddContextMenuItem(new MenuItem { Header = DalveTro.Resources.Properties.Resources.Exit, Command = exitCommand });
            _trayIconService.ToolTipText = DalveTro.Resources.Properties.Resources.DalveTro;
        }

        /// <summary>
        /// Depending on the settings flag, the window is hidden, leaving only the tray icon, or it
        /// is minimized to the taskbar. The arguments are not used, so OnWindowClosing can pass
        /// null.
        /// </summary>
        private void OnCloseWindow(object target, ExecutedRoutedEventArgs e)
        {
            if (Settings.Default.MinimizeToSystemTray)
            {
                Visibility = Visibility.Hidden;
            }
            else
            {
                WindowState = WindowState.Minimized;
            }

            InstrumentationService.LogAction(new UserActionEventData(UserAction.ButtonClick, string.Empty, DalveTroContentType.None, NavInstrumentationCategory, false ));
        }

        private void OnMaximizeWindow(object target, ExecutedRoutedEventArgs e)
        {
            InstrumentationService.LogAction(new UserActionEventData(UserAction.MaximizeWindow, string.Empty, DalveTroContentType.None, NavInstrumentationCategory, false ));
            SystemCommands.MaximizeWindow(this);
        }

        private void OnMinimizeWindow(object target, ExecutedRoutedEventArgs e)
        {
            InstrumentationService.LogAction(new UserActionEventData(UserAction.MinimizeWindow, string.Empty, DalveTroContentType.None, NavInstrumentationCategory, false ));
            SystemCommands.MinimizeWindow(this);
        }

        private void OnRestoreWindow(object target, ExecutedRoutedEventArgs e)
        {
            InstrumentationService.LogAction(new UserActionEventData(UserAction.RestoreWindow, string.Empty, DalveTroContentType.None, NavInstrumentationCategory, false ));
            SystemCommands.RestoreWindow(this);
        }

        /// <summary>
        /// Runs only for the first transition to visible, because it unsubscribes itself before
        /// doing any work.
        /// </summary>
        private void OnVisibilityChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            if (Visibility != Visibility.Visible)
            {
                return;
            }

            IsVisibleChanged -= OnVisibilityChanged;

            double screenWidth, screenHeight;

            screenWidth = SystemParameters.WorkArea.Width;
            screenHeight = SystemParameters.WorkArea.Height;

            // The window is kept as it is only if it fits the work area in both dimensions.
            if (screenHeight >= Height && screenWidth >= Width)
            {
                return;
            }
            
            Width = MinWidth;
            Height = MinHeight;
            // Centers the window in the work area. For example, a 1200-wide work area and a 600
            // minimum width give Left = 600 - 300 = 300.
            Left = (screenWidth / 2) - (Width / 2);
            Top = (screenHeight / 2) - (Height / 2);
        }

        private void OnWindowClosing(object sender, CancelEventArgs e)
        {
            // Cancelling turns every close request into a hide or minimize, so the window is not
            // closed through this path. Exiting goes through the view model's exit command.
            e.Cancel = true;
            OnCloseWindow(this, null);
        }
    }
}
