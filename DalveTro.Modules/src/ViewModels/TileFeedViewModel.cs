/*
 * Drives the tile feed and its details pane over a single collection view of the model's clipboard
 * items. The constructor shares that view through the container and region contexts and starts the
 * first page load in the background when an auth token is saved. It also wires commands for
 * details, stepping, loading history, copying, deleting and settings. Navigation is logged as
 * leave and enter events for the current item. The enter event on first opening details waits for
 * the next current-item change, with _lastAction holding it for a one-shot handler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Data;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.Regions;
using DalveTro.Common.Services;
using DalveTro.Common.Types;
using DalveTro.Common.Types.ClipboardTypes;
using DalveTro.Common.Types.Instrumentation;
using DalveTro.Common.Util;
using DalveTro.Modules.Services;
using DalveTro.Modules.Models;
using Unity;
using Unity.Lifetime;
using DalveTro.Modules.Views;
using DalveTro.Modules.Views.Settings;
using DelegateCommandBase = Microsoft.Practices.Prism.Commands.DelegateCommandBase;
using DalveTro.Common.Config;

namespace DalveTro.Modules.ViewModels
{
    public class TileFeedViewModel : BindableBase
    {
        /// <summary>
        /// Detail-view category sent with every enter and leave log; the constants below are the
        /// strings passed in the other instrumentation calls.
        /// </summary>
        private const string DetailViewInstrumentationCategory = "PageNavigation.DetailView";
        private const string EnterView = "EnterView";
        private const string LeaveView = "LeaveView";
        private const string InfiniteScroll = "InfiniteScroll";
        private const string MaxFeedLimitReached = "MaxFeedLimitReached";

        [Dependency]
        public IDynamicViewService DynamicViewService { get; set; }

		[Dependency]
		public IInstrumentationService InstrumentationService { get; set; }
        
		public DelegateCommand GoToAboutCommand { get; set; } 

        public DelegateCommand OpenDetailsCommand { get; set; }

        public DelegateCommand CloseDetailsCommand { get; set; }

        public DelegateCommand NextCommand { get; set; }

        public DelegateCommand PreviousCommand { get; set; }

        public DelegateCommand LoadMoreHistoryCommand { get; set; }

        public DelegateCommand DeleteItemCommand { get; set; }

        public DelegateCommand CopyCurrentItemCommand { get; set; }
        
        /// <summary>
        /// Static and reassigned by each constructed instance, so all instances see the actions of
        /// the most recently constructed one.
        /// </summary>
        public static Dictionary<DalveTroContentType, List<ActionData>> Actions { get; private set; }

		/// <summary>
		/// Also true at position -1, which the view reports when nothing is current, for example
		/// when the list is empty.
		/// </summary>
		public bool IsAtStart { get { return DalveTroDataItems.CurrentPosition <= 0; } }

		/// <summary>
		/// With 5 items, position 4 gives 4 &gt;= 4 and counts as the end. An empty list gives -1
		/// &gt;= -1, so both flags are true then.
		/// </summary>
		public bool IsAtEnd { get { return DalveTroDataItems.CurrentPosition >= DalveTroDataItems.Count-1; } }

        /// <summary>
        /// Pending action for the one-shot handler; LogNavigation clears it after any log so that
        /// handler does not log twice.
        /// </summary>
        private string _lastAction = string.Empty;

        public NavBarViewModel NavBarViewModel
        {
            // Resolved again on every read from the nav region's view; the result is null when
            // that view's DataContext is not a NavBarViewModel.
            get { return DynamicViewService.GetView(ViewNames.NavBarView, RegionNames.NavRegion).DataContext as NavBarViewModel; }
        }

        public ListCollectionView DalveTroDataItems { get; set; }

        private readonly ActionCommands _commands;
        private readonly ClipboardDataItemModel _model;

		public TileFeedViewModel(IUnityContainer unityContainer, IRegionManager regionManager, ClipboardDataItemModel clipboardDataModel, ActionModel actionModel)
        {
            _model = clipboardDataModel;
            // WPF hands this default view to every binding on the same collection, so the current
            // position and filtering here are shared with those bindings.
            DalveTroDataItems = CollectionViewSource.GetDefaultView(_model.DalveTroDataItems) as ListCollectionView;
            // Registered as a named container-controlled singleton, so code that resolves
            // ICollectionView by that name gets this same view.
            unityContainer.RegisterInstance(typeof(ICollectionView), "TileFeedCollection", DalveTroDataItems, new ContainerControlledLifetimeManager());

            regionManager.Regions[RegionNames.ContentRegion].Context = clipboardDataModel;
            regionManager.Regions[RegionNames.DetailsRegion].Context = this;

            // The first page loads only when an auth token is saved. It runs on a background task,
            // so the constructor does not wait for it.
            if (!string.IsNullOrEmpty(Common.Properties.Settings.Default.AuthToken))
            {
                Task.Factory.StartNew(() => _model.LoadNextPage());
            }

            _commands = actionModel.Commands;
            Actions = actionModel.SharedActions;

            OpenDetailsCommand = new DelegateCommand(OpenDetailsCommand_Executed);
            CloseDetailsCommand = new DelegateCommand(CloseDetailsCommand_Executed);
            NextCommand = new DelegateCommand(NextCommand_Executed);
            PreviousCommand = new DelegateCommand(PreviousCommand_Executed);
            LoadMoreHistoryCommand = new DelegateCommand(LoadMoreHistoryCommand_Executed);
            GoToAboutCommand = new DelegateCommand(GoToAboutCommand_Executed);
            DeleteItemCommand = new DelegateCommand(DeleteItemCommand_Executed);
            CopyCurrentItemCommand = new DelegateCommand(CopyCurrentItemCommand_Executed);

            // IsAtStart and IsAtEnd are computed, so they are re-announced on every current-item
            // change; when the list empties, the details pane is closed.
            DalveTroDataItems.CurrentChanged += (sender, args) =>
                                               {
                                                   OnPropertyChanged("IsAtStart");
                                                   OnPropertyChanged("IsAtEnd");

                                                   if (DalveTroDataItems.IsEmpty)
                                                   {
                                                       CloseDetailsCommand.Execute();
                                                   }
                                               };
        }

        private void CopyCurrentItemCommand_Executed()
        {
            // Without a current item there is nothing to act on. The as cast below still passes
            // null for a current object that is not a ClipboardDataItem.
            if (DalveTroDataItems.CurrentItem == null)
            {
                return;
            }

            _commands.CopyCommand.Execute(new ActionCommandData
            {
                DataItem = DalveTroDataItems.CurrentItem as ClipboardDataItem,
                ActionSource = ActionSource.DetailsView,
            });
        }

        private void DeleteItemCommand_Executed()
        {
            if (DalveTroDataItems.CurrentItem == null)
            {
                return;
            }

            _commands.DeleteCommand.Execute(new ActionCommandData
            {
                DataItem = DalveTroDataItems.CurrentItem as ClipboardDataItem,
                ActionSource = ActionSource.DetailsView,
            });
        }

        private void GoToAboutCommand_Executed()
        {
            // The settings host view is created only once; the general tab is activated on every
            // call, including when settings are already open.
            if (!DynamicViewService.ViewExists(RegionNames.SettingsRegion, ViewNames.SettingsView))
            {
                DynamicViewService.ShowViewInRegion(RegionNames.SettingsRegion, ViewNames.SettingsView, typeof(SettingsView));
            }

            DynamicViewService.ActivateView(RegionNames.SettingsViewTabsRegion, typeof(GeneralSettingsView));
        }
        
        private void LoadMoreHistoryCommand_Executed()
        {
            // The count is taken from the view, which reflects any filter. For example, with a
            // maximum of 500 and 500 items, the limit is logged and no page is requested.
            if (DalveTroDataItems.Count >= Common.Properties.Settings.Default.MaximumFeedItems)
            {
                InstrumentationService.LogAction(new UserActionEventData(string.Empty, MaxFeedLimitReached, string.Empty, DalveTroContentType.Text, false));
                return;
            }

            InstrumentationService.LogAction(new UserActionEventData(string.Empty, InfiniteScroll, string.Empty, DalveTroContentType.Text, false));
            // Each call below the limit starts another background page load without waiting for an
            // earlier one.
            Task.Factory.StartNew(() => _model.LoadNextPage());
        }

        private void LogNavigation(string action)
        {
            // Nothing is logged when no clipboard item is current, and in that case _lastAction is
            // left as it was.
            if (!(DalveTroDataItems.CurrentItem is ClipboardDataItem))
                return;

            var dalveTroItem = DalveTroDataItems.CurrentItem as ClipboardDataItem;

            InstrumentationService.LogAction(
                new UserActionEventData(
                    action,
                    DetailViewInstrumentationCategory,
                    dalveTroItem.ItemId,
                    dalveTroItem.ContentType
                    ));

            // Cleared on every log, which stops the one-shot handler from repeating an enter that
            // navigation already logged.
            _lastAction = string.Empty;
        }

        /// <summary>
        /// One-shot handler: logs the action recorded when details opened against the item that
        /// becomes current, unless navigation already logged it, then unsubscribes itself.
        /// </summary>
        private void CurrentItemChangedNavigationLog(object sender, EventArgs eventArgs)
        {
            if (!string.IsNullOrEmpty(_lastAction))
                LogNavigation(_lastAction);
            this.DalveTroDataItems.CurrentChanged -= CurrentItemChangedNavigationLog;
        }

        private void OpenDetailsCommand_Executed()
        {
            if (!DynamicViewService.ViewExists(RegionNames.DetailsRegion, ViewNames.DetailsView))
            {
                DynamicViewService.ShowViewInRegion(RegionNames.DetailsRegion, ViewNames.DetailsView, typeof(DetailsView));

                // Set only when the view is newly shown, so repeated opens add no second
                // subscription. The handler logs the enter for whichever item becomes current
                // next.
                _lastAction = EnterView;
                this.DalveTroDataItems.CurrentChanged += CurrentItemChangedNavigationLog;
            }
        }

        private void CloseDetailsCommand_Executed()
        {
            if (DynamicViewService.ViewExists(RegionNames.DetailsRegion, ViewNames.DetailsView))
            {
                // Logged before removal, while the current item is still the one being left; this
                // also clears any pending enter action.
                LogNavigation(LeaveView);
                // A pending one-shot enter log goes with the closed view.
                this.DalveTroDataItems.CurrentChanged -= CurrentItemChangedNavigationLog;
                DynamicViewService.RemoveViewFromRegion(RegionNames.DetailsRegion, ViewNames.DetailsView);
            }
        }

        private void NextCommand_Executed()
        {
            if (IsAtEnd)
            {
                return;
            }

            // For example, at position 2 of 5: leave is logged for item 2, then the move raises
            // CurrentChanged, then enter is logged for item 3. A pending one-shot handler fires
            // during the move but finds _lastAction already cleared by the leave log when that log
            // ran, so it only unsubscribes.
            LogNavigation(LeaveView);
            DalveTroDataItems.MoveCurrentToNext();
            LogNavigation(EnterView);
        }

        private void PreviousCommand_Executed()
        {
            if (IsAtStart)
            {
                return;
            }
            
            // Same order as Next, moving backward: leave for the current item, move back, enter
            // for the new one. Nothing happens at position 0 or -1.
            LogNavigation(LeaveView);
            DalveTroDataItems.MoveCurrentToPrevious();
            LogNavigation(EnterView);
        }
    }
}
