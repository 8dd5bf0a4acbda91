/*
 * Keeps an observable list of clipboard items, ordered newest first. The list is fed by local
 * clipboard captures, cloud notifications and paged downloads, and pin, unpin, delete and copy
 * actions are passed on to the cloud. The EventAggregator setter subscribes every handler on Prism
 * background threads, and list changes are made under _threadLocker, the lock WPF is also given
 * for the collection. InsertDataItemByTime is the shared way in: it filters items, drops
 * duplicates of their time neighbours, places the item by timestamp and trims the list.
 * UpdateCurrentClipboardItem keeps at most one item flagged as the current clipboard content.
 */
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using DalveTro.Common;
using DalveTro.Common.Azure;
using DalveTro.Common.Events;
using DalveTro.Common.Events.Account;
using DalveTro.Common.Events.Clipboard;
using DalveTro.Common.Events.Network;
using DalveTro.Common.Events.Notifications;
using DalveTro.Common.Events.UI;
using DalveTro.Common.Properties;
using DalveTro.Common.Services;
using DalveTro.Common.Types;
using DalveTro.Common.Types.Instrumentation;
using DalveTro.Common.Types.ClipboardTypes;
using DalveTro.Resources.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using Unity;

namespace DalveTro.Modules.Models
{
  using Resources = DalveTro.Resources.Properties.Resources;

  /// <summary>
  /// Bindable Model that wraps a collection of local and/or shared ClipboardDataItems
  /// </summary>
  public class ClipboardDataItemModel : BindableBase
  {
    /// <summary>
    /// Every handler below runs on a background thread, so each change to DalveTroDataItems is meant
    /// to hold this lock, the same one handed to WPF for collection synchronization.
    /// </summary>
    private static readonly object _threadLocker = new object();

    /// <summary>
    /// Paging cursor for LoadNextPage. It is moved to the timestamp of the last item of each
    /// non-empty page, and it is ignored on a first load, which starts from UtcNow.
    /// </summary>
    private DateTime _lastHistoryLoadTime = DateTime.UtcNow;
    private IEventAggregator _eventAggregator;
    /// <summary>
    /// The one item whose IsCurrentClipboardItem flag is set. Handlers compare it by reference with
    /// the item they are replacing, so the flag can be carried over to the replacement.
    /// </summary>
    private ClipboardDataItem _currentClipboardDataItem;

    /// <summary>
    /// Azure Library dependency
    /// </summary>
    [Dependency]
    public IAzureDownloadService DownloadService { get; set; }

    /// <summary>
    /// Instrumentation Service
    /// </summary>
    [Dependency]
    public IInstrumentationService InstrumentationService { get; set; }

    /// <summary>
    /// Device manager service
    /// </summary>
    [Dependency]
    public IDeviceManagerService DeviceManagerService { get; set; }

    /// <summary>
    /// Used here only to clone an item before sending it back to the clipboard.
    /// </summary>
    [Dependency]
    public IClipboardDataItemFactory DataItemFactory { get; set; }

