namespace DalveTro.Modules.Properties {
    
    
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
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int DisabledNotifications {
            get {
                return ((int)(this["DisabledNotifications"]));
            }
            set {
                this["DisabledNotifications"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("4000000")]
        public double AutoUpdateCheckInterval {
            get {
                return ((double)(this["AutoUpdateCheckInterval"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("DalveTroClientUpdate.manifest")]
        public string UpdateConfigFilename {
            get {
                return ((string)(this["UpdateConfigFilename"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("120000")]
        public int LaunchUpdateCheckInterval {
            get {
                return ((int)(this["LaunchUpdateCheckInterval"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("600000")]
        public int LaunchUpdateIdleTimeInterval {
            get {
                return ((int)(this["LaunchUpdateIdleTimeInterval"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("6000")]
        public int DefaultNotificationTime {
            get {
                return ((int)(this["DefaultNotificationTime"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool MiniModeShowHelpPopup {
            get {
                return ((bool)(this["MiniModeShowHelpPopup"]));
            }
            set {
                this["MiniModeShowHelpPopup"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool MiniModeShowFirstRunHelp {
            get {
                return ((bool)(this["MiniModeShowFirstRunHelp"]));
            }
            set {
                this["MiniModeShowFirstRunHelp"] = value;
            }
        }
    }
}
