/*
 * Exercises the app's history, pin, delete and action-log calls against a CloudFixture server,
 * with clips posted by an OtherDevice that joins the same account. Pair must run before a test
 * touches _phone, since it creates it. The last test instead points the app at a local listener
 * that answers every request with an empty 200 response, to check each call's failure value.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using DalveTro.Common.Azure;
using DalveTro.Common.Properties;
using DalveTro.Common.Services;
using DalveTro.Common.Types;
using DalveTro.Common.Types.Instrumentation;
using Xunit;

namespace DalveTro.Tests
{
    /// <summary>
    /// The clip history, pins and usage logs of an account, through DalveTroCloudApp and
    /// InstrumentationService, with clips posted by another device of the account.
    /// </summary>
    public class HistoryTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new class instance for every test, so each test gets its own server and
        /// Dispose tears it down.
        /// </summary>
        private readonly CloudFixture _cloud = new CloudFixture();
        private OtherDevice _phone;

        public void Dispose()
        {
            _cloud.Dispose();
        }

        private async Task Pair()
        {
            // The other device registers first so that its pairing code exists. The app side then
            // joins that account, which is why clips the phone posts show up in the app's history.
            _phone = await new OtherDevice(_cloud.Server).Register();
            Assert.True(await _cloud.Module<AccountManagerService>().PairWithExistingAccount(await _phone.PairingCode()));
        }

        [Fact]
        public async Task HistoryComesNewestFirstInPages()
        {
            await Pair();
            await _phone.PostClip("first note");
            // The pauses give each clip a distinct creation time, so the newest-first order and
            // the timestamp cutoff below are unambiguous.
            Thread.Sleep(20);
            await _phone.PostClip("http://example.com/page");
            Thread.Sleep(20);
            var pinned = await _phone.PostClip("+1 555 123 4567");
            await DalveTroCloudApp.ClipboardItem.Pin(pinned);

            // Newest first: page[0] is the phone-number clip, page[1] the URL and page[2] the
            // first note.
            var page = (await DalveTroCloudApp.History.GetClipboardHistory()).ToList();
            // Asking for items before the URL's creation time returns only the first note, so the
            // item carrying the cutoff time is itself excluded.
            var older = await DalveTroCloudApp.History.GetClipboardHistory(new DateTimeOffset(page[1].CreatedAt));
            var pins = await DalveTroCloudApp.History.GetPinnedItems();

            // Each clip keeps the id of the device that posted it.
            Assert.Equal(_phone.DeviceId, page[0].DeviceId);
            Assert.Equal(new[] { "first note" }, older.Select(c => c.Content).ToArray());
            Assert.Equal(pinned, pins.Single().ItemId);
            Assert.True(pins.Single().IsPinned);
        }

        [Fact]
        public async Task ClipsArePinnedUnpinnedAndDeletedOneByOneOrAll()
        {
            await Pair();
            var kept = await _phone.PostClip("kept");
            var deleted = await _phone.PostClip("deleted");

            Assert.True(await DalveTroCloudApp.ClipboardItem.Pin(kept));
            // Pinning and then unpinning leaves the kept clip unpinned but still in history.
            Assert.True(await DalveTroCloudApp.ClipboardItem.Unpin(kept));
            Assert.True(await DalveTroCloudApp.ClipboardItem.Delete(deleted));

            Assert.Empty(await DalveTroCloudApp.History.GetPinnedItems());
            Assert.Equal(kept, (await DalveTroCloudApp.History.GetClipboardHistory()).Single().ItemId);
            // A deleted item reads back as null rather than failing.
            Assert.Null(await DalveTroCloudApp.History.GetClipboardItem(deleted));
            // Deleting an id that is already gone, or a null id, returns false instead of
            // throwing.
            Assert.False(await DalveTroCloudApp.ClipboardItem.Delete(deleted));
            Assert.False(await DalveTroCloudApp.ClipboardItem.Delete(null));

            // DeleteHistory clears everything at once, including the kept item.
            Assert.True(await DalveTroCloudApp.History.DeleteHistory());
            Assert.Empty(await DalveTroCloudApp.History.GetClipboardHistory());
        }

        [Fact]
        public async Task TimeSensitiveActionsAreSentAtOnceInABatch()
        {
            await Pair();
            var instrumentation = _cloud.Module<InstrumentationService>();

            // Both actions are logged without awaiting. The loop below polls the server's log list
            // until both entries arrive.
            instrumentation.LogAction(new UserActionEventData(UserAction.ClipPinned, "item-1", DalveTroContentType.Text, ActionSource.MiniMode));
            // This form passes its own category string instead of an ActionSource, as the Category
            // check shows.
            instrumentation.LogAction(new UserActionEventData(UserAction.Quit, string.Empty, DalveTroContentType.Unknown, "CustomAction", true));

            var logs = _cloud.Server.Api.Logs;
            // Polls up to 100 times at 50 ms, about 5 seconds, then lets the asserts report
            // whatever arrived.
            for (var wait = 0; wait < 100 && logs.Count < 2; wait++)
                Thread.Sleep(50);
            // Entries keep logging order. Action holds the enum name, and Category holds the
            // source name or the custom string.
            Assert.Equal(new[] { "ClipPinned", "Quit" }, logs.Select(l => (string)l["Action"]));
            Assert.Equal(new[] { "MiniMode", "CustomAction" }, logs.Select(l => (string)l["Category"]));
        }

        [Fact]
        public async Task AnEmptyAnswerIsAFailure()
        {
            // A local listener on a free port answers every request with status 200 and an empty
            // body.
            var listener = new HttpListener();
            var url = "http://127.0.0.1:" + CloudFixture.FreePort() + "/";
            listener.Prefixes.Add(url);
            listener.Start();
            var answering = Task.Run(() =>
            {
                // The loop ends when Close makes GetContext throw, which the catch turns into a
                // return.
                while (listener.IsListening)
                {
                    try
                    {
                        var context = listener.GetContext();
                        context.Response.StatusCode = 200;
                        context.Response.Close();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                }
            });
            // Points the app's service URL at the listener, so each call below gets the empty
            // answer.
            Settings.Default["AzureMobileServiceUrl"] = url;
            Settings.Default.AuthToken = "token";
            try
            {
                // Each call reports an empty answer as its own failure value: false, null, an
                // empty code and null.
                Assert.False(await DalveTroCloudApp.Account.CreateNewAccount());
                Assert.Null(await DalveTroCloudApp.History.GetClipboardHistory());
                Assert.Equal(string.Empty, await DalveTroCloudApp.Device.GenerateCode());
                Assert.Null(await DalveTroCloudApp.Log.Actions(new System.Collections.Generic.List<LogUserActionRequest>()) );
            }
            finally
            {
                // Closing the listener also ends the answering task's loop.
                listener.Close();
            }
        }
    }
}