    /// <summary>
    /// Gets or sets the event aggregator that is used throughout the entire app domain (publish-subscribe mehthod)
    /// </summary>
    [Dependency]
    public IEventAggregator EventAggregator
    {
      // The final true keeps the subscriptions strongly referenced, so the model stays subscribed
      // for the life of the aggregator. With BackgroundThread, every handler runs off the UI
      // thread, which is why list changes take _threadLocker.
      set
      {
        _eventAggregator = value;
        _eventAggregator.GetEvent<SystemClipboardDataChangedRecognizedEvent>().Subscribe(OnLocalClipboardDataAvailableEvent, ThreadOption.BackgroundThread, true);
        _eventAggregator.GetEvent<SystemClipboardDataChangedUnrecognizedEvent>().Subscribe(OnLocalClipboardDataUnrecognizedEvent, ThreadOption.BackgroundThread, true);
        _eventAggregator.GetEvent<NewClipboardItemNotificationEvent>().Subscribe(OnNewClipboardItemNotificationEvent, ThreadOption.BackgroundThread, true);
        _eventAggregator.GetEvent<UpdateClipboardItemNotificationEvent>().Subscribe(OnUpdateClipboardItemNotificationEvent, ThreadOption.BackgroundThread, true);
        _eventAggregator.GetEvent<RemoveClipboardItemNotificationEvent>().Subscribe(OnRemoveClipboardItemNotificationEvent, ThreadOption.BackgroundThread, true);
        _eventAggregator.GetEvent<ClearClipboardHistoryNotificationEvent>().Subscribe(OnClearClipboardHistoryNotificationEvent, ThreadOption.BackgroundThread, true);
        _eventAggregator.GetEvent<NewPinItemNotificationEvent>().Subscribe(OnNewPinItemNotificationEvent, ThreadOption.BackgroundThread, true);
        _eventAggregator.GetEvent<RemovePinItemNotificationEvent>().Subscribe(OnRemovePinItemNotificationEvent, ThreadOption.BackgroundThread, true);
        _eventAggregator.GetEvent<ClipboardPasteDetectedEvent>().Subscribe(OnDataItemPasteDetected, ThreadOption.BackgroundThread, true);
        _eventAggregator.GetEvent<DeviceNamesAvailableEvent>().Subscribe(OnDeviceNamesAvailableEvent, ThreadOption.BackgroundThread, true);
        _eventAggregator.GetEvent<LocalDeviceRenamedEvent>().Subscribe(OnLocalDeviceRenamedEvent, ThreadOption.BackgroundThread, true);
        _eventAggregator.GetEvent<ClipboardDataItemReclassifiedEvent>().Subscribe(OnClipboardDataItemReclassifiedEvent, ThreadOption.BackgroundThread, true);
        _eventAggregator.GetEvent<ClipboardDataItemDeletedEvent>().Subscribe(OnClipboardDataItemDeletedEvent, ThreadOption.BackgroundThread, true);
        _eventAggregator.GetEvent<ClipboardDataItemPinnedEvent>().Subscribe(OnClipboardDataItemPinnedEvent, ThreadOption.BackgroundThread, true);
        _eventAggregator.GetEvent<ClipboardDataItemUnpinnedEvent>().Subscribe(OnClipboardDataItemUnpinnedEvent, ThreadOption.BackgroundThread, true);
        _eventAggregator.GetEvent<ClipboardDataItemCopiedEvent>().Subscribe(OnClipboardDataItemCopiedEvent, ThreadOption.BackgroundThread, true);
        _eventAggregator.GetEvent<AccountRemovedEvent>().Subscribe(OnAccountRemovedEvent, ThreadOption.BackgroundThread, true);
        _eventAggregator.GetEvent<NetworkAvailabilityChangedEvent>().Subscribe(OnNetworkAvailabilityChanged, ThreadOption.BackgroundThread, true);
      }
    }

    /// <summary>
    /// Observable list of Local and shared DalveTroDataItems
    /// </summary>
    public ObservableCollection<ClipboardDataItem> DalveTroDataItems { get; private set; }

    /// <summary>
    /// Constructs ClipboardDataItemModel
    /// </summary>
    public ClipboardDataItemModel()
    {
      DalveTroDataItems = new ObservableCollection<ClipboardDataItem>();
      // Lets WPF bindings read DalveTroDataItems under _threadLocker while background handlers
      // change it under the same lock.
      BindingOperations.EnableCollectionSynchronization(DalveTroDataItems, _threadLocker);
    }

    #region Public methods

    /// <summary>
    /// Load the next page of clipboard items
    /// </summary>
    public async Task LoadNextPage()
    {
      // An empty list counts as a first load. After a network reconnect or account removal clears
      // the list, the next call fetches pins again and republishes the loaded event.
      var isFirstLoad = DalveTroDataItems.Count == 0;
      Action<ClipboardDataItem> addToModelAction = item => InsertDataItemByTime(item);
      // Pins may also appear in the history page, so a pin is added only when no item with its
      // ItemId is already listed. History items rely on the duplicate checks inside
      // InsertDataItemByTime.
      Action<ClipboardDataItem> addToModelIfMissingAction = item =>
      {
        if (LookupDataItem(item.ItemId) == null)
        {
          InsertDataItemByTime(item);
        }
      };

      // A first load pages back from now. Later loads page back from the last timestamp seen.
      var lastLoadTime = isFirstLoad ? DateTime.UtcNow : _lastHistoryLoadTime;
      var nextItems = await DownloadService.GetItems(lastLoadTime);

      if (nextItems != null && nextItems.Count > 0)
      {
        nextItems.ForEach(addToModelAction);

        // A null or empty page leaves the cursor as it is, so the next call asks for the same
        // point again.
        _lastHistoryLoadTime = nextItems.Last().Timestamp;  // Updates the history load time only if successful
      }

      if (isFirstLoad)
      {
        var nextPins = await DownloadService.GetPins();
        if (nextPins != null)
        {
          nextPins.ForEach(addToModelIfMissingAction);
        }

        // Published only once the first page and the pins are in place.
        _eventAggregator.GetEvent<ClipboardDataItemsLoadedEvent>().Publish(null);
      }
    }

