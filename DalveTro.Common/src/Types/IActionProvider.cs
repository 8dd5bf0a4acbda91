namespace DalveTro.Common.Types
{
    /// <summary>
    /// The open, e-mail and save actions of an item.
    /// </summary>
    public interface IActionProvider
    {
        void Open(ActionSource actionSource);

        void Email(ActionSource actionSource);

        void Save(ActionSource actionSource);
    }
}
