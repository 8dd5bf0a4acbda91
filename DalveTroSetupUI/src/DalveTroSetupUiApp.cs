using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using DalveTroSetupUI.Models;
using DalveTroSetupUI.ViewModels;
using DalveTroSetupUI.Views;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace DalveTroSetupUI
{
   /// <summary>
   /// BootstrapperApplication implementation for DalveTroSetupUi.
   /// </summary>
   public class DalveTroSetupUiApp : BootstrapperApplication
   {
      /// <summary>
      /// Gets the dispatcher.
      /// </summary>
      /// <value>
      /// The dispatcher.
      /// </value>
      public static Dispatcher Dispatcher { get; private set; }

      /// <summary>
      /// Gets the model.
      /// </summary>
      /// <value>
      /// The model.
      /// </value>
      public static DalveTroSetupUiModel Model { get; private set; }

      /// <summary>
      /// Main entry point for the bootstrapper application.
      /// </summary>
      protected override void Run()
      {
         // The Application belongs to the thread that runs the window, so that its dispatcher is the one that runs below.
         EnsureApplicationResources();

         // Restart if we're running on a server but not as an administrator
         if ( DalveTro.Common.Util.SystemUtils.IsServer() && !DalveTro.Common.Util.SystemUtils.IsElevated() )
         {
            // An elevated copy of this executable is launched and this instance quits with code 0,
            // so the unelevated run does no work.
            var proc = System.Diagnostics.Process.GetCurrentProcess();
            // ReSharper disable once PossibleNullReferenceException
            var exePath = proc.MainModule.FileName;
            // Only the uninstall action is carried across; every other command line option is
            // dropped in the relaunch.
            var startInfo = new System.Diagnostics.ProcessStartInfo( exePath )
            {
               Verb = "runas",
               Arguments = Command.Action == LaunchAction.Uninstall ? "/uninstall" : string.Empty
            };

            // When the user declines the elevation prompt, Start throws and its error code is reported.
            var exitCode = 0;
            try
            {
               System.Diagnostics.Process.Start( startInfo );
            }
            catch ( System.ComponentModel.Win32Exception e )
            {
               exitCode = e.NativeErrorCode;
            }
            Engine.Quit( exitCode );
            return;
         }

         // Install a default synchronization context on the current thread
         SynchronizationContext.SetSynchronizationContext( new SynchronizationContext() );

         // Get the current dispatcher so it can be used to make operations on the main thread
         Dispatcher = Dispatcher.CurrentDispatcher;

         // The model must exist before Detect runs, because the engine callbacks raised by
         // detection read the static Model.
         Model = new DalveTroSetupUiModel( this );

         var viewModel = new DalveTroSetupUiViewModel( Model );

         // Setup engine hooks
         Engine.Detect();

         // Make sure we're not in quiet mode
         if ( Model.Command.Display == Display.Full || Model.Command.Display == Display.Passive)
         {
            var view = new DalveTroSetupUiWindow( viewModel );
            Model.SetWindow( view );
            view.Show();
         }

         // Blocks until the dispatcher is shut down, so FinalResult must be set before that
         // happens.
         Dispatcher.Run();

         Engine.Quit( Model.FinalResult );
      }

      /// <summary>
      /// Ensures the application resources, if they are not already there.
      // ReSharper disable UnusedVariable
      // ReSharper disable once InconsistentNaming
      /// http://stackoverflow.com/questions/2430797/wpf-exception-xamlparseexception-cannot-create-instance-of-application-define
      /// </summary>
      private static void EnsureApplicationResources()
      {
         // Another WPF Application may already exist in this AppDomain; a second one cannot be
         // created, so its resources are left as they are.
         if ( Application.Current != null )
         {
            return;
         }

         // Create the Application
         new Application();

         // Merge in your application resources
         if ( Application.Current != null )
         {
            // Constructing the Application sets Application.Current, so the check above it passes
            // and the shared styles get merged.
            Application.Current.Resources.MergedDictionaries.Add(
               Application.LoadComponent( new Uri( "DalveTroSetupUI;component/Styles/ResourceDictionary.xaml", UriKind.Relative ) )
               as ResourceDictionary );
         }
      }
   }
}
