/*
 * Backs the device pairing screen with three async commands: generate a pairing code, send an
 * install link by SMS, and pair with an existing account using a typed code. Each handler clears
 * ErrorOccurred, awaits AccountManagerService, and on failure sets ErrorOccurred and switches
 * ErrorMessage to the text for that failure. A single message property therefore serves all three
 * commands. A successful pairing rebuilds the nav and content regions into the tile feed layout
 * and opens the settings pairing tab. It then raises a change for IsPaired, which is computed on
 * each read.
 */
using System.Windows;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using System.Threading.Tasks;
using Unity;
using DalveTro.Common.Services;
using DalveTro.Common.Types.Instrumentation;
using DalveTro.Modules.Services;
using DalveTro.Modules.Views;
using DalveTro.Modules.Views.Settings;
using DalveTro.Resources.Properties;
using DalveTro.Common.Config;

namespace DalveTro.Modules.ViewModels {
    public class PairDeviceViewModel : BindableBase {
        bool _errorOccurred;
        string _lastPairingCode;
        string _errorMessage;

        [Dependency]
        public IAccountManagerService AccountManagerService { get; set; }

        [Dependency]
        public IDynamicViewService DynamicViewService { get; set; }

        [Dependency]
        public IInstrumentationService InstrumentationService { get; set; }

        public bool ErrorOccurred {
            get { return _errorOccurred; }
            private set { SetProperty(ref _errorOccurred, value); }
        }

        public string ErrorMessage {
            get { return _errorMessage; }
            private set { SetProperty(ref _errorMessage, value); }
        }

        public string PairingCode {
            get { return _lastPairingCode; }
            private set { SetProperty(ref _lastPairingCode, value); }
        }

        public bool IsPaired => AccountManagerService.AccountExists;

        public DelegateCommand GeneratePairingCode { get; private set; }

        public DelegateCommand<string> SendSms { get; private set; }

        public DelegateCommand<string> PairWithExistingAccountCommand { get; private set; }

        public PairDeviceViewModel() {

            GeneratePairingCode = new DelegateCommand(async () => await GeneratePairingCode_OnExecuted());
            SendSms = new DelegateCommand<string>(async (value) => await SendSMS_OnExecuted(value));
            PairWithExistingAccountCommand = new DelegateCommand<string>(async (value) => await PairWithExistingAccount_OnExecuted(value));

            // ErrorMessage starts as the invalid-code text, so it is never null for bindings.
            // ErrorOccurred, false by default, marks whether it applies.
            ErrorMessage = Resources.Properties.Resources.InvalidCode;
        }

        /// <summary>
        /// The phone number is passed through as given. A false result from SendSmsInstallLink
        /// selects the SMS-specific message.
        /// </summary>
        async Task SendSMS_OnExecuted(string phoneNumber) {
            ErrorOccurred = false;
            var success = await AccountManagerService.SendSmsInstallLink(phoneNumber);
            if (!success) {
                ErrorOccurred = true;
                ErrorMessage = Resources.Properties.Resources.InvalidSMS;
            }
        }

        /// <summary>
        /// Like the other two commands, this clears ErrorOccurred first, so a success does not
        /// leave an earlier error showing.
        /// </summary>
        async Task PairWithExistingAccount_OnExecuted(string pairingCode) {
            ErrorOccurred = false;
            var success = await AccountManagerService.PairWithExistingAccount(pairingCode);
            if (success) {
                // Logged only after a successful pairing, whereas account creation in
                // GetStartedViewModel is logged before the attempt.
                InstrumentationService.LogAction(new UserActionEventData(UserAction.SwitchedAccounts));
                DynamicViewService.RemoveAllViewsFromRegion(RegionNames.NavRegion);
                DynamicViewService.RemoveAllViewsFromRegion(RegionNames.ContentRegion);

                DynamicViewService.ShowViewInRegion(RegionNames.ContentRegion, ViewNames.TileFeedView, typeof(TileFeedView));
                DynamicViewService.ShowViewInRegion(RegionNames.NavRegion, ViewNames.NavBarView, typeof(NavBarView));

                if (!DynamicViewService.ViewExists(RegionNames.SettingsRegion, ViewNames.SettingsView)) {
                    DynamicViewService.ShowViewInRegion(RegionNames.SettingsRegion, ViewNames.SettingsView, typeof(SettingsView));
                }
                DynamicViewService.ActivateView(RegionNames.SettingsViewTabsRegion, typeof(PairDeviceSettingsView));
                // Needed because IsPaired has no backing field or setter. Without this call,
                // bindings would keep the value they read before pairing.
                OnPropertyChanged("IsPaired");
            }
            else {
                //Something went wrong, show an error.
                ErrorOccurred = true;
                ErrorMessage = Resources.Properties.Resources.InvalidCode;
            }
        }


        async Task GeneratePairingCode_OnExecuted() {
            ErrorOccurred = false;
            // PairingCode is assigned straight from the call, so a failed generation replaces any
            // earlier code with null or empty text rather than leaving a stale code next to the
            // error.
            PairingCode = await AccountManagerService.GeneratePairingCode();
            if (string.IsNullOrEmpty(PairingCode)) {
                ErrorOccurred = true;
                ErrorMessage = Resources.Properties.Resources.ErrorGeneratingCode;
            }
        }

    }
}
