namespace DalveTro.Common.Types
{
    /// <summary>
    /// The various places an user action can be initiated from.
    /// </summary>
    public enum ActionSource
    {
        /// <summary>
        /// The details view.
        /// </summary>
        DetailsView,

        /// <summary>
        /// The context menu.
        /// </summary>
        ContextMenu,

        /// <summary>
        /// A hotkey.
        /// </summary>
        Hotkey,

        /// <summary>
        /// Hovering over an action.
        /// </summary>
        Hover,

        /// <summary>
        /// An action done from mini mode.
        /// </summary>
        MiniMode,

        /// <summary>
        /// An action started from outside the feed, such as a notification.
        /// </summary>
        CustomAction
    }
}
