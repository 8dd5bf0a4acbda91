namespace DalveTro.Common.Types.Instrumentation
{
    /// <summary>
    /// One user action to log: what was done, in which category (where it came from), on which item.
    /// </summary>
    public class UserActionEventData
    {
        /// <summary>
        /// The category of actions logged without one.
        /// </summary>
        public const string DefaultCategory = "UserAction";

        public UserActionEventData(UserAction action)
            : this(action.ToString(), DefaultCategory, string.Empty)
        {
        }

        public UserActionEventData(UserAction action, string itemId, DalveTroContentType contentType, ActionSource actionSource, bool isTimeSensitive = false)
            : this(action.ToString(), actionSource.ToString(), itemId, contentType, isTimeSensitive)
        {
        }

        public UserActionEventData(UserAction action, string itemId, DalveTroContentType contentType, string category, bool isTimeSensitive = false)
            : this(action.ToString(), category, itemId, contentType, isTimeSensitive)
        {
        }

        public UserActionEventData(string action, string category, string itemId)
            : this(action, category, itemId, DalveTroContentType.None)
        {
        }

        public UserActionEventData(string action, string category, string itemId, DalveTroContentType contentType, bool isTimeSensitive = false)
        {
            Action = action;
            Category = category;
            ItemId = itemId;
            ContentType = contentType;
            IsTimeSensitive = isTimeSensitive;
        }

        public string Action { get; private set; }

        public string Category { get; private set; }

        public string ItemId { get; private set; }

        public DalveTroContentType ContentType { get; private set; }

        /// <summary>
        /// A time-sensitive action is sent at once instead of with the next batch.
        /// </summary>
        public bool IsTimeSensitive { get; private set; }
    }
}
