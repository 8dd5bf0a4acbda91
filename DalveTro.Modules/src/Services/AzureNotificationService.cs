/*
 * Listens on an Azure Service Bus topic subscription for clipboard, pin and device notifications
 * and republishes each one as a typed Prism event. Initialize hooks the account events, registers
 * this instance in Unity and starts the service. StartService makes sure the topic and this
 * client's subscription exist through InitializeServiceBus, then opens a SubscriptionClient whose
 * message pump calls ProcessMessage. ProcessMessage picks the event from the "category" property
 * and builds the payload by copying matching message properties onto a new notification object.
 * Status records the outcome, and a LoadingIncomplete result schedules another StartService after
 * a delay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Timers;

using DalveTro.Common.Azure;
using DalveTro.Common.Events.Account;
using DalveTro.Common.Events.Notifications;
using DalveTro.Common.Properties;
using DalveTro.Common.Services;
using DalveTro.Common.Types;
using DalveTro.Common.Util;

using Microsoft.Practices.EnterpriseLibrary.Logging;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.PubSubEvents;
using Unity;
using Unity.Lifetime;
using Microsoft.ServiceBus;
using Microsoft.ServiceBus.Messaging;

namespace DalveTro.Modules.Services
{
    public class AzureNotificationService : IModule, IServiceStatus
    {
        /// <summary>
        /// Delay before a retry after a transient Service Bus failure; multiplied by 1000 because
        /// Timer takes milliseconds, so 10 gives 10000.
        /// </summary>
        private const int AutorestartServiceTimeInSeconds = 10;
        /// <summary>
        /// Created on the first InitializeServiceBus call and reused by every later restart.
        /// </summary>
        private NamespaceManager _namespaceManager;
        /// <summary>
        /// Assigned only after InitializeServiceBus succeeds. Null whenever no message pump is
        /// open.
        /// </summary>
        private SubscriptionClient _subscriptionClient;

        [Dependency]
        public IAccountManagerService AccountManager { get; set; }

        [Dependency]
        public IUnityContainer UnityContainer { get; set; }

        [Dependency]
        public IInstrumentationService InstrumentationService { get; set; }

        [Dependency]
        public IEventAggregator EventAggregator { get; set; }

        public ServiceStatus Status { get; private set; }

        public AzureNotificationService()
        {
            Status = ServiceStatus.Inactive;
        }

        public void Initialize()
        {
            EventAggregator.GetEvent<AccountAvailableEvent>().Subscribe(OnAccountAvailable);
            EventAggregator.GetEvent<AccountRemovedEvent>().Subscribe(OnAccountRemoved);
            // The container-controlled lifetime makes later resolves of this type return this same
            // instance.
            UnityContainer.RegisterInstance(this, new ContainerControlledLifetimeManager());
            // If no account exists yet, the start ends as Inactive, and AccountAvailableEvent
            // starts it again later.
            StartService();
        }

        private void OnAccountRemoved(object obj)
        {
            // The client is closed only when Running and created. In any other state the status is
            // just reset, so no client close is attempted.
            if (Status != ServiceStatus.Running || _subscriptionClient == null)
            {
                Status = ServiceStatus.Inactive;
                return;
            }

            _subscriptionClient.Close();
            _subscriptionClient = null;
            Status = ServiceStatus.Inactive;
        }

        private void OnAccountAvailable(object obj)
        {
            StartService();
        }

        private async void StartService()
        {
            TraceLogger.Write("", false);
            // Loading is set before the checks, so every exit path below overwrites it or leaves a
            // later step to do so.
            Status = ServiceStatus.Loading;
            if (!AccountManager.AccountExists || String.IsNullOrEmpty(Settings.Default.NotificationTag))
            {
                Status = ServiceStatus.Inactive;
                return;
            }

            // A false result carries its reason in Status: LoadingIncomplete means a transient
            // failure that is worth retrying, and Error means a failure that is not retried.
            if (!(await InitializeServiceBus()))
            {
                if (Status != ServiceStatus.LoadingIncomplete)
                {
                    Logger.Write("AzureNotificationServices is unable to listen for incoming Azure notifications.");
                    return;
                }
                else
                {
                    // AutoReset is false, so each timer fires once. A failing restart creates a
                    // new timer, which gives one retry every 10 seconds until the outcome changes.
                    Timer retryTimer = new Timer(AutorestartServiceTimeInSeconds * 1000){ AutoReset = false };
                    retryTimer.Elapsed += retryTimer_Elapsed;
                    retryTimer.Enabled = true;
                    return;
                }
            }
            // The topic path is the notification tag and the subscription name is NotificationId,
            // the same pair InitializeServiceBus checked or created.
            _subscriptionClient = SubscriptionClient.CreateFromConnectionString(Settings.Default.PushNotificationConnectionString, Settings.Default.NotificationTag, Settings.Default.NotificationId);
            ListenForMessages();
        }

        private async Task<bool> InitializeServiceBus()
        {
            if (_namespaceManager == null)
            {
                _namespaceManager = NamespaceManager.CreateFromConnectionString(Settings.Default.PushNotificationConnectionString);
            }
            // The id is saved to settings, so later runs reuse the same subscription instead of
            // creating a new one each time. Only the first run generates a GUID.
            if (String.IsNullOrEmpty(Settings.Default.NotificationId)) 
            {
                Settings.Default.NotificationId = Guid.NewGuid().ToString();
                Settings.Default.Save();
            }
            // TimeSpan(days, hours, minutes, seconds) puts the setting in the hours slot, so a
            // setting of 24 gives messages a 24-hour time to live.
            SubscriptionDescription subscription = new SubscriptionDescription(Settings.Default.NotificationTag, Settings.Default.NotificationId)
            {
                DefaultMessageTimeToLive = new TimeSpan(0, Settings.Default.NotificationMessageTTL, 0, 0)
            };
            try
            {
                // Check-then-create for the topic and then the subscription. The subscription must
                // come second because it belongs to the topic.
                if (!(await _namespaceManager.TopicExistsAsync(Settings.Default.NotificationTag)))
                {
                    await _namespaceManager.CreateTopicAsync(Settings.Default.NotificationTag);
                }
                if (!(await _namespaceManager.SubscriptionExistsAsync(Settings.Default.NotificationTag, Settings.Default.NotificationId)))
                {
                    await _namespaceManager.CreateSubscriptionAsync(subscription);
                }
            }
            catch (Exception ex)
            {
                // Timeout, quota and messaging exceptions are treated as retryable and set
                // LoadingIncomplete, which StartService turns into a timed retry. Any other
                // exception sets Error, and StartService then only logs.
                if (ex is TimeoutException || ex is QuotaExceededException || ex is MessagingException)
                {
                    ExceptionLogger.Write("Exception attempting to create Azure ServiceBus topic. Attempting retry", ex);
                    Status = ServiceStatus.LoadingIncomplete;
                }
                else
                {
                    ExceptionLogger.Write("Unknown Exception trying to create Azure ServiceBus topic", ex);
                    Status = ServiceStatus.Error;
                }
                return false;
            }
            // Running is set before StartService creates the client. OnAccountRemoved relies on
            // this state together with a non-null client.
            Status = ServiceStatus.Running;
            return true;
        }

        private void ListenForMessages()
        {
            // With AutoComplete, the pump completes each message after ProcessMessage returns
            // without throwing. Exceptions from the pump or the handler are reported through
            // ExceptionReceived.
            OnMessageOptions options = new OnMessageOptions { AutoComplete = true };
            options.ExceptionReceived += LogServiceBusErrors;
            _subscriptionClient.OnMessage(ProcessMessage, options);
        }

        private void ProcessMessage(BrokeredMessage message)
        {
            NotificationCategory category;
            // The property is cast to string before parsing. TryParse also accepts numeric text,
            // so "99" parses even if no member has that value and then falls to the default case.
            if (!Enum.TryParse((String)message.Properties["category"], out category))
            {
                TraceLogger.Write("Unknown category received from Azure notifications. Category: " + message.Properties["category"], false);
                return;
            }

            // Each case converts the properties to the notification class of the same name and
            // publishes it on the matching event, wrapped in AzureNotificationEventArgs.
            switch (category)
            {
                case NotificationCategory.NewClipboardItem:
                    NewClipboardItemNotification newClipboardItemNotification = ConvertPropertiesToNotification<NewClipboardItemNotification>(message.Properties);
                    EventAggregator.GetEvent<NewClipboardItemNotificationEvent>().Publish(new AzureNotificationEventArgs<NewClipboardItemNotification>(newClipboardItemNotification));
                    break;
                case NotificationCategory.UpdateClipboardItem:
                    UpdateClipboardItemNotification updateClipboardItemNotification = ConvertPropertiesToNotification<UpdateClipboardItemNotification>(message.Properties);
                    EventAggregator.GetEvent<UpdateClipboardItemNotificationEvent>().Publish(new AzureNotificationEventArgs<UpdateClipboardItemNotification>(updateClipboardItemNotification));
                    break;
                case NotificationCategory.RemoveClipboardItem:
                    RemoveClipboardItemNotification removeClipboardItemNotification = ConvertPropertiesToNotification<RemoveClipboardItemNotification>(message.Properties);
                    EventAggregator.GetEvent<RemoveClipboardItemNotificationEvent>().Publish(new AzureNotificationEventArgs<RemoveClipboardItemNotification>(removeClipboardItemNotification));
                    break;
                case NotificationCategory.ClearClipboardHistory:
                    ClearClipboardHistoryNotification clearClipboardHistoryNotification = ConvertPropertiesToNotification<ClearClipboardHistoryNotification>(message.Properties);
                    EventAggregator.GetEvent<ClearClipboardHistoryNotificationEvent>().Publish(new AzureNotificationEventArgs<ClearClipboardHistoryNotification>(clearClipboardHistoryNotification));
                    break;
                case NotificationCategory.NewPinItem:
                    NewPinItemNotification newPinItemNotification = ConvertPropertiesToNotification<NewPinItemNotification>(message.Properties);
                    EventAggregator.GetEvent<NewPinItemNotificationEvent>().Publish(new AzureNotificationEventArgs<NewPinItemNotification>(newPinItemNotification));
                    break;
                case NotificationCategory.RemovePinItem:
                    RemovePinItemNotification removePinItemNotification = ConvertPropertiesToNotification<RemovePinItemNotification>(message.Properties);
                    EventAggregator.GetEvent<RemovePinItemNotificationEvent>().Publish(new AzureNotificationEventArgs<RemovePinItemNotification>(removePinItemNotification));
                    break;
                case NotificationCategory.NewDevice:
                    NewDeviceNotification newDeviceNotification = ConvertPropertiesToNotification<NewDeviceNotification>(message.Properties);
                    EventAggregator.GetEvent<NewDeviceNotificationEvent>().Publish(new AzureNotificationEventArgs<NewDeviceNotification>(newDeviceNotification));
                    break;
                case NotificationCategory.RemoveDevice:
                    RemoveDeviceNotification removeDeviceNotification = ConvertPropertiesToNotification<RemoveDeviceNotification>(message.Properties);
                    EventAggregator.GetEvent<RemoveDeviceNotificationEvent>().Publish(new AzureNotificationEventArgs<RemoveDeviceNotification>(removeDeviceNotification));
                    break;
                // Categories that parse but have no case here are dropped silently, and the
                // message is still completed.
                default:
                    return;
            }
        }

        /// <summary>
        /// Action tells at which pump stage, such as receiving or processing, the exception was
        /// raised.
        /// </summary>
        private static void LogServiceBusErrors(object sender, ExceptionReceivedEventArgs ex)
        {
            ExceptionLogger.Write("Exception received from Azure ServiceBus with Action = " + ex.Action, ex.Exception);
        }

        /// <summary>
        /// Fills a new T by matching dictionary keys to T's public instance property names and
        /// setting each match through reflection.
        /// </summary>
        private static T ConvertPropertiesToNotification<T>(IDictionary<string, object> properties) where T : new()
        {
            T notification = new T();

            // DeclaredOnly means properties inherited from a base class are never filled.
            var propertyNames = typeof (T).GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            // Read-only properties and properties with no matching key keep their default values.
            // Names must match the dictionary keys under its own comparer.
            foreach (PropertyInfo field in propertyNames.Where(property => property.CanWrite && properties.ContainsKey(property.Name)))
            {
                object value = properties[field.Name];

                // Enum-typed properties arrive as text and are parsed. When parsing fails,
                // TryParse leaves the default enum value, so the property gets 0 rather than an
                // error.
                if (field.PropertyType == typeof (DalveTroContentType))
                {
                    DalveTroContentType itemType;
                    Enum.TryParse((String) value, out itemType);
                    value = itemType;
                }
                else  if (field.PropertyType == typeof (NotificationCategory))
                {
                    NotificationCategory notificationCategory;
                    Enum.TryParse((String)value, out notificationCategory);
                    value = notificationCategory;
                }

                // All other values are assigned unchanged, so each message property must already
                // have the target property's type.
                field.SetValue(notification, value);
            }
            return notification;
        }

        /// <summary>
        /// Runs on a timer thread-pool thread, not the thread that called Initialize, and repeats
        /// the whole start sequence.
        /// </summary>
        private void retryTimer_Elapsed(object sender, ElapsedEventArgs args)
        {
            StartService();
        }
    }
}
