using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using System;
using System.Windows;
using System.Windows.Input;
using FirstFloor.ModernUI.Presentation;
using DalveTroSetupUI.Models;
using DalveTroSetupUI.Properties;

namespace DalveTroSetupUI.ViewModels
{
    /// <summary>
    /// Bridges Burn engine events to bindable state. Engine callbacks may arrive off the UI thread,
    /// so window work is marshalled through a dispatcher.
    /// </summary>
    public class DalveTroSetupUiViewModel : NotifyPropertyChanged
    {
        readonly DalveTroSetupUiModel _model;

        /// <summary>
        /// Create an instance of the view model providing it a model instance
        /// </summary>
        /// <param name="model"></param>
        public DalveTroSetupUiViewModel(DalveTroSetupUiModel model)
        {
            // Created before WireUpEventHandlers, because the ResolveSource handler uses this
            // dictionary.
            _packageDownloadRetries = new Dictionary<string, int>();
            _model = model;
            // Set the default state
            State = DalveTroSetupUiModel.InstallState.Initializing;
            // Must run after _model is assigned, since the commands and subscriptions dereference
            // it.
            WireUpEventHandlers();
        }
       
        /// <summary>
        /// Binding for ICommand implementation for closing the installer window
        /// </summary>
        public ICommand CloseWindowCommand { get; private set; }

        /// <summary>
        /// Binding for ICommand implementation for running an installation
        /// </summary>
        public ICommand InstallCommand { get; private set; }

        /// <summary>
        /// Binding for running an uninstall
        /// </summary>
        public ICommand UninstallCommand { get; private set; }

        /// <summary>
        /// Binding for notifying that an install has been cancelled
        /// </summary>
        public ICommand InstallCancelledCommand { get; private set; }

        /// <summary>
        /// Binding for notifying that an install has completed
        /// </summary>
        public ICommand InstallCompleteCommand { get; private set; }

        /// <summary>
        /// Launches the DalveTroApp
        /// </summary>
        public ICommand LaunchAppCommand { get; private set; }

        /// <summary>
        /// Value shown in the Modern UI tile to represent the installing status
        /// </summary>
        public string InstallingLabel
        {
            get { return Resources.Installing;  }
        }

        /// <summary>
        /// Value shown in the Modern UI tile to represent the uninstalling status
        /// </summary>
        public string UninstallingLabel
        {
            get { return Resources.Uninstalling; }
        }

        /// <summary>
        /// A dictionary of the number of download attempts per package or container id
        /// </summary>
        private readonly Dictionary<string, int> _packageDownloadRetries;

        /// <summary>
        /// Current install state held by the model
        /// </summary>
        public DalveTroSetupUiModel.InstallState State
        {
            // State lives in the model, so other holders of the model see the same value; setting
            // an equal value raises no notification.
            get { return _model.State; }
            set
            {
                // If the state is already set to the same value, ignore the change
                if (_model.State == value)
                {
                    return;
                }

                // Update the property
                _model.State = value;

                // Invoke property change notification
                OnPropertyChanged("State");
            }
        }

        private int _totalProgress;
        public int TotalProgress
        {
            get { return _totalProgress; }
            // Always notifies, even when the value has not changed.
            set { _totalProgress = value; OnPropertyChanged("TotalProgress"); }
        }

        /// <summary>
        /// Handler for when the Bootstrapper completes the Plan
        /// phase.
        /// </summary>
        /// <param name="sender">object that raised this event</param>
        /// <param name="e">The EventArgs</param>
        protected void PlanComplete(object sender, PlanCompleteEventArgs e)
        {
            // If we hit the point where the user has clicked install and we've successfully planned something then run the apply method
            if (e.Status >= 0)
            {
                // Set to Applying before Apply so the close command is disabled while the engine
                // works.
                State = DalveTroSetupUiModel.InstallState.Applying;
                _model.Engine.Apply(_model.WindowHandle);
            }
            else
            {
                State = DalveTroSetupUiModel.InstallState.Error;
            }
        }

