namespace DalveTro.Common.Types
{
    /// <summary>
    /// The kind of a clipboard item. The items are made as Text, Url, Phone, Address and Image; the
    /// service answers one of these or EmailAddress. Each name is also the resource key of the type's
    /// label, and the service reads the names (in bodies) and the numbers (in the history filter).
    /// </summary>
    public enum DalveTroContentType
    {
        None = 0,
        Text = 1,
        Url = 2,
        Phone = 3,
        Address = 4,
        Image = 5,
        EmailAddress = 6,
        Email = 7,
        Code = 8,
        Document = 9,
        File = 10,
        FileDrop = 11,
        Html = 12,
        Location = 13,
        NotDefined = 14,
        PhoneNumber = 15,
        PlainText = 16,
        RichTextChrome = 17,
        RichTextIE = 18,
        RichTextUnknown = 19,
        RichTextWindowsImage = 20,
        RichTextWord = 21,
        Unknown = 22,
        WebLink = 23,
        Website = 24
    }
}
