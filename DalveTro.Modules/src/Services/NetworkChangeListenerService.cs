/*
 * Tracks network availability: Initialize registers the instance, seeds IsConnected from the
 * current state and then subscribes to the framework's availability change event, whose handler
 * updates IsConnected and republishes the new value on the event aggregator.
 */
using System.Net.NetworkInformation;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.PubSubEvents;
using Unity;
using DalveTro.Common.Events.Network;

namespace DalveTro.Modules.Services
{
    public class NetworkChangeListenerService : INetworkChangeListenerService, IModule
    {
        [Dependency]
        public IUnityContainer UnityContainer { get; set; }

        [Dependency]
        public IEventAggregator EventAggregator { get; set; }

        public bool IsConnected { get; private set; }

        /// <summary>
        /// Register this service instance.
        ///
        /// Register to .NET's NetworkChange.NetworkAvailabilityChanged event.
        /// </summary>
        public void Initialize()
        {
            UnityContainer.RegisterInstance<INetworkChangeListenerService>(this);

            // Seeded before subscribing so IsConnected holds a real value even if no change ever
            // arrives.
            IsConnected = NetworkInterface.GetIsNetworkAvailable();

            NetworkChange.NetworkAvailabilityChanged += NetworkChangeOnNetworkAvailabilityChanged;
        }

        private void NetworkChangeOnNetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs networkAvailabilityEventArgs)
        {
            IsConnected = networkAvailabilityEventArgs.IsAvailable;

            // Publishes on the thread that raised the framework event, so subscribers run there
            // unless they ask for another thread.
            EventAggregator.GetEvent<NetworkAvailabilityChangedEvent>().Publish(IsConnected);
        }
    }
}