        /// <summary>
        /// Someone has called Engine.Apply
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void ApplyBegin(object sender, ApplyBeginEventArgs e)
        {
            // Counts restart on every Apply, so each run gets its own three download attempts per
            // package.
            _packageDownloadRetries.Clear();
        }

        protected void ApplyComplete(object sender, ApplyCompleteEventArgs e)
        {
            // update the recorded result - e.Status is the HRESULT of the operation, 
            // or more specifically what the MSI/EXE installer returns
            _model.FinalResult = e.Status;

            // update the model            
            State = e.Status < 0 ? DalveTroSetupUiModel.InstallState.Error : DalveTroSetupUiModel.InstallState.Applied;

            // With the full UI the window stays open for the user
            if (_model.Command.Display == Display.Full)
            {
                // With the full UI nothing is closed here; InstallCompleteCommand later passes
                // FinalResult to Engine.Quit.
                return;
            }

            // Passive mode closes the window on the UI thread; any other non-full display shuts
            // down the dispatcher instead.
            if (_model.Command.Display == Display.Passive)
            {
                // In passive mode there may be a window to interact with though - tell it to close itself
                DalveTroSetupUiApp.Dispatcher.Invoke(() => _model.CurrentWindow.Close());                
            }
            else
            {
                // simply quit
                DalveTroSetupUiApp.Dispatcher.InvokeShutdown();
            }
        }

        /// <summary>
        /// he Bootstrapper sends this event at the beginning of detect 
        /// preparing to detect the packages.
        /// </summary>
        protected void DetectBegin(object sender, DetectBeginEventArgs e)
        {
            // install bootstrapper now knows what version is installed
            _model.InstalledDalveTroVersion = _model.InstallerVersion;

            // some detection was triggered, so if something is installed we can continue to modify, repair, or uninstall.
            State = e.Installed ? DalveTroSetupUiModel.InstallState.DetectedPresent : DalveTroSetupUiModel.InstallState.DetectedAbsent;

            // reset the planned action
            _model.PlannedAction = LaunchAction.Unknown;
        }


        /// <summary>
        /// Related bundle and related MSI package both lead to the same version comparison, and the
        /// last one reported decides State.
        /// </summary>
        protected void DetectRelatedBundle(object sender, DetectRelatedBundleEventArgs e)
        {
            UpdateDetectedState(e.Version);
        }

        protected void DetectRelatedPackage(object sender, DetectRelatedMsiPackageEventArgs e)
        {
            UpdateDetectedState(e.Version);
        }

        /// <summary>
        /// The Bootstrapper sends this event after the engine has detected all packages.
        /// </summary>
        protected void DetectComplete(object sender, DetectCompleteEventArgs e)
        {
            // Recorded even under the full UI, where planning waits for the user.
            _model.PlannedAction = _model.Command.Action;
            
            // Don't attempt to plan when the display is full, the user starts the action
            if (_model.Command.Display == Display.Full)
            {
                return;
            }

            // after detection, we can auto-execute the action requested on the command-line
            if (e.Status >= 0)
            {
                _model.PlanAction(_model.PlannedAction);
            }
            else
            {
                State = DalveTroSetupUiModel.InstallState.Error;
            }
        }