    #endregion

    #region PubSubEvents

    /// <summary>
    /// Asks for confirmation with a modal box. Cancel changes nothing. On OK the local list is
    /// cleared first, then the cloud history is deleted.
    /// </summary>
    public async void DeleteHistory()
    {
      var result = MessageBox.Show(Resources.AreYouSure, Resources.DeleteAllHistory,
          MessageBoxButton.OKCancel,
          MessageBoxImage.Exclamation);

      if (result == MessageBoxResult.OK)
      {
        // Clear the model.  The azure event will clear the rest
        lock (_threadLocker)
        {
          DalveTroDataItems.Clear();
        }
        await DalveTroCloudApp.History.DeleteHistory();
      }
    }

    /// <summary>
    /// Fetches the reclassified item by the id in the response. If it can't be fetched, the
    /// original stays listed. Otherwise the original is removed and its current flag moves to the
    /// new item under the lock. The new item is then placed by time without being sent to the
    /// clipboard, and a toast is shown.
    /// </summary>
    private async void OnClipboardDataItemReclassifiedEvent(ReclassifiedDataItemEventArgs args)
    {
      var newDataItem = await DownloadService.GetItemById(args.ContentResponse.ItemId);
      if (newDataItem == null)
      {
        return;
      }

      lock (_threadLocker)
      {
        DalveTroDataItems.Remove(args.OriginalDataItem);

        if (_currentClipboardDataItem == args.OriginalDataItem)
        {
          UpdateCurrentClipboardItem(newDataItem);
        }
      }

      InsertDataItemByTime(newDataItem);

      ToastNewItem(newDataItem);
    }

    /// <summary>
    /// Only a return of the network acts. Clearing first makes LoadNextPage a first load, so
    /// history is reloaded from now and the pins are merged again.
    /// </summary>
    private async void OnNetworkAvailabilityChanged(bool networkAvailable)
    {
      if (networkAvailable)
      {
        lock (_threadLocker)
        {
          DalveTroDataItems.Clear();
        }
        await LoadNextPage();
      }
    }

    /// <summary>
    /// Shows an incoming-content toast. File drops get no toast. The message depends on whether the
    /// item's DeviceId matches this device's id, ignoring case.
    /// </summary>
    private void ToastNewItem(ClipboardDataItem item)
    {
      if (item.ContentType == DalveTroContentType.FileDrop)
      {
        return;
      }

      var isLocalDevice = Settings.Default.DeviceId.Equals(item.DeviceId, StringComparison.InvariantCultureIgnoreCase);

      _eventAggregator.GetEvent<NotificationEvent>().Publish(
          new NotificationEventData
          {
            ContentId = item.ItemId,
            Message = isLocalDevice ? Resources.AvailableOnPairedDevices : Resources.FromAPairedDevice,
            NotificationType = NotificationType.IncomingContent,
            ShowPinCommand = true,
            Title = string.Format(Resources.Copied, item.GetTypeLabel()),
            ClickAction = () =>
            {
              // Dispatcher.CurrentDispatcher belongs to whichever thread runs the click action, so
              // the publish runs synchronously on that thread.
              Dispatcher.CurrentDispatcher.Invoke(
                () => _eventAggregator.GetEvent<LaunchLastShownWindowEvent>().Publish(this));
            },
            PinAction = () =>
            {
              InstrumentationService.LogAction(
                new UserActionEventData(UserAction.NotificationPinItem, item.ItemId, item.ContentType, ActionSource.CustomAction));

              // Goes through the same pinned event as the UI, so OnClipboardDataItemPinnedEvent
              // updates both the list and the cloud.
              _eventAggregator.GetEvent<ClipboardDataItemPinnedEvent>().Publish(item);
            }
          });
    }

    /// <summary>
    /// The item leaves the local list before the cloud delete is awaited, so the view updates even
    /// if the cloud call fails.
    /// </summary>
    private async void OnClipboardDataItemDeletedEvent(ClipboardDataItem dataItem)
    {
      lock (_threadLocker)
      {
        DalveTroDataItems.Remove(dataItem);
      }

      await DalveTroCloudApp.ClipboardItem.Delete(dataItem.ItemId);
    }

