using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using Microsoft.Practices.Prism.Commands;
using Unity;
using DalveTro.Common.Properties;
using DalveTro.Common.Services;

namespace DalveTro.Modules.ViewModels
{
    /// <summary>
    /// Debug page for switching the mobile service endpoint and for creating or removing the
    /// account.
    /// </summary>
    public class DebugConfigViewModel
    {
        #region Commands

        public DelegateCommand EndPointChangedCommand { get; private set; }
        public DelegateCommand CreateAccountCommand { get; private set; }
        public DelegateCommand DeleteAccountCommand { get; private set; }

        #endregion

        /// <summary>
        /// Default constructor. Initializes commmands.
        /// </summary>
        public DebugConfigViewModel()
        {
            EndPointChangedCommand = new DelegateCommand(EndPointChangedCommand_OnExecuted);
            CreateAccountCommand = new DelegateCommand(CreateAccountCommand_OnExecute, CreateAccountCommand_OnCanExecute);
            DeleteAccountCommand = new DelegateCommand(DeleteAccountCommand_OnExecute, DeleteAccountCommand_OnCanExecute);

            var endpoints = new List<EndpointConfig>
            {
                new EndpointConfig {Url = Settings.Default.AzureMobileServiceUrl, IsDevEndpoint = false},                
                new EndpointConfig {Url = Settings.Default.DevMobileServiceUrl, IsDevEndpoint = true}
            };

            // Reversing puts the endpoint in use first, so the collection view's initial current
            // item matches the active setting.
            if (DalveTro.Common.Config.EndpointConfig.UseDevEndpoint)
            {
                endpoints.Reverse();
            }

            Endpoints = new ListCollectionView(endpoints);
        }

        #region Properties

        public ListCollectionView Endpoints { get; set; }

        /// <summary>
        /// Set after construction; both can-execute checks read it, so it must be injected before
        /// the commands are queried.
        /// </summary>
        [Dependency]
        public IAccountManagerService AccountManager { get; set; }

        #endregion

        #region Command Handlers

        /// <summary>
        /// Creates a new account.
        /// </summary>
        private async void CreateAccountCommand_OnExecute()
        {
            await AccountManager.CreateNewAccount();
            UpdateCommandStates();
        }

        private bool CreateAccountCommand_OnCanExecute()
        {
            return AccountManager.AccountExists == false;
        }

        private async void DeleteAccountCommand_OnExecute()
        {
            await AccountManager.UnpairFromAccount();
            UpdateCommandStates();
        }

        private bool DeleteAccountCommand_OnCanExecute()
        {
            return AccountManager.AccountExists;
        }

        private void EndPointChangedCommand_OnExecuted()
        {
            // The current item follows the selection in the view; a null or other item leaves the
            // setting unchanged.
            var endpoint = Endpoints.CurrentItem as EndpointConfig;
            if (endpoint != null)
            {
                DalveTro.Common.Config.EndpointConfig.UseDevEndpoint = endpoint.IsDevEndpoint;
            }
        }

        /// <summary>
        /// Queued on the UI dispatcher so the command bindings refresh on the UI thread, whichever
        /// thread the await resumed on.
        /// </summary>
        private void UpdateCommandStates()
        {
            Application.Current.Dispatcher.BeginInvoke(new System.Action(CreateAccountCommand.RaiseCanExecuteChanged));
            Application.Current.Dispatcher.BeginInvoke(new System.Action(DeleteAccountCommand.RaiseCanExecuteChanged));
        }

        #endregion
    }

    public class EndpointConfig
    {
        public string Url { get; set; }
        public bool IsDevEndpoint { get; set; }
    }
}
