// Stand-in for Prism 5's Unity extensions: the bootstrapper that builds the container, the shell and the modules.
using System;
using System.Linq;
using System.Windows;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.Regions;
using Unity;
using Unity.Lifetime;

namespace Microsoft.Practices.Prism.UnityExtensions
{
    public abstract class UnityBootstrapper
    {
        internal static IUnityContainer CurrentContainer { get; private set; }

        public IUnityContainer Container { get; protected set; }

        private IModuleCatalog _moduleCatalog;

        protected DependencyObject Shell { get; set; }

        public void Run()
        {
            _moduleCatalog = CreateModuleCatalog();
            Container = new UnityContainer();
            CurrentContainer = Container;
            Container.RegisterInstance(_moduleCatalog);
            Container.RegisterInstance<IEventAggregator>(new EventAggregator());
            var regionManager = new RegionManager();
            regionManager.SetAsCurrent();
            Container.RegisterInstance<IRegionManager>(regionManager);

            Shell = CreateShell();
            if (Shell != null)
                InitializeShell();
            InitializeModules();
        }

        protected virtual IModuleCatalog CreateModuleCatalog()
        {
            return new ModuleCatalog();
        }

        protected abstract DependencyObject CreateShell();

        protected virtual void InitializeShell()
        {
        }

        /// <summary>Resolves each module of the catalog through the container, in catalog order, and initializes it.</summary>
        protected virtual void InitializeModules()
        {
            foreach (var info in _moduleCatalog.Modules.ToList())
            {
                var type = Type.GetType(info.ModuleType, true);
                var module = (IModule)Container.Resolve(type);
                module.Initialize();
            }
        }

        /// <summary>
        /// Maps fromType to toType unless fromType is registered already. A singleton is registered under its own
        /// type too, so that resolving the class itself gives the same instance as resolving the interface.
        /// </summary>
        protected void RegisterTypeIfMissing(Type fromType, Type toType, bool registerAsSingleton)
        {
            if (Container.IsRegistered(fromType))
                return;
            if (registerAsSingleton)
            {
                Container.RegisterType(toType, new ContainerControlledLifetimeManager());
                Container.RegisterType(fromType, toType);
            }
            else
            {
                Container.RegisterType(fromType, toType);
            }
        }
    }

    public static class UnityContainerHelper
    {
        public static T TryResolve<T>(this IUnityContainer container)
        {
            try
            {
                return container.Resolve<T>();
            }
            catch (ResolutionFailedException)
            {
                return default(T);
            }
        }
    }
}
