using System.Linq;
using System.Management;
using System.Security.Principal;

namespace DalveTro.Common.Util
{
    /// <summary>
    /// Helper methods for retrieving information about the OS.
    /// </summary>
    public class SystemUtils
    {
        /// <summary>
        /// Determines whether this is running on a server OS.
        /// </summary>
        /// <returns></returns>
        public static bool IsServer()
        {
            // Only WMI failures are caught; they give false rather than an error.
            try
            {
                using (var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem"))
                using (var results = searcher.Get())
                {
                    var windowsOs = results.OfType<ManagementObject>().First();
                    var caption = windowsOs.GetPropertyValue("Caption") as string;
                    // Any caption containing "Server" counts; a missing or non-string caption counts
                    // as not a server.
                    return caption != null && caption.Contains("Server");
                }
            }
            catch (ManagementException)
            {
            }

            return false;
        }

        /// <summary>
        /// Determines whether this process runs with administrator rights.
        /// </summary>
        public static bool IsElevated()
        {
            using (var identity = WindowsIdentity.GetCurrent())
                return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// Gets the current Windows user login name.
        /// </summary>
        /// <returns></returns>
        public static string GetLogin()
        {
            var windowsUser = WindowsIdentity.GetCurrent();

            if (windowsUser != null)
            {
                return windowsUser.Name;
            }

            // With no current identity the login is empty, not null.
            return string.Empty;
        }
    }
}
