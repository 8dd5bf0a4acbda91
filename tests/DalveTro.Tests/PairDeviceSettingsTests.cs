/*
 * Drives PairDeviceSettingsViewModel through its generate-code and send-message commands, and
 * checks the code and flags it shows. The constructor resolves AccountManagerService before
 * building the page from the container. WaitFor polls because the commands' results arrive after
 * Execute returns. One test runs against the working fixture server, and the other against a port
 * nothing answers on.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DalveTro.Common.Properties;
using DalveTro.Common.Services;
using DalveTro.Modules.ViewModels;
using Unity;
using Xunit;

namespace DalveTro.Tests
{
    /// <summary>
    /// The pair-device settings page: it shows a code or a sent text message only when the service gave them.
    /// </summary>
    public class PairDeviceSettingsTests : IDisposable
    {
        private readonly CloudFixture _cloud = new CloudFixture();
        private readonly PairDeviceSettingsViewModel _page;

        public PairDeviceSettingsTests()
        {
            _cloud.Module<AccountManagerService>();
            _page = _cloud.Container.Resolve<PairDeviceSettingsViewModel>();
        }

        public void Dispose()
        {
            _cloud.Dispose();
        }

        private static void WaitFor(Func<bool> condition)
        {
            // Checks up to 100 times, 50 ms apart, for about 5 seconds. On timeout it just returns
            // and leaves the asserts to report the failure.
            for (var wait = 0; wait < 100 && !condition(); wait++)
                Thread.Sleep(50);
        }

        [Fact]
        public async Task ACodeIsShownOnceGeneratedAndTheTextMessageOnceSent()
        {
            await _cloud.Module<AccountManagerService>().CreateNewAccount();
            _page.SmsPhoneNumber = "5551234567";

            _page.GenerateCodeCommand.Execute();
            _page.SendSmsCommand.Execute();
            WaitFor(() => _page.CodeGenerated && _page.InstallationMessageSent);

            Assert.True(_page.CodeGenerated);
            // A generated code is digits only.
            Assert.Matches("^[0-9]+$", _page.PairingCode);
            Assert.True(_page.InstallationMessageSent);
        }

        [Fact]
        public void AFailedCodeOrTextMessageIsNotShown()
        {
            // No listener is started on this free port, so both requests fail.
            Settings.Default["AzureMobileServiceUrl"] = "http://127.0.0.1:" + CloudFixture.FreePort() + "/";
            _page.SmsPhoneNumber = "5551234567";

            _page.GenerateCodeCommand.Execute();
            _page.SendSmsCommand.Execute();
            // An empty PairingCode marks the failed generation. The extra pause gives the message
            // command time to finish before its flag is read.
            WaitFor(() => _page.PairingCode != null);
            Thread.Sleep(200);

            // A failure leaves an empty code and both flags false.
            Assert.Equal(string.Empty, _page.PairingCode);
            Assert.False(_page.CodeGenerated);
            Assert.False(_page.InstallationMessageSent);
        }
    }
}
