/*
 * Handles the two first-run choices: create a new account, or go to the desktop pairing screen.
 * ExistingAccountCommand simply replaces the content region with PairDesktopView.
 * NewAccountCommand clears ErrorOccurred, logs a CreateAccount action and awaits account creation.
 * On success it replaces the navigation and content regions with the main tile feed layout and
 * opens the settings pairing tab. On failure it sets ErrorOccurred, which raises a change
 * notification through BindableBase.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using System.Threading.Tasks;
using Unity;
using DalveTro.Common.Services;
using DalveTro.Common.Types.Instrumentation;
using DalveTro.Modules.Services;
using DalveTro.Modules.Views;
using DalveTro.Modules.Views.Settings;
using DalveTro.Common.Config;

namespace DalveTro.Modules.ViewModels {
    public class GetStartedViewModel : BindableBase {

        [Dependency]
        public IAccountManagerService AccountManagerService { get; set; }

        [Dependency]
        public IDynamicViewService DynamicViewService { get; set; }

        [Dependency]
        public IInstrumentationService InstrumentationService { get; set; }

        bool _errorOccurred;

        public bool ErrorOccurred {
            get { return _errorOccurred; }
            private set { SetProperty(ref _errorOccurred, value); }
        }

        public DelegateCommand NewAccountCommand { get; private set; }

        public DelegateCommand ExistingAccountCommand { get; private set; }

        public GetStartedViewModel() {

            //Set up commands
            NewAccountCommand = new DelegateCommand(async () => await NewAccount_OnExecuted());
            // Because NewAccountCommand wraps an async lambda, Execute returns at the first await.
            // The caller learns the outcome only through ErrorOccurred or the region changes.
            ExistingAccountCommand = new DelegateCommand(ExistingAccount_OnExecuted);
        }

        void ExistingAccount_OnExecuted() {
            DynamicViewService.RemoveAllViewsFromRegion(RegionNames.ContentRegion);
            DynamicViewService.ShowViewInRegion(RegionNames.ContentRegion, ViewNames.PairDesktopView, typeof(PairDesktopView));
        }

        async Task NewAccount_OnExecuted() {
            // Cleared first so that a retry after a failure drops the old error state while the
            // new attempt runs.
            ErrorOccurred = false;

            InstrumentationService.LogAction(new UserActionEventData(UserAction.CreateAccount));

            var result = await AccountManagerService.CreateNewAccount();

            if (result) {
                // Both regions are cleared before the main views are added, so the first-run nav
                // bar and get-started content are removed rather than kept alongside them.
                DynamicViewService.RemoveAllViewsFromRegion(RegionNames.NavRegion);
                DynamicViewService.RemoveAllViewsFromRegion(RegionNames.ContentRegion);

              
                DynamicViewService.ShowViewInRegion(RegionNames.ContentRegion, ViewNames.TileFeedView, typeof(TileFeedView));
                DynamicViewService.ShowViewInRegion(RegionNames.NavRegion, ViewNames.NavBarView, typeof(NavBarView));

                // The settings view is added only if it is absent. Its pairing tab is activated in
                // either case.
                if (!DynamicViewService.ViewExists(RegionNames.SettingsRegion, ViewNames.SettingsView))
                {
                    DynamicViewService.ShowViewInRegion(RegionNames.SettingsRegion, ViewNames.SettingsView, typeof(SettingsView));
                }
                DynamicViewService.ActivateView(RegionNames.SettingsViewTabsRegion, typeof(PairDeviceSettingsView));

            } else {
                //We're in trouble. This app depends on AccountManagerService currently
                ErrorOccurred = true;
            }
        }
    }
}
