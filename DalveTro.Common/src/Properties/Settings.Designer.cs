#pragma warning disable 1591

namespace DalveTro.Common.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "12.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5")]
        public int ConcurrentDictionaryRetryCount {
            get {
                return ((int)(this["ConcurrentDictionaryRetryCount"]));
            }
            set {
                this["ConcurrentDictionaryRetryCount"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("DalveTro_ContentId")]
        public string DalveTroClipboardFormat {
            get {
                return ((string)(this["DalveTroClipboardFormat"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string DeviceId {
            get {
                return ((string)(this["DeviceId"]));
            }
            set {
                this["DeviceId"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"[{""IsBlacklisted"":true,""DisplayName"":""LastPass"",""Path"":""*lastapp*.exe""},{""IsBlacklisted"":true,""DisplayName"":""KeePass"",""Path"":""*keepass.exe""},{""IsBlacklisted"":true,""DisplayName"":""MetroPass"",""Path"":""*MetroPass.UI.exe""},{""IsBlacklisted"":true,""DisplayName"":""PassKeep"",""Path"":""*PassKeep.exe""},{""IsBlacklisted"":true,""DisplayName"":""1Password"",""Path"":""*1Password.exe""},{""IsBlacklisted"":true,""DisplayName"":""Password Safe"",""Path"":""*pwsafe.exe""}]")]
        public string IgnoredApplications {
            get {
                return ((string)(this["IgnoredApplications"]));
            }
            set {
                this["IgnoredApplications"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool UseDevEndpoint {
            get {
                return ((bool)(this["UseDevEndpoint"]));
            }
            set {
                this["UseDevEndpoint"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("YOUR_DEV_MOBILE_SERVICE_KEY")]
        public string DevMobileServiceKey {
            get {
                return ((string)(this["DevMobileServiceKey"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://dev-service.example/")]
        public string DevMobileServiceUrl {
            get {
                return ((string)(this["DevMobileServiceUrl"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("YOUR_MOBILE_SERVICE_KEY")]
        public string AzureMobileServiceKey {
            get {
                return ((string)(this["AzureMobileServiceKey"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://service.example")]
        public string AzureMobileServiceUrl {
            get {
                return ((string)(this["AzureMobileServiceUrl"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10")]
        public int ClipboardItemCacheSize {
            get {
                return ((int)(this["ClipboardItemCacheSize"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("HKEY_CURRENT_USER\\Software\\Microsoft\\DalveTro")]
        public string DalveTroRegTree {
            get {
                return ((string)(this["DalveTroRegTree"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("EnableDebugSettings")]
        public string EnableDebugConsoleRegValue {
            get {
                return ((string)(this["EnableDebugConsoleRegValue"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string AuthToken {
            get {
                return ((string)(this["AuthToken"]));
            }
            set {
                this["AuthToken"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string NotificationTag {
            get {
                return ((string)(this["NotificationTag"]));
            }
            set {
                this["NotificationTag"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("WindowsDesktop")]
        public string DeviceType {
            get {
                return ((string)(this["DeviceType"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string DeviceName {
            get {
                return ((string)(this["DeviceName"]));
            }
            set {
                this["DeviceName"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("25")]
        public int HistoryItemFetchCount {
            get {
                return ((int)(this["HistoryItemFetchCount"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("30")]
        public int InstrumentationTransmissionSecondsInterval {
            get {
                return ((int)(this["InstrumentationTransmissionSecondsInterval"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("YOUR_MAPS_KEY")]
        public string MapsCredentials {
            get {
                return ((string)(this["MapsCredentials"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://dev.virtualearth.net/REST/v1/Locations/{0}?o=xml&key={1}")]
        public string MapsEndpoint {
            get {
                return ((string)(this["MapsEndpoint"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://www.bing.com/maps/default.aspx?Rtp=adr.~adr.{0}")]
        public string BingMapsGetDirectionsURL {
            get {
                return ((string)(this["BingMapsGetDirectionsURL"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("35000")]
        public int CacheCleanupIntervalSeconds {
            get {
                return ((int)(this["CacheCleanupIntervalSeconds"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("24")]
        public int CacheExpirationHours {
            get {
                return ((int)(this["CacheExpirationHours"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Endpoint=sb://notifications-ns.example/;SharedAccessKeyName=RootMan" +
            "ageSharedAccessKey;SharedAccessKey=YOUR_SHARED_ACCESS_KEY")]
        public string PushNotificationConnectionString {
            get {
                return ((string)(this["PushNotificationConnectionString"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string NotificationId {
            get {
                return ((string)(this["NotificationId"]));
            }
            set {
                this["NotificationId"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5")]
        public int NotificationMessageTTL {
            get {
                return ((int)(this["NotificationMessageTTL"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5")]
        public int UploadQueueWorkerThreadCount {
            get {
                return ((int)(this["UploadQueueWorkerThreadCount"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10485760")]
        public int FileSizeLimit {
            get {
                return ((int)(this["FileSizeLimit"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://updates-dev.example/desktopclientupdate/")]
        public string DevUpdateServiceUrl {
            get {
                return ((string)(this["DevUpdateServiceUrl"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://updates.example/desktopclientupdate/")]
        public string ProdUpdateServiceUrl {
            get {
                return ((string)(this["ProdUpdateServiceUrl"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool DontShowMeAgain {
            get {
                return ((bool)(this["DontShowMeAgain"]));
            }
            set {
                this["DontShowMeAgain"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool EnableBringAppShortcut {
            get {
                return ((bool)(this["EnableBringAppShortcut"]));
            }
            set {
                this["EnableBringAppShortcut"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool EnablePinningShortcut {
            get {
                return ((bool)(this["EnablePinningShortcut"]));
            }
            set {
                this["EnablePinningShortcut"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("WindowsPhone")]
        public string WPDeviceType {
            get {
                return ((string)(this["WPDeviceType"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Android")]
        public string AndroidDeviceType {
            get {
                return ((string)(this["AndroidDeviceType"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("iOS")]
        public string iOSDeviceType {
            get {
                return ((string)(this["iOSDeviceType"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Default")]
        public string DefaultDeviceType {
            get {
                return ((string)(this["DefaultDeviceType"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("MacDesktop")]
        public string MacOSDeviceType {
            get {
                return ((string)(this["MacOSDeviceType"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool UpgradeRequired {
            get {
                return ((bool)(this["UpgradeRequired"]));
            }
            set {
                this["UpgradeRequired"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool SettingsMigrationRequired {
            get {
                return ((bool)(this["SettingsMigrationRequired"]));
            }
            set {
                this["SettingsMigrationRequired"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("DalveTroRecopy")]
        public string RecopyClipboardFormat {
            get {
                return ((string)(this["RecopyClipboardFormat"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("O")]
        public char BringViewToForegroundKey {
            get {
                return ((char)(this["BringViewToForegroundKey"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("12")]
        public int BringViewToForegroundModifierKeys {
            get {
                return ((int)(this["BringViewToForegroundModifierKeys"]));
            }
            set {
                this["BringViewToForegroundModifierKeys"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("I")]
        public char ShowMiniModeKey {
            get {
                return ((char)(this["ShowMiniModeKey"]));
            }
            set {
                this["ShowMiniModeKey"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("12")]
        public int ShowMiniModeModifierKeys {
            get {
                return ((int)(this["ShowMiniModeModifierKeys"]));
            }
            set {
                this["ShowMiniModeModifierKeys"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool UseDevEndpointInitialized {
            get {
                return ((bool)(this["UseDevEndpointInitialized"]));
            }
            set {
                this["UseDevEndpointInitialized"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://dev.virtualearth.net/REST/v1/Imagery/Map/Road/{0}?mapSize={1},{2}&format=" +
            "jpeg&key={3}")]
        public string MapsImageEndpoint {
            get {
                return ((string)(this["MapsImageEndpoint"]));
            }
            set {
                this["MapsImageEndpoint"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string DeviceLogin {
            get {
                return ((string)(this["DeviceLogin"]));
            }
            set {
                this["DeviceLogin"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5")]
        public int GetHistoryRetryDelay {
            get {
                return ((int)(this["GetHistoryRetryDelay"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public int MaximumFeedItems {
            get {
                return ((int)(this["MaximumFeedItems"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool MinimizeToSystemTray {
            get {
                return ((bool)(this["MinimizeToSystemTray"]));
            }
            set {
                this["MinimizeToSystemTray"] = value;
            }
        }
    }
}

#pragma warning restore 1591
