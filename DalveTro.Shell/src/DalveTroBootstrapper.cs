/*
 * Sets up the Prism Unity bootstrapper that App.OnStartup runs: it loads the module list from a
 * XAML resource, registers the shell services as singletons, builds ShellView from the container
 * and makes it the WPF main window.
 */
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.UnityExtensions;
using DalveTro.Common.Services;
using DalveTro.Modules.Services;

using System;
using System.Windows;
using DalveTro.Shell.Views;


namespace DalveTro.Shell
{
    public class DalveTroBootstrapper : UnityBootstrapper
    {
        protected override IModuleCatalog CreateModuleCatalog()
        {
            var catalog = ModuleCatalog.CreateFromXaml(new Uri("/DalveTro;component/ModuleCatalog.xaml", UriKind.Relative));
            // Validate throws if the catalog is inconsistent, which stops startup here.
            catalog.Validate();
            return catalog;
        }

        protected override DependencyObject CreateShell()
        {
            //Register any services here.
            RegisterTypeIfMissing(typeof(ITrayIconService), typeof(TrayIconService), true);
            RegisterTypeIfMissing(typeof(IInstrumentationService), typeof(InstrumentationService), true);
            RegisterTypeIfMissing(typeof(IDynamicViewService), typeof(DynamicViewService), true);
            RegisterTypeIfMissing(typeof(IAccountManagerService), typeof(AccountManagerService), true);

            // TryResolve returns null instead of throwing when ShellView can't be built.
            return Container.TryResolve<ShellView>();
        }

        protected override void InitializeShell()
        {
            base.InitializeShell();
            Application.Current.MainWindow = (Window)Shell;
        }
    }
}
