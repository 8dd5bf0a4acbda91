// Stand-in for Prism 5's PubSubEvents library (event aggregator): only the members DalveTro calls.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Microsoft.Practices.Prism.PubSubEvents
{
    public enum ThreadOption
    {
        PublisherThread,
        UIThread,
        BackgroundThread
    }

    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();
        // Events created here deliver UIThread subscriptions to the context the aggregator was made on.
        private readonly SynchronizationContext _uiContext = SynchronizationContext.Current;

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                EventBase existing;
                if (!_events.TryGetValue(typeof(TEventType), out existing))
                {
                    existing = new TEventType { SynchronizationContext = _uiContext };
                    _events[typeof(TEventType)] = existing;
                }
                return (TEventType)existing;
            }
        }
    }

    public class SubscriptionToken
    {
    }

    public abstract class EventBase
    {
        internal SynchronizationContext SynchronizationContext { get; set; }
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        public SubscriptionToken Subscribe(Action<TPayload> action)
        {
            return Subscribe(action, ThreadOption.PublisherThread, false);
        }

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
        {
            var subscription = new Subscription(action, threadOption, keepSubscriberReferenceAlive);
            lock (_subscriptions)
                _subscriptions.Add(subscription);
            return subscription.Token;
        }

        public void Publish(TPayload payload)
        {
            List<Subscription> subscriptions;
            lock (_subscriptions)
            {
                // Subscribers that were only weakly held and have been collected are dropped.
                _subscriptions.RemoveAll(s => s.GetAction() == null);
                subscriptions = new List<Subscription>(_subscriptions);
            }
            foreach (var subscription in subscriptions)
            {
                var action = subscription.GetAction();
                if (action == null)
                    continue;
                switch (subscription.ThreadOption)
                {
                    case ThreadOption.BackgroundThread:
                        Task.Run(() => action(payload));
                        break;
                    case ThreadOption.UIThread:
                        // Without a captured context, the action runs on the publishing thread
                        // here, whereas Prism already throws InvalidOperationException at
                        // Subscribe when the aggregator was not made on the UI thread.
                        if (SynchronizationContext != null)
                            SynchronizationContext.Post(o => action(payload), null);
                        else
                            action(payload);
                        break;
                    default:
                        action(payload);
                        break;
                }
            }
        }

        private class Subscription
        {
            private readonly Action<TPayload> _strong;
            private readonly WeakReference _target;
            private readonly MethodInfo _method;

            public Subscription(Action<TPayload> action, ThreadOption threadOption, bool keepAlive)
            {
                ThreadOption = threadOption;
                Token = new SubscriptionToken();
                if (keepAlive || action.Target == null)
                {
                    _strong = action;
                }
                else
                {
                    _target = new WeakReference(action.Target);
                    _method = action.Method;
                }
            }

            public ThreadOption ThreadOption { get; private set; }

            public SubscriptionToken Token { get; private set; }

            public Action<TPayload> GetAction()
            {
                if (_strong != null)
                    return _strong;
                var target = _target.Target;
                return target == null ? null : (Action<TPayload>)Delegate.CreateDelegate(typeof(Action<TPayload>), target, _method);
            }
        }
    }
}
