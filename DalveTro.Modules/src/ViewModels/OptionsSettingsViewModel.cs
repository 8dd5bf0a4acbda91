/*
 * Backs an options settings page: it keeps the user's list of ignored applications, offers running
 * processes that can be added to it, and logs and saves changes to a fixed set of user settings.
 * The ignored list is loaded lazily on the first read of IgnoredApplications. From then on, every
 * collection change and every item property change writes the whole list back through
 * BlacklistedApplicationsHelper. The add and remove commands only edit that collection, so the
 * writing and the per-item event wiring happen in the handlers. RunningApplications rescans the
 * system on every read, and the toggle command changes its filter and raises a change notification
 * so bindings read it again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using DalveTro.Common.Events;
using DalveTro.Common.Properties;
using DalveTro.Common.Services;
using DalveTro.Common.Types;
using DalveTro.Common.Types.Instrumentation;
using DalveTro.Common.Util;

namespace DalveTro.Modules.ViewModels
{
 public class OptionsSettingsViewModel : BindableBase, ISettingsPage
 {
  private const string BlacklistAddInstrumentation = "Blacklist.Add";
  private const string BlacklistRemoveInstrumentation = "Blacklist.Remove";
  private const string ToggleSettingInstrumentation = "ToggleSetting_";

  /// <summary>
  /// Names of Settings.Default properties whose changes are logged and then saved; changes to any
  /// other setting are ignored by DefaultOnPropertyChanged.
  /// </summary>
  private readonly List<string> _boundSettings = new List<string>
   {
    "CheckForUpdateResult",
    "DontShowMeAgain",
    "EnableBringAppShortcut",
    "EnablePinningShortcut",
    "MinimizeToSystemTray",
   };

  private readonly IInstrumentationService _instrumentationService;
  private ObservableCollection<ApplicationInfo> _blacklistList;
  private bool _processListShowExpanded;

  public DelegateCommand<ApplicationInfo> AddBlacklistedAppCommand { get; private set; }

  public DelegateCommand<ApplicationInfo> RemoveBlacklistedAppCommand { get; private set; }

  public DelegateCommand<bool?> ToggleFullApplicationListCommand { get; private set; }

  public DelegateCommand<string> AddBlacklistedAppPathCommand { get; private set; }

  /// <summary>
  /// Get a the display name of the view.
  /// </summary>
  public string DisplayName { get { return DalveTro.Resources.Properties.Resources.OptionsSettingsTitle; } }

  /// <summary>
  /// True if the process list is showing all applications; false if it is showing a filtered list.
  /// </summary>
  public bool ProcessListShowExpanded
  {
   get { return _processListShowExpanded; }
   set { SetProperty(ref _processListShowExpanded, value); }
  }

  /// <summary>
  /// List of applications that the user does not want DalveTro to monitor.
  /// </summary>
  public ObservableCollection<ApplicationInfo> IgnoredApplications
  {
   // The first read builds the collection and hooks its events; later reads return that same
   // instance, so the handlers are attached only once.
   get
   {
    if (_blacklistList != null)
    {
     return _blacklistList;
    }

    _blacklistList = new ObservableCollection<ApplicationInfo>(BlacklistedApplicationsHelper.GetBlacklistedApplications());

    foreach (var app in _blacklistList)
    {
     app.PropertyChanged += BlacklistedApplication_PropertyChanged;
    }

    _blacklistList.CollectionChanged += BlacklistList_CollectionChanged;

    return _blacklistList;
   }
  }

  /// <summary>
  /// List of available running applications on the system.
  /// </summary>
  public List<ApplicationInfo> RunningApplications
  {
   get
   {
    // A new scan runs on every read, so callers get a fresh list rather than a cached one.
    return Process.GetProcesses()
     .Where(
      process =>
      {
       try
       {
        // ReSharper disable ConditionIsAlwaysTrueOrFalse
        if (ProcessListShowExpanded)
        {
         // In expanded mode a process is kept only if its handle and main module can be read;
         // otherwise only processes with a main window are kept.
         return process.Handle != IntPtr.Zero && process.MainModule != null;
        }
        // ReSharper restore ConditionIsAlwaysTrueOrFalse

        return process.MainWindowHandle != IntPtr.Zero;
       }
       catch (Win32Exception)
       {
        // Access denied - proceed.
       }
       catch (InvalidOperationException)
       {
       }

       // Processes that throw here, for example when access is denied or the process has exited,
       // are left out instead of stopping the scan.
       return false;
      })

     .Select(process => new ApplicationInfo(process))

     .Where(appInfo => !string.IsNullOrEmpty(appInfo.Path) && !appInfo.IsBlacklisted)

     .GroupBy(app => app.Path)

     .Select(appGroup => appGroup.First())

     .OrderBy(app => app)

     .ToList();
   }
  }

  public OptionsSettingsViewModel(IInstrumentationService instrumentationService)
  {
   _instrumentationService = instrumentationService;
   // Subscribes to the shared settings object so the toggles listed in _boundSettings are logged
   // and saved while this instance is subscribed.
   Settings.Default.PropertyChanged += DefaultOnPropertyChanged;

   AddBlacklistedAppCommand = new DelegateCommand<ApplicationInfo>(AddBlacklistedAppCommand_OnExecuted);
   AddBlacklistedAppPathCommand = new DelegateCommand<string>(AddBlacklistedAppPathCommand_OnExecuted);
   RemoveBlacklistedAppCommand = new DelegateCommand<ApplicationInfo>(RemoveBlacklistedAppCommand_OnExecuted);
   ToggleFullApplicationListCommand = new DelegateCommand<bool?>(ToggleFullApplicationListCommand_OnExecuted);
  }

  ~OptionsSettingsViewModel()
  {
   Settings.Default.PropertyChanged -= DefaultOnPropertyChanged;
  }

  /// <summary>
  /// Keeps item subscriptions in step with the collection, so edits to removed items no longer
  /// cause writes. Then it writes a snapshot of the full list.
  /// </summary>
  private void BlacklistList_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
  {
   if (e.NewItems != null)
   {
    foreach (var app in e.NewItems)
    {
     ((ApplicationInfo)app).PropertyChanged += BlacklistedApplication_PropertyChanged;
    }
   }

   if (e.OldItems != null)
   {
    foreach (var app in e.OldItems)
    {
     ((ApplicationInfo)app).PropertyChanged -= BlacklistedApplication_PropertyChanged;
    }
   }

   BlacklistedApplicationsHelper.SetBlacklistedApplications(_blacklistList.ToList());
  }

  /// <summary>
  /// Any property change on any listed item, such as IsBlacklisted flipping, rewrites the whole
  /// list.
  /// </summary>
  private void BlacklistedApplication_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
  {
   BlacklistedApplicationsHelper.SetBlacklistedApplications(_blacklistList.ToList());
  }

  private void AddBlacklistedAppPathCommand_OnExecuted(string appPath)
  {
   // Null or empty paths are ignored without logging.
   if (string.IsNullOrEmpty(appPath))
   {
    return;
   }

   // The display name is the file part of the path, so "C:\Tools\app.exe" gives "app.exe".
   var newIgnoredApplication = new ApplicationInfo
   {
    DisplayName = Path.GetFileName(appPath),
    IsBlacklisted = true,
    Path = appPath
   };

   // The action is logged before the duplicate check, so it is logged even when the path is
   // already listed.
   _instrumentationService.LogAction(new UserActionEventData(newIgnoredApplication.DisplayName, BlacklistAddInstrumentation, string.Empty, DalveTroContentType.Unknown, false));

   // Check if this app path already exists
   var matchingBlacklistItems = IgnoredApplications.Where(app => new ApplicationInfo.ApplicationInfoPathComparer().Equals(app, newIgnoredApplication)).ToList();

   // An existing entry with the same path is marked blacklisted again rather than listed twice.
   if (matchingBlacklistItems.Any())
   {
    foreach (var blacklistItem in matchingBlacklistItems)
    {
     blacklistItem.IsBlacklisted = true;
    }
   }
   else
   {
    _blacklistList.Add(newIgnoredApplication);
   }
  }

  private void AddBlacklistedAppCommand_OnExecuted(ApplicationInfo appInfo)
  {
   // Check if this app already exists
   var matchingBlacklistItems = IgnoredApplications.Where(app => new ApplicationInfo.ApplicationInfoPathComparer().Equals(app, appInfo)).ToList();

   // A duplicate returns quietly, without logging or changing the existing entry.
   if (matchingBlacklistItems.Count != 0)
   {
    return;
   }

   _instrumentationService.LogAction(new UserActionEventData(appInfo.DisplayName, BlacklistAddInstrumentation, string.Empty, DalveTroContentType.Unknown, false));

   // The flag is set before Add, so the snapshot written by the CollectionChanged handler already
   // shows the app as blacklisted.
   appInfo.IsBlacklisted = true;
   _blacklistList.Add(appInfo);
  }

  private void ToggleFullApplicationListCommand_OnExecuted(bool? showAllApplications)
  {
   // A null check state counts as false, which selects the filtered list.
   ProcessListShowExpanded = showAllApplications ?? false;
   RefreshRunningApplications();
  }

  private void RemoveBlacklistedAppCommand_OnExecuted(ApplicationInfo appInfo)
  {
   _instrumentationService.LogAction(new UserActionEventData(appInfo.DisplayName, BlacklistRemoveInstrumentation, string.Empty, DalveTroContentType.Unknown, false));

   // If appInfo is not in the list, Remove changes nothing and no write happens, but the removal
   // has still been logged.
   _blacklistList.Remove(appInfo);
  }

  public void RefreshRunningApplications()
  {
   // Makes bindings read RunningApplications again, which triggers a new process scan.
   OnPropertyChanged("RunningApplications");
  }

  private void DefaultOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
  {
   if (_boundSettings.Contains(propertyChangedEventArgs.PropertyName))
   {
    // The logged value is the setting's current value as text. The action name joins the prefix
    // and the setting name, for example "ToggleSetting_MinimizeToSystemTray".
    _instrumentationService.LogAction(new UserActionEventData(Settings.Default[propertyChangedEventArgs.PropertyName].ToString(),
      ToggleSettingInstrumentation + propertyChangedEventArgs.PropertyName, string.Empty, DalveTroContentType.Unknown, false));
    Settings.Default.Save();
   }
  }
 }
}
