using System;
using System.Windows;
using System.Windows.Input;

namespace DalveTro.Modules.Controls
{
    /// <summary>
    /// The toast shown by the tray icon: a header and a label, with pin, "don't show again" and dismiss buttons.
    /// </summary>
    public partial class TrayNotificationControl
    {
        public TrayNotificationControl()
        {
            InitializeComponent();
            // The XAML binds to this control's own properties. They raise no change notification,
            // so a value set after a binding has read it does not reach the view.
            DataContext = this;
        }

        public string Header { get; set; }

        public string Label { get; set; }

        public bool ShowPinCommand { get; set; }

        public bool HideDontShowAgain { get; set; }

        public Action CloseAction { get; set; }

        public Action PinAction { get; set; }

        public Action DisableNotificationAction { get; set; }

        public Action NotificationClickAction { get; set; }

        private void Pin_OnClick(object sender, RoutedEventArgs e)
        {
            // Every handler runs its own action first and CloseAction last.
            Invoke(PinAction);
            Invoke(CloseAction);
        }

        private void DontShowAgain_OnClick(object sender, RoutedEventArgs e)
        {
            Invoke(DisableNotificationAction);
            Invoke(CloseAction);
        }

        private void Dismiss_OnClick(object sender, RoutedEventArgs e)
        {
            Invoke(CloseAction);
        }

        private void Notification_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Invoke(NotificationClickAction);
            Invoke(CloseAction);
        }

        /// <summary>
        /// Unset actions are skipped, so any of the callbacks may be left null.
        /// </summary>
        private static void Invoke(Action action)
        {
            if (action != null)
                action();
        }
    }
}
