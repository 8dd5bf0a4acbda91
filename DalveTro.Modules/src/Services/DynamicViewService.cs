using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Unity;
using DalveTro.Common.Util;

namespace DalveTro.Modules.Services
{
    /// <summary>
    /// Adds, activates and removes views in regions, including regions owned by nested region
    /// managers.
    /// </summary>
    public class DynamicViewService : IDynamicViewService, IModule
    {
        [Dependency]
        public IUnityContainer UnityContainer { get; set; }

        [Dependency]
        public IRegionManager RegionManager { get; set; }

        public bool ViewExists(string regionName, string viewName)
        {
            var region = RegionManagerForRegion(RegionManager, regionName);
            // GetView returns null when no view has this name, which becomes false.
            var view = region.Regions[regionName].GetView(viewName);

            return view != null;
        }

        /// <summary>
        /// Resolves and shows a view in a given region
        /// </summary>
        /// <param name="regionName"></param>
        /// <param name="viewType"></param>
        public void ShowViewInRegion(string regionName, Type viewType)
        {
            var region = RegionManagerForRegion(RegionManager, regionName);

            //resolve the view from the unity container
            var viewInstance = UnityContainer.Resolve(viewType);

            //stuff view instance in a Func and use RegisterViewWithRegion to tell CAL where to display it
            region.RegisterViewWithRegion(regionName, () => viewInstance);

            //show the view instance in its region
            region.Regions[regionName].Activate(viewInstance);
        }

        /// <summary>
        /// Resolves, names, and shows a view in a given region
        /// </summary>
        /// <param name="regionName"></param>
        /// <param name="viewName"></param>
        /// <param name="viewType"></param>
        public void ShowViewInRegion(string regionName, string viewName, Type viewType)
        {
            var region = RegionManagerForRegion(RegionManager, regionName);

            // Resolve the view from the unity container
            var viewInstance = UnityContainer.Resolve(viewType);

            // Show the view instance in its region
            region.Regions[regionName].Add(viewInstance, viewName);

            region.Regions[regionName].Activate(viewInstance);
        }

        /// <summary>
        /// Removes all views from a given region
        /// </summary>
        /// <param name="regionName"></param>
        public void RemoveAllViewsFromRegion(string regionName)
        {
            var region = RegionManagerForRegion(RegionManager, regionName);
            var regionInstance = region.Regions[regionName];

            // Views is re-read each pass because removing a view changes the collection during
            // enumeration.
            while (regionInstance.Views.Any())
            {
                regionInstance.Remove(regionInstance.Views.First());
            }
        }

        public void RemoveViewFromRegion(string regionName, Type viewType, bool removeAllInstances)
        {
            var region = RegionManagerForRegion(RegionManager, regionName);
            var regionInstance = region.Regions[regionName];

            var viewsToObliterate = new List<object>();

            // Matches on the exact runtime type, so subclasses of viewType are not removed.
            foreach (var view in regionInstance.Views.Where(view => view.GetType() == viewType))
            {
                viewsToObliterate.Add(view);

                if (!removeAllInstances)
                {
                    break;
                }
            }

            // Removal happens after the scan because removing while enumerating Views would change
            // the collection being read.
            foreach (var view in viewsToObliterate)
            {
                regionInstance.Remove(view);
            }
        }

        public void RemoveViewFromRegion(string regionName, string viewName)
        {
            var region = RegionManagerForRegion(RegionManager, regionName);
            var viewToRemove = region.Regions[regionName].GetView(viewName);

            region.Regions[regionName].Remove(viewToRemove);

            // After a removal the first remaining view is activated so the region is not left
            // without an active view.
            if (region.Regions[regionName].Views.Any())
            {
                var items = region.Regions[regionName].Views;
                var view = items.First();
                region.Regions[regionName].Activate(view);
            }
        }

        public void ActivateView(string regionName, Type viewType)
        {
            var region = RegionManagerForRegion(RegionManager, regionName);
            object view = region.Regions[regionName].Views.FirstOrDefault(o => o.GetType() == viewType);

            if (view == null)
            {
                TraceLogger.Write("Attempt to activate view that does not exist in the region: " + regionName);
                return;
            }

            region.Regions[regionName].Activate(view);
        }

        public UserControl GetView(string viewName, string regionName)
        {
            var region = RegionManagerForRegion(RegionManager, regionName);
            var view = region.Regions[regionName].GetView(viewName);

            // A view that exists but is not a UserControl is logged and returned as null.
            if (!(view is UserControl))
            {
                TraceLogger.Write("Attempt to activate view that does not exist in the region: " + regionName);
            }

            return view as UserControl;
        }

        /// <summary>
        /// Register this service instance.
        /// </summary>
        public void Initialize()
        {
            UnityContainer.RegisterInstance<IDynamicViewService>(this);
        }

        /// <summary>
        /// Depth-first search through the scoped region managers; returns null if no manager
        /// contains the region, so callers then throw on access.
        /// </summary>
        private static IRegionManager RegionManagerForRegion(IRegionManager baseRegion, string regionName)
        {
            // If the region isn't local to this regionManager, then search our nested region managers for it
            if (!baseRegion.Regions.ContainsRegionWithName(regionName))
            {
                return baseRegion.Regions
                    .Select(region => RegionManagerForRegion(region.RegionManager, regionName))
                    .FirstOrDefault(regionManager => regionManager != null);
            }

            // Otherwise, return the one we have
            return baseRegion;
        }
    }
}
