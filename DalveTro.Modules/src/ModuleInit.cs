using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.UnityExtensions;
using Unity;
using Unity.Lifetime;
using DalveTro.Common.Types.Instrumentation;
using DalveTro.Modules.Services;
using DalveTro.Modules.ViewModels;
using DalveTro.Modules.Views;
using DalveTro.Modules.Views.Settings;
using DalveTro.Common.Events.Account;
using DalveTro.Common.Properties;
using DalveTro.Common.Services;
using DalveTro.Common.Config;

namespace DalveTro.Modules
{
    /// <summary>
    /// Prism calls Initialize when it loads this module.
    /// </summary>
    public class ModuleInit : IModule
    {
        /// <summary>
        /// Keeps hotkeys from being added twice, since SetupHotKeys runs at startup and on every
        /// AccountAvailableEvent.
        /// </summary>
        private bool _hotKeysRegistered;

        #region Properties

        [Dependency]
        public IDynamicViewService DynamicViewService { get; set; }

        [Dependency]
        public IAccountManagerService AccountManagerService { get; set; }

        [Dependency]
        public IRegionManager RegionManager { get; set; }

        [Dependency]
        public IUnityContainer UnityContainer { get; set; }

        [Dependency]
        public IHotKeyManagerService HotkeyManager { get; set; }

        [Dependency]
        public IEventAggregator EventAggregator { get; set; }

        [Dependency]
        public IInstrumentationService InstrumentationService { get; set; }

        #endregion

        #region IModule

        /// <summary>
        /// This method gets invoked when the initialize phase of the application begins.
        /// </summary>
        public void Initialize()
        {
            // Later resolves of ModuleInit get this instance. The container's strong reference
            // also keeps the weakly held AccountAvailableEvent subscription alive.
            UnityContainer.RegisterInstance(this);

            RegisterSettingsViews();

            // With an account the feed views are shown. Otherwise the first-run views are shown
            // and the main window is brought up so the user can act.
            if (AccountManagerService.AccountExists)
            {
                DynamicViewService.ShowViewInRegion(RegionNames.ContentRegion, ViewNames.TileFeedView, typeof(TileFeedView));
                DynamicViewService.ShowViewInRegion(RegionNames.NavRegion, ViewNames.NavBarView, typeof(NavBarView));
            }
            else
            {
                DynamicViewService.ShowViewInRegion(RegionNames.ContentRegion, ViewNames.GetStartedView, typeof(GetStartedView));
                DynamicViewService.ShowViewInRegion(RegionNames.NavRegion, ViewNames.FirstRunNavBarView, typeof(FirstRunNavBarView));

                //Let's show the window if we need the user to take action.
                Application.Current.MainWindow.Show();
            }

            SetupMiniMode();

            InstrumentationService.LogAction(new UserActionEventData(UserAction.ApplicationStarted));

            // Shown whether or not an account exists.
            DynamicViewService.ShowViewInRegion(RegionNames.HiddenConfigRegion, typeof (HiddenConfigView));

            // Without a ThreadOption the handler runs on the publisher's thread.
            EventAggregator.GetEvent<AccountAvailableEvent>().Subscribe(OnAccountAvailable);

            // Adds hotkeys now when an account exists. Otherwise OnAccountAvailable adds them
            // later.
            SetupHotKeys();
        }

        private void OnAccountAvailable(object obj)
        {
            SetupHotKeys();
        }

        private void SetupHotKeys()
        {
            if (_hotKeysRegistered == false && AccountManagerService.AccountExists)
            {
                // Set before the keys are added, so a failing AddHotkey is not retried.
                _hotKeysRegistered = true;

                // The settings hold Win32 virtual key codes, which KeyFromVirtualKey turns into
                // WPF Key values. The modifier setting is cast straight to ModifierKeys.
                HotkeyManager.AddHotkey(
                    KeyInterop.KeyFromVirtualKey((int)Settings.Default.BringViewToForegroundKey),
                    (ModifierKeys)Settings.Default.BringViewToForegroundModifierKeys
                );

                HotkeyManager.AddHotkey(
                    KeyInterop.KeyFromVirtualKey((int)Settings.Default.ShowMiniModeKey),
                    (ModifierKeys)Settings.Default.ShowMiniModeModifierKeys
                );
            }
        }

        #endregion

        /// <summary>
        /// Let's register our default Settings Views. Only to be called once on the initialize phase.
        /// </summary>
        private void RegisterSettingsViews()
        {
            RegionManager.RegisterViewWithRegion(RegionNames.SettingsViewTabsRegion, typeof(GeneralSettingsView));
            RegionManager.RegisterViewWithRegion(RegionNames.SettingsViewTabsRegion, typeof(PairDeviceSettingsView));
            RegionManager.RegisterViewWithRegion(RegionNames.SettingsViewTabsRegion, typeof(OptionsSettingsView));
            RegionManager.RegisterViewWithRegion(RegionNames.SettingsViewTabsRegion, typeof(MyDevicesSettingsView));
        }

        /// <summary>
        /// Setup the MiniMode section and custom actions.
        /// </summary>
        private void SetupMiniMode()
        {
            // The mini mode window and the view inside it share one view model.
            UnityContainer.RegisterType<MiniModeViewModel>(new ContainerControlledLifetimeManager());
            RegionManager.RegisterViewWithRegion(RegionNames.MiniModeRegion, typeof(MiniModeView));
            RegionManager.RegisterViewWithRegion(RegionNames.MiniModeHeaderRegion, typeof(MiniModeHeaderView));

            // Setup MiniMode custom action
            SetupMiniModeAction();

            // Without an account, the mini mode views are registered but the window is not shown.
            if (AccountManagerService.AccountExists == false) return;

            // Show Mini-Mode always on top if configured.
            var window = UnityContainer.TryResolve<MiniModeWindow>();
            // TryResolve returns null rather than throwing when the window cannot be built.
            if (window != null && !Settings.Default.MinimizeToSystemTray)
            {
                window.ShowMiniModeOnStartup();
            }
        }

        /// <summary>
        /// Setup MiniMode action, configured in Settings.
        /// </summary>
        private void SetupMiniModeAction()
        {
            RegionManager.RegisterViewWithRegion(RegionNames.MiniModeActionRegion, typeof(MiniModeActionView));

            // Get an instance of the ActionModel and register it to be used for the action view Model.
            var model = UnityContainer.TryResolve<Models.ActionModel>();
            if (model != null)
            {
                // Registering the resolved instance with a container-controlled lifetime makes
                // later resolves of ActionModel return this same object.
                UnityContainer.RegisterInstance(typeof(Models.ActionModel), model, new ContainerControlledLifetimeManager());
            }
        }
    }
}
