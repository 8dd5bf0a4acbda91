using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using System;
using System.Windows;
using System.Windows.Interop;

namespace DalveTroSetupUI.Models
{
   /// <summary>
   /// Shared state between the Burn engine and the WPF view model; every engine access goes through
   /// the bootstrapper application passed in.
   /// </summary>
   public class DalveTroSetupUiModel
   {
      private const string BuildVersionKey = "BuildVersion";

      /// <summary>
      /// Enumerates the possible states of the installation.
      /// </summary>
      public enum InstallState
      {
         Initializing,
         DetectedPresent,
         DetectedAbsent,
         DetectedUpgrade,
         DetectedDowngrade,
         Applying,
         Applied,
         Cancelled,
         Error
      }

      /// <summary>
      /// Enumerates the operating system product types.
      /// </summary>
      public enum OperatingSystemProductType
      {
         /// <summary>
         /// Values 1 and 2 mirror the product type numbering that the operating system reports.
         /// </summary>
         Workstation = 1,
         Server = 2
      }

      /// <summary>
      /// Gets or sets the bootstrapper application.
      /// </summary>
      /// <value>
      /// The bootstrapper application.
      /// </value>
      public DalveTroSetupUiApp DalveTroSetupUiApp
      {
         get; private set;
      }
      
      /// <summary>
      /// Gets or sets the final dialog result (pass or fail).
      /// </summary>
      /// <value>
      /// The final result.
      /// </value>
      public int FinalResult { get; set;  }

      /// <summary>
      /// Gets the current window.
      /// </summary>
      /// <value>
      /// The current window.
      /// </value>
      public Window CurrentWindow { get; private set; }

      /// <summary>
      /// Gets the window handle.
      /// </summary>
      /// <value>
      /// The window handle.
      /// </value>
      public IntPtr WindowHandle { get; private set; }

      public Command Command
      {
         get
         {
            return DalveTroSetupUiApp.Command;
         }
      }

      /// <summary>
      /// Gets the engine for installation actions.
      /// </summary>
      /// <value>
      /// The engine.
      /// </value>
      public Engine Engine
      {
         get
         {
            return DalveTroSetupUiApp.Engine;
         }
      }

      /// <summary>
      /// Gets the planned bootstrapper action.
      /// </summary>
      /// <value>
      /// The planned action.
      /// </value>
      public LaunchAction PlannedAction
      {
         get; set;
      }

      /// <summary>
      /// Gets or sets the installed DalveTro version.
      /// </summary>
      public Version InstalledDalveTroVersion { get; set; }

      /// <summary>
      /// Gets the installer version (burn).
      /// </summary>
      public Version InstallerVersion { get; private set; }
      
      /// <summary>
      /// Gets or sets the current state of the install.
      /// </summary>
      public InstallState State { get; set; }

      /// <summary>
      /// Initializes a new instance of the <see cref="DalveTroSetupUiModel"/> class.
      /// </summary>
      /// <param name="app">The application.</param>
      public DalveTroSetupUiModel(DalveTroSetupUiApp app)
      {
         DalveTroSetupUiApp = app;
         Version installerVersion;

         // If the BuildVersion variable is missing from the bundle or is not a dotted version,
         // InstallerVersion stays null and callers must allow for that.
         if ( !Version.TryParse( DalveTroSetupUiApp.Engine.StringVariables[ BuildVersionKey ] , out installerVersion ) )
         {
            return;
         }

         InstallerVersion = installerVersion;
      }

      /// <summary>
      /// Sets the window.
      /// </summary>
      /// <param name="view">The view.</param>
      public void SetWindow( Window view )
      {
         // The handle is zero unless the window has already been created; when called before Show
         // it stays zero.
         WindowHandle = new WindowInteropHelper( view ).Handle;
         CurrentWindow = view;
      }

      /// <summary>
      /// Plans the action.
      /// </summary>
      /// <param name="action">The action.</param>
      public void PlanAction( LaunchAction action )
      {
         // Planning is asynchronous; the engine reports completion through its plan events, and
         // only then is the action applied.
         DalveTroSetupUiApp.Engine.Plan( action );
      }
   }
}
