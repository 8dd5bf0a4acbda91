/*
 * Exposes account and pairing operations as a Prism module, forwarding each to the statically
 * imported Account and Device members and reading the auth token from user settings. Initialize
 * registers this instance in Unity as IAccountManagerService; the injected EventAggregator must be
 * set before account creation or pairing, which then publish AccountAvailableEvent.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.PubSubEvents;
using Unity;
using static DalveTro.Common.Azure.DalveTroCloudApp;
using DalveTro.Common.Events.Account;
using DalveTro.Common.Properties;

namespace DalveTro.Common.Services
{
    internal class AccountManagerService : IAccountManagerService, IModule
    {
        [Dependency]
        public IEventAggregator EventAggregator { get; set; }

        [Dependency]
        public IUnityContainer UnityContainer { get; set; }

        public bool AccountExists
        {
            // The setting defaults to an empty string, so a fresh install reports no account.
            get { return !string.IsNullOrEmpty(Settings.Default.AuthToken); }
        }

        public string AuthenticationToken
        {
            get
            {
                return Settings.Default.AuthToken;
            }
        }

        public async Task<bool> CreateNewAccount()
        {
            bool result = await Account.CreateNewAccount();
            // The event carries a null payload and fires only on success; a false result publishes
            // nothing.
            if (result)
            {
                this.EventAggregator.GetEvent<AccountAvailableEvent>().Publish(null);
            }
            return result;
        }

        public Task<string> GeneratePairingCode()
        {
            return Device.GenerateCode();
        }

        public async Task<bool> PairWithExistingAccount(string pairingCode)
        {
            bool result = await Device.RegisterDevice(pairingCode);
            if (result)
            {
                this.EventAggregator.GetEvent<AccountAvailableEvent>().Publish(null);
            }
            return result;
        }

        public Task<bool> UnpairFromAccount()
        {
            // Unlike pairing, no event is published here.
            return Device.UnpairDevice();
        }

        public Task<bool> SendSmsInstallLink(string phoneNumber)
        {
            return Device.SendSms(phoneNumber);
        }

        public void Initialize()
        {
            this.UnityContainer.RegisterInstance<IAccountManagerService>(this);
        }
    }
}
