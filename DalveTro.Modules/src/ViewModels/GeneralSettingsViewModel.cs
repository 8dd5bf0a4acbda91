/*
 * Backs the general settings page. It formats the entry assembly's version once. It exposes
 * commands that open the privacy and terms pages, start a feedback mail and check for updates.
 * Each of the three link commands logs a user action through the constructor-injected
 * instrumentation service after its launch call returns. The update command awaits the
 * property-injected updater's check, then downloads and installs when an update is found. It then
 * raises one change notification for the result text, because that property's setter does not
 * notify on its own.
 */
using System;
using System.Reflection;
using Microsoft.Practices.Prism.Commands;
using System.Diagnostics;
using DalveTro.Common.Services;
using DalveTro.Common.Types.Instrumentation;
using DalveTro.Common.Util;
using DalveTro.Modules.Models;
using DalveTro.Modules.Services;
using Microsoft.Practices.Prism.Mvvm;
using Unity;
using DalveTro.Resources.Properties;

namespace DalveTro.Modules.ViewModels
{
    using Resources = DalveTro.Resources.Properties.Resources;
    public class GeneralSettingsViewModel : BindableBase, ISettingsPage
    {
        /// <summary>
        /// Supplied through the constructor. Updater, by contrast, is set by Unity on its
        /// [Dependency] property after construction, so it is not yet available inside the
        /// constructor.
        /// </summary>
        private readonly IInstrumentationService _instrumentationService;

        [Dependency]
        public IUpdaterService Updater { get; set; }

        public DelegateCommand CheckForUpdateCommand { get; private set; }

        public DelegateCommand SendFeedbackMailCommand { get; private set; }

        public string ClientVersion { get; private set; }

        public string CheckForUpdateResult { get; private set; }

        public DelegateCommand LaunchTermsOfUseCommand { get; private set; }

        public DelegateCommand LaunchPrivacyStatementCommand { get; private set; }

        public string DisplayName
        {
            get
            {
                return Resources.GeneralSettingsTitle;
            }
        }

        public GeneralSettingsViewModel(IInstrumentationService instrumentationService)
        {
            _instrumentationService = instrumentationService;
            CheckForUpdateCommand = new DelegateCommand(CheckForUpdateCommand_OnExecuted);
            SendFeedbackMailCommand = new DelegateCommand(SendFeedbackMailCommand_OnExecuted);
            LaunchTermsOfUseCommand = new DelegateCommand(LaunchTermsOfUseCommand_OnExecuted);
            LaunchPrivacyStatementCommand = new DelegateCommand(LaunchPrivacyStatementCommand_OnExecuted);

            ClientVersion = string.Format(Resources.Version, Assembly.GetEntryAssembly().GetName().Version);
        }

        private void LaunchPrivacyStatementCommand_OnExecuted()
        {
            Process.Start(Resources.PrivacyLink);
            // Logging follows the launch, so no action is recorded if Process.Start throws.
            _instrumentationService.LogAction(new UserActionEventData(UserAction.PrivacyStatement));
        }

        private void LaunchTermsOfUseCommand_OnExecuted()
        {
            Process.Start(Resources.TermsOfUseLink);
            _instrumentationService.LogAction(new UserActionEventData(UserAction.UsageGuidelines));
        }

        private void SendFeedbackMailCommand_OnExecuted()
        {
            MailToHelper.SendPlainMailMessage(Resources.FeedbackLink, Resources.FeedbackSubjectNeutral);
            _instrumentationService.LogAction(new UserActionEventData(UserAction.Feedback));
        }

        /// <summary>
        /// Async void lets the command's synchronous Execute return at the first await; the result
        /// text is written later, when the awaited updater calls complete.
        /// </summary>
        private async void CheckForUpdateCommand_OnExecuted()
        {
            var updateFound = await Updater.CheckForUpdate();
            if (!updateFound)
            {
                CheckForUpdateResult = string.Format(Resources.NoUpdateAvailable, DateTime.Now);
            }
            else
            {
                CheckForUpdateResult = string.Format(Resources.UpdateFound, DateTime.Now);
                // Reached only when the check reported an update. The result keeps saying an
                // update was found even if the download returns false and nothing is installed.
                var updateDownloaded = await Updater.DownloadUpdate();
                if (updateDownloaded)
                {
                    Updater.InstallUpdate();
                }
            }
            // Fires once at the end, so on the update path the UI shows the found message only
            // after the download and install call have finished.
            OnPropertyChanged("CheckForUpdateResult");
        }
    }
}
