/*
 * Backs the settings view with one command, which closes it by removing every view from the
 * settings region through the dynamic view service.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;
using DalveTro.Modules.Services;
using Unity;
using DalveTro.Common.Config;

namespace DalveTro.Modules.ViewModels
{
    public class SettingsViewViewModel
    {
        /// <summary>
        /// Set by Unity after construction, so the close command works only once injection has
        /// happened.
        /// </summary>
        [Dependency]
        public IDynamicViewService DynamicViewService { get; set; }

        public DelegateCommand CloseSettingsViewCommand { get; private set; }
        
        public SettingsViewViewModel()
        {
            CloseSettingsViewCommand = new DelegateCommand(CloseSettingsViewCommand_OnExecuted);
        }

        private void CloseSettingsViewCommand_OnExecuted()
        {
            DynamicViewService.RemoveAllViewsFromRegion(RegionNames.SettingsRegion);
        }
    }
}
