/*
 * Shows tray balloon notifications for incoming notification events and keeps a per-type on/off
 * bitmask in user settings. The handler drops disabled types, moves itself onto the UI thread,
 * stays quiet while the main window or the mini-mode window is visible, then builds a tray control
 * whose actions close the balloon, disable the type, pin or handle a click. EnableType and
 * DisableType clear or set a type's bits and save; GetNotificationStates reads the mask back for
 * each enum value.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls.Primitives;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.UnityExtensions;
using Unity;
using DalveTro.Common.Events;
using DalveTro.Common.Services;
using DalveTro.Common.Types;
using DalveTro.Common.Types.Instrumentation;
using DalveTro.Modules.Controls;
using DalveTro.Modules.Properties;
using DalveTro.Modules.Views;
using Application = System.Windows.Application;

namespace DalveTro.Modules.Services
{
    public class NotificationService : INotificationService, IModule
    {
        /// <summary>
        /// Action name logged each time the user turns a notification type off.
        /// </summary>
        private const string DisableNotificationInstrumentation = "DisableToastFromNotification";

        [Dependency]
        public TrayIconService TrayIconService { get; set; }

        [Dependency]
        public IEventAggregator EventAggregator { get; set; }

        [Dependency]
        public IInstrumentationService InstrumentationService { get; set; }

        [Dependency]
        public IUnityContainer UnityContainer { get; set; }

        public void Initialize()
        {
            UnityContainer.RegisterInstance<INotificationService>(this);

            EventAggregator.GetEvent<NotificationEvent>().Subscribe(OnNotificationEventReceived);
        }

        public void EnableType(NotificationType notificationType)
        {
            // Clears this type's bits; for example a mask of 6 with a type value of 2 becomes 6 &
            // ~2 = 4.
            Settings.Default.DisabledNotifications &= ~(int) notificationType;
            Settings.Default.Save();
        }

        public void DisableType(NotificationType notificationType)
        {
            InstrumentationService.LogAction(new UserActionEventData(notificationType.ToString(), DisableNotificationInstrumentation, string.Empty));

            // OR is idempotent, so disabling an already disabled type leaves the mask unchanged,
            // though the action is still logged above.
            Settings.Default.DisabledNotifications |= (int) notificationType;
            Settings.Default.Save();
        }

        public Dictionary<NotificationType, bool> GetNotificationStates()
        {
            var disabledTypes = (NotificationType) Settings.Default.DisabledNotifications;
            var states = new Dictionary<NotificationType, bool>();

            foreach (NotificationType notificationType in NotificationType.GetValues(typeof (NotificationType)))
            {
                // True means the type is enabled, the inverse of what the mask stores.
                states[notificationType] = !disabledTypes.HasFlag(notificationType);
            }

            return states;
        }

        private static bool IsWindowShown(Window window)
        {
            // Hidden or minimized windows do not count as shown, and null, as when TryResolve
            // finds no mini-mode window, counts as not shown.
            return window != null && window.Visibility == Visibility.Visible && window.WindowState != WindowState.Minimized;
        }

        private void OnNotificationEventReceived(NotificationEventData notificationEventData)
        {
            // Checked before marshalling so disabled types never cost a hop to the UI thread.
            if (((NotificationType) Settings.Default.DisabledNotifications).HasFlag(notificationEventData.NotificationType))
            {
                return;
            }

            if (!Application.Current.Dispatcher.CheckAccess())
            {
                // Invoke waits for the UI thread to run the call, which repeats the mask check and
                // then continues past this branch.
                Application.Current.Dispatcher.Invoke(() => OnNotificationEventReceived(notificationEventData));
                return;
            }

            //don't show standard notifications if one of our windows is up and visible
            if (IsWindowShown(Application.Current.MainWindow) || IsWindowShown(UnityContainer.TryResolve<MiniModeWindow>()))
            {
                return;
            }

            var userControl = new TrayNotificationControl
            {
                Header = notificationEventData.Title,
                Label = notificationEventData.Message,
                ShowPinCommand = notificationEventData.ShowPinCommand,
                HideDontShowAgain = notificationEventData.ForceDisplay,
                CloseAction = () => TrayIconService.TaskbarIcon.CloseBalloon(),
                PinAction = notificationEventData.PinAction,
                DisableNotificationAction = () => DisableType(notificationEventData.NotificationType),
                NotificationClickAction = notificationEventData.ClickAction,
            };

            // Zero means no duration was given; the default is written back into the event data
            // object itself.
            if (notificationEventData.Duration == 0)
            {
                notificationEventData.Duration = Settings.Default.DefaultNotificationTime;
            }

            // CloseAction closes the balloon currently shown on the same icon, which is this
            // control's balloon.
            TrayIconService.TaskbarIcon.ShowCustomBalloon(userControl, PopupAnimation.Slide, notificationEventData.Duration);
        }
    }
}
