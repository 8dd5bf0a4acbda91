namespace DalveTro.Common.Config
{
    /// <summary>
    /// Namespace for documenting View names.
    /// </summary>
    public static class ViewNames
    {
        /// <summary>
        /// The String value of the name of the Debug Configuration View
        /// </summary>
        public const string DebugConfigView = "DebugConfigView";

        /// <summary>
        /// The String value of the name of the NavBarView
        /// </summary>
        public const string NavBarView = "NavBarView";

        /// <summary>
        /// The String value of the name of the FirstRunNavBarView
        /// </summary>
        public const string FirstRunNavBarView = "FirstRunNavBarView";

        /// <summary>
        /// The String value of the name of the TileFeedView
        /// </summary>
        public const string TileFeedView = "TileFeedView";

        /// <summary>
        /// The String value of the name of the DetailsView
        /// </summary>
        public const string DetailsView = "DetailsView";

        /// <summary>
        /// The String value of the name of the SettingsView
        /// </summary>
        public const string SettingsView = "SettingsView";

        /// <summary>
        /// The String value of the name of the AboutView
        /// </summary>
        public const string AboutView = "AboutView";

        /// <summary>
        /// The String value of the name of the GetStartedView
        /// </summary>
        public const string GetStartedView = "GetStartedView";

        /// <summary>
        /// The String value of the name of the PairDesktopView
        /// </summary>
        public const string PairDesktopView = "PairDesktopView";

        /// <summary>
        /// The String value of the name of the MiniModeView
        /// </summary>
        public const string MiniModeView = "MiniModeView";
    }
}
