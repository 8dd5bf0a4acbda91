// The broker of the cloud stand-in: Service Bus topics (an account's NotificationTag) whose subscriptions (a
// device's NotificationId) each get a copy of every message published to the topic.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace CloudService
{
    public class Broker
    {
        private readonly object _lock = new object();
        private readonly Dictionary<string, Dictionary<string, Subscription>> _topics = new Dictionary<string, Dictionary<string, Subscription>>();

        /// <summary>
        /// Copies a message (its properties) to every subscription of the topic; a topic nobody created drops it.
        /// </summary>
        public void Publish(string topic, JObject properties)
        {
            lock (_lock)
            {
                Dictionary<string, Subscription> subscriptions;
                // A message for a topic that was never created is dropped silently in this stub,
                // whereas Service Bus rejects a send to a missing entity with 404.
                if (topic == null || !_topics.TryGetValue(topic, out subscriptions))
                    return;
                foreach (var subscription in subscriptions.Values)
                    subscription.Messages.Enqueue(Tuple.Create(DateTime.UtcNow, (JObject)properties.DeepClone()));
                Monitor.PulseAll(_lock);
            }
        }

        public Reply Handle(string method, string path, string timeout, string body)
        {
            var parts = path.Split('/').Select(Uri.UnescapeDataString).ToArray();
            if (parts.Length < 2 || parts[0] != "topics")
                return Reply.Error(404, "No such route");
            var topic = parts[1];

            lock (_lock)
            {
                Dictionary<string, Subscription> subscriptions;
                var topicExists = _topics.TryGetValue(topic, out subscriptions);
                if (parts.Length == 2)
                {
                    if (method == "GET")
                        return topicExists ? Reply.Ok(new JObject { ["Path"] = topic }) : Reply.Error(404, "No such topic");
                    if (method == "PUT")
                    {
                        // Putting a topic that already exists answers success in this stub,
                        // whereas Service Bus answers 409 Conflict; subscriptions below behave the
                        // same way.
                        if (!topicExists)
                            _topics[topic] = new Dictionary<string, Subscription>();
                        return Reply.Ok();
                    }
                    return Reply.Error(405, "Method not allowed");
                }

                if (parts.Length < 4 || parts[2] != "subscriptions")
                    return Reply.Error(404, "No such route");
                if (!topicExists)
                    return Reply.Error(404, "No such topic");
                var name = parts[3];
                Subscription subscription;
                var subscriptionExists = subscriptions.TryGetValue(name, out subscription);

                if (parts.Length == 4 && method == "GET")
                    return subscriptionExists ? Reply.Ok(new JObject { ["Name"] = name, ["DefaultMessageTimeToLive"] = subscription.TimeToLive.TotalSeconds }) : Reply.Error(404, "No such subscription");
                if (parts.Length == 4 && method == "PUT")
                {
                    if (!subscriptionExists)
                    {
                        var ttl = (double?)JObject.Parse(string.IsNullOrEmpty(body) ? "{}" : body)["DefaultMessageTimeToLive"];
                        subscriptions[name] = new Subscription { TimeToLive = ttl.HasValue ? TimeSpan.FromSeconds(Math.Min(ttl.Value, TimeSpan.MaxValue.TotalSeconds - 1)) : TimeSpan.MaxValue };
                    }
                    return Reply.Ok();
                }
                if (parts.Length == 6 && parts[4] == "messages" && parts[5] == "head" && method == "DELETE")
                {
                    if (!subscriptionExists)
                        return Reply.Error(404, "No such subscription");
                    return Receive(subscription, TimeSpan.FromSeconds(int.Parse(timeout ?? "0")));
                }
                return Reply.Error(404, "No such route");
            }
        }

        /// <summary>
        /// Takes the oldest live message, waiting for one up to the timeout (called under the lock).
        /// </summary>
        private Reply Receive(Subscription subscription, TimeSpan timeout)
        {
            var deadline = DateTime.UtcNow + timeout;
            while (true)
            {
                while (subscription.Messages.Count > 0)
                {
                    var message = subscription.Messages.Dequeue();
                    if (DateTime.UtcNow - message.Item1 <= subscription.TimeToLive)
                        return Reply.Ok(message.Item2);
                }
                var left = deadline - DateTime.UtcNow;
                if (left <= TimeSpan.Zero)
                    return Reply.Ok();
                Monitor.Wait(_lock, left);
            }
        }

        private class Subscription
        {
            public readonly Queue<Tuple<DateTime, JObject>> Messages = new Queue<Tuple<DateTime, JObject>>();

            public TimeSpan TimeToLive;
        }
    }
}
