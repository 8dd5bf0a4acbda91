/*
 * Checks that AzureNotificationService, started on an account created in CloudFixture, turns
 * messages from the fixture server's broker into Prism events. StartListening creates the account,
 * subscribes the events into _events and waits for the service to run. Next then takes the events
 * in arrival order, or fails after ten seconds. The tests cover device and clip messages from a
 * second device, malformed messages, and stopping when the account is removed.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using DalveTro.Common.Events.Account;
using DalveTro.Common.Events.Notifications;
using DalveTro.Common.Properties;
using DalveTro.Common.Services;
using DalveTro.Common.Types;
using DalveTro.Modules.Services;
using Microsoft.Practices.Prism.PubSubEvents;
using Newtonsoft.Json.Linq;
using Unity;
using Xunit;

namespace DalveTro.Tests
{
    /// <summary>
    /// Push notifications: AzureNotificationService listens through the Service Bus stand-in to the cloud
    /// stand-in's broker and turns each message into its event.
    /// </summary>
    public class NotificationTests : IDisposable
    {
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);
        private readonly CloudFixture _cloud = new CloudFixture();
        /// <summary>
        /// The subscriptions in StartListening fill this on the publishing thread, and Next drains
        /// it, so events are checked in the order they were published.
        /// </summary>
        private readonly BlockingCollection<object> _events = new BlockingCollection<object>();
        private AzureNotificationService _notifications;
        private DeviceManagerService _devices;

        public void Dispose()
        {
            _cloud.Dispose();
        }

        private async Task StartListening()
        {
            var accounts = _cloud.Module<AccountManagerService>();
            _cloud.Module<InstrumentationService>();
            Assert.True(await accounts.CreateNewAccount());
            _devices = _cloud.Module<DeviceManagerService>();
            // PublisherThread runs the handler on the publishing thread. The true argument keeps
            // the lambda subscriber alive even though nothing else references it.
            _cloud.Events.GetEvent<NewClipboardItemNotificationEvent>().Subscribe(e => _events.Add(e.Notification), ThreadOption.PublisherThread, true);
            _cloud.Events.GetEvent<DeviceListUpdatedEvent>().Subscribe(e => _events.Add("DeviceListUpdated"), ThreadOption.PublisherThread, true);
            // Resolved only after the account exists and the subscriptions are in place, so that
            // events raised once the service is running reach _events.
            _notifications = _cloud.Module<AzureNotificationService>();
            // Polls for up to about 5 seconds until the service reports Running.
            for (var wait = 0; wait < 100 && _notifications.Status != ServiceStatus.Running; wait++)
                Thread.Sleep(50);
            Assert.Equal(ServiceStatus.Running, _notifications.Status);
        }

        private object Next()
        {
            object next;
            Assert.True(_events.TryTake(out next, Wait), "no event came");
            return next;
        }

        [Fact]
        public async Task DevicesAndClipsOfAnotherDeviceArriveAsEvents()
        {
            await StartListening();
            using (var http = new HttpClient())
            {
                // Reads the broker subscription for this tag and id. Its default time to live is
                // the TTL setting converted from hours to seconds, so 24 hours gives 86400.
                var subscription = JObject.Parse(await http.GetStringAsync(_cloud.Server.BaseUrl + "broker/topics/" + Settings.Default.NotificationTag + "/subscriptions/" + Settings.Default.NotificationId));
                Assert.Equal(TimeSpan.FromHours(Settings.Default.NotificationMessageTTL).TotalSeconds, (double)subscription["DefaultMessageTimeToLive"]);
            }
            var code = await _cloud.Container.Resolve<IAccountManagerService>().GeneratePairingCode();

            // Registering with the account's code arrives as DeviceListUpdated. After that, the
            // device manager knows the new device by the name Phone.
            var phone = await new OtherDevice(_cloud.Server).Register(code);
            Assert.Equal("DeviceListUpdated", Next());
            Assert.Equal("Phone", _devices.GetDeviceNameById(phone.DeviceId));

            var itemId = await phone.PostClip("http://example.com");
            // A posted URL arrives as a clip notification that carries the item's id and the Url
            // content type.
            var clip = (Common.Azure.NewClipboardItemNotification)Next();
            Assert.Equal(itemId, clip.ContentId);
            Assert.Equal(DalveTroContentType.Url, clip.ContentType);

            // The phone removes itself, which raises another device-list update and drops its
            // name.
            await phone.Send(HttpMethod.Delete, "v1/devices/" + phone.DeviceId, null);
            Assert.Equal("DeviceListUpdated", Next());
            Assert.Null(_devices.GetDeviceNameById(phone.DeviceId));
        }

        [Fact]
        public async Task MessagesOfUnknownCategoriesOrWrongShapesAreDroppedAndListeningGoesOn()
        {
            await StartListening();
            var topic = Settings.Default.NotificationTag;

            // Of these three messages, the unknown category and the numeric ContentId are dropped.
            // The unknown ContentType still yields a notification, with the enum's default value.
            _cloud.Server.Broker.Publish(topic, new JObject { ["category"] = "SomethingNew", ["ItemId"] = "a" });
            _cloud.Server.Broker.Publish(topic, new JObject { ["category"] = "NewClipboardItem", ["ContentId"] = 5 });
            _cloud.Server.Broker.Publish(topic, new JObject { ["category"] = "NewClipboardItem", ["ContentId"] = "b", ["ContentType"] = "Hologram" });

            var clip = (Common.Azure.NewClipboardItemNotification)Next();
            Assert.Equal("b", clip.ContentId);
            Assert.Equal(default(DalveTroContentType), clip.ContentType);
            // Had either earlier message produced an event, Next would have returned it first and
            // the cast would fail. This assert confirms that nothing came after.
            Assert.Empty(_events);
        }

        [Fact]
        public async Task LeavingTheAccountStopsListening()
        {
            await StartListening();

            // The status is checked right after, without polling, so the service is expected to
            // stop while Publish runs.
            _cloud.Events.GetEvent<AccountRemovedEvent>().Publish(null);

            Assert.Equal(ServiceStatus.Inactive, _notifications.Status);
            // Registering another device would raise DeviceListUpdated if the service still
            // listened, so the one-second wait must find no event.
            await new OtherDevice(_cloud.Server).Register(await _cloud.Container.Resolve<IAccountManagerService>().GeneratePairingCode());
            object unexpected;
            Assert.False(_events.TryTake(out unexpected, TimeSpan.FromSeconds(1)));
        }
    }
}
