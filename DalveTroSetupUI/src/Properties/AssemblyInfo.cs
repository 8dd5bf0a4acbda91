using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

// Tells the Burn engine which class is the bootstrapper application.
[assembly: BootstrapperApplication(typeof(DalveTroSetupUI.DalveTroSetupUiApp))]
