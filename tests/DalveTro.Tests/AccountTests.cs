using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using DalveTro.Common.Azure;
using DalveTro.Common.Events.Account;
using DalveTro.Common.Properties;
using DalveTro.Common.Services;
using Unity;
using Xunit;

namespace DalveTro.Tests
{
    /// <summary>
    /// Accounts and devices, through AccountManagerService, DeviceManagerService and DalveTroCloudApp.
    /// </summary>
    public class AccountTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance per test, so each test gets its own server and a fresh
        /// device identity.
        /// </summary>
        private readonly CloudFixture _cloud = new CloudFixture();
        private readonly AccountManagerService _accounts;
        private int _accountAvailable;

        public AccountTests()
        {
            _accounts = _cloud.Module<AccountManagerService>();
            // True keeps the handler strongly referenced. Otherwise Prism holds it weakly and the
            // lambda could be collected before the event fires.
            _cloud.Events.GetEvent<AccountAvailableEvent>().Subscribe(o => _accountAvailable++, Microsoft.Practices.Prism.PubSubEvents.ThreadOption.PublisherThread, true);
        }

        public void Dispose()
        {
            _cloud.Dispose();
        }

        [Fact]
        public async Task CreatingAnAccountRegistersThisDeviceAndAnnouncesTheAccount()
        {
            Assert.True(await _accounts.CreateNewAccount());

            Assert.True(_accounts.AccountExists);
            Assert.False(string.IsNullOrEmpty(Settings.Default.NotificationTag));
            // The account is announced once, not once per step of creation.
            Assert.Equal(1, _accountAvailable);
            var devices = await DalveTroCloudApp.Device.GetRegisteredDevices();
            Assert.Equal(Settings.Default.DeviceId, devices.Single().DeviceId);
        }

        [Fact]
        public async Task PairingWithACodeJoinsTheOtherDevicesAccount()
        {
            var phone = await new OtherDevice(_cloud.Server).Register();

            Assert.True(await _accounts.PairWithExistingAccount(await phone.PairingCode()));

            Assert.Equal(phone.NotificationTag, Settings.Default.NotificationTag);
            Assert.Equal(1, _accountAvailable);
            var devices = await _cloud.Module<DeviceManagerService>().GetRegisteredDevices();
            // Both devices are compared sorted, since the server's order is not part of the
            // contract.
            Assert.Equal(new[] { phone.DeviceId, Settings.Default.DeviceId }.OrderBy(d => d), devices.Select(d => d.DeviceId).OrderBy(d => d));
        }

        [Fact]
        public async Task AGeneratedPairingCodeLetsAnotherDeviceJoin()
        {
            await _accounts.CreateNewAccount();

            var code = await _accounts.GeneratePairingCode();

            Assert.Matches("^[0-9]+$", code);
            var phone = await new OtherDevice(_cloud.Server).Register(code);
            Assert.Equal(Settings.Default.NotificationTag, phone.NotificationTag);
        }

        [Fact]
        public async Task TheInstallLinkIsSentByTextMessage()
        {
            Assert.True(await _accounts.SendSmsInstallLink("+15551234567"));

            Assert.Equal(new[] { "+15551234567" }, _cloud.Server.Api.SentSms);
        }

        [Fact]
        public async Task DevicesAreListedAndThisOneRenamed()
        {
            await _accounts.CreateNewAccount();
            // Before its list is fetched, a device manager renames all the same.
            Assert.True(await _cloud.Container.Resolve<DeviceManagerService>().RenameDevice("Office"));
            var deviceManager = _cloud.Module<DeviceManagerService>();
            string renamed = null;
            _cloud.Events.GetEvent<LocalDeviceRenamedEvent>().Subscribe(name => renamed = name, Microsoft.Practices.Prism.PubSubEvents.ThreadOption.PublisherThread, true);
            await deviceManager.GetRegisteredDevices();

            Assert.True(await deviceManager.RenameDevice("Laptop"));
            // Renaming to the name the device already has gives false.
            Assert.False(await deviceManager.RenameDevice("Laptop"));

            Assert.Equal("Laptop", renamed);
            Assert.Equal("Laptop", Settings.Default.DeviceName);
            Assert.Equal("Laptop", deviceManager.GetDeviceNameById(Settings.Default.DeviceId));
            var devices = await DalveTroCloudApp.Device.GetRegisteredDevices();
            Assert.Equal("Laptop", devices.Single().DeviceName);
        }

        [Fact]
        public async Task UnpairingForgetsTheTokenAndRemovesTheDeviceFromTheAccount()
        {
            var phone = await new OtherDevice(_cloud.Server).Register();
            await _accounts.PairWithExistingAccount(await phone.PairingCode());
            var oldToken = Settings.Default.AuthToken;

            Assert.True(await _accounts.UnpairFromAccount());

            Assert.False(_accounts.AccountExists);
            // The phone still sees its own device, so the account outlives this device's leaving.
            var devices = await phone.Send(HttpMethod.Get, "v1/devices", null);
            Assert.Equal(new[] { phone.DeviceId }, devices["Results"].Select(d => (string)d["DeviceId"]));
            // The token is put back to show the server no longer takes it: the call gives null
            // rather than throwing.
            Settings.Default.AuthToken = oldToken;
            Assert.Null(await DalveTroCloudApp.Device.GetRegisteredDevices());
        }

        [Fact]
        public async Task AnUnknownCodeOrTokenIsRefused()
        {
            // An unknown code is refused without an account or an announcement.
            Assert.False(await _accounts.PairWithExistingAccount("000000x"));
            Assert.False(_accounts.AccountExists);
            Assert.Equal(0, _accountAvailable);

            Settings.Default.AuthToken = "unknown";
            // With a refused token each call gives its own failure value: empty string, null or
            // false.
            Assert.Equal(string.Empty, await _accounts.GeneratePairingCode());
            Assert.Null(await DalveTroCloudApp.History.GetClipboardHistory());
            Assert.False(await DalveTroCloudApp.Device.RenameDevice("Laptop"));
        }
    }
}
