// Stand-in for the Azure Service Bus client. It talks HTTP to the broker of the cloud stand-in at the host and
// port that the connection string's Endpoint names (sb://host:port/ is read as http://host:port/):
//   GET|PUT  broker/topics/{topic}                         topic exists (200/404) / create
//   GET|PUT  broker/topics/{topic}/subscriptions/{name}    subscription exists (200, with its TTL in seconds; 404) / create
//   DELETE   broker/topics/{topic}/subscriptions/{name}/messages/head?timeout=S
//            takes the oldest message (200, its properties as a JSON object) or none (204) within S seconds.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Microsoft.ServiceBus
{
    using Microsoft.ServiceBus.Messaging;

    public class NamespaceManager
    {
        private readonly BrokerConnection _broker;

        private NamespaceManager(BrokerConnection broker)
        {
            _broker = broker;
        }

        public static NamespaceManager CreateFromConnectionString(string connectionString)
        {
            return new NamespaceManager(new BrokerConnection(connectionString));
        }

        public Task<bool> TopicExistsAsync(string path)
        {
            return _broker.ExistsAsync(BrokerConnection.TopicPath(path));
        }

        public Task CreateTopicAsync(string path)
        {
            return _broker.PutAsync(BrokerConnection.TopicPath(path), null);
        }

        public Task<bool> SubscriptionExistsAsync(string topicPath, string name)
        {
            return _broker.ExistsAsync(BrokerConnection.SubscriptionPath(topicPath, name));
        }

        public Task CreateSubscriptionAsync(SubscriptionDescription description)
        {
            var body = JsonConvert.SerializeObject(new { DefaultMessageTimeToLive = description.DefaultMessageTimeToLive.TotalSeconds });
            return _broker.PutAsync(BrokerConnection.SubscriptionPath(description.TopicPath, description.Name), body);
        }
    }

    internal class BrokerConnection
    {
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(100) };
        private readonly Uri _baseUri;

        public BrokerConnection(string connectionString)
        {
            // Only Endpoint is read. The key parts are ignored here, while the real client signs
            // its requests with them.
            var endpoint = connectionString.Split(';')
                .Select(part => part.Split(new[] { '=' }, 2))
                .Where(pair => pair.Length == 2 && pair[0].Trim().Equals("Endpoint", StringComparison.OrdinalIgnoreCase))
                .Select(pair => pair[1].Trim())
                .FirstOrDefault();
            if (endpoint == null)
                throw new ArgumentException("The connection string names no Endpoint.", "connectionString");
            var builder = new UriBuilder(endpoint) { Scheme = Uri.UriSchemeHttp };
            _baseUri = new Uri(builder.Uri, "broker/");
        }

        public static string TopicPath(string topic)
        {
            return "topics/" + Uri.EscapeDataString(topic);
        }

        public static string SubscriptionPath(string topic, string name)
        {
            return TopicPath(topic) + "/subscriptions/" + Uri.EscapeDataString(name);
        }

        public async Task<bool> ExistsAsync(string path)
        {
            using (var response = await SendAsync(HttpMethod.Get, path, null).ConfigureAwait(false))
            {
                if (response.StatusCode == HttpStatusCode.NotFound)
                    return false;
                EnsureSuccess(response);
                return true;
            }
        }

        public async Task PutAsync(string path, string body)
        {
            using (var response = await SendAsync(HttpMethod.Put, path, body).ConfigureAwait(false))
                EnsureSuccess(response);
        }

        /// <summary>Takes the oldest message of a subscription, or null when none came within the timeout.</summary>
        public async Task<BrokeredMessage> ReceiveAsync(string topic, string name, TimeSpan timeout)
        {
            var path = SubscriptionPath(topic, name) + "/messages/head?timeout=" + (int)timeout.TotalSeconds;
            using (var response = await SendAsync(HttpMethod.Delete, path, null).ConfigureAwait(false))
            {
                if (response.StatusCode == HttpStatusCode.NoContent)
                    return null;
                EnsureSuccess(response);
                var properties = JsonConvert.DeserializeObject<Dictionary<string, object>>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                var message = new BrokeredMessage();
                foreach (var property in properties)
                    message.Properties[property.Key] = property.Value;
                return message;
            }
        }

        private async Task<HttpResponseMessage> SendAsync(HttpMethod method, string path, string body)
        {
            var request = new HttpRequestMessage(method, new Uri(_baseUri, path));
            if (body != null)
                request.Content = new StringContent(body, Encoding.UTF8, "application/json");
            try
            {
                return await Client.SendAsync(request).ConfigureAwait(false);
            }
            catch (HttpRequestException e)
            {
                throw new MessagingException("The broker could not be reached: " + e.Message, e);
            }
            catch (TaskCanceledException e)
            {
                throw new TimeoutException("The broker did not answer in time.", e);
            }
        }

        private static void EnsureSuccess(HttpResponseMessage response)
        {
            if (!response.IsSuccessStatusCode)
                throw new MessagingException("The broker answered " + (int)response.StatusCode + " " + response.ReasonPhrase);
        }
    }
}

