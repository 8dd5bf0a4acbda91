/*
 * Pairs an action-providing item with the source of the action.
 */
namespace DalveTro.Common.Types
{
    using ClipboardTypes;

    public class ActionCommandData
    {
        public IActionProvider DataItem { get; set; }
        public ActionSource ActionSource { get; set; }
    }
}
