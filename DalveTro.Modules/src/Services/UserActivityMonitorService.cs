/*
 * Records the time of the last user activity: Initialize registers the instance and seeds the
 * time, and each LogActivity call moves it to now.
 */
using System;
using Microsoft.Practices.Prism.Modularity;
using Unity;

namespace DalveTro.Modules.Services
{
    public class UserActivityMonitorService : IUserActivityMonitorService, IModule
    {
        [Dependency]
        public IUnityContainer UnityContainer { get; set; }

        public DateTime LastActivityTime { get; private set; }

        /// <summary>
        /// Register this service instance.
        /// </summary>
        public void Initialize()
        {
            UnityContainer.RegisterInstance<IUserActivityMonitorService>(this);

            // Local time is used, so intervals measured against it can shift when the system clock
            // changes.
            LastActivityTime = DateTime.Now;
        }

        public void LogActivity()
        {
            LastActivityTime = DateTime.Now;
        }
    }
}
