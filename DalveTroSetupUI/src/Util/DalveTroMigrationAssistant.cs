/*
 * Finds, records and removes an earlier Windows Installer based "DalveTro Beta" install, and
 * carries its account settings forward. FindPreviousDalveTroUninstallString scans the machine
 * uninstall registry and stores the matching command in a static field, which
 * UninstallPreviousDalveTro later reads, so the find must run first or nothing is removed.
 * SavePreviousDalveTroConfigurationInformation picks the highest version folder under local app
 * data, reads its user.config and copies the settings into per-user values under an Upgrade key.
 * Errors inside the try blocks are logged through the engine reached via the static app Model,
 * which must already be set.
 */
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml;

namespace DalveTroSetupUI.Util
{
   /// <summary>
   /// Class that assists in the migration from DalveTro beta to GA
   /// </summary>
   internal class DalveTroMigrationAssistant
   {
      /// <summary>
      /// Compared with ordinal, case-sensitive equality against each entry's DisplayName.
      /// </summary>
      private const string DalveTroDisplayName = "DalveTro Beta";
      /// <summary>
      /// Uninstall strings must start with this text, ignoring case; UninstallPreviousDalveTro
      /// strips exactly this many characters off the front and runs this name directly.
      /// </summary>
      private const string DalveTroInstallationEngine = "MsiExec.exe";
      /// <summary>
      /// An entry whose uninstall string contains this code is skipped, so only a different product
      /// code counts as a previous install.
      /// </summary>
      private const string CurrentProductCode = "B3F1C446-D90F-4057-BF32-3D8E8161E0F2";
      /// <summary>
      /// Null until a match is found; while null or empty, UninstallPreviousDalveTro returns
      /// without doing anything.
      /// </summary>
      private static string _uninstallString;

      /// <summary>
      /// Closes the dalvetro if its open.
      /// </summary>
      public static void CloseDalveTro()
      {
         // Matched by process name without the .exe extension; every instance found is killed
         // immediately.
         Process[] dalveTro = Process.GetProcessesByName( "DalveTro" );
         foreach (Process process in dalveTro)
         {
            process.Kill();
         }
      }

      /// <summary>
      /// Looks for a previous installation of the DalveTro executable
      /// </summary>
      /// <returns>
      /// True if a previous installation has been found
      /// </returns>
      public static bool FindPreviousDalveTroUninstallString()
      {
         try
         {
            // On 64-bit Windows only the Wow6432Node view, which holds the 32-bit entries, is
            // searched.
            string path = ( Environment.Is64BitOperatingSystem )
                             ? @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall\"
                             : @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";

            RegistryKey key = Registry.LocalMachine.OpenSubKey( path );

            if (key == null)
            {
               return false;
            }

            // Keeps subkeys with DisplayName exactly "DalveTro Beta", VersionMinor equal to 0 (a
            // missing value counts as 0) and an uninstall string beginning with MsiExec.exe. A
            // VersionMinor that can't convert to an integer throws, and the outer catch logs it
            // and returns false.
            foreach ( string uninstallString in
                  ( from subkeyName in key.GetSubKeyNames()
                    let regSubKey = key.OpenSubKey( subkeyName )
                    where regSubKey != null
                    let displayName = regSubKey.GetValue( "DisplayName" ) as string
                    let uninstallString = regSubKey.GetValue( "UninstallString" ) as string
                    let versionMinor = regSubKey.GetValueNames().Contains( "VersionMinor" ) ?
                          Convert.ToInt32( regSubKey.GetValue( "VersionMinor" ) ) : 0
                    where !string.IsNullOrEmpty( displayName ) &&
                          displayName == DalveTroDisplayName && versionMinor == 0 &&
                          !string.IsNullOrEmpty( uninstallString ) &&
                          uninstallString.StartsWith( DalveTroInstallationEngine , StringComparison.InvariantCultureIgnoreCase )
                    select uninstallString ) )
            {
               if ( !uninstallString.Contains( CurrentProductCode ) )
               {
                  // The first qualifying entry wins. The case-sensitive Replace turns an install
                  // switch into an uninstall switch, e.g. "MsiExec.exe /I{code}" becomes
                  // "MsiExec.exe /x{code}"; a lowercase "/i" is left unchanged.
                  _uninstallString = uninstallString.Replace( "/I" , "/x" );
                  return true;
               }
            }
         }
         catch (Exception e)
         {
            DalveTroSetupUiApp.Model.DalveTroSetupUiApp.Engine.Log( LogLevel.Error , "Error searching for previous DalveTro uninstall location: " + e.Message );
         }

         // Reached when nothing matches, when every match has the current code, or after a logged
         // error.
         return false;
      }

