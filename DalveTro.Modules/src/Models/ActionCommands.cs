/*
 * Turns user actions on an item into work: the constructor wires each of the ten commands to one
 * handler, and views execute them with an ActionCommandData that carries the item and the action
 * source. The open, save, browse, directions, call and email handlers are static and only forward
 * to the item's own Open, Save or Email method. The delete, pin, unpin and copy handlers need the
 * two injected services: each logs a user action through InstrumentationService, then publishes
 * the matching clipboard event through EventAggregator. Those four therefore work only after the
 * container has set both properties.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using Unity;
using DalveTro.Common.Events.Clipboard;
using DalveTro.Common.Services;
using DalveTro.Common.Types;
using DalveTro.Common.Types.ClipboardTypes;
using DalveTro.Common.Types.Instrumentation;
using DalveTro.Common.Util;

namespace DalveTro.Modules.Models {
    public class ActionCommands {
        /// <summary>
        /// Each command is built once, and the setters are private, so a view that binds to a
        /// command keeps the same instance, and the same handler, for this object's whole life.
        /// </summary>
        public ActionCommands() {
            OpenCommand = new DelegateCommand<ActionCommandData>(OpenCommand_OnExecuted);
            CopyCommand = new DelegateCommand<ActionCommandData>(CopyCommand_OnExecuted);
            PinCommand = new DelegateCommand<ActionCommandData>(PinCommand_OnExecuted);
            UnpinCommand = new DelegateCommand<ActionCommandData>(UnpinCommand_OnExecuted);
            DeleteCommand = new DelegateCommand<ActionCommandData>(DeleteCommand_OnExecuted);
            EmailCommand = new DelegateCommand<ActionCommandData>(EmailCommand_OnExecuted);
            CallCommand = new DelegateCommand<ActionCommandData>(CallCommand_OnExecuted);
            DirectionsCommand = new DelegateCommand<ActionCommandData>(DirectionsCommand_OnExecuted);
            BrowseCommand = new DelegateCommand<ActionCommandData>(BrowseCommand_OnExecuted);
            SaveCommand = new DelegateCommand<ActionCommandData>(SaveCommand_OnExecuted);
        }

        public DelegateCommand<ActionCommandData> OpenCommand { get; private set; }
        public DelegateCommand<ActionCommandData> CopyCommand { get; private set; }
        public DelegateCommand<ActionCommandData> PinCommand { get; private set; }
        public DelegateCommand<ActionCommandData> UnpinCommand { get; private set; }
        public DelegateCommand<ActionCommandData> DeleteCommand { get; private set; }
        public DelegateCommand<ActionCommandData> EmailCommand { get; private set; }
        public DelegateCommand<ActionCommandData> CallCommand { get; private set; }
        public DelegateCommand<ActionCommandData> DirectionsCommand { get; private set; }

        /// <summary>
        /// BrowseCommand's handler calls Open, like those of the call and directions commands, so
        /// all of them behave the same as OpenCommand.
        /// </summary>
        public DelegateCommand<ActionCommandData> BrowseCommand { get; private set; }

        public DelegateCommand<ActionCommandData> SaveCommand { get; private set; }

        /// <summary>
        /// Unity fills these [Dependency] properties when it builds the object. If the object is
        /// created with new and these are never set, they stay null and the delete, pin, unpin and
        /// copy handlers fail when they dereference them.
        /// </summary>
        [Dependency]
        public IEventAggregator EventAggregator { get; set; }

        [Dependency]
        public IInstrumentationService InstrumentationService { get; set; }

        /// <summary>
        /// The static handlers use only the data they are passed. commandData itself must not be
        /// null, because only a null DataItem is checked, and that case returns without writing any
        /// trace.
        /// </summary>
        private static void OpenCommand_OnExecuted(ActionCommandData commandData) {
            if (commandData.DataItem != null)
                commandData.DataItem.Open(commandData.ActionSource);
        }

        /// <summary>
        /// Forwards to the item's Save with the action source, in the same way that Open is
        /// forwarded.
        /// </summary>
        private static void SaveCommand_OnExecuted(ActionCommandData commandData) {
            if (commandData.DataItem != null)
                commandData.DataItem.Save(commandData.ActionSource);
        }

        private static void BrowseCommand_OnExecuted(ActionCommandData commandData) {
            if (commandData.DataItem != null)
                commandData.DataItem.Open(commandData.ActionSource);
        }

        private static void DirectionsCommand_OnExecuted(ActionCommandData commandData) {
            if (commandData.DataItem != null)
                commandData.DataItem.Open(commandData.ActionSource);
        }

        /// <summary>
        /// Example: a call action on a phone item reaches this handler and ends in
        /// DataItem.Open(ActionSource), which is the same call OpenCommand makes.
        /// </summary>
        private static void CallCommand_OnExecuted(ActionCommandData commandData) {
            if (commandData.DataItem != null)
                commandData.DataItem.Open(commandData.ActionSource);
        }

        /// <summary>
        /// Email forwards to the item's own Email method, not to Open.
        /// </summary>
        private static void EmailCommand_OnExecuted(ActionCommandData commandData) {
            if (commandData.DataItem != null)
                commandData.DataItem.Email(commandData.ActionSource);
        }

        private void DeleteCommand_OnExecuted(ActionCommandData commandData) {
            // The as cast also returns null when DataItem is not a ClipboardDataItem, so an item
            // of another type takes the early return too, even though the trace text says null.
            var dataItem = commandData.DataItem as ClipboardDataItem;

            if (dataItem == null) {
                // A null item ends the command quietly and does not
                // fault the UI binding.
                TraceLogger.Write("DeleteCommand received but data item was null", logFullStackTrace: false);
                return;
            }

            // The action is logged before the event is published, so a subscriber to the event
            // runs after the item's id, content type and source have been recorded.
            InstrumentationService.LogAction(new UserActionEventData(UserAction.ClipDeleted, dataItem.ItemId, dataItem.ContentType, commandData.ActionSource, false));

            // The second as cast gives the same reference as dataItem, so subscribers receive the
            // very item that was logged.
            EventAggregator.GetEvent<ClipboardDataItemDeletedEvent>().Publish(commandData.DataItem as ClipboardDataItem);
        }

        private void PinCommand_OnExecuted(ActionCommandData commandData) {
            var dataItem = commandData.DataItem as ClipboardDataItem;

            if (dataItem == null) {
                TraceLogger.Write("PinCommand received but data item was null", logFullStackTrace: false);
                return;
            }

            // Same guard, log and publish sequence as delete, using UserAction.ClipPinned and the
            // pinned event.
            InstrumentationService.LogAction(new UserActionEventData(UserAction.ClipPinned, dataItem.ItemId, dataItem.ContentType, commandData.ActionSource, false));

            EventAggregator.GetEvent<ClipboardDataItemPinnedEvent>().Publish(commandData.DataItem as ClipboardDataItem);
        }

        private void UnpinCommand_OnExecuted(ActionCommandData commandData) {
            var dataItem = commandData.DataItem as ClipboardDataItem;

            if (dataItem == null) {
                TraceLogger.Write("UnpinCommand received but data item was null", logFullStackTrace: false);
                return;
            }

            // Unpin mirrors pin, but logs ClipUnpinned and publishes the unpinned event.
            InstrumentationService.LogAction(new UserActionEventData(UserAction.ClipUnpinned, dataItem.ItemId, dataItem.ContentType, commandData.ActionSource, false));

            EventAggregator.GetEvent<ClipboardDataItemUnpinnedEvent>().Publish(commandData.DataItem as ClipboardDataItem);
        }

        private void CopyCommand_OnExecuted(ActionCommandData commandData) {
            var dataItem = commandData.DataItem as ClipboardDataItem;

            if (dataItem == null) {
                TraceLogger.Write("CopyCommand received but data item was null", logFullStackTrace: false);
                return;
            }

            // Copy is logged as ClipRecopied. Copying the item again is left to whoever subscribes
            // to ClipboardDataItemCopiedEvent.
            InstrumentationService.LogAction(new UserActionEventData(UserAction.ClipRecopied, dataItem.ItemId, dataItem.ContentType, commandData.ActionSource, false));

            EventAggregator.GetEvent<ClipboardDataItemCopiedEvent>().Publish(commandData.DataItem as ClipboardDataItem);
        }
    }
}
