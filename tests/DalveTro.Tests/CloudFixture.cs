using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using CloudService;
using DalveTro.Common.Properties;
using Microsoft.Practices.Prism.PubSubEvents;
using Newtonsoft.Json.Linq;
using Unity;
using Xunit;

namespace DalveTro.Tests
{
    /// <summary>
    /// Starts the cloud stand-in on a free port of 127.0.0.1, points the client's settings at it and gives this
    /// device a fresh identity without an account. Services are joined in a container as the program joins them.
    /// </summary>
    public class CloudFixture : IDisposable
    {
        public CloudFixture()
        {
            Server = new CloudServer(FreePort());
            Server.Start();
            Settings.Default["AzureMobileServiceUrl"] = Server.BaseUrl;
            Settings.Default["PushNotificationConnectionString"] = "Endpoint=sb://" + Server.BaseUrl.Substring(7) + ";SharedAccessKeyName=RootManageSharedAccessKey;SharedAccessKey=local";
            Settings.Default.NotificationId = string.Empty;
            Settings.Default.UseDevEndpoint = false;
            Settings.Default.DeviceId = Guid.NewGuid().ToString();
            Settings.Default.DeviceName = "Desk";
            Settings.Default.AuthToken = string.Empty;
            Settings.Default.NotificationTag = string.Empty;

            Container = new UnityContainer();
            Events = new EventAggregator();
            Container.RegisterInstance<IEventAggregator>(Events);
        }

        public CloudServer Server { get; private set; }

        public IUnityContainer Container { get; private set; }

        public EventAggregator Events { get; private set; }

        /// <summary>
        /// Resolves a module and initializes it, as the module catalog does at start.
        /// </summary>
        public T Module<T>() where T : Microsoft.Practices.Prism.Modularity.IModule
        {
            var module = Container.Resolve<T>();
            module.Initialize();
            return module;
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            Server.Dispose();
        }
    }

    /// <summary>
    /// Another device of the account (a phone), talking to the stand-in over plain HTTP.
    /// </summary>
    public class OtherDevice
    {
        private static readonly HttpClient Http = new HttpClient();
        private readonly string _baseUrl;

        public OtherDevice(CloudServer server)
        {
            _baseUrl = server.BaseUrl + "api/";
            DeviceId = Guid.NewGuid().ToString();
        }

        public string DeviceId { get; private set; }

        public string Token { get; private set; }

        public string NotificationTag { get; private set; }

        /// <summary>
        /// Registers with a pairing code, or with a new account's code when none is given.
        /// </summary>
        public async Task<OtherDevice> Register(string code = null)
        {
            code = code ?? (string)(await Send(HttpMethod.Get, "v1/code", null))["Code"];
            var answer = await Send(HttpMethod.Post, "v1/devices", new JObject
            {
                ["ActivationCode"] = code, ["DeviceId"] = DeviceId, ["DeviceName"] = "Phone", ["DeviceType"] = "Android"
            });
            Token = (string)answer["Token"];
            NotificationTag = (string)answer["NotificationTag"];
            return this;
        }

        public async Task<string> PairingCode()
        {
            return (string)(await Send(HttpMethod.Get, "v1/code", null))["Code"];
        }

        public async Task<string> PostClip(string content)
        {
            var answer = await Send(HttpMethod.Post, "v1/clipboards", new JObject { ["Content"] = content, ["Type"] = "Text", ["ContentHash"] = "" });
            return (string)answer["ItemId"];
        }

        public async Task<JObject> Send(HttpMethod method, string route, JObject body)
        {
            var request = new HttpRequestMessage(method, _baseUrl + route);
            if (Token != null)
                request.Headers.TryAddWithoutValidation("Authorization", "Pair " + Token);
            if (body != null)
                request.Content = new StringContent(body.ToString(), Encoding.UTF8, "application/json");
            using (var response = await Http.SendAsync(request))
            {
                response.EnsureSuccessStatusCode();
                var text = await response.Content.ReadAsStringAsync();
                return string.IsNullOrEmpty(text) ? null : JObject.Parse(text);
            }
        }
    }
}