      /// <summary>
      /// Saves the previous dalvetro configuration information.
      /// </summary>
      public static void SavePreviousDalveTroConfigurationInformation()
      {
         bool foundPreviousVersionNumber = false;
         Version newVersion = new Version( 0 , 0 , 0 , 0 );
         string configurationFilePath = string.Empty;

         // Find the right folder
         string userAppDataFolder = Environment.GetFolderPath( Environment.SpecialFolder.LocalApplicationData ) + "\\DalveTro";
         if (!Directory.Exists( userAppDataFolder ))
         {
            return;
         }

         // Searches every depth for folder names with at least three dots, which is the shape of a
         // four-part version.
         foreach (
            string newVersionFolder in
               Directory.EnumerateDirectories( userAppDataFolder , "*.*.*.*" , SearchOption.AllDirectories ) )
         {
            string versionFolder = newVersionFolder.Substring( newVersionFolder.LastIndexOf( "\\" , StringComparison.InvariantCultureIgnoreCase )
               + 1 );

            Version currentVersionNumber;

            if (!string.IsNullOrEmpty( versionFolder ) && Version.TryParse( versionFolder , out currentVersionNumber ) &&
                  currentVersionNumber.CompareTo( newVersion ) > 0)
            {
               newVersion = currentVersionNumber;
               configurationFilePath = newVersionFolder;
               foundPreviousVersionNumber = true;
            }
         }

         if (!foundPreviousVersionNumber)
         {
            return;
         }

         try
         {
            // Load the config file
            XmlDocument configFile = new XmlDocument();
            // With no resolver, external resources that the XML references are not fetched while
            // loading.
            configFile.XmlResolver = null;
            // A missing or malformed file throws here, and the catch below logs it.
            configFile.Load( configurationFilePath + "\\user.config" );

            // Not authenticated
            var accountNumber = GetDalveTroSetting( "AccountNumber" , configFile );
            // Without an account number nothing is written to the registry.
            if (string.IsNullOrEmpty( accountNumber ))
            {
               return;
            }

            // Set the temporary reg keys with the account configuration settings
            Registry.CurrentUser.CreateSubKey( @"SOFTWARE\Microsoft\DalveTro" );
            // Both levels are created first because SetDalveTroUpgradeKey only opens the key and
            // returns silently when it is missing.
            Registry.CurrentUser.CreateSubKey( @"SOFTWARE\Microsoft\DalveTro\Upgrade" );

            // Flag that the account configuration details are there
            SetDalveTroUpgradeKey( "UpgradeAccountDetails" , "true" );
            SetDalveTroUpgradeKey( "UpgradeAccountNumber" , accountNumber );
            // A setting missing from the file is stored as an empty string, because
            // GetDalveTroSetting returns empty rather than null.
            SetDalveTroUpgradeKey( "UpgradeNotificationId" , GetDalveTroSetting( "NotificationId" , configFile ) );
            SetDalveTroUpgradeKey( "UpgradeOverrideMobileServiceUrl" , GetDalveTroSetting( "OverrideMobileServiceUrl" , configFile ) );
            SetDalveTroUpgradeKey( "UpgradeDeviceId" , GetDalveTroSetting( "DeviceId" , configFile ) );
            SetDalveTroUpgradeKey( "UpgradeDeviceName" , GetDalveTroSetting( "DeviceName" , configFile ) );
         }
         catch (Exception e)
         {
            DalveTroSetupUiApp.Model.DalveTroSetupUiApp.Engine.Log( LogLevel.Error , "Unable to load previous DalveTro configuration data: " + e.Message );
         }
      }

      /// <summary>
      /// Runs the command saved by FindPreviousDalveTroUninstallString with basic UI and blocks
      /// until the uninstall finishes.
      /// </summary>
      public static void UninstallPreviousDalveTro()
      {
         try
         {
            // Uninstall previous DalveTro version
            if (string.IsNullOrEmpty( _uninstallString ))
            {
               return;
            }

            // Drops the engine name from the front, e.g. "MsiExec.exe /x{code}" gives "/x{code}",
            // and " /qb" is then appended for msiexec's basic UI.
            string uninstallArguments = _uninstallString.Substring( DalveTroInstallationEngine.Length ).Trim();

            ProcessStartInfo startInfo = new ProcessStartInfo
            {
               FileName = DalveTroInstallationEngine ,
               Arguments = uninstallArguments + " /qb" ,
               UseShellExecute = false ,
               CreateNoWindow = true
            };

            Process uninstallProcess = Process.Start( startInfo );

            // Process.Start can return null, and then there is nothing to wait for.
            uninstallProcess?.WaitForExit();
         }
         catch (Exception e)
         {
            DalveTroSetupUiApp.Model.DalveTroSetupUiApp.Engine.Log( LogLevel.Error , "Error uninstalling previous DalveTro: " + e.Message );
         }
      }

      /// <summary>
      /// Gets the dalvetro setting.
      /// </summary>
      /// <param name="settingName">Name of the setting.</param>
      /// <param name="xmlDocument">The file.</param>
      /// <returns></returns>
      private static string GetDalveTroSetting( string settingName, XmlNode xmlDocument )
      {
         // Selects the text of the value element for the named setting in the
         // DalveTro.Properties.Settings section of userSettings.
         string xmlNodePath =
            string.Format( "/configuration/userSettings/DalveTro.Properties.Settings/setting[@name='{0}']/value/text()" , settingName );
         XmlNode node = xmlDocument.SelectSingleNode( xmlNodePath );
         // A missing setting, or a value element with no text, yields an empty string.
         if (node == null || node.Value == null)
         {
            return string.Empty;
         }

         return node.Value;
      }

      /// <summary>
      /// Sets the dalvetro upgrade key.
      /// </summary>
      /// <param name="key">The key.</param>
      /// <param name="value">The value.</param>
      private static void SetDalveTroUpgradeKey( string key, string value )
      {
         try
         {
            // Opened writable; returns null when the Upgrade key was not created beforehand.
            RegistryKey regKey = Registry.CurrentUser.OpenSubKey( @"SOFTWARE\Microsoft\DalveTro\Upgrade" , true );

            if (regKey == null)
            {
               return;
            }

            // Every value is stored as a registry string, including the "true" flag.
            regKey.SetValue( key , value , RegistryValueKind.String );
            regKey.Close();
         }
         catch (Exception e)
         {
            DalveTroSetupUiApp.Model.DalveTroSetupUiApp.Engine.Log( LogLevel.Error , "Error setting upgrade key: " + e.Message );
         }
      }
   }
}
