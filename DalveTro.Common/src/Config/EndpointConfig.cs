using Microsoft.Win32;
using DalveTro.Common.Properties;

namespace DalveTro.Common.Config
{
    /// <summary>
    /// The cloud and update endpoints in use: production, or dev when UseDevEndpoint is set.
    /// </summary>
    public static class EndpointConfig
    {
        public static bool UseDevEndpoint
        {
            get { return Settings.Default.UseDevEndpoint; }
            set
            {
                Settings.Default.UseDevEndpoint = value;
                Settings.Default.Save();
            }
        }

        public static string MobileServiceEndpointUrl
        {
            get { return UseDevEndpoint ? Settings.Default.DevMobileServiceUrl : Settings.Default.AzureMobileServiceUrl; }
        }

        public static string MobileServiceEndpointKey
        {
            get { return UseDevEndpoint ? Settings.Default.DevMobileServiceKey : Settings.Default.AzureMobileServiceKey; }
        }

        /// <summary>
        /// The folder of the update manifest, ending in '/'.
        /// </summary>
        public static string UpdateServiceEndpointUrl
        {
            get { return UseDevEndpoint ? Settings.Default.DevUpdateServiceUrl : Settings.Default.ProdUpdateServiceUrl; }
        }

        public static bool IsDebugBuild()
        {
#if DEBUG
            return true;
#else
            return false;
#endif
        }

        /// <summary>
        /// The debug console is on when the registry value EnableDebugConsoleRegValue under DalveTroRegTree is non-zero.
        /// </summary>
        public static bool IsDebugConsoleOn()
        {
            var value = Registry.GetValue(Settings.Default.DalveTroRegTree, Settings.Default.EnableDebugConsoleRegValue, null);
            return value != null && !"0".Equals(value.ToString()) && !"false".Equals(value.ToString().ToLowerInvariant());
        }
    }
}