        private void WireUpEventHandlers()
        {
            // Closing is blocked while initializing or applying; CanExecute is evaluated when WPF
            // requeries, not when State changes.
            CloseWindowCommand = new RelayCommand(param => DalveTroSetupUiApp.Dispatcher.InvokeShutdown(), param => (State != DalveTroSetupUiModel.InstallState.Applying) && (State != DalveTroSetupUiModel.InstallState.Initializing));

            // Wire up the commands
            InstallCommand = new RelayCommand(param => OnInstallCommand(), param => (State == DalveTroSetupUiModel.InstallState.DetectedAbsent));
            // Unlike Install, uninstall has no CanExecute guard.
            UninstallCommand = new RelayCommand(param => OnUninstallCommand());
            InstallCancelledCommand = new RelayCommand(param => DalveTroSetupUiApp.Dispatcher.InvokeShutdown());
            InstallCompleteCommand = new RelayCommand(param => _model.DalveTroSetupUiApp.Engine.Quit(_model.FinalResult));
            LaunchAppCommand = new RelayCommand(param => OnLaunchAppCommand());

            // Subscriptions are never removed, so this view model lives as long as the
            // bootstrapper.
            _model.DalveTroSetupUiApp.DetectBegin += DetectBegin;
            _model.DalveTroSetupUiApp.DetectRelatedBundle += DetectRelatedBundle;
            _model.DalveTroSetupUiApp.DetectRelatedMsiPackage += DetectRelatedPackage;
            _model.DalveTroSetupUiApp.DetectComplete += DetectComplete;
            _model.DalveTroSetupUiApp.PlanComplete += PlanComplete;
            _model.DalveTroSetupUiApp.PlanPackageBegin += PlanPackageBegin;
            _model.DalveTroSetupUiApp.ApplyBegin += ApplyBegin;
            _model.DalveTroSetupUiApp.ApplyComplete += ApplyComplete;
            _model.DalveTroSetupUiApp.Error += ExecuteError;
            _model.DalveTroSetupUiApp.ResolveSource += ResolveSource;
            _model.DalveTroSetupUiApp.Progress += DalveTroSetupUiApp_Progress;
            
        }

        /// <summary>
        /// Example: installer 2.0 against detected 1.5 gives DetectedUpgrade; against 3.0 gives
        /// DetectedDowngrade; against 2.0 gives DetectedPresent.
        /// </summary>
        private void UpdateDetectedState(Version detectedVersion)
        {
            DalveTroSetupUiApp.Model.InstalledDalveTroVersion = detectedVersion;

            if (DalveTroSetupUiApp.Model.InstallerVersion.Equals(detectedVersion))
            {
                _model.DalveTroSetupUiApp.Engine.Log(LogLevel.Debug, "Detected same version " + detectedVersion);
                State = DalveTroSetupUiModel.InstallState.DetectedPresent;
            }
            else if (DalveTroSetupUiApp.Model.InstallerVersion.CompareTo(detectedVersion) < 0)
            {
                _model.DalveTroSetupUiApp.Engine.Log(LogLevel.Debug, "Detected downgrade " + detectedVersion);
                State = DalveTroSetupUiModel.InstallState.DetectedDowngrade;
            }
            else
            {
                _model.DalveTroSetupUiApp.Engine.Log(LogLevel.Debug, "Detected upgrade " + detectedVersion);
                State = DalveTroSetupUiModel.InstallState.DetectedUpgrade;
            }
        }

        private void PlanPackageBegin(object sender, PlanPackageBeginEventArgs e)
        {
            // When the variable is defined, the package it names is planned with
            // RequestState.None, so it is neither installed nor removed. Ordinal comparison means
            // case must match exactly.
            if (_model.Engine.StringVariables.Contains("MbaNetfxPackageId")
                && e.PackageId.Equals(_model.Engine.StringVariables["MbaNetfxPackageId"], StringComparison.Ordinal))
            {
                e.State = RequestState.None;
            }
        }

        void DalveTroSetupUiApp_Progress(object sender, ProgressEventArgs e)
        {
            // Clamped so the bound progress never goes above 100.
            TotalProgress = Math.Min(100, e.OverallPercentage);
        }

