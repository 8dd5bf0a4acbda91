using System;

namespace DalveTro.Common.Types
{
    /// <summary>
    /// Contains the information to display a notification in the view.
    /// </summary>
    public struct NotificationEventData
    {
        /// <summary>
        /// The type of notification that will be displayed (used for logging.)
        /// </summary>
        public NotificationType NotificationType;

        /// <summary>
        /// The notification title that will be displayed.
        /// </summary>
        public string Title;

        /// <summary>
        /// The notification body that will be displayed.
        /// </summary>
        public string Message;

        /// <summary>
        /// The number of milliseconds to display the notification (must be over 5000 else the minimum
        /// will be used by the NotificationService.)
        /// </summary>
        public int Duration;

        /// <summary>
        /// An optional ID representing a clipboard item, which we can use to enable showing the Pin button on the notification message. 
        /// </summary>
        public string ContentId;

        /// <summary>
        /// Optional parameter to show the Pin command. This is still subject to later verification of the contentId. This can result in the pin
        /// command being shown but not used but is still more efficient than always checking to see if a notification needs the pin command.
        /// </summary>
        public bool ShowPinCommand;

        /// <summary>
        /// Forces the notification to display when the window already has focus. Normally notifications will be suppressed this way, except for
        /// pin notifications.
        /// </summary>
        public bool ForceDisplay;

        /// <summary>
        /// The action to take when the entire notification is clicked.
        /// </summary>
        public Action ClickAction;

        /// <summary>
        /// The action to take when the pin emoji is clicked.
        /// </summary>
        public Action PinAction;
    }
}