    /// <summary>
    /// The original item is marked current, while a clone is the object sent to the clipboard, with
    /// true passed as the recopy argument.
    /// </summary>
    private void OnClipboardDataItemCopiedEvent(ClipboardDataItem dataItem)
    {
      UpdateCurrentClipboardItem(dataItem);

      // Make a clone of this data item so we can edit the TimestampUTC while still marking it as the current clipboard item
      var recopiedDataItem = DataItemFactory.CreateFromDataItem(dataItem);
      recopiedDataItem.SendToClipboardAndNotify(true);
    }

    /// <summary>
    /// The flag changes before RefreshDataItem so the view sees the new state. The cloud unpin
    /// follows.
    /// </summary>
    private async void OnClipboardDataItemUnpinnedEvent(ClipboardDataItem dataItem)
    {
      dataItem.IsPinned = false;
      RefreshDataItem(dataItem);

      await DalveTroCloudApp.ClipboardItem.Unpin(dataItem.ItemId);
    }

    /// <summary>
    /// Same order as unpin. Because IsPinned is already true, a later pin notification for this
    /// item returns early in OnNewPinItemNotificationEvent and shows no second toast.
    /// </summary>
    private async void OnClipboardDataItemPinnedEvent(ClipboardDataItem dataItem)
    {
      dataItem.IsPinned = true;
      RefreshDataItem(dataItem);

      await DalveTroCloudApp.ClipboardItem.Pin(dataItem.ItemId);
    }

    /// <summary>
    /// Moving an item to its own index raises a Move change without reordering, so bound views
    /// re-evaluate the item, for example after IsPinned changes. An item not in the list gives -1
    /// and nothing happens.
    /// </summary>
    private void RefreshDataItem(ClipboardDataItem dataItem)
    {
      lock (_threadLocker)
      {
        var currentIndex = DalveTroDataItems.IndexOf(dataItem);
        if (currentIndex >= 0 && currentIndex < DalveTroDataItems.Count)
        {
          DalveTroDataItems.Move(currentIndex, currentIndex);
        }
      }
    }

    /// <summary>
    /// A local capture is stamped with this device's name. It is inserted as a new item, so it is
    /// sent to the clipboard if it lands at the top. It is marked current and announced only when
    /// the insert succeeds. Filtered or duplicate captures publish nothing.
    /// </summary>
    private void OnLocalClipboardDataAvailableEvent(ClipboardDataItem dataItem)
    {
      dataItem.DeviceName = Settings.Default.DeviceName;
      if (InsertDataItemByTime(dataItem, true))
      {
        UpdateCurrentClipboardItem(dataItem);

        // Publish the local event
        _eventAggregator.GetEvent<NewClipboardDataItemCreatedEvent>().Publish(dataItem);
      }
    }

    /// <summary>
    /// Unrecognized clipboard content leaves no item marked as current.
    /// </summary>
    private void OnLocalClipboardDataUnrecognizedEvent(object obj)
    {
      UpdateCurrentClipboardItem(null);
    }

    /// <summary>
    /// Fetches a fresh copy of the item; if that fails, the notification is ignored. A listed item
    /// is replaced at its existing index, keeping its position even if its timestamp changed. An
    /// unlisted item is placed by time. A toast is shown when the item is new to the list or its
    /// content type changed.
    /// </summary>
    private async void OnUpdateClipboardItemNotificationEvent(AzureNotificationEventArgs<UpdateClipboardItemNotification> args)
    {
      var updatedDataItem = await DownloadService.GetItemById(args.Notification.ItemId);
      if (updatedDataItem == null)
      {
        return;
      }

      var oldModelItem = LookupDataItem(args.Notification.ItemId);

      lock (_threadLocker)
      {
        if (oldModelItem != null)
        {
          var index = DalveTroDataItems.IndexOf(oldModelItem);

          if (index != -1)
          {
            // Setting through the indexer raises a Replace change, so bound views swap the item in
            // place.
            DalveTroDataItems[index] = updatedDataItem;
          }
          else
          {
            InsertDataItemByTime(updatedDataItem);
          }
        }
        else
        {
          InsertDataItemByTime(updatedDataItem);
        }

        // The current flag moves only if the replaced object was the current one.
        if (oldModelItem != null && _currentClipboardDataItem == oldModelItem)
        {
          UpdateCurrentClipboardItem(updatedDataItem);
        }
      }

      if (oldModelItem == null || oldModelItem.ContentType != updatedDataItem.ContentType)
      {
        ToastNewItem(updatedDataItem);
      }
    }

