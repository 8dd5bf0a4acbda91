/*
 * Drives the navigation bar of the clipboard feed. It builds the view filters, of which one is
 * current at a time, and the source filters, which all apply together. It installs a predicate on
 * the tile feed collection resolved from the container, and refreshes that collection whenever a
 * filter changes. Commands bound by the view send feedback mail, open settings tabs, clear history
 * and reset filters, and several of them log a user action. The injected service properties are
 * used only by event and command handlers, never by the constructor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Data;
using System.Windows.Threading;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.Regions;
using Unity;
using DalveTro.Common.Events;
using DalveTro.Common.Services;
using DalveTro.Common.Types;
using DalveTro.Common.Types.ClipboardTypes;
using DalveTro.Common.Types.Instrumentation;
using DalveTro.Common.Util;
using DalveTro.Modules.Models;
using DalveTro.Modules.Services;
using DalveTro.Modules.ViewModels.Filters;
using DalveTro.Modules.Views;
using DalveTro.Modules.Views.Settings;
using CommonResources = DalveTro.Common.Properties.Resources;
using DalveTro.Common.Config;

namespace DalveTro.Modules.ViewModels
{
	using Resources = DalveTro.Resources.Properties.Resources;
	public class NavBarViewModel : BindableBase
	{
		/// <summary>
		/// Action name format for logged filter choices; the placeholder takes the time value,
		/// "App", "Device" or a translated view filter name.
		/// </summary>
		private const string SetFilter = "Passive.SetFilter_{0}";
		private const string ClearFilter = "Passive.ClearFilter";

		private readonly ICollectionView _tileFeedCollection;
		private readonly IRegionManager _regionManager;
		private readonly IUnityContainer _unityContainer;

		/// <summary>
		/// Maps each view filter's display text to the fixed name logged for it; every view filter
		/// needs an entry, because ViewFiltersOnCurrentChanged looks it up with the indexer.
		/// </summary>
		private readonly Dictionary<string, string> _instrumentationTranslation;

		/// <summary>
		/// Filled by Unity property injection after the constructor runs, so it is still null
		/// inside the constructor.
		/// </summary>
		[Dependency]
		public IDynamicViewService DynamicViewService { get; set; }

		[Dependency]
		public IInstrumentationService InstrumentationService { get; set; }

		public DelegateCommand SendSmileCommand { get; private set; }
		public DelegateCommand SendFrownCommand { get; private set; }
		public DelegateCommand ShareCommand { get; private set; }
		public DelegateCommand DeleteHistoryCommand { get; private set; }

		public DelegateCommand GoToSettingsCommand { get; private set; }
		public DelegateCommand GoToAboutCommand { get; private set; }
		public DelegateCommand GoToPairingCommand { get; private set; }

		/// <summary>
		/// Receives the new value together with the source filter it belongs to.
		/// </summary>
		public DelegateCommand<SourceFilterUpdate> SourceFilterChanged { get; private set; }

		public DelegateCommand ClearFilterCommand { get; private set; }

		public DelegateCommand<IDataItemFilter> SubfilterExpandedCommand { get; private set; }

		/// <summary>
		/// Only the current item matters here: it is the single active content-type filter.
		/// </summary>
		public ListCollectionView ViewFilters { get; set; }
		/// <summary>
		/// All of these apply at once; an item must pass every one of them.
		/// </summary>
		public ListCollectionView SourceFilters { get; set; }

		private bool _filtered;
		/// <summary>
		/// True while any source filter differs from its default; recomputed by UpdateUI rather
		/// than tracked per filter.
		/// </summary>
		public bool AreSourceFiltersActive
		{
			get { return _filtered; }
			set
			{
				_filtered = value;
				OnPropertyChanged("AreSourceFiltersActive");
			}
		}
		public class SourceFilterUpdate
		{
			public string NewValue { get; set; }
			public IDataItemFilter Filter { get; set; }
		}

		public class FilterData
		{
			public bool IsSourceFiltered { get; set; }
			public IDataItemFilter Filter { get; set; }
		}

		public NavBarViewModel(IUnityContainer unityContainer, IRegionManager regionManager)
		{
			_unityContainer = unityContainer;
			_regionManager = regionManager;
			// Resolved by name from the container, so this view model filters that registered feed
			// view rather than a copy of its own.
			_tileFeedCollection = _unityContainer.Resolve<ICollectionView>("TileFeedCollection");

			ViewFilters = new ListCollectionView(new List<IDataItemFilter>
			{
				new AllTypesFilter(), 
				new PinnedFilter(), 
				new WebsiteFilter(),
				new ImageFilter(),
				new PhoneFilter(),
				new TextFilter(),
				new AddressFilter(),
			});

			SourceFilters = new ListCollectionView(new List<IDataItemFilter>
			{
				new DeviceFilter(unityContainer),
				new AppFilter(_tileFeedCollection),
				new TimeFilter(),
			});

			// An item is shown only if every source filter accepts it, given that filter's current
			// DisplayName as the value, and the current view filter then accepts it with a null
			// value. With no current view filter, nothing is shown. For example, an item the
			// Pinned filter rejects stays hidden even when every source filter accepts it.
			_tileFeedCollection.Filter = o =>
			{
				var filter = ViewFilters.CurrentItem as IDataItemFilter;
				var item = o as ClipboardDataItem;

				if (SourceFilters.Cast<IDataItemFilter>().Any(
					sourceFilter => !sourceFilter.FilterDataItem(item, sourceFilter.DisplayName)))
				{
					return false;
				}

				return filter != null && filter.FilterDataItem(item, null);
			};
			
			// A new view filter selection re-runs the predicate through this handler; source
			// filter changes arrive through commands instead.
			ViewFilters.CurrentChanged += ViewFiltersOnCurrentChanged;

			DeleteHistoryCommand = new DelegateCommand(DeleteHistory_OnExecuted);

			SendSmileCommand = new DelegateCommand(SendSmile_OnExecuted);
			SendFrownCommand = new DelegateCommand(SendFrown_OnExecuted);
			ShareCommand = new DelegateCommand(Share_OnExecuted);
			
			GoToSettingsCommand = new DelegateCommand(GoToSettings_OnExecuted);
			GoToPairingCommand = new DelegateCommand(GoToPairing_OnExecuted);
			GoToAboutCommand = new DelegateCommand(GoToAbout_OnExecuted);
			SourceFilterChanged = new DelegateCommand<SourceFilterUpdate>(SourceFilterChanged_OnExecuted);
			ClearFilterCommand = new DelegateCommand(ClearFilterCommand_OnExecuted);
			SubfilterExpandedCommand = new DelegateCommand<IDataItemFilter>(SubfilterExpanded_OnExecuted);

			_instrumentationTranslation = new Dictionary<string, string>
			{
				[Resources.All] = "NoFilter",
				[Resources.Pinned] = "Pinned",
				[Resources.Websites] = "URLs",
				[Resources.Addresses] = "Addresses",
				[Resources.Text] = "Text",
				[Resources.Images] = "Images",
				[Resources.Phones] = "Phone",
			};
		}
		
		/// <summary>
		/// Runs the filter's expansion action when it has one; filters without one are ignored.
		/// </summary>
		private async void SubfilterExpanded_OnExecuted(IDataItemFilter dataItemFilter)
		{
			var filterExpanded = dataItemFilter.Expanded;
			if (filterExpanded != null)
			{
				await filterExpanded.Execute();
			}
		}

		private void DeleteHistory_OnExecuted()
		{
			// Works only when the content region's context is a ClipboardDataItemModel; any other
			// context leaves the history untouched.
			var model = _regionManager.Regions[RegionNames.ContentRegion].Context as ClipboardDataItemModel;
			if (model != null)
			{
				model.DeleteHistory();
			}
		}

		private void GoToSettings_OnExecuted()
		{
			GoToSettingsPage(typeof(OptionsSettingsView));
		}

		private void GoToPairing_OnExecuted()
		{
			GoToSettingsPage(typeof(PairDeviceSettingsView));
		}

		private void GoToAbout_OnExecuted()
		{
			GoToSettingsPage(typeof(GeneralSettingsView));
		}

		private static string GetEmailSubjectPrefix(string subject)
		{
			var rng = new Random();
			// The upper bound is exclusive, so ids run from 10000000 to 99999998 and always have
			// eight digits.
			var jobId = rng.Next(10000000, 99999999);
			var subjectPrefix = string.Format("[Desktop_{0}_{1}]", Assembly.GetEntryAssembly().GetName().Version, jobId);
			return string.Format("{0} {1}", subjectPrefix, subject);
		}

		private void SendSmile_OnExecuted()
		{
			MailToHelper.SendPlainMailMessage(Resources.FeedbackLink, GetEmailSubjectPrefix(Resources.SmileEmailSubject), null);
			InstrumentationService.LogAction(new UserActionEventData(UserAction.Smile));
		}

		private void SendFrown_OnExecuted()
		{
			MailToHelper.SendPlainMailMessage(Resources.FeedbackLink, GetEmailSubjectPrefix(Resources.FrownEmailSubject), null);
			InstrumentationService.LogAction(new UserActionEventData(UserAction.Frown));
		}

		private void Share_OnExecuted()
		{
			// Leaves the recipient empty and fills in a fixed subject and body.
			MailToHelper.SendPlainMailMessage(string.Empty, Resources.SharingEmailSubject, Resources.SharingEmailBody);
			InstrumentationService.LogAction(new UserActionEventData(UserAction.ShareMail));
		}

		/// <summary>
		/// Writes the new value into the filter's DisplayName, which the feed predicate passes back
		/// to FilterDataItem, then logs the change and refreshes.
		/// </summary>
		private void SourceFilterChanged_OnExecuted(SourceFilterUpdate update)
		{
			update.Filter.DisplayName = update.NewValue;
			// Time values go into the action name, while app and device values go into the first
			// field under a fixed action name; other filter types are not logged but still
			// refresh.
			if (update.Filter is TimeFilter)
			{
				InstrumentationService.LogAction(new UserActionEventData(
					string.Empty,
					string.Format(SetFilter, update.NewValue),
					string.Empty,
					default(DalveTroContentType),
					false));
			}
			else if (update.Filter is AppFilter)
			{
				InstrumentationService.LogAction(new UserActionEventData(
					update.NewValue,
					string.Format(SetFilter, "App"),
					string.Empty,
					default(DalveTroContentType),
					false));
			}
			else if (update.Filter is DeviceFilter)
			{
				InstrumentationService.LogAction(new UserActionEventData(
					update.NewValue,
					string.Format(SetFilter, "Device"),
					string.Empty,
					default(DalveTroContentType),
					false));
			}
			UpdateUI();
		}

		private void ClearFilterCommand_OnExecuted()
		{
			// Resets every source filter, then logs once and refreshes so the active flag is
			// recomputed.
			foreach (IDataItemFilter filter in SourceFilters)
			{
				filter.ResetToDefault();
			}

			InstrumentationService.LogAction(new UserActionEventData(string.Empty, ClearFilter, string.Empty, default(DalveTroContentType), false));
			UpdateUI();
		}

		/// <summary>
		/// Must run after any source filter change: recomputes AreSourceFiltersActive and
		/// re-applies the predicate to the feed.
		/// </summary>
		private void UpdateUI()
		{
			AreSourceFiltersActive = SourceFilters.Cast<IDataItemFilter>().Any(filter => !filter.IsDefault);
			_tileFeedCollection.Refresh();
		}
		
		private void ViewFiltersOnCurrentChanged(object sender, EventArgs eventArgs)
		{
			// Closes the About and pairing views in the content region so that the filtered feed
			// is visible again.
			if (DynamicViewService.ViewExists(RegionNames.ContentRegion, ViewNames.AboutView))
			{
				DynamicViewService.RemoveViewFromRegion(RegionNames.ContentRegion, ViewNames.AboutView);
			}
			if (DynamicViewService.ViewExists(RegionNames.ContentRegion, ViewNames.PairDesktopView))
			{
				DynamicViewService.RemoveViewFromRegion(RegionNames.ContentRegion, ViewNames.PairDesktopView);
			}
			
			// Logs the fixed name for the new current filter; the current item must be non-null
			// and its DisplayName must be a key of the translation table.
			InstrumentationService.LogAction(new UserActionEventData(
				string.Empty,
				string.Format(SetFilter, _instrumentationTranslation[((IDataItemFilter) ViewFilters.CurrentItem).DisplayName]),
				string.Empty,
				default(DalveTroContentType),
				false));
			_tileFeedCollection.Refresh();
		}

		/// <summary>
		/// Shows the settings host view only if it is not already there and then activates the
		/// requested tab, so repeated calls reuse the host and only switch tabs.
		/// </summary>
		private void GoToSettingsPage(Type settingsPage)
		{
			if (!DynamicViewService.ViewExists(RegionNames.SettingsRegion, ViewNames.SettingsView))
			{
				DynamicViewService.ShowViewInRegion(RegionNames.SettingsRegion, ViewNames.SettingsView, typeof(SettingsView));
			}

			DynamicViewService.ActivateView(RegionNames.SettingsViewTabsRegion, settingsPage);
		}
	}
}
