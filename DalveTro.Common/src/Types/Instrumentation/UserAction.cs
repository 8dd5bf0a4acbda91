namespace DalveTro.Common.Types.Instrumentation
{
    /// <summary>
    /// The user actions that are logged to the service.
    /// </summary>
    public enum UserAction
    {
        ApplicationStarted,
        ButtonClick,
        Call,
        ClipDeleted,
        ClipPinned,
        ClipRecopied,
        ClipUnpinned,
        CloseMiniWindow,
        CreateAccount,
        DoubleClickMiniModeClipboardItem,
        DoubleClickTrayIcon,
        Feedback,
        Frown,
        MaximizeWindow,
        MiniModePopin,
        MiniModePopout,
        MinimizeApp,
        MinimizeMiniMode,
        MinimizeMiniWindow,
        MinimizeWindow,
        NotificationPinItem,
        NotifyWithNoAction,
        OpenInBrowser,
        OpenInEmail,
        OpenInImageViewer,
        OpenInMap,
        OpenInTextViewer,
        PairADevice,
        PasteFromClipboard,
        PasteFromClipboardReanalysis,
        PasteFromFeed,
        PinItemFromTray,
        PrivacyStatement,
        Quit,
        RestoreWindow,
        Save,
        SelectMiniModeClipboardItem,
        ShareMail,
        Smile,
        StartMinimized,
        SwitchedAccounts,
        UnMinimizeApp,
        UnMinimizeMiniMode,
        UsageGuidelines
    }
}