    /// <summary>
    /// Ids already listed are ignored, such as a local capture that was inserted before its
    /// notification came back. A fetched item is inserted as new, so it is sent to the clipboard if
    /// it lands at the top. It is marked current only if the insert succeeded. No toast is shown
    /// here.
    /// </summary>
    private async void OnNewClipboardItemNotificationEvent(AzureNotificationEventArgs<NewClipboardItemNotification> args)
    {
      var dataItem = LookupDataItem(args.Notification.ContentId);
      if (dataItem == null)
      {
        dataItem = await DownloadService.GetItemById(args.Notification.ContentId);
        if (dataItem == null)
        {
          return;
        }

        if (InsertDataItemByTime(dataItem, true))
        {
          UpdateCurrentClipboardItem(dataItem);
        }
      }
    }

    private void OnNewPinItemNotificationEvent(AzureNotificationEventArgs<NewPinItemNotification> args)
    {
      //   If the item is in the model and not pinned, set "IsPinned" in memory & relocate the model item
      //   Toast the user that an item was pinned
      var dataItem = LookupDataItem(args.Notification.ItemId);

      // Unknown items and items already pinned return here, so a repeated notification neither
      // refreshes the item nor shows a toast.
      if (dataItem == null || dataItem.IsPinned)
      {
        return;
      }

      dataItem.IsPinned = true;
      RefreshDataItem(dataItem);

      _eventAggregator.GetEvent<NotificationEvent>().Publish(
          new NotificationEventData
          {
            ContentId = dataItem.ItemId,
            Message = string.Empty,
            NotificationType = NotificationType.ItemPinned,
            ShowPinCommand = false,
            Title = string.Format(Resources.ItemPinned, dataItem.ContentType),
            ClickAction = () =>
            {
              Dispatcher.CurrentDispatcher.Invoke(
                () => _eventAggregator.GetEvent<LaunchLastShownWindowEvent>().Publish(this));
            }
          });

    }

    /// <summary>
    /// Mirror of the pin handler. Unknown items and items that are not pinned return without a
    /// toast.
    /// </summary>
    private void OnRemovePinItemNotificationEvent(AzureNotificationEventArgs<RemovePinItemNotification> args)
    {
      // If the item is in the model toggle "IsPinned" in memory & relocate the model item
      //   Toast the user that an item was un-pinned
      var dataItem = LookupDataItem(args.Notification.ItemId);

      if (dataItem == null)
      {
        return;
      }

      if (!dataItem.IsPinned)
      {
        return;
      }

      dataItem.IsPinned = false;
      RefreshDataItem(dataItem);

      _eventAggregator.GetEvent<NotificationEvent>().Publish(
          new NotificationEventData
          {
            ContentId = dataItem.ItemId,
            Message = string.Empty,
            NotificationType = NotificationType.ItemUnpinned,
            ShowPinCommand = false,
            Title = string.Format(Resources.ItemUnpinned, dataItem.ContentType),
            ClickAction = () =>
            {
              Dispatcher.CurrentDispatcher.Invoke(
                () => _eventAggregator.GetEvent<LaunchLastShownWindowEvent>().Publish(this));
            }
          });
    }

    /// <summary>
    /// An unknown id leaves the list unchanged.
    /// </summary>
    private void OnRemoveClipboardItemNotificationEvent(AzureNotificationEventArgs<RemoveClipboardItemNotification> args)
    {
      //   Update DalveTroDataItems

      var dataItem = LookupDataItem(args.Notification.ItemId);

      lock (_threadLocker)
      {
        if (dataItem != null)
        {
          DalveTroDataItems.Remove(dataItem);
        }
      }
    }

    /// <summary>
    /// The remote counterpart of DeleteHistory: it clears only the local list.
    /// </summary>
    private void OnClearClipboardHistoryNotificationEvent(AzureNotificationEventArgs<ClearClipboardHistoryNotification> args)
    {
      lock (_threadLocker)
      {
        DalveTroDataItems.Clear();
      }
    }