namespace Microsoft.ServiceBus.Messaging
{
    public class SubscriptionDescription
    {
        public SubscriptionDescription(string topicPath, string subscriptionName)
        {
            TopicPath = topicPath;
            Name = subscriptionName;
            DefaultMessageTimeToLive = TimeSpan.MaxValue;
        }

        public string TopicPath { get; private set; }

        public string Name { get; private set; }

        public TimeSpan DefaultMessageTimeToLive { get; set; }
    }

    public class BrokeredMessage
    {
        public BrokeredMessage()
        {
            Properties = new Dictionary<string, object>();
        }

        public IDictionary<string, object> Properties { get; private set; }
    }

    public class OnMessageOptions
    {
        public bool AutoComplete { get; set; }

        public event EventHandler<ExceptionReceivedEventArgs> ExceptionReceived;

        internal void RaiseExceptionReceived(Exception exception, string action)
        {
            var handler = ExceptionReceived;
            if (handler != null)
                handler(this, new ExceptionReceivedEventArgs(exception, action));
        }
    }

    public class ExceptionReceivedEventArgs : EventArgs
    {
        public ExceptionReceivedEventArgs(Exception exception, string action)
        {
            Exception = exception;
            Action = action;
        }

        public Exception Exception { get; private set; }

        public string Action { get; private set; }
    }

    /// <summary>Receives the messages of one subscription and hands each to the callback, on a background loop.</summary>
    public class SubscriptionClient
    {
        private static readonly TimeSpan ReceiveTimeout = TimeSpan.FromSeconds(30);
        private readonly BrokerConnection _broker;
        private readonly CancellationTokenSource _closed = new CancellationTokenSource();

        private readonly string _topicPath;
        private readonly string _name;

        private SubscriptionClient(BrokerConnection broker, string topicPath, string name)
        {
            _broker = broker;
            _topicPath = topicPath;
            _name = name;
        }

        public static SubscriptionClient CreateFromConnectionString(string connectionString, string topicPath, string name)
        {
            return new SubscriptionClient(new BrokerConnection(connectionString), topicPath, name);
        }

        public void OnMessage(Action<BrokeredMessage> callback, OnMessageOptions options)
        {
            // AutoComplete is never read, and each message leaves the subscription as it is taken.
            // So a callback that throws loses its message here, where the real client would
            // abandon it for delivery again.
            Task.Run(async () =>
            {
                while (!_closed.IsCancellationRequested)
                {
                    BrokeredMessage message;
                    try
                    {
                        message = await _broker.ReceiveAsync(_topicPath, _name, ReceiveTimeout).ConfigureAwait(false);
                    }
                    catch (Exception e)
                    {
                        if (_closed.IsCancellationRequested)
                            return;
                        options.RaiseExceptionReceived(e, "Receive");
                        await Task.Delay(TimeSpan.FromSeconds(1)).ConfigureAwait(false);
                        continue;
                    }
                    if (message == null || _closed.IsCancellationRequested)
                        continue;
                    try
                    {
                        callback(message);
                    }
                    catch (Exception e)
                    {
                        options.RaiseExceptionReceived(e, "Complete");
                    }
                }
            });
        }

        public void Close()
        {
            // Only flags the loop here. A receive already waiting runs on for up to 30 seconds and
            // its message is then dropped, while the real Close ends the pending receive.
            _closed.Cancel();
        }
    }

    public class MessagingException : Exception
    {
        public MessagingException(string message)
            : base(message)
        {
        }

        public MessagingException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    public class QuotaExceededException : MessagingException
    {
        public QuotaExceededException(string message)
            : base(message)
        {
        }
    }
}
