namespace DalveTro.Common.Types
{
    /// <summary>
    /// The key combination of a paste; 0 means no paste.
    /// </summary>
    public enum PasteType
    {
        CtrlV = 1,
        ShiftIns = 2
    }
}