    private void OnDeviceNamesAvailableEvent(object obj)
    {
      // The loop works on a snapshot, taken under the lock, so other threads can change the list
      // while device names are updated.
      List<ClipboardDataItem> currentItems;
      lock (_threadLocker)
      {
        currentItems = DalveTroDataItems.ToList();
      }

      foreach (var dataItem in currentItems)
      {
        dataItem.DeviceName = DeviceManagerService.GetDeviceNameById(dataItem.DeviceId);
      }
    }

    /// <summary>
    /// Only items from this device are refreshed. They are matched with ==, which is ordinal and
    /// case-sensitive. The new name is read back through DeviceManagerService.
    /// </summary>
    private void OnLocalDeviceRenamedEvent(string newName)
    {
      List<ClipboardDataItem> currentItems;
      lock (_threadLocker)
      {
        // Filtering under the lock gives a snapshot, so the name updates below run outside it.
        currentItems = DalveTroDataItems.Where(dataItem => dataItem.DeviceId == Settings.Default.DeviceId).ToList();
      }

      foreach (var dataItem in currentItems)
      {
        dataItem.DeviceName = DeviceManagerService.GetDeviceNameById(dataItem.DeviceId);
      }
    }

    #endregion

    /// <summary>
    /// Passing null clears the marker. Passing the current item again sets its flag to false and
    /// then back to true.
    /// </summary>
    private void UpdateCurrentClipboardItem(ClipboardDataItem dataItem)
    {
      // Make sure old item is nolonger marked as current
      if (_currentClipboardDataItem != null)
      {
        _currentClipboardDataItem.IsCurrentClipboardItem = false;
      }

      _currentClipboardDataItem = dataItem;

      if (_currentClipboardDataItem != null)
      {
        _currentClipboardDataItem.IsCurrentClipboardItem = true;
      }
    }

    /// <summary>
    /// Returns the first item with an ordinal ItemId match, or null. It takes no lock itself.
    /// </summary>
    private ClipboardDataItem LookupDataItem(string contentId)
    {
      return DalveTroDataItems.FirstOrDefault(dataItem => contentId == dataItem.ItemId);
    }

    /// <summary>
    /// Returns true when the item is accepted. It rejects null and blacklisted items, empty text
    /// unless the item is a file drop or an image, and items flagged IsRecopy unless isRecopy is
    /// passed. Only an item placed at the top with isNewItem set is sent to the clipboard.
    /// </summary>
    private bool InsertDataItemByTime(ClipboardDataItem dataItem, bool isNewItem = false, bool isRecopy = false)
    {
      if (dataItem == null || dataItem is ClipboardBlacklistedDataItem)
      {
        return false;
      }

      if (string.IsNullOrEmpty(dataItem.Text) &&
          dataItem.ContentType != DalveTroContentType.FileDrop && dataItem.ContentType != DalveTroContentType.Image)
      {
        return false;
      }

      // Don't process items copied when two successive copies occur
      if (!isRecopy && dataItem.IsRecopy)
      {
        return false;
      }

      // Example with timestamps [10, 8, 5]. For 7, currentItem is 8 (the last newer item) and
      // nextItem is 5. If neither has equal content, 7 goes after 8, giving [10, 8, 7, 5]. For 12
      // there is no newer item, so it falls through to index 0. For 3, 5 is the last item, so 3 is
      // appended.
      if (DalveTroDataItems.Any())
      {
        // See if this item is a duplicate of its predescessor or successor
        var currentItem = DalveTroDataItems.LastOrDefault(historyItem => historyItem.Timestamp > dataItem.Timestamp);        // Find the last item with a time greater than
        var nextItem = DalveTroDataItems.FirstOrDefault(historyItem => historyItem.Timestamp <= dataItem.Timestamp);    // Find the first item with a time less than or equal to

        // An item whose content equals either time neighbour is logged as a no-action notification
        // and dropped.
        if (currentItem != null && currentItem.ContentEquals(dataItem))
        {
          InstrumentationService.LogAction(
            new UserActionEventData(UserAction.NotifyWithNoAction, currentItem.ItemId, dataItem.ContentType,
              ActionSource.CustomAction));
          return false;
        }

        if (nextItem != null && nextItem.ContentEquals(dataItem))
        {
          InstrumentationService.LogAction(
            new UserActionEventData(UserAction.NotifyWithNoAction, nextItem.ItemId, dataItem.ContentType,
              ActionSource.CustomAction));
          return false;
        }


        if (currentItem != null)
        {
          lock (_threadLocker)
          {
            var currentIndex = DalveTroDataItems.IndexOf(currentItem);
            // A newer neighbour at the end of the list means the new item is the oldest, so it is
            // appended.
            if (currentIndex >= DalveTroDataItems.Count - 1)
            {
              DalveTroDataItems.Add(dataItem);
            }
            else
            {
              if (currentIndex != -1)
              {
                DalveTroDataItems.Insert(currentIndex + 1, dataItem);
              }
            }

            TruncateModel();
          }
          // Returns before the clipboard send. An item placed below the top is never sent to the
          // clipboard.
          return true;
        }
      }

      // Reached when the list is empty or no listed item is newer, so the item becomes the newest.
      lock (_threadLocker)
      {
        DalveTroDataItems.Insert(0, dataItem);
        TruncateModel();
      }
      if (!isNewItem) return true;

      dataItem.SendToClipboardAndNotify(isRecopy);

      return true;
    }