        private void ExecuteError(object sender, ErrorEventArgs e)
        {
            // Serialises error prompts so that only one message box is shown at a time.
            lock (_model)
            {
                if (_model.Command.Display == Display.Full)
                {
                    MessageBoxButton msgBoxButton = MessageBoxButton.OK;
                    MessageBoxResult msgBoxResult = MessageBoxResult.None;

                    // The low four bits hold the MB_ button style. Values not listed, such as 0x2,
                    // keep OK.
                    switch (e.UIHint & 0xF) // only look at the button flags
                    {
                        case 0x0: // MB_OK
                            msgBoxButton = MessageBoxButton.OK;
                            break;
                        case 0x1: // MB_OKCANCEL
                            msgBoxButton = MessageBoxButton.OKCancel;
                            break;
                        case 0x3: //MB_YESNOCANCEL
                            msgBoxButton = MessageBoxButton.YesNoCancel;
                            break;
                        case 0x4: // MB_YESNO
                            msgBoxButton = MessageBoxButton.YesNo;
                            break;
                    }

                    // MessageBox must be shown on the window's thread; Invoke blocks this engine
                    // callback until the user answers.
                    _model.CurrentWindow.Dispatcher.Invoke<MessageBoxResult>(() =>
                    msgBoxResult = MessageBox.Show(_model.CurrentWindow, e.ErrorMessage, Resources.InstallerTitle, msgBoxButton, MessageBoxImage.Error));

                    // The answer is returned only when the requested button style was mapped
                    // exactly; otherwise e.Result stays unchanged. The WPF MessageBoxButton values
                    // match the MB_ codes listed.
                    if ((e.UIHint & 0xF) == (int)msgBoxButton)
                    {
                        // Casting works because WPF MessageBoxResult values line up with the Win32
                        // IDOK-style results that Result uses.
                        e.Result = (Result)msgBoxResult;
                    }
                }
            }
        }

        private void ResolveSource(object sender, ResolveSourceEventArgs e)
        {
            // Try to download the source up to three times
            int retryCount;
            // A missing id leaves retryCount at 0, so the first request counts as attempt one.
            _packageDownloadRetries.TryGetValue(e.PackageOrContainerId, out retryCount);
            _packageDownloadRetries[e.PackageOrContainerId] = retryCount + 1;
            // Example: requests one to three with a non-empty source give Download, and the fourth
            // gives Ok, which stops retrying. An empty source gives Ok at once.
            e.Result = (retryCount < 3 && !String.IsNullOrEmpty(e.DownloadSource)) ? Result.Download : Result.Ok;
        }

        private void OnLaunchAppCommand()
        {
            try
            {
                // Indexing a variable that does not exist may throw; the catch below logs it
                // rather than failing the installer.
                string target = _model.DalveTroSetupUiApp.Engine.StringVariables["LaunchTarget"];
                if (String.IsNullOrEmpty(target))
                {
                    return;
                }

                // Get and ready the app info
                string formatted = _model.DalveTroSetupUiApp.Engine.FormatString(target);

                // Create a process to start the app
                Process.Start(formatted);
            }
            catch (Exception ex)
            {
                // Any launch failure is only logged, so the finished install is not reported as
                // failed.
                _model.DalveTroSetupUiApp.Engine.Log(LogLevel.Error, "Cannot launch DalveTro after install: " + ex.Message);
            }
        }
        /// <summary>
        /// Start the install process
        /// </summary>
        private void OnInstallCommand()
        {
            // before we launch, close any existing DalveTro apps that might be running so that our migration process can
            // work properly by launching and closing the previous uninstaller.
            if (DalveTroSetupUI.Util.DalveTroMigrationAssistant.FindPreviousDalveTroUninstallString())
            {
                // Put this barrier to ensure that no other actions are done before
                // we set the planned action and call it on the plan process.
                DalveTroSetupUiApp.Dispatcher.Invoke(() =>
                {
                    // Order matters: settings are saved before the old app is closed and
                    // uninstalled, and planning starts only after these steps complete on the
                    // dispatcher.
                    DalveTroSetupUI.Util.DalveTroMigrationAssistant.SavePreviousDalveTroConfigurationInformation();
                    DalveTroSetupUI.Util.DalveTroMigrationAssistant.CloseDalveTro();
                    DalveTroSetupUI.Util.DalveTroMigrationAssistant.UninstallPreviousDalveTro();
                    _model.PlannedAction = LaunchAction.Install;                
                    _model.PlanAction(_model.PlannedAction);                    
                });
            }
            else
            {
                _model.PlannedAction = LaunchAction.Install;                
                _model.PlanAction(_model.PlannedAction);                
            }


        }

        /// <summary>
        /// Starts the uninstallation process
        /// </summary>
        private void OnUninstallCommand()
        {
            // PlannedAction is set before planning, so views created during planning see
            // Uninstall.
            _model.PlannedAction = LaunchAction.Uninstall;
            _model.PlanAction(_model.PlannedAction);
        }
    }
}
