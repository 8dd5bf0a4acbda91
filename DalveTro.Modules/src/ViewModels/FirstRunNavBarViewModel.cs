/*
 * Builds a two-tab strip for the first-run navigation bar, where choosing a tab swaps what the
 * content region shows. The constructor creates both commands and wraps each in a Link inside a
 * ListCollectionView. It then subscribes to CurrentChanged, so selecting a tab runs
 * TabsOnCurrentChanged, which executes that Link's command. Each command handler does nothing if
 * its view is already in the content region. Otherwise it clears the region and shows its own
 * view. DynamicViewService is injected as a property after construction, so the commands rely on
 * it being set before they run.
 */
using Microsoft.Practices.Prism.Commands;
using Unity;
using DalveTro.Modules.Services;
using DalveTro.Modules.Views;
using DalveTro.Resources.Properties;
using System;
using System.Collections.Generic;
using System.Windows.Data;
using System.Windows.Input;
using DalveTro.Common.Config;

namespace DalveTro.Modules.ViewModels {
    public class FirstRunNavBarViewModel {
        [Dependency]
        public IDynamicViewService DynamicViewService { get; set; }

        public DelegateCommand GoToAboutCommand { get; private set; }
        public DelegateCommand GoToStartCommand { get; private set; }
        public ListCollectionView Tabs { get; private set; }

        public FirstRunNavBarViewModel() {
            GoToStartCommand = new DelegateCommand(GoToStart_OnExecuted);
            GoToAboutCommand = new DelegateCommand(GoToAbout_OnExecuted);

            Tabs = new ListCollectionView(new List<Link>
            {
                new Link{ DisplayName = Resources.Properties.Resources.Start, Command = GoToStartCommand },
                new Link{ DisplayName = Resources.Properties.Resources.About, Command = GoToAboutCommand },
            });
            Tabs.CurrentChanged += TabsOnCurrentChanged;
        }

        /// <summary>
        /// CurrentItem can be null when no tab is current, and the as-cast plus null check skip
        /// execution in that case.
        /// </summary>
        void TabsOnCurrentChanged(object sender, EventArgs eventArgs) {
            var item = Tabs.CurrentItem as Link;
            if (item != null) {
                item.Command.Execute(null);
            }
        }

        void GoToAbout_OnExecuted() {
            // Returning early means reselecting the About tab leaves the existing view in place
            // instead of removing and re-adding it.
            if (DynamicViewService.ViewExists(RegionNames.ContentRegion, ViewNames.AboutView)) return;
            DynamicViewService.RemoveAllViewsFromRegion(RegionNames.ContentRegion);
            DynamicViewService.ShowViewInRegion(RegionNames.ContentRegion, ViewNames.AboutView, typeof(AboutView));
        }

        void GoToStart_OnExecuted() {
            if (DynamicViewService.ViewExists(RegionNames.ContentRegion, ViewNames.GetStartedView)) return;
            DynamicViewService.RemoveAllViewsFromRegion(RegionNames.ContentRegion);
            DynamicViewService.ShowViewInRegion(RegionNames.ContentRegion, ViewNames.GetStartedView, typeof(GetStartedView));
        }

        /// <summary>
        /// Pairs a tab label with the command its selection triggers.
        /// </summary>
        public class Link {
            public string DisplayName { get; set; }
            public ICommand Command { get; set; }
        }
    }
}
