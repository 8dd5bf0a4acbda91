namespace DalveTro.Common.Config
{
    /// <summary>
    /// Namespace for the names of regions contained within the shell.
    /// </summary>
    public static class RegionNames
    {
        /// <summary>
        /// The NavRegion
        /// </summary>
        public const string NavRegion = "NavRegion";

        /// <summary>    
        /// The region which contains the TileFeedView
        /// </summary>
        public const string ContentRegion = "ContentRegion";

        /// <summary>    
        /// The region which contains item details
        /// </summary>
        public const string DetailsRegion = "DetailsRegion";

        /// <summary>
        /// The outer wrapper for the settings screen.
        /// </summary>
        public const string SettingsRegion = "SettingsRegion";

        /// <summary>
        /// Where the tab buttons for the settings view are hosted
        /// </summary>
        public const string SettingsViewTabsRegion = "SettingsViewTabsRegion";

        /// <summary>
        /// Where the list of items appears in the configuration view.
        /// </summary>
        public const string HiddenConfigRegion = "HiddenConfigRegion";

        /// <summary>
        /// Where the debug config view appears.
        /// </summary>
        public const string DebugConfigRegion = "DebugConfigRegion";

        /// <summary>
        /// The general settings items region.
        /// </summary>
        public const string GeneralSettingsRegion = "GeneralSettingsRegion";

        /// <summary>
        /// Pair device region.
        /// </summary>
        public const string PairDeviceSettingsRegion = "PairDeviceSettingsRegion";

        /// <summary>
        /// Options settings region.
        /// </summary>
        public const string OptionsSettingsRegion = "OptionsSettingsRegion";

        /// <summary>
        /// My devices settings region.
        /// </summary>
        public const string MyDevicesSettingsRegion = "MyDevicesSettingsRegion";

        /// <summary>
        /// Mini mode region used for custom layout
        /// </summary>
        public const string MiniModeRegion = "MiniModeRegion";

        /// <summary>
        /// Header for mini mode view
        /// </summary>
        public const string MiniModeHeaderRegion = "MiniModeHeaderRegion";

        /// <summary>
        /// Action area for mini mode view
        /// </summary>
        public const string MiniModeActionRegion = "MiniModeActionRegion";
    }
}