    /// <summary>
    /// Truncate model to MaximumFeedItems
    /// </summary>
    private void TruncateModel()
    {
      // Remove old events from the local list
      if (DalveTroDataItems.Count <= Settings.Default.MaximumFeedItems)
      {
        // Caps the unpinned and pinned items separately, each keeping its first MaximumFeedItems
        // in list order. Example with a limit of 3: five unpinned and one pinned item (6 > 3) lose
        // the two oldest unpinned items, leaving 4. The lock here is reentrant, so calls from
        // inside InsertDataItemByTime's lock don't block.
        return;
      }

      List<ClipboardDataItem> itemsToBeRemoved;
      lock (_threadLocker)
      {
        itemsToBeRemoved = DalveTroDataItems.Where(item => !item.IsPinned)
          .Skip(Settings.Default.MaximumFeedItems)
          .ToList();
        itemsToBeRemoved.AddRange(DalveTroDataItems.Where(item => item.IsPinned)
          .Skip(Settings.Default.MaximumFeedItems)
          .ToList());

        foreach (var historyItem in itemsToBeRemoved)
        {
          DalveTroDataItems.Remove(historyItem);
        }
      }
    }

    /// <summary>
    /// Only logs instrumentation and leaves the list unchanged. The top (newest) item supplies the
    /// content type, and an empty list logs nothing.
    /// </summary>
    private void OnDataItemPasteDetected(PasteEventData pasteEventData)
    {
      var userAction = UserAction.PasteFromFeed;
      var clipboardDataItemId = pasteEventData.ClipboardDataItemId;
      var currentDataItem = DalveTroDataItems.FirstOrDefault();

      if (currentDataItem == null) return;

      var contentType = currentDataItem.ContentType;

      // A paste carrying an id that is not a recopy is counted as a clipboard paste only while
      // that id still matches the top item, ignoring case. Otherwise nothing is logged.
      if (!pasteEventData.IsRecopiedItem && !string.IsNullOrEmpty(clipboardDataItemId))
      {
        userAction = UserAction.PasteFromClipboard;

        // it wasn't a recopied item, so evaluate if it's still the current clipboard item
        if (!currentDataItem.ItemId.Equals(clipboardDataItemId, StringComparison.InvariantCultureIgnoreCase))
        {
          return;
        }
      }
      else
      {
        // it was a recopied item, so just check if it required re-analysis
        currentDataItem = DalveTroDataItems.FirstOrDefault();
        // Recopies and pastes without an id count as feed pastes, or as re-analysis pastes when
        // the top item is blacklisted.
        if (currentDataItem is ClipboardBlacklistedDataItem)
        {
          userAction = UserAction.PasteFromClipboardReanalysis;
        }
      }

      // Log the app name to instrumentation
      if (!string.IsNullOrEmpty(pasteEventData.DestinationApplicationInfo.DisplayName))
      {
        // The destination application's name is logged as a separate action whenever it is
        // present.
        InstrumentationService.LogAction(
          new UserActionEventData(pasteEventData.DestinationApplicationInfo.DisplayName,
            "PasteDestinationApp", clipboardDataItemId, contentType));
      }

      InstrumentationService.LogAction(
        new UserActionEventData(userAction, clipboardDataItemId, contentType, ActionSource.CustomAction, true));
    }

    /// <summary>
    /// Clearing the list makes the next LoadNextPage a first load.
    /// </summary>
    private void OnAccountRemovedEvent(object obj)
    {
      lock (_threadLocker)
      {
        DalveTroDataItems.Clear();
      }
    }
  }
}
